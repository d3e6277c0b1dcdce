/*
 * Stores and fetches device QC readings through stored procedures on the "dorrevexlayer" database.
 * InsertDeviceQcData writes a list of DeviceQCData objects over one open connection, with one
 * InsertDeviceQcData procedure call per item. InsertDeviceQcData1 does the same for a single
 * object. Both report success as a bool and swallow every exception. GetDeviceQcData reads back
 * the rows for a device, email date and QC type into a DataSet and lets its exceptions reach the
 * caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Collections.Generic;

namespace dorreVex.DB
{
    public class DeviceQCDataDB
    {
        /// <summary>
        /// Returns true only if every item was inserted. The calls share no transaction, so if the
        /// third of five items fails, the first two rows stay stored while false is returned. An
        /// empty list opens and closes the connection and returns true, and a null list throws
        /// inside the try and gives false.
        /// </summary>
        public static bool InsertDeviceQcData(List<dorreVex.BO.DeviceQCData> _Devices)
        {
            bool retVal = false;
            try
            {
                using (SqlConnection Conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ToString()))
                {
                    Conn.Open();
                    foreach (dorreVex.BO.DeviceQCData _Device in _Devices)
                    {
                        // Each parameter takes its SQL type from the property value, and its name
                        // must match the procedure's parameter. The command is rebuilt for each
                        // item because the values differ.
                        SqlCommand Cmd = new SqlCommand("InsertDeviceQcData", Conn)
                        {
                            CommandType = CommandType.StoredProcedure,
                            Parameters = {
                                                                        new SqlParameter("@DeviceID", _Device.DeviceID), 
                                                                        new SqlParameter("@L1", _Device.L1), 
                                                                        new SqlParameter("@L2", _Device.L2),
                                                                        new SqlParameter("@C1", _Device.C1),
                                                                        new SqlParameter("@C2", _Device.C2),
                                                                        new SqlParameter("@C3", _Device.C3),
                                                                        new SqlParameter("@EmailDate",_Device.EmailDate),
                                                                        new SqlParameter("@QcType",_Device.QcType)
                                                                     }
                        };
                        Cmd.ExecuteNonQuery();
                    }
                    Conn.Close();
                    // Set only after the loop has finished, so a failure on any item leaves the
                    // result false.
                    retVal = true;
                }
            }
            catch (Exception)
            {

            }
            return retVal;
        }

        /// <summary>
        /// Returns a DataSet with one table for each result set that GetDeviceQcData produces.
        /// Nothing opens the connection first, so Fill opens and closes it itself.
        /// </summary>
        public static DataSet GetDeviceQcData(string deviceid, DateTime _Date, string QcType)
        {
            DataSet data = new DataSet();

            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("GetDeviceQcData", connection))
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@DeviceID", deviceid);
                        command.Parameters.AddWithValue("@EmailDate", _Date);
                        command.Parameters.AddWithValue("@QcType",QcType);
                        SqlDataAdapter sda = new SqlDataAdapter(command);
                        sda.Fill(data);
                    }
                }
                catch (Exception ex)
                {
                    connection.Close();
                    throw ex;
                }
                finally
                {
                    connection.Close();
                }
            }
            return data;
        }

        /// <summary>
        /// Single-item form of the list insert, using the same procedure and parameters. It returns
        /// true when the call completes and false on any exception, including a null argument or a
        /// failed connection.
        /// </summary>
        public static bool InsertDeviceQcData1(dorreVex.BO.DeviceQCData _Device)
        {
            bool retVal = false;
            try
            {
                using (SqlConnection Conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ToString()))
                {
                    Conn.Open();
                    SqlCommand Cmd = new SqlCommand("InsertDeviceQcData", Conn)
                    {
                        CommandType = CommandType.StoredProcedure,
                        Parameters = {
                                                                        new SqlParameter("@DeviceID", _Device.DeviceID), 
                                                                        new SqlParameter("@L1", _Device.L1), 
                                                                        new SqlParameter("@L2", _Device.L2),
                                                                        new SqlParameter("@C1", _Device.C1),
                                                                        new SqlParameter("@C2", _Device.C2),
                                                                        new SqlParameter("@C3", _Device.C3),
                                                                        new SqlParameter("@EmailDate",_Device.EmailDate),
                                                                        new SqlParameter("@QcType",_Device.QcType)
                                                                     }
                    };
                    Cmd.ExecuteNonQuery();
                    Conn.Close();
                    retVal = true;
                }
            }
            catch (Exception)
            {

            }
            return retVal;
        }
    }
}
