/*
 * Creates requests as the client and lists tickets as the router. Open navigates by menu key and
 * waits for a view model of the given type that passes its loaded check. OpenForm reaches the
 * request form through the request-type menu. Choose opens a list page from the form, picks an
 * item by its Nombre or Descripcion, and waits until the form holds it. Fill sets the
 * classification, priority and description, then chooses the site, asset and cause. Created finds
 * the new ticket on the server by its description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FieldServiceMobile.Models;
using FieldServiceMobile.Services;
using FieldServiceMobile.ViewModels;
using FieldServiceMobile.Views;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace FieldServiceMobile.Tests
{
    public class SolicitudesTests
    {
        /// <summary>Opens the page of a menu key and waits for its view model to be done loading.</summary>
        internal static T Open<T>(string key, Func<T, bool> loaded) where T : class
        {
            AppHost.OnMain(() => new NavigationService().NavigateOnPage(key));
            // The type test comes first, so loaded is only called on a T.
            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage.BindingContext is T vm && loaded(vm), TimeSpan.FromSeconds(20)), AppHost.Output);
            return (T)AppHost.CurrentPage.BindingContext;
        }

        /// <summary>The client's request form, opened from the request types' menu with the chosen type.</summary>
        static CrearSolicitudViewModel OpenForm(string tipo)
        {
            AppHost.OnMain(() => new NavigationService().NavigateOnPage("TipoSolicitud"));
            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is TipoSolicitudPage, TimeSpan.FromSeconds(10)));
            var menu = (MenuTipoSolicitudViewModel)AppHost.CurrentPage.BindingContext;
            // Selecting the request type in the list opens the form for it; the next wait checks
            // that the form's TipoSolicitud matches.
            AppHost.OnMain(() => AppHost.CurrentPage.FindByName<ListView>("menuPrincipal").SelectedItem = menu.Items.Single(m => m.Text == tipo));
            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage.BindingContext is CrearSolicitudViewModel vm && vm.TipoSolicitud == tipo, TimeSpan.FromSeconds(20)), AppHost.Output);
            return (CrearSolicitudViewModel)AppHost.CurrentPage.BindingContext;
        }

        /// <summary>Opens a list page of the form, chooses the item, and waits for the form to hold it.</summary>
        static void Choose<T>(string key, Func<T, IEnumerable<object>> items, Action<T, object> select, string text, Func<bool> chosen) where T : class
        {
            var vm = Open<T>(key, v => items(v) != null);
            // After the selection, the list page must return to CrearSolicitudPage, and chosen
            // confirms that the form now holds the item.
            AppHost.OnMain(() => select(vm, items(vm).Single(i => Describe(i) == text)));
            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is CrearSolicitudPage && chosen(), TimeSpan.FromSeconds(10)), AppHost.Output);
        }

        /// <summary>
        /// Nombre is read when the type has it, otherwise Descripcion. If a type has neither,
        /// GetProperty returns null and the call throws NullReferenceException.
        /// </summary>
        static string Describe(object item) => (string)(item.GetType().GetProperty("Nombre") ?? item.GetType().GetProperty("Descripcion")).GetValue(item);

        static void Fill(CrearSolicitudViewModel form, string sede, string activo, string causa)
        {
            AppHost.OnMain(() =>
            {
                // The classification is matched on the form's TipoSolicitud, so the catalog must
                // use the same text as the request type.
                form.ClasificacionSelect = form.ClassificationTask.Single(c => c.Descripcion == form.TipoSolicitud);
                form.PrioridadSelect = form.Prioridad.Single(p => p.Descripcion == "Alta");
                form.DescripcionSolicitud = "El surtidor gotea";
            });
            Choose<SedeViewModel>("Sedes", v => v.Sede, (v, i) => v.SedeSelect = (SedeModel)i, sede, () => form.SedeSelect?.Nombre == sede);
            // A null asset skips both the asset and the cause, so a plain request chooses only its
            // site.
            if (activo == null) return;
            Choose<ActivoLicenciaViewModel>("Activos", v => v.ActivoLicencia, (v, i) => v.ActivoLicenciaSelect = (ActivoTicketProject)i, activo, () => form.ActivoLicenciaSelect?.Descripcion == activo);
            Choose<CausasViewModel>("Causas", v => v.Causas, (v, i) => v.CausasSelect = (CatalogoDeFalla)i, causa, () => form.CausasSelect?.Descripcion == causa);
        }

        static JToken Created(string descripcion) =>
            TareaPendienteTests.Api("/api/v1/Ticket/GetByEnrrutador/usr-enr-1").LastOrDefault(t => (string)t["TicketDescripcion"] == descripcion);

        [Fact]
        public void ABreakdownRequestReachesTheServerWithItsAssetCodeAndRouter()
        {
            TareaPendienteTests.FreshStart();
            LoginTests.LogInOnline("cliente@andinos.com.co", "Cliente#2026", "1001");
            var form = OpenForm(Constants.TipoAveria);
            Fill(form, "Estación Centro", "Surtidor 1", "Fuga de combustible");

            AppHost.OnMain(() => form.CreateTaskCommand.Execute(null));
            // After creation the form clears the site and the description, and that is the sign
            // the request was sent.
            Assert.True(AppHost.WaitFor(() => form.SedeSelect == null && form.DescripcionSolicitud == "", TimeSpan.FromSeconds(10)), AppHost.Output);
            var ticket = Created("El surtidor gotea");
            Assert.Equal("act-1", (string)ticket["ActivoLicencia"]["IdActivo"]);
            Assert.Equal("Surtidores", (string)ticket["ActivoLicencia"]["Categoria"]);
            Assert.Equal("M1", (string)ticket["ClaseAviso"]);
            Assert.Equal("Fuga de combustible", (string)ticket["Causas"].Single()["Descripcion"]);
            Assert.Equal("Centro", (string)ticket["Sede"]["Zona"]);
            Assert.Equal("usr-cli-1", (string)ticket["UsuarioCreador"]["Id"]);
        }

        [Fact]
        public void APlainRequestNeedsNoAssetAndABreakdownDoes()
        {
            TareaPendienteTests.FreshStart();
            LoginTests.LogInOnline("cliente@andinos.com.co", "Cliente#2026", "1001");
            var form = OpenForm(Constants.TipoAveria);
            var sedes = Open<SedeViewModel>("Sedes", v => v.Sede != null);
            Assert.Equal(3, sedes.Sede.Count);
            // The filter "nor" narrows the three sites to one.
            sedes.FilterSede = "nor";
            Assert.True(AppHost.WaitFor(() => sedes.Sede.Select(x => x.Nombre).SequenceEqual(new[] { "Estación Norte" }), TimeSpan.FromSeconds(10)));
            // The site list is closed without a choice, so Fill opens it again and makes its own
            // pick.
            AppHost.OnMain(() => Application.Current.MainPage.Navigation.PopAsync());

            Fill(form, "Estación Norte", null, null);
            var mark = AppHost.Output.Length;
            AppHost.OnMain(() => form.CreateTaskCommand.Execute(null));
            // A breakdown without an asset is refused with an alert and nothing is sent.
            Assert.True(AppHost.WaitForOutput(mark, "[alert] Alerta: Debe seleccionar un activo licencia"), AppHost.Output);

            form = OpenForm(Constants.TipoSolicitud);
            Fill(form, "Estación Norte", null, null);
            AppHost.OnMain(() => form.CreateTaskCommand.Execute(null));
            Assert.True(AppHost.WaitFor(() => form.SedeSelect == null, TimeSpan.FromSeconds(10)), AppHost.Output);
            var ticket = Created("El surtidor gotea");
            Assert.Equal("M2", (string)ticket["ClaseAviso"]);
            // A plain request is sent with an empty asset id and class M2, while a breakdown uses
            // M1.
            Assert.Equal("", (string)ticket["ActivoLicencia"]["IdActivo"]);
            Assert.Equal("Norte", (string)ticket["Sede"]["Zona"]);
        }

        [Fact]
        public void RouterSeesTheTicketsRoutedToThemAndOneWithNoneTheEmptyPanel()
        {
            TareaPendienteTests.FreshStart();
            LoginTests.LogInOnline("enrrutador@andinos.com", "Enrruta#2026", "1001");
            var vm = Open<TareaPendienteEnrrutadorViewModel>("TareasPendientesByEnrrutador", v => v.Items != null && !v.IsBusy);
            Assert.Equal(new[] { "tk-1001", "tk-1002", "tk-1003", "tk-1004" }, vm.Items.Select(t => t.Id));
            Assert.Equal("Estación Centro", vm.Items.First().Sede.NombreSede);
            Assert.True(vm.IsVisibleList && !vm.IsVisibleNotTask);

            var before = vm.Items;
            AppHost.OnMain(() => vm.RefreshListCommand.Execute(null));
            // The refresh assigns a new Items collection, so a different reference shows that the
            // list was reloaded.
            Assert.True(AppHost.WaitFor(() => vm.Items != before && !vm.IsBusy, TimeSpan.FromSeconds(10)));
            Assert.Equal(4, vm.Items.Count);

            LoginTests.LogInOnline("admin@andinos.com", "Admin#2026", "1001");
            vm = Open<TareaPendienteEnrrutadorViewModel>("TareasPendientesByEnrrutador", v => v.Items != null && !v.IsBusy);
            // The admin has no tickets routed to them, so the empty panel shows in place of the
            // list.
            Assert.Empty(vm.Items);
            Assert.True(vm.IsVisibleNotTask && !vm.IsVisibleList);
        }
    }
}
