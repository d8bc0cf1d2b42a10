/*
 * Drives the login screen in two steps. Typing an email that ends in .com or .com.co looks up the
 * user's companies, fills the company picker and reveals the password and company fields. Login
 * posts the credentials to the SSO service when a connection exists. It then stores the returned
 * user, roles and company locally with a hashed password, fills the static App session fields,
 * starts location tracking and a pending-task refresh timer, and switches to the menu page.
 * Without a connection the typed password is checked against the stored hash instead. Credentials
 * saved in Application.Current.Properties prefill the form and preselect the company on the next
 * start.
 */
using Acr.UserDialogs;
using FieldServiceMobile.Helpers;
using FieldServiceMobile.Services;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using Application = Xamarin.Forms.Application;
using FieldServiceMobile.Models;

namespace FieldServiceMobile.ViewModels
{
    /// <summary>
    /// Binds to the login page through PropertyChanged. IsEnableUserName, IsEnablePassword,
    /// IsEnableCompany and GroupSelectAdd raise it on every assignment; the other properties raise
    /// it only when the value changes.
    /// </summary>
    public class LoginViewModel : INotifyPropertyChanged
    {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Services
        ApiService apiService;
        DialogService dialogService;
        NavigationService navigationService;
        DataService dataService;
        MessagingCenterField messagingCenterField;
        /// <summary>
        /// Holds the latest SSO login response. GetDataAPI assigns it and TaskCompañia reads its
        /// UserID, FullName and Roles, so TaskCompañia has to run after a successful assignment.
        /// </summary>
        LoginCompanyUserModel loginSSO = new LoginCompanyUserModel();
        #endregion
        #region Attibutes        
        bool _IsRunningAct { get; set; }

        string _userName;
        string _userPassword;
        ObservableCollection<CompanyModel> _loadEmpresaPicker;
        CompanyModel _GroupSelectAdd;

        /// <summary>
        /// Visibility and enable flags bound by the page; ValidarUsuario moves the form from the
        /// email step to the password, company and login step, and a failed lookup moves it back.
        /// </summary>
        bool _isBusy;
        bool _IsVisiblePassword;
        bool _IsVisibleEmpresa;
        bool _IsVisibleBtnLogin;
        bool _IsVisibleBtnValidar;
        /// <summary>
        /// Set true when a new name resets the form and false when the saved name is entered again.
        /// </summary>
        bool _isNameUpdate;
        bool _IsEnableUserName;
        bool _IsEnablePassword;
        bool _IsEnableCompany;
        /// <summary>
        /// Keeps a copy of the saved company JSON, which GetCompaniaSelect tries when parsing the
        /// stored property fails.
        /// </summary>
        Constants constants;
        private Geocoder geoCoder;
        #endregion
        #region Constructor
        /// <summary>
        /// Registers itself as the shared instance, subscribes to the company list that the offline
        /// branch of ValidarUsuario sends, and starts at the email step. When all three saved
        /// credentials exist, it starts the company lookup and refills the form. Any exception is
        /// caught and the constructor returns with whatever state was already set.
        /// </summary>
        public LoginViewModel()
        {
            try
            {
                instance = this;
                geoCoder = new Geocoder();
                apiService = new ApiService();
                dataService = new DataService();
                dialogService = new DialogService();
                messagingCenterField = new MessagingCenterField();
                navigationService = new NavigationService();
                // Messages can come from a worker thread, so the picker is replaced on the main
                // thread.
                MessagingCenter.Subscribe<List<CompanyModel>>(this, "CompanyMessaging", (listaCompañia) =>
                {
                    Device.BeginInvokeOnMainThread(() => LoadEmpresaPicker = new ObservableCollection<CompanyModel>(listaCompañia));
                });
                // Only the validate button shows at first; the password, company and login
                // controls appear after validation.
                IsVisibleEmpresa = false;
                IsVisiblePassword = false;
                IsVisibleBtnLogin = false;
                IsVisibleBtnValidar = true;
                // All three keys are written together after a successful online login, so their
                // joint presence means an earlier session was saved.
                if (Application.Current.Properties.ContainsKey("UserNameDefault")
                                                 && Application.Current.Properties.ContainsKey("UserPassDefault")
                                                 && Application.Current.Properties.ContainsKey("UserCompaDefault"))
                {
                    try
                    {
                        // If the saved company JSON cannot be parsed, this throws and the empty
                        // catch skips the company lookup; the parsed value is not used otherwise.
                        CompanyModel jsonComp = JsonConvert.DeserializeObject<CompanyModel>(Application.Current.Properties["UserCompaDefault"].ToString());
                        constants = new Constants();
                        constants.companyJson = Application.Current.Properties["UserCompaDefault"].ToString();
                        // Blocks the constructing thread for two seconds before the company lookup
                        // starts.
                        Java.Lang.Thread.Sleep(2000);
                        // Not awaited: the constructor carries on, and the picker is filled
                        // whenever the lookup completes.
                        GetCompaniaSelect();
                    }
                    catch { }
                    // This assignment goes through the UserName setter. The name equals the saved
                    // default and the password is still empty, so the setter can start
                    // ValidarUsuario for a .com or .com.co address before the password is set on
                    // the next line.
                    UserName = Application.Current.Properties["UserNameDefault"].ToString();
                    UserPassword = Application.Current.Properties["UserPassDefault"].ToString();
                }
                // Starts the picker empty; the asynchronous company lookups add to or replace this
                // collection when they return.
                LoadEmpresaPicker = new ObservableCollection<CompanyModel>();
            }
            catch (OperationCanceledException)
            {

            }
            catch (Exception ex)
            {

            }
        }
        #endregion
        #region Property
        /// <summary>
        /// Replacing the whole collection raises PropertyChanged; clearing or adding to the current
        /// one relies on ObservableCollection's own notifications.
        /// </summary>
        public ObservableCollection<CompanyModel> LoadEmpresaPicker
        {
            get { return _loadEmpresaPicker; }
            set
            {
                if (_loadEmpresaPicker != value)
                {
                    _loadEmpresaPicker = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LoadEmpresaPicker)));
                }
            }
        }
        #endregion
        #region Command
        /// <summary>
        /// A new Command is built each time one of these properties is read, and all three ignore
        /// the command parameter.
        /// </summary>
        public ICommand LimpiarUsarioCommand
        {
            get
            {
                return new Command<LoginCompanyUserModel>(async (model) =>
                {
                    // Clearing goes through the UserName setter, which also clears the password
                    // and then either resets the company selection or empties the picker.
                    limpiar();
                });
            }
        }

        public ICommand LoginSSOApiCommand
        {
            get
            {
                return new Command<LoginCompanyUserModel>(async (model) =>
                {
                    await LoginSSOApi();
                });
            }
        }

        public ICommand ValidarUsuarioCommand
        {
            get
            {
                return new Command<LoginCompanyUserModel>(async (model) =>
                {
                    await ValidarUsuario();
                });
            }
        }
        #endregion
        #region More
        void limpiar()
        {
            UserName = string.Empty;
        }
        #endregion
        #region Propertys
        public bool IsEnableUserName
        {
            get { return _IsEnableUserName; }
            set
            {
                _IsEnableUserName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnableUserName)));
            }
        }
        public bool IsEnablePassword
        {
            get { return _IsEnablePassword; }
            set
            {
                _IsEnablePassword = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnablePassword)));
            }
        }
        /// <summary>
        /// LoginSSOApi requires a non-empty CompanyID on this selection, converts it to a number,
        /// and uses its Name as App.NombreEmpresa.
        /// </summary>
        public CompanyModel GroupSelectAdd
        {
            get
            {
                return _GroupSelectAdd;
            }
            set { _GroupSelectAdd = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(GroupSelectAdd))); }
        }
        public bool IsEnableCompany
        {
            get { return _IsEnableCompany; }
            set
            {
                _IsEnableCompany = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnableCompany)));
            }
        }
        /// <summary>
        /// A value that differs from the saved name clears the password and the company choice. For
        /// an address longer than seven characters ending in .com or .com.co, it also starts
        /// ValidarUsuario without awaiting it.
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                if (Application.Current.Properties.ContainsKey("UserNameDefault"))
                {
                    // When a saved name exists, the reset happens only if the new value differs
                    // from it.
                    if (_userName != Application.Current.Properties["UserNameDefault"].ToString())
                    {
                        UserPassword = string.Empty;
                        GroupSelectAdd = new CompanyModel();
                        _isNameUpdate = true;
                        if (UserName.Length > 7)
                        {
                            string terminacion = UserName.Substring(UserName.Length - 7, 7);
                            // The four-character check matches '.com'; '.com.co' ends in 'm.co',
                            // so it needs the separate seven-character check.
                            if (UserName.Substring(UserName.Length - 4, 4).ToLower().Equals(".com") || terminacion.ToLower().Equals(".com.co"))//Validacion de *.com | *.com.co
                            {
                                ValidarUsuario();
                            }
                        }
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UserName)));
                    }
                    else
                    {
                        // Entering the saved name again keeps the current company and password;
                        // validation starts only when the password is still empty, as during
                        // construction.
                        if (String.IsNullOrEmpty(UserPassword))
                        {
                            if (UserName.Length > 7)
                            {
                                string terminacion = UserName.Substring(UserName.Length - 7, 7);
                                if (UserName.Substring(UserName.Length - 4, 4).ToLower().Equals(".com") || terminacion.ToLower().Equals(".com.co"))//Validacion de *.com | *.com.co
                                {
                                    ValidarUsuario();
                                }
                            }
                        }
                        _isNameUpdate = false;
                    }

                }
                else
                {
                    // Without saved credentials, any non-null value resets the password and
                    // empties the whole company picker, not just the selection.
                    if (_userName != null)
                    {
                        UserPassword = "";
                        LoadEmpresaPicker = new ObservableCollection<CompanyModel>();
                        _isNameUpdate = true;
                        if (UserName.Length > 7)
                        {
                            string terminacion = UserName.Substring(UserName.Length - 7, 7);
                            if (UserName.Substring(UserName.Length - 4, 4).ToLower().Equals(".com") || terminacion.ToLower().Equals(".com.co"))//Validacion de *.com | *.com.co
                            {
                                ValidarUsuario();
                            }
                        }
                    }
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UserName)));
                }
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsBusy)));
                }
            }
        }
        public bool IsVisiblePassword
        {
            get { return _IsVisiblePassword; }
            set
            {
                if (_IsVisiblePassword != value)
                {
                    _IsVisiblePassword = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisiblePassword)));
                }
            }
        }

        public bool IsVisibleEmpresa
        {
            get { return _IsVisibleEmpresa; }
            set
            {
                if (_IsVisibleEmpresa != value)
                {
                    _IsVisibleEmpresa = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisibleEmpresa)));
                }
            }
        }
        public bool IsVisibleBtnLogin
        {
            get { return _IsVisibleBtnLogin; }
            set
            {
                if (_IsVisibleBtnLogin != value)
                {
                    _IsVisibleBtnLogin = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisibleBtnLogin)));
                }
            }
        }

        public bool IsVisibleBtnValidar
        {
            get { return _IsVisibleBtnValidar; }
            set
            {
                if (_IsVisibleBtnValidar != value)
                {
                    _IsVisibleBtnValidar = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisibleBtnValidar)));
                }
            }
        }

        public string UserPassword
        {
            get { return _userPassword; }
            set
            {
                if (_userPassword != value)
                {
                    _userPassword = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UserPassword)));
                }
            }
        }

        #endregion
        #region Method
        /// <summary>
        /// Every constructor run assigns this, so it refers to the most recently built view model.
        /// </summary>
        static LoginViewModel instance;
        /// <summary>
        /// When nothing exists yet, the constructor called here stores itself in instance, so later
        /// calls return that same object.
        /// </summary>
        public static LoginViewModel GetInstance()
        {
            if (instance == null)
            {
                return new LoginViewModel();
            }
            return instance;
        }
        /// <summary>
        /// Checks that email, password and company are present, then logs in online through SSO or,
        /// without a connection, against the local database through GetDataLocalDB. On success the
        /// local login, role and company tables are rebuilt for this user and the app moves to the
        /// menu. Every failure shows an alert, and finally always clears IsBusy.
        /// </summary>
        private async Task LoginSSOApi()
        {
            try
            {
                if (String.IsNullOrEmpty(UserName))
                {
                    await dialogService.ShowAlertAsync("Digite el campo Email", "Alerta", "Ok");
                    return;
                }
                if (String.IsNullOrEmpty(UserPassword))
                {
                    await dialogService.ShowAlertAsync("Digite la contraseña", "Alerta", "Ok");
                    return;
                }
                if (String.IsNullOrEmpty(GroupSelectAdd?.CompanyID))
                {
                    await dialogService.ShowAlertAsync("Debe seleccionar una empresa", "Alerta", "Ok");
                    return;
                }
                var empresaModel = new EmpresaModel();
                var listaRoles = new List<GetRoleModel>();
                // CompanyID is a string. Convert.ToInt32 throws on a non-numeric value, which
                // lands in the general catch and shows the generic error.
                string valor = GroupSelectAdd.CompanyID;
                IsBusy = true;
                LoginCompanyUserModel loginAll = new LoginCompanyUserModel
                {
                    Email = UserName,
                    Password = UserPassword,
                    CompanyID = Convert.ToInt32(valor)
                };
                var connection = await apiService.CheckConnection();
                if (connection.IsSuccess)
                {
                    // The loading dialog is disposed when this block exits, including on the early
                    // returns after an alert.
                    using (var dialog = UserDialogs.Instance.Loading("Iniciando Sesion"))
                    {
                        // The query string carries identifiers from Constants; the body holds the
                        // email, password and numeric company ID.
                        var ResponseLogin = await apiService.PostLoginSSO(Constants.UrlSSO, "/LoginApi?ApplicationName=" + Constants.AppName + "&secret=" + Constants.SecretField + "&apiName=" + Constants.ApiName, "", "", loginAll);
                        if (ResponseLogin.IsSuccess)
                        {
                            // The as cast yields null when the result has another type, and that
                            // case is reported as wrong credentials below.
                            loginSSO = ResponseLogin.Result as LoginCompanyUserModel;
                            if (loginSSO != null)
                            {
                                // Both tokens are required. App.Token authorizes the field-service
                                // calls that follow, and App.TokenSSO is kept for the session.
                                if (!String.IsNullOrEmpty(loginSSO.AccessToken
                                   ) && !String.IsNullOrEmpty(loginSSO.AccessTokenSSOApi))
                                {
                                    // Only the hash is stored locally; GetDataLocalDB later checks
                                    // an offline password against it.
                                    var codepw = EncryptionandDecryption.HashPassword(UserPassword);
                                    // Dropping these tables first removes the records of any
                                    // earlier login before this user's rows are written.
                                    dataService.DropTable<LoginCompanyUserModel>();
                                    dataService.DropTable<GetRoleModel>();
                                    dataService.DropTable<CompanyModel>();
                                    // Session state lives in static App fields read elsewhere; the
                                    // refresh interval is fixed at 30 minutes.
                                    App.EmailUser = UserName;
                                    App.CompanyID = valor;
                                    App.RolesUser = loginSSO.Roles;
                                    App.Token = loginSSO.AccessToken;
                                    App.TokenSSO = loginSSO.AccessTokenSSOApi;
                                    App.IsUserLoggedIn = true;
                                    App.EstadoSesionUser = true;
                                    App.UserName = loginSSO.FullName;
                                    App.UserIdSSO = loginSSO.UserID;
                                    App.NombreEmpresa = GroupSelectAdd.Name;
                                    App.FechaActulizacion = DateTime.Now;
                                    App.CantidadMinutosRefresh = 30;
                                    // Counts pending tasks for App.UserIdSSO, so it must run after
                                    // that field is set above; on first use it also starts the
                                    // two-minute refresh timer.
                                    await Task.Run(async () =>
                                    {
                                        await RegistrosPendientes();
                                    });
                                    // Needs App.CompanyID and App.Token from above. On a failed
                                    // request App.EmpresaID keeps its previous value, and the
                                    // stored user takes that value.
                                    var response = await apiService.Get<EmpresaModel>(Constants.UrlFieldService, "/api/v1/Empresa/GetByIdSSO/" + App.CompanyID, "Bearer", App.Token);
                                    if (response.IsSuccess)
                                    {
                                        // Serializing and deserializing again turns the untyped
                                        // Result into an EmpresaModel.
                                        empresaModel = JsonConvert.DeserializeObject<EmpresaModel>(JsonConvert.SerializeObject(response.Result));
                                        App.EmpresaID = empresaModel.Id;
                                    }
                                    // Refreshes the priority catalogue and its offline copy before
                                    // the user rows are written.
                                    await TaskPrioridad();
                                    var getCompany = new CompanyModel
                                    {
                                        CompanyID = GroupSelectAdd.CompanyID,
                                        Name = GroupSelectAdd.Name
                                    };
                                    // The company row is written before the user so that
                                    // UpdateWithChildren can link them below.
                                    dataService.InsertOrUpdate(getCompany);
                                    var empresa = new LoginCompanyUserModel
                                    {
                                        UserID = loginSSO.UserID,
                                        Email = UserName,
                                        FullName = loginSSO.FullName,
                                        CompanyID = Convert.ToInt64(valor),
                                        EstadoSesion = true,
                                        EmpresaIDField = App.EmpresaID,
                                        AccessToken = loginSSO.AccessToken,
                                        AccessTokenSSOApi = loginSSO.AccessTokenSSOApi,
                                        Password = codepw,
                                    };
                                    dataService.InsertOrUpdate(empresa);
                                    // Each role is stored as a new row keyed to this user rather
                                    // than storing the returned role objects.
                                    foreach (GetRoleModel item in loginSSO.Roles)
                                    {
                                        var getRoles = new GetRoleModel
                                        {
                                            RoleName = item.RoleName,
                                            UserID = loginSSO.UserID
                                        };
                                        dataService.InsertOrUpdate(getRoles);
                                        listaRoles.Add(getRoles);
                                    }
                                    // Roles and company are attached after their rows exist, and
                                    // UpdateWithChildren stores those links; the offline branch of
                                    // ValidarUsuario later reads them through EmpresaUser.
                                    empresa.Roles = listaRoles;
                                    empresa.EmpresaUser = getCompany;
                                    dataService.UpdateWithChildren(empresa);
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        // Sends IniciarUbicacionTec with Constants.InicioGPS as
                                        // sender, posted to the main thread.
                                        MessagingCenter.Send<string>(Constants.InicioGPS, "IniciarUbicacionTec");
                                    });
                                    // Properties.Add throws on a key that already exists, so
                                    // existing keys are overwritten instead; the three are always
                                    // written together.
                                    if (Application.Current.Properties.ContainsKey("UserNameDefault")
                                        && Application.Current.Properties.ContainsKey("UserPassDefault")
                                        && Application.Current.Properties.ContainsKey("UserCompaDefault"))
                                    {
                                        Application.Current.Properties["UserNameDefault"] = UserName;
                                        Application.Current.Properties["UserPassDefault"] = UserPassword;
                                        Application.Current.Properties["UserCompaDefault"] = Newtonsoft.Json.JsonConvert.SerializeObject(GroupSelectAdd);
                                    }
                                    else
                                    {
                                        Application.Current.Properties.Add("UserNameDefault", UserName);
                                        Application.Current.Properties.Add("UserPassDefault", UserPassword);
                                        var jsonComp = Newtonsoft.Json.JsonConvert.SerializeObject(GroupSelectAdd);
                                        Application.Current.Properties.Add("UserCompaDefault", jsonComp);
                                    }
                                    // Not awaited, so navigation proceeds while the properties are
                                    // being saved.
                                    Application.Current.SavePropertiesAsync();

                                    navigationService.SetMainPage("MenuPage");
                                }
                                else
                                {
                                    await dialogService.ShowAlertAsync("No se Encuentra Autorizado", "Error", "Ok");
                                    return;
                                }
                            }
                            else
                            {
                                // Reached when the response result is not a LoginCompanyUserModel.
                                await dialogService.ShowAlertAsync("Las credenciales no son correctas, Verificar!", "Error", "Ok");
                                return;
                            }
                        }
                        else
                        {
                            // A failed request shows the service's own message.
                            await dialogService.ShowAlertAsync(ResponseLogin.Message, "Error", "Ok");
                            return;
                        }
                    }
                }
                else
                {
                    // With no connection, credentials are checked against the stored user instead.
                    GetDataLocalDB();
                }
                IsBusy = false;
            }
            catch (OperationCanceledException)
            {

            }
            catch (Exception ex)
            {
                IsBusy = false;
                await dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Offline login: takes the stored users with this email, verifies the typed password
        /// against the first one's hash, and restores the session from that record. Being async
        /// void, it is not awaited by LoginSSOApi, and its exceptions do not reach LoginSSOApi's
        /// catch.
        /// </summary>
        private async void GetDataLocalDB()
        {
            // Matching uses the exact email, so casing or spacing differences find no record.
            List<LoginCompanyUserModel> dataDB = dataService.Get<LoginCompanyUserModel>(true).Where(x => x.Email == UserName).ToList();
            List<PrioridadModel> prioridad = dataService.Get<PrioridadModel>(false);
            // The count is checked first, so First() is never called on an empty list.
            if (dataDB.Count > 0 && EncryptionandDecryption.VerifyPassword(UserPassword, dataDB.First().Password))
            {
                App.EmailUser = dataDB.FirstOrDefault().Email;
                App.CompanyID = dataDB.FirstOrDefault().CompanyID.ToString();
                App.RolesUser = dataDB.FirstOrDefault().Roles;
                App.UserName = dataDB.FirstOrDefault().FullName;
                App.UserIdSSO = dataDB.FirstOrDefault().UserID;
                // The company name comes from the current picker selection, not from the stored
                // record.
                App.NombreEmpresa = GroupSelectAdd.Name;
                App.FechaActulizacion = DateTime.Now;
                App.CantidadMinutosRefresh = 30;
                App.EmpresaID = dataDB.FirstOrDefault().EmpresaIDField;
                App.IsUserLoggedIn = true;
                App.EstadoSesionUser = true;
                // Marks every stored row for this email as logged in; the values are passed as
                // bound parameters.
                object[] param = new object[] { true, App.EmailUser };
                dataService.Query<LoginCompanyUserModel>("UPDATE LoginCompanyUserModel SET EstadoSesion = ? WHERE Email = ?", param);
                // Priorities cached by an earlier online TaskPrioridad are reused; when none are
                // stored, App.ListaPrioridad keeps its current value.
                if (prioridad.Count > 0)
                {
                    App.ListaPrioridad = prioridad;
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    MessagingCenter.Send<string>(Constants.InicioGPS, "IniciarUbicacionTec");
                });
                navigationService.SetMainPage("MenuPage");
            }
            else
            {
                // A missing user and a wrong password both produce the same message.
                App.IsUserLoggedIn = false;
                await dialogService.ShowAlertAsync("El Usuario y/o Contraseña no Coinciden", "Error", "Ok");
            }
        }
        /// <summary>
        /// Online login for a given request model. It makes the same SSO call and token check as
        /// LoginSSOApi, rebuilds the local tables, sets session state, and runs the company and
        /// priority refreshes concurrently before navigating.
        /// </summary>
        private async Task GetDataAPI(LoginCompanyUserModel loginModel)
        {
            try
            {
                // Requires a selected company; its string ID is converted to a number for the
                // stored user.
                string valor = GroupSelectAdd.CompanyID;
                var ResponseLogin = await apiService.PostLoginSSO(Constants.UrlSSO, "/LoginApi?ApplicationName=" + Constants.AppName + "&secret=" + Constants.SecretField + "&apiName=" + Constants.ApiName, "", "", loginModel);
                if (ResponseLogin.IsSuccess)
                {
                    loginSSO = ResponseLogin.Result as LoginCompanyUserModel;
                    if (!String.IsNullOrEmpty(loginSSO.AccessToken) && !String.IsNullOrEmpty(loginSSO.AccessTokenSSOApi))
                    {

                        dataService.DropTable<LoginCompanyUserModel>();
                        dataService.DropTable<GetRoleModel>();
                        dataService.DropTable<CompanyModel>();
                        var getCompany = new CompanyModel
                        {
                            CompanyID = GroupSelectAdd.CompanyID,
                            Name = GroupSelectAdd.Name
                        };
                        dataService.InsertOrUpdate(getCompany);
                        var empresa = new LoginCompanyUserModel
                        {
                            UserID = loginSSO.UserID,
                            Email = UserName,
                            FullName = loginSSO.FullName,
                            CompanyID = Convert.ToInt64(valor),
                            EstadoSesion = true
                        };
                        // This first user row has no password hash or EmpresaIDField; TaskCompañia
                        // writes the user again with both.
                        dataService.InsertOrUpdate(empresa);
                        foreach (GetRoleModel item in loginSSO.Roles)
                        {
                            var getRoles = new GetRoleModel
                            {
                                RoleName = item.RoleName,
                                UserID = loginSSO.UserID
                            };
                            dataService.InsertOrUpdate(getRoles);
                        }
                        // Only the company link is set here; the roles are linked when
                        // TaskCompañia stores the user again.
                        empresa.EmpresaUser = getCompany;
                        dataService.UpdateWithChildren(empresa);
                        App.EmailUser = UserName;
                        App.CompanyID = valor;
                        App.RolesUser = loginSSO.Roles;
                        App.Token = loginSSO.AccessToken;
                        App.TokenSSO = loginSSO.AccessTokenSSOApi;
                        App.IsUserLoggedIn = true;
                        App.FechaActulizacion = DateTime.Now;
                        App.CantidadMinutosRefresh = 30;
                        App.EstadoSesionUser = true;
                        App.UserName = loginSSO.FullName;
                        App.FechaActulizacion = DateTime.Now;
                        // TaskCompañia reads App.CompanyID, App.Token and loginSSO, all set above,
                        // so the tasks start only now; WhenAll waits for both before navigation.
                        var taskCompania = TaskCompañia();
                        var taskPrioridad = TaskPrioridad();
                        await Task.WhenAll(taskCompania, taskPrioridad);
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            MessagingCenter.Send<string>(Constants.InicioGPS, "IniciarUbicacionTec");
                        });
                        navigationService.SetMainPage("MenuPage");
                    }
                    else
                    {
                        await dialogService.ShowAlertAsync("No se Encuentra Autorizado", "Error", "Ok");
                    }
                }
                else
                {
                    await dialogService.ShowAlertAsync(ResponseLogin.Message, "Error", "Ok");
                }
            }
            catch (OperationCanceledException)
            {

            }
            catch (Exception ex)
            {
                await dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
        }
        /// <summary>
        /// Downloads the priority catalogue with App.Token on a worker thread. On success it
        /// replaces the local table and App.ListaPrioridad; on a failed response both stay as they
        /// were.
        /// </summary>
        private async Task TaskPrioridad()
        {
            try
            {
                await Task.Run(async () =>
                {
                    var response = await apiService.GetList<PrioridadModel>(Constants.UrlFieldService, "/api/v1/Prioridad", "Bearer", App.Token);
                    if (response.IsSuccess)
                    {
                        // The table is dropped only after a successful response, so a failed
                        // download keeps the previous offline copy.
                        dataService.DropTable<PrioridadModel>();
                        // The serialize and deserialize round trip converts the untyped Result
                        // into a typed list.
                        App.ListaPrioridad = JsonConvert.DeserializeObject<List<PrioridadModel>>(JsonConvert.SerializeObject(response.Result));
                        foreach (var item in App.ListaPrioridad)
                        {
                            // Copies only Id and Descripcion into each new row.
                            var prioridad = new PrioridadModel
                            {
                                Id = item.Id,
                                Descripcion = item.Descripcion
                            };
                            dataService.InsertOrUpdate(prioridad);
                        }
                    }
                });
            }
            catch (OperationCanceledException)
            {

            }
            catch (Exception ex)
            {
                await dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
        }
        /// <summary>
        /// Runs on a worker thread. It resolves App.EmpresaID from App.CompanyID, stores the
        /// company, the user with the password hash and EmpresaIDField, and the user's roles, then
        /// links them. Requires loginSSO, App.CompanyID, App.Token and a selected company to be
        /// set.
        /// </summary>
        private async Task TaskCompañia()
        {
            try
            {
                await Task.Run(async () =>
                {
                    var empresaModel = new EmpresaModel(); string valor;
                    var listaRoles = new List<GetRoleModel>();
                    // The hash is taken from the password currently in the form.
                    var codepw = EncryptionandDecryption.HashPassword(UserPassword);
                    var responseEmpresa = await apiService.Get<EmpresaModel>(Constants.UrlFieldService, "/api/v1/Empresa/GetByIdSSO/" + App.CompanyID, "Bearer", App.Token);
                    if (responseEmpresa.IsSuccess)
                    {
                        var dataEmpresa = JsonConvert.SerializeObject(responseEmpresa.Result);
                        empresaModel = JsonConvert.DeserializeObject<EmpresaModel>(dataEmpresa);
                        // If the request fails, empresaModel keeps its defaults, and the user is
                        // stored with that default Id.
                        App.EmpresaID = empresaModel.Id;
                    }
                    var getCompany = new CompanyModel
                    {
                        CompanyID = GroupSelectAdd.CompanyID,
                        Name = GroupSelectAdd.Name
                    };
                    dataService.InsertOrUpdate(getCompany);
                    valor = GroupSelectAdd.CompanyID;
                    var empresa = new LoginCompanyUserModel
                    {
                        UserID = loginSSO.UserID,
                        Email = UserName,
                        FullName = loginSSO.FullName,
                        CompanyID = Convert.ToInt64(valor),
                        EstadoSesion = true,
                        EmpresaIDField = empresaModel.Id,
                        Password = codepw
                    };
                    dataService.InsertOrUpdate(empresa);
                    foreach (GetRoleModel item in loginSSO.Roles)
                    {
                        var getRoles = new GetRoleModel
                        {
                            RoleName = item.RoleName,
                            UserID = loginSSO.UserID
                        };
                        dataService.InsertOrUpdate(getRoles);
                        listaRoles.Add(getRoles);
                    }
                    // The roles list and company are attached after their rows are written, so
                    // UpdateWithChildren can store the links.
                    empresa.Roles = listaRoles;
                    empresa.EmpresaUser = getCompany;
                    dataService.UpdateWithChildren(empresa);
                });
            }
            catch (OperationCanceledException)
            {

            }
            catch (Exception ex)
            {
                await dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
        }
        /// <summary>
        /// Returns the companies the SSO service lists for the user, or null when the request
        /// fails, so callers must handle null.
        /// </summary>
        private async Task<List<CompanyModel>> ValidaUsuario(CompanyModel modelCompany)
        {
            var response = await apiService.PostList<CompanyModel>(Constants.UrlSSO, "/GetCompanyByUser", "", "", modelCompany);
            if (response.IsSuccess)
            {
                return JsonConvert.DeserializeObject<List<CompanyModel>>(JsonConvert.SerializeObject(response.Result));
            }
            return null;
        }

        /// <summary>
        /// Static, so the check carries across new view model instances and the timer starts once
        /// per process.
        /// </summary>
        static bool timerRegistrosPendientes;
        /// <summary>
        /// Fills both pending counters immediately, then makes sure one repeating refresh exists.
        /// Errors are swallowed so the login continues.
        /// </summary>
        private async Task RegistrosPendientes()
        {
            try
            {
                // The returned list is not needed here, because LoadTareasDBPendintes stores it in
                // App.CantidadRegistrosPendientes itself.
                await LoadTareasDBPendintes();
                App.CantidadRegistrosPendientesSincronizar = await LoadTareasDBPendintesAsinc();
                // One refresh timer serves every later login: it reads the signed-in user each time.
                if (timerRegistrosPendientes) return;
                timerRegistrosPendientes = true;
                // Returning true keeps the timer firing every two minutes; each refresh runs on
                // the main thread.
                Device.StartTimer(TimeSpan.FromMinutes(2), () =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            App.CantidadRegistrosPendientes = await LoadTareasDBPendintes();
                            App.CantidadRegistrosPendientesSincronizar = await LoadTareasDBPendintesAsinc();
                        });
                        return true;
                    });

            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Selects stored tasks whose UsuarioCierreId equals App.UserIdSSO and whose Estado is
        /// Programado, EnProceso or Retrasado, and stores them in App before returning them. It
        /// contains no await, so it completes synchronously.
        /// </summary>
        private async Task<List<TareaPendiente>> LoadTareasDBPendintes()
        {
            App.CantidadRegistrosPendientes = dataService.Get<TareaPendiente>(true).Where(a => a.UsuarioCierreId == App.UserIdSSO &&
            (a.Estado == Constants.Programado || a.Estado == Constants.EnProceso || a.Estado == Constants.Retrasado)).ToList();
            return App.CantidadRegistrosPendientes;
        }
        /// <summary>
        /// Counts records waiting to sync: the user's Pendiente tasks with an active impediment,
        /// plus stored ticket solutions whose Id matches a task not already counted. Example:
        /// impediment tasks 4 and 7, and solutions 7, 9 and 12, where only 7 and 9 are tasks, give
        /// 2 + 1 = 3. Any exception yields 0.
        /// </summary>
        private async Task<int> LoadTareasDBPendintesAsinc()
        {
            try
            {
                List<TareaPendiente> query = dataService.Get<TareaPendiente>(true).Where(a => a.UsuarioCierreId == App.UserIdSSO &&
                 a.EstadoImpedimento == true && a.Estado == Constants.Pendiente && a.Impedimento != null).ToList();
                List<TicketSolucionModel> queryTicketSolucion = dataService.Get<TicketSolucionModel>(true).ToList();
                int cantidadImpedimentos = 0;
                if (query.Count > 0)
                {
                    foreach (var item in query)
                    {
                        if (item != null)
                        {
                            // Each task is reloaded with its children and its impediment checked
                            // again; only tasks that still have one count.
                            var queryTarea = dataService.FindWithChildren<TareaPendiente>(item.Id, true);
                            if (queryTarea.Impedimento != null)
                            {
                                if (queryTarea.EstadoImpedimento == true)
                                {
                                    cantidadImpedimentos++;
                                }
                            }
                        }
                    }

                }
                int cantidadSoluciones = 0;
                if (queryTicketSolucion.Count > 0)
                {
                    foreach (var item in queryTicketSolucion)
                    {
                        if (item != null)
                        {
                            // A solution is matched to a task by using the solution's own Id as
                            // the task key.
                            var queryTarea = dataService.FindWithChildren<TareaPendiente>(item.Id, true);
                            if (queryTarea != null)
                            {
                                // Solutions for tasks already counted as impediments are skipped,
                                // so one task is not counted twice.
                                var conImpedimento = query.Where(e => e.Id.Equals(queryTarea.Id)).FirstOrDefault();
                                if (conImpedimento == null)
                                {
                                    cantidadSoluciones++;
                                }
                            }
                        }
                    }
                }
                // When both counts are zero it returns 0 without writing
                // App.CantidadRegistrosPendientesSincronizar; both callers assign the returned
                // value themselves.
                if (cantidadSoluciones == 0 && cantidadImpedimentos == 0)
                {
                    return 0;
                }
                else
                {
                    var cantidadRegistroSuma = cantidadSoluciones + cantidadImpedimentos;
                    App.CantidadRegistrosPendientesSincronizar = cantidadRegistroSuma;
                    return cantidadRegistroSuma;
                }
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Looks up the companies for UserName and reveals the password and company controls.
        /// Online it asks the SSO service. Offline it builds the list from stored users whose
        /// UserID equals their company's IdUsuario and sends it to the constructor's
        /// CompanyMessaging subscription.
        /// </summary>
        private async Task ValidarUsuario()
        {
            try
            {
                if (String.IsNullOrEmpty(UserName))
                {
                    await dialogService.ShowAlertAsync("Digite el campo Email", "Alerta", "Ok");
                    return;
                }
                // The loading dialog is created on the main thread, while the network and database
                // work runs on a worker through Task.Run.
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    using (var dialog = UserDialogs.Instance.Loading("Validando Usuario"))
                    {
                        // A return inside this lambda only leaves the lambda, so the loading
                        // dialog is still hidden below after every alert.
                        await Task.Run(async () =>
                        {
                            var connection = await apiService.CheckConnection();
                            if (connection.IsSuccess)
                            {
                                CompanyModel modelCompany = new CompanyModel
                                {
                                    ApplicationName = Constants.AppName,
                                    UserName = UserName
                                };
                                // The request carries only the application name and the typed user
                                // name.
                                var response = await apiService.PostList<CompanyModel>(Constants.UrlSSO, "/GetCompanyByUser", "", "", modelCompany);
                                if (response.IsSuccess)
                                {
                                    List<CompanyModel> listaCompañia = JsonConvert.DeserializeObject<List<CompanyModel>>(JsonConvert.SerializeObject(response.Result));
                                    // Both branches enable the same controls; an empty list also
                                    // warns that the user does not exist and leaves the picker as
                                    // it was.
                                    if (listaCompañia.Count > 0)
                                    {
                                        IsEnableUserName = true;
                                        IsVisiblePassword = true;
                                        IsVisibleEmpresa = true;
                                        IsEnablePassword = true;
                                        IsEnableCompany = true;
                                    }
                                    else
                                    {
                                        IsEnableUserName = true;
                                        IsVisiblePassword = true;
                                        IsVisibleEmpresa = true;
                                        IsEnablePassword = true;
                                        IsEnableCompany = true;
                                        await dialogService.ShowAlertAsync("El usuario " + UserName + " No Existe", "Verificar Usuario", "Ok");
                                        return;
                                    }
                                    // The picker takes its list, then the saved company, on the main thread, in that order.
                                    Device.BeginInvokeOnMainThread(() => {
                                    LoadEmpresaPicker = new ObservableCollection<CompanyModel>(listaCompañia);
                                    if (Application.Current.Properties.ContainsKey("UserCompaDefault"))
                                    {
                                        var json = Application.Current.Properties["UserCompaDefault"].ToString();
                                        CompanyModel jsonComp = Newtonsoft.Json.JsonConvert.DeserializeObject<CompanyModel>(json);
                                        // FirstOrDefault gives null when the saved company is not
                                        // in the new list, which clears the selection.
                                        var select = LoadEmpresaPicker.FirstOrDefault(r => r.CompanyID == jsonComp.CompanyID);
                                        GroupSelectAdd = select;
                                    }
                                    });
                                }
                                else
                                {
                                    // A failed request returns the form to the validate step.
                                    IsVisibleBtnLogin = false;
                                    IsVisibleBtnValidar = true;
                                    await dialogService.ShowAlertAsync("Ha Ocurrido un Error, Verificar Conexión al servicio FieldService", "Verificar Usuario", "Ok");
                                    return;
                                }
                            }
                            else
                            {
                                #region  //consulta con existir mas de 1 usuario
                                var nameUser = UserName;
                                // Every stored login row for this email whose UserID equals its
                                // linked company's IdUsuario contributes that company.
                                var dataDB = dataService.Get<LoginCompanyUserModel>(true).Where(a => a.Email == nameUser && a.UserID == a.EmpresaUser.IdUsuario);
                                List<CompanyModel> _listCompañia = new List<CompanyModel>();
                                foreach (var item in dataDB)
                                {
                                    _listCompañia.Add(item.EmpresaUser);
                                }
                                if (_listCompañia.Count > 0)
                                {
                                    IsVisibleEmpresa = true;
                                    IsVisiblePassword = true;
                                    IsEnablePassword = true;
                                    IsEnableCompany = true;
                                    // Offline, the login button replaces the validate button right
                                    // away.
                                    IsVisibleBtnLogin = true;
                                    IsVisibleBtnValidar = false;
                                }
                                else
                                {
                                    IsVisibleBtnLogin = false;
                                    IsVisibleBtnValidar = true;
                                    await dialogService.ShowAlertAsync("El usuario " + UserName + " No Existe", "Verificar Usuario", "Ok");
                                    return;
                                }
                                // The constructor's subscription replaces the picker with this
                                // list on the main thread.
                                MessagingCenter.Send<List<CompanyModel>>(_listCompañia, "CompanyMessaging");
                                #endregion
                            }
                        });
                        // Hides the loading dialog explicitly, on top of disposing it when the
                        // using block ends.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            UserDialogs.Instance.HideLoading();
                        });
                    }
                });
            }
            catch (OperationCanceledException)
            {

            }
            catch (Exception ex)
            {
                await dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
        }

        private async Task puebalogin()
        {
        }
        /// <summary>
        /// Reloads the picker for the saved user name and preselects the saved company. The local
        /// UserName hides the property, so the lookup uses the saved name, or an empty one when
        /// none is saved.
        /// </summary>
        private async Task GetCompaniaSelect()
        {
            List<CompanyModel> listCompañia = new List<CompanyModel>();
            String UserName = string.Empty;
            if (Application.Current.Properties.ContainsKey("UserNameDefault"))
            {
                UserName = Application.Current.Properties["UserNameDefault"].ToString();
            }
            CompanyModel modelCompany = new CompanyModel
            {
                ApplicationName = Constants.AppName,
                UserName = UserName
            };
            // ValidaUsuario returns null on a failed request; the picker then ends up as a new
            // empty collection.
            listCompañia = await ValidaUsuario(modelCompany);
            if (LoadEmpresaPicker != null)
            {
                // Clearing raises the collection's own reset notification before the new items are
                // added.
                LoadEmpresaPicker.Clear();
            }
            if (listCompañia == null)
            {
                LoadEmpresaPicker = new ObservableCollection<CompanyModel>();
            }
            if (listCompañia != null && listCompañia.Any())
            {
                // Covers the case where no collection has been assigned yet before the companies
                // are added.
                if (LoadEmpresaPicker == null)
                {
                    LoadEmpresaPicker = new ObservableCollection<CompanyModel>();
                }
                foreach (CompanyModel item in listCompañia)
                {
                    LoadEmpresaPicker.Add(item);
                }
            }
            if (Application.Current.Properties.ContainsKey("UserCompaDefault"))
            {
                var json = Application.Current.Properties["UserCompaDefault"].ToString();
                if (constants == null)
                {
                    constants = new Constants();
                }
                // Constants keeps the first saved JSON it receives; the property value is copied
                // only when nothing is held yet.
                if (string.IsNullOrEmpty(constants.companyJson))
                {
                    constants.companyJson = Application.Current.Properties["UserCompaDefault"].ToString();
                }
                try
                {
                    CompanyModel jsonComp = Newtonsoft.Json.JsonConvert.DeserializeObject<CompanyModel>(json);
                    // FirstOrDefault gives null when the saved company is no longer listed, which
                    // clears the selection.
                    var select = LoadEmpresaPicker.FirstOrDefault(r => r.CompanyID == jsonComp.CompanyID);
                    GroupSelectAdd = select;
                }
                catch
                {
                    // When the saved property JSON cannot be parsed, the copy held in constants is
                    // tried; a failure in this second parse propagates out of the method.
                    if (!string.IsNullOrEmpty(constants.companyJson))
                    {
                        CompanyModel jsonComp = Newtonsoft.Json.JsonConvert.DeserializeObject<CompanyModel>(constants.companyJson);
                        var select = LoadEmpresaPicker.FirstOrDefault(r => r.CompanyID == jsonComp.CompanyID);
                        GroupSelectAdd = select;
                    }
                }

            }
        }
        #endregion
    }
}
