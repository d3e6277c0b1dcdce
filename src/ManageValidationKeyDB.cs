/*
 * Writes a mobile number's validation key and reads it back either by mobile number or by Pid.
 * Both lookups map their rows through the private FillDataRecord and return null when the
 * procedure yields no rows. Failures are never turned into a false or null result: each catch in
 * the public methods closes the reader or connection and rethrows to the caller.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using dorreVex.BO ;
using System.Web.Security ;
using System.Web.UI ;
namespace dorreVex.DB
{
    /// <summary>
    /// Data access for phone validation keys; every call opens its own connection from the
    /// "dorrevexlayer" connection string and runs a stored procedure.
    /// </summary>
    public class ManageValidationKeyDB
    {
        /// <summary>
        /// Sends MobileNo and ValidationKey to spInsertOrUpdateValidationKey, and this method does
        /// no existence check of its own. It returns true when ExecuteNonQuery reports zero or more
        /// affected rows. ADO.NET reports -1 when no row count is available, which gives false
        /// without any exception.
        /// </summary>
        public static bool InsertOrUpdateValidationKey(ManageValidationKey _Vkey)
        {
            bool retVal = false;
            // The connection string lookup sits outside the try, so a missing "dorrevexlayer"
            // entry throws a NullReferenceException straight to the caller before any catch here
            // runs.
            using (SqlConnection dbConn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
               

                try
                {
                    using (SqlCommand cmd = new SqlCommand("spInsertOrUpdateValidationKey", dbConn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        // A property that is null rather than DBNull.Value makes SqlClient treat
                        // the parameter as not supplied, so the procedure's default applies or the
                        // call fails.
                        cmd.Parameters.AddWithValue("@MobileNo", _Vkey.MobileNo);
                        cmd.Parameters.AddWithValue("@ValidationKey", _Vkey.ValidationKey);

                        dbConn.Open();
                        try
                        {
                            if (cmd.ExecuteNonQuery() >= 0)
                                retVal = true;
                        }
                        catch (Exception ex)
                        {                           
                            // The connection is closed before rethrowing. Calling Close again on a
                            // closed connection has no further effect, and the using block
                            // disposes it afterwards as well.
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
        /// Runs spGetValidationKeyByPid and keeps only the last row read, because each row
        /// overwrites _Vkey. If two rows come back, the second one is returned. With no rows the
        /// result stays null.
        /// </summary>
        public static ManageValidationKey GetValidationKeyByPid(string Pid)
        {
            ManageValidationKey _Vkey = null;
            using (SqlConnection dbConn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
               

                try
                {
                    using (SqlCommand cmd = new SqlCommand("spGetValidationKeyByPid", dbConn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Pid", Pid);
                        dbConn.Open();

                        // The reader holds the connection busy, so it is closed, both explicitly
                        // and by its using block, before the connection itself is closed.
                        using (SqlDataReader dbRecord = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (dbRecord.HasRows)
                                {
                                    while (dbRecord.Read())
                                    {
                                        _Vkey = FillDataRecord(dbRecord);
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
            return _Vkey;
        }

        /// <summary>
        /// Maps one row onto a new ManageValidationKey, reading each column in its own try.
        /// GetOrdinal throws for a missing column, and GetString throws for NULL or for a
        /// non-string column. Any of these failures leaves only that property at its default, and
        /// the row is still returned.
        /// </summary>
        private static ManageValidationKey FillDataRecord(IDataRecord dbRecord)
        {
            ManageValidationKey _Vkey = new ManageValidationKey();

            try
            {
                _Vkey.MobileNo = dbRecord.GetString(dbRecord.GetOrdinal("MobileNo"));
            }
            catch (Exception ex)
            { }
            try
            {
                _Vkey.ValidationKey = dbRecord.GetString(dbRecord.GetOrdinal("ValidationKey"));
            }
            catch (Exception ex)
            { }

            return _Vkey;

        }

        /// <summary>
        /// Works like the Pid lookup but is keyed by mobile number through
        /// spGetValidationKeyByMobileNo. No rows gives null, and several rows give the last one.
        /// </summary>
        public static ManageValidationKey GetValidationKeyByMobileNo(string MobileNo)
        {
            ManageValidationKey _Vkey = null;
            using (SqlConnection dbConn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {


                try
                {
                    using (SqlCommand cmd = new SqlCommand("spGetValidationKeyByMobileNo", dbConn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@MobileNo", MobileNo);
                        dbConn.Open();

                        using (SqlDataReader dbRecord = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (dbRecord.HasRows)
                                {
                                    while (dbRecord.Read())
                                    {
                                        _Vkey = FillDataRecord(dbRecord);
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
            return _Vkey;
        }
    }
}
