/*
 * Exercises the device data layer: registering and updating devices, running status, emailed test
 * results, QC readings, calibration, organisations, collective reports, physical location, test
 * counts against credit, payments and per-sample rates. Devices are saved through DeviceDB with a
 * flag of 1 to insert and 0 to update. Test results, labs and user assignments with no library
 * writer are inserted directly through Db. Each test creates its own uniquely keyed devices. Where
 * a query takes that key, the test expects exact rows; where a list is global, it uses Contains.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using dorreVex.BO;
using dorreVex.BO.Collection;
using Xunit;

namespace dorreVex.DB.Tests
{
    public class DeviceTests
    {
        /// <summary>
        /// The fixed day includes a time of 09:30, so date-only filters are tested against values
        /// that are not at midnight.
        /// </summary>
        static readonly DateTime Day = new DateTime(2026, 4, 10, 9, 30, 0);

        /// <summary>
        /// Inserts a device with a unique id and fixed details. The organisation can be overridden
        /// so that devices can be grouped.
        /// </summary>
        static string NewDevice(string organization = "Acme Labs")
        {
            string id = Db.Unique("D");
            DeviceDB.InsertOrUpdateEvent(new Device { deviceId = id, desc = "Analyser", date = Day, mobile = "900", Email = "d@example.org", address = "Goa", organization = organization, mobileLab = "Van 1" }, 1);
            return id;
        }

        static void Result(string device, string sample, string label, string value, DateTime when)
        {
            Db.Scalar("INSERT INTO DeviceTestResult (DeviceID, sample, label, value, testdate) VALUES (@p0, @p1, @p2, @p3, @p4)", device, sample, label, value, when);
        }

        /// <summary>
        /// Each call creates a new lab, links the device to it and assigns the lab to the user. Two
        /// calls for one user therefore reach that user through two labs.
        /// </summary>
        static void AssignToUser(string device, string user)
        {
            string lab = Db.Unique("L");
            Db.Scalar("INSERT INTO Lab (LABID, NAME) VALUES (@p0, 'City Lab')", lab);
            RelDeviceLabDB.InsertOrUpdateRelDeviceLab(new RelDeviceLabCollection { new RelDeviceLab { deviceID = device, LabID = lab } });
            Db.Scalar("INSERT INTO tblLabsAssignToUsers (LabIdPkey, UserIdPkey) VALUES (@p0, @p1)", lab, user);
        }

        [Fact]
        public void RegisterUpdateAndListDevices()
        {
            string id = NewDevice();
            var device = DeviceDB.GetAllDevicesByDeviceID(id).Single();
            Assert.Equal("Analyser", device.desc);
            Assert.Equal("Van 1", device.mobileLab);
            Assert.Equal("900", device.mobile);
            // The stored date is expected to keep the time of day, not just the date.
            Assert.Equal(Day, device.date);

            device.desc = "Analyser II";
            // The device read back carries its pkey, so a flag of 0 updates that row instead of
            // inserting another.
            Assert.True(DeviceDB.InsertOrUpdateEvent(device, 0));
            Assert.Equal("Analyser II", DeviceDB.GetDeviceByPkey(device.pkey).desc);
            Assert.Null(DeviceDB.GetDeviceByPkey("0"));
            Assert.Contains(DeviceDB.GetAllDevices(), d => d.deviceId == id && d.desc == "Analyser II");

            string user = Db.Unique("u");
            string other = NewDevice();
            AssignToUser(id, user);
            AssignToUser(other, user);
            // Without a device id, all of the user's devices are expected in insertion order.
            // Passing one id narrows the list to that device and its lab name.
            Assert.Equal(new[] { id, other }, DeviceDB.GetGetAllDeviceDetailsByUserID(user, null).Select(d => d.deviceId));
            Assert.Equal("City Lab", DeviceDB.GetGetAllDeviceDetailsByUserID(user, other).Single().labName);

            // A QC row of type "Cal" is what marks a device as calibrated, and its email date
            // becomes CalDate.
            DeviceQCDataDB.InsertDeviceQcData(new List<DeviceQCData> { new DeviceQCData { DeviceID = id, EmailDate = Day, QcType = "Cal" } });
            var calibrated = DeviceDB.GetAllCalibrateDevices();
            Assert.Equal(Day, calibrated.Single(d => d.deviceId == id).CalDate);
            Assert.DoesNotContain(calibrated, d => d.deviceId == other);
        }

        [Fact]
        public void StatusAndControlStatus()
        {
            string id = NewDevice();
            // A newly registered device is expected to start with isRunning at 0.
            Assert.Equal(0, DeviceDB.GetDeviceStatusByDeviceID(id).isRunning);

            Assert.True(DeviceDB.ChangeDeviceStatus(new Device { deviceId = id, isRunning = 1 }));

            var status = DeviceDB.GetDeviceStatusByDeviceID(id);
            Assert.Equal(1, status.isRunning);
            Assert.Equal("Running", status.Status);
            Assert.Equal("Running", DeviceDB.getDeviceControlStatusByDeviceId(id).Status);
            // The id is padded with spaces and is still expected to match.
            Assert.Equal(1, ReadEmailDB.getDeviceControlStatusByDeviceId(" " + id + " ").Rows[0]["isRunning"]);
            // An unknown device gives null rather than an empty status.
            Assert.Null(DeviceDB.GetDeviceStatusByDeviceID("none"));
        }

        [Fact]
        public void DeviceExistsCheck()
        {
            Assert.Equal("exists", DeviceDB.GetDeviceByDeviceId(NewDevice()));
            // An existing id gives "exists", and an unknown id gives an empty string rather than
            // null.
            Assert.Equal("", DeviceDB.GetDeviceByDeviceId("none"));
        }

        [Fact]
        public void TestDataAndTestLists()
        {
            string id = NewDevice();
            Result(id, "S1", "HB", "13.1", Day);
            Result(id, "S2", "HB", "14.2", Day.AddDays(1));
            Result(id, "S2", "GLU", "99", Day.AddDays(1));
            // A result for another device, used to check that reports stay within one device.
            Result(NewDevice(), "S9", "HB", "9", Day);

            var all = DeviceDB.GetDeviceDataByID(id).Tables[0];
            Assert.Equal(3, all.Rows.Count);
            var latest = DeviceDB.GetDeviceDataByIDvr1(id).Tables[0];
            // The latest result per label is expected, ordered by label. HB shows 14.2 from Day+1,
            // not 13.1 from Day.
            Assert.Equal(new[] { "GLU", "HB" }, latest.Rows.Cast<DataRow>().Select(r => (string)r["label"]));
            Assert.Equal("14.2", latest.Rows[1]["value"]);
            // Passing Day.Date still matches the 09:30 result, so the date filter compares only
            // the day.
            var onDay = DeviceDB.GetDeviceDataByID_Date(id, Day.Date).Tables[0];
            Assert.Equal("13.1", onDay.Rows.Cast<DataRow>().Single()["value"]);

            // On Day+1 there are two results, HB and GLU. Over the month, HB counts 2 for this
            // device; the other device's HB is left out.
            Assert.Equal(2, DeviceDB.TestList(Day.AddDays(1).ToString("yyyy-MM-dd"), id, "Day").Tables[0].Rows.Count);
            var month = DeviceDB.TestList(Day.ToString("yyyy-MM-dd"), id, "Month").Tables[0];
            Assert.Equal(2L, month.Rows.Cast<DataRow>().Single(r => (string)r["label"] == "HB")["TestCount"]);
        }

        [Fact]
        public void QcDataStoredAndRead()
        {
            string id = NewDevice();
            var readings = new List<DeviceQCData>
            {
                new DeviceQCData { DeviceID = id, L1 = 1.5, L2 = 2.5, C1 = 3, C2 = 4, C3 = 5, EmailDate = Day, QcType = "Daily" },
                new DeviceQCData { DeviceID = id, L1 = 1.7, EmailDate = Day.AddDays(2), QcType = "Daily" },
                new DeviceQCData { DeviceID = id, L1 = 9, EmailDate = Day, QcType = "Weekly" },
            };
            Assert.True(DeviceQCDataDB.InsertDeviceQcData(readings));
            readings[0].L2 = 2.6;
            // Saving the first reading again with a changed L2 is expected to update that row. The
            // Single below proves no second Daily row was added for Day.
            Assert.True(DeviceQCDataDB.InsertDeviceQcData1(readings[0]));

            var stored = DeviceQCDataDB.GetDeviceQcData(id, Day.Date, "Daily").Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(2.6, stored["L2"]);
            // C3 keeps the value from the first save, since only L2 changed.
            Assert.Equal(5.0, stored["C3"]);
            Assert.Equal(9.0, DeviceDB.QCList(Day.ToString("yyyy-MM-dd"), id, "Weekly").Tables[0].Rows.Cast<DataRow>().Single()["L1"]);

            // Daily L1 values from Day.Date to Day+5 give 1.5 and 1.7. The Weekly 9 is excluded by
            // type.
            var values = DeviceDB.QCValueList(id, Day.Date, Day.AddDays(5), "Daily", "L1", "").Tables[0];
            Assert.Equal(new[] { 1.5, 1.7 }, values.Rows.Cast<DataRow>().Select(r => (double)r["Value"]));
            // The three readings remain three rows after the update.
            Assert.Equal(3, DeviceDB.GetAllQCTest(id).Tables[0].Rows.Count);
        }

        [Fact]
        public void Calibration()
        {
            string id = NewDevice();
            DeviceQCDataDB.InsertDeviceQcData(new List<DeviceQCData>
            {
                new DeviceQCData { DeviceID = id, EmailDate = Day, QcType = "Cal" },
                new DeviceQCData { DeviceID = id, EmailDate = Day.AddDays(3), QcType = "Cal" },
            });

            // A leading space on the id is expected not to stop the match. Both Cal rows are
            // returned.
            Assert.Equal(2, DeviceDB.getCalibrationByDevice(" " + id).Rows.Count);
            Assert.Equal(Day.AddDays(3), DeviceDB.getLastCalibrationByDevice(id).CalDate);
            // A device with no Cal rows gives null.
            Assert.Null(DeviceDB.getLastCalibrationByDevice(NewDevice()));
        }

        [Fact]
        public void OrganisationsAndDeviceIds()
        {
            string organization = Db.Unique("Org");
            string first = NewDevice(organization);
            string second = NewDevice(organization);
            string user = Db.Unique("u");
            AssignToUser(second, user);

            Assert.Contains(organization, DeviceDB.GetOrganizationList().Rows.Cast<DataRow>().Select(r => (string)r["Organization"]));
            Assert.Equal(new[] { first, second }, DeviceDB.GetAllDeviceIDUsingOrganization(organization).Rows.Cast<DataRow>().Select(r => (string)r["DeviceID"]));
            // A user sees only the device whose lab is assigned to them. An empty user id is
            // expected to list devices beyond any one user.
            Assert.Equal(new[] { second }, DeviceDB.GetAllDeviceID(user).Rows.Cast<DataRow>().Select(r => (string)r["DeviceID"]));
            Assert.Contains(first, DeviceDB.GetAllDeviceID("").Rows.Cast<DataRow>().Select(r => (string)r["DeviceID"]));
        }

        [Fact]
        public void CollectiveReports()
        {
            string first = NewDevice();
            string second = NewDevice();
            Result(first, "S1", "HB", "12", Day);
            Result(first, "S2", "HB", "13", Day.AddDays(20));

            // Takes a comma-separated device list. The second device, which has no results, still
            // gets a row, and the first counts its two results as a long.
            var report = DeviceDB.getCallectiveReport("", first + "," + second);
            Assert.Equal(new[] { first, second }, report.Rows.Cast<DataRow>().Select(r => (string)r["DeviceID"]));
            Assert.Equal(2L, report.Rows[0]["TestCount"]);

            // The range Day to Day+1 keeps the result of 12 and leaves out the one at Day+20.
            var results = DeviceDB.getCallectiveReportTest(first, Day.ToString("yyyy-MM-dd"), Day.AddDays(1).ToString("yyyy-MM-dd"), "");
            Assert.Equal("12", results.Rows.Cast<DataRow>().Single()["value"]);
        }

        [Fact]
        public void PhysicalLocation()
        {
            string id = NewDevice();
            Assert.True(DevicePhysicalLocationDB.InsertDevicePhysicalLocation(new DevicePhysicalLocation { DeviceID = id, Longitude = 73.83, Latitude = 15.49, CreatedOn = Day }));
            Assert.Equal(15.49, Db.Scalar("SELECT Latitude FROM DevicePhysicalLocation WHERE DeviceID = @p0", id));
            // Failed saves (no device ID) give their connections back to the pool: none is opened
            // anew on the server.
            const string open = "SELECT VARIABLE_VALUE FROM information_schema.GLOBAL_STATUS WHERE VARIABLE_NAME = @p0";
            // The server's connected-thread count is read before and after. The read's own
            // connection is present in both samples.
            object before = Db.Scalar(open, "THREADS_CONNECTED");
            // Each save without a device id is expected to return false.
            for (int i = 0; i < 5; i++)
                Assert.False(DevicePhysicalLocationDB.InsertDevicePhysicalLocation(new DevicePhysicalLocation { Longitude = 1, Latitude = 2, CreatedOn = Day }));
            Assert.Equal(before, Db.Scalar(open, "THREADS_CONNECTED"));
        }

        [Fact]
        public void EmailedSamplesAndTestCounts()
        {
            string id = NewDevice();
            Assert.True(ReadEmailDB.InsertOrUpdateEmailSamples(new ReadEmail { sample = "HB ", deviceId = id, date = Day, testCount = 3 }, 1));
            // A flag of 0 with "HB" is expected to update the "HB " row saved above. The count for
            // Day then reads 4, not 3 or 7.
            Assert.True(ReadEmailDB.InsertOrUpdateEmailSamples(new ReadEmail { sample = "HB", deviceId = id, date = Day, testCount = 4, IsCalculated = true }, 0));
            ReadEmailDB.InsertOrUpdateEmailSamples(new ReadEmail { sample = "GLU", deviceId = id, date = Day.AddDays(1), testCount = 2 }, 1);
            ReadEmailDB.InsertOrUpdateEmailSamples(new ReadEmail { sample = "HB", deviceId = id, date = Day.AddMonths(1), testCount = 5 }, 1);
            RateDB.InsertOrUpdateTestRates(new Rate { DeviceID = id, sampleid = "HB", rate = 10.5m });
            PaymentDB.InsertOperatorPaymentDetails(new Payment { DeviceID = id, paidAmt = 100, paydate = Day.AddDays(1) });

            Assert.Equal(4m, Convert.ToDecimal(ReadEmailDB.getTestCountByDate(id, Day.ToString("yyyy-MM-dd")).Rows[0]["TestCount"]));
            Assert.Equal(2, ReadEmailDB.getTestCountByMonth(id, Day.ToString("yyyy-MM")).Rows.Count);
            Assert.Equal(2, ReadEmailDB.CompareResultsByDeviceID(id).Rows.Count);
            Assert.Equal(2, ReadEmailDB.CompareResultsByMonth(id, Day.ToString("yyyy-MM")).Rows.Count);
            // On Day+1 only the GLU count falls in range.
            Assert.Single(ReadEmailDB.getTestCountByToFromDate(id, Day.AddDays(1).ToString("yyyy-MM-dd"), Day.AddDays(1).ToString("yyyy-MM-dd")).Rows);

            var credit = ReadEmailDB.getUsedCreditDetailsByDeviceId(id);
            // Used tests add up to 4 + 2 + 5 = 11. Only HB has a rate, so the used credit is (4 +
            // 5) × 10.5 = 94.5, and GLU adds nothing.
            Assert.Equal(11, credit.testCount);
            Assert.Equal(94.5m, credit.UsedCredit);
            // Expects the two counts dated from the payment day onward: GLU, at the payment's own
            // timestamp, and HB a month later.
            Assert.Equal(2, ReadEmailDB.getDeviceTestDetailsAfterTopup(id).Rows.Count);
            var dateWise = ReadEmailDB.GetDateWiseTestBySampleId(id, "HB");
            // HB counts are expected in date order, 4 on Day and then 5 a month later.
            Assert.Equal(new[] { 4, 5 }, dateWise.Select(r => r.testCount));
            Assert.Equal(Day, dateWise[0].date);

            string mail = Db.Unique("m") + "@example.org";
            Assert.True(ReadEmailDB.insertOrUpdateEmailAdd(mail, "pw"));
            // The address just saved is expected as the first row.
            Assert.Equal(mail, ReadEmailDB.getEmailAddress().Rows[0]["email"]);
        }

        [Fact]
        public void Payments()
        {
            string id = NewDevice();
            string lab = Db.Unique("L");
            // Payments are looked up by lab, so the device is linked to a lab first.
            RelDeviceLabDB.InsertOrUpdateRelDeviceLab(new RelDeviceLabCollection { new RelDeviceLab { deviceID = id, LabID = lab } });
            Assert.True(PaymentDB.InsertOperatorPaymentDetails(new Payment { DeviceID = id, paidAmt = 500, paydate = Day, paymentMode = "Cash", balanceAmt = 500, TotalCredit = 500 }));
            PaymentDB.InsertOperatorPaymentDetails(new Payment { DeviceID = id, paidAmt = 200, paydate = Day.AddDays(1), paymentMode = "Card", balanceAmt = 650, TotalCredit = 700, UsedCredit = 50 });

            var payments = PaymentDB.GetPaymentDetailsBylabid(lab);
            Assert.Equal(new[] { "Cash", "Card" }, payments.Select(p => p.paymentMode));
            Assert.Equal(500m, payments[0].paidAmt);
            // The balance is expected to come from the later payment, 650.
            Assert.Equal(650m, PaymentDB.getBlncDetailByDeviceID(id).balanceAmt);

            // Updating the balance and used credit is expected to leave TotalCredit at 700.
            Assert.True(PaymentDB.UpdateBalnceDetails(new Payment { DeviceID = id, balanceAmt = 600, UsedCredit = 100 }));
            var balance = PaymentDB.getBlncDetailByDeviceID(id);
            Assert.Equal(600m, balance.balanceAmt);
            Assert.Equal(700m, balance.TotalCredit);
            // An unknown device gives a payment object whose DeviceID is null, not a null object.
            Assert.Null(PaymentDB.getBlncDetailByDeviceID("none").DeviceID);
        }

        [Fact]
        public void TestRates()
        {
            string id = NewDevice();
            Assert.True(RateDB.InsertOrUpdateTestRates(new Rate { DeviceID = id, sampleid = "HB", rate = 10 }));
            // Saving a rate for the same device and sample again replaces 10 with 12.5 rather than
            // adding a row.
            Assert.True(RateDB.InsertOrUpdateTestRates(new Rate { DeviceID = id, sampleid = "HB", rate = 12.5m }));
            Assert.Equal(12.5m, RateDB.GetTestRateBySampleId(id, "HB").rate);
            // A sample with no rate gives null.
            Assert.Null(RateDB.GetTestRateBySampleId(id, "GLU"));

            Assert.Equal("Acme Labs", RateDB.getAllDevices().Single(r => r.DeviceID == id).Organization);
            string sample = Db.Unique("CHOL");
            Db.Insert("INSERT INTO HealthSampleMasterData (HealthSample, HSFullName) VALUES (@p0, 'Cholesterol')", sample);
            // Test names are expected to map each master row's sample code to sampleid and its
            // full name to TestName.
            Assert.Equal("Cholesterol", RateDB.getAllTestNames().Single(r => r.sampleid == sample).TestName);
        }
    }
}
