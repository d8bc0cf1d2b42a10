/*
 * Exercises the technician's pending-ticket screens against the app's local database and the API
 * host: storing tickets with local times, listing open and upcoming tickets online and offline,
 * starting a ticket with and without a connection, and recording an impediment. The static helpers
 * are shared with the other test classes: FreshStart clears ticket-related local data, Api reads
 * server state with the signed-in user's token, and Open navigates to the tickets menu, picks an
 * entry and returns the loaded view model. Tests compare the card in the view model, the row in
 * DataService and the server's JSON to see where each change has landed.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using FieldServiceMobile.Models;
using FieldServiceMobile.Services;
using FieldServiceMobile.ViewModels;
using FieldServiceMobile.Views;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace FieldServiceMobile.Tests
{
    public class TareaPendienteTests
    {
        /// <summary>A fresh replacement and no tickets stored on the device.</summary>
        internal static void FreshStart()
        {
            AppHost.Start();
            AppHost.Reset();
            var data = new DataService();
            // Whole tables are dropped, while solutions below are removed row by row with
            // DeleteRecursive.
            data.DropTable<TareaPendiente>();
            data.DropTable<SedeActivoLicenciaModel>();
            data.DropTable<ActivoLicenciaModel>();
            data.DropTable<ImpedimentoTecnicoModel>();
            foreach (var solucion in data.Get<TicketSolucionModel>(false)) data.DeleteRecursive(solucion, true);
        }

        /// <summary>GET on the replacement with the signed-in user's token.</summary>
        internal static JToken Api(string path)
        {
            using (var client = new HttpClient())
            {
                // App.Token comes from a prior login, so callers log in first; the call blocks on
                // Result and throws if the request fails or the body is not JSON.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.Token);
                return JToken.Parse(client.GetStringAsync(AppHost.ApiUrl + path).Result);
            }
        }

        /// <summary>Opens an entry of the technician's tickets menu and waits for its list.</summary>
        internal static T Open<T>(string entry) where T : TareaPendienteViewModel
        {
            // Navigation and selection run on the main thread, and the view model is read back
            // from the page's BindingContext.
            AppHost.OnMain(() => new NavigationService().NavigateOnPage("TipoTareaPendiente"));
            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is TipoTareaPendientePage, TimeSpan.FromSeconds(10)));
            var menu = (MenuPendienteViewModel)AppHost.CurrentPage.BindingContext;
            // Setting SelectedItem on menuPrincipal opens the entry as a tap would; Single fails
            // the test if the entry id is missing or repeated.
            AppHost.OnMain(() => AppHost.CurrentPage.FindByName<ListView>("menuPrincipal").SelectedItem = menu.Items.Single(m => m.Id == entry));
            // The list counts as loaded only when the binding context has the requested view model
            // type, Items is non-null and IsBusy is false.
            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage.BindingContext is T vm && vm.Items != null && !vm.IsBusy, TimeSpan.FromSeconds(20)), AppHost.Output);
            return (T)AppHost.CurrentPage.BindingContext;
        }

        /// <summary>
        /// Throws unless exactly one card has the id, so a missing or duplicated ticket fails the
        /// test here.
        /// </summary>
        static TareaPendiente Card(TareaPendienteViewModel vm, string id) => vm.Items.Single(t => t.Id == id);

        [Fact]
        public void AStoredTicketKeepsItsLocalTimesAndASavedOneIsUpdated()
        {
            AppHost.Start();
            // TZ is changed and the cache cleared so DateTimeKind.Local resolves to Bogota time,
            // UTC-5; finally restores both even when an assert fails.
            var zona = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "America/Bogota");
            TimeZoneInfo.ClearCachedData();
            try
            {
                var data = new DataService();
                data.DropTable<TareaPendiente>();
                var inicio = new DateTime(2026, 1, 10, 8, 0, 0, DateTimeKind.Local);
                data.Insert(new TareaPendiente { Id = "tk-hora", startConvert = inicio, endConvert = inicio.AddHours(4) });
                var stored = data.FindWithChildren<TareaPendiente>("tk-hora", false);
                // The stored start is in UTC: 8:00 local at UTC-5 becomes 13:00, while the Convert
                // properties read back the original local times.
                Assert.Equal(new DateTime(2026, 1, 10, 13, 0, 0), stored.start);
                Assert.Equal(inicio, stored.startConvert);
                Assert.Equal(inicio.AddHours(4), stored.endConvert);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zona);
                TimeZoneInfo.ClearCachedData();
            }

            var datos = new DataService();
            // Two InsertOrUpdate calls with one Id must leave a single row holding the second
            // description, and a null item must throw.
            datos.InsertOrUpdate(new TicketSolucionModel { Id = "tk-guardada", DescripcionSolucion = "Primera" });
            datos.InsertOrUpdate(new TicketSolucionModel { Id = "tk-guardada", DescripcionSolucion = "Segunda" });
            Assert.Equal("Segunda", datos.Get<TicketSolucionModel>(false).Single(s => s.Id == "tk-guardada").DescripcionSolucion);
            Assert.ThrowsAny<Exception>(() => datos.InsertOrUpdate<UsuarioTicketModel>(null));
        }

        [Fact]
        public void TechnicianSeesOpenAndUpcomingTicketsAndOneWithNoneTheEmptyPanel()
        {
            FreshStart();
            LoginTests.LogInOnline(LoginTests.Tecnico, LoginTests.TecnicoPassword, "1001");
            var vm = Open<TareaPendienteViewModel>("TareasPendientes");
            // The technician is expected to get three open tickets in this order; tk-1001 can only
            // be started, and tk-1003 can be solved or blocked but not started.
            Assert.Equal(new[] { "tk-1001", "tk-1002", "tk-1003" }, vm.Items.Select(t => t.Id));
            Assert.True(vm.isVisibleList && !vm.IsVisibleNotTask);
            Assert.True(Card(vm, "tk-1001").IsVisibleStarTask && !Card(vm, "tk-1001").IsVisibleSolveTask);
            Assert.True(Card(vm, "tk-1003").IsVisibleSolveTask && Card(vm, "tk-1003").IsVisibleImpedimentTask && !Card(vm, "tk-1003").IsVisibleStarTask);
            // The true form of FindWithChildren is expected to return the related Sede,
            // ActivoLicencia and closing user with the ticket.
            var stored = new DataService().FindWithChildren<TareaPendiente>("tk-1002", true);
            Assert.Equal("Estación Norte", stored.Sede.NombreSede);
            Assert.Equal("Compresor", stored.ActivoLicencia.NombreActivoLicencia);
            Assert.Equal("usr-tec-1", stored.UsuarioCierreId);

            // Without a connection the stored tickets show.
            AppHost.Offline();
            // Online is restored in finally so a failure here does not leave later tests without a
            // connection.
            try
            {
                vm = Open<TareaPendienteViewModel>("TareasPendientes");
                Assert.Equal(new[] { "tk-1001", "tk-1002", "tk-1003" }, vm.Items.Select(t => t.Id));
            }
            finally
            {
                AppHost.Online();
            }

            // Upcoming tickets use a different view model type, which Open waits for.
            var after = Open<TareaPendienteAfterViewModel>("TareaPendienteSiguiente");
            Assert.Equal("tk-1004", after.Items.Single().Id);

            // A user with no tickets gets an empty list, which switches the visibility flags to
            // the empty panel.
            LoginTests.LogInOnline("admin@andinos.com", "Admin#2026", "1001");
            vm = Open<TareaPendienteViewModel>("TareasPendientes");
            Assert.Empty(vm.Items);
            Assert.True(vm.IsVisibleNotTask && !vm.isVisibleList);
        }

        [Fact]
        public void StartingATicketOnlineReachesTheServerAndOfflineWaitsForUpload()
        {
            FreshStart();
            LoginTests.LogInOnline(LoginTests.Tecnico, LoginTests.TecnicoPassword, "1001");
            var vm = Open<TareaPendienteViewModel>("TareasPendientes");

            AppHost.OnMain(() => vm.StartTaskCommand.Execute(Card(vm, "tk-1001")));
            // Online, starting tk-1001 must change its server state to EnProceso; the server is
            // polled because the command runs asynchronously.
            Assert.True(AppHost.WaitFor(() => (string)Api("/api/v1/Ticket/GetByTecnico/usr-tec-1").Single(t => (string)t["Id"] == "tk-1001")["Estado"] == Constants.EnProceso,
                TimeSpan.FromSeconds(10)), AppHost.Output);
            Assert.True(AppHost.WaitFor(() => Card(vm, "tk-1001").IsVisibleSolveTask, TimeSpan.FromSeconds(10)));
            // EstadoIniciar stays false because the start reached the server and nothing is left
            // to upload.
            Assert.False(new DataService().FindWithChildren<TareaPendiente>("tk-1001", false).EstadoIniciar);

            AppHost.Offline();
            try
            {
                AppHost.OnMain(() => vm.StartTaskCommand.Execute(Card(vm, "tk-1002")));
                // Offline, the start is kept locally: EstadoIniciar marks it for upload and the
                // stored state already reads EnProceso.
                Assert.True(AppHost.WaitFor(() => new DataService().FindWithChildren<TareaPendiente>("tk-1002", false).EstadoIniciar, TimeSpan.FromSeconds(10)), AppHost.Output);
                Assert.Equal(Constants.EnProceso, new DataService().FindWithChildren<TareaPendiente>("tk-1002", false).Estado);
            }
            finally
            {
                AppHost.Online();
            }
            // The server still reports Retrasado for tk-1002, so the offline start was not sent
            // when the connection returned.
            Assert.Equal(Constants.Retrasado, (string)Api("/api/v1/Ticket/GetByTecnico/usr-tec-1").Single(t => (string)t["Id"] == "tk-1002")["Estado"]);

            // A refresh online keeps the start that waits for upload.
            AppHost.OnMain(() => vm.RefreshListCommand.Execute(null));
            // Waiting for IsBusy to clear ensures the list has reloaded before the card is read.
            Assert.True(AppHost.WaitFor(() => !vm.IsBusy, TimeSpan.FromSeconds(10)));
            Assert.Equal(Constants.EnProceso, Card(vm, "tk-1002").Estado);
        }

        [Fact]
        public void AnImpedimentNeedsAnEventAndMakesTheTicketPendiente()
        {
            FreshStart();
            LoginTests.LogInOnline(LoginTests.Tecnico, LoginTests.TecnicoPassword, "1001");
            var vm = Open<TareaPendienteViewModel>("TareasPendientes");

            // The impediment command on tk-1003 opens CrearImpedimentoPage, whose view model is
            // taken from the page.
            AppHost.OnMain(() => vm.CreateImpedimentCommand.Execute(Card(vm, "tk-1003")));
            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is CrearImpedimentoPage, TimeSpan.FromSeconds(10)));
            var impedimento = (CrearImpedimentoViewModel)AppHost.CurrentPage.BindingContext;
            var mark = AppHost.Output.Length;
            // Running the command with no event text must raise the alert; the mark limits the
            // search to this attempt.
            AppHost.OnMain(() => impedimento.CreateImpedimentCommand.Execute(null));
            Assert.True(AppHost.WaitForOutput(mark, "[alert] Alerta: Digite el evento"), AppHost.Output);

            impedimento.EventImpediment = "Sin repuesto en bodega";
            AppHost.OnMain(() => impedimento.CreateImpedimentCommand.Execute(null));
            // With an event, the app returns to the ticket list and the card becomes Pendiente,
            // which hides the solve action.
            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is TareaPendientePage && Card(vm, "tk-1003").Estado == Constants.Pendiente, TimeSpan.FromSeconds(10)), AppHost.Output);
            Assert.False(Card(vm, "tk-1003").IsVisibleSolveTask);
            // The ticket drops out of the technician's server list, and the stored copy keeps the
            // event text with EstadoImpedimento left false.
            Assert.DoesNotContain(Api("/api/v1/Ticket/GetByTecnico/usr-tec-1"), t => (string)t["Id"] == "tk-1003");
            var stored = new DataService().FindWithChildren<TareaPendiente>("tk-1003", true);
            Assert.Equal("Sin repuesto en bodega", stored.Impedimento.Evento);
            Assert.False(stored.EstadoImpedimento);
        }
    }
}
