/*
 * Integration tests for labs, events, devices, operators and the links between them, run against
 * the database through the data-access classes. The private helpers create a lab by raw SQL, and
 * an event, patient or operator through the classes' own insert methods. Each helper uses a value
 * from Db.Unique so that a test can find its own rows. Most tests then link the new records, read
 * them back through each lookup the classes offer, and check keys, joined names and row counts.
 * Several inserts take a flag that the tests set to 1 when creating a record and 0 when changing
 * it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using dorreVex.BO;
using dorreVex.BO.Collection;
using Xunit;

namespace dorreVex.DB.Tests
{
    public class LabEventTests
    {
        /// <summary>
        /// Fixed date used for registration, event and revenue fields, so expected values can be
        /// written as Day or as offsets from it.
        /// </summary>
        static readonly DateTime Day = new DateTime(2026, 7, 1);

        static string NewLab(string name = "Central Lab")
        {
            string id = Db.Unique("L");
            // The lab row is written directly, with fixed e-mail, address and licence values that
            // LabsListed and ReportHeaderAndFooter check.
            Db.Scalar("INSERT INTO Lab (LABID, NAME, EMAILID, address, LICENCENO) VALUES (@p0, @p1, 'lab@example.org', 'Panaji', 'LIC-9')", id, name);
            return id;
        }

        static string NewEvent(string name)
        {
            EventDB.InsertOrUpdateEvent(new Event { Name = name, Description = "Camp", FromDate = Day, ToDate = Day.AddDays(2), State = "Goa", Country = "1", ZipCode = "403001", District = "North", Village = "Aldona" }, 1);
            // The insert returns only a success flag, so the new key is found again by the event's
            // name; Single makes a reused name fail loudly.
            return EventDB.GetAllEvents().Single(e => e.Name == name).pkey;
        }

        static string NewPatient(string mobile)
        {
            string pid = Db.Unique("P");
            UserRegistrationDB.InsertOrUpdateUser(new UserRegistration { pid = pid, Name = "Patient " + pid, phone = mobile, RegDate = Day, Age = 40, Sex = "M" }, 1);
            return pid;
        }

        static string NewOperator()
        {
            string key = Db.Unique("op");
            // The user name is built as Operator plus the key, and OperatorsOnEventsAndLabs
            // expects that back as the operator's display name.
            UserProfileDB.InsertOrUpdateUserProfile(new UserProfile { pkey = key, UserName = "Operator " + key, Email = key + "@example.org", password = "Secret#123" });
            return key;
        }

        [Fact]
        public void LabsListed()
        {
            string id = NewLab("Listed Lab");
            var lab = LabDB.GetAllLabs().Single(l => l.LabID == id);
            Assert.Equal("Listed Lab", lab.LabName);
            Assert.Equal("lab@example.org", lab.email);
            Assert.Equal("Panaji", lab.address);
            Assert.Equal("LIC-9", lab.licence);
        }

        [Fact]
        public void LabRevenue()
        {
            string lab = NewLab();
            var entry = new LabRevenueType { LabID = lab, userid = "u1", type = "Commission", testid = "T1", rate = 10, ActualPrice = 200, revenue = 20, CreatedDate = Day };
            Assert.True(LabDB.InsertOrUpdateLabRevenue(entry, 1));
            entry.revenue = 25;
            Assert.True(LabDB.InsertOrUpdateLabRevenue(entry, 0));
            // The expected value is a decimal literal because the scalar comes back boxed, and
            // object equality would not match an int 25 with a decimal. Reading 25 shows that flag
            // 0 changed the stored revenue.
            Assert.Equal(25m, Db.Scalar("SELECT revenue FROM LabRevenue WHERE LabID = @p0", lab));

            // This update picks the row by lab and revenue type, so setting revenue 30 on a
            // Commission entry overwrites the 25 written above.
            Assert.True(LabDB.UpdatelabdetregByRevenue(new LabRevenueType { LabID = lab, type = "Commission", rate = 12, revenue = 30, CreatedDate = Day.AddDays(1) }));
            Assert.Equal(30m, Db.Scalar("SELECT revenue FROM LabRevenue WHERE LabID = @p0 AND revenue_type = 'Commission'", lab));
        }

        [Fact]
        public void LabRatesStoredListedAndDeleted()
        {
            string lab = NewLab();
            var rates = new LabRateCollection
            {
                new LabRevenueType { LabID = lab, testid = "T1", TestName = "CBC", rate = 300 },
                new LabRevenueType { LabID = lab, testid = "T2", TestName = "Lipid", rate = 450.5 },
            };
            Assert.True(LabDB.InsertOrUpdateLabRate(rates, 1));
            rates[0].rate = 320;
            // Only the changed rate is passed with flag 0, yet the read below still lists both
            // tests, so an update leaves the lab's other rates in place.
            Assert.True(LabDB.InsertOrUpdateLabRate(new LabRateCollection { rates[0] }, 0));

            Assert.Equal(new[] { 320.0, 450.5 }, RateDB.getAllTestRateByLabID(lab).Select(r => r.rate));

            // Deleting by lab removes every rate of that lab, which leaves the list empty.
            Assert.True(LabDB.DeleteLabRate(lab, 0));
            Assert.Empty(RateDB.getAllTestRateByLabID(lab));
        }

        [Fact]
        public void PatientReportPdf()
        {
            string lab = NewLab();
            var pdf = new byte[] { 0x25, 0x50, 0x44, 0x46 };
            Db.Scalar("INSERT INTO ReportPdf (PCODE, LABID, PdfBytes) VALUES ('PC1', @p0, @p1)", lab, pdf);

            Assert.Equal(pdf, LabDB.GetPatientReportBytes(lab, "PC1"));
            // A report code with no stored row gives null rather than an empty array.
            Assert.Null(LabDB.GetPatientReportBytes(lab, "PC2"));
        }

        [Fact]
        public void EventsCreatedUpdatedAndRead()
        {
            string name = Db.Unique("Camp");
            string key = NewEvent(name);
            var ev = EventDB.GetEventDetailsByPkey(key);
            Assert.Equal(name, ev.Name);
            Assert.Equal(Day.AddDays(2), ev.ToDate);
            Assert.Equal("1", ev.Country);
            Assert.Equal("Aldona", ev.Village);

            ev.Description = "Eye camp";
            Assert.True(EventDB.InsertOrUpdateEvent(ev, 0));
            Assert.Equal("Eye camp", EventDB.GetEventDetailsByPkey(key).Description);
            // No event has key 0, so the lookup returns null instead of throwing.
            Assert.Null(EventDB.GetEventDetailsByPkey("0"));
        }

        [Fact]
        public void UsersOnEventsListedEveryWay()
        {
            string mobile = Db.Unique("9");
            string eventName = Db.Unique("Camp");
            string ev = NewEvent(eventName);
            string labName = Db.Unique("Lab");
            string lab = NewLab(labName);
            string patient = NewPatient(mobile);
            string other = NewPatient(Db.Unique("9"));

            // The labid field carries the event key here and a lab key below, so the same link
            // ties a user either to an event or to a lab.
            Assert.True(EventUserDB.InsertOrUpdateUserEvent(new RelEventUser { labid = ev, UserId = patient }));
            EventUserDB.InsertOrUpdateUserEvent(new RelEventUser { labid = lab, UserId = other });

            // Only the patient has this mobile number, so exactly one event link comes back,
            // joined with the event's name.
            var byMobile = EventUserDB.GetAllUserEventByMobileNo(mobile).Single();
            Assert.Equal(eventName, byMobile.eventname);
            Assert.Equal(patient, byMobile.UserId);
            var detail = EventUserDB.GetAllUserEventDetailByMobileNo(mobile).Single();
            Assert.Equal(ev, detail.EventId);
            Assert.Equal(mobile, detail.phone);
            Assert.Equal(40, detail.Age);
            // The test sets no code, yet expects one on the link, so a patient code is assigned
            // when the user is linked.
            Assert.False(string.IsNullOrEmpty(detail.PCODE));

            // Events and labs are looked up by name, not by key, which is why both names were made
            // unique.
            Assert.Equal(patient, EventUserDB.GetAllUserByEvent(eventName).Single().UserId);
            Assert.Equal(other, EventUserDB.getAllUserByLab(labName).Single().UserId);
            // A window around the current time finds both links, although both patients were
            // registered on Day, while a window around Day finds none. This lookup therefore
            // filters on when the link was made.
            var today = EventUserDB.GetAllUserByDate(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1)).Select(u => u.UserId).ToList();
            Assert.Contains(patient, today);
            Assert.Contains(other, today);
            Assert.Empty(EventUserDB.GetAllUserByDate(Day, Day.AddDays(1)).Where(u => u.UserId == patient));
        }

        [Fact]
        public void DevicesAssignedToLabs()
        {
            string lab = NewLab("Device Lab");
            string device = Db.Unique("D");
            // This call stores a device, with flag 1 for a new record; its organization reappears
            // as Org in the joined listing.
            DeviceDB.InsertOrUpdateEvent(new Device { deviceId = device, organization = "Acme", date = Day }, 1);
            string user = Db.Unique("u");
            string op = Db.Unique("op");
            // The lab is assigned to a user and to an operator before the device is linked, so the
            // lookups by user and by operator can reach the device through the lab.
            tblLabsAssignToUsersDB.AssignLabsToUser(new List<string> { lab }, user);
            RelUserLabDB.InsertOrUpdateUserLab(new RelUserLabCollection { new RelUserLab { LabID = lab, operatorID = op } });

            Assert.True(RelDeviceLabDB.InsertOrUpdateRelDeviceLab(new RelDeviceLabCollection { new RelDeviceLab { deviceID = device, LabID = lab } }));

            var assigned = RelDeviceLabDB.GetAllAssignedDevices().Single(r => r.deviceID == device);
            Assert.Equal(lab, assigned.LabID);
            Assert.Equal("Acme", assigned.Org);
            Assert.Equal("Device Lab", assigned.LName);
            Assert.Equal(device, RelDeviceLabDB.GetLabsByUserID(user).Single().deviceID);
            Assert.Equal(device, RelDeviceLabDB.GetDeviceListByLabID(lab).Single().deviceID);
            Assert.Equal(device, RelDeviceLabDB.GetDeviceListByOperatorID(op).Single().deviceID);

            // Removing by lab drops that lab's device link, so the lab's device list is empty
            // afterwards.
            Assert.True(RelDeviceLabDB.DeleteRelDeviceLab(lab));
            Assert.Empty(RelDeviceLabDB.GetDeviceListByLabID(lab));
        }

        [Fact]
        public void OperatorsOnEventsAndLabs()
        {
            string op = NewOperator();
            string first = NewEvent(Db.Unique("Camp"));
            string second = NewEvent(Db.Unique("Camp"));
            string lab = NewLab("Op Lab");

            Assert.True(RelUserEventDB.InsertOrUpdateRelUserEvent(new RelUserEvent { eventID = first, operatorID = op }));
            // The single insert and the collection insert each add a link, giving the operator two
            // events, which the listings below expect in the order first, then second.
            Assert.True(RelUserEventDB.InsertOrUpdateRelUserEventCollection(new RelUserEventCollection { new RelUserEvent { eventID = second, operatorID = op } }));
            Assert.True(RelUserLabDB.InsertOrUpdateUserLab(new RelUserLabCollection { new RelUserLab { LabID = lab, operatorID = op } }));

            var byEvent = RelUserEventDB.GetOperatorListByEventId(first).Single();
            Assert.Equal(op, byEvent.operatorID);
            Assert.Equal("Operator " + op, byEvent.operators);
            Assert.Equal(new[] { first, second }, RelUserEventDB.GetAllEvenstByOperatorId(op).Select(r => r.eventID));
            // These variants return a DataSet or DataTable instead of typed objects, and each must
            // count the same two events.
            Assert.Equal(2, RelUserEventDB.GetAllEventByOperatorId(op).Tables[0].Rows.Count);
            Assert.Equal(2, RelUserEventDB.GetAllEventsByOperatorId_New(op).Rows.Count);
            Assert.Equal(2, RelUserEventDB.GetAllEventsByOperatorId_New1(op).Tables[0].Rows.Count);
            Assert.Contains(RelUserEventDB.getAssignedOperator(), r => r.operatorID == op && r.eventID == first);

            var labOfOperator = RelUserEventDB.getAllLabByUserId(op).Single();
            Assert.Equal(lab, labOfOperator.labid);
            Assert.Equal("Op Lab", labOfOperator.labName);
            // The lab appears in this listing only through the operator-lab link made above.
            Assert.Equal(lab, RelUserEventDB.GetAllEventsByOperatorId_ByLabId(op).Tables[0].Rows[0]["LABID"]);
            var byLab = RelUserLabDB.GetOperatorListByLabid(lab).Single();
            Assert.Equal(op, byLab.operatorID);
            Assert.Equal("Op Lab", byLab.lab);
            Assert.Contains(RelUserLabDB.getAssignedOperator(), r => r.operatorID == op && r.LabID == lab);
        }

        [Fact]
        public void UsersOfEventsAndLabsByDate()
        {
            string ev = NewEvent(Db.Unique("Camp"));
            string lab = NewLab();
            string atEvent = NewPatient(Db.Unique("9"));
            string atLab = NewPatient(Db.Unique("9"));
            EventUserDB.InsertOrUpdateUserEvent(new RelEventUser { labid = ev, UserId = atEvent });
            EventUserDB.InsertOrUpdateUserEvent(new RelEventUser { labid = lab, UserId = atLab });
            // Linking the patient gives it a patient code. A report row for that code and this lab
            // is what ties the event patient to the lab in the two-argument lookup below; a fresh
            // lab with no such row yields no rows.
            string pcode = (string)RelUserEventDB.GetAlluserbyEventId(ev).Rows[0]["PCODE"];
            Db.Scalar("INSERT INTO ReportPdf (PCODE, LABID) VALUES (@p0, @p1)", pcode, lab);
            // The date lookups take yyyy-MM-dd strings, and today matches because the links were
            // made during this test.
            string today = DateTime.Today.ToString("yyyy-MM-dd");

            Assert.Equal(atEvent, RelUserEventDB.GetAlluserbyEventId(ev).Rows[0]["UserId"]);
            Assert.Equal(atEvent, RelUserEventDB.GetAlluserbyEventId(ev, lab).Rows[0]["UserId"]);
            Assert.Equal(0, RelUserEventDB.GetAlluserbyEventId(ev, NewLab()).Rows.Count);
            Assert.Equal(atLab, RelUserEventDB.GetAlluserbyDate(today, today, lab).Rows.Cast<DataRow>().Single()["UserId"]);
            Assert.Equal(atEvent, RelUserEventDB.GetAllEventuserbyDate(today, today, ev).Rows.Cast<DataRow>().Single()["UserId"]);
            Assert.Equal(0, RelUserEventDB.GetAllEventuserbyDate("2020-01-01", "2020-01-02", ev).Rows.Count);
            // Dates travel as strings, so a bad one fails only in the database and surfaces as
            // SqlException.
            Assert.Throws<System.Data.SqlClient.SqlException>(() => RelUserEventDB.GetAlluserbyDate("not a date", today, lab));
        }

        [Fact]
        public void LabsAssignedToUser()
        {
            string user = Db.Unique("u");
            Assert.True(tblLabsAssignToUsersDB.AssignLabsToUser(new List<string> { "L1", " ", "L2" }, user));
            // The second call replaces the user's labs rather than adding to them, so only L3 is
            // read back.
            Assert.True(tblLabsAssignToUsersDB.AssignLabsToUser(new List<string> { "L3" }, user));
            string role = null;
            Assert.Equal(new List<string> { "L3" }, UserProfileDB.GetAllUserInfoWithRoleByUserId(user, ref role));
            // A lab ID too long to store fails the second insert: the user keeps the old labs.
            Assert.Throws<SqlException>(() => tblLabsAssignToUsersDB.AssignLabsToUser(new List<string> { "L4", new string('L', 60) }, user));
            Assert.Equal(new List<string> { "L3" }, UserProfileDB.GetAllUserInfoWithRoleByUserId(user, ref role));

            Assert.True(tblLabsAssignToUsersDB.DeleteLabsByUser(user));
            Assert.Empty(UserProfileDB.GetAllUserInfoWithRoleByUserId(user, ref role));
        }

        [Fact]
        public void OperatorLogoReplacedAndRead()
        {
            // Each insert is expected to replace the stored logo: after two inserts, the newest
            // one is returned with its own key and date.
            Assert.True(OperatorLogoDB.InsertOperatorLogo(new OperatorLogo { Logo = "old-logo", RequestDate = Day }));
            Assert.True(OperatorLogoDB.InsertOperatorLogo(new OperatorLogo { pkey = "logo1", Logo = "new-logo", RequestDate = Day.AddDays(1) }));

            var logo = OperatorLogoDB.GetOperatorLogo();
            Assert.Equal("new-logo", logo.Logo);
            Assert.Equal(Day.AddDays(1), logo.RequestDate);
            Assert.Equal("logo1", logo.pkey);
            // The filter is always true, so this counts every row in the table; a count of one
            // confirms the replacement.
            Assert.Equal(1L, Db.Scalar("SELECT COUNT(*) FROM OperatorLogo WHERE @p0 = 1", 1));
        }

        [Fact]
        public void ReportHeaderAndFooter()
        {
            string lab = NewLab("Header Lab");
            OperatorLogoDB.InsertOperatorLogo(new OperatorLogo { Logo = "logo", RequestDate = Day });

            // The result holds two tables: the lab's name and licence first, then the logo. An
            // unknown lab gives an empty first table.
            var set = OperatorLogoDB.GetReportLogo(lab);
            Assert.Equal("Header Lab", set.Tables[0].Rows[0]["NAME"]);
            Assert.Equal("LIC-9", set.Tables[0].Rows[0]["LICENCENO"]);
            Assert.Equal("logo", set.Tables[1].Rows[0]["Logo"]);
            Assert.Equal(0, OperatorLogoDB.GetReportLogo("none").Tables[0].Rows.Count);
        }
    }
}
