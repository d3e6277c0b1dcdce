/*
 * Property bag whose LowLimit and HighLimit are strings, not numbers, alongside pkey,
 * HealthSample, HSFullName and unit.
 */
namespace dorreVex.BO
{
    public class HSMasterData
    {
        public string pkey { get; set; }
        public string HealthSample { get; set; }
        public string HSFullName { get; set; }
        public string LowLimit { get; set; }
        public string HighLimit { get; set; }
        public string unit { get; set; }
    }
}
