/*
 * Trigger actions for Entry controls. Three navigate to a named page, and one looks up the
 * companies for the user's email and broadcasts them. EntryFocusBehavior only exposes a bindable
 * Command property and does nothing else with it. Each trigger builds its own service instance in
 * its constructor. The login trigger reads App.EmailUserValidator when invoked, runs the request
 * in the background and publishes the results through MessagingCenter under "CompanyMessaging".
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using FieldServiceMobile.Services;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace FieldServiceMobile.Behaviors
{
    public class EntryFocusBehavior : Behavior<Entry>
    {
        /// <summary>
        /// Registered with a null default, so Command is null until it is set or bound.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(EntryFocusBehavior), null);

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
    }

    public class TriggerEntryActivos : TriggerAction<Entry>
    {
        private Services.NavigationService navigationService;
        //Constructor
        public TriggerEntryActivos()
        {
            navigationService = new Services.NavigationService();
        }

        protected override void Invoke(Entry sender)
        {
            // Page changes touch the UI, so navigation is marshalled to the main thread, and
            // Invoke returns before navigation finishes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await navigationService.NavigateOnPage("Activos");
            });
        }
    }

    public class TriggerEntryCausa : TriggerAction<Entry>
    {
        private Services.NavigationService navigationService;
        //Constructor
        public TriggerEntryCausa()
        {
            navigationService = new Services.NavigationService();
        }

        protected override void Invoke(Entry sender)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await navigationService.NavigateOnPage("Causas");
            });
        }
    }

    public class TriggerEntryFocus : TriggerAction<Entry>
    {
        private Services.NavigationService navigationService;
        //Constructor
        public TriggerEntryFocus()
        {
            navigationService = new Services.NavigationService();
        }

        protected override void Invoke(Entry sender)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await navigationService.NavigateOnPage("Sedes");
            });
        }
    }

    public class TriggerEntryLogin : TriggerAction<Entry>
    {
        private Services.ApiService apiService;
        public string Email { get; set; }

        public TriggerEntryLogin()
        {
            apiService = new ApiService();
        }

        protected override void Invoke(Entry sender)
        {
            // Copied here so the background request is built from the app-wide email as it stood
            // when the trigger fired.
            Email = App.EmailUserValidator;
            // The request runs on the thread pool; the calling thread does not wait for it.
            Task.Run(async () => { await loadEm(); });
        }

        private async Task loadEm()
        {
            var _request = new Models.CompanyModel()
            {
                ApplicationName = Constants.AppName,
                UserName = Email,
            };

            // Empty token type and access token are passed, and the company list is requested by
            // application name and user name.
            var _response = await apiService.PostList(Constants.UrlSSO, "/GetCompanyByUser", "", "", _request);

            if (_response.IsSuccess)
            {
                // The untyped result is serialized back to JSON and then parsed as a list of
                // CompanyModel, giving subscribers the typed list. When the call fails, nothing is
                // sent.
                string _companyString = JsonConvert.SerializeObject(_response.Result);
                List<Models.CompanyModel> _companyPopUp = JsonConvert.DeserializeObject<List<Models.CompanyModel>>(_companyString);
                
                MessagingCenter.Send<List<Models.CompanyModel>>(_companyPopUp, "CompanyMessaging");
            }
        }
    }
}
