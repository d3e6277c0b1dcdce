/*
 * Property bag pairing a Code string with a mobileno string.
 */
namespace dorreVex.BO
{
    public class MobilCode
    {
        public string Code { get; set; }
        public string mobileno { get; set; }
    }
}
