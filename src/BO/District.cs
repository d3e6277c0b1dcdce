/*
 * Int pkey, long fkState like State.pkey, and district and districtCode strings.
 */
namespace dorreVex.BO
{
    public class District
    {
        public int pkey { get; set; }
        public long fkState { get; set; }
        public string district { get; set; }
        public string districtCode { get; set; }
    }
}
