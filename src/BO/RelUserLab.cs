/*
 * Property bag of five strings: pkey, LabID, lab, operatorID and operators.
 */
namespace dorreVex.BO
{
    public class RelUserLab
    {
        public string LabID { get; set; }
        public string lab { get; set; }
        public string operatorID { get; set; }
        public string pkey { get; set; }
        public string operators { get; set; }
    }
}
