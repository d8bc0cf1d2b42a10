// Stand-in for Plugin.Media: the camera is a device. Only the namespaces the app names exist until
// a job calls the camera.
namespace Plugin.Media { internal static class Placeholder { } }
namespace Plugin.Media.Abstractions { internal static class Placeholder { } }
