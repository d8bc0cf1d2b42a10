/*
 * Drives the login page through its view model, the way a user would. OpenLogin clears the saved
 * app properties and shows the login page. TypeEmail sets the user name and waits for the company
 * list the app loads for it. LogIn sets the password and company and runs the sign-in command. The
 * tests then check what each path leaves behind: the stored session row and roles after an online
 * sign-in, the alerts for refused sign-ins, an offline sign-in against the stored user, and the
 * credentials restored after a relaunch. Every change to the view model goes through
 * AppHost.OnMain, and assertions poll from the test thread with AppHost.WaitFor.
 */
using System;
using System.ComponentModel;
using System.Linq;
using FieldServiceMobile.Models;
using FieldServiceMobile.Services;
using FieldServiceMobile.ViewModels;
using FieldServiceMobile.Views;
using Xamarin.Forms;
using Xunit;

namespace FieldServiceMobile.Tests
{
    /// <summary>
    /// The constants and the helpers below are internal so the other test classes can sign in with
    /// the same account through LogInOnline.
    /// </summary>
    public class LoginTests
    {
        public const string Tecnico = "tecnico@andinos.com";
        public const string TecnicoPassword = "Tecnico#2026";

        /// <summary>
        /// The login page as the app opens it, with its view model, for a user with no saved
        /// credentials (restoring them is the restart test's).
        /// </summary>
        internal static LoginViewModel OpenLogin()
        {
            AppHost.Start();
            AppHost.OnMain(() =>
            {
                // This runs before the page is set, so the new page is never built from properties
                // left by an earlier test.
                Application.Current.Properties.Clear();
                new NavigationService().SetMainPage("LoginPage");
            });
            // The cast on the next line only holds once the current page is a LoginPage, so a slow
            // navigation fails here after 10 seconds rather than with an InvalidCastException.
            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is LoginPage, TimeSpan.FromSeconds(10)));
            return (LoginViewModel)AppHost.CurrentPage.BindingContext;
        }

        /// <summary>Types the email and waits for the company picker to fill.</summary>
        /// <summary>Types the email and waits until the company picker is filled and settled (no change for a second).</summary>
        internal static void TypeEmail(LoginViewModel vm, string email)
        {
            // The timestamp starts at the call, so the wait needs at least one quiet second even
            // if no event fires. For example, if the list fills at 0.3 s and another property
            // changes at 0.8 s, the wait ends at about 1.8 s.
            var changed = DateTime.UtcNow;
            PropertyChangedEventHandler seen = (s, e) => changed = DateTime.UtcNow;
            vm.PropertyChanged += seen;
            AppHost.OnMain(() => vm.UserName = email);
            Assert.True(AppHost.WaitFor(() => vm.LoadEmpresaPicker?.Count > 0 && DateTime.UtcNow - changed > TimeSpan.FromSeconds(1),
                TimeSpan.FromSeconds(20)), AppHost.Output);
            vm.PropertyChanged -= seen;
        }

        /// <summary>
        /// Picks the company by id from the list TypeEmail filled, and First throws if that id is
        /// not listed. It returns without waiting, so callers wait for the menu page or for an
        /// alert themselves.
        /// </summary>
        internal static void LogIn(LoginViewModel vm, string password, string companyId)
        {
            AppHost.OnMain(() =>
            {
                vm.UserPassword = password;
                vm.GroupSelectAdd = vm.LoadEmpresaPicker.First(c => c.CompanyID == companyId);
                vm.LoginSSOApiCommand.Execute(null);
            });
        }

        /// <summary>Signs in online and waits for the menu.</summary>
        internal static void LogInOnline(string email, string password, string companyId)
        {
            // Online mode is forced first, so a test that left the host offline still signs in
            // against the server rather than the stored user.
            AppHost.Online();
            var vm = OpenLogin();
            TypeEmail(vm, email);
            LogIn(vm, password, companyId);
            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is MenuMasterPage, TimeSpan.FromSeconds(20)), AppHost.Output);
        }

        [Fact]
        public void OnlineLoginStoresTheSessionAndOpensTheMenu()
        {
            var vm = OpenLogin();
            TypeEmail(vm, Tecnico);
            // Online, both companies of this user are offered in this order. The offline test
            // expects only the company used at the last online sign-in.
            Assert.Equal(new[] { "1001", "1002" }, vm.LoadEmpresaPicker.Select(c => c.CompanyID));

            LogIn(vm, TecnicoPassword, "1002");

            Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is MenuMasterPage, TimeSpan.FromSeconds(20)), AppHost.Output);
            var user = new DataService().Get<LoginCompanyUserModel>(true).Single();
            Assert.Equal(Tecnico, user.Email);
            // The stored password must not be just the Base64 of the typed text.
            Assert.NotEqual(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(TecnicoPassword)), user.Password);
            Assert.True(user.EstadoSesion);
            // The same pick is stored in two forms, "emp-1002" in EmpresaIDField and "1002" in
            // EmpresaUser.CompanyID, so both are checked.
            Assert.Equal("emp-1002", user.EmpresaIDField);
            Assert.Equal("1002", user.EmpresaUser.CompanyID);
            Assert.Equal(new[] { Constants.RolTecnico }, user.Roles.Select(r => r.RoleName));
            Assert.Equal(new[] { Constants.RolTecnico }, App.RolesUser.Select(r => r.RoleName));
            // The priority list is polled rather than read at once, because it is not guaranteed
            // to be loaded when the menu appears. Three entries are expected.
            Assert.True(AppHost.WaitFor(() => App.ListaPrioridad?.Count == 3, TimeSpan.FromSeconds(10)));
            Assert.Equal(Tecnico, Application.Current.Properties["UserNameDefault"]);
        }

        [Fact]
        public void OnlineRefusalsShowTheirAlerts()
        {
            var vm = OpenLogin();
            TypeEmail(vm, Tecnico);

            // Output only grows, so each check records its length first, and WaitForOutput only
            // matches text written after that mark. An alert from an earlier step therefore cannot
            // satisfy a later wait.
            var mark = AppHost.Output.Length;
            LogIn(vm, "", "1001");
            Assert.True(AppHost.WaitForOutput(mark, "[alert] Alerta: Digite la contraseña"), AppHost.Output);

            mark = AppHost.Output.Length;
            LogIn(vm, "wrong", "1001");
            Assert.True(AppHost.WaitForOutput(mark, "[alert] Error: Usuario o contraseña incorrectos"), AppHost.Output);
            Assert.IsType<LoginPage>(AppHost.CurrentPage);
            // The sign-in command must have finished before the user name is changed in the next
            // step.
            Assert.True(AppHost.WaitFor(() => !vm.IsBusy, TimeSpan.FromSeconds(5)));

            mark = AppHost.Output.Length;
            // Setting the user name alone starts the lookup, so an unknown user gets its message
            // without any sign-in command.
            AppHost.OnMain(() => vm.UserName = "nadie@andinos.com");
            Assert.True(AppHost.WaitForOutput(mark, "El usuario nadie@andinos.com No Existe"), AppHost.Output);
        }

        [Fact]
        public void OfflineLoginUsesTheStoredUser()
        {
            // The online sign-in stores the user and the company locally, and the offline path
            // below signs in against that stored copy.
            LogInOnline(Tecnico, TecnicoPassword, "1001");
            try
            {
                AppHost.Offline();
                var vm = OpenLogin();
                TypeEmail(vm, Tecnico);
                Assert.Equal(new[] { "1001" }, vm.LoadEmpresaPicker.Select(c => c.CompanyID));
                Assert.True(vm.IsEnablePassword && vm.IsEnableCompany);

                var mark = AppHost.Output.Length;
                LogIn(vm, "wrong", "1001");
                Assert.True(AppHost.WaitForOutput(mark, "[alert] Error: El Usuario y/o Contraseña no Coinciden"), AppHost.Output);

                LogIn(vm, TecnicoPassword, "1001");
                Assert.True(AppHost.WaitFor(() => AppHost.CurrentPage is MenuMasterPage, TimeSpan.FromSeconds(20)), AppHost.Output);
                Assert.Equal(Constants.RolTecnico, App.RolesUser.Single().RoleName);
            }
            finally
            {
                // Online mode is restored even when an assertion fails, so later tests do not
                // start offline.
                AppHost.Online();
            }
        }

        [Fact]
        public void RestartBringsBackTheSavedCredentials()
        {
            LogInOnline(Tecnico, TecnicoPassword, "1002");

            var before = Application.Current;
            // The wait compares against the old Application instance, so the LoginPage left over
            // from before the relaunch cannot satisfy it.
            Android.Runtime.AndroidHost.Launch(typeof(FieldServiceMobile.Droid.SplashScreen).Assembly);
            Assert.True(AppHost.WaitFor(() => Application.Current != before && AppHost.CurrentPage is LoginPage, TimeSpan.FromSeconds(20)));

            var vm = (LoginViewModel)AppHost.CurrentPage.BindingContext;
            Assert.Equal(Tecnico, vm.UserName);
            // The restored password must equal the typed text, so the saved value has to be
            // readable back.
            Assert.Equal(TecnicoPassword, vm.UserPassword);
            // The company list is reloaded after the relaunch, so the restored selection and the
            // enabled fields are polled for up to 20 seconds.
            Assert.True(AppHost.WaitFor(() => vm.LoadEmpresaPicker?.Any(c => c.CompanyID == "1002") == true
                && vm.IsEnablePassword && vm.IsEnableCompany && vm.GroupSelectAdd?.CompanyID == "1002", TimeSpan.FromSeconds(20)), AppHost.Output);
        }
    }
}
