/*
 * Checks the AccountDB report queries against rows written partly through the library's own save
 * methods and partly by direct SQL through Db. The constructor builds fresh keyed data for every
 * test. Each test then adds the rows its report needs, sets filter properties such as event, lab,
 * dates, patient, consultant, payment mode or panel on a new AccountDB, and compares chosen
 * columns of the returned tables. Keys from Db.Unique keep one run's rows apart from another's.
 * For that reason, exact-set assertions are used where a query is narrowed by this test's keys,
 * and Contains is used where it is not.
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
    /// <summary>
    /// Reports over what the other jobs write: a lab and an event, a patient registered at each,
    /// their health-sample results, the lab's rates and revenue; consultants, panels and
    /// collections have no writer in the library and are inserted here.
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// A fixed day, so that date-range filters and the five-day gap between the two health
        /// results can be reasoned about exactly.
        /// </summary>
        static readonly DateTime Day = new DateTime(2026, 8, 3);
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own lab, event, user
        /// and sample codes from Db.Unique.
        /// </summary>
        readonly string lab = Db.Unique("L"), labName = Db.Unique("Lab "), eventKey, user = Db.Unique("u");
        readonly string atLab, atEvent, sample = Db.Unique("HB");

        public AccountTests()
        {
            Db.Scalar("INSERT INTO Lab (LABID, NAME) VALUES (@p0, @p1)", lab, labName);
            string eventName = Db.Unique("Camp");
            EventDB.InsertOrUpdateEvent(new Event { Name = eventName, FromDate = Day, ToDate = Day }, 1);
            // The event's key is read back by its unique name. Single throws if the name matched
            // no event or several events.
            eventKey = EventDB.GetAllEvents().Single(e => e.Name == eventName).pkey;
            // Both patients share the same registration day and details. They differ only in where
            // they are linked, which lets the by-lab and by-event reports each expect exactly one
            // of them.
            atLab = Patient("Lab Patient", lab);
            atEvent = Patient("Event Patient", eventKey);
            string master = Db.Insert("INSERT INTO HealthSampleMasterData (HealthSample, HSFullName) VALUES (@p0, 'Haemoglobin')", sample).ToString();
            UserHealthReportDB.InsertOrUpdateHealthReportData(new UserHealthReport { pid = atLab, HealthSample = master, Values = "13", RequestDate = Day });
            // The event patient's result is dated five days after Day. Date-range tests use this
            // gap to include one result and exclude the other.
            UserHealthReportDB.InsertOrUpdateHealthReportData(new UserHealthReport { pid = atEvent, HealthSample = master, Values = "11", RequestDate = Day.AddDays(5) });
            LabDB.InsertOrUpdateLabRate(new LabRateCollection { new LabRevenueType { LabID = lab, testid = sample, TestName = "Haemoglobin", rate = 150 } }, 1);
            // Links the lab to the user. The Client and ClientLabs queries take this user and are
            // expected to reach only the lab patient, never the event patient.
            tblLabsAssignToUsersDB.AssignLabsToUser(new List<string> { lab }, user);
        }

        /// <summary>
        /// Registers a patient with a unique pid and phone, then links it through RelEventUser. The
        /// labid field receives either a lab id or an event key, depending on the caller.
        /// </summary>
        static string Patient(string name, string registeredAt)
        {
            string pid = Db.Unique("P");
            UserRegistrationDB.InsertOrUpdateUser(new UserRegistration { pid = pid, Name = name, phone = Db.Unique("9"), RegDate = Day, Age = 33, Sex = "F" }, 1);
            EventUserDB.InsertOrUpdateUserEvent(new RelEventUser { labid = registeredAt, UserId = pid });
            return pid;
        }

        /// <summary>
        /// Turns one column into strings so results can be compared as arrays. Convert.ToString
        /// turns DBNull into an empty string, and decimals keep their stored scale, so 100 comes
        /// back as "100.00".
        /// </summary>
        static string[] Column(DataTable table, string column)
        {
            return table.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[column])).ToArray();
        }

        /// <summary>
        /// Payments have no writer in the library, so they are inserted directly and always under
        /// this test's lab.
        /// </summary>
        void Collection(string pid, string refId, string panel, string mode, decimal amount, DateTime when)
        {
            Db.Scalar("INSERT INTO Collection (Pid, LabID, RefId, PanelId, PayMode, Amount, PayDate) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)", pid, lab, refId, panel, mode, amount, when);
        }

        [Fact]
        public void PatientInfo()
        {
            var account = new AccountDB();
            // Starting the count at -1 means the later check for 1 proves the query actually wrote
            // the total.
            long total = -1;
            // Arguments are the search text, then page number 1 and page size 10. The lab column
            // filter narrows the result to this test's lab, and eventname is expected to carry the
            // lab's name.
            var page = account.get_clientinfo(ref total, "Lab Patient", 1, 10, null, lab, null, null);
            Assert.Equal(new[] { atLab }, Column(page, "pid"));
            Assert.Equal(1, total);
            Assert.Equal(labName, page.Rows[0]["eventname"]);
            Assert.Equal(new[] { atLab }, Column(account.get_ClientLabsPatient(ref total, null, 1, 10, null, null, null, null, user), "pid"));

            account._EventId = eventKey;
            account._LabId = lab;
            // The by-date queries are first run over today's date, where the lab patient is
            // expected to appear.
            account._Fromdate = DateTime.Today;
            account._Todate = DateTime.Today;
            Assert.Contains(atLab, Column(account.get_clientinfo_Bydate(), "pid"));
            Assert.Equal(new[] { atEvent }, Column(account.get_Clientinfo_byEventId(), "pid"));
            Assert.Equal(new[] { atLab }, Column(account.get_Clientinfo_byLabId(), "pid"));
            Assert.Equal(new[] { atEvent }, Column(account.get_Clientinfo_byEventId_Bydate(), "pid"));
            Assert.Equal(new[] { atLab }, Column(account.get_Clientinfo_byLabId_Bydate(), "pid"));
            // Narrowed to Day alone, the by-lab, by-date query is expected to return no rows.
            account._Fromdate = account._Todate = Day;
            Assert.Empty(account.get_Clientinfo_byLabId_Bydate().Rows);

            // _Pid selects one patient. Its test price is expected to come from the lab rate of
            // 150 set in the constructor.
            account._Pid = atLab;
            Assert.Equal("150", Column(account.get_Clientinfo_bytest(), "Price").Single());
            Assert.Equal("Lab Patient", account.get_Clientdetailforpopup().Rows[0]["Name"]);
        }

        [Fact]
        public void PatientInfoPages()
        {
            // With the constructor's patient, this makes three patients at the lab, all registered
            // on Day.
            Patient("Second Lab Patient", lab);
            Patient("Third Lab Patient", lab);
            var account = new AccountDB();
            long total = 0;

            // Page 1 of size 2 over three rows holds two rows and reports a total of 3. Page 2
            // holds the one row left, expected to be the last one registered.
            var first = account.get_clientinfo(ref total, null, 1, 2, null, lab, null, null);
            Assert.Equal(3, total);
            Assert.Equal(2, first.Rows.Count);
            var second = account.get_clientinfo(ref total, null, 2, 2, null, lab, null, null);
            Assert.Equal("Third Lab Patient", second.Rows.Cast<DataRow>().Single()["Name"]);
        }

        [Fact]
        public void TestDetails()
        {
            var account = new AccountDB();
            Assert.Contains(atEvent, Column(account.get_TestDetails(), "pid"));
            long total = 0;
            // Filtered to the lab, exactly one result is expected: the lab patient's value of 13,
            // with the test name taken from the sample's full name.
            var byLab = account.get_TestDetails_ByLab(ref total, null, 1, 10, null, lab, null, null);
            Assert.Equal(1, total);
            Assert.Equal("13", byLab.Rows[0]["Result"]);
            Assert.Equal("Haemoglobin", byLab.Rows[0]["TestName"]);
            Assert.Equal(new[] { atLab }, Column(account.get_getTestDetailByClientId(ref total, null, 1, 10, null, null, null, null, user), "pid"));
            // Adds a second result for the lab patient, looking the sample's key up again by its
            // code.
            UserHealthReportDB.InsertOrUpdateHealthReportData(new UserHealthReport { pid = atLab, HealthSample = Db.Scalar("SELECT pkey FROM HealthSampleMasterData WHERE HealthSample = @p0", sample).ToString(), Values = "14", RequestDate = Day });
            // There are now two results for the user's lab. Page 2 of size 1 holds the second one,
            // 14, and the total becomes 2.
            Assert.Equal("14", account.get_getTestDetailByClientId(ref total, null, 2, 1, null, null, null, null, user).Rows.Cast<DataRow>().Single()["Result"]);
            Assert.Equal(2, total);
            // Search text that matches no test is expected to give an empty table.
            Assert.Empty(account.get_getTestDetailByClientId(ref total, "no such test", 1, 10, null, null, null, null, user).Rows);

            account._EventId = eventKey;
            account._LabId = lab;
            // The range runs from Day+1 to Day+6, so it covers the event result at Day+5 and
            // leaves out both lab results dated Day.
            account._Fromdate = Day.AddDays(1);
            account._Todate = Day.AddDays(6);
            Assert.Contains(atEvent, Column(account.get_TestDetails_Bydate(), "pid"));
            Assert.DoesNotContain(atLab, Column(account.get_TestDetails_Bydate(), "pid"));
            // The lab's results all fall on Day, outside the range, so the lab by-date query is
            // expected to be empty.
            Assert.Empty(account.get_LabTestDetails_Bydate().Rows);
            Assert.Equal(new[] { atEvent }, Column(account.get_EventTestDetails_Bydate(), "pid"));
            Assert.Equal(new[] { atEvent }, Column(account.get_TestDetail_byEventId(), "pid"));
            // The event and lab filters apply without dates here, and both lab results are
            // expected in insertion order.
            Assert.Equal(new[] { "13", "14" }, Column(account.get_TestDetail_byLabId(), "Result"));
        }

        [Fact]
        public void LabsAndEventsAssignedToUser()
        {
            string op = Db.Unique("op");
            // Links a new operator to both this lab and this event. The user-based queries below
            // are then checked for the lab assignment made in the constructor.
            RelUserLabDB.InsertOrUpdateUserLab(new RelUserLabCollection { new RelUserLab { LabID = lab, operatorID = op } });
            RelUserEventDB.InsertOrUpdateRelUserEvent(new RelUserEvent { eventID = eventKey, operatorID = op });
            var account = new AccountDB();

            Assert.Equal(new[] { lab }, Column(account.get_LabsAssignedToClient(user), "LABID"));
            Assert.Equal(new[] { eventKey }, Column(account.get_tEventsByLabsAssignedToClient(user), "pkey"));
            // A user with no assigned labs is expected to get an empty table rather than an error.
            Assert.Empty(account.get_LabsAssignedToClient("nobody").Rows);
            Assert.Contains(eventKey, Column(account.get_eventlist(), "pkey"));
            Assert.Contains(lab, Column(account.get_bindLab(), "LABID"));
        }

        [Fact]
        public void Panels()
        {
            string panel = Db.Unique("PN");
            // A panel priced at 400 holding the one sample test. The collection that follows
            // records a cash payment of 400 for it on Day.
            Db.Scalar("INSERT INTO Panel (PanelId, PanelName, Price) VALUES (@p0, 'Anaemia', 400)", panel);
            Db.Scalar("INSERT INTO PanelTest (PanelId, testid) VALUES (@p0, @p1)", panel, sample);
            Collection(atLab, null, panel, "Cash", 400, Day);
            var account = new AccountDB();

            // Only this panel's row is picked out of the unfiltered detail. Its test is expected
            // to carry the name Haemoglobin.
            Assert.Equal("Haemoglobin", account.get_PanelDetail().Rows.Cast<DataRow>().Single(r => (string)r["PanelId"] == panel)["TestName"]);
            Assert.Contains(panel, Column(account.get_Panels(), "PanelId"));
            account._Fromdate = account._Todate = Day;
            Assert.Equal(400m, account.get_Paneldetail_Bydate().Rows.Cast<DataRow>().Single(r => (string)r["PanelId"] == panel)["Amount"]);
            // Moving the range one day past the collection removes the panel from the by-date
            // report.
            account._Fromdate = account._Todate = Day.AddDays(1);
            Assert.DoesNotContain(panel, Column(account.get_Paneldetail_Bydate(), "PanelId"));
        }

        [Fact]
        public void Consultants()
        {
            string name = Db.Unique("Dr ");
            for (int i = 0; i < 3; i++)
                Db.Scalar("INSERT INTO Consultant (RefId, Name, LabID) VALUES (@p0, @p1, @p2)", Db.Unique("R"), name + i, i == 0 ? lab : null);
            var account = new AccountDB();
            long total = 0;

            // Searching by the prefix with page size 2 gives two rows on page 1 and a total of 3.
            // Page 2 holds the consultant with suffix 2.
            Assert.Equal(2, account.get_ConsultantDetail(ref total, name, 1, 2).Rows.Count);
            Assert.Equal(3, total);
            Assert.Equal(name + 2, account.get_ConsultantDetail(ref total, name, 2, 2).Rows[0]["Name"]);
            // Through the user's assigned lab, only the consultant with suffix 0 is expected, with
            // a total of 1.
            Assert.Equal(new[] { name + 0 }, Column(account.get_consultantdetailsByClientID(ref total, null, 1, 10, user), "Name"));
            Assert.Equal(1, total);
            Assert.Contains(name + 1, Column(account.get_Consultant(), "Name"));
        }

        [Fact]
        public void Collections()
        {
            string doctor = Db.Unique("R"), other = Db.Unique("R");
            Db.Scalar("INSERT INTO Consultant (RefId, Name) VALUES (@p0, 'Dr Kamat'), (@p1, 'Dr Naik')", doctor, other);
            // Three payments: the first consultant pays 100 cash on Day and 200 by card on Day+1,
            // and the second pays 300 cash on Day+2 for the event patient.
            Collection(atLab, doctor, null, "Cash", 100, Day);
            Collection(atLab, doctor, null, "Card", 200, Day.AddDays(1));
            Collection(atEvent, other, null, "Cash", 300, Day.AddDays(2));
            var account = new AccountDB { _RefId = doctor, _Mode = "Cash" };

            Assert.Contains("Dr Naik", Column(account.get_CollectionDetail(), "Consultant"));
            // Filtered to the first consultant, both of that consultant's payments appear whatever
            // the mode.
            Assert.Equal(new[] { "100.00", "200.00" }, Column(account.get_CollectionDetail_byConsultantId(), "Amount"));
            Assert.Contains("300.00", Column(account.get_CollectionDetail_byPaymentMode(), "Amount"));
            // Consultant and cash together leave only the 100 payment.
            Assert.Equal(new[] { "100.00" }, Column(account.get_CollectionDetail_byConsultant_PaymentMode(), "Amount"));
            account._Fromdate = Day.AddDays(1);
            account._Todate = Day.AddDays(2);
            // The second consultant's 300 cash payment falls in this range, yet the result is
            // expected to be empty. The by-date query therefore also applies the consultant
            // filter.
            Assert.Empty(account.get_CollectionDetail_byDate().Rows);
            account._Mode = "Card";
            Assert.Equal(new[] { "200.00" }, Column(account.get_CollectionDetail_byDate(), "Amount"));
            // The second by-date variant is expected to list both patients' payments in the range.
            // Other rows are filtered out before comparing.
            Assert.Equal(new[] { atLab, atEvent }, Column(account.get_CollectionDetail_byDate1(), "Pid").Where(p => p == atLab || p == atEvent));
        }

        [Fact]
        public void Revenue()
        {
            string otherLab = Db.Unique("L");
            Db.Scalar("INSERT INTO Lab (LABID, NAME) VALUES (@p0, 'Other Lab')", otherLab);
            // Lab revenue rows: a commission of 15 on Day and a share of 30 a month later for this
            // lab, plus a share of 9 on Day for the second lab.
            LabDB.InsertOrUpdateLabRevenue(new LabRevenueType { LabID = lab, type = "Commission", testid = sample, ActualPrice = 150, revenue = 15, CreatedDate = Day }, 1);
            LabDB.InsertOrUpdateLabRevenue(new LabRevenueType { LabID = lab, type = "Share", testid = sample, ActualPrice = 150, revenue = 30, CreatedDate = Day.AddMonths(1) }, 1);
            LabDB.InsertOrUpdateLabRevenue(new LabRevenueType { LabID = otherLab, type = "Share", testid = sample, ActualPrice = 90, revenue = 9, CreatedDate = Day }, 1);
            string doctor = Db.Unique("R"), panel = Db.Unique("PN");
            Db.Scalar("INSERT INTO Consultant (RefId, Name, Commission) VALUES (@p0, 'Dr Rego', 10)", doctor);
            Db.Scalar("INSERT INTO Panel (PanelId, PanelName) VALUES (@p0, 'Fever')", panel);
            Collection(atEvent, doctor, panel, "Cash", 250, Day);
            // _LabId and _labid are separate properties and are both set, since different queries
            // below read each one.
            var account = new AccountDB { _LabId = lab, _labid = lab, _EventId = eventKey, _PanelId = panel, _Fromdate = Day, _Todate = Day };

            long total = 0;
            var labs = account.get_Revenue_data_byLab(ref total, labName, 1, 10, null, null, null, null).Tables[0];
            Assert.Equal(1, total);
            // Summed over all dates, this lab's revenue is expected to be 15 + 30 = 45.
            Assert.Equal(45m, labs.Rows[0]["Revenue"]);
            Assert.Equal(new[] { lab }, Column(account.get_Revenue_data_byLab(ref total, null, 1, 10, eventKey, null, null, null).Tables[0], "LABID"));
            Assert.Equal(new[] { lab }, Column(account.get_RevenueByClientLabs(ref total, null, 1, 10, null, null, null, null, user).Tables[0], "LABID"));
            // Assigns both labs to the user. Page 2 of size 1 then holds a single row out of a
            // total of 2.
            tblLabsAssignToUsersDB.AssignLabsToUser(new List<string> { lab, otherLab }, user);
            Assert.Single(account.get_RevenueByClientLabs(ref total, null, 2, 1, null, null, null, null, user).Tables[0].Rows);
            Assert.Equal(2, total);
            Assert.Equal(2, account.get_Revenue_data_byLab_ByLabId().Rows.Count);
            // The Day-only range keeps the commission and drops the share dated a month later.
            Assert.Equal(new[] { "Commission" }, Column(account.get_LabRevenueByDate(), "revenue_type"));
            Assert.Equal(new[] { "Share" }, Column(account.get_LabByLabID("Share", lab), "revenue_type"));
            // Over Day alone, each lab keeps only its rows from that day: 15 for this lab and 9
            // for the second lab.
            var byDate = account.get_Revenue_data_byDate().Rows.Cast<DataRow>().ToDictionary(r => (string)r["LABID"], r => r["Revenue"]);
            Assert.Equal(15m, byDate[lab]);
            Assert.Equal(9m, byDate[otherLab]);
            // The month and year passed are those of Day.AddMonths(1), where only this lab's share
            // of 30 falls.
            Assert.Equal("30.00", account.getRevenueByMonth("9", "2026").Rows.Cast<DataRow>().Single(r => (string)r["LABID"] == lab)["Revenue"].ToString());
            Assert.Equal(new[] { "Commission", "Share" }, Column(account.BindRevenueData(), "revenue_type"));
            Assert.Equal(2, account.GetRevenueDataByLabid().Rows.Cast<DataRow>().Count(r => (string)r["LabID"] == lab));

            // The consultant's commission of 10 against the 250 collection is expected to give 25,
            // that is 10 per cent.
            Assert.Equal(25m, account.get_Revenue_data().Rows.Cast<DataRow>().Single(r => (string)r["RefId"] == doctor)["CommissionAmount"]);
            Assert.Equal(250m, account.get_Revenue_data_byPanel().Rows.Cast<DataRow>().Single(r => (string)r["PanelId"] == panel)["Amount"]);
            Assert.Equal(new[] { atEvent }, Column(account.get_Revenue_data_byPanel_ByPanelId(), "Pid"));
            Assert.Equal(new[] { atEvent }, Column(account.get_Revenue_data_byEvent(), "Pid"));
            Assert.Equal(new[] { atEvent }, Column(account.get_EventRevenueByDate(), "Pid"));
            // A range that starts one day after the collection is expected to empty the event
            // revenue report.
            account._Fromdate = account._Todate = Day.AddDays(1);
            Assert.Empty(account.get_EventRevenueByDate().Rows);
        }
    }
}
