/*
 * Runs named SQL Server stored procedures and hands their rows back as ADO.NET tables. The paged
 * search methods take their filters as arguments. They leave each empty string or missing date
 * unsent, read the page from the first result set and the total count from the second through ref
 * TotalRows, and turn any failure into an empty result. The remaining methods take a few plain
 * arguments or read the public underscore properties, which must be set on the instance before the
 * call. Their database errors reach the caller.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Data.SqlClient;
using System.Data;

namespace dorreVex.DB
{
    /// <summary>
    /// Data access for patients, tests, labs, events, consultants, payments and revenue. Every
    /// method calls a stored procedure on the "dorrevexlayer" connection and returns its result as
    /// a DataTable or DataSet. The cmd, da and dt fields are reused by every method, so each call
    /// overwrites what the previous call left in them.
    /// </summary>
    public class AccountDB
    {
        /// <summary>
        /// Each method assigns this inside a using block, so the command is disposed when that
        /// block ends. Between calls the field still points at the last, already disposed, command.
        /// </summary>
        SqlCommand cmd;
        /// <summary>
        /// Rebuilt around the current cmd on every call; Fill runs the command at that point, so
        /// parameters must all be added before Fill.
        /// </summary>
        SqlDataAdapter da;
        /// <summary>
        /// Set to a fresh empty table before each Fill, so a paged call that gets no result set
        /// back returns an empty table instead of the previous call's rows.
        /// </summary>
        DataTable dt;
        /// <summary>
        /// Opened and closed by SqlDataAdapter.Fill on each call, since nothing here opens it. The
        /// connection string is read when the instance is built, so a missing "dorrevexlayer"
        /// entry fails in the constructor rather than in a query.
        /// </summary>
        SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ToString());
        /// <summary>
        /// Pages through patient rows with optional search, event, lab and date filters. The page
        /// comes from the first result set, and TotalRows from the first cell of the second. For
        /// example, if the procedure returns the page rows and then a one-cell table holding 57,
        /// the caller gets those rows and TotalRows becomes 57.
        /// </summary>
        public DataTable get_clientinfo(ref long TotalRows, string Search, long PageNo, long NoOfRecords, string EventId, string LabID, DateTime? From, DateTime? To)
        {
            // Any exception from building or running the command lands in the catch below, which
            // returns an empty table and leaves TotalRows as the caller passed it.
            try
            {

                using (cmd = new SqlCommand("sp_getPatientInfo", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Page number and page size go through unchanged, with no check for zero or
                    // negative values; the paging arithmetic is left to the procedure.
                    cmd.Parameters.Add(new SqlParameter("@Page", PageNo));
                    cmd.Parameters.Add(new SqlParameter("@RecsPerPage", NoOfRecords));

                    // A null and an empty Search both take the else branch.
                    if (!string.IsNullOrEmpty(Search))
                    {
                        cmd.Parameters.Add(new SqlParameter("@Search", Search));
                    }
                    else
                    {
                        // The literal null binds to the (string, object) constructor, leaving
                        // Value null. ADO.NET does not send a parameter whose Value is null, so
                        // the procedure must declare a default for it or the call fails into the
                        // outer catch.
                        cmd.Parameters.Add(new SqlParameter("@Search", null));
                    }
                    if (!string.IsNullOrEmpty(EventId))
                    {
                        cmd.Parameters.Add(new SqlParameter("@Eventid", EventId));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@Eventid", null));
                    }
                    if (!string.IsNullOrEmpty(LabID))
                    {
                        cmd.Parameters.Add(new SqlParameter("@LabId", LabID));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@LabId", null));
                    }
                    // Comparing a DateTime? with null tests HasValue. When set, the boxed
                    // parameter value is the plain DateTime.
                    if (From != null)
                    {
                        cmd.Parameters.Add(new SqlParameter("@from", From));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@from", null));
                    }
                    if (To != null)
                    {
                        cmd.Parameters.Add(new SqlParameter("@to", To));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@to", null));
                    }
                    // Filling a DataSet rather than a DataTable keeps every result set the
                    // procedure returns, one table each, in order.
                    da = new SqlDataAdapter(cmd);
                    dt = new DataTable();
                    DataSet ds = new DataSet();
                    da.Fill(ds);
                    // With no result set at all, dt stays the empty table created above.
                    if (ds.Tables.Count > 0)
                        dt = ds.Tables[0];
                    // TotalRows is written only when a second result set exists; with a single
                    // result set the caller's value is left untouched.
                    if (ds.Tables.Count > 1)
                    {
                        try
                        {
                            // A count of 57 in the first cell gives 57. A DBNull cell makes
                            // Convert.ToInt64 throw, and an empty second table makes Rows[0]
                            // throw; both reach the inner catch and give 0.
                            TotalRows = Convert.ToInt64(ds.Tables[1].Rows[0][0]);
                        }
                        catch
                        {
                            TotalRows = 0;
                        }
                    }
                }
                // The returned table still belongs to ds, so its DataSet property is not null.
                return dt;
            }
            catch (Exception)
            {
                // This table has no columns and no rows, so a caller cannot tell a failed call
                // from one that matched nothing by the row count alone.
                return new DataTable();
            }
        }
        public DataTable get_ClientLabsPatient(ref long TotalRows, string Search, long PageNo, long NoOfRecords, string EventId, string LabID, DateTime? From, DateTime? To, string userid)
        {
            try
            {

                using (cmd = new SqlCommand("sp_getPatientInfoByLabsAssigned", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    // userid is not checked; a null here leaves the parameter unsent, like the
                    // null filter values below.
                    cmd.Parameters.Add(new SqlParameter("@Useridpkey", userid));

                    cmd.Parameters.Add(new SqlParameter("@Page", PageNo));
                    cmd.Parameters.Add(new SqlParameter("@RecsPerPage", NoOfRecords));

                    if (!string.IsNullOrEmpty(Search))
                    {
                        cmd.Parameters.Add(new SqlParameter("@Search", Search));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@Search", null));
                    }
                    if (!string.IsNullOrEmpty(EventId))
                    {
                        cmd.Parameters.Add(new SqlParameter("@Eventid", EventId));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@Eventid", null));
                    }
                    if (!string.IsNullOrEmpty(LabID))
                    {
                        cmd.Parameters.Add(new SqlParameter("@LabId", LabID));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@LabId", null));
                    }
                    if (From != null)
                    {
                        cmd.Parameters.Add(new SqlParameter("@from", From));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@from", null));
                    }
                    if (To != null)
                    {
                        cmd.Parameters.Add(new SqlParameter("@to", To));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@to", null));
                    }
                    da = new SqlDataAdapter(cmd);
                    dt = new DataTable();
                    DataSet ds = new DataSet();
                    // The first result set becomes the page and the second supplies TotalRows,
                    // exactly as in get_clientinfo.
                    da.Fill(ds);
                    if (ds.Tables.Count > 0)
                        dt = ds.Tables[0];
                    if (ds.Tables.Count > 1)
                    {
                        try
                        {
                            TotalRows = Convert.ToInt64(ds.Tables[1].Rows[0][0]);
                        }
                        catch
                        {
                            TotalRows = 0;
                        }
                    }
                }
                return dt;
            }
            catch
            {
                return new DataTable();
            }
        }
        /// <summary>
        /// Paged test details for one user key, built the same way as get_ClientLabsPatient but
        /// sent to sp_getTestDetailByClientId.
        /// </summary>
        public DataTable get_getTestDetailByClientId(ref long TotalRows, string Search, long PageNo, long NoOfRecords, string EventId, string LabID, DateTime? From, DateTime? To, string userid)
        {
            try
            {

                using (cmd = new SqlCommand("sp_getTestDetailByClientId", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Sent without a null check; the filters after it get the same null handling
                    // as in get_clientinfo.
                    cmd.Parameters.Add(new SqlParameter("@Useridpkey", userid));

                    cmd.Parameters.Add(new SqlParameter("@Page", PageNo));
                    cmd.Parameters.Add(new SqlParameter("@RecsPerPage", NoOfRecords));

                    if (!string.IsNullOrEmpty(Search))
                    {
                        cmd.Parameters.Add(new SqlParameter("@Search", Search));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@Search", null));
                    }
                    if (!string.IsNullOrEmpty(EventId))
                    {
                        cmd.Parameters.Add(new SqlParameter("@Eventid", EventId));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@Eventid", null));
                    }
                    if (!string.IsNullOrEmpty(LabID))
                    {
                        cmd.Parameters.Add(new SqlParameter("@LabId", LabID));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@LabId", null));
                    }
                    if (From != null)
                    {
                        cmd.Parameters.Add(new SqlParameter("@from", From));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@from", null));
                    }
                    if (To != null)
                    {
                        cmd.Parameters.Add(new SqlParameter("@to", To));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@to", null));
                    }
                    da = new SqlDataAdapter(cmd);
                    dt = new DataTable();
                    DataSet ds = new DataSet();
                    da.Fill(ds);
                    if (ds.Tables.Count > 0)
                        dt = ds.Tables[0];
                    if (ds.Tables.Count > 1)
                    {
                        try
                        {
                            // Same count rule as the other paged methods: a DBNull or missing row
                            // gives 0, and no second result set leaves TotalRows unchanged.
                            TotalRows = Convert.ToInt64(ds.Tables[1].Rows[0][0]);
                        }
                        catch
                        {
                            TotalRows = 0;
                        }
                    }
                }
                return dt;
            }
            catch
            {
                return new DataTable();
            }
        }
        /// <summary>
        /// Has no try block, so a connection or SQL error propagates to the caller instead of
        /// becoming an empty table.
        /// </summary>
        public DataTable get_LabsAssignedToClient(string userid)
        {
            using (cmd = new SqlCommand("sp_getLabsAssignedToClient", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add(new SqlParameter("@Useridpkey", userid));
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                // Fill into a DataTable loads only the first result set; any further result sets
                // the procedure returns are ignored.
                da.Fill(dt);
            }
            return dt;
        }
        /// <summary>
        /// Same shape as get_LabsAssignedToClient, with the same user key sent to a different
        /// procedure. Errors propagate.
        /// </summary>
        public DataTable get_tEventsByLabsAssignedToClient(string userid)
        {
            using (cmd = new SqlCommand("sp_getEventsByLabsAssignedToClient", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add(new SqlParameter("@Useridpkey", userid));
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        /// <summary>
        /// Paged consultant list for one user key. Only search and paging are sent, with no event,
        /// lab or date filters.
        /// </summary>
        public DataTable get_consultantdetailsByClientID(ref long TotalRows, string Search, long PageNo, long NoOfRecords, string userid)
        {
            try
            {

                using (cmd = new SqlCommand("spGet_consultantdetailsByClientID", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.Add(new SqlParameter("@Useridpkey", userid));


                    cmd.Parameters.Add(new SqlParameter("@Page", PageNo));
                    cmd.Parameters.Add(new SqlParameter("@RecsPerPage", NoOfRecords));

                    if (!string.IsNullOrEmpty(Search))
                    {
                        cmd.Parameters.Add(new SqlParameter("@Search", Search));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@Search", null));
                    }
                    da = new SqlDataAdapter(cmd);
                    dt = new DataTable();
                    DataSet ds = new DataSet();
                    // The first table is the page and the second table's first cell supplies
                    // TotalRows, as in the other paged methods.
                    da.Fill(ds);
                    if (ds.Tables.Count > 0)
                        dt = ds.Tables[0];
                    if (ds.Tables.Count > 1)
                    {
                        try
                        {
                            TotalRows = Convert.ToInt64(ds.Tables[1].Rows[0][0]);
                        }
                        catch
                        {
                            TotalRows = 0;
                        }
                    }
                }
                return dt;
            }
            catch
            {
                return new DataTable();
            }
        }
        /// <summary>
        /// Builds the same parameters as get_ClientLabsPatient. It returns the whole DataSet
        /// instead of only the first table.
        /// </summary>
        public DataSet get_RevenueByClientLabs(ref long TotalRows, string Search, long PageNo, long NoOfRecords, string EventId, string LabID, DateTime? From, DateTime? To, string userid)
        {
            try
            {

                using (cmd = new SqlCommand("getRevenueByClientLabs", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@Useridpkey", userid));

                    cmd.Parameters.Add(new SqlParameter("@Page", PageNo));
                    cmd.Parameters.Add(new SqlParameter("@RecsPerPage", NoOfRecords));

                    if (!string.IsNullOrEmpty(Search))
                    {
                        cmd.Parameters.Add(new SqlParameter("@Search", Search));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@Search", null));
                    }
                    if (!string.IsNullOrEmpty(EventId))
                    {
                        cmd.Parameters.Add(new SqlParameter("@Eventid", EventId));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@Eventid", null));
                    }
                    if (!string.IsNullOrEmpty(LabID))
                    {
                        cmd.Parameters.Add(new SqlParameter("@LabId", LabID));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@LabId", null));
                    }
                    if (From != null)
                    {
                        cmd.Parameters.Add(new SqlParameter("@from", From));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@from", null));
                    }
                    if (To != null)
                    {
                        cmd.Parameters.Add(new SqlParameter("@to", To));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@to", null));
                    }
                    da = new SqlDataAdapter(cmd);
                    dt = new DataTable();
                    DataSet ds = new DataSet();
                    da.Fill(ds);
                    // The count table is read for TotalRows but left in the returned set, so the
                    // caller gets it back as Tables[1].
                    if (ds.Tables.Count > 1)
                    {
                        try
                        {
                            TotalRows = Convert.ToInt64(ds.Tables[1].Rows[0][0]);
                        }
                        catch
                        {
                            TotalRows = 0;
                        }
                    }
                    // Returning inside the using block still disposes cmd before control leaves
                    // the method; the DataSet is unaffected.
                    return ds;
                }
            }
            catch
            {
                // An empty DataSet has no tables, so a caller that reads Tables[0] without
                // checking Tables.Count will throw on this path.
                return new DataSet();
            }

        }
        /// <summary>
        /// Shared inputs for the parameterless methods below. Until set, both dates hold
        /// DateTime.MinValue. That is earlier than a SQL datetime parameter accepts, so a date
        /// method called without setting them fails with an overflow instead of returning rows.
        /// </summary>
        public DateTime _Fromdate { get; set; }
        public DateTime _Todate { get; set; }
        /// <summary>
        /// Stays null until set. AddWithValue with a null value leaves the parameter unsent, so the
        /// procedure's default applies or the call fails.
        /// </summary>
        public string _EventId { get; set; }
        /// <summary>
        /// Distinct from _labid further down, which differs only in letter case.
        /// get_LabRevenueByDate and BindRevenueData read _labid, while the other lab methods read
        /// this property. Setting one does not set the other.
        /// </summary>
        public string _LabId { get; set; }
        /// <summary>
        /// Reads _Fromdate and _Todate, which must be set first. AddWithValue infers the SQL type
        /// from each value, here a datetime.
        /// </summary>
        public DataTable get_clientinfo_Bydate()
        {
            using (cmd = new SqlCommand("sp_getPatientInfo_byDate", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@from", _Fromdate);
                cmd.Parameters.AddWithValue("@to", _Todate);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        //sp_getevent
        public DataTable get_eventlist()
        {
            // CommandType is left as Text, so the name is sent as a text batch. SQL Server runs a
            // procedure name given as the first statement of a batch, and no parameters are sent.
            using (cmd = new SqlCommand("sp_getevent", conn))
            {
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        //sp_getLab
        public DataTable get_bindLab()
        {
            // Same as get_eventlist: a parameterless call run as a text batch, whose first result
            // set becomes the table.
            using (cmd = new SqlCommand("sp_getLab", conn))
            {
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }        

        /// <summary>
        /// Takes its two inputs as arguments rather than from the properties; a null argument
        /// leaves that parameter unsent.
        /// </summary>
        public DataTable get_LabByLabID(string revenue_type,string LabID)
        {
            using (cmd = new SqlCommand("spGetLabByLabIDandRevenueType", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@revenue_type", revenue_type);
                cmd.Parameters.AddWithValue("@LabID", LabID);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        public DataTable get_Clientinfo_byEventId()
        {
            // Reads _EventId; a value left from an earlier call on the same instance is reused
            // here.
            using (cmd = new SqlCommand("sp_getPatientInfo_EventId", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@Eventid", _EventId);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        public DataTable get_Clientinfo_byLabId()
        {
            // Reads _LabId, not _labid.
            using (cmd = new SqlCommand("sp_getPatientInfo_LabId", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@LabId", _LabId);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        public DataTable get_Clientinfo_byEventId_Bydate()
        {
            // Needs _EventId, _Fromdate and _Todate set first; unset dates fail as described on
            // _Fromdate.
            using (cmd = new SqlCommand("sp_getPatientInfo_byEventId_byDate", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@Eventid", _EventId);
                cmd.Parameters.AddWithValue("@from", _Fromdate);
                cmd.Parameters.AddWithValue("@to", _Todate);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        public DataTable get_Clientinfo_byLabId_Bydate()
        {
            // Same as the event variant above, but filtered by _LabId.
            using (cmd = new SqlCommand("sp_getPatientInfo_byLab_byDate", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@LabId", _LabId);
                cmd.Parameters.AddWithValue("@from", _Fromdate);
                cmd.Parameters.AddWithValue("@to", _Todate);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        public DataTable get_TestDetails()
        {
            // No CommandType and no parameters, so the procedure runs as a text batch and returns
            // its first result set.
            using (cmd = new SqlCommand("sp_getTestDetail", conn))
            {
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        /// <summary>
        /// Paged test details filtered by search, event, lab and dates, with no user key. It
        /// follows the same steps and fallbacks as get_clientinfo.
        /// </summary>
        public DataTable get_TestDetails_ByLab(ref long TotalRows, string Search, long PageNo, long NoOfRecords, string EventId, string LabID, DateTime? From, DateTime? To)
        {
            try
            {

                using (cmd = new SqlCommand("sp_getTestDetail_Lab", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.Add(new SqlParameter("@Page", PageNo));
                    cmd.Parameters.Add(new SqlParameter("@RecsPerPage", NoOfRecords));

                    if (!string.IsNullOrEmpty(Search))
                    {
                        cmd.Parameters.Add(new SqlParameter("@Search", Search));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@Search", null));
                    }
                    if (!string.IsNullOrEmpty(EventId))
                    {
                        cmd.Parameters.Add(new SqlParameter("@Eventid", EventId));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@Eventid", null));
                    }
                    if (!string.IsNullOrEmpty(LabID))
                    {
                        cmd.Parameters.Add(new SqlParameter("@LabId", LabID));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@LabId", null));
                    }
                    if (From != null)
                    {
                        cmd.Parameters.Add(new SqlParameter("@from", From));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@from", null));
                    }
                    if (To != null)
                    {
                        cmd.Parameters.Add(new SqlParameter("@to", To));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@to", null));
                    }

                    da = new SqlDataAdapter(cmd);
                    dt = new DataTable();
                    DataSet ds = new DataSet();
                    // Tables[0] holds the page and Tables[1] the count, as in the other paged
                    // methods.
                    da.Fill(ds);
                    if (ds.Tables.Count > 0)
                        dt = ds.Tables[0];
                    if (ds.Tables.Count > 1)
                    {
                        try
                        {
                            TotalRows = Convert.ToInt64(ds.Tables[1].Rows[0][0]);
                        }
                        catch
                        {
                            TotalRows = 0;
                        }
                    }
                }
                return dt;
            }
            catch
            {
                return new DataTable();
            }
        }
        public DataTable get_TestDetails_Bydate()
        {
            // Reads _Fromdate and _Todate only.
            using (cmd = new SqlCommand("sp_getTestDetail_byDate", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@from", _Fromdate);
                cmd.Parameters.AddWithValue("@to", _Todate);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        public DataTable get_LabTestDetails_Bydate()
        {
            using (cmd = new SqlCommand("sp_getLabTestDetail_byDate", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@from", _Fromdate);
                cmd.Parameters.AddWithValue("@to", _Todate);
                cmd.Parameters.AddWithValue("@lab", _LabId);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        public DataTable get_PanelDetail()
        {
            // Parameterless call run as a text batch.
            using (cmd = new SqlCommand("sp_getpaneldetail", conn))
            {
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        public DataTable get_Paneldetail_Bydate()
        {
            // Needs both date properties set; the other properties are ignored.
            using (cmd = new SqlCommand("sp_getpaneldetail_Bydate", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@from", _Fromdate);
                cmd.Parameters.AddWithValue("@to", _Todate);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        //spGet_consultantdetails
        public DataTable get_ConsultantDetail(ref long TotalRows, string Search, long PageNo, long NoOfRecords)
        {
            // Paged consultant list with search only. The steps, count reading and empty-table
            // fallback are the same as in get_clientinfo.
            try
            {

                using (cmd = new SqlCommand("spGet_consultantdetails", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.Add(new SqlParameter("@Page", PageNo));
                    cmd.Parameters.Add(new SqlParameter("@RecsPerPage", NoOfRecords));

                    if (!string.IsNullOrEmpty(Search))
                    {
                        cmd.Parameters.Add(new SqlParameter("@Search", Search));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@Search", null));
                    }
                    da = new SqlDataAdapter(cmd);
                    dt = new DataTable();
                    DataSet ds = new DataSet();
                    da.Fill(ds);
                    if (ds.Tables.Count > 0)
                        dt = ds.Tables[0];
                    if (ds.Tables.Count > 1)
                    {
                        try
                        {
                            TotalRows = Convert.ToInt64(ds.Tables[1].Rows[0][0]);
                        }
                        catch
                        {
                            TotalRows = 0;
                        }
                    }
                }
                return dt;
            }
            catch
            {
                return new DataTable();
            }
        }
        //spGet_Paymentdetails
        public DataTable get_CollectionDetail()
        {
            // Parameterless payment listing run as a text batch. Errors propagate.
            using (cmd = new SqlCommand("spGet_Paymentdetails", conn))
            {
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        //spGet_Consultant
        public DataTable get_Consultant()
        {
            // Parameterless consultant listing run as a text batch. Errors propagate.
            using (cmd = new SqlCommand("spGet_Consultant", conn))
            {
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        /// <summary>
        /// Shared inputs for the payment, panel and revenue methods below. A value stays on the
        /// instance after a call, so one instance reused across calls carries these values along
        /// unless the caller overwrites them.
        /// </summary>
        public string _RefId { get; set; }
        public string _Mode { get; set; }
        public string _PanelId { get; set; }
        public string _Type { get; set; }
        /// <summary>
        /// Read by get_LabRevenueByDate and BindRevenueData; the other lab methods read _LabId
        /// instead.
        /// </summary>
        public string _labid { get; set; }
        //spGet_Paymentdetails_ByConsultant
        public DataTable get_CollectionDetail_byConsultantId()
        {
            // Sends _RefId as @RefId; null leaves it unsent.
            using (cmd = new SqlCommand("spGet_Paymentdetails_ByConsultant", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@RefId", _RefId);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        //spGet_Paymentdetails_ByPaymode
        public DataTable get_CollectionDetail_byPaymentMode()
        {
            // Sends _Mode as @PayMode and nothing else.
            using (cmd = new SqlCommand("spGet_Paymentdetails_ByPaymode", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@PayMode", _Mode);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        //spGet_Paymentdetails_ByConsultant_ByPaymode
        public DataTable get_CollectionDetail_byConsultant_PaymentMode()
        {
            // Combines the two filters above, reading both _RefId and _Mode.
            using (cmd = new SqlCommand("spGet_Paymentdetails_ByConsultant_ByPaymode", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@RefId", _RefId);
                cmd.Parameters.AddWithValue("@PayMode", _Mode);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        //spGet_Paymentdetails_ByDATE
        public DataTable get_CollectionDetail_byDate()
        {
            // Sends all four of _RefId, _Mode, _Fromdate and _Todate. Only the two strings may be
            // left null, because unset dates overflow the SQL datetime range.
            using (cmd = new SqlCommand("spGet_Paymentdetails_ByDATE", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@RefId", _RefId);
                cmd.Parameters.AddWithValue("@PayMode", _Mode);
                cmd.Parameters.AddWithValue("@from", _Fromdate);
                cmd.Parameters.AddWithValue("@to", _Todate);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        public DataTable get_CollectionDetail_byDate1()
        {
            // Despite the similar method name, this calls a different procedure and sends only the
            // two dates.
            using (cmd = new SqlCommand("sp_getPayment", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@from", _Fromdate);
                cmd.Parameters.AddWithValue("@to", _Todate);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }

        public string _Pid { get; set; }
        //sp_get_clientinfo
        public DataTable get_Clientdetailforpopup()
        {
            // Single-patient lookup keyed by _Pid; set it before calling.
            using (cmd = new SqlCommand("sp_get_clientinfo", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@pid", _Pid);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        public DataTable get_Panels()
        {
            // Parameterless call run as a text batch.
            using (cmd = new SqlCommand("spget_panelId", conn))
            {
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        public DataTable get_TestDetail_byEventId()
        {
            // Sends _EventId as @EventId; an unset property leaves the parameter unsent.
            using (cmd = new SqlCommand("sp_getTestDetail_byEvent", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@EventId", _EventId);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        //sp_getTestDetail_byLabId
        public DataTable get_TestDetail_byLabId()
        {
            using (cmd = new SqlCommand("sp_getTestDetail_byLabId", conn))
            {
                // Sends _LabId as @LabId.
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@LabId", _LabId);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        //sp_getPatientInfo_byTest
        public DataTable get_Clientinfo_bytest()
        {
            using (cmd = new SqlCommand("sp_getPatientInfo_byTest", conn))
            {
                // Needs both _Pid and _LabId; a null in either leaves that parameter unsent.
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue("@Pid", _Pid);
                cmd.Parameters.AddWithValue("@LabId", _LabId);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        //sp_getcommession
        public DataTable get_Revenue_data()
        {
            using (cmd = new SqlCommand("sp_getcommession", conn))
            {
                // Parameterless call run as a text batch.
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        /// <summary>
        /// Paged revenue across labs with search, event, lab and date filters. Like
        /// get_RevenueByClientLabs, it returns the whole DataSet, and TotalRows comes from the
        /// second table's first cell.
        /// </summary>
        public DataSet get_Revenue_data_byLab(ref long TotalRows, string Search, long PageNo, long NoOfRecords, string EventId, string LabID, DateTime? From, DateTime? To)
        {
            try
            {
                using (cmd = new SqlCommand("getRevenueForAllLabs", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.Add(new SqlParameter("@Page", PageNo));
                    cmd.Parameters.Add(new SqlParameter("@RecsPerPage", NoOfRecords));

                    if (!string.IsNullOrEmpty(Search))
                    {
                        cmd.Parameters.Add(new SqlParameter("@Search", Search));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@Search", null));
                    }
                    if (!string.IsNullOrEmpty(EventId))
                    {
                        cmd.Parameters.Add(new SqlParameter("@Eventid", EventId));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@Eventid", null));
                    }
                    if (!string.IsNullOrEmpty(LabID))
                    {
                        cmd.Parameters.Add(new SqlParameter("@LabId", LabID));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@LabId", null));
                    }
                    if (From != null)
                    {
                        cmd.Parameters.Add(new SqlParameter("@from", From));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@from", null));
                    }
                    if (To != null)
                    {
                        cmd.Parameters.Add(new SqlParameter("@to", To));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@to", null));
                    }
                    da = new SqlDataAdapter(cmd);
                    dt = new DataTable();
                    DataSet ds = new DataSet();
                    // Every result set the procedure returns stays in ds. The caller reads the
                    // page from Tables[0] and can also see the count table at Tables[1].
                    da.Fill(ds);
                    if (ds.Tables.Count > 1)
                    {
                        try
                        {
                            TotalRows = Convert.ToInt64(ds.Tables[1].Rows[0][0]);
                        }
                        catch
                        {
                            TotalRows = 0;
                        }
                    }
                    // Returned from inside the using block; cmd is disposed on the way out.
                    return ds;
                }
            }
            catch
            {
                // On any failure the caller gets a DataSet with no tables, and TotalRows keeps its
                // incoming value.
                return new DataSet();
            }

        }
        public DataTable get_Revenue_data_byLab_ByLabId()
        {
            // Reads _LabId. Errors propagate.
            using (cmd = new SqlCommand("getRevenueForLabByLabId", conn))
            {
                // The parameter is added before CommandType is set. Nothing runs until Fill, so
                // this order has no effect on the call.
                cmd.Parameters.AddWithValue("@LabId", _LabId);
                cmd.CommandType = CommandType.StoredProcedure;
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        //sp_getRevenuebypanel
        public DataTable get_Revenue_data_byPanel()
        {
            // Parameterless call run as a text batch.
            using (cmd = new SqlCommand("sp_getRevenuebypanel", conn))
            {
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        //sp_getRevenuebypanel_panelId
        public DataTable get_Revenue_data_byPanel_ByPanelId()
        {
            using (cmd = new SqlCommand("sp_getRevenuebypanel_panelId", conn))
            {
                // Reads _PanelId and sends it as @panelId.
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@panelId", _PanelId);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        //sp_getRevenue_ByDate
        public DataTable get_Revenue_data_byDate()
        {
            using (cmd = new SqlCommand("sp_getRevenue_ByDate", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                // Here the date parameters are named @datefrom and @dateto, not @from and @to, to
                // match this procedure.
                cmd.Parameters.AddWithValue("@datefrom", _Fromdate);
                cmd.Parameters.AddWithValue("@dateto", _Todate);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        //get_EventTestDetails_Bydate spname
        public DataTable get_EventTestDetails_Bydate()
        {
            using (cmd = new SqlCommand("get_EventTestDetails_Bydate", conn))
            {
                // Needs _Fromdate, _Todate and _EventId; the dates must be set to avoid the
                // datetime overflow.
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@from", _Fromdate);
                cmd.Parameters.AddWithValue("@to", _Todate);
                cmd.Parameters.AddWithValue("@EventId", _EventId);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        //sp_getRevenuebyEvent
        public DataTable get_Revenue_data_byEvent()
        {
            using (cmd = new SqlCommand("sp_getRevenuebyEvent", conn))
            {
                // Reads only _EventId.
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@EventId", _EventId);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        //get_EventRevenueByDate spName
        public DataTable get_EventRevenueByDate()
        {
            using (cmd = new SqlCommand("get_EventRevenueByDate", conn))
            {
                // Sends _EventId with the two dates under @datefrom and @dateto.
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@EventId", _EventId);
                cmd.Parameters.AddWithValue("@datefrom", _Fromdate);
                cmd.Parameters.AddWithValue("@dateto", _Todate);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        //getRevenueForLabByLabIdAndDate
        public DataTable get_LabRevenueByDate()
        {
            using (cmd = new SqlCommand("getRevenueForLabByLabIdAndDate", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                // Reads _labid, not _LabId; a value set only on _LabId leaves this parameter null
                // and unsent.
                cmd.Parameters.AddWithValue("@labId", _labid);
                cmd.Parameters.AddWithValue("@datefrom", _Fromdate);
                cmd.Parameters.AddWithValue("@dateto", _Todate);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        //spgetRevenueByMonth
        public DataTable getRevenueByMonth(string month, string year)
        {
            // Month and year arrive as strings and are sent as text parameters. Any conversion to
            // numbers is left to the procedure.
            using (cmd = new SqlCommand("spgetRevenueByMonth", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@month", month);
                cmd.Parameters.AddWithValue("@year", year);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        //sp_SelectUpdateRevenue
        public DataTable BindRevenueData()
        {
            using (cmd = new SqlCommand("sp_SelectUpdateRevenue", conn))
            {
                // Sends _labid as @labid; the result is the first result set only.
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@labid", _labid);
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
        //sp_GetRevnueDetailByLab
        public DataTable GetRevenueDataByLabid()
        {
            // Sends no parameters and reads no properties; whatever the procedure returns as its
            // first result set is returned.
            using (cmd = new SqlCommand("sp_GetRevnueDetailByLab", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                da = new SqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
            }
            return dt;
        }
    }
}
