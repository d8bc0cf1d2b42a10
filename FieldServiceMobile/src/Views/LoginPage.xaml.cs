/*
 * Fills the company picker once the user-name field loses focus: it checks connectivity, shows a
 * timed progress dialog, then loads the user's companies from the SSO endpoint when online or from
 * locally stored login records when offline. The constructor creates the API, dialog and data
 * services and sets a LoginViewModel as binding context. Any exception ends up in an error alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FieldServiceMobile.Models;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Connectivity;
using FieldServiceMobile.Services;
using FieldServiceMobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity.Abstractions;
using Newtonsoft.Json;
using XLabs.Forms;
using Newtonsoft.Json.Linq;

namespace FieldServiceMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        private ApiService apiService;
        private DialogService dialogService;
        private DataService dataService;

        /// <summary>
        /// Holds the companies last shown in the picker and is replaced on each lookup.
        /// </summary>
        List<CompanyModel> ListCompany;

        public LoginPage()
        {
            InitializeComponent();
            apiService = new ApiService();
            dialogService = new DialogService();
            dataService = new DataService();
            BindingContext = new LoginViewModel();
        }

        private async void UserName_Unfocused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            try
            {
                //necesito verificar el internet
                var connection = await apiService.CheckConnection();
                // An empty user name stops the lookup with an alert, although connectivity was
                // already checked.
                if (string.IsNullOrEmpty(userName.Text))
                {
                    Application.Current.MainPage.DisplayAlert("Alerta", "Digite un Email", "Aceptar");
                    return;
                }

                var model = new CompanyModel()
                {
                    ApplicationName = Constants.AppName,
                    UserName = userName.Text
                };


                using (var dlg = UserDialogs.Instance.Progress("Validando Usuario"))
                {
                    // Each pass adds 20 after a one-second wait, so starting from 0 the dialog
                    // runs five passes, about five seconds, before any lookup begins.
                    while (dlg.PercentComplete < 100)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                        dlg.PercentComplete = dlg.PercentComplete + 20;                   
                    }

                    if (connection.IsSuccess == true)
                    { 
                        var response = await apiService.PostList<CompanyModel>(Constants.UrlSSO, "/GetCompanyByUser", "", "", model);
                        // A failed request returns silently and leaves the picker's previous items
                        // in place.
                        if (!response.IsSuccess)
                            return;

                        // Serializing the result and reading it back as List<CompanyModel> turns
                        // whatever object the service returned into a typed list.
                        var data = JsonConvert.SerializeObject(response.Result);
                    
                        ListCompany = JsonConvert.DeserializeObject<List<CompanyModel>>(data);
                        PickerCompany.ItemsSource = ListCompany;
                        return;
                    }
                    else
                    {

                        var nameUser = userName.Text;
                       // Keeps stored records whose Email matches the entered name and whose
                       // UserID equals the IdUsuario of the record's own company entry.
                       var response = dataService.Get<LoginCompanyUserModel>(true).Where<LoginCompanyUserModel>(a => a.Email == nameUser && a.UserID == a.EmpresaUser.IdUsuario);
                        
                        List<CompanyModel> empresa = new List<CompanyModel>();
                        foreach(var item in response) { empresa.Add(item.EmpresaUser); }

                        ListCompany = empresa;
                    }
                    // Only the offline branch reaches this line, because the online branch sets the
                    // picker and returns first.
                    PickerCompany.ItemsSource = ListCompany;                    
                }
            }
            catch (Exception ex)
            {
                // The exception message is shown as the alert text.
                await dialogService.ShowAlertAsync(ex.Message, "Error", "Ok");
            }
        }
    }
}
