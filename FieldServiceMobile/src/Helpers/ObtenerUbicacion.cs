/*
 * Reads the device position and builds a location report, then stores reports locally and sends
 * them to the server in batches. GetUbicacion reads the position only while the user session is
 * active, turns it into an address and fills a UsuarioUbicacionModel with the signed-in user from
 * App. GuardarUbicacionDB saves that model with its user and location rows. Once enough reports
 * are stored, it posts up to ten and deletes the ones the server confirms. Both methods swallow
 * exceptions, so callers get a blank model or no effect instead of an error.
 */
namespace FieldServiceMobile.Helpers
{
    using FieldServiceMobile.Models;
    using FieldServiceMobile.Services;
    using FieldServiceMobile.ViewModels;
    using Newtonsoft.Json;
    using Plugin.Geolocator;
    using Plugin.Geolocator.Abstractions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Maps;

    public class ObtenerUbicacion
    {
#pragma warning disable 169
        private ApiService apiService;
        private DataService dataService;
        private double latitud;
        private double longitud;
        private string direccion;
        public double Latitud
        {
            get { return latitud; }
            set { latitud = value; }
        }
        public double Longitud
        {
            get { return longitud; }
            set { longitud = value; }
        }
        public string Direccion
        {
            get { return direccion; }
            set { direccion = value; }
        }

        private Geocoder geoCoder;

        /// <summary>
        /// Each instance builds its own service objects and geocoder.
        /// </summary>
        public ObtenerUbicacion()
        {

            this.apiService = new ApiService();
            this.dataService = new DataService();

            this.geoCoder = new Geocoder();
        }

        /// <summary>
        /// Both arguments are copied into the report unchanged, and estadoGPS also decides whether
        /// the local session is closed.
        /// </summary>
        public async Task<UsuarioUbicacionModel> GetUbicacion(string estadoGPS = null,string observacionGPS = null)
        {
            // Returned as is, with default values, when the session is inactive or any step
            // throws.
            UsuarioUbicacionModel modelUbicacion = new UsuarioUbicacionModel();
            try
            {
                ValidateDataDBViewModel validar = new ValidateDataDBViewModel();

                var position = new Plugin.Geolocator.Abstractions.Position();
                var locator = CrossGeolocator.Current;
                string direccionRes = "";
                string[] lstDireccion = new string[1];
                locator.DesiredAccuracy = Constants.DesiredAccuracy;
                // Result blocks until the session check completes. When it reports no active
                // session, no position is read.
                if (validar.EstadoSesionUsuario().Result)
                {
                    // With geolocation on, this waits up to ten seconds for a fresh fix; otherwise
                    // it falls back to the last position the device kept.
                    if (locator.IsGeolocationEnabled) {
                        position = await locator.GetPositionAsync(TimeSpan.FromSeconds(10), null, true);
                    }
                    else {
                        position = await locator.GetLastKnownLocationAsync();
                    }

                    // Ending the GPS session marks the stored login for the current email as out
                    // of session, before the address lookup.
                    if (estadoGPS == Constants.FinSesionGPS)
                    {
                        object[] parametrosLocal = new object[] {
                        false,
                        App.EmailUser
                    };
                        dataService.Query<LoginCompanyUserModel>("UPDATE LoginCompanyUserModel SET EstadoSesion = ? WHERE Email = ?", parametrosLocal);
                    }
                    Xamarin.Forms.Maps.Position positionD = new Xamarin.Forms.Maps.Position(position.Latitude, position.Longitude);
                    lstDireccion = (await geoCoder.GetAddressesForPositionAsync(positionD)).ToArray();

                    // Only the first address is kept; when none is found, the address stays an
                    // empty string.
                    for (var i = 0; i < 1 && i < lstDireccion.Length; i++)
                    {
                        direccionRes = lstDireccion[i].ToString();
                    }

                    // Coordinates are left unset here; GuardarUbicacionDB builds them from Latitud
                    // and Longitud.
                    modelUbicacion = new UsuarioUbicacionModel()
                    {
                        EstadoGPS = estadoGPS,
                        FechaReporte = DateTime.Now,                        
                        IdEmpresa = App.EmpresaID,
                        Observacion = observacionGPS,
                        Location = new LocationModel
                        {
                            Direccion = direccionRes,
                            Longitud = position.Longitude,
                            Latitud = position.Latitude,
                            Type = "Point"
                        },
                        Usuario = new UsuarioTicketModel()
                        {
                            Id = App.UserIdSSO,
                            Email = App.EmailUser,
                            Nombre = App.UserName
                        }
                    };
                }
                return modelUbicacion;
            }
            catch (OperationCanceledException)
            {
                return modelUbicacion;
            }
            catch (Exception)
            {
                return modelUbicacion;
            }
        }

        /// <summary>
        /// Stores the position, then sends stored positions once four or more exist; failures are
        /// swallowed and rows stay for a later call, and so do the positions not sent.
        /// </summary>
        public async Task GuardarUbicacionDB(UsuarioUbicacionModel modelUbicacion)
        {
            try
            {
                if (modelUbicacion != null)
                {
                    List<UsuarioUbicacionModel> lstUbicacionSincronizar = new List<UsuarioUbicacionModel>();
                    List<UsuarioUbicacionModel> lstFinalSincronizar = new List<UsuarioUbicacionModel>();
                    // The report, its user and its location are each written as their own row
                    // first; UpdateWithChildren then links the user and location rows to the
                    // report.
                    dataService.InsertOrUpdate<UsuarioUbicacionModel>(modelUbicacion);
                    dataService.InsertOrUpdate<UsuarioTicketModel>(modelUbicacion.Usuario);
                    dataService.InsertOrUpdate<LocationModel>(modelUbicacion.Location);
                    dataService.UpdateWithChildren<UsuarioUbicacionModel>(modelUbicacion);
                    // Reads every stored report, including the one just saved, with its user and
                    // location.
                    List<UsuarioUbicacionModel> lstUbicacion = dataService.Get<UsuarioUbicacionModel>(true).ToList();
                    // Below four stored reports, nothing is sent. For example, with 12 complete
                    // reports stored, ten are posted and, if confirmed, deleted, leaving two. The
                    // next call stores a third and still sends nothing.
                    if (lstUbicacion.Count >= 4)
                    {
                        foreach (var itemUbi in lstUbicacion)
                        {
                            // A report missing its user or location is not sent, so it is not
                            // deleted here and stays stored.
                            if (itemUbi.Location != null && itemUbi.Usuario != null)
                            {
                                List<double> lstCoordenada = new List<double>();
                                // Longitude goes before latitude, the order GeoJSON uses for a
                                // Point.
                                lstCoordenada.Add(itemUbi.Location.Longitud);
                                lstCoordenada.Add(itemUbi.Location.Latitud);
                                // The copy carries IdUbicacion, which is how the confirmed rows
                                // are matched afterwards, and sends Coordinates instead of
                                // separate latitude and longitude values.
                                UsuarioUbicacionModel model = new UsuarioUbicacionModel()
                                {
                                    IdUbicacion = itemUbi.IdUbicacion,
                                    EstadoGPS = itemUbi.EstadoGPS,
                                    FechaReporte = itemUbi.FechaReporte,
                                    IdEmpresa = itemUbi.IdEmpresa,
                                    Observacion = itemUbi.Observacion,
                                    Usuario = itemUbi.Usuario,
                                    Location = new LocationModel
                                    {
                                        Coordinates = lstCoordenada,
                                        Direccion = itemUbi.Location.Direccion,
                                        Type = itemUbi.Location.Type,
                                    },
                                };
                                lstUbicacionSincronizar.Add(model);
                            }
                        }
                        // At most ten reports go per call, in the order the rows were read.
                        lstFinalSincronizar = lstUbicacionSincronizar.Take(10).ToList();
                        // Authenticated with the current App.Token as a Bearer token.
                        var response = await apiService.PostListado<UsuarioUbicacionModel>(Constants.UrlFieldService, "/api/v1/UsuarioUbicacion/SincronizarUbicacion/", "Bearer", App.Token, lstFinalSincronizar);
                        if (response.IsSuccess)
                        {
                            // Rows are deleted only when the result parses to exactly this
                            // message; any other reply keeps the rows.
                            string mensaje = JsonConvert.DeserializeObject<string>(response.Result.ToString());
                            if (mensaje.Equals("Sincronización Completa.!!"))
                            {
                                // Only the positions sent are deleted, with their user and location
                                // rows; the rest wait for the next call.
                                foreach (var enviada in lstUbicacion.Where(u => lstFinalSincronizar.Any(m => m.IdUbicacion == u.IdUbicacion)))
                                {
                                    // Each delete is non-recursive, so the user and location rows
                                    // are removed one by one before the report itself.
                                    dataService.DeleteRecursive(enviada.Usuario, false);
                                    dataService.DeleteRecursive(enviada.Location, false);
                                    dataService.DeleteRecursive(enviada, false);
                                }
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
            }
        }
    }
}
