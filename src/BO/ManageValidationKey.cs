/*
 * Property bag pairing a MobileNo string with a ValidationKey string.
 */
namespace dorreVex.BO
{
    public class ManageValidationKey
    {
        public string MobileNo { get; set; }
        public string ValidationKey { get; set; }
    }
}
