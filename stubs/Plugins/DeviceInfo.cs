// Stand-in for Plugin.DeviceInfo: describes this host plainly. The app's version is the one an
// Android build without its own version would carry (versionName 1.0, versionCode 1).
using System;
using System.Runtime.InteropServices;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform { Unknown, Android, iOS, WindowsPhone, Windows, macOS, tvOS, watchOS }

    public enum Idiom { Unknown, Phone, Tablet, Desktop, TV, Watch, Car }

    public interface IDeviceInfo
    {
        string Model { get; }
        string Manufacturer { get; }
        string DeviceName { get; }
        Platform Platform { get; }
        Idiom Idiom { get; }
        bool IsDevice { get; }
        string AppVersion { get; }
        string AppBuild { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new HostDeviceInfo();
    }

    internal class HostDeviceInfo : IDeviceInfo
    {
        internal const string Version = "1.0";

        public string Model => RuntimeInformation.OSDescription;
        public string Manufacturer => "Linux host";
        public string DeviceName => Environment.MachineName;
        public Platform Platform => Platform.Android;
        public Idiom Idiom => Idiom.Phone;
        public bool IsDevice => false;
        public string AppVersion => Version;
        public string AppBuild => "1";
    }
}
