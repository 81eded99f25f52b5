// Stand-in for the Plugin.LocalNotification package, which no registry here serves. There is no
// notification tray: a request is printed when it is due, and the host reports the user's tap.
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Plugin.LocalNotification
{
    /// <summary>
    /// Shows local notifications and reports them and their taps.
    /// </summary>
    public class NotificationCenter
    {
        public static NotificationCenter Current { get; } = new NotificationCenter();

        public event Action<NotificationEventArgs> NotificationReceived;
        public event Action<NotificationEventArgs> NotificationTapped;

        /// <summary>
        /// Shows the request at its notify time, or at once when none is set or it has passed.
        /// </summary>
        public void Show(NotificationRequest request)
        {
            TimeSpan delay = (request.Schedule.NotifyTime ?? DateTime.Now) - DateTime.Now;
            Task.Delay(delay > TimeSpan.Zero ? delay : TimeSpan.Zero).ContinueWith(_ =>
            {
                Console.WriteLine($"notification: {request.Title}: {request.Description}");
                NotificationReceived?.Invoke(new NotificationEventArgs { Request = request });
            });
        }

        /// <summary>
        /// The user taps a notification that was shown.
        /// </summary>
        public void Tap(NotificationRequest request)
        {
            NotificationTapped?.Invoke(new NotificationEventArgs { Request = request });
        }
    }

    public class NotificationEventArgs : EventArgs
    {
        public NotificationRequest Request { get; set; }
    }

    public class NotificationRequest
    {
        public string Title { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Handed back to the app when the notification is tapped.
        /// </summary>
        public string ReturningData { get; set; }

        public NotificationRequestSchedule Schedule { get; set; } = new NotificationRequestSchedule();
    }

    public class NotificationRequestSchedule
    {
        public DateTime? NotifyTime { get; set; }
    }

    /// <summary>
    /// Serializes returning data as JSON.
    /// </summary>
    public static class ObjectSerializer
    {
        public static string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// An empty string reads back as an empty object.
        /// </summary>
        public static T DeserializeObject<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(string.IsNullOrEmpty(value) ? "{}" : value);
        }
    }
}
