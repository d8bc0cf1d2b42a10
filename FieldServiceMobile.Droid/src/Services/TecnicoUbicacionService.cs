/*
 * Takes a GPS state from the EstadoGps extra and gets the current location through
 * ObtenerUbicacion. It either stores the location in the local database or, for InicioGPS with a
 * working connection, posts it to the location sync endpoint. Each start launches its own
 * thread-pool task with a fresh cancellation source, which OnDestroy cancels. Returning
 * RedeliverIntent makes Android restart the service with the same intent if it is killed, so the
 * state is not lost.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using FieldServiceMobile.Helpers;
using FieldServiceMobile.Models;
using FieldServiceMobile.Services;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace FieldServiceMobile.Droid.Services
{
    [Service(Enabled = true, Exported = false)]
    [IntentFilter(new[] { "com.fieldservice.TecnicoUbicacionService" })]
    public class TecnicoUbicacionService : Service
    {
        #region Atributos
        ApiService apiService = new ApiService();
        DataService dataService = new DataService();
        ObtenerUbicacion ubicacion = new ObtenerUbicacion();
        Geocoder geoCoder = new Xamarin.Forms.Maps.Geocoder();
        #endregion

        public string Estado { get; set; }


        private CancellationTokenSource tokenCancel;
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            tokenCancel = new CancellationTokenSource();
            // Read before the task starts, so each task keeps the state from its own intent.
            var estado = intent.GetStringExtra("EstadoGps");
            Estado = estado;

            Task.Run(async () => {
                try
                {
                    // Checked first for every state, though only the InicioGPS branch uses the
                    // result.
                    Response connection = await apiService.CheckConnection();
                    // The state of this start command: Estado belongs to the one service instance,
                    // which a later start command may already have changed.
                    var newUbicacion = await ubicacion.GetUbicacion(estado, null);

                    // Any state other than InicioGPS, including a null extra, is saved to the
                    // local database and not sent; so is InicioGPS without a connection.
                    if (estado != Constants.InicioGPS)
                    {
                        // .Wait() blocks this task until the save finishes; a failure surfaces as
                        // AggregateException in the general catch.
                        ubicacion.GuardarUbicacionDB(newUbicacion).Wait();
                    }
                    else
                    {

                        // PostListado sends a list, so the single location is wrapped in a
                        // one-item list.
                        List<UsuarioUbicacionModel> newDataUsuarioUbicacion = new List<UsuarioUbicacionModel>();

                        List<double> newCoordinates = new List<double>();
                        // Longitude comes first, then latitude: a point at lat 4.6, lon -74.1 is
                        // sent as [-74.1, 4.6].
                        newCoordinates.Add(newUbicacion.Location.Longitud);
                        newCoordinates.Add(newUbicacion.Location.Latitud);

                        // Copies the location into a new model that uses the coordinate list in
                        // place of separate latitude and longitude fields.
                        UsuarioUbicacionModel dataUsuarioUbicacion = new UsuarioUbicacionModel()
                        {
                            IdUbicacion = newUbicacion.IdUbicacion,
                            EstadoGPS = newUbicacion.EstadoGPS,
                            FechaReporte = newUbicacion.FechaReporte,
                            IdEmpresa = newUbicacion.IdEmpresa,
                            Observacion = newUbicacion.Observacion,
                            Usuario = newUbicacion.Usuario,
                            Location = new LocationModel
                            {
                                Coordinates = newCoordinates,
                                Direccion = newUbicacion.Location.Direccion,
                                Type = newUbicacion.Location.Type
                            }
                        };

                        newDataUsuarioUbicacion.Add(dataUsuarioUbicacion);

                        // When offline, the InicioGPS location is saved for a later send.
                        if (connection.IsSuccess)
                        {
                            // Authenticates with the bearer token held in App.Token.
                            await apiService.PostListado(Constants.UrlFieldService, "/api/v1/UsuarioUbicacion/SincronizarUbicacion/", "Bearer", App.Token, newDataUsuarioUbicacion);
                        }
                        else
                        {
                            await ubicacion.GuardarUbicacionDB(newUbicacion);
                        }
                    }
                }
                catch (OperationApplicationException e) { }
                catch (Exception ex) { }
            }, tokenCancel.Token);

            // Unlike the Sticky services, RedeliverIntent restarts with the original intent, so
            // EstadoGps is available again after a kill.
            return StartCommandResult.RedeliverIntent;
        }

        public override void OnDestroy()
        {
            // The try keeps any exception from the cancellation steps from escaping this destroy
            // callback.
            try
            {
                if (tokenCancel != null)
                {
                    tokenCancel.Token.ThrowIfCancellationRequested();
                    tokenCancel.Cancel();
                }
                base.OnDestroy();
            } catch (Exception ex) { }
        }

    }
}
