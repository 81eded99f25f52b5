/*
 * Single shared bridge from the Firebase push plugin to a PushNotificationIntegration. The private
 * constructor subscribes to the plugin's events once, and the integration is assigned later
 * through the write-only property. Opened notifications that arrive before then are held and
 * replayed on assignment, while received notifications and token refreshes in that window are
 * dropped.
 */
using System;
using System.Collections.Generic;
using Plugin.FirebasePushNotification;
using Serilog;
using WebWrapper.Integrations;

namespace WebWrapper.PushNotification
{
    public class FirebasePushNotification
    {
        private static FirebasePushNotification instance = new FirebasePushNotification();

        private PushNotificationIntegration integration;
        /// <summary>
        /// Holds only the latest opened payload, so a second open before the integration is set
        /// replaces the first.
        /// </summary>
        private IDictionary<string, object> notificationOpenedEventData;

        public static FirebasePushNotification Instance
        {
            get { return instance; }
        }

        private FirebasePushNotification()
        {
            Log.Logger.Information("FirebasePushNotification constructor called");
            // Subscription failures are logged and swallowed, which leaves the instance without
            // plugin events.
            try
            {
                CrossFirebasePushNotification.Current.OnTokenRefresh += OnTokenRefresh;
                CrossFirebasePushNotification.Current.OnNotificationReceived += OnNotificationReceived;
                CrossFirebasePushNotification.Current.OnNotificationOpened += OnNotificationOpened;
                CrossFirebasePushNotification.Current.OnNotificationAction += OnNotificationAction;
                CrossFirebasePushNotification.Current.OnNotificationDeleted += OnNotificationDeleted;
                Log.Logger.Information("FirebasePushNotification constructor event subscriptions setup");
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "FirebasePushNotification constructor");
            }
            Log.Logger.Information("Completed FirebasePushNotification constructor call");
        }

        public PushNotificationIntegration PushNotificationIntegration
        {
            set
            {
                try
                {
                    integration = value;
                    if (notificationOpenedEventData != null)
                    {
                        // Cleared once replayed, so a later integration does not get it again.
                        integration.PublishNotification(notificationOpenedEventData, false);
                        // If PublishNotification throws, this line is skipped and the payload is
                        // kept for the next assignment.
                        notificationOpenedEventData = null;
                    }
                }
                catch (Exception e)
                {
                    Log.Logger.Error(e, "PushNotificationIntegration setter");
                }
            }
        }

        private void OnTokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
        {
            // Until an integration is set the token is not delivered, and LastPublishedToken keeps
            // its earlier value.
            integration?.PublishToken(e.Token);
        }

        private void OnNotificationReceived(object source, FirebasePushNotificationDataEventArgs e)
        {
            Log.Logger.ForContext("Data", e.Data, false).Information("OnNotificationReceived called");
            // Payloads that arrive before the integration is assigned are not buffered, unlike
            // opened ones.
            integration?.PublishNotification(e.Data, false);
        }

        private void OnNotificationOpened(object source, FirebasePushNotificationResponseEventArgs e)
        {
            Log.Logger.Information("OnNotificationOpened called");
            if (integration == null)
            {
                Log.Logger.Information("Integration not set yet");
                // The static flag is also set, so the replay in the setter, which passes false,
                // still reports a launch from a notification.
                notificationOpenedEventData = e.Data;
                PushNotificationIntegration.RememberThatAppWasLaunchedFromNotification();
                return;
            }
            Log.Logger.Information("integration.PublishNotification(e.Data);");
            // Passes true because the user opened this notification.
            integration.PublishNotification(e.Data, true);
        }

        private void OnNotificationAction(object source, FirebasePushNotificationResponseEventArgs e)
        {
            // Actions and deletions are only logged, and nothing reaches the integration.
            Log.Logger.Information("OnNotificationAction");
        }

        private void OnNotificationDeleted(object source, FirebasePushNotificationDataEventArgs e)
        {
            Log.Logger.Information("OnNotificationDeleted");
        }
    }
}
