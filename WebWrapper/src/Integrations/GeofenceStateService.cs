/*
 * Keeps geofence state in memory: one notification address and a list of active fence ids without
 * duplicates.
 */
using System.Collections.Generic;

namespace WebWrapper.Integrations
{
    public class GeofenceStateService : IGeofenceStateService
    {
        private string _notificationUrl;
        private List<string> _activeGeofences = new List<string>();

        public string GetNotificationUrl()
        {
            return _notificationUrl;
        }

        public void SetNotificationUrl(string url)
        {
            _notificationUrl = url;
        }

        public void ClearNotificationUrl()
        {
            _notificationUrl = null;
        }

        public void AddActiveGeofence(string fenceId)
        {
            // Adding "a" twice stores it once, and removing an id that is absent does nothing.
            if (!_activeGeofences.Contains(fenceId))
            {
                _activeGeofences.Add(fenceId);
            }
        }

        public void RemoveActiveGeofence(string fenceId)
        {
            _activeGeofences.Remove(fenceId);
        }

        public object GetActiveGeofences()
        {
            // Returns the live list itself, so callers see later adds, removals and clears.
            return _activeGeofences;
        }

        public void ClearActiveGeofences()
        {
            _activeGeofences.Clear();
        }
    }
}
