/*
 * Property bag of six strings: pkey, eventID, labid, operatorID, operators and labName.
 */
namespace dorreVex.BO
{
    public class RelUserEvent
    {
        public string eventID { get; set; }
        public string labid { get; set; }
        public string operatorID { get; set; }
        public string pkey { get; set; }
        public string operators { get; set; }
        public string labName { get; set; }
    }
}
