namespace WebWrapper.Integrations
{
    /// <summary>
    /// The geofences the device is inside, and the address a geofence notification opens.
    /// </summary>
    public interface IGeofenceStateService
    {
        string GetNotificationUrl();

        void SetNotificationUrl(string url);

        void ClearNotificationUrl();

        void AddActiveGeofence(string fenceId);

        void RemoveActiveGeofence(string fenceId);

        object GetActiveGeofences();

        void ClearActiveGeofences();
    }
}
