using FieldServiceMobile.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceMobile.Views
{
    /// <summary>
    /// The menu's side panel: the signed-in user, and closing the session.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsuarioPage : ContentPage
    {
        NavigationService navigationService;

        public UsuarioPage()
        {
            InitializeComponent();
            navigationService = new NavigationService();
            nombreUsuario.Text = App.UserName;
            emailUsuario.Text = App.EmailUser;
            nombreEmpresa.Text = App.NombreEmpresa;
        }

        /// <summary>
        /// MainActivity ends the location tracking on "FinalizarUbicacionTec", which also marks the
        /// stored session closed; the app's session ends here and the login page opens.
        /// </summary>
        void CerrarSesion_Clicked(object sender, EventArgs e)
        {
            MessagingCenter.Send<string>(Constants.FinSesionGPS, "FinalizarUbicacionTec");
            App.IsUserLoggedIn = false;
            App.EstadoSesionUser = false;
            navigationService.SetMainPage("LoginPage");
        }
    }
}
