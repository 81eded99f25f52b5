/*
 * Shows local notifications and routes taps on them. SendLocalPushNotification serializes the
 * extra data into the request. The tap handler deserializes it and, for a "navigateTo" entry,
 * points the main page's web view at that route.
 */
using System;
using System.Collections.Generic;
using Plugin.LocalNotification;
using Xamarin.Forms;

namespace WebWrapper.PushNotification
{
    public static class LocalPushNotification
    {
        public static void LocalPushNotificationHandlers()
        {
            // Each call adds another pair of handlers, so handlers registered twice run twice.
            NotificationCenter.Current.NotificationReceived += args =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _ = args.Request;
                });
            };

            NotificationCenter.Current.NotificationTapped += args =>
            {
                // Runs on the main thread because navigation changes the page's web view source.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var data = ObjectSerializer.DeserializeObject<Dictionary<string, string>>(args.Request.ReturningData);
                    // Every "navigateTo" entry triggers navigation, and other keys are ignored.
                    foreach (var item in data)
                    {
                        if (item.Key == "navigateTo")
                        {
                            NavigateTo(item.Value);
                        }
                    }
                });
            };
        }

        /// <summary>
        /// Opens the route in the main page's web view: absolute, or relative to the page shown.
        /// </summary>
        private static void NavigateTo(string route)
        {
            // Does nothing when the main page is some other page type.
            if (Application.Current.MainPage is MainPage mainPage)
            {
                mainPage.Source = new Uri(mainPage.Source, route);
            }
        }

        public static void SendLocalPushNotification(string title, string description, Dictionary<string, string> returningData)
        {
            var delaySeconds = 1;
            // Scheduled one second ahead of the current local time.
            var notifyTime = DateTime.Now.AddSeconds(delaySeconds);
            // Stays empty when returningData is null, so the request carries no data.
            var serializedData = "";
            if (returningData != null)
            {
                serializedData = ObjectSerializer.SerializeObject(returningData);
            }

            var request = new NotificationRequest
            {
                Title = title,
                Description = description,
                ReturningData = serializedData,
                Schedule =
                {
                    NotifyTime = notifyTime
                }
            };
            NotificationCenter.Current.Show(request);
        }
    }
}
