/*
 * Checks and requests runtime permissions through Xamarin.Essentials, and turns the camera,
 * location and storage results into a list of denied permissions for display. Every typed helper
 * goes through the generic CheckAndRequestPermission, which returns early when the permission is
 * already granted, or already denied on iOS, and otherwise asks the user. GetPermissionsDenied
 * awaits camera, then location, then storage, so each prompt finishes before the next one starts.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;

namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents
{
    public static class AtegPermissions
    {
        public static async Task<PermissionStatus> CheckAndRequestPermission<TPermission>() where TPermission : BasePermission, new()
        {
            Console.WriteLine($"Verificando permissão [{typeof(TPermission).Name}]");

            var status = await CheckStatusAsync<TPermission>();

            if (status == PermissionStatus.Granted)
            {
                Console.WriteLine(status);
                return status ;
            }
            // On iOS a Denied status is returned as it is, with no new request; on other platforms
            // Denied falls through to RequestAsync and is asked again.
            if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
            {
                Console.WriteLine("Plataforma iOS: " + status.ToString());
                return status ;
            }

            // The rationale check only logs, and the user sees no explanation before the request.
            if (ShouldShowRationale<TPermission>())
            {
                Console.WriteLine("ShouldShowRationale: " + status.ToString());
            }

            // Whatever RequestAsync returns is passed back, including statuses other than Granted
            // or Denied.
            status = await RequestAsync<TPermission>();
            Console.WriteLine($"Request? YES | Grant? {status.ToString()}");
            return status;
        }

        public async static Task<PermissionStatus> CheckAndRequestLocationPermission()
        {
            return await AtegPermissions.CheckAndRequestPermission<Permissions.LocationWhenInUse>();
        }

        public static async Task<PermissionStatus> CheckAndRequestStoragePermission()
        {
            // Write is requested even when read was refused, so the user can see two prompts in a
            // row.
            var requestRead = await AtegPermissions.CheckAndRequestPermission<Permissions.StorageRead>();
            var requestWrite = await AtegPermissions.CheckAndRequestPermission<Permissions.StorageWrite>();

            // Both read and write must be granted; either one denied reports Denied, so
            // GetPermissionsDenied lists storage, and any other combination reports Unknown.
            if (requestRead == PermissionStatus.Granted && requestWrite == PermissionStatus.Granted)
            {
                return PermissionStatus.Granted;
            }

            if (requestRead == PermissionStatus.Denied || requestWrite == PermissionStatus.Denied)
                return PermissionStatus.Denied;

            return PermissionStatus.Unknown;
        }

        public static async Task<PermissionStatus> CheckAndRequestCameraPermission()
        {
            return await AtegPermissions.CheckAndRequestPermission<Permissions.Camera>();
        }

        /// <summary>
        /// Returns an empty string when nothing counts as Denied. Otherwise the names come in the
        /// fixed order camera, storage, location, which differs from the request order. For
        /// example, camera and location denied give "Câmera, Localização".
        /// </summary>
        public async static Task<string> GetPermissionsDenied()
        {
            var cameraStatus = await AtegPermissions.CheckAndRequestCameraPermission();
            var locationStatus = await AtegPermissions.CheckAndRequestLocationPermission();
            var storageStatus = await AtegPermissions.CheckAndRequestStoragePermission();

            var denied = "";
            if (cameraStatus == PermissionStatus.Denied)
                denied = "Câmera";

            if (storageStatus == PermissionStatus.Denied)
            {
                // The separator is added only when an earlier name is already in the string.
                if(denied != "")
                    denied += ", ";

                denied += "Armazenamento";
            }

            if (locationStatus == PermissionStatus.Denied)
            {
                if(denied != "")
                    denied += ", ";

                denied += "Localização";
            }


            return denied;
        }

    }

}
