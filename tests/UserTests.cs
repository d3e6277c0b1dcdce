/*
 * Integration tests for user profiles, patient registrations and the small per-user records around
 * them: mobile codes, session tokens, validation keys, health reports and pathologist signatures.
 * The profile tests also check the Membership account that the profile methods keep alongside the
 * profile row. Several tests write a record twice to show that the second write replaces the
 * first, then read it back through each lookup and check the mapped fields. Lookups for unknown
 * keys are checked for null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Security;
using dorreVex.BO;
using Xunit;

namespace dorreVex.DB.Tests
{
    public class UserTests
    {
        static UserProfile NewProfile(string name)
        {
            string key = Db.Unique("u");
            // Each profile gets a key from Db.Unique, an e-mail built from that key, and a
            // password the account accepts. The phone is 555 followed by the key's length, so
            // profiles whose keys have equal length share a phone.
            return new UserProfile { pkey = key, UserName = name, Email = key + "@example.org", Phone = "555" + key.Length, password = "Secret#123" };
        }

        [Fact]
        public void CreateProfileWithAccount()
        {
            var profile = NewProfile("Asha");

            // A successful insert also creates a Membership account under the profile key with the
            // same e-mail; calling it again for the same key updates the name instead.
            Assert.True(UserProfileDB.InsertOrUpdateUserProfile(profile));
            Assert.Equal(profile.Email, Membership.GetUser(profile.pkey).Email);
            profile.UserName = "Asha K";
            Assert.True(UserProfileDB.InsertOrUpdateUserProfile(profile));
            Assert.Equal("Asha K", UserProfileDB.GetUserInfoByUserId(profile.pkey).UserName);

            // A password the account rejects leaves no profile row behind.
            var rejected = NewProfile("Short");
            rejected.password = "x";
            Assert.False(UserProfileDB.InsertOrUpdateUserProfile(rejected));
            Assert.Null(UserProfileDB.GetUserInfoByUserId(rejected.pkey));
        }

        [Fact]
        public void UpdateProfileChangesEmailInAccountToo()
        {
            var profile = NewProfile("Ravi");
            UserProfileDB.InsertOrUpdateUserProfile(profile);
            profile.Email = "new-" + profile.Email;
            profile.qualification = "MD";
            profile.lastTransaction = 7;
            profile.Signature = new byte[] { 1, 2, 3 };

            // The update is expected to mark the profile as updated (isUpdated 1), keep the
            // signature bytes, and change the e-mail in the Membership account as well.
            Assert.True(UserProfileDB.UpdateUserProfile(profile));

            var read = UserProfileDB.GetUserInfoByUserId(profile.pkey);
            Assert.Equal(profile.Email, read.Email);
            Assert.Equal("MD", read.qualification);
            Assert.Equal(7, read.lastTransaction);
            Assert.Equal(1, read.isUpdated);
            Assert.Equal(new byte[] { 1, 2, 3 }, read.Signature);
            Assert.Equal(profile.Email, Membership.GetUser(profile.pkey).Email);

            // A profile without a sign-in account is updated all the same.
            var noAccount = NewProfile("Host Made");
            Db.Scalar("INSERT INTO UserProfile (Pkey, UserName) VALUES (@p0, @p1)", noAccount.pkey, noAccount.UserName);
            Assert.True(UserProfileDB.UpdateUserProfile(noAccount));
            Assert.Equal(noAccount.Email, UserProfileDB.GetUserInfoByUserId(noAccount.pkey).Email);
        }

        [Fact]
        public void ReadProfiles()
        {
            string name = Db.Unique("Team");
            var profiles = Enumerable.Range(0, 3).Select(i => NewProfile(name)).ToList();
            profiles.ForEach(p => UserProfileDB.InsertOrUpdateUserProfile(p));
            // The role and two lab assignments are set by raw SQL on the first profile only, so
            // the later reads can tell it apart from the others.
            Db.Scalar("UPDATE UserProfile SET RoleName = 'Operator' WHERE Pkey = @p0", profiles[0].pkey);
            Db.Scalar("INSERT INTO tblLabsAssignToUsers (LabIdPkey, UserIdPkey) VALUES ('L1', @p0), ('L2', @p0)", profiles[0].pkey);

            var one = UserProfileDB.GetUserInfoByUserId(profiles[0].pkey);
            Assert.Equal(name, one.UserName);
            // Fresh profiles read back as not deleted ('N', a char) and not approved (0).
            Assert.Equal('N', one.IsDeleted);
            Assert.Equal(0, one.IsApproved);
            Assert.Null(UserProfileDB.GetUserInfoByUserId("nobody"));

            // All three profiles share the name, so filtering by it isolates them; their keys are
            // expected in creation order.
            Assert.Equal(profiles.Select(p => p.pkey), UserProfileDB.GetAllUserInfo().Where(p => p.UserName == name).Select(p => p.pkey));

            long total = 0;
            // Paging takes a page number starting at 1 and a page size. Page 1 of size 2 holds the
            // first two of three matches, page 2 holds the third, and total is set through ref to
            // all three.
            var page1 = UserProfileDB.GetAllUserInfoWithRole(ref total, name, 1, 2);
            Assert.Equal(3, total);
            Assert.Equal(new[] { profiles[0].pkey, profiles[1].pkey }, page1.Select(p => p.pkey));
            Assert.Equal("Operator", page1[0].RoleName);
            var page2 = UserProfileDB.GetAllUserInfoWithRole(ref total, name, 2, 2);
            Assert.Equal(profiles[2].pkey, page2.Single().pkey);

            string role = null;
            // This lookup returns the user's lab ids and passes the role back through the ref
            // argument.
            Assert.Equal(new List<string> { "L1", "L2" }, UserProfileDB.GetAllUserInfoWithRoleByUserId(profiles[0].pkey, ref role));
            Assert.Equal("Operator", role);
        }

        [Fact]
        public void DeleteProfile()
        {
            var marked = NewProfile("Mark");
            var removed = NewProfile("Gone");
            UserProfileDB.InsertOrUpdateUserProfile(marked);
            UserProfileDB.InsertOrUpdateUserProfile(removed);

            // DeleteUserProfile only marks the row, setting IsDeleted to 'Y', and reports false
            // when no profile has the key.
            Assert.True(UserProfileDB.DeleteUserProfile(marked.pkey));
            Assert.Equal('Y', UserProfileDB.GetUserInfoByUserId(marked.pkey).IsDeleted);
            Assert.False(UserProfileDB.DeleteUserProfile("nobody"));

            // DeleteRegisterUser removes the row itself, so the lookup returns null and the same
            // key can be inserted again.
            Assert.True(UserProfileDB.DeleteRegisterUser(removed.pkey));
            Assert.Null(UserProfileDB.GetUserInfoByUserId(removed.pkey));
            Assert.True(UserProfileDB.InsertOrUpdateUserProfile(removed));
        }

        [Fact]
        public void RegisterUserAndBmiEntry()
        {
            string mobile = Db.Unique("9");
            var user = new UserRegistration
            {
                pid = Db.Unique("P"), Name = "Meera", phone = mobile, Email = "m@example.org", RegDate = new DateTime(2026, 1, 2),
                Sex = "F", Height = 160.5, Weight = 55, Diet = "Veg", Address = "Panaji", BMI = 21.3, Age = 30, BP = "120/80",
                Country = "India", State = "Goa", District = "North", Village = "Aldona",
            };
            Assert.True(UserRegistrationDB.InsertOrUpdateUser(user, 1));
            user.Age = 31;
            // Flag 1 creates the registration and flag 0 updates it; the read below checks the age
            // change to 31.
            Assert.True(UserRegistrationDB.InsertOrUpdateUser(user, 0));
            // A BMI entry carries no pid but has the same phone, and it becomes a second row under
            // that number with its own pid.
            Assert.True(UserRegistrationDB.InsertBMIEntries(new UserRegistration { Name = "Meera", phone = mobile, RegDate = new DateTime(2026, 2, 1), Height = 160, Weight = 60, BMI = 23.4, BP = "130/85" }));

            var byMobile = UserRegistrationDB.GetUserInfoByMobileNo(mobile);
            Assert.Equal(2, byMobile.Count);
            Assert.Equal(31, byMobile[0].Age);
            // TDATE is read back equal to the registration date given on insert.
            Assert.Equal(new DateTime(2026, 1, 2), byMobile[0].TDATE);
            Assert.Equal("Aldona", byMobile[0].Village);
            Assert.Equal(23.4, byMobile[1].BMI);

            string bmiPid = byMobile[1].pid;
            Assert.Equal("130/85", UserRegistrationDB.GetUserInfoByPkeyID(bmiPid).BP);
            Assert.Equal(160.5, UserRegistrationDB.GetUserInfoByPkey(user.pid).Single().Height);
            Assert.Equal("Meera", UserRegistrationDB.GetUserInfoServiceByPkey(user.pid).Name);
            // Unlike most lookups here, an unknown key gives an object with a null pid, not null.
            Assert.Null(UserRegistrationDB.GetUserInfoByPkeyID("nobody").pid);
        }

        [Fact]
        public void MobileCodes()
        {
            string mobile = Db.Unique("8");
            Assert.True(UserRegistrationDB.InsertOrUpdateMobileCode(new MobilCode { mobileno = mobile, Code = "1111" }));
            // Writing a second code for the same number replaces the first: the list holds one
            // entry for that number, and the number can be found by the new code.
            Assert.True(UserRegistrationDB.InsertOrUpdateMobileCode(new MobilCode { mobileno = mobile, Code = "4321" }));

            var verified = UserRegistrationDB.GetVerifyCode("4321");
            Assert.Equal("4321", verified.Code);
            Assert.Equal(mobile, verified.mobileno);

            var listed = UserRegistrationDB.GetAllMobileCode().Single(c => c.mobileno == mobile);
            Assert.Equal("4321", listed.Code);

            var byNumber = UserRegistrationDB.GetAllMobileCodeByMobileNo(mobile);
            Assert.Equal("4321", byNumber.Code);
            Assert.Equal(mobile, byNumber.mobileno);
        }

        [Fact]
        public void SessionTokens()
        {
            string user = Db.Unique("s");
            var created = new DateTime(2026, 3, 4, 5, 6, 7);
            Assert.True(SessionStatusDB.InsertOrUpdateSessionStatus(new SessionStatus { UserId = user, Token = "t1", CreateDateTime = created }, 1));
            // Flag 0 updates the user's session, so the first token no longer matches and only the
            // newer token and time are found.
            Assert.True(SessionStatusDB.InsertOrUpdateSessionStatus(new SessionStatus { UserId = user, Token = "t2", CreateDateTime = created.AddHours(1) }, 0));

            Assert.Null(SessionStatusDB.GetSessionInformationByUserIdToken(user, "t1"));
            var session = SessionStatusDB.GetSessionInformationByUserIdToken(user, "t2");
            Assert.Equal(created.AddHours(1), session.CreateDateTime);
            Assert.Equal("t2", SessionStatusDB.GetSessionInformationByUserId(user).Token);
        }

        [Fact]
        public void ValidationKeys()
        {
            string mobile = Db.Unique("7");
            UserRegistrationDB.InsertOrUpdateUser(new UserRegistration { pid = Db.Unique("P"), Name = "Key", phone = mobile, RegDate = DateTime.Today }, 1);
            string pid = UserRegistrationDB.GetUserInfoByMobileNo(mobile).Single().pid;

            Assert.True(ManageValidationKeyDB.InsertOrUpdateValidationKey(new ManageValidationKey { MobileNo = mobile, ValidationKey = "old" }));
            // The second key replaces the first for this mobile. The lookup by pid reaches it
            // through the registration made above, which links the pid to the mobile.
            Assert.True(ManageValidationKeyDB.InsertOrUpdateValidationKey(new ManageValidationKey { MobileNo = mobile, ValidationKey = "k-42" }));

            Assert.Equal("k-42", ManageValidationKeyDB.GetValidationKeyByMobileNo(mobile).ValidationKey);
            var byPid = ManageValidationKeyDB.GetValidationKeyByPid(pid);
            Assert.Equal(mobile, byPid.MobileNo);
            Assert.Equal("k-42", byPid.ValidationKey);
            Assert.Null(ManageValidationKeyDB.GetValidationKeyByMobileNo("none"));
        }

        [Fact]
        public void HealthReportsOfOneUser()
        {
            string sample = Db.Unique("GLU");
            long master = Db.Insert("INSERT INTO HealthSampleMasterData (HealthSample, HSFullName, LowLimit, HighLimit, unit) VALUES (@p0, 'Glucose', '70', '110', 'mg/dL')", sample);
            string pid = Db.Unique("P");
            var date = new DateTime(2026, 5, 6);
            // The report stores the master row's id as its sample, and reading it back joins the
            // master data, so HealthSample returns the sample code along with its name, limits and
            // unit.
            Assert.True(UserHealthReportDB.InsertOrUpdateHealthReportData(new UserHealthReport { HealthSample = master.ToString(), pid = pid, Values = "95", RequestDate = date }));
            // This report belongs to another pid and must not appear in this user's list.
            UserHealthReportDB.InsertOrUpdateHealthReportData(new UserHealthReport { HealthSample = master.ToString(), pid = pid + "x", Values = "150", RequestDate = date });

            var report = UserHealthReportDB.GetHealthReportBuUserId(pid).Single();
            Assert.Equal("Glucose", report.HSFullName);
            Assert.Equal(sample, report.HealthSample);
            Assert.Equal("95", report.Values);
            Assert.Equal("70", report.LowLimit);
            Assert.Equal("110", report.HighLimit);
            Assert.Equal("mg/dL", report.unit);
            Assert.Equal(date, report.RequestDate);
        }

        [Fact]
        public void PathologistSignatures()
        {
            var pathologist = NewProfile("Dr Rao");
            UserProfileDB.InsertOrUpdateUserProfile(pathologist);
            pathologist.qualification = "MD Pathology";
            pathologist.Signature = new byte[] { 0x53, 0x49, 0x47 };
            UserProfileDB.UpdateUserProfile(pathologist);
            string patient = Db.Unique("P");
            var signature = new PathologistSignature { fkUserId = patient, fkPathologist = pathologist.pkey, OnDate = new DateTime(2026, 6, 7), fkEvent = "E1", labID = "L1", pcode = "PC1", LABNO = "N1", Comments = "normal" };

            Assert.True(PathologistSignatureDB.InsertOrUpdatePathologistSignature(signature));
            signature.Comments = "reviewed";
            // Writing the same signature again updates it instead of adding a row: the status
            // shows the new comment, and Single below finds only one row.
            Assert.True(PathologistSignatureDB.InsertOrUpdatePathologistSignature(signature));

            var status = PathologistSignatureDB.GetSignatureStatusUserEvent(patient);
            Assert.Equal("reviewed", status.Comments);
            Assert.Equal(pathologist.pkey, status.fkPathologist);
            // The details join the pathologist's profile, returning the name, the qualification
            // and the signature bytes as a Base64 string.
            var details = PathologistSignatureDB.GetUserSignatureDetails(patient).Single();
            Assert.Equal("Dr Rao", details.UserName);
            Assert.Equal("MD Pathology", details.qualification);
            Assert.Equal(Convert.ToBase64String(pathologist.Signature), details.Signature);
            Assert.Null(PathologistSignatureDB.GetSignatureStatusUserEvent("nobody"));
        }
    }
}
