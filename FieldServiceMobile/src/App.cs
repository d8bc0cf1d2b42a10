/*
 * Starts the app: the constructor loads the XAML resources, starts App Center analytics and crash
 * reporting, shows the login page, then asks DataService for company-user and priority data.
 * Session state such as tokens, roles, user and company identifiers, and pending tasks lives in
 * static auto-properties that any page can read or change.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using FieldServiceMobile.Services;
using FieldServiceMobile.Models;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using FieldServiceMobile.Views;

namespace FieldServiceMobile
{
    public partial class App : Application
    {
        /// <summary>
        /// Static, so one value is shared by the whole process and is lost when it ends; nothing in
        /// this class assigns it.
        /// </summary>
        public static string Token { get; set; }
        public static string TokenSSO { get; set; }
        public static List<GetRoleModel> RolesUser { get; set; }
        public static List<PrioridadModel> ListaPrioridad { get; set; }
        public static bool IsUserLoggedIn { get; set; }
        public static bool EstadoSesionUser { get; set; }
        public static string UserName { get; set; }
        public static string UserIdSSO { get; set; }
        public static string CompanyID { get; set; }
        public static string NombreEmpresa { get; set; }
        public static string EmpresaID { get; set; }
        public static string EmailUser { get; set; }
        public static string EmailUserValidator { get; set; }
        public static DateTime FechaActulizacion { get; set; }
        public static int CantidadMinutosRefresh { get; set; }
        public static int IngressFirsts { get; set; }

        // Lista de tareas sin sincronizar 
        public static List<TareaPendiente> CantidadRegistrosPendientes { get; set; }
        /// <summary>
        /// Stored separately from the list above; nothing here keeps it equal to that list's count.
        /// </summary>
        public static int CantidadRegistrosPendientesSincronizar { get; set; }

        NavigationService navigationService;
        DataService dataService;

        public App()
        {
            InitializeComponent();
            // App Center is started before the services are created, so it is already active for
            // the rest of the constructor.
            AppCenter.Start("android=YOUR_APPCENTER_APP_SECRET;",typeof(Analytics), typeof(Crashes));
            // DECLARACION DE SERVICIOS
            navigationService = new NavigationService();
            // The login page becomes the main page before any data is requested.
            navigationService.SetMainPage("LoginPage");     
            dataService = new DataService();
            // The return values are discarded; whatever these calls load or cache happens inside
            // DataService.
            dataService.Get<LoginCompanyUserModel>(true);            
            dataService.Get<PrioridadModel>(true);

        }
        /// <summary>
        /// These lifecycle hooks are empty, so nothing is saved on sleep or refreshed on resume.
        /// </summary>
        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {

        }
    }
}
