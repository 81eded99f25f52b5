/*
 * Bridges location permissions and geofence management to the web page. Permission queries go
 * through Xamarin.Essentials, while geofence creation, listing and removal and the notification
 * address are delegated to the platform IGeofencing service on each call. SentGeofenceMessage lets
 * other code push a message to the page through the MessageRecieved event.
 */
using System;
using System.Threading.Tasks;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WebWrapper.Integrations
{
    public class GeofenceIntegration : IntegrationBase
    {
        public EventHandler<object> MessageRecieved;

        public GeofenceIntegration(Func<IIntegration, IJavascriptEvaluator, object> getBridge) : base(getBridge)
        {
        }

        public async Task<bool> IsLocationAccessGranted()
        {
            // Checks only the always-on permission, so a when-in-use grant alone yields false.
            return await Permissions.CheckStatusAsync<Permissions.LocationAlways>() == PermissionStatus.Granted;
        }

        public async Task<bool> RequestLocationAccess()
        {
            // Both prompts run on the main thread, in-use first and always second, and each is
            // awaited before the next starts.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                await Permissions.RequestAsync<Permissions.LocationAlways>();
            });
            return true;
        }

        /// <summary>
        /// Each result is an anonymous object, so the caller sees the field Success plus either
        /// AccessLevel or Error.
        /// </summary>
        public async Task<object> RequestLocationAccessLevel()
        {
            try
            {
                var locationWhenInUseAccessStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                var locationAlwaysAccessStatus = await Permissions.CheckStatusAsync<Permissions.LocationAlways>();

                // A Denied, Unknown or Disabled in-use status reports "denied" whatever the always
                // status is.
                if (locationWhenInUseAccessStatus == PermissionStatus.Denied
                    || locationWhenInUseAccessStatus == PermissionStatus.Unknown
                    || locationWhenInUseAccessStatus == PermissionStatus.Disabled)
                {
                    return new { Success = true, AccessLevel = "denied" };
                }
                // For example, in-use Granted with always Granted gives "always", while in-use
                // Granted with always Denied falls through to "whenInUse".
                if (locationWhenInUseAccessStatus == PermissionStatus.Granted && locationAlwaysAccessStatus == PermissionStatus.Granted)
                {
                    return new { Success = true, AccessLevel = "always" };
                }
                if (locationWhenInUseAccessStatus == PermissionStatus.Granted)
                {
                    return new { Success = true, AccessLevel = "whenInUse" };
                }
                // Any other in-use status, such as Restricted, also reports "denied".
                return new { Success = true, AccessLevel = "denied" };
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "Error checking status of location permission");
                // A failure returns Success false with the exception message in place of an
                // AccessLevel.
                return new { Success = false, Error = ex.Message };
            }
        }

        public object InitGeofence()
        {
            return DependencyService.Get<IGeofencing>(DependencyFetchTarget.GlobalInstance).Init();
        }

        public object AddGeofence(double Latitude, double Longitude, float Radius, string Name)
        {
            // Passes false as the fifth argument on every call, so callers cannot choose it.
            return DependencyService.Get<IGeofencing>(DependencyFetchTarget.GlobalInstance).AddGeofence(Latitude, Longitude, Radius, Name, false);
        }

        public object GetCreatedGeofences()
        {
            return DependencyService.Get<IGeofencing>(DependencyFetchTarget.GlobalInstance).GetCreatedGeofences();
        }

        public bool RemoveGeofences()
        {
            return DependencyService.Get<IGeofencing>(DependencyFetchTarget.GlobalInstance).RemoveGeofences();
        }

        public object GetActiveGeofences()
        {
            return DependencyService.Get<IGeofencing>(DependencyFetchTarget.GlobalInstance).GetActiveGeofences();
        }

        public void SentGeofenceMessage(object message)
        {
            MessageRecieved?.Invoke(this, message);
        }

        public object SetNotificationUrl(string url)
        {
            return DependencyService.Get<IGeofencing>(DependencyFetchTarget.GlobalInstance).SetNotificationUrl(url);
        }
    }
}
