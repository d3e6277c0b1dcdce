/*
 * Reads and writes operator-to-event rows and returns the results in one of three shapes:
 * RelUserEventCollection objects built row by row through FillDataRecord, or DataTable and DataSet
 * objects filled by SqlDataAdapter. FillDataRecord tolerates missing columns, so procedures that
 * return different column sets can all feed the same RelUserEvent type. Both write paths send
 * pkey, eventID and operatorID to spInsertOrUpdateRelUserEve, either for one object or for each
 * item of a collection. No state is kept between calls, so the methods can be called in any order.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using dorreVex.BO;
using System.Configuration;
namespace dorreVex.DB
{
    /// <summary>
    /// Data access for operator-to-event assignments and the event, lab and user lists built on
    /// them. Every method opens its own connection from the "dorrevexlayer" connection string and
    /// calls one stored procedure.
    /// </summary>
    public class RelUserEventDB
    {
        /// <summary>
        /// Returns true when the procedure ran and ExecuteNonQuery gave a non-negative count, so a
        /// call that affects zero rows still counts as success. A procedure that suppresses row
        /// counts makes ExecuteNonQuery return -1, and the result is then false. Database errors
        /// are rethrown and are never turned into false.
        /// </summary>
        public static bool InsertOrUpdateRelUserEvent(RelUserEvent _event)
        {
            bool isInsertOrUpdate = false;
            // The connection is built outside the try. If the "dorrevexlayer" entry is missing,
            // the indexer returns null and the NullReferenceException escapes before any
            // connection exists.
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand com = new SqlCommand("spInsertOrUpdateRelUserEve", con))
                    {
                        com.CommandType = CommandType.StoredProcedure;
                        // AddWithValue infers each parameter's SQL type from the value's runtime
                        // type, so a string is sent as nvarchar. A null property leaves the
                        // parameter without a value, and SQL Server then reports it as not
                        // supplied unless the procedure gives it a default.
                        com.Parameters.AddWithValue("@pkey", _event.pkey);
                        com.Parameters.AddWithValue("@eventID", _event.eventID);
                        com.Parameters.AddWithValue("@operatorID", _event.operatorID);
                        con.Open();
                        try
                        {
                            if (com.ExecuteNonQuery() >= 0)
                            {
                                isInsertOrUpdate = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The connection is closed before the rethrow. The outer catch and the
                            // using's Dispose close it again, and SqlConnection accepts repeated
                            // closes.
                            con.Close();
                            throw ex;
                        }
                    }
                    con.Close();
                }
                catch (Exception ex)
                {
                    con.Close();
                    throw ex;
                }
            }
            return isInsertOrUpdate;
        }

        /// <summary>
        /// Builds one RelUserEvent for each row returned by spAssignedOperator, which takes no
        /// parameters. An empty result gives an empty collection, never null.
        /// </summary>
        public static RelUserEventCollection getAssignedOperator()
        {
            RelUserEventCollection userColl = new RelUserEventCollection();
           
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand com = new SqlCommand("spAssignedOperator", con))
                    {
                        com.CommandType = CommandType.StoredProcedure;
                        con.Open();
                        // The reader has to be consumed while the connection is still open. Every
                        // row is copied into userColl inside this using, so the returned
                        // collection does not depend on the reader.
                        using (SqlDataReader dbReader = com.ExecuteReader())
                        {
                            try
                            {
                                // HasRows only skips the loop when the result is empty; Read would
                                // return false at once in that case anyway.
                                if (dbReader.HasRows)
                                {
                                    while (dbReader.Read())
                                    {
                                        userColl.Add(FillDataRecord(dbReader));
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                dbReader.Close();
                                throw ex;
                            }
                            dbReader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    con.Close();
                    throw ex;
                }
                con.Close();
            }
            return userColl;
        }

       


        /// <summary>
        /// Copies whichever of six known columns a row has onto a new RelUserEvent. Each read has
        /// its own try, so a column missing from the result, a NULL value or a non-string column
        /// leaves only that field at its default while the other fields still fill. GetOrdinal
        /// throws IndexOutOfRangeException for a missing column. Example: a row with only UserName
        /// and Operator gives an object whose operatorID and operators are set and whose other four
        /// fields stay unset.
        /// </summary>
        private static RelUserEvent FillDataRecord(IDataRecord dbRecord)
        {
            RelUserEvent ReluserEve = new RelUserEvent();
            try
            {
                // eventID is filled from the eventname column; no column named eventID is read.
                ReluserEve.eventID = dbRecord.GetString(dbRecord.GetOrdinal("eventname"));
            }
            catch (Exception ex)
            {
            }
            try
            {
                ReluserEve.labid = dbRecord.GetString(dbRecord.GetOrdinal("LabId"));
            }
            catch (Exception ex)
            { 
            }
            try
            {
                ReluserEve.operatorID =dbRecord.GetString(dbRecord.GetOrdinal("UserName"));
            }
            catch (Exception ex)
            {
            }
            try
            {
                // GetString needs a character column. If a procedure returns pkey as a number, the
                // read throws InvalidCastException, the catch swallows it, and pkey stays unset.
                ReluserEve.pkey = dbRecord.GetString(dbRecord.GetOrdinal("pkey"));
            }
            catch (Exception ex)
            {
            }
            try
            {
                ReluserEve.operators = dbRecord.GetString(dbRecord.GetOrdinal("Operator"));
            }
            catch (Exception ex)
            {
            }

            try
            {
                ReluserEve.labName = dbRecord.GetString(dbRecord.GetOrdinal("labName"));
            }
            catch (Exception ex)
            {
            }
            return ReluserEve;
        }

        /// <summary>
        /// Get all event list as per operator id
        /// </summary>
        /// <param name="OperatorId"></param>
        /// <returns></returns>
        public static DataSet GetAllEventByOperatorId(string OperatorId)
        {
            // Fill adds one DataTable for each result set the procedure returns, named Table,
            // Table1 and so on. If the procedure returns no result set, the DataSet has no tables.
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand com = new SqlCommand("spGetAllEventByOperatorId", con))
                    {
                        com.CommandType = CommandType.StoredProcedure;
                        com.Parameters.AddWithValue("@OperatorId", OperatorId);
                        con.Open();
                        // The connection is already open here, so Fill uses it and leaves it open;
                        // the Close below and the using's disposal end it.
                        SqlDataAdapter ad = new SqlDataAdapter(com);
                        ad.Fill(ds);                        
                    }
                }
                catch (Exception ex)
                {
                    con.Close();
                    throw ex;
                }
                con.Close();
            }
            return ds;
        }

        /// <summary>
        /// Insert or update relation user event collection
        /// </summary>
        /// <param name="_reluserevecol"></param>
        /// <returns></returns>
        public static bool InsertOrUpdateRelUserEventCollection(RelUserEventCollection _reluserevecol)
        {
            // isAdded ends true if at least one item reported a non-negative count. An empty
            // collection sends nothing and returns false.
            bool isAdded = false;
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    // A single connection is opened for the whole collection and reused by the
                    // command for each item.
                    con.Open();
                    // Items are written one at a time without a transaction, so rows already
                    // written for earlier items stay in place if a later item throws. A null
                    // collection makes foreach throw, and the outer catch rethrows it.
                    foreach (RelUserEvent _event in _reluserevecol)
                    {
                        using (SqlCommand com = new SqlCommand("spInsertOrUpdateRelUserEve", con))
                        {
                            com.CommandType = CommandType.StoredProcedure;
                            // The parameter names and values match InsertOrUpdateRelUserEvent, so
                            // both write paths send the same three values for each row.
                            com.Parameters.AddWithValue("@pkey", _event.pkey);
                            com.Parameters.AddWithValue("@eventID", _event.eventID);
                            com.Parameters.AddWithValue("@operatorID", _event.operatorID);
                            
                            try
                            {
                                if (com.ExecuteNonQuery() >= 0)
                                {
                                    isAdded = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                con.Close();
                                throw ex;
                            }
                        }
                    }
                    con.Close();
                }
                catch (Exception ex)
                {
                    con.Close();
                    throw ex;
                }
            }
            return isAdded;
        }

        public static RelUserEventCollection GetOperatorListByEventId(string _eventid)
        {
            RelUserEventCollection userColl = new RelUserEventCollection();

            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand com = new SqlCommand("spGetAllOperatorByEventId", con))
                    {
                        com.CommandType = CommandType.StoredProcedure;
                        com.Parameters.AddWithValue("@event", _eventid);
                        con.Open();
                        using (SqlDataReader dbReader = com.ExecuteReader())
                        {
                            try
                            {
                                if (dbReader.HasRows)
                                {
                                    while (dbReader.Read())
                                    {
                                        userColl.Add(FillDataRecord(dbReader));
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                dbReader.Close();
                                throw ex;
                            }
                            dbReader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    con.Close();
                    throw ex;
                }
                con.Close();
            }
            return userColl;
        }




        /// <summary>
        /// Get all event list as per operator id
        /// </summary>
        /// <param name="OperatorId"></param>
        /// <returns></returns>
        public static RelUserEventCollection GetAllEvenstByOperatorId(string OperatorId)
        {
            // Uses the same procedure and parameter as GetAllEventByOperatorId, but it reads only
            // the first result set and turns each row into a RelUserEvent instead of a DataRow.
            RelUserEventCollection userColl = new RelUserEventCollection();

            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand com = new SqlCommand("spGetAllEventByOperatorId", con))
                    {
                        com.CommandType = CommandType.StoredProcedure;
                        com.Parameters.AddWithValue("@OperatorId", OperatorId);
                        con.Open();
                        using (SqlDataReader dbReader = com.ExecuteReader())
                        {
                            try
                            {
                                if (dbReader.HasRows)
                                {
                                    while (dbReader.Read())
                                    {
                                        userColl.Add(FillDataRecord(dbReader));
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                dbReader.Close();
                                throw ex;
                            }
                            dbReader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    con.Close();
                    throw ex;
                }
                con.Close();
            }
            return userColl;
        }


        /// <summary>
        /// Get all event list as per operator id
        /// </summary>
        /// <param name="OperatorId"></param>
        /// <returns></returns>
        public static DataTable GetAllEventsByOperatorId_New(string OperatorId)
        {
            // dt is assigned only inside the try. Because every catch rethrows, the return is
            // reached only after Fill has run, which also satisfies definite assignment.
            DataTable dt;
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    // GetAllEventsByOperatorId_New1 calls the same proc_selectevent.
                    // Fill(DataTable) here loads only the first result set, while that method
                    // keeps every result set in a DataSet.
                    using (SqlCommand com = new SqlCommand("proc_selectevent", con))
                    {
                        com.CommandType = CommandType.StoredProcedure;
                        com.Parameters.AddWithValue("@OperatorId", OperatorId);
                        con.Open();
                        SqlDataAdapter ad = new SqlDataAdapter(com);
                         dt = new DataTable();
                        ad.Fill(dt);
                    }
                }
                catch (Exception ex)
                {
                    con.Close();
                    throw ex;
                }
                con.Close();
            }
            return dt;
        }

        /// <summary>
        /// Get all user list as per event id
        /// </summary>
        /// <param name="EventId"></param>
        /// <returns></returns>
        public static DataTable GetAlluserbyEventId(string EventId)
        {
            // Sends only @EventId to sp_selectuserbyeventid. The two-argument overload calls the
            // same procedure and adds @LabId.
            DataTable dt;
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand com = new SqlCommand("sp_selectuserbyeventid", con))
                    {
                        com.CommandType = CommandType.StoredProcedure;
                        com.Parameters.AddWithValue("@EventId", EventId);
                        con.Open();
                        SqlDataAdapter ad = new SqlDataAdapter(com);
                        dt = new DataTable();
                        ad.Fill(dt);
                    }
                }
                catch (Exception ex)
                {
                    con.Close();
                    throw ex;
                }
                con.Close();
            }
            return dt;
        }








        /// <summary>
        /// Get all event list as per operator id
        /// </summary>
        /// <param name="OperatorId"></param>
        /// <returns></returns>
        public static DataSet GetAllEventsByOperatorId_New1(string OperatorId)
        {
            // Same procedure and parameter as GetAllEventsByOperatorId_New; any extra result sets
            // appear as further tables in the DataSet.
            DataSet ds;
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand com = new SqlCommand("proc_selectevent", con))
                    {
                        com.CommandType = CommandType.StoredProcedure;
                        com.Parameters.AddWithValue("@OperatorId", OperatorId);
                        con.Open();
                        SqlDataAdapter ad = new SqlDataAdapter(com);
                        ds = new DataSet();
                        ad.Fill(ds);
                    }
                }
                catch (Exception ex)
                {
                    con.Close();
                    throw ex;
                }
                con.Close();
            }
            return ds;
        }






        /// <summary>
        /// Rows are mapped into RelUserEvent objects by the shared FillDataRecord. Only fields
        /// whose columns appear in the result of spGetAllLabByOperatorId receive values, and the
        /// rest stay at their defaults.
        /// </summary>
        public static RelUserEventCollection getAllLabByUserId(string OperatorId)
        {
            RelUserEventCollection userColl = new RelUserEventCollection();

            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand com = new SqlCommand("spGetAllLabByOperatorId", con))
                    {
                        com.CommandType = CommandType.StoredProcedure;
                        com.Parameters.AddWithValue("@OperatorId", OperatorId);
                        con.Open();
                        using (SqlDataReader dbReader = com.ExecuteReader())
                        {
                            try
                            {
                                if (dbReader.HasRows)
                                {
                                    while (dbReader.Read())
                                    {
                                        userColl.Add(FillDataRecord(dbReader));
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                dbReader.Close();
                                throw ex;
                            }
                            dbReader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    con.Close();
                    throw ex;
                }
                con.Close();
            }
            return userColl;
        }

        /// <summary>
        /// Calls sp_getlabbyoperator and returns all of its result sets in one DataSet, following
        /// the same open, Fill and close steps as the other DataSet readers.
        /// </summary>
        public static DataSet GetAllEventsByOperatorId_ByLabId(string operatorId)
        {
            DataSet ds;
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand com = new SqlCommand("sp_getlabbyoperator", con))
                    {
                        com.CommandType = CommandType.StoredProcedure;
                        com.Parameters.AddWithValue("@OperatorId", operatorId);
                        con.Open();
                        SqlDataAdapter ad = new SqlDataAdapter(com);
                        ds = new DataSet();
                        ad.Fill(ds);
                    }
                }
                catch (Exception ex)
                {
                    con.Close();
                    throw ex;
                }
                con.Close();
            }
            return ds;

        }


    



        /// <summary>
        /// Get all user list as per event id and labid
        /// </summary>
        /// <param name="EventId"></param>
        /// <param name="LabId"></param>
        /// <returns></returns>
        public static DataTable GetAlluserbyEventId(string EventId, string LabId)
        {
            // Sends the same @EventId as the one-argument overload and also sends @LabId, all to
            // sp_selectuserbyeventid.
            DataTable dt;
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand com = new SqlCommand("sp_selectuserbyeventid", con))
                    {
                        com.CommandType = CommandType.StoredProcedure;
                        com.Parameters.AddWithValue("@EventId", EventId);
                        com.Parameters.AddWithValue("@LabId", LabId);
                        con.Open();
                        SqlDataAdapter ad = new SqlDataAdapter(com);
                        dt = new DataTable();
                        ad.Fill(dt);
                    }
                }
                catch (Exception ex)
                {
                    con.Close();
                    throw ex;
                }
                con.Close();
            }
            return dt;
        }
    

        public static DataTable GetAlluserbyDate(string from, string to,string labid)
        {
            DataTable dt;
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand com = new SqlCommand("sp_selectUserByDate", con))
                    {
                        com.CommandType = CommandType.StoredProcedure;
                        com.Parameters.AddWithValue("@from", from);
                        com.Parameters.AddWithValue("@to", to);
                        com.Parameters.AddWithValue("@Labid", labid);
                        con.Open();
                        SqlDataAdapter ad = new SqlDataAdapter(com);
                        dt = new DataTable();
                        ad.Fill(dt);
                    }
                }
                catch (Exception ex)
                {
                    con.Close();
                    throw ex;
                }
                con.Close();
            }
            return dt;
        }

        public static DataTable GetAllEventuserbyDate(string fromDate, string todate, string EventId)
        {
            DataTable dt;
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand com = new SqlCommand("sp_selectEventUserByDate", con))
                    {
                        com.CommandType = CommandType.StoredProcedure;
                        com.Parameters.AddWithValue("@from", fromDate);
                        com.Parameters.AddWithValue("@to", todate);
                        com.Parameters.AddWithValue("@EventId", EventId);
                        con.Open();
                        SqlDataAdapter ad = new SqlDataAdapter(com);
                        dt = new DataTable();
                        ad.Fill(dt);
                    }
                }
                catch (Exception ex)
                {
                    con.Close();
                    throw ex;
                }
                con.Close();
            }
            return dt;
        }
     



    }
}
