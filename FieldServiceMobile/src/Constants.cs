/*
 * Holds app-wide settings as public static fields: service endpoints, the token endpoint and
 * client credentials, role names, request types, work order status labels, GPS tracking event
 * labels and a location accuracy value. None of the static fields are readonly, so any code can
 * reassign them at run time, and every later reader sees the new value.
 */
namespace FieldServiceMobile
{
    public class Constants
    {
        /// <summary>
        /// companyJson is the only instance member, so it needs a Constants object, unlike every
        /// other field.
        /// </summary>
        public string companyJson { get; set; }
        public static string UrlSSO = "https://www.sso-portal.example/api/AccountApi";
        public static string UrlFieldService = "https://workorders-api.example";
        public static string UrlConexion = "https://www.sso-portal.example/";
        public static string SecretField = "YOUR_CLIENT_SECRET";
        public static string ApiName = "FieldServiceApi";
        public static string AppName = "FieldService";
        public static string GetTokenField = "https://auth-server.example/connect/token";
        public static string RolTecnico = "Tecnico";
        public static string RolEnrrutador = "Enrrutador";
        public static string RolAdministrador = "Administrador";
        public static string RolCliente = "Cliente";
        public static string RolAdminEmpresa = "AdminEmpresa";
        /// <summary>
        /// The accented character means ordinal string equality only matches text with the same
        /// accent.
        /// </summary>
        public static string TipoAveria = "avería";
        public static string TipoSolicitud = "solicitud";
        public static string Pendiente = "Pendiente";
        public static string Programado = "Programado";
        public static string Retrasado = "Retrasado";
        public static string EnProceso = "En Proceso";
        public static string Cerrado = "Cerrado";
        public static string Resuelto = "Resuelto";
        public static string Inviable = "Inviable";
        public static string ResueltoSistema = "Resuelto por sistema";
        public static string InicioGPS = "Inicio Ubicacion";
        public static string EnviandoGPS = "Enviando GPS";
        public static string FinGPS = "Fin Ubicacion GPS desactivado";
        public static string FinSesionGPS = "Fin Ubicacion Sesion";
        /// <summary>
        /// A bare integer, with no unit fixed in this class.
        /// </summary>
        public static int DesiredAccuracy = 50;
    }
}
