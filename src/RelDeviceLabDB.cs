/*
 * Maintains the links between devices and labs and lists devices or labs by lab, operator or user,
 * each through one stored procedure on a connection from the "dorrevexlayer" connection string.
 * The two write methods run ExecuteNonQuery and report true when a count of zero or more comes
 * back. The four list methods stream rows through the private FillDataRecord into a
 * RelDeviceLabCollection. Every public method closes the connection and rethrows on failure, so
 * errors reach the caller instead of producing an empty result.
 */
using System;
using System.Text;
using dorreVex.BO;
using dorreVex.BO.Collection;
using System.Configuration;
using System.Data.SqlClient;
using System.Data;



namespace dorreVex.DB
{
    public class RelDeviceLabDB
    {

        /// <summary>
        /// Sends each item of the collection to spInsertOrUpdateRelDeviceLab over one connection
        /// opened before the loop. The result becomes true once any item reports a count of zero or
        /// more and is never reset. With three items where only the last reports 1, the method
        /// still returns true; an empty collection returns false. When an item throws, the items
        /// before it have already run, the rest are skipped, and the exception is rethrown; a null
        /// collection fails at the foreach the same way.
        /// </summary>
        public static bool InsertOrUpdateRelDeviceLab(RelDeviceLabCollection _relDevLabCol)
        {
            bool _flag = false;
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    con.Open();
                    foreach (RelDeviceLab _relDevLab in _relDevLabCol)
                    {

                        // A new command per item gives each call its own set of three parameters
                        // on the shared open connection.
                        using (SqlCommand cmd = new SqlCommand("spInsertOrUpdateRelDeviceLab", con))
                        {
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.AddWithValue("@pkey", _relDevLab.pkey);
                            cmd.Parameters.AddWithValue("@DeviceId", _relDevLab.deviceID);
                            cmd.Parameters.AddWithValue("@LabID", _relDevLab.LabID);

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
        /// Removes links by LabID through spDeleteRelDeviceLab. A count of zero, when no link
        /// matched, still returns true, so the result shows that the call ran, not that anything
        /// was deleted. A -1 from a procedure that suppresses counts returns false.
        /// </summary>
        public static bool DeleteRelDeviceLab(string LabID)
        {
            bool _flag = false;
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    con.Open();


                    using (SqlCommand cmd = new SqlCommand("spDeleteRelDeviceLab", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@LabID", LabID);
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
        /// Lists every row spAssignedDevices returns, one RelDeviceLab per row, and returns an
        /// empty collection when there are none. A failure in the reader loop closes the reader,
        /// then the outer catch closes the connection and rethrows.
        /// </summary>
        public static RelDeviceLabCollection GetAllAssignedDevices()
        {
            RelDeviceLabCollection _devcol = new RelDeviceLabCollection();
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spAssignedDevices", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        con.Open();
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (reader.HasRows)
                                {
                                    while (reader.Read())
                                    {
                                        _devcol.Add(FillDataRecord(reader));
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
            return _devcol;
        }

        public static RelDeviceLabCollection GetLabsByUserID(string UserIDPkey)
        {
            RelDeviceLabCollection _devcol = new RelDeviceLabCollection();
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetLabsByUserID", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Pkey", UserIDPkey);
                        con.Open();
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (reader.HasRows)
                                {
                                    while (reader.Read())
                                    {
                                        _devcol.Add(FillDataRecord(reader));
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
            return _devcol;
        }

        /// <summary>
        /// Maps the current reader row onto a new RelDeviceLab, reading each column in its own try
        /// block. A column the procedure does not return, or a NULL value, leaves that property at
        /// its default instead of aborting the row. This lets the four list methods share one
        /// mapper across different result sets. GetString also throws on a non-string column, for
        /// example an int LabID, which leaves that property unset without any error reaching the
        /// caller.
        /// </summary>
        private static RelDeviceLab FillDataRecord(System.Data.SqlClient.SqlDataReader reader)
        {
            RelDeviceLab _relDevLab = new RelDeviceLab();
            try
            {
                _relDevLab.LabID = reader.GetString(reader.GetOrdinal("LabID"));
            }
            catch
            {
            }
            try
            {
                _relDevLab.deviceID = reader.GetString(reader.GetOrdinal("DeviceId"));
            }
            catch
            { }

            try
            {
                _relDevLab.Org = reader.GetString(reader.GetOrdinal("Organization"));
            }
            catch
            { }

            try
            {
                // LName is read from the column named NAME. GetOrdinal tries an exact match first
                // and falls back to a case-insensitive one, so a column named Name also matches.
                _relDevLab.LName = reader.GetString(reader.GetOrdinal("NAME"));
            }
            catch
            { }
            try
            {
                _relDevLab.Name = reader.GetString(reader.GetOrdinal("Organization"));
            }
            catch
            { }
            try
            {
                _relDevLab.pid = reader.GetString(reader.GetOrdinal("DeviceId"));
            }
            catch
            { }
            try
            {
                _relDevLab.phone = reader.GetString(reader.GetOrdinal("DeviceId"));
            }
            catch
            { }

            return _relDevLab;
        }

        public static RelDeviceLabCollection GetDeviceListByLabID(string Labid)
        {
            RelDeviceLabCollection _devcol = new RelDeviceLabCollection();
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetDeviceListByLabID", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@labid", Labid);
                        con.Open();
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (reader.HasRows)
                                {
                                    while (reader.Read())
                                    {
                                        _devcol.Add(FillDataRecord(reader));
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
            return _devcol;
        }



        /// <summary>
        /// Runs getAssignedDevicesByOperator for one operator id and maps rows like the other list
        /// methods. Failures are rethrown after the reader and connection are closed.
        /// </summary>
        public static RelDeviceLabCollection GetDeviceListByOperatorID(string operatorID)
        {
            RelDeviceLabCollection _devcol = new RelDeviceLabCollection();
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("getAssignedDevicesByOperator", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@OperatorId", operatorID);
                        con.Open();
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (reader.HasRows)
                                {
                                    while (reader.Read())
                                    {
                                        _devcol.Add(FillDataRecord(reader));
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
            return _devcol;
        }
    }
}
