// Stand-in for Plugin.Media: the camera "takes" the image file named by the ATEG_CAMERA setting,
// copying it into <data folder>/Pictures/<Directory>/ under a new name. No ATEG_CAMERA, or a missing
// file, is like the user cancelling the camera: TakePhotoAsync returns null.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full, Custom, MaxWidthHeight }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public bool SaveToAlbum { get; set; }
        public bool AllowCropping { get; set; }
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int? MaxWidthHeight { get; set; }
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path, string albumPath)
        {
            Path = path;
            AlbumPath = albumPath;
        }

        public string Path { get; }
        public string AlbumPath { get; }

        public void Dispose() { }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new SettingCamera();
    }

    internal class SettingCamera : IMedia
    {
        public Task<bool> Initialize() => Task.FromResult(true);
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var source = Environment.GetEnvironmentVariable("ATEG_CAMERA");
            if (string.IsNullOrEmpty(source) || !File.Exists(source))
                return Task.FromResult<MediaFile>(null);

            var data = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            var subFolder = options?.Directory ?? "";
            var extension = Path.GetExtension(source);
            var name = "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + Guid.NewGuid().ToString("N").Substring(0, 8)
                       + (string.IsNullOrEmpty(extension) ? ".jpg" : extension);

            var folder = Path.Combine(data, "Pictures", subFolder);
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name);
            File.Copy(source, path);

            // The album copy is the one the gallery keeps; the app may delete the other one.
            string albumPath = null;
            if (options != null && options.SaveToAlbum)
            {
                var albumFolder = Path.Combine(data, "DCIM", subFolder);
                Directory.CreateDirectory(albumFolder);
                albumPath = Path.Combine(albumFolder, name);
                File.Copy(source, albumPath);
            }

            return Task.FromResult(new MediaFile(path, albumPath));
        }
    }
}
