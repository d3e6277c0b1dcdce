/*
 * Replaces operator logo records and reads the current logo back; it also loads report header and
 * footer data for a lab. InsertOperatorLogo first runs DeleteLogo, a parameterless delete
 * procedure, and then writes the new logo. GetOperatorLogo maps rows through FillDataRecord and
 * keeps the last one. GetReportLogo is independent of the rest and fills a DataSet with whatever
 * result sets its procedure returns. Every method opens its own connection, so the delete and the
 * insert run on two connections with no transaction joining them.
 */
using System;
using System.Text;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using dorreVex.BO;

namespace dorreVex.DB
{
    public class OperatorLogoDB
    {
        /// <summary>
        /// Order matters here. DeleteLogo finishes on its own connection before the insert starts.
        /// If DeleteLogo throws, the insert never runs. If the insert throws afterwards, nothing
        /// here restores the deleted records. Returns true for a row count of zero or more and
        /// false for -1.
        /// </summary>
        public static bool InsertOperatorLogo(OperatorLogo _logo)
        {
            bool retVal = false;
            DeleteLogo();
            using (SqlConnection dbConn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spInsertOrUpdateLogos", dbConn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        // These parameter names must match the names the procedure declares, since
                        // stored-procedure parameters bind by name rather than by position.
                        cmd.Parameters.AddWithValue("@pkey", _logo.pkey);
                        cmd.Parameters.AddWithValue("@Logo", _logo.Logo);
                        cmd.Parameters.AddWithValue("@RequestDate", _logo.RequestDate);
                        dbConn.Open();
                        try
                        {
                            if (cmd.ExecuteNonQuery() >= 0)
                                retVal = true;
                        }
                        catch (Exception ex)
                        {
                            dbConn.Close();
                            throw ex;  
                        }
                    }
                    dbConn.Close();
                    return retVal;
                }
                catch (Exception ex)
                {
                    dbConn.Close();
                    throw ex;  
                }

                
            }
        }

        /// <summary>
        /// No key is passed, so which records are removed is decided by spDeleteLogoRecords alone,
        /// not by the logo about to be inserted. Its exceptions propagate out through
        /// InsertOperatorLogo.
        /// </summary>
        private static void DeleteLogo()
        {
            using (SqlConnection dbConn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spDeleteLogoRecords", dbConn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        dbConn.Open();
                        try
                        {
                            cmd.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            dbConn.Close();
                            throw ex;
                        }
                    }
                    dbConn.Close();
                }
                catch (Exception ex)
                {
                    dbConn.Close();
                    throw ex; 
                }
            }
        }

        /// <summary>
        /// Reads through spSelectLogoRecords and returns the last row mapped, or null when the
        /// procedure returns no rows.
        /// </summary>
        public static OperatorLogo GetOperatorLogo()
        {
            OperatorLogo _logo = null;
            using (SqlConnection dbConn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spSelectLogoRecords", dbConn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        dbConn.Open();
                        using (SqlDataReader dbRecord = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (dbRecord.HasRows)
                                {
                                    while (dbRecord.Read())
                                    {
                                        _logo = FillDataRecord(dbRecord);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                dbRecord.Close();
                                throw ex;
                            }
                            dbRecord.Close();
                        }
                        
                    }
                }
                catch (Exception ex)
                {
                    dbConn.Close();
                    throw ex; 
                }
                dbConn.Close();
            }
            return _logo;
        }

        /// <summary>
        /// pkey is read outside any try, so a missing pkey column or a NULL pkey throws. The
        /// caller's catch then rethrows, and the whole lookup fails. Logo and RequestDate are
        /// optional: a missing column, a NULL or a different SQL type leaves them at their
        /// defaults.
        /// </summary>
        private static OperatorLogo FillDataRecord(IDataRecord dbRecord)
        {
            OperatorLogo _logo = new OperatorLogo();
            _logo.pkey = dbRecord.GetString(dbRecord.GetOrdinal("pkey"));
            try { _logo.Logo = dbRecord.GetString(dbRecord.GetOrdinal("Logo")); }
            catch (Exception ex) { }
            try { _logo.RequestDate = dbRecord.GetDateTime(dbRecord.GetOrdinal("RequestDate")); }
            catch (Exception ex) { }
            return _logo;
        }

        /// <summary>
        /// Fill runs the command and adds one DataTable per result set, so the caller gets an empty
        /// DataSet, never null, when nothing comes back. Because the connection was opened before
        /// Fill, Fill leaves it open, and the Close and the using block shut it afterwards.
        /// </summary>
        public static DataSet GetReportLogo(string labid)
        {
            DataSet ds = new DataSet();
            using (SqlConnection dbConn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand dbCmd = new SqlCommand("sproc_GetReportheaderfooterbyLabid", dbConn))
                    {
                        dbCmd.CommandType = CommandType.StoredProcedure;
                        dbCmd.Parameters.AddWithValue("@labid", labid);
                        dbConn.Open();
                        SqlDataAdapter dbAdpt = new SqlDataAdapter(dbCmd);
                        dbAdpt.Fill(ds);
                    }
                }
                catch (Exception ex)
                {
                    dbConn.Close();
                    throw ex; 
                }
                dbConn.Close();
            }
            return ds;
        }
    }
}
