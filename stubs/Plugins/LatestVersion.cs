// Stand-in for Plugin.LatestVersion: an app store whose latest version is the ATEG_LATEST_VERSION
// setting, or the installed version when that is unset. Opening the store shows "[store] ..." on
// the host's console.
using System;
using System.Threading.Tasks;

namespace Plugin.LatestVersion
{
    public interface ILatestVersion
    {
        string InstalledVersionNumber { get; }
        Task<bool> IsUsingLatestVersion();
        Task<string> GetLatestVersionNumber();
        Task OpenAppInStore();
    }

    public static class CrossLatestVersion
    {
        public static ILatestVersion Current { get; } = new SettingStore();
    }

    internal class SettingStore : ILatestVersion
    {
        public string InstalledVersionNumber => Plugin.DeviceInfo.HostDeviceInfo.Version;

        private string Latest()
        {
            var latest = Environment.GetEnvironmentVariable("ATEG_LATEST_VERSION");
            return string.IsNullOrWhiteSpace(latest) ? InstalledVersionNumber : latest.Trim();
        }

        public Task<string> GetLatestVersionNumber() => Task.FromResult(Latest());

        public Task<bool> IsUsingLatestVersion()
        {
            var installed = InstalledVersionNumber;
            var latest = Latest();
            if (Version.TryParse(installed, out var i) && Version.TryParse(latest, out var l))
                return Task.FromResult(i >= l);
            return Task.FromResult(string.Equals(installed, latest, StringComparison.Ordinal));
        }

        public Task OpenAppInStore()
        {
            Console.WriteLine("[store] app page: installed " + InstalledVersionNumber + ", latest " + Latest());
            return Task.CompletedTask;
        }
    }
}
