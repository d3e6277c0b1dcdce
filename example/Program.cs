/*
 * Console entry point that builds a UserProfile whose key and email are made unique by the current
 * time. It passes the profile to UserProfileDB.InsertOrUpdateUserProfile, reads it back by the
 * same key with GetUserInfoByUserId, and prints the fields. It exits with 0 when the insert call
 * returned true, and 1 otherwise.
 */
using System;
using dorreVex.BO;
using dorreVex.DB;

namespace dorreVex.Example
{
    /// <summary>Creates a user profile with its sign-in account, and reads it back.</summary>
    public static class Program
    {
        public static int Main()
        {
            var profile = new UserProfile
            {
                pkey = "demo" + DateTime.Now.ToString("yyyyMMddHHmmss"),
                UserName = "Demo Operator",
                Email = "demo" + DateTime.Now.Ticks + "@example.org",
                Phone = "9876543210",
                password = "Demo#2026",
            };
            bool created = UserProfileDB.InsertOrUpdateUserProfile(profile);
            Console.WriteLine("Created profile {0} with its account: {1}", profile.pkey, created);

            UserProfile read = UserProfileDB.GetUserInfoByUserId(profile.pkey);
            Console.WriteLine("Read back: key {0}, name {1}, email {2}, phone {3}, deleted {4}, approved {5}",
                read.pkey, read.UserName, read.Email, read.Phone, read.IsDeleted, read.IsApproved);

            return created ? 0 : 1;
        }
    }
}
