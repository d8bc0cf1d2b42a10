/*
 * Drives the running Android app through AppHost to check startup: the order of the first
 * activities and page, the store-version check that offers or withholds an update dialog, two
 * navigation keys opening their pages, and the local checks in ValidateDataDBViewModel for each
 * kind of work waiting to upload. All tests share one app and its Output log, so a step records
 * the log length first and searches only text written after that mark.
 */
using System;
using System.Linq;
using FieldServiceMobile.Models;
using FieldServiceMobile.Services;
using FieldServiceMobile.ViewModels;
using FieldServiceMobile.Views;
using Xamarin.Forms;
using Xunit;

namespace FieldServiceMobile.Tests
{
    public class StartTests
    {
        [Fact]
        public void LauncherActivityStartsTheAppOnTheLoginPage()
        {
            AppHost.Start();

            // Startup is asynchronous, so the test waits for the login page line before checking
            // order; passing Output as the message shows the log on a timeout.
            Assert.True(AppHost.WaitFor(() => AppHost.Output.Contains("[page] LoginPage"), TimeSpan.FromSeconds(20)), AppHost.Output);
            // Line endings are normalised to \n so the exact order check holds whether the log
            // uses \r\n or \n.
            Assert.StartsWith("[activity] SplashScreen\n[activity] MainActivity\n[page] LoginPage\n", AppHost.Output.Replace("\r\n", "\n"));
        }

        /// <summary>Starts the app again, as the launcher does, and waits for its login page.</summary>
        static int Relaunch()
        {
            // The returned mark lets callers search only output from this launch, not dialogs
            // logged by earlier ones.
            var mark = AppHost.Output.Length;
            // The old Application.Current lets the wait tell a new app instance from the one
            // already showing a LoginPage.
            var before = Application.Current;
            Android.Runtime.AndroidHost.Launch(typeof(FieldServiceMobile.Droid.SplashScreen).Assembly);
            Assert.True(AppHost.WaitFor(() => Application.Current != before && AppHost.CurrentPage is LoginPage, TimeSpan.FromSeconds(20)));
            return mark;
        }

        [Fact]
        public void ANewerVersionInTheStoreOffersTheUpdate()
        {
            AppHost.Start();
            AppHost.Reset();
            var mark = Relaunch();
            Assert.True(AppHost.WaitForOutput(mark, "[dialog] Actualizar Versión: Usted no cuenta con la ultima versión de la aplicación [Actualizar]"), AppHost.Output);

            mark = AppHost.Output.Length;
            // The tap runs on the main thread, and the inner assert fails if no button with that
            // text exists.
            AppHost.OnMain(() => Assert.True(Android.Runtime.AndroidHost.TapDialogButton("Actualizar")));
            Assert.True(AppHost.WaitForOutput(mark, "[intent] android.intent.action.VIEW market://details?id=com.fieldservice.mobile"), AppHost.Output);
        }

        [Fact]
        public void AnEqualVersionInTheStoreShowsNothing()
        {
            AppHost.Start();
            AppHost.Reset();
            // With the package's store version set to 1.0, the relaunch is expected to find no
            // newer release and show no dialog.
            AppHost.Api.Seed.Store["com.fieldservice.mobile"] = "1.0";
            var mark = Relaunch();
            // Passing means no update dialog text appeared after the mark within three seconds, so
            // this test takes at least that long.
            Assert.False(AppHost.WaitFor(() => AppHost.Output.IndexOf("[dialog] Actualizar", mark, StringComparison.Ordinal) >= 0, TimeSpan.FromSeconds(3)));
        }

        [Theory]
        [InlineData("CrearSolicitud", typeof(CrearSolicitudPage))]
        [InlineData("TareaPendienteSync", typeof(TareasPendientesSyncPage))]
        public void PagesThatUseTheAppColorsOpen(string key, Type page)
        {
            AppHost.Start();
            AppHost.OnMain(() => new NavigationService().NavigateOnPage(key));
            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage.GetType() == page, TimeSpan.FromSeconds(10)), AppHost.Output);
            // Popping back keeps later tests in the shared app from starting on this page.
            AppHost.OnMain(() => Application.Current.MainPage.Navigation.PopAsync());
        }

        [Fact]
        public void PendingUploadsAreFoundByKind()
        {
            // FreshStart empties the ticket and impediment tables and the stored solutions, so
            // every check starts false.
            TareaPendienteTests.FreshStart();
            var data = new DataService();
            var validate = new ValidateDataDBViewModel();
            Assert.False(validate.ValidateDataStartTask().Result);
            Assert.False(validate.ValidateDataImpedimentTask().Result);

            // A started ticket flagged EstadoIniciar counts as a pending start, but a flagged
            // Pendiente ticket alone does not satisfy the impediment check.
            data.Insert(new TareaPendiente { Id = "tk-start", Estado = Constants.EnProceso, EstadoIniciar = true });
            data.Insert(new TareaPendiente { Id = "tk-wait", Estado = Constants.Pendiente, EstadoImpedimento = true });
            Assert.True(validate.ValidateDataStartTask().Result);
            Assert.False(validate.ValidateDataImpedimentTask().Result);

            // The impediment check turns true only once an ImpedimentoTecnicoModel row exists.
            data.Insert(new ImpedimentoTecnicoModel { Evento = "Sin repuesto", IdTarea = "tk-wait" });
            Assert.True(validate.ValidateDataImpedimentTask().Result);

            data.Insert(new TicketSolucionModel { Id = "tk-solved" });
            Assert.True(validate.ValidateDataSolveTask().Result);
            data.DeleteRecursive(new TicketSolucionModel { Id = "tk-solved" }, true);
            Assert.False(validate.ValidateDataSolveTask().Result);
            // Removes the inserted tickets so they do not carry over into later tests on the same
            // database.
            foreach (var tarea in data.Get<TareaPendiente>(true)) data.DeleteRecursive(tarea, false);
        }
    }
}
