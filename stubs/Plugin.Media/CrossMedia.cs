// Stand-in for Plugin.Media: the camera and the gallery are a device. Both hand over the picture
// file that FIELDSERVICE_PHOTO names; without it the person cancels (null), as on a device.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new DeviceMedia();

        sealed class DeviceMedia : IMedia
        {
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(Picture());

            public Task<MediaFile> PickPhotoAsync() => Task.FromResult(Picture());

            static MediaFile Picture()
            {
                var path = Environment.GetEnvironmentVariable("FIELDSERVICE_PHOTO");
                return string.IsNullOrEmpty(path) || !File.Exists(path) ? null : new MediaFile(path);
            }
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync();
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
        public Stream GetStream() => File.OpenRead(Path);
    }
}
