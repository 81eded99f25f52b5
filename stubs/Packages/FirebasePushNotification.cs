// Stand-in for the Plugin.FirebasePushNotification package, which no registry here serves. Firebase
// can't be had: the host delivers the token, the notifications and the taps through this class.
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    /// <summary>
    /// Gives the push notification service of the device.
    /// </summary>
    public static class CrossFirebasePushNotification
    {
        public static FirebasePushNotificationManager Current { get; } = new FirebasePushNotificationManager();
    }

    /// <summary>
    /// Raises the push events as the device receives tokens and notifications.
    /// </summary>
    public class FirebasePushNotificationManager
    {
        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;
        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationAction;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationDeleted;

        /// <summary>
        /// The device's token; empty until registered.
        /// </summary>
        public string Token { get; private set; } = "";

        /// <summary>
        /// Gives the device a new token and announces it.
        /// </summary>
        public void RegisterForPushNotifications()
        {
            Token = Guid.NewGuid().ToString("N");
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(Token));
        }

        /// <summary>
        /// A notification arrives.
        /// </summary>
        public void Receive(IDictionary<string, object> data)
        {
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
        }

        /// <summary>
        /// The user taps a notification.
        /// </summary>
        public void Open(IDictionary<string, object> data)
        {
            OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data));
        }
    }

    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data)
        {
            Data = data;
        }

        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : FirebasePushNotificationDataEventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data) : base(data)
        {
        }
    }
}
