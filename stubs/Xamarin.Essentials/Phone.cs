// Stand-in for Xamarin.Essentials (its netstandard build throws for every phone API): the app
// info, device info, permissions, preferences, file system and share APIs the app calls, as an
// Android phone answers them. The phone's user allows a permission when asked, unless
// Permissions.UserAllows is set to false.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string VersionString => (Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0)).ToString(3);
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _name;

        private DevicePlatform(string name)
        {
            _name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => _name == other._name;

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => _name?.GetHashCode() ?? 0;

        public override string ToString() => _name;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted
    }

    public static class Permissions
    {
        private static readonly ConcurrentDictionary<Type, PermissionStatus> Statuses = new ConcurrentDictionary<Type, PermissionStatus>();

        /// <summary>What the user answers when a permission is requested.</summary>
        public static bool UserAllows { get; set; } = true;

        internal static void Clear()
        {
            Statuses.Clear();
            UserAllows = true;
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission
        {
            return Task.FromResult(Statuses.TryGetValue(typeof(TPermission), out var status) ? status : PermissionStatus.Unknown);
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission
        {
            var status = UserAllows ? PermissionStatus.Granted : PermissionStatus.Denied;
            Console.WriteLine($"[permission] {typeof(TPermission).Name}: {status}");
            Statuses[typeof(TPermission)] = status;
            return Task.FromResult(status);
        }

        /// <summary>Android asks for a rationale once the user has denied the permission.</summary>
        public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission
        {
            return Statuses.TryGetValue(typeof(TPermission), out var status) && status == PermissionStatus.Denied;
        }

        public abstract class BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }
    }

    /// <summary>The app's data on the phone: wiping it is a fresh install.</summary>
    public static class AppData
    {
        public static void Clear()
        {
            Permissions.Clear();
            Preferences.Clear();
        }
    }

    public static class Preferences
    {
        private static readonly ConcurrentDictionary<string, bool> Values = new ConcurrentDictionary<string, bool>();

        public static bool Get(string key, bool defaultValue) => Values.TryGetValue(key, out var value) ? value : defaultValue;

        public static void Set(string key, bool value) => Values[key] = value;

        internal static void Clear() => Values.Clear();
    }

    public static class FileSystem
    {
        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tempar-cache")).FullName;
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }
    }

    public static class Share
    {
        /// <summary>The phone's share sheet; here what is shared is written to standard output.</summary>
        public static Task RequestAsync(ShareFileRequest request)
        {
            Console.WriteLine($"[share] {request.Title}: {request.File?.FullPath}");
            return Task.CompletedTask;
        }
    }
}
