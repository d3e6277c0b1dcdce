/*
 * Property bag of eight strings, deviceID and LabID among them as string keys, plus pkey, Org,
 * LName, Name, pid and phone.
 */
namespace dorreVex.BO
{
    public class RelDeviceLab
    {
        public string pkey { get; set; }
        public string deviceID { get; set; }
        public string LabID { get; set; }
        public string Org { get; set; }
        public string LName { get; set; }
        public string Name { get; set; }
        public string pid { get; set; }
        public string phone { get; set; }
    }
}
