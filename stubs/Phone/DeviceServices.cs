// Part of the phone stand-in: the device services that the Android head registers for the app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification;
using WebWrapper.Calendar;
using WebWrapper.Integrations;
using WebWrapper.Interfaces;
using WebWrapper.Models;
using WebWrapper.PushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;
using GeofenceModel = WebWrapper.Models.GeofenceModel;

namespace WebWrapper.Phone
{
    /// <summary>
    /// The device calendar, in memory, with two calendars; it assigns the ids of new events.
    /// </summary>
    class PhoneCalendar : ICalendar
    {
        readonly List<CalendarModel> _calendars = new List<CalendarModel>
        {
            new CalendarModel { Id = "1", Name = "Personal", AccountName = "phone", AccountType = "local" },
            new CalendarModel { Id = "2", Name = "Work", AccountName = "phone", AccountType = "local" }
        };
        readonly List<Event> _events = new List<Event>();
        int _lastEventId;

        public async Task<bool> IsAccessGrantedAsync() => await Permissions.CheckStatusAsync<Permissions.CalendarWrite>() == PermissionStatus.Granted;

        public async Task<bool> RequestAccessAsync() => await Permissions.RequestAsync<Permissions.CalendarWrite>() == PermissionStatus.Granted;

        public IEnumerable<CalendarModel> GetCalendars() => _calendars;

        public object AddEvent(Event calendarEvent)
        {
            if (_calendars.All(calendar => calendar.Id != calendarEvent.CalendarId))
            {
                return new { Success = false, Error = $"No calendar with id '{calendarEvent.CalendarId}'" };
            }
            calendarEvent.EventId = (++_lastEventId).ToString();
            _events.Add(calendarEvent);
            return new { Success = true, calendarEvent.EventId };
        }

        /// <summary>
        /// The calendar's events that overlap the range.
        /// </summary>
        public List<Event> GetEvents(string calendarId, DateTime from, DateTime to)
        {
            return _events.Where(e => e.CalendarId == calendarId && e.StartDate < to && e.EndDate > from).ToList();
        }

        public object DeleteEvent(string eventId)
        {
            return _events.RemoveAll(e => e.EventId == eventId) > 0
                ? (object)new { Success = true }
                : new { Success = false, Error = $"No event with id '{eventId}'" };
        }
    }

    /// <summary>
    /// The device's geofences: the created ones here, the active ones and the notification address in
    /// the app's IGeofenceStateService.
    /// </summary>
    class PhoneGeofencing : IGeofencing
    {
        readonly List<GeofenceModel> _fences = new List<GeofenceModel>();
        readonly Action<string> _print;

        public PhoneGeofencing(Action<string> print)
        {
            _print = print;
        }

        static IGeofenceStateService State => DependencyService.Get<IGeofenceStateService>();

        public object Init() => new { Success = true };

        public object AddGeofence(double latitude, double longitude, float radius, string name, bool notifyOnExit)
        {
            _fences.RemoveAll(fence => fence.Name == name);
            _fences.Add(new GeofenceModel { Latitude = latitude, Longitude = longitude, Radius = radius, Name = name });
            return new { Success = true };
        }

        public object GetCreatedGeofences() => _fences.ToList();

        public bool RemoveGeofences()
        {
            _fences.Clear();
            State.ClearActiveGeofences();
            return true;
        }

        public object GetActiveGeofences() => State.GetActiveGeofences();

        public object SetNotificationUrl(string url)
        {
            State.SetNotificationUrl(url);
            return new { Success = true };
        }

        /// <summary>
        /// The phone enters a created fence: it is marked active, the geofence integration is told,
        /// and with a notification address set a local notification that opens it is shown.
        /// </summary>
        public void Enter(string name)
        {
            if (_fences.All(fence => fence.Name != name))
            {
                _print($"enter: no fence named '{name}' was created");
                return;
            }
            State.AddActiveGeofence(name);
            IntegrationManager.Instance.ForAllIntegrations(
                integration => (integration as GeofenceIntegration)?.SentGeofenceMessage(new { Name = name, Transition = "Enter" }));
            string url = State.GetNotificationUrl();
            if (url != null)
            {
                LocalPushNotification.SendLocalPushNotification(name, $"You entered {name}", new Dictionary<string, string> { ["navigateTo"] = url });
            }
        }
    }

    /// <summary>
    /// The app's version, its downloads folder and its storage permission.
    /// </summary>
    class PhoneApp : IApp
    {
        readonly Action<string> _print;

        public PhoneApp(string downloads, Action<string> print)
        {
            Downloads = downloads;
            _print = print;
        }

        public string Downloads { get; }

        public string Version => Build.InformationalVersion;

        /// <summary>
        /// Copies the address's content, http(s) or file, into the downloads folder.
        /// </summary>
        public void Download(string url, string fileName)
        {
            var uri = new Uri(url);
            byte[] content = uri.IsFile ? File.ReadAllBytes(uri.LocalPath) : new HttpClient().GetByteArrayAsync(uri).GetAwaiter().GetResult();
            Directory.CreateDirectory(Downloads);
            string path = Path.Combine(Downloads, Path.GetFileName(fileName));
            File.WriteAllBytes(path, content);
            _print($"downloaded: {path}");
        }

        public async Task<bool> IsStorageAccessGranted() => await Permissions.CheckStatusAsync<Permissions.StorageWrite>() == PermissionStatus.Granted;

        public async Task<bool> RequestStorageAccessGranted() => await Permissions.RequestAsync<Permissions.StorageWrite>() == PermissionStatus.Granted;
    }

    /// <summary>
    /// Registers the phone for push notifications: the push stand-in gives it a token.
    /// </summary>
    class PhonePushNotification : IPushNotification
    {
        public Task<bool> Initialize()
        {
            CrossFirebasePushNotification.Current.RegisterForPushNotifications();
            return Task.FromResult(true);
        }
    }
}
