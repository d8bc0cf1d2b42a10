/*
 * Code-behind for a menu page that binds a MenuViewModel, opens a data-sync page modally and turns
 * list selections into navigation by the item's Id.
 */
using System;
using FieldServiceMobile.Services;
using FieldServiceMobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        MenuViewModel _menuViewModel;
        DialogService dialogService;
        NavigationService navigationService;

        public MenuPage()
        {
            InitializeComponent();
            dialogService = new DialogService();
            navigationService = new NavigationService();
            BindingContext = _menuViewModel = new MenuViewModel();
        }

        async void syncDataDB(object sender, System.EventArgs e)
        {
            try
            {
                await Navigation.PushModalAsync(new SincronizarDataPage());
            }
            catch (Exception ex)
            {
                // Only failures from pushing the modal page are caught, and the exception message
                // is shown unchanged.
                await dialogService.ShowAlertAsync(ex.Message, "Error", "Ok");
            }
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var options = e.SelectedItem as FieldServiceMobile.Models.MenuModel;
            if (options == null)
                return;

            // Navigation is queued onto the main thread, so it runs after this handler returns.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await navigationService.NavigateOnPage(options.Id);
            });
            // Clearing the selection lets the same item be chosen again; the resulting null
            // selection is ignored by the check above.
            menuPrincipal.SelectedItem = null;
        }
    }
}
