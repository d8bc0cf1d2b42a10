// Stand-in for Google Play services' location settings (part of the Android host stand-in): the
// settings check answers from the device's GPS setting (FIELDSERVICE_GPS).
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Android.Gms.Common.Apis
{
    public class Api { }

    public class GoogleApiClient
    {
        /// <summary>
        /// Does nothing, so no connection is made and no connection callbacks ever fire.
        /// </summary>
        public void Connect() { }
        public void Disconnect() { }

        public class Builder
        {
            public Builder(Context context) { }
            public Builder AddApi(Api api) => this;
            public GoogleApiClient Build() => new GoogleApiClient();
        }
    }

    public class Status
    {
        public int StatusCode { get; set; }
        /// <summary>Shows the system dialog that asks to turn location on.</summary>
        public void StartResolutionForResult(Activity activity, int requestCode) =>
            System.Console.WriteLine("[dialog] Ubicación: activar el GPS del dispositivo");
    }
}

namespace Android.Gms.Location
{
    using Android.Gms.Common.Apis;

    public static class LocationSettingsStatusCodes
    {
        public const int Success = 0;
        public const int ResolutionRequired = 6;
    }

    public class LocationRequest
    {
        public const int PriorityBalancedPowerAccuracy = 102;
        public static LocationRequest Create() => new LocationRequest();
        public LocationRequest SetPriority(int priority) => this;
        public LocationRequest SetInterval(long millis) => this;
        public LocationRequest SetFastestInterval(long millis) => this;
    }

    public class LocationSettingsRequest
    {
        public class Builder
        {
            public Builder AddLocationRequest(LocationRequest request) => this;
            public Builder SetAlwaysShow(bool show) => this;
            public LocationSettingsRequest Build() => new LocationSettingsRequest();
        }
    }

    public class LocationSettingsResult
    {
        public Status Status { get; set; }
    }

    public class SettingsClient
    {
        /// <summary>
        /// Answers at once from the FIELDSERVICE_GPS setting and ignores the client and the
        /// request, whereas Play services checks the device's actual location settings.
        /// </summary>
        public Task<LocationSettingsResult> CheckLocationSettingsAsync(GoogleApiClient client, LocationSettingsRequest request) =>
            Task.FromResult(new LocationSettingsResult
            {
                Status = new Status
                {
                    StatusCode = Android.Locations.LocationManager.GpsEnabled ? LocationSettingsStatusCodes.Success : LocationSettingsStatusCodes.ResolutionRequired
                }
            });
    }

    public static class LocationServices
    {
        public static readonly Api API = new Api();
        public static readonly SettingsClient SettingsApi = new SettingsClient();
    }
}
