/*
 * Drives the running app as a client through the request list, a request's detail and the
 * satisfaction survey. Each interaction runs on the main thread through AppHost.OnMain, and each
 * result is awaited by polling the current page or the console output. To make a ticket state
 * change fail, the survey tests take ticket tk-1000 out of the fake API's seed. They check the
 * alert and that the page stays put, give the ticket back, retry, and read back what the API
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using FieldServiceMobile.Models;
using FieldServiceMobile.ViewModels;
using FieldServiceMobile.Views;
using Xamarin.Forms;
using Xunit;

namespace FieldServiceMobile.Tests
{
    public class EncuestaTests
    {
        /// <summary>
        /// Every test starts here, so none depends on what an earlier test left behind. The wait
        /// needs both Items set and IsBusy false, because the list is filled after the page opens.
        /// </summary>
        static TareaPendienteClienteViewModel OpenRequests()
        {
            TareaPendienteTests.FreshStart();
            LoginTests.LogInOnline("cliente@andinos.com.co", "Cliente#2026", "1001");
            return SolicitudesTests.Open<TareaPendienteClienteViewModel>("TareasPendientesByCliente", v => v.Items != null && !v.IsBusy);
        }

        /// <summary>
        /// Depth-first over logical children: the element itself, then each descendant. This lets a
        /// test find an Entry at any depth of the page.
        /// </summary>
        static IEnumerable<Element> Views(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Views));

        /// <summary>The survey of the solved request, opened from its card; the page shows it once loaded.</summary>
        static DetalleEncuestaViewModel OpenSurvey()
        {
            var vm = OpenRequests();
            // Single fails unless exactly one request offers the survey; in the seed that is
            // tk-1000, as the first test asserts.
            var solved = vm.Items.Single(t => t.IsVisibleEncuesta);
            AppHost.OnMain(() => vm.ResponderEncuestaCommand.Execute(solved));
            // The page is pushed before the survey data arrives, so the wait looks for an Entry
            // holding the saved text rather than just the page type. Returning on the type alone
            // would hand back a half-filled view model.
            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is DetalleEncuestaPage page
                && Views(page).OfType<Entry>().Any(e => e.Text == "Se cambió el relé de arranque"), TimeSpan.FromSeconds(10)), AppHost.Output);
            return (DetalleEncuestaViewModel)AppHost.CurrentPage.BindingContext;
        }

        /// <summary>The replacement loses the ticket, so changing its state fails, until it is given back.</summary>
        static JsonObject LoseTicket()
        {
            // Single throws if tk-1000 is absent or duplicated, so a test that never calls
            // GiveBack makes every later LoseTicket fail here.
            lock (AppHost.Api.Seed.Tickets)
            {
                var ticket = AppHost.Api.Seed.Tickets.Single(t => (string)t["Id"] == "tk-1000");
                AppHost.Api.Seed.Tickets.Remove(ticket);
                return ticket;
            }
        }

        static void GiveBack(JsonObject ticket)
        {
            // The ticket is appended at the end of the seed list, not put back in its old
            // position.
            lock (AppHost.Api.Seed.Tickets) AppHost.Api.Seed.Tickets.Add(ticket);
        }

        [Fact]
        public void ClientSeesTheirRequestsAndOpensOnesDetail()
        {
            var vm = OpenRequests();
            Assert.Equal(new[] { "tk-1000", "tk-1001" }, vm.Items.Select(t => t.Id));
            // Only the first request offers the survey, which is what OpenSurvey relies on.
            Assert.Equal(new[] { true, false }, vm.Items.Select(t => t.IsVisibleEncuesta));

            AppHost.OnMain(() => vm.SelectCliente = vm.Items.First());
            // Both Codigo and FechaSolicitud are awaited, because the detail fields are filled
            // after the page is already current.
            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is DetalleSolicitudClientePage page
                && ((DetalleSolicitudClienteViewModel)page.BindingContext).Codigo == "5000"
                && ((DetalleSolicitudClienteViewModel)page.BindingContext).FechaSolicitud != null, TimeSpan.FromSeconds(10)), AppHost.Output);
            var detalle = (DetalleSolicitudClienteViewModel)AppHost.CurrentPage.BindingContext;
            Assert.Equal("Compresor", detalle.NombreActivo);
            Assert.Equal("Estación Norte", detalle.Sede.NombreSede);
            // DateTime.ToString() formats in the culture the test runs in, so this compares equal
            // only if FechaCierre is formatted the same way.
            Assert.Equal(new DateTime(2025, 12, 1, 16, 30, 0).ToString(), detalle.FechaCierre);
        }

        [Fact]
        public void AnsweringYesSendsEachAnswerAndResolvesTheTicket()
        {
            var encuesta = OpenSurvey();
            AppHost.OnMain(() => encuesta.EnviarEncuestaSICommand.Execute(null));
            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is PreguntasEncuestaPage, TimeSpan.FromSeconds(10)));
            var preguntas = (PreguntasEncuestaViewModel)AppHost.CurrentPage.BindingContext;
            // Two questions: the first is answered 4 with a reason, the second 2. Once the second
            // is answered, the finish button shows.
            AppHost.OnMain(() => { preguntas.Value4 = true; preguntas.DescripcionPorque = "Tardó dos días"; preguntas.NextAnswerCommand.Execute(null); });
            AppHost.OnMain(() => { preguntas.Value2 = true; preguntas.NextAnswerCommand.Execute(null); });
            Assert.True(preguntas.IsVisibleFinish);

            var ticket = LoseTicket();
            // Only output written after this length is searched, so an older alert cannot satisfy
            // the wait.
            var mark = AppHost.Output.Length;
            AppHost.OnMain(() => preguntas.FinishAnswerCommand.Execute(null));
            Assert.True(AppHost.WaitForOutput(mark, "[alert] Error: Not Found"), AppHost.Output);
            // A failed state change leaves the user on the questions page with the answers kept,
            // so the same command can simply be run again.
            Assert.IsType<PreguntasEncuestaPage>(AppHost.CurrentPage);
            GiveBack(ticket);
            AppHost.OnMain(() => preguntas.FinishAnswerCommand.Execute(null));

            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is TareaPendienteClientePage, TimeSpan.FromSeconds(10)), AppHost.Output);
            var stored = TareaPendienteTests.Api("/api/v1/Tareas/GetEncuestaByTicketId/tk-1000");
            Assert.True((bool)stored["Estado"]);
            // Worked through: Value4 then Value2 are stored as answers 4 and 2, in question order;
            // the reason goes with the first.
            Assert.Equal(new[] { 4, 2 }, stored["Preguntas"].Select(p => (int)p["Respuesta"]));
            Assert.Equal("Tardó dos días", (string)stored["Preguntas"][0]["NoDescripcion"]);
            Assert.Equal(Constants.Resuelto, (string)stored["Ticket"]["Estado"]);
        }

        [Fact]
        public void AnsweringNoNeedsAnObservationAndReopensTheTicket()
        {
            var encuesta = OpenSurvey();
            // Switching to "no" must show both the observation field and the "no" answer before
            // anything is sent.
            AppHost.OnMain(() => encuesta.IsToggled = false);
            Assert.True(encuesta.IsVisibleObs && encuesta.IsVisibleRespNo);
            var mark = AppHost.Output.Length;
            AppHost.OnMain(() => encuesta.EnviarEncuestaNOCommand.Execute(null));
            // With no observation, the command stops at this alert; the ticket is only removed
            // afterwards, so the alert can't come from the request.
            Assert.True(AppHost.WaitForOutput(mark, "[alert] Alerta: Digite una Observación"), AppHost.Output);

            encuesta.ObservacionEncuesta = "El compresor sigue fallando";
            var ticket = LoseTicket();
            mark = AppHost.Output.Length;
            AppHost.OnMain(() => encuesta.EnviarEncuestaNOCommand.Execute(null));
            Assert.True(AppHost.WaitForOutput(mark, "[alert] Error: Not Found"), AppHost.Output);
            // As with the questions, the failure keeps the survey page and its observation, ready
            // for the retry below.
            Assert.IsType<DetalleEncuestaPage>(AppHost.CurrentPage);
            GiveBack(ticket);
            AppHost.OnMain(() => encuesta.EnviarEncuestaNOCommand.Execute(null));
            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is TareaPendienteClientePage, TimeSpan.FromSeconds(10)), AppHost.Output);
            var stored = TareaPendienteTests.Api("/api/v1/Tareas/GetEncuestaByTicketId/tk-1000");
            Assert.Equal("El compresor sigue fallando", (string)stored["Observaciones"]);
            Assert.False((bool)stored["Satisfecho"]);
            // A "no" answer sends the ticket back to pending, while a "yes" answer resolves it.
            Assert.Equal(Constants.Pendiente, (string)stored["Ticket"]["Estado"]);
        }
    }
}
