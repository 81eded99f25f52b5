/*
 * Contract a platform head fulfils for geofencing; PhoneGeofencing keeps created fences itself and
 * delegates active fences and the notification address to IGeofenceStateService.
 */
namespace WebWrapper.Integrations
{
    /// <summary>
    /// Platform geofencing service.
    /// </summary>
    public interface IGeofencing
    {
        object Init();

        /// <summary>
        /// PhoneGeofencing replaces any earlier fence with the same name rather than adding a
        /// duplicate.
        /// </summary>
        object AddGeofence(double latitude, double longitude, float radius, string name, bool notifyOnExit);

        object GetCreatedGeofences();

        bool RemoveGeofences();

        object GetActiveGeofences();

        object SetNotificationUrl(string url);
    }
}
