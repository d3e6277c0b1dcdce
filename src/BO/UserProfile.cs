/*
 * Property bag for a user: the example sets pkey, UserName, Email, Phone and password, and reads
 * back IsDeleted and IsApproved. IsDeleted is a char and IsApproved a short, so an unset profile
 * holds '\0' and 0.
 */
namespace dorreVex.BO
{
    public class UserProfile
    {
        public string pkey { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string qualification { get; set; }
        public string RoleName { get; set; }
        public string ApprovalStringComment { get; set; }
        public string password { get; set; }
        public byte[] Image { get; set; }
        public byte[] Signature { get; set; }
        public int isUpdated { get; set; }
        public int lastTransaction { get; set; }
        public char IsDeleted { get; set; }
        public short IsApproved { get; set; }
    }
}
