/*
 * Reads and writes e-mailed test samples, the stored mail account, and per-device test count,
 * comparison, credit and control-status reports. The write methods open the connection, call
 * ExecuteNonQuery, and rethrow any failure after closing. The DataTable report methods hand the
 * command to a SqlDataAdapter and swallow every exception, so callers get an empty table instead
 * of an error. The two object-returning readers stream rows through FillDataRecord, which maps
 * whichever known columns a result set carries onto ReadEmail and leaves the rest at their
 * defaults.
 */
using System;
using System.Text;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using dorreVex.BO;
using dorreVex.BO.Collection;

namespace dorreVex.DB
{
    /// <summary>
    /// Data access for e-mailed test samples, the mail account used to read them, and per-device
    /// test count, credit and control-status reports. Every call opens its own connection from the
    /// "dorrevexlayer" connection string and runs one stored procedure.
    /// </summary>
    public class ReadEmailDB
    {
        /// <summary>
        /// Sends one ReadEmail to spInsertOrUpdateEmailDetails and passes isNew through unchanged,
        /// so the procedure chooses between insert and update. The method returns true only when
        /// ExecuteNonQuery reports a count of zero or more. A procedure running with SET NOCOUNT ON
        /// reports -1, and the method then returns false even though the call ran. A null argument,
        /// or a null sample or deviceId failing on Trim, is raised inside the try and rethrown to
        /// the caller.
        /// </summary>
        public static bool InsertOrUpdateEmailSamples(ReadEmail _readmail, int isNew)
        {
            bool _flag = false;
            using (SqlConnection con=new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spInsertOrUpdateEmailDetails", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@IsNew", isNew);
                        // Surrounding whitespace is stripped from sample and device id. With
                        // CommandType.StoredProcedure the parameters bind by name, so these names
                        // must match the ones the procedure declares.
                        cmd.Parameters.AddWithValue("@sample", _readmail.sample.Trim());
                        cmd.Parameters.AddWithValue("@devideId", _readmail.deviceId.Trim());
                        cmd.Parameters.AddWithValue("@date", _readmail.date);
                        cmd.Parameters.AddWithValue("@testCount", _readmail.testCount);
                        cmd.Parameters.AddWithValue("@IsCalculated", _readmail.IsCalculated);
                        // The connection is opened only after every parameter is set, so a null
                        // field throws before any connection is taken.
                        con.Open();
                        try
                        {
                            if (cmd.ExecuteNonQuery() >= 0)
                            {
                                _flag = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The outer catch and the using block close the connection again.
                            // Closing an already closed SqlConnection has no further effect.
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

            return _flag;
        }

        /// <summary>
        /// Builds a ReadEmail from the current row, reading each known column in its own try block.
        /// GetOrdinal throws when the result set lacks a column, and the typed getters throw on
        /// NULL or on a mismatched type, so that column is skipped and keeps its default. This lets
        /// one mapper serve procedures that return different column sets. For example, a row with
        /// only UsedCredit and TestCount fills those two and leaves sample, label, value, date,
        /// email and password unset.
        /// </summary>
        private static ReadEmail FillDataRecord(IDataRecord dbRecord)
        {
            ReadEmail _readEmail = new ReadEmail();
            try
            {
                _readEmail.sample = dbRecord.GetString(dbRecord.GetOrdinal("sample"));
            }
            catch (Exception) { }
            try
            {
                _readEmail.label = dbRecord.GetString(dbRecord.GetOrdinal("label"));
            }
            catch (Exception) { }
            try
            {
                _readEmail.value = dbRecord.GetString(dbRecord.GetOrdinal("value"));
            }
            catch (Exception) { }
            try
            {
                // The date property is read from the column named testdate, not date.
                _readEmail.date = dbRecord.GetDateTime(dbRecord.GetOrdinal("testdate"));
            }
            catch (Exception) { }
            try
            {
                _readEmail.email= dbRecord.GetString(dbRecord.GetOrdinal("email"));
            }
            catch (Exception) { }
            try
            {
                _readEmail.password = dbRecord.GetString(dbRecord.GetOrdinal("password"));
            }
            catch (Exception) { }
            try
            {
                // UsedCredit must come back as a SQL decimal or numeric for GetDecimal; a float or
                // int column throws here and leaves UsedCredit unset.
                _readEmail.UsedCredit = dbRecord.GetDecimal(dbRecord.GetOrdinal("UsedCredit"));
            }
            catch (Exception) { }
            try
            {
                // TestCount must be a SQL int for GetInt32; a bigint or decimal column throws and
                // leaves testCount at its default.
                _readEmail.testCount = dbRecord.GetInt32(dbRecord.GetOrdinal("TestCount"));
            }
            catch (Exception) { }
            return _readEmail;
        }

        /// <summary>
        /// Returns the rows of spGetDeviceControlStatusBtDeviceID for one device.
        /// SqlDataAdapter.Fill opens the closed connection itself and closes it afterwards, which
        /// is why there is no explicit Open. Any exception, including a null deviceid failing on
        /// Trim, is swallowed and the table comes back empty.
        /// </summary>
        public static System.Data.DataTable getDeviceControlStatusByDeviceId(string deviceid)
        {
            System.Data.DataTable _dt = new System.Data.DataTable();
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spGetDeviceControlStatusBtDeviceID", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@DeviceID", deviceid.Trim());
                        System.Data.SqlClient.SqlDataAdapter adt = new System.Data.SqlClient.SqlDataAdapter(cmd);
                        adt.Fill(_dt);
                    }
                    
                }
                catch
                {
                }
                return _dt;
            }

        }

        /// <summary>
        /// Stores the mail account address and password through insertOrUpdateEmailAdd, passing
        /// both as given without trimming. The result follows the same rule as
        /// InsertOrUpdateEmailSamples: true on a reported count of zero or more, false on -1, and
        /// failures are rethrown.
        /// </summary>
        public static bool insertOrUpdateEmailAdd(string email, string password)
        {
            bool _flag = false;
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("insertOrUpdateEmailAdd", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@email", email);
                        cmd.Parameters.AddWithValue("@password", password);
                        con.Open();
                        try
                        {
                            if (cmd.ExecuteNonQuery() >= 0)
                            {
                                _flag = true;
                            }
                        }
                        catch (Exception ex)
                        {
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

            return _flag;
        }

        /// <summary>
        /// Reads the stored mail account rows without parameters. The table is empty both when the
        /// procedure returns nothing and when an error occurs, so callers cannot tell the two
        /// apart.
        /// </summary>
        public static System.Data.DataTable getEmailAddress()
        {
            System.Data.DataTable _dt = new System.Data.DataTable();
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("getEmailAddress", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        System.Data.SqlClient.SqlDataAdapter adt = new System.Data.SqlClient.SqlDataAdapter(cmd);
                        adt.Fill(_dt);
                    }
                    
                }
                catch
                {
                }
                return _dt;
            }

        }

        /// <summary>
        /// The date is sent as an untrimmed string, so its format must be one the procedure or SQL
        /// Server can convert. deviceID is trimmed, and a null deviceID throws inside the try and
        /// yields an empty table.
        /// </summary>
        public static System.Data.DataTable getTestCountByDate(string deviceID, string date)
        {
            System.Data.DataTable _dt = new System.Data.DataTable();
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("getTestCountByDate", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@date", date);
                        cmd.Parameters.AddWithValue("@DeviceId", deviceID.Trim());
                        System.Data.SqlClient.SqlDataAdapter adt = new System.Data.SqlClient.SqlDataAdapter(cmd);
                        adt.Fill(_dt);
                    }

                }
                catch
                {
                }
                return _dt;
            }

        }

        /// <summary>
        /// The month is passed as an untrimmed string and converted on the server side. As in
        /// getTestCountByDate, any failure gives an empty table.
        /// </summary>
        public static System.Data.DataTable getTestCountByMonth(string deviceID, string month)
        {
            System.Data.DataTable _dt = new System.Data.DataTable();
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("getTestCountByMonth", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@month", month);
                        cmd.Parameters.AddWithValue("@DeviceId", deviceID.Trim());
                        System.Data.SqlClient.SqlDataAdapter adt = new System.Data.SqlClient.SqlDataAdapter(cmd);
                        adt.Fill(_dt);
                    }

                }
                catch
                {
                }
                return _dt;
            }

        }
        /// <summary>
        /// Same adapter pattern as getDeviceControlStatusByDeviceId, running
        /// CompareResultsByDeviceID for one trimmed device id.
        /// </summary>
        public static System.Data.DataTable CompareResultsByDeviceID(string deviceid)
        {
            System.Data.DataTable _dt = new System.Data.DataTable();
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("CompareResultsByDeviceID", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@DeviceID", deviceid.Trim());
                        System.Data.SqlClient.SqlDataAdapter adt = new System.Data.SqlClient.SqlDataAdapter(cmd);
                        adt.Fill(_dt);
                    }

                }
                catch
                {
                }
                return _dt;
            }

        }

        /// <summary>
        /// Both arguments are trimmed, so a null month, like a null deviceid, ends in the swallowed
        /// exception and an empty table.
        /// </summary>
        public static System.Data.DataTable CompareResultsByMonth(string deviceid, string month)
        {
            System.Data.DataTable _dt = new System.Data.DataTable();
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("CompareResultsByMonth", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@DeviceID", deviceid.Trim());
                        cmd.Parameters.AddWithValue("@month", month.Trim());
                        System.Data.SqlClient.SqlDataAdapter adt = new System.Data.SqlClient.SqlDataAdapter(cmd);
                        adt.Fill(_dt);
                    }

                }
                catch
                {
                }
                return _dt;
            }

        }

        public static System.Data.DataTable getTestCountByToFromDate(string deviceID, string toDate, string fromDate)
        {
            System.Data.DataTable _dt = new System.Data.DataTable();
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("CompareResultsByDate", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@DeviceID", deviceID.Trim());
                        cmd.Parameters.AddWithValue("@toDate", toDate.Trim());
                        cmd.Parameters.AddWithValue("@fromDate", fromDate.Trim());
                        System.Data.SqlClient.SqlDataAdapter adt = new System.Data.SqlClient.SqlDataAdapter(cmd);
                        adt.Fill(_dt);
                    }

                }
                catch
                {
                }
                return _dt;
            }

        }

        /// <summary>
        /// Reads GetUsedCreditDetails with a DataReader and maps rows through FillDataRecord. Each
        /// row replaces the previous result, so with several rows only the last is returned; with
        /// none, the freshly constructed ReadEmail comes back unchanged. Unlike the DataTable
        /// readers, failures here are rethrown after the reader and connection are closed.
        /// </summary>
        public static ReadEmail getUsedCreditDetailsByDeviceId(string deviceid)
        {
            ReadEmail _readEmail = new ReadEmail();

            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetUsedCreditDetails", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@DeviceID", deviceid.Trim());
                        con.Open();
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (reader.HasRows)
                                {
                                    while (reader.Read())
                                    {
                                        // The object is replaced rather than merged, so a column
                                        // missing from the last row is not carried over from an
                                        // earlier row.
                                        _readEmail = FillDataRecord(reader);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // The reader is closed before rethrowing; the outer catch then
                                // closes the connection.
                                reader.Close();
                                throw ex;
                            }
                            reader.Close();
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
            return _readEmail;
        }

        /// <summary>
        /// Adapter-based like the other report methods, running spgetDeviceTestDetailsAfterTopup.
        /// Any failure, including a null deviceid, gives an empty table.
        /// </summary>
        public static System.Data.DataTable getDeviceTestDetailsAfterTopup(string deviceid)
        {
            System.Data.DataTable _dt = new System.Data.DataTable();
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spgetDeviceTestDetailsAfterTopup", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@DeviceID", deviceid.Trim());
                        System.Data.SqlClient.SqlDataAdapter adt = new System.Data.SqlClient.SqlDataAdapter(cmd);
                        adt.Fill(_dt);
                    }

                }
                catch
                {
                }
                return _dt;
            }

        }

        /// <summary>
        /// Returns one ReadEmail per row of GetDateWiseTestBySampleId, in the order the procedure
        /// returns them, or an empty collection when there are none. device and sample are passed
        /// without trimming, unlike the device ids in the other methods here, so surrounding
        /// whitespace reaches the procedure.
        /// </summary>
        public static ReadEmailCollection GetDateWiseTestBySampleId(string device,string sample)
        {
            ReadEmailCollection _readEmailCol = new ReadEmailCollection();

            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetDateWiseTestBySampleId", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@sample", sample);
                        cmd.Parameters.AddWithValue("@device", device);
                        con.Open();
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (reader.HasRows)
                                {
                                    while (reader.Read())
                                    {
                                        // FillDataRecord creates a new object for each row, so
                                        // every entry in the collection is a separate instance.
                                        _readEmailCol.Add(FillDataRecord(reader));
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                reader.Close();
                                throw ex;
                            }
                            reader.Close();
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
            return _readEmailCol;
        }

    }
}
