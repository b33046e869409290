// Stand-in for Xamarin.Essentials.Geolocation: the fix is the ATEG_GPS setting ("lat,lng", invariant
// culture), read at each call; unset or unreadable means no fix (null).
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Altitude { get; set; }
        public double? Accuracy { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>
        /// The request, with its accuracy and timeout, is ignored in this stub, whereas
        /// Xamarin.Essentials uses them when it asks the device for a fix; the fix here also
        /// carries no altitude or accuracy.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            if (cancelToken.IsCancellationRequested)
                return Task.FromCanceled<Location>(cancelToken);

            var setting = Environment.GetEnvironmentVariable("ATEG_GPS");
            var parts = (setting ?? "").Split(',');
            if (parts.Length == 2
                && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lng))
                return Task.FromResult(new Location(lat, lng));

            return Task.FromResult<Location>(null);
        }
    }
}
