/*
 * Carries push tokens and notification payloads to the web page through events. It keeps the last
 * token in preferences and holds a static flag that marks a launch from a notification.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WebWrapper.PushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WebWrapper.Integrations
{
    public class PushNotificationIntegration : IntegrationBase
    {
        /// <summary>
        /// Static, so it is shared by every instance and lasts until the next published
        /// notification consumes it.
        /// </summary>
        private static bool appWasLaunchedFromNotification;

        public EventHandler<string> TokenReceived;
        public EventHandler<IDictionary<string, object>> NotificationReceived;

        public PushNotificationIntegration(Func<IIntegration, IJavascriptEvaluator, object> getBridge) : base(getBridge)
        {
        }

        public string LastPublishedToken
        {
            // Returns an empty string when no token was ever stored.
            get { return Preferences.Get("lastTokenReceived", ""); }
            set { Preferences.Set("lastTokenReceived", value); }
        }

        public static void RememberThatAppWasLaunchedFromNotification()
        {
            appWasLaunchedFromNotification = true;
        }

        public async Task<bool> Initialize()
        {
            return await DependencyService.Get<IPushNotification>(DependencyFetchTarget.GlobalInstance).Initialize();
        }

        public string GetLastPublishedToken()
        {
            return LastPublishedToken;
        }

        public void PublishToken(string token)
        {
            LastPublishedToken = token;
            TokenReceived?.Invoke(this, token);
        }

        public void PublishNotification(IDictionary<string, object> arguments, bool appLaunchedFromNotification)
        {
            // Empty payloads are dropped and leave the launch flag untouched.
            if (arguments.Count == 0)
            {
                return;
            }
            // Writes into the caller's dictionary. For example, if the flag was set at launch, a
            // replay with false gives true, and the next notification gives false.
            arguments["AppWasLaunchedFromNotification"] = appLaunchedFromNotification || appWasLaunchedFromNotification;
            appWasLaunchedFromNotification = false;
            NotificationReceived?.Invoke(this, arguments);
        }
    }
}
