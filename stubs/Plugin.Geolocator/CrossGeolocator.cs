// Stand-in for Plugin.Geolocator: a device. The position comes from the FIELDSERVICE_POSITION
// setting ("latitude,longitude"), the GPS state from FIELDSERVICE_GPS ("off" turns it off).
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationEnabled { get; }
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
        Task<Position> GetLastKnownLocationAsync();
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new DeviceGeolocator();

        sealed class DeviceGeolocator : IGeolocator
        {
            Position last;

            public double DesiredAccuracy { get; set; }
            public bool IsGeolocationEnabled => Android.Locations.LocationManager.GpsEnabled;

            /// <summary>
            /// The timeout, token and includeHeading are ignored and the answer comes at once,
            /// whereas the real plugin waits for a fix until the timeout.
            /// </summary>
            public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
            {
                if (!IsGeolocationEnabled) throw new InvalidOperationException("GPS is off");
                last = Setting() ?? throw new TimeoutException("No position fix (FIELDSERVICE_POSITION is not set)");
                return Task.FromResult(last);
            }

            /// <summary>The last fix, or the one the device had before the app asked (the setting).</summary>
            public Task<Position> GetLastKnownLocationAsync() => Task.FromResult(last ?? Setting());

            static Position Setting()
            {
                var setting = Environment.GetEnvironmentVariable("FIELDSERVICE_POSITION");
                if (string.IsNullOrEmpty(setting)) return null;
                var parts = setting.Split(',');
                return new Position
                {
                    Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                    Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture)
                };
            }
        }
    }
}
