/*
 * Property bag like HSMasterData (HealthSample, HSFullName, the limits and unit, all strings),
 * plus pid, a Values string and RequestDate.
 */
using System;

namespace dorreVex.BO
{
    public class UserHealthReport
    {
        public string pkey { get; set; }
        public string pid { get; set; }
        public string HSFullName { get; set; }
        public string HealthSample { get; set; }
        public string HighLimit { get; set; }
        public string LowLimit { get; set; }
        public string Values { get; set; }
        public string unit { get; set; }
        public DateTime RequestDate { get; set; }
    }
}
