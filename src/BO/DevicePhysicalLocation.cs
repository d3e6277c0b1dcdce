/*
 * Property bag: a DeviceID string, Longitude and Latitude as doubles, and a CreatedOn time.
 */
using System;

namespace dorreVex.BO
{
    public class DevicePhysicalLocation
    {
        public string DeviceID { get; set; }
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
