/*
 * Covers uploading work that was done offline. WorkOffline signs in online, then goes offline,
 * starts tk-1001 and tk-1002, records an impediment on tk-1003 and resolves tk-1002, and finally
 * goes back online. The first test sends the waiting ticket by hand from the pending list, first
 * with a token the server refuses and then after a new sign-in. The second test runs the Android
 * background jobs, then checks the server states and that no local work is left to validate, count
 * or list.
 */
using System;
using System.Linq;
using Android.Runtime;
using FieldServiceMobile.Models;
using FieldServiceMobile.Services;
using FieldServiceMobile.ViewModels;
using FieldServiceMobile.Views;
using Xunit;

namespace FieldServiceMobile.Tests
{
    public class SincronizacionTests
    {
        /// <summary>
        /// Single throws if the id is not in the router's list, so a missing ticket fails the test
        /// at once.
        /// </summary>
        static string EstadoEnServidor(string id) =>
            (string)TareaPendienteTests.Api("/api/v1/Ticket/GetByEnrrutador/usr-enr-1").Single(t => (string)t["Id"] == id)["Estado"];

        /// <summary>With the replacement stopped: tk-1001 started, tk-1003 blocked, tk-1002 started and resolved.</summary>
        static void WorkOffline()
        {
            TareaPendienteTests.FreshStart();
            LoginTests.LogInOnline(LoginTests.Tecnico, LoginTests.TecnicoPassword, "1001");
            var tickets = TareaPendienteTests.Open<TareaPendienteViewModel>("TareasPendientes");
            AppHost.Offline();
            try
            {
                AppHost.OnMain(() => tickets.StartTaskCommand.Execute(tickets.Items.Single(t => t.Id == "tk-1001")));
                AppHost.OnMain(() => tickets.StartTaskCommand.Execute(tickets.Items.Single(t => t.Id == "tk-1002")));
                // Waiting for the solve action on tk-1002 confirms that its start was applied
                // before the impediment and the resolution.
                Assert.True(AppHost.WaitFor(() => tickets.Items.Single(t => t.Id == "tk-1002").IsVisibleSolveTask, TimeSpan.FromSeconds(10)));

                AppHost.OnMain(() => tickets.CreateImpedimentCommand.Execute(tickets.Items.Single(t => t.Id == "tk-1003")));
                Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is CrearImpedimentoPage, TimeSpan.FromSeconds(10)));
                var impedimento = (CrearImpedimentoViewModel)AppHost.CurrentPage.BindingContext;
                // Without a description, the impediment would have nothing to record.
                impedimento.EventImpediment = "Sin repuesto";
                AppHost.OnMain(() => impedimento.CreateImpedimentCommand.Execute(null));
                Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is TareaPendientePage, TimeSpan.FromSeconds(10)), AppHost.Output);

                AppHost.OnMain(() => tickets.SolveTaskCommand.Execute(tickets.Items.Single(t => t.Id == "tk-1002")));
                Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is ResolverTareaPage, TimeSpan.FromSeconds(10)));
                var resolver = (ResolverTareaViewModel)AppHost.CurrentPage.BindingContext;
                resolver.Solucion = "Se ajustó la correa";
                AppHost.OnMain(() => resolver.CloseTaskCommand.Execute(null));
                Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is TareaPendientePage, TimeSpan.FromSeconds(10)), AppHost.Output);
            }
            finally
            {
                AppHost.Online();
            }
        }

        static TareasPendientesSyncViewModel OpenPending() =>
            SolicitudesTests.Open<TareasPendientesSyncViewModel>("TareaPendienteSync", v => v.Items != null);

        [Fact]
        public void SendingAWaitingTicketUploadsItAndAFailedUploadKeepsIt()
        {
            WorkOffline();
            var pending = OpenPending();
            // tk-1001 was only started and is not listed, while the resolved and the blocked
            // tickets are. The ids are sorted because their order is not checked.
            Assert.Equal(new[] { "tk-1002", "tk-1003" }, pending.Items.Select(t => t.Id).OrderBy(i => i));
            var menu = SolicitudesTests.Open<MenuPendienteViewModel>("TipoTareaPendiente", v => v.Items != null);
            // The menu counter must agree with the two listed items.
            Assert.Equal(2, menu.Items.Single(m => m.Id == "TareaPendienteSync").Contador);

            // The replacement starts again: the app's token is refused and nothing is uploaded.
            AppHost.Reset();
            pending = OpenPending();
            AppHost.OnMain(() => pending.SendTaskCommand.Execute(pending.Items.Single(t => t.Id == "tk-1002")));
            // With the token refused, the busy flag clears but both items stay and the local
            // solution still exists.
            Assert.True(AppHost.WaitFor(() => !pending.IsBusy, TimeSpan.FromSeconds(10)));
            Assert.Equal(2, pending.Items.Count);
            Assert.NotNull(new DataService().FindWithChildren<TicketSolucionModel>("tk-1002", false));

            // A new online sign-in gets a token the server accepts.
            LoginTests.LogInOnline(LoginTests.Tecnico, LoginTests.TecnicoPassword, "1001");
            pending = OpenPending();
            AppHost.OnMain(() => pending.SendTaskCommand.Execute(pending.Items.Single(t => t.Id == "tk-1002")));
            Assert.True(AppHost.WaitFor(() => pending.Items.Select(t => t.Id).SequenceEqual(new[] { "tk-1003" }), TimeSpan.FromSeconds(10)), AppHost.Output);
            Assert.Equal(Constants.Cerrado, EstadoEnServidor("tk-1002"));
            // After tk-1002 is uploaded, only the blocked tk-1003 is still counted.
            Assert.Equal(1, App.CantidadRegistrosPendientesSincronizar);
        }

        [Fact]
        public void TheBackgroundJobsUploadTheRest()
        {
            WorkOffline();
            // The jobs run in the background, so the server states are polled for up to 20
            // seconds: started becomes EnProceso, resolved becomes Cerrado, and blocked becomes
            // Pendiente.
            AndroidHost.RunJobs();
            Assert.True(AppHost.WaitFor(() => EstadoEnServidor("tk-1001") == Constants.EnProceso && EstadoEnServidor("tk-1002") == Constants.Cerrado
                && EstadoEnServidor("tk-1003") == Constants.Pendiente, TimeSpan.FromSeconds(20)), AppHost.Output);
            var validate = new ValidateDataDBViewModel();
            // All three checks must report false. Each .Result blocks the polling thread until its
            // task completes.
            Assert.True(AppHost.WaitFor(() => !validate.ValidateDataStartTask().Result && !validate.ValidateDataImpedimentTask().Result
                && !validate.ValidateDataSolveTask().Result, TimeSpan.FromSeconds(10)));
            Assert.True(AppHost.WaitFor(() => App.CantidadRegistrosPendientesSincronizar == 0, TimeSpan.FromSeconds(10)));
            Assert.Empty(OpenPending().Items);
        }
    }
}
