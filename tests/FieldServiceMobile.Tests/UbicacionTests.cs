/*
 * Checks how the app records and sends the technician's GPS positions: one start position at
 * login, positions stored on timer ticks and sent in a batch, positions held while offline and
 * sent later, and the response to the GPS being turned off. LogIn sets FIELDSERVICE_POSITION, and
 * the tests expect sent coordinates to match it. Ticks call MainActivity's private timer handler
 * through reflection, and results are read both from what the API host received and from the
 * UsuarioUbicacionModel rows left locally.
 */
using System;
using System.Linq;
using System.Reflection;
using Android.Runtime;
using FieldServiceMobile.Helpers;
using FieldServiceMobile.Models;
using FieldServiceMobile.Services;
using Xunit;

namespace FieldServiceMobile.Tests
{
    public class UbicacionTests
    {
        /// <summary>The positions the replacement received with that state.</summary>
        static int Recibidas(string estado)
        {
            // Ubicaciones is locked while counting because entries are added to it while the test
            // runs.
            lock (AppHost.Api.Ubicaciones) return AppHost.Api.Ubicaciones.Count(u => (string)u["EstadoGPS"] == estado);
        }

        static int Guardadas(string estado) => new DataService().Get<UsuarioUbicacionModel>(false).Count(u => u.EstadoGPS == estado);

        /// <summary>One tick of MainActivity's GPS timer.</summary>
        static void TickGPS()
        {
            var activity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
            // The handler is private, so it is found by name and invoked with a null sender and
            // arguments; if it is renamed, GetMethod returns null and the call throws.
            activity.GetType().GetMethod("Timer_ElapsedGPS", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(activity, new object[] { null, null });
        }

        static void LogIn()
        {
            Environment.SetEnvironmentVariable("FIELDSERVICE_POSITION", "4.6097,-74.0817");
            TareaPendienteTests.FreshStart();
            // Both position tables are dropped so counts start at zero; the wait then needs
            // exactly one start position received after login.
            new DataService().DropTable<UsuarioUbicacionModel>();
            new DataService().DropTable<LocationModel>();
            LoginTests.LogInOnline(LoginTests.Tecnico, LoginTests.TecnicoPassword, "1001");
            Assert.True(AppHost.WaitFor(() => Recibidas(Constants.InicioGPS) == 1, TimeSpan.FromSeconds(10)), AppHost.Output);
        }

        [Fact]
        public void LoggingInPostsOneStartPosition()
        {
            LogIn();
            var ubicacion = AppHost.Api.Ubicaciones.Single();
            Assert.Equal("usr-tec-1", (string)ubicacion["Usuario"]["Id"]);
            // Coordinates are expected in longitude, latitude order, the reverse of the variable's
            // latitude,longitude text.
            Assert.Equal(new[] { -74.0817, 4.6097 }, ubicacion["Location"]["Coordinates"].AsArray().Select(c => (double)c));
            // The pause gives a duplicate start post time to arrive, so a count still at 1 shows
            // only one was sent.
            System.Threading.Thread.Sleep(500);
            Assert.Equal(1, Recibidas(Constants.InicioGPS));
        }

        [Fact]
        public void TicksStorePositionsAndTheFourthSendsThem()
        {
            LogIn();
            // Each of the first three ticks stores one sending position locally and posts nothing.
            for (int tick = 1; tick <= 3; tick++)
            {
                TickGPS();
                Assert.True(AppHost.WaitFor(() => Guardadas(Constants.EnviandoGPS) == tick, TimeSpan.FromSeconds(10)), AppHost.Output);
            }
            Assert.Equal(0, Recibidas(Constants.EnviandoGPS));

            // The fourth tick is expected to post all four stored positions and empty both local
            // tables.
            TickGPS();
            Assert.True(AppHost.WaitFor(() => Recibidas(Constants.EnviandoGPS) == 4, TimeSpan.FromSeconds(10)), AppHost.Output);
            Assert.True(AppHost.WaitFor(() => new DataService().Get<UsuarioUbicacionModel>(false).Count == 0, TimeSpan.FromSeconds(10)));
            Assert.Empty(new DataService().Get<LocationModel>(false));
            var ultima = AppHost.Api.Ubicaciones.Last();
            Assert.Equal(new[] { -74.0817, 4.6097 }, ultima["Location"]["Coordinates"].AsArray().Select(c => (double)c));
            Assert.Equal("tecnico@andinos.com", (string)ultima["Usuario"]["Email"]);
        }

        [Fact]
        public void PositionsWithoutConnectionWaitAndASendTakesTenKeepingTheRest()
        {
            LogIn();
            AppHost.Offline();
            try
            {
                // A second login while offline stores its start position locally instead of
                // posting it.
                var vm = LoginTests.OpenLogin();
                LoginTests.TypeEmail(vm, LoginTests.Tecnico);
                LoginTests.LogIn(vm, LoginTests.TecnicoPassword, "1001");
                Assert.True(AppHost.WaitFor(() => Guardadas(Constants.InicioGPS) == 1, TimeSpan.FromSeconds(10)), AppHost.Output);
                // With the stored start, these ten make eleven rows; the online save below adds
                // the twelfth.
                for (int i = 0; i < 10; i++)
                {
                    var ubicacion = new ObtenerUbicacion();
                    ubicacion.GuardarUbicacionDB(ubicacion.GetUbicacion(Constants.EnviandoGPS).Result).Wait();
                }
            }
            finally
            {
                AppHost.Online();
            }
            var enLinea = new ObtenerUbicacion();
            enLinea.GuardarUbicacionDB(enLinea.GetUbicacion(Constants.EnviandoGPS).Result).Wait();
            // Ten of the twelve stored go, the stored start position first; two stay with their location.
            Assert.Equal(2, Recibidas(Constants.InicioGPS));
            Assert.Equal(9, Recibidas(Constants.EnviandoGPS));
            // The true form of Get is used so the two unsent rows can be checked for an attached
            // Location.
            Assert.Equal(2, new DataService().Get<UsuarioUbicacionModel>(true).Count(u => u.EstadoGPS == Constants.EnviandoGPS && u.Location != null));
            Assert.Equal(0, Guardadas(Constants.InicioGPS));
        }

        [Fact]
        public void TurningTheGpsOffStoresAPositionAndAsksToTurnItOn()
        {
            LogIn();
            try
            {
                // Setting the variable to off and sending the providers-changed broadcast makes
                // the app react as to a real switch, storing one end position.
                Environment.SetEnvironmentVariable("FIELDSERVICE_GPS", "off");
                AndroidHost.SendSystemBroadcast("android.location.PROVIDERS_CHANGED");
                Assert.True(AppHost.WaitFor(() => Guardadas(Constants.FinGPS) == 1, TimeSpan.FromSeconds(10)), AppHost.Output);

                var mark = AppHost.Output.Length;
                // A timer tick while GPS is off is expected to show the dialog asking to turn it
                // on.
                TickGPS();
                Assert.True(AppHost.WaitForOutput(mark, "[dialog] Ubicación: activar el GPS del dispositivo"), AppHost.Output);
            }
            finally
            {
                // Cleared in finally so later tests run without the off setting.
                Environment.SetEnvironmentVariable("FIELDSERVICE_GPS", null);
            }
        }
    }
}
