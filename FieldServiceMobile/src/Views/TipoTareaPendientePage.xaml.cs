/*
 * Shows a menu bound to a MenuPendienteViewModel and opens the page whose Id the tapped MenuModel
 * carries. While that happens stack2 is shown, and it is hidden after three seconds or earlier
 * when a "SendStopSpinner" string message arrives.
 */
using FieldServiceMobile.Models;
using FieldServiceMobile.Services;
using FieldServiceMobile.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TipoTareaPendientePage : ContentPage
    {
        MenuPendienteViewModel menuPendienteViewModel;
        private NavigationService navigationService;
        private DialogService dialogService;
        private DataService dataService;
        private ApiService apiService;
        public TipoTareaPendientePage()
        {
            InitializeComponent();

            navigationService = new NavigationService();
            menuPendienteViewModel = new MenuPendienteViewModel();
            BindingContext = menuPendienteViewModel;

            string sendStopSpinner = string.Empty;

            // A message from elsewhere can hide stack2 before the selection handler's delay ends.
            MessagingCenter.Subscribe<string>(this, "SendStopSpinner", (message) => {
                sendStopSpinner = message;
                stack2.IsVisible = false;
            });


    }

        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MenuModel;            

            stack2.IsVisible = true;
            // Setting SelectedItem to null below raises this event again with a null item, which
            // stops here.
            if (item == null)
                return;                       
            // This is not awaited, so the handler goes on at once.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await navigationService.NavigateOnPage(item.Id);
            });

            menuPrincipal.SelectedItem = null;

            // The handler returns to the caller here.
            await Task.Delay(TimeSpan.FromSeconds(3));

            stack2.IsVisible = false;
        }
    }
}
