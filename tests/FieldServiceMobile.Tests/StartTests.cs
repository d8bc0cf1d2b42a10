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

            Assert.True(AppHost.WaitFor(() => AppHost.Output.Contains("[page] LoginPage"), TimeSpan.FromSeconds(20)), AppHost.Output);
            Assert.StartsWith("[activity] SplashScreen\n[activity] MainActivity\n[page] LoginPage\n", AppHost.Output.Replace("\r\n", "\n"));
        }

        [Theory]
        [InlineData("CrearSolicitud", typeof(CrearSolicitudPage))]
        [InlineData("TareaPendienteSync", typeof(TareasPendientesSyncPage))]
        public void PagesThatUseTheAppColorsOpen(string key, Type page)
        {
            AppHost.Start();
            AppHost.OnMain(() => new NavigationService().NavigateOnPage(key));
            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage.GetType() == page, TimeSpan.FromSeconds(10)), AppHost.Output);
            AppHost.OnMain(() => Application.Current.MainPage.Navigation.PopAsync());
        }

        [Fact]
        public void PendingUploadsAreFoundByKind()
        {
            TareaPendienteTests.FreshStart();
            var data = new DataService();
            var validate = new ValidateDataDBViewModel();
            Assert.False(validate.ValidateDataStartTask().Result);
            Assert.False(validate.ValidateDataImpedimentTask().Result);

            data.Insert(new TareaPendiente { Id = "tk-start", Estado = Constants.EnProceso, EstadoIniciar = true });
            data.Insert(new TareaPendiente { Id = "tk-wait", Estado = Constants.Pendiente, EstadoImpedimento = true });
            Assert.True(validate.ValidateDataStartTask().Result);
            Assert.False(validate.ValidateDataImpedimentTask().Result);

            data.Insert(new ImpedimentoTecnicoModel { Evento = "Sin repuesto", IdTarea = "tk-wait" });
            Assert.True(validate.ValidateDataImpedimentTask().Result);

            data.Insert(new TicketSolucionModel { Id = "tk-solved" });
            Assert.True(validate.ValidateDataSolveTask().Result);
            data.DeleteRecursive(new TicketSolucionModel { Id = "tk-solved" }, true);
            Assert.False(validate.ValidateDataSolveTask().Result);
            foreach (var tarea in data.Get<TareaPendiente>(true)) data.DeleteRecursive(tarea, false);
        }
    }
}
