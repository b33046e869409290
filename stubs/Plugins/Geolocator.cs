// Stand-in for Plugin.Geolocator: this device has a GPS and it is switched on. The app reads its
// position through Xamarin.Essentials and only wraps it in Position.
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double Accuracy { get; set; }
    }

    public interface IGeolocator
    {
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static bool IsSupported => true;
        public static IGeolocator Current { get; } = new HostGeolocator();
    }

    internal class HostGeolocator : IGeolocator
    {
        public bool IsGeolocationAvailable => true;
        public bool IsGeolocationEnabled => true;
    }
}
