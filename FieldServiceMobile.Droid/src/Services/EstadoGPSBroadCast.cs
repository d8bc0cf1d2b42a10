/*
 * Listens for the system broadcast sent when location providers change. When the user session is
 * active and GPS is off, it starts TecnicoUbicacionService with the FinGPS state, and that service
 * saves a location with that state to the local database.
 */
using Android.App;
using Android.Content;
using FieldServiceMobile.ViewModels;
using System;
using System.Threading.Tasks;

namespace FieldServiceMobile.Droid.Services
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    [IntentFilter(new[] { "android.location.PROVIDERS_CHANGED" })]
    public class EstadoGPSBroadcast : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            try
            {

                // .Result waits synchronously for the session query, so OnReceive does not return
                // until it has finished.
                var estadoSesion = new ValidateDataDBViewModel().EstadoSesionUsuario().Result;
                // The broadcast fires for a change to any provider, so the current GPS state is
                // read here rather than taken from the intent.
                var estado = ((Android.Locations.LocationManager)context.GetSystemService(Context.LocationService)).IsProviderEnabled(Android.Locations.LocationManager.GpsProvider);
                // Only acts when a session is active and the GPS provider has just been turned
                // off.
                if (estadoSesion && !estado)
                {
                    Task.Run(async () => {

                        Intent tecnico = new Intent(context, typeof(TecnicoUbicacionService));
                        tecnico.PutExtra("EstadoGps", Constants.FinGPS);
                        context.StartService(tecnico);
                    });
                }
            }
            catch (Android.Content.OperationApplicationException e) { }
            catch (Exception ex) { }
        }
    }
}
