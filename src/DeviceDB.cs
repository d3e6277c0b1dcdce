/*
 * Reads and writes device records through SQL Server stored procedures. The write methods bind
 * Device properties to named parameters and report success as a bool. The read methods return
 * results in one of two ways: they pass rows through the shared FillDataRecord mapper into a
 * DeviceCollection or a single Device, or they let a SqlDataAdapter fill a DataSet or DataTable
 * and return it unchanged. Every method that returns a DataTable swallows all exceptions and
 * returns the table as it stands. Every other method closes the connection and rethrows.
 */
using System;
using System.Text;
using dorreVex.BO;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;
using dorreVex.BO.Collection;

namespace dorreVex.DB
{
    /// <summary>
    /// Static data access for devices. Every method opens its own connection from the
    /// "dorrevexlayer" connection string and runs one stored procedure, so no state is kept between
    /// calls.
    /// </summary>
    public class DeviceDB
    {
        /// <summary>
        /// Sends the Isnew flag and every Device field the procedure accepts to
        /// spInsertOrUpdateDeviceDetails. What the flag changes is decided inside the procedure.
        /// Returns true when the call reports a row count. Any database exception reaches the
        /// caller after the connection is closed.
        /// </summary>
        public static bool InsertOrUpdateEvent(Device _device, int Isnew)
        {
            // Stays false unless ExecuteNonQuery returns without throwing and with a non-negative
            // count.
            bool _result = false;
            // The connection string is looked up on every call. If the dorrevexlayer entry is
            // missing, ConnectionStrings returns null and NullReferenceException is thrown here,
            // before any try block runs.
            using (SqlConnection oConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand oCommand = new SqlCommand("spInsertOrUpdateDeviceDetails", oConnection))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;
                        // A null _device throws NullReferenceException here, before the connection
                        // is opened. The outer catch then closes the still-closed connection,
                        // which does nothing, and rethrows. Isnew goes as an int; each other value
                        // takes its type from the Device property. labName, isRunning, CalDate and
                        // Status, which FillDataRecord reads back, are not sent. isRunning is
                        // written by ChangeDeviceStatus instead.
                        oCommand.Parameters.AddWithValue("@Pkey", _device.pkey);
                        oCommand.Parameters.AddWithValue("@Description", _device.desc);
                        oCommand.Parameters.AddWithValue("@deviceID", _device.deviceId);
                        oCommand.Parameters.AddWithValue("@date", _device.date);
                        oCommand.Parameters.AddWithValue("@mobile", _device.mobile);
                        oCommand.Parameters.AddWithValue("@email", _device.Email);
                        oCommand.Parameters.AddWithValue("@address", _device.address);
                        oCommand.Parameters.AddWithValue("@organization", _device.organization);
                        oCommand.Parameters.AddWithValue("@mobilelab", _device.mobileLab);
                        oCommand.Parameters.AddWithValue("@IsNew", Isnew);

                        oConnection.Open();
                        try
                        {
                            // ExecuteNonQuery returns the number of affected rows, or -1 when SQL
                            // Server reports no count (for example under SET NOCOUNT ON). A result
                            // of 0 therefore still counts as success, while -1 leaves the result
                            // false with no exception.
                            if (oCommand.ExecuteNonQuery() >= 0)
                                _result = true;
                        }
                        catch (Exception)
                        {
                            // The bare throw passes the exception to the outer catch, which calls
                            // Close a second time. Close on an already closed connection has no
                            // effect.
                            oConnection.Close();
                            throw;
                        }


                    }
                    // Reached only on success. The using block disposes the connection as well, so
                    // this Close and the disposal overlap.
                    oConnection.Close();
                }
                catch (Exception ex)
                {
                    oConnection.Close();
                    throw ex;
                }
            }
            // Reached only when no exception escaped, so false here means ExecuteNonQuery returned
            // -1.
            return _result;

        }

        /// <summary>
        /// Runs spGetAllDeviceDetails with no parameters and maps each returned row through
        /// FillDataRecord. The collection is created before the query, so an empty result gives an
        /// empty DeviceCollection, not null.
        /// </summary>
        public static DeviceCollection GetAllDevices()
        {
            DeviceCollection _colldevice = new DeviceCollection();
            using (SqlConnection oConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand oCommand = new SqlCommand("spGetAllDeviceDetails", oConnection))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;
                        oConnection.Open();
                        // The open reader keeps the connection busy until it is closed. That is
                        // why the reader is closed before the connection's own Close at the end of
                        // the method.
                        using (SqlDataReader oReader = oCommand.ExecuteReader())
                        {
                            try
                            {
                                // HasRows only skips the loop for an empty result. Read would
                                // return false on its first call anyway, so both paths end with
                                // the same empty collection.
                                if (oReader.HasRows)
                                {

                                    while (oReader.Read())
                                    {
                                        // FillDataRecord builds a new Device for each row, so
                                        // every entry is a separate object even when two rows
                                        // share a deviceId.
                                        _colldevice.Add(FillDataRecord(oReader));
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // Closes the reader and rethrows, so the outer catch still
                                // receives the exception and closes the connection.
                                oReader.Close();
                                throw;
                            }
                            oReader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    oConnection.Close();
                    throw ex;
                }
                oConnection.Close();
            }
            return _colldevice;
        }

        public static DeviceCollection GetAllDevicesByDeviceID(string DeviceID)
        {
            DeviceCollection _colldevice = new DeviceCollection();
            using (SqlConnection oConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand oCommand = new SqlCommand("spGetAllDeviceDetailsFromDeviceID", oConnection))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;
                        // The value goes through unchanged. It is neither trimmed nor checked for
                        // empty, unlike the optional parameters elsewhere in this class.
                        oCommand.Parameters.AddWithValue("@WhereCluse", DeviceID);
                        oConnection.Open();
                        using (SqlDataReader oReader = oCommand.ExecuteReader())
                        {
                            try
                            {
                                if (oReader.HasRows)
                                {

                                    while (oReader.Read())
                                    {
                                        _colldevice.Add(FillDataRecord(oReader));
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                oReader.Close();
                                throw;
                            }
                            oReader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    oConnection.Close();
                    throw ex;
                }
                oConnection.Close();
            }
            return _colldevice;

        }

        /// <summary>
        /// Fetches devices for one user key through GetGetAllDeviceDetailsByUserID, optionally
        /// narrowed to one device id. Rows are mapped through FillDataRecord just as in
        /// GetAllDevices.
        /// </summary>
        public static DeviceCollection GetGetAllDeviceDetailsByUserID(string UserIdPkey, string DeviceID)
        {
            DeviceCollection _colldevice = new DeviceCollection();
            using (SqlConnection oConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand oCommand = new SqlCommand("GetGetAllDeviceDetailsByUserID", oConnection))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;
                        oCommand.Parameters.AddWithValue("@Pkey", UserIdPkey);
                        // An empty DeviceID leaves @DeviceID off the command entirely, so the
                        // procedure runs without it. A null DeviceID is not equal to "", so it
                        // still takes the AddWithValue path.
                        if (DeviceID != "")
                        {
                            oCommand.Parameters.AddWithValue("@DeviceID", DeviceID);
                        }

                        oConnection.Open();
                        using (SqlDataReader oReader = oCommand.ExecuteReader())
                        {
                            try
                            {
                                if (oReader.HasRows)
                                {

                                    while (oReader.Read())
                                    {
                                        _colldevice.Add(FillDataRecord(oReader));
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                oReader.Close();
                                throw;
                            }
                            oReader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    oConnection.Close();
                    throw ex;
                }
                oConnection.Close();
            }
            return _colldevice;

        }

        /// <summary>
        /// Lists devices from spGetAllCalibrateDeviceDetails. FillDataRecord maps any TDATE and
        /// Status columns in the result to CalDate and Status.
        /// </summary>
        public static DeviceCollection GetAllCalibrateDevices()
        {
            DeviceCollection _colldevice = new DeviceCollection();
            using (SqlConnection oConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand oCommand = new SqlCommand("spGetAllCalibrateDeviceDetails", oConnection))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;
                        oConnection.Open();
                        using (SqlDataReader oReader = oCommand.ExecuteReader())
                        {
                            try
                            {
                                if (oReader.HasRows)
                                {

                                    while (oReader.Read())
                                    {
                                        _colldevice.Add(FillDataRecord(oReader));
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                oReader.Close();
                                throw;
                            }
                            oReader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    oConnection.Close();
                    throw ex;
                }
                oConnection.Close();
            }
            return _colldevice;

        }

        /// <summary>
        /// Maps the current reader row to a new Device. Each column is read in its own try block,
        /// so only that property stays at its default when a column is missing (GetOrdinal throws
        /// IndexOutOfRangeException), NULL (GetString throws SqlNullValueException) or of another
        /// type (InvalidCastException). The remaining columns are still read, so one mapper serves
        /// every procedure here, whatever columns it returns. For example, a row with pkey 'A1',
        /// Desc NULL and no labName column gives a Device with only pkey set among those three.
        /// </summary>
        private static Device FillDataRecord(IDataRecord dbRecord)
        {
            Device _device = new Device();
            try
            {
                // pkey is read as a string. If a procedure returned it as an int column, GetString
                // would throw InvalidCastException and pkey would stay unset.
                _device.pkey = dbRecord.GetString(dbRecord.GetOrdinal("pkey"));
            }
            catch (Exception)
            {
            }

            try
            {
                // SqlDataReader.GetOrdinal tries an exact name match first and then a
                // case-insensitive one, so a column returned as desc also fills this property.
                _device.desc = dbRecord.GetString(dbRecord.GetOrdinal("Desc"));
            }
            catch (Exception)
            {
            }

            try
            {
                _device.deviceId = dbRecord.GetString(dbRecord.GetOrdinal("DeviceID"));
            }
            catch (Exception)
            {
            }

            try
            {
                _device.Email = dbRecord.GetString(dbRecord.GetOrdinal("Email"));
            }
            catch (Exception)
            {
            }
            try
            {
                _device.mobileLab = dbRecord.GetString(dbRecord.GetOrdinal("mobileLab"));
            }
            catch (Exception)
            {
            }

            try
            {
                // The mobile property comes from a column named mobileno, while the insert sends
                // it as @mobile. A result that names the column mobile leaves the property unset.
                _device.mobile = dbRecord.GetString(dbRecord.GetOrdinal("mobileno"));
            }
            catch (Exception)
            {
            }
            try
            {
                // GetDateTime needs a date/time column. A date returned as text throws
                // InvalidCastException, and date keeps its default.
                _device.date = dbRecord.GetDateTime(dbRecord.GetOrdinal("date"));
            }
            catch (Exception)
            {
            }

            try
            {
                _device.organization = dbRecord.GetString(dbRecord.GetOrdinal("Organization"));
            }
            catch (Exception)
            {
            }

            try
            {
                // labName is only read back here; no method in this class sends it to the
                // database.
                _device.labName = dbRecord.GetString(dbRecord.GetOrdinal("labName"));
            }
            catch (Exception)
            {
            }

            try
            {
                _device.address = dbRecord.GetString(dbRecord.GetOrdinal("Address"));
            }
            catch (Exception)
            {
            }
            try
            {
                // isRunning must come back as a 32-bit int. A bit or bigint column fails the
                // GetInt32 cast and leaves isRunning at its default.
                _device.isRunning = dbRecord.GetInt32(dbRecord.GetOrdinal("isRunning"));
            }
            catch (Exception)
            {
            }

            try
            {
                // CalDate is read from a column named TDATE, not from a column matching the
                // property name.
                _device.CalDate = dbRecord.GetDateTime(dbRecord.GetOrdinal("TDATE"));
            }
            catch (Exception)
            {
            }
            try
            {
                _device.Status = dbRecord.GetString(dbRecord.GetOrdinal("Status"));
            }
            catch (Exception)
            {
            }
            // The returned Device is never null, even when every column failed to map. Callers
            // that test their result for null are really testing whether any row was read.
            return _device;
        }

        /// <summary>
        /// Sends only deviceId and isRunning from the given Device to spChangeDeviceStatus and
        /// ignores its other properties. Returns true when a row count is reported and false on -1.
        /// Database errors are rethrown.
        /// </summary>
        public static bool ChangeDeviceStatus(Device _device)
        {
            bool _result = false;
            using (SqlConnection oConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    // Unlike the other methods here, this one opens the connection before building
                    // the command. A failure to open goes straight to the outer catch.
                    oConnection.Open();
                    using (SqlCommand oCommand = new SqlCommand("spChangeDeviceStatus", oConnection))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;
                        oCommand.Parameters.AddWithValue("@DeviceId", _device.deviceId);
                        oCommand.Parameters.AddWithValue("@isRunning", _device.isRunning);
                        try
                        {
                            // Same rule as in InsertOrUpdateEvent: 0 affected rows still gives
                            // true, and only -1 gives false.
                            if (oCommand.ExecuteNonQuery() >= 0)
                            {
                                _result = true;
                            }

                        }
                        catch (Exception ex)
                        {
                            oConnection.Close();
                            throw ex;
                        }
                        oConnection.Close();
                    }
                }
                catch (Exception ex)
                {
                    oConnection.Close();
                    throw ex;
                }
                // The return sits inside the using block, so the connection is disposed on the way
                // out, after the result has been read.
                return _result;
            }
        }

        /// <summary>
        /// Looks up one device through spGetDeviceStatusBtDeviceID. Returns null when no row comes
        /// back. When there are several rows, each pass of the loop replaces _Device, so the last
        /// row is returned.
        /// </summary>
        public static dorreVex.BO.Device GetDeviceStatusByDeviceID(string deviceid)
        {
            Device _Device = null;
            using (SqlConnection oConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand oCommand = new SqlCommand("spGetDeviceStatusBtDeviceID", oConnection))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;

                        oCommand.Parameters.AddWithValue("@DeviceID", deviceid);
                        oConnection.Open();
                        using (SqlDataReader oReader = oCommand.ExecuteReader())
                        {
                            try
                            {
                                if (oReader.HasRows)
                                {

                                    while (oReader.Read())
                                    {
                                        _Device = FillDataRecord(oReader);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                oReader.Close();
                                throw;
                            }
                            oReader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    oConnection.Close();
                    throw ex;
                }
                oConnection.Close();
            }
            return _Device;
        }

        /// <summary>
        /// Same lookup as GetDeviceStatusByDeviceID, run against
        /// spGetDeviceControlStatusBtDeviceID: null when there is no row, otherwise the last row.
        /// Which Device properties get set depends on the columns this procedure returns.
        /// </summary>
        public static dorreVex.BO.Device getDeviceControlStatusByDeviceId(string deviceid)
        {
            Device _Device = null;
            using (SqlConnection oConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand oCommand = new SqlCommand("spGetDeviceControlStatusBtDeviceID", oConnection))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;

                        oCommand.Parameters.AddWithValue("@DeviceID", deviceid);
                        oConnection.Open();
                        using (SqlDataReader oReader = oCommand.ExecuteReader())
                        {
                            try
                            {
                                if (oReader.HasRows)
                                {

                                    while (oReader.Read())
                                    {
                                        _Device = FillDataRecord(oReader);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                oReader.Close();
                                throw;
                            }
                            oReader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    oConnection.Close();
                    throw ex;
                }
                oConnection.Close();
            }
            return _Device;
        }

        /// <summary>
        /// Reports whether GetDeviceByDeviceId returns any row, as the string "exists" or the empty
        /// string rather than a bool. The mapped Device is built only for that test and then
        /// discarded.
        /// </summary>
        public static string GetDeviceByDeviceId(string deviceid)
        {
            Device _Device = null;
            using (SqlConnection oConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand oCommand = new SqlCommand("GetDeviceByDeviceId", oConnection))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;

                        oCommand.Parameters.AddWithValue("@DeviceID", deviceid);
                        oConnection.Open();
                        using (SqlDataReader oReader = oCommand.ExecuteReader())
                        {
                            try
                            {
                                if (oReader.HasRows)
                                {

                                    while (oReader.Read())
                                    {
                                        _Device = FillDataRecord(oReader);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                oReader.Close();
                                throw;
                            }
                            oReader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    oConnection.Close();
                    throw ex;
                }
                oConnection.Close();
            }
            // _Device is non-null exactly when Read returned true at least once, because
            // FillDataRecord never returns null. For example, zero rows give "" and two rows give
            // "exists".
            if (_Device != null)
            {
                return "exists";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the raw result of GetDeviceDataByID as a DataSet, with one DataTable per result
        /// set the procedure produces. No Device mapping is done.
        /// </summary>
        public static DataSet GetDeviceDataByID(string deviceid)
        {
            DataSet ds = new DataSet();
            using (SqlConnection Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand Command = new SqlCommand("GetDeviceDataByID", Connection))
                    {
                        Command.CommandType = CommandType.StoredProcedure;

                        Command.Parameters.AddWithValue("@DeviceID", deviceid);
                        // The connection is never opened here: SqlDataAdapter.Fill opens a closed
                        // connection for the call and closes it again afterwards. The command
                        // keeps the default 30-second timeout.
                        SqlDataAdapter da = new SqlDataAdapter(Command);
                        da.Fill(ds);
                    }
                }
                catch (Exception ex)
                {
                    Connection.Close();
                    throw ex;
                }
                Connection.Close();
            }
            return ds;
        }

        /// <summary>
        /// Same call as GetDeviceDataByID, made against GetDeviceDataByIDvr1; the only other
        /// difference is the timeout.
        /// </summary>
        public static DataSet GetDeviceDataByIDvr1(string deviceid)
        {
            DataSet ds = new DataSet();
            using (SqlConnection Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand Command = new SqlCommand("GetDeviceDataByIDvr1", Connection))
                    {
                        // A CommandTimeout of 0 removes the time limit. A slow procedure then
                        // blocks the caller until it finishes, instead of failing after 30
                        // seconds.
                        Command.CommandTimeout = 0;
                        Command.CommandType = CommandType.StoredProcedure;

                        Command.Parameters.AddWithValue("@DeviceID", deviceid);
                        SqlDataAdapter da = new SqlDataAdapter(Command);
                        da.Fill(ds);
                    }
                }
                catch (Exception ex)
                {
                    Connection.Close();
                    throw ex;
                }
                Connection.Close();
            }
            return ds;
        }


        /// <summary>
        /// Passes the test date to GetTestList as a string, so any conversion to a date happens on
        /// the server. Type is passed through unchanged, and there is no timeout.
        /// </summary>
        public static DataSet TestList(string Time, string DeviceId, string Type)
        {
            DataSet ds = new DataSet();
            using (SqlConnection Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand Command = new SqlCommand("GetTestList", Connection))
                    {
                        Command.CommandType = CommandType.StoredProcedure;
                        Command.CommandTimeout = 0;
                        Command.Parameters.AddWithValue("@DeviceID", DeviceId);
                        Command.Parameters.AddWithValue("@TestDate", Time);
                        Command.Parameters.AddWithValue("@Type", Type);
                        SqlDataAdapter da = new SqlDataAdapter(Command);
                        da.Fill(ds);
                    }
                }
                catch (Exception ex)
                {
                    Connection.Close();
                    throw ex;
                }
                Connection.Close();
            }
            return ds;
        }

        /// <summary>
        /// Sends GetQCValueList a device id, start and end DateTime values, and three string
        /// filters, with no timeout. The dates go as typed values, so no string parsing applies to
        /// them. Last10Days is sent as text.
        /// </summary>
        public static DataSet QCValueList(string DeviceId, DateTime QSStartDate, DateTime QSEndDate, string QcType, string OptionName, string Last10Days)
        {
            DataSet ds = new DataSet();
            using (SqlConnection Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand Command = new SqlCommand("GetQCValueList", Connection))
                    {
                        Command.CommandType = CommandType.StoredProcedure;
                        Command.CommandTimeout = 0;
                        Command.Parameters.AddWithValue("@DeviceID", DeviceId);
                        // AddWithValue maps a DateTime to SqlDbType.DateTime, whose range is
                        // narrower than .NET DateTime. A DateTime.MinValue passed here therefore
                        // fails when the command executes.
                        Command.Parameters.AddWithValue("@QSStartDate", QSStartDate);
                        Command.Parameters.AddWithValue("@QSEndDate", QSEndDate);
                        Command.Parameters.AddWithValue("@QcType", QcType);
                        Command.Parameters.AddWithValue("@OptionName", OptionName);
                        Command.Parameters.AddWithValue("@Last10Days", Last10Days);
                        SqlDataAdapter da = new SqlDataAdapter(Command);
                        da.Fill(ds);
                    }
                }
                catch (Exception ex)
                {
                    Connection.Close();
                    throw ex;
                }
                Connection.Close();
            }
            return ds;
        }

        public static DataSet QCList(string Time, string DeviceId, string Type)
        {
            DataSet ds = new DataSet();
            using (SqlConnection Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand Command = new SqlCommand("GetQCList", Connection))
                    {
                        Command.CommandType = CommandType.StoredProcedure;
                        Command.CommandTimeout = 0;
                        Command.Parameters.AddWithValue("@DeviceID", DeviceId);
                        Command.Parameters.AddWithValue("@TestDate", Time);
                        Command.Parameters.AddWithValue("@Type", Type);
                        SqlDataAdapter da = new SqlDataAdapter(Command);
                        da.Fill(ds);
                    }
                }
                catch (Exception ex)
                {
                    Connection.Close();
                    throw ex;
                }
                Connection.Close();
            }
            return ds;
        }

        /// <summary>
        /// Returns every result set of GetAllQCTest for one device, with no timeout.
        /// </summary>
        public static DataSet GetAllQCTest(string DeviceId)
        {
            DataSet ds = new DataSet();
            using (SqlConnection Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand Command = new SqlCommand("GetAllQCTest", Connection))
                    {
                        Command.CommandType = CommandType.StoredProcedure;
                        Command.CommandTimeout = 0;
                        Command.Parameters.AddWithValue("@DeviceID", DeviceId);
                        SqlDataAdapter da = new SqlDataAdapter(Command);
                        da.Fill(ds);
                    }
                }
                catch (Exception ex)
                {
                    Connection.Close();
                    throw ex;
                }
                Connection.Close();
            }
            return ds;
        }

        public static DataSet GetDeviceDataByID_Date(string deviceid, DateTime Date)
        {
            DataSet ds = new DataSet();
            using (SqlConnection Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand Command = new SqlCommand("GetDeviceDataByID_Date", Connection))
                    {
                        Command.CommandType = CommandType.StoredProcedure;

                        Command.Parameters.AddWithValue("@DeviceID", deviceid);
                        Command.Parameters.AddWithValue("@TestDate", Date);

                        SqlDataAdapter da = new SqlDataAdapter(Command);
                        da.Fill(ds);
                    }
                }
                catch (Exception ex)
                {
                    Connection.Close();
                    throw ex;
                }
                Connection.Close();
            }
            return ds;
        }

        /// <summary>
        /// Calls spGetDeviceDetailByPkey and maps the result as a Device. Returns null when nothing
        /// is found, and the last row when there are several.
        /// </summary>
        public static dorreVex.BO.Device GetDeviceByPkey(string pkey)
        {
            Device _Device = null;
            using (SqlConnection oConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand oCommand = new SqlCommand("spGetDeviceDetailByPkey", oConnection))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;

                        // pkey is sent as a string, matching the string pkey that FillDataRecord
                        // reads back.
                        oCommand.Parameters.AddWithValue("@pkey", pkey);
                        oConnection.Open();
                        using (SqlDataReader oReader = oCommand.ExecuteReader())
                        {
                            try
                            {
                                if (oReader.HasRows)
                                {

                                    while (oReader.Read())
                                    {
                                        _Device = FillDataRecord(oReader);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                oReader.Close();
                                throw;
                            }
                            oReader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    oConnection.Close();
                    throw ex;
                }
                oConnection.Close();
            }
            return _Device;
        }
		
		/// <summary>
		/// Returns calibration rows for one device as a DataTable. Every exception is swallowed and
		/// the table is returned as it stands. A failure before Fill, such as a null device
		/// throwing at Trim, yields an empty table.
		/// </summary>
		public static DataTable getCalibrationByDevice(string device)
        {
         
            DataTable dt = new DataTable();
            using (SqlConnection oConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand oCommand = new SqlCommand("getCalibrationDetailByDevice", oConnection))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;
                        // Trim removes leading and trailing whitespace, so a padded id such as '
                        // D1 ' is sent as 'D1'.
                        oCommand.Parameters.AddWithValue("@deviceID", device.Trim());



                        // Create the SqlDataAdapter object
                        SqlDataAdapter adapter = new SqlDataAdapter(oCommand);

                        // Fill opens and closes the connection itself; this method never opens it
                        // explicitly.
                        adapter.Fill(dt);

                    }

                }
                catch
                {
                }
                // Sits after the swallowing catch, so it is reached on both success and failure.
                return dt;
            }
        }
		
		/// <summary>
		/// Gets the last calibration row for a device from getLastCalibrationByDevice and maps it
		/// with FillDataRecord, so a TDATE column lands in CalDate. Returns null when nothing comes
		/// back. A null device throws at Trim, and unlike in getCalibrationByDevice, that exception
		/// reaches the caller.
		/// </summary>
		public static dorreVex.BO.Device getLastCalibrationByDevice(string device)
        {
            Device _Device = null;
            using (SqlConnection oConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand oCommand = new SqlCommand("getLastCalibrationByDevice", oConnection))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;
                        oCommand.Parameters.AddWithValue("@DeviceId", device.Trim());

                        oConnection.Open();
                        using (SqlDataReader oReader = oCommand.ExecuteReader())
                        {
                            try
                            {
                                if (oReader.HasRows)
                                {

                                    while (oReader.Read())
                                    {
                                        _Device = FillDataRecord(oReader);
                                    }

                                }
                            }
                            catch (Exception)
                            {
                                oReader.Close();
                                throw;
                            }
                            oReader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    oConnection.Close();
                    throw ex;
                }
                oConnection.Close();
            }
            return _Device;
        }     
		
		/// <summary>
		/// Returns the organization list from spGetOrganizationList as a DataTable. Any exception
		/// is swallowed and the table is returned as it stands.
		/// </summary>
		public static DataTable GetOrganizationList()
        {

            DataTable dt = new DataTable();
            using (SqlConnection oConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand oCommand = new SqlCommand("spGetOrganizationList", oConnection))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;



                        // Create the SqlDataAdapter object
                        SqlDataAdapter adapter = new SqlDataAdapter(oCommand);

                        adapter.Fill(dt);

                    }

                }
                catch
                {
                }
                return dt;
            }
        }
		
		public static DataTable GetAllDeviceID(string UserID)
        {

            DataTable dt = new DataTable();
            using (SqlConnection oConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand oCommand = new SqlCommand("spGetAllDeviceID", oConnection))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;
                        // A null UserID is not equal to "", so it takes the AddWithValue path
                        // rather than being skipped.
                        if (UserID != "")
                        {
                            oCommand.Parameters.AddWithValue("@Pkey", UserID);
                        }



                        // Create the SqlDataAdapter object
                        SqlDataAdapter adapter = new SqlDataAdapter(oCommand);

                        adapter.Fill(dt);

                    }

                }
                catch
                {
                }
                return dt;
            }
        }

        public static DataTable GetAllDeviceIDUsingOrganization(string Organization)
        {

            DataTable dt = new DataTable();
            using (SqlConnection oConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand oCommand = new SqlCommand("spGetAllDeviceIDUsingOrganization", oConnection))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;
                        if (Organization != "")
                        {
                            oCommand.Parameters.AddWithValue("@Organization", Organization);
                        }



                        // Create the SqlDataAdapter object
                        SqlDataAdapter adapter = new SqlDataAdapter(oCommand);

                        adapter.Fill(dt);

                    }

                }
                catch
                {
                }
                return dt;
            }
        }
		
		/// <summary>
		/// Builds the collective device report from spReportGetAllDevice. UserId and DeviceIDs are
		/// each optional: an empty string omits that parameter, so two empty arguments send none.
		/// DeviceIDs goes as one string value.
		/// </summary>
		public static DataTable getCallectiveReport(string UserId, string DeviceIDs)
        {

            DataTable dt = new DataTable();
            using (SqlConnection oConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand oCommand = new SqlCommand("spReportGetAllDevice", oConnection))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;

                        if (UserId != "")
                        {
                            oCommand.Parameters.AddWithValue("@Pkey", UserId);
                        }

                        if (DeviceIDs != "")
                        {
                            oCommand.Parameters.AddWithValue("@DeviceIDs", DeviceIDs);
                        }


                        // Create the SqlDataAdapter object
                        SqlDataAdapter adapter = new SqlDataAdapter(oCommand);

                        adapter.Fill(dt);

                    }

                }
                catch
                {
                }
                return dt;
            }
        }

        public static DataTable getCallectiveReportTest(string DeviceId, string DateFrom, string DateTo, string Last10Days)
        {

            DataTable dt = new DataTable();
            using (SqlConnection oConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand oCommand = new SqlCommand("spReportGetAllTestResult", oConnection))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;
                        // 0 means no time limit, the same as the other report and QC queries in
                        // this class.
                        oCommand.CommandTimeout = 0;
                        if (DeviceId != "")
                        {
                            oCommand.Parameters.AddWithValue("@DeviceId", DeviceId);
                        }
                        if (DateFrom != "")
                        {
                            oCommand.Parameters.AddWithValue("@DateFrom", DateFrom);
                        }
                        if (DateTo != "")
                        {
                            oCommand.Parameters.AddWithValue("@DateTo", DateTo);
                        }
                        if (Last10Days != "")
                        {
                            oCommand.Parameters.AddWithValue("@Last10Days", Last10Days);
                        }

                        // Create the SqlDataAdapter object
                        SqlDataAdapter adapter = new SqlDataAdapter(oCommand);

                        adapter.Fill(dt);

                    }

                }
                catch
                {
                }
                // Reached both after success and after any swallowed exception.
                return dt;
            }
        }
     
    }
}
