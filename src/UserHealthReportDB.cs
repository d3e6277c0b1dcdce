/*
 * Reads and writes a user's health sample readings through two SQL Server stored procedures, using
 * the connection string named dorrevexlayer from configuration. InsertOrUpdateHealthReportData
 * sends one UserHealthReport as procedure parameters and reports whether the call ran.
 * GetHealthReportBuUserId runs a query procedure and turns each returned row into a
 * UserHealthReport through FillDataRecord, collecting the results in a UserHealthReportCollection.
 * Each public method opens and disposes its own connection, and database errors are rethrown to
 * the caller after the connection is closed.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using dorreVex.BO;
using System.Configuration;
using System.Data;

namespace dorreVex.DB
{
    public class UserHealthReportDB
    {
        #region "Generic FIll Method"

        /// <summary>
        /// Maps the current reader row to a new UserHealthReport. HSFullName is read outside any
        /// try, so if that column is absent or NULL the exception escapes and stops the caller's
        /// read loop. Each other column sits in its own try, so a missing column, a NULL or a type
        /// mismatch just leaves that property as the new object holds it, and mapping goes on to
        /// the next column.
        /// </summary>
        private static UserHealthReport FillDataRecord(IDataRecord dbRecord)
        {
            UserHealthReport Userhealth = new UserHealthReport();

            Userhealth.HSFullName = dbRecord.GetString(dbRecord.GetOrdinal("HSFullName"));
            try
            {
                Userhealth.HealthSample = dbRecord.GetString(dbRecord.GetOrdinal("HealthSample"));
            }
            catch (Exception ex) { }
            try
            {
                Userhealth.HighLimit = dbRecord.GetString(dbRecord.GetOrdinal("HighLimit"));
            }
            catch (Exception ex)
            { }
            try
            {
                Userhealth.LowLimit = dbRecord.GetString(dbRecord.GetOrdinal("LowLimit"));
            }
            catch (Exception ex)
            { }
            try
            {
                Userhealth.Values = dbRecord.GetString(dbRecord.GetOrdinal("Values"));
            }
            catch (Exception ex)
            {
            }
            try
            {
                // RequestDate has to come back as a SQL date type; any other type throws inside
                // GetDateTime and is swallowed, leaving the property unset.
                Userhealth.RequestDate = dbRecord.GetDateTime(dbRecord.GetOrdinal("RequestDate"));
            }
            catch (Exception ex)
            {
            }
            try
            {
                Userhealth.unit = dbRecord.GetString(dbRecord.GetOrdinal("unit"));
            }
            catch (Exception ex)
            {            }

            return Userhealth;
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// insert healthReport data into database
        /// </summary>
        /// <param name="_userhealth"></param>
        /// <returns></returns>
        public static bool InsertOrUpdateHealthReportData(UserHealthReport _userhealth)
        {
            bool IsSubmitted = false;
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {

                    using (SqlCommand cmd = new SqlCommand("spInsertOrUpDatePatinetHealthSampleData", connection))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        // AddWithValue with a null property value leaves the parameter unset, so
                        // the procedure would see it as missing: null strings go as NULL.
                        cmd.Parameters.AddWithValue("@pkey", (object)_userhealth.pkey ?? DBNull.Value);
                        cmd.Parameters.AddWithValue("@fkHealthSample", (object)_userhealth.HealthSample ?? DBNull.Value);
                        cmd.Parameters.AddWithValue("@Pid", (object)_userhealth.pid ?? DBNull.Value);
                        cmd.Parameters.AddWithValue("@Values", (object)_userhealth.Values ?? DBNull.Value);
                        // RequestDate is bound as it stands, with none of the DBNull substitution
                        // used for the string fields above.
                        cmd.Parameters.AddWithValue("@RequestDate", _userhealth.RequestDate);

                        connection.Open();
                        try
                        {
                            // ExecuteNonQuery returns the affected row count, so any count
                            // including 0 marks the call as submitted. ADO.NET reports -1 when no
                            // count is available, for example with NOCOUNT on in the procedure,
                            // and then the method returns false.
                            if (cmd.ExecuteNonQuery() >= 0)
                            {
                                IsSubmitted = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            connection.Close();
                            throw ex;
                        }
                    }
                    connection.Close();
                }
                catch (Exception ex)
                {
                    connection.Close();
                    throw ex;
                }
            }

            return IsSubmitted;
        }

        /// <summary>
        /// getting healthReport by userId
        /// </summary>
        /// <param name="_userid"></param>
        /// <returns></returns>
        public static UserHealthReportCollection GetHealthReportBuUserId(string _userid)
        {
            // The collection starts empty and is returned even when the procedure yields no rows,
            // so callers get an empty collection and never null.
            UserHealthReportCollection UserHealthReportCollection = new UserHealthReportCollection();
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("sp_getUserHealthSample", connection))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        // The user id is bound to the procedure's @pkey parameter.
                        cmd.Parameters.AddWithValue("@pkey", _userid);
                        connection.Open();
                        using (SqlDataReader DataReader = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (DataReader.HasRows)
                                {
                                    // Each row becomes one collection entry, in the order the
                                    // procedure returns the rows.
                                    while (DataReader.Read())
                                    {
                                        UserHealthReportCollection.Add(FillDataRecord(DataReader));
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                DataReader.Close();
                                throw ex;
                            }
                            DataReader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    connection.Close();
                    throw ex;
                }
                connection.Close();
            }
            return UserHealthReportCollection;
        }
        #endregion
    }
}
