/*
 * Property bag of five strings: LabName, LabID, email, address and licence.
 */
namespace dorreVex.BO
{
    public class Lab
    {
        public string LabName { get; set; }
        public string LabID { get; set; }
        public string email { get; set; }
        public string address { get; set; }
        public string licence { get; set; }
    }
}
