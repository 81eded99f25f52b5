/*
 * Plain data holder for a circular geofence: coordinates, radius and name.
 */
namespace WebWrapper.Models
{
    public class GeofenceModel
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public float Radius { get; set; }

        public string Name { get; set; }
    }
}
