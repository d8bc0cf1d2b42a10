/*
 * Checks the side menu that follows sign-in: which entries each role sees, that each entry opens
 * its page, and that closing the session returns to the login page. Menu finds the MenuPage inside
 * the detail NavigationPage of the MenuMasterPage, and Entries reads the ids of its items. Open
 * selects an entry in the list view and pops back to the menu. Each LoginTests.LogInOnline call
 * replaces the main page, so the menu is read fresh after every sign-in.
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
    public class MenuTests
    {
        /// <summary>
        /// The casts assume the current page is a MenuMasterPage whose Detail is a NavigationPage.
        /// Called at any other point, this throws InvalidCastException.
        /// </summary>
        static MenuPage Menu() => (MenuPage)((NavigationPage)((MenuMasterPage)AppHost.CurrentPage).Detail).CurrentPage;

        static string[] Entries() => ((MenuViewModel)Menu().BindingContext).Items.Select(m => m.Id).ToArray();

        /// <summary>Taps the entry, checks the page it opens, and goes back to the menu.</summary>
        static void Open(string id, Type page)
        {
            AppHost.OnMain(() =>
            {
                var list = Menu().FindByName<ListView>("menuPrincipal");
                // Setting SelectedItem stands in for a tap and is what starts navigation. Single
                // throws if the id is missing or appears twice.
                list.SelectedItem = list.ItemsSource.Cast<MenuModel>().Single(m => m.Id == id);
            });
            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage.GetType() == page, TimeSpan.FromSeconds(10)), id + " did not open " + page.Name);
            // The wait after the pop makes sure the next Open starts from the master page.
            AppHost.OnMain(() => Application.Current.MainPage.Navigation.PopAsync());
            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is MenuMasterPage, TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void EachRoleSeesItsEntriesAndEachEntryOpensItsPage()
        {
            TareaPendienteTests.FreshStart();
            // One programmed ticket with UsuarioCierreId usr-tec-1 is inserted so the technician's
            // only entry shows a count of 1. The finally block removes it so the later sign-ins by
            // other roles do not see it.
            new DataService().Insert(new TareaPendiente { Id = "tk-menu-1", UsuarioCierreId = "usr-tec-1", Estado = Constants.Programado });
            try
            {
                LoginTests.LogInOnline(LoginTests.Tecnico, LoginTests.TecnicoPassword, "1001");
                Assert.Equal(new[] { "TipoTareaPendiente" }, Entries());
                var tickets = ((MenuViewModel)Menu().BindingContext).Items.Single();
                Assert.True(tickets.IsVisible);
                Assert.Equal(1, tickets.Contador);
            }
            finally
            {
                new DataService().DeleteRecursive(new TareaPendiente { Id = "tk-menu-1" }, false);
            }

            LoginTests.LogInOnline("cliente@andinos.com.co", "Cliente#2026", "1001");
            Assert.Equal(new[] { "TipoSolicitud", "TareasPendientesByCliente" }, Entries());

            LoginTests.LogInOnline("enrrutador@andinos.com", "Enrruta#2026", "1001");
            Assert.Equal(new[] { "TareasPendientesByEnrrutador" }, Entries());

            LoginTests.LogInOnline("admin@andinos.com", "Admin#2026", "1001");
            Assert.Equal(new[] { "TipoTareaPendiente", "TipoSolicitud", "TareasPendientesByCliente", "TareasPendientesByEnrrutador" }, Entries());
            // The admin gets the same first entry as the technician, but with IsVisible false.
            Assert.False(((MenuViewModel)Menu().BindingContext).Items.First().IsVisible);
            Open("TipoTareaPendiente", typeof(TipoTareaPendientePage));
            Open("TipoSolicitud", typeof(TipoSolicitudPage));
            Open("TareasPendientesByCliente", typeof(TareaPendienteClientePage));
            Open("TareasPendientesByEnrrutador", typeof(TareaPendienteEnrrutadorPage));
        }

        [Fact]
        public void ClosingTheSessionReturnsToTheLoginPage()
        {
            // The position is set before signing in; at the end the test expects a location row
            // marked FinSesionGPS.
            Environment.SetEnvironmentVariable("FIELDSERVICE_POSITION", "4.6097,-74.0817");
            LoginTests.LogInOnline(LoginTests.Tecnico, LoginTests.TecnicoPassword, "1001");
            var panel = (UsuarioPage)((MenuMasterPage)AppHost.CurrentPage).Master;
            Assert.Equal("Tomás Rivera", panel.FindByName<Label>("nombreUsuario").Text);
            Assert.Equal("Servicios Andinos", panel.FindByName<Label>("nombreEmpresa").Text);

            // The panel holds exactly one Button. SendClicked raises its Clicked event as a tap
            // would.
            AppHost.OnMain(() => ((IButtonController)((StackLayout)panel.Content).Children.OfType<Button>().Single()).SendClicked());

            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is LoginPage, TimeSpan.FromSeconds(10)));
            Assert.False(App.EstadoSesionUser);
            // The stored session flag is polled for up to 20 seconds because it is cleared later
            // than App.EstadoSesionUser.
            Assert.True(AppHost.WaitFor(() => !new DataService().Get<LoginCompanyUserModel>(false).Single().EstadoSesion, TimeSpan.FromSeconds(20)), AppHost.Output);
            Assert.Contains(new DataService().Get<UsuarioUbicacionModel>(false), u => u.EstadoGPS == Constants.FinSesionGPS);
        }
    }
}
