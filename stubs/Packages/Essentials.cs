// Stand-in for the device APIs of Xamarin.Essentials: off a device every call that the app makes of the
// served package throws NotImplementedInReferenceAssemblyException, so these answer for this machine.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Key-value settings of the app, kept in memory for the life of the process.
    /// </summary>
    public static class Preferences
    {
        static readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public static string Get(string key, string defaultValue)
        {
            lock (Values)
            {
                return Values.TryGetValue(key, out string value) ? value : defaultValue;
            }
        }

        public static void Set(string key, string value)
        {
            lock (Values)
            {
                Values[key] = value;
            }
        }

        public static void Remove(string key)
        {
            lock (Values)
            {
                Values.Remove(key);
            }
        }
    }

    /// <summary>
    /// The installed app: the program that hosts it.
    /// </summary>
    public static class AppInfo
    {
        public static string PackageName => Assembly.GetEntryAssembly()?.GetName().Name ?? "";

        public static string VersionString => Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "";
    }

    /// <summary>
    /// The device: this machine.
    /// </summary>
    public static class DeviceInfo
    {
        public static string Name => Environment.MachineName;

        public static Version Version => Environment.OSVersion.Version;
    }

    public static class VersionTracking
    {
        public static string CurrentVersion => AppInfo.VersionString;
    }

    /// <summary>
    /// Runs work on the UI thread, the one that Forms dispatches to.
    /// </summary>
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            return Device.InvokeOnMainThreadAsync(funcTask);
        }
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted
    }

    /// <summary>
    /// Permissions are unknown until requested; the user answers a request a moment later, granting it
    /// unless the phone's user chose to deny it.
    /// </summary>
    public static class Permissions
    {
        static readonly Dictionary<Type, PermissionStatus> Statuses = new Dictionary<Type, PermissionStatus>();

        /// <summary>
        /// The user's answer to the next request.
        /// </summary>
        public static PermissionStatus NextAnswer { get; set; } = PermissionStatus.Granted;

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission
        {
            lock (Statuses)
            {
                return Task.FromResult(Statuses.TryGetValue(typeof(TPermission), out PermissionStatus status) ? status : PermissionStatus.Unknown);
            }
        }

        public static async Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission
        {
            Console.WriteLine($"permission asked: {typeof(TPermission).Name}");
            await Task.Delay(300);
            lock (Statuses)
            {
                PermissionStatus answer = NextAnswer;
                NextAnswer = PermissionStatus.Granted;
                Statuses[typeof(TPermission)] = answer;
                return answer;
            }
        }

        public abstract class BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public class LocationAlways : BasePermission
        {
        }

        public class CalendarWrite : BasePermission
        {
        }

        public class StorageWrite : BasePermission
        {
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    /// <summary>
    /// Opens addresses in the browser; there is none here, so the address is printed.
    /// </summary>
    public static class Browser
    {
        public static Task<bool> OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Console.WriteLine($"browser ({launchMode}): {uri}");
            return Task.FromResult(true);
        }
    }
}
