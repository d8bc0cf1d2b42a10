/*
 * Maps page names to Xamarin.Forms navigation. SetMainPage either replaces the app's root with a
 * NavigationPage around the login page or pushes the menu onto the current stack. NavigateOnPage
 * pushes one page per known name onto Application.Current.MainPage's navigation stack, and
 * PreviousPage pops. Names must match exactly, including case, and an unknown name does nothing.
 * Errors from awaited pushes are shown as an alert through the owned DialogService and are not
 * rethrown.
 */
using FieldServiceMobile.Views;
using System;
using Xamarin.Forms;
using Acr.UserDialogs;
using System.Threading.Tasks;

namespace FieldServiceMobile.Services
{
    public class NavigationService
    {
        private DialogService dialogService = new DialogService();
        public void SetMainPage(string pageName)
        {
            switch (pageName)
            {
                case "LoginPage":
                    // Replacing MainPage drops the whole previous stack, and the NavigationPage
                    // wrapper gives later PushAsync calls a stack to push onto.
                    Application.Current.MainPage = new NavigationPage(new LoginPage());
                    break;
                case "MenuPage":
                    // The push is not awaited, so the method returns before the page is shown and
                    // push errors are not observed here.
                    Application.Current.MainPage.Navigation.PushAsync((new MenuMasterPage()));
                    break;
                default:
                    break;
            }
        }

        public async Task NavigateOnPage(string pageName)
        {
            try
            {

                switch (pageName)
                {
                    case "TareasPendientes":
                        // The push is queued on the UI thread inside a Loading overlay that is
                        // disposed once the push finishes. The method does not wait for it, so
                        // exceptions thrown there never reach the catch below.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            using (var loading = UserDialogs.Instance.Loading("Cargando Solicitudes", null, null, true, MaskType.Black))
                            {
                                await Application.Current.MainPage.Navigation.PushAsync(new TareaPendientePage());
                            }
                        });
                        // Queued after the push lambda, so it may run while that lambda is still
                        // awaiting the push; it hides the overlay separately from the using
                        // block's disposal.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            UserDialogs.Instance.HideLoading();
                        });
                       
                        break;
                    case "TareasPendientesByEnrrutador":
                        await Application.Current.MainPage.Navigation.PushAsync(new TareaPendienteEnrrutadorPage());
                        break;
                    case "TareasPendientesByCliente":
                        // Uses the same queued push-with-overlay pattern as TareasPendientes, here
                        // for the client task list page.
                        Device.BeginInvokeOnMainThread(async () =>
                         {
                             using (var loading = UserDialogs.Instance.Loading("Cargando Solicitudes", null, null, true, MaskType.Black))
                             {
                                 await Application.Current.MainPage.Navigation.PushAsync(new TareaPendienteClientePage());
                             }
                         });
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            UserDialogs.Instance.HideLoading();
                        });
                       
                        break;
                    case "CrearSolicitud":
                        await Application.Current.MainPage.Navigation.PushAsync(new CrearSolicitudPage());
                        break;
                    case "TipoSolicitud":
                        await Application.Current.MainPage.Navigation.PushAsync(new TipoSolicitudPage());
                        break;
                    case "Sedes":
                        await Application.Current.MainPage.Navigation.PushAsync(new SedePage());
                        break;
                    case "Activos":
                        await Application.Current.MainPage.Navigation.PushAsync(new ActivoLicenciaPage());
                        break;
                    case "Causas":
                        await Application.Current.MainPage.Navigation.PushAsync(new CausasActivoPage());
                        break;
                    case "DetalleSolicitudCliente":
                        await Application.Current.MainPage.Navigation.PushAsync(new DetalleSolicitudClientePage());
                        break;
                    case "Encuesta":
                        await Application.Current.MainPage.Navigation.PushAsync(new EncuestaPage());
                        break;
                    case "PreguntasEncuesta":
                        await Application.Current.MainPage.Navigation.PushAsync(new PreguntasEncuestaPage());
                        break;
                    case "TareaPendienteSiguiente":
                        await Application.Current.MainPage.Navigation.PushAsync(new TareaPendienteAfterPage());
                        break;
                    case "TareaPendienteSync":
                        await Application.Current.MainPage.Navigation.PushAsync(new TareasPendientesSyncPage());
                        break;
                    case "TipoTareaPendiente":
                        await Application.Current.MainPage.Navigation.PushAsync(new TipoTareaPendientePage());
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Only exceptions from the directly awaited pushes land here; the message is shown
                // in an Error alert and the task completes normally.
                await dialogService.ShowAlertAsync(ex.Message, "Error", "Ok");
            }
        }

        /// <summary>
        /// There is no try block here, so errors from PopAsync reach the caller, unlike in
        /// NavigateOnPage.
        /// </summary>
        public async Task PreviousPage()
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        }
    }
}
