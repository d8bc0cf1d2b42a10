// Stand-in for Xamarin.Forms.Maps: Position, and a Geocoder that gives a readable address for a
// position (no map service can be reached here, so the address is the coordinates themselves).
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin
{
    public static class FormsMaps
    {
        public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle) { }
    }
}

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class Geocoder
    {
        public Task<IEnumerable<string>> GetAddressesForPositionAsync(Position position) =>
            Task.FromResult<IEnumerable<string>>(new[]
            {
                string.Format(CultureInfo.InvariantCulture, "{0:0.000000}, {1:0.000000}", position.Latitude, position.Longitude)
            });
    }
}
