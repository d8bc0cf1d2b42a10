/*
 * Starts the Xamarin.Forms app inside an Android activity and wires its background work. OnCreate
 * sets the toolbar layouts, initializes the plugins and loads App, then subscribes to
 * MessagingCenter messages that start Android services for pending uploads and for technician
 * location tracking. It also starts two repeating timers, schedules three periodic JobScheduler
 * jobs and, once the UI is up, prompts for an update when the store version is newer. OnResume
 * registers the two broadcast receivers built in OnCreate. apiService is shared by the version
 * check and the GPS tick.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Gms.Location;
using Android.Content;
using FieldServiceMobile.Services;
using FieldServiceMobile.ViewModels;
using FieldServiceMobile.Helpers;
using FieldServiceMobile.Models;
using System;
using Plugin.Geolocator;
using Android.Gms.Common.Apis;
using System.Net;
using System.Net.Security;
using Android.Hardware;
using FieldServiceMobile.Droid.Services;
using FieldServiceMobile.Droid.Implementations;
using Android.Locations;
using System.Timers;
using Android.App.Job;
using FieldServiceMobile.Droid.Services.JobServices.BroadcastService;
using FieldServiceMobile.Droid.Services.JobServices;

namespace FieldServiceMobile.Droid
{
    /// <summary>
    /// Orientation and screen-size changes are handled in place rather than by recreating the
    /// activity, so rotating the device does not run OnCreate again and does not repeat its
    /// subscriptions, timers and job scheduling.
    /// </summary>
    [Activity(Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Shared by the update check in OnCreate and by every GPS timer tick for their connection
        /// checks.
        /// </summary>
        FieldServiceMobile.Services.ApiService apiService = new FieldServiceMobile.Services.ApiService();
        /// <summary>
        /// Created and started in SendDataTask; each tick starts the connection job service.
        /// </summary>
        private System.Timers.Timer timer;
        /// <summary>
        /// Created in SendDataTask; its handler stops it while a tick's async work runs and
        /// restarts it afterwards.
        /// </summary>
        private System.Timers.Timer timerGPS;
        JobConexionAPI _jobConexionApi;
        /// <summary>
        /// Obtained in OnCreate before crearJobServices, which needs it to schedule the periodic
        /// jobs.
        /// </summary>
        private JobScheduler jobScheduler;
        /// <summary>
        /// Built in OnCreate with this activity and registered in OnResume.
        /// </summary>
        private ResolverTicketReceiver receiverResolverTicket;
        private IniciarTareaReceiver receiverIniciarTarea;


        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            TabLayoutResource =
                Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;


            // The callback accepts a server certificate only when validation reported no policy
            // errors, so a name mismatch or a broken chain fails the HTTPS request.
            ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, sslpolicyerrors) => sslpolicyerrors == SslPolicyErrors.None;

            base.OnCreate(bundle);

            // Gives plugins that need the current Android activity a reference to this one.
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = this;


            this.receiverResolverTicket = new ResolverTicketReceiver(this);
            this.receiverIniciarTarea = new IniciarTareaReceiver(this);

            this.jobScheduler = (JobScheduler)GetSystemService(Android.Content.Context.JobSchedulerService);


            // These initializations come before LoadApplication so that App's pages can use the
            // renderers, maps and dialogs.
            ButtonCircle.FormsPlugin.Droid.ButtonCircleRenderer.Init();

            global::Xamarin.Forms.Forms.Init(this, bundle);
            global::Xamarin.FormsMaps.Init(this, bundle);
            Acr.UserDialogs.UserDialogs.Init(this);

            LoadApplication(new App());
            Window.SetStatusBarColor(Android.Graphics.Color.Rgb(174, 212, 0));
            // Order matters only in that the subscriptions must exist before any page publishes
            // these messages; all three calls only register handlers and start timers.
            SendDataTask();
            this.ServicioUbicacion();
            this.ServicioUbicacionClose();


            // The jobs run even when the activity is not on screen, unlike the timers started
            // above.
            this.crearJobServices();

            /*************************  VALIDACION VERSIONAMIENTO  ******************************/

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Both catch blocks discard every failure, so a failed connection check, store
                // lookup or version parse simply shows no prompt.
                try
                {
                    var chekConnection = await apiService.CheckConnection();
                    LatestVersionImplementation lastVersionPlayStore = new LatestVersionImplementation();

                    // Starting at 0.0 means a missing version string compares as the lowest
                    // possible version.
                    Version convertVersionInstall = new Version(0, 0);
                    Version convertVersionPlayStore = new Version(0, 0);

                    // The store is queried only after the API connection check reports success;
                    // offline starts skip the update check.
                    if (chekConnection.IsSuccess && lastVersionPlayStore != null)
                    {
                        string lastVersion = await lastVersionPlayStore.GetLatestVersionNumber();

                        if (lastVersionPlayStore.InstalledVersionNumber != null && lastVersionPlayStore.InstalledVersionNumber != "")
                        {
                            // Compared part by part, so "2.0" is newer than "1.9.9"; an empty or
                            // null string leaves the value at 0.0.
                            convertVersionInstall = new Version(lastVersionPlayStore.InstalledVersionNumber);
                        }
                        if (lastVersion != null && lastVersion != "")
                        {
                            // Parsed the same way as the installed version, so both sides compare
                            // on equal terms, for example 1.2.4 against 1.2.3.
                            convertVersionPlayStore = new Version(lastVersion);
                        }

                        // The prompt appears only when the store version is strictly greater.
                        // Equal versions and a store lookup that came back empty (0.0) show nothing.
                        if (convertVersionPlayStore > convertVersionInstall)
                        {
                            // Built with the activity as context; this code runs on the main
                            // thread through BeginInvokeOnMainThread, as a dialog requires.
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Actualizar Versión");
                            alert.SetMessage("Usted no cuenta con la ultima versión de la aplicación");
                            // Only a positive button is added; tapping it opens the app's store
                            // listing through LatestVersionImplementation.
                            alert.SetPositiveButton("Actualizar", (senderAlert, args) =>
                            {
                                lastVersionPlayStore.OpenAppInStore();
                            });
                            Dialog dialog = alert.Create();
                            dialog.Show();



                        }
                    }
                }
                catch (Android.Content.OperationApplicationException)
                {
                }
                catch (System.Exception )
                {
                }

            });

        }

        protected override void OnResume()
        {
            base.OnResume();
            // Each receiver is registered for FieldJobResultKey here and for FieldJobActionKey
            // below, so a broadcast with either action reaches both receivers.
            BaseContext.RegisterReceiver(this.receiverResolverTicket, new IntentFilter(JobHelpers.FieldJobResultKey));
            BaseContext.RegisterReceiver(this.receiverIniciarTarea, new IntentFilter(JobHelpers.FieldJobResultKey));

            var intentFilter = new IntentFilter();
            intentFilter.AddAction(JobHelpers.FieldJobActionKey);
            this.RegisterReceiver(this.receiverResolverTicket, intentFilter);


            var intentFilterNew = new IntentFilter();
            intentFilterNew.AddAction(JobHelpers.FieldJobActionKey);
            this.RegisterReceiver(this.receiverIniciarTarea, intentFilterNew);
        }

        /// <summary>
        /// System.Timers raises Elapsed on a thread-pool thread; the work is moved to the UI thread
        /// before a service is started.
        /// </summary>
        void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            RunOnUiThread(async () => {

                this.ValidateConnection();



            });
        }

        void Timer_ElapsedGPS(object sender, ElapsedEventArgs e)
        {
            try
            {
                // The try block covers only the hand-off to RunOnUiThread; the lambda itself runs
                // later on the UI thread.
                RunOnUiThread(async () =>
                {

                    // Stopping first keeps a second tick from starting while the connection check
                    // below is still awaited.
                    this.timerGPS.Stop();

                    var conexion = await apiService.CheckConnection();

                    if (conexion.IsSuccess)
                    {



                        var locator = CrossGeolocator.Current;

                        var userstate = new ValidateDataDBViewModel();

                        // Blocks until the stored session state is read; with no active session
                        // neither branch runs and the tick does nothing.
                        bool sesionActiva = userstate.EstadoSesionUsuario().Result;

                        if (locator.IsGeolocationEnabled == false && sesionActiva)
                        {
                            // GPS switched off during a session: the user is asked to turn
                            // location on instead of starting tracking.
                            ActivateGPSAnswerAsync();
                        }
                        else if (locator.IsGeolocationEnabled == true && sesionActiva)
                        {
                            // GPS on during a session: the tracking service receives EnviandoGPS
                            // as the state to act on.
                            var intent1 = new Intent(this, typeof(TecnicoUbicacionService));
                            intent1.PutExtra("EstadoGps", Constants.EnviandoGPS);
                            StartService(intent1);
                            // Start requests published on "IniciarUbicacionTec" reach the
                            // tracking service (subscribed once, from OnCreate on).
                            this.ServicioUbicacion();
                        }


                    }
                    // The next tick may come once this one is done.
                    this.timerGPS.Start();



                });
            }
            catch (Exception )
            {

            }
        }

        /// <summary>
        /// JobConexionAPI announces each kind of work that waits for upload and the matching
        /// service uploads it; the uploads' success messages take that work off the waiting list.
        /// The timers check the connection (Timer_Elapsed) and the position (Timer_ElapsedGPS)
        /// every five minutes.
        /// </summary>
        public void SendDataTask()
        {
            // The message payload is ignored; each message only starts the matching upload
            // service.
            MessagingCenter.Subscribe<TareaPendiente>(this, "TareaPendienteIniciar", (message) => StartService(new Intent(this, typeof(TareaPendienteIniciarService))));
            MessagingCenter.Subscribe<TicketSolucionModel>(this, "TicketSolucionModel", (message) => StartService(new Intent(this, typeof(TicketSolucionService))));
            MessagingCenter.Subscribe<TareaPendiente>(this, "TareaPendienteImpedimento", (message) => StartService(new Intent(this, typeof(TareaPendienteImpedimentoService))));
            foreach (var success in new[] { "TareaPendienteIniciarSuccess", "TicketSolucionModelSuccess", "ImpedimentoTecnicoModelSuccess" })
            {
                // C# gives each foreach iteration its own success variable, so each handler passes
                // its own message name to Subidas, for example "TicketSolucionModelSuccess"
                // together with the received ids.
                MessagingCenter.Subscribe<string>(this, success, (ids) => new ValidateDataDBViewModel().Subidas(success, ids));
            }

            // 300000 ms is five minutes; AutoReset defaults to true, so the timer repeats until
            // stopped.
            timer = new System.Timers.Timer(300000);
            timer.Elapsed += Timer_Elapsed;
            timer.Start();
            timerGPS = new System.Timers.Timer(300000);
            timerGPS.Elapsed += Timer_ElapsedGPS;
            timerGPS.Start();
        }


        void ValidateConnection()
        {
            try
            {

                // Started as a plain service from the timer, separately from the periodic jobs
                // scheduled in crearJobServices.
                var intent1 = new Intent(this, typeof(JobConexionAPI));
                StartService(intent1);

            }
            catch(Exception )
            {

            }
        }


        void ServicioUbicacion()
        {
            try
            {
                // Unsubscribing first keeps a single handler even though the GPS timer calls this
                // method on every tick with GPS enabled.
                MessagingCenter.Unsubscribe<string>(this, "IniciarUbicacionTec");
                MessagingCenter.Subscribe<string>(this, "IniciarUbicacionTec", (message) =>
                {

                    var userstate = new ValidateDataDBViewModel();

                    // The session is read on the publishing thread before anything is started;
                    // without an active session the message is dropped.
                    bool sesionActiva = userstate.EstadoSesionUsuario().Result;

                    if (sesionActiva)
                    {

                        Device.BeginInvokeOnMainThread(() =>
                        {

                            // Only Constants.InicioGPS starts tracking; any other payload on this
                            // message is ignored.
                            if (message == Constants.InicioGPS)
                            {
                                var intent1 = new Intent(this, typeof(TecnicoUbicacionService));
                                intent1.PutExtra("EstadoGps", Constants.InicioGPS);
                                StartService(intent1);

                            }
                        });
                    }
                });
            }
            catch (Exception)
            {

            }
        }

        void ServicioUbicacionClose()
        {

            // Called once from OnCreate with no unsubscribe; any payload ends tracking, with no
            // session check, by sending FinSesionGPS.
            MessagingCenter.Subscribe<string>(this, "FinalizarUbicacionTec", (message) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var intent1 = new Intent(this, typeof(TecnicoUbicacionService));
                    intent1.PutExtra("EstadoGps", Constants.FinSesionGPS);
                    StartService(intent1);

                });
            });
        }

        /// <summary>
        /// async void: callers cannot await it, and every failure is swallowed by the catch below.
        /// </summary>
        public async void ActivateGPSAnswerAsync()
        {

            try
            {
                // Location updates every 60 s and no faster than every 50 s, at balanced power
                // accuracy; these values are only used to ask whether the device settings allow
                // such a request.
                long UpdateIntervalMilliseconds = 60000;
                long FastestUpdateIntervalMilliseconds = 50000;

                var apiClient = new GoogleApiClient.Builder(this).AddApi(LocationServices.API).Build();

                apiClient.Connect();

                var locationRequest = LocationRequest.Create().SetPriority(LocationRequest.PriorityBalancedPowerAccuracy).SetInterval(UpdateIntervalMilliseconds).SetFastestInterval(FastestUpdateIntervalMilliseconds);



                var settingsBuilder = new LocationSettingsRequest.Builder().AddLocationRequest(locationRequest);
                // With SetAlwaysShow(false) the settings dialog keeps its usual option to decline.
                settingsBuilder.SetAlwaysShow(false);

                var result = await LocationServices.SettingsApi.CheckLocationSettingsAsync(apiClient, settingsBuilder.Build());
                // The client is needed only for the single settings check, so it is disconnected
                // as soon as the result arrives.
                apiClient.Disconnect();

                if (result.Status.StatusCode == LocationSettingsStatusCodes.ResolutionRequired)
                {

                    // Only ResolutionRequired shows the system dialog that lets the user turn
                    // location on, with request code 0; other status codes do nothing.
                    result.Status.StartResolutionForResult(this, 0);
                }
            }
            catch (Exception )
            {
            }
        }


        private void crearJobServices()
        {


            // 900000 ms is fifteen minutes, the shortest period JobScheduler allows for periodic
            // jobs; each of the three jobs is built by its own JobHelpers method and scheduled
            // separately.
            JobInfo.Builder JobBuilder = JobHelpers.CreateJobField(this).SetPeriodic(900000);
            jobScheduler.Schedule(JobBuilder.Build());

            JobInfo.Builder JobBuilderIniciar = JobHelpers.CreateJobFieldIniciar(this).SetPeriodic(900000);
            jobScheduler.Schedule(JobBuilderIniciar.Build());

            JobInfo.Builder JobBuilderImpedimento = JobHelpers.CreateJobFieldImpedimento(this).SetPeriodic(900000);
            jobScheduler.Schedule(JobBuilderImpedimento.Build());
        }

    }
}
