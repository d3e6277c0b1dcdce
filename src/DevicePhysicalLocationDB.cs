/*
 * Stores one location reading for a device by passing its DeviceID, Longitude, Latitude and
 * CreatedOn to spInsertDevicePhysicalLocation, and reports the outcome as a bool instead of
 * throwing.
 */
using System;
using dorreVex.BO;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;

namespace dorreVex.DB
{
    public class DevicePhysicalLocationDB
    {
        /// <summary>
        /// Returns true once ExecuteNonQuery finishes without throwing, whatever row count it
        /// reports. Any exception is swallowed and gives false, including a null _Device or a
        /// missing connection string entry.
        /// </summary>
        public static bool InsertDevicePhysicalLocation(DevicePhysicalLocation _Device)
        {
            bool _isSuccess = false;
            try
            {
                // The connection has its own using block, so it is released on the failure path
                // too.
                using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ToString()))
                using (SqlCommand command = new SqlCommand(
                    "spInsertDevicePhysicalLocation"
                     , connection))
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add(new SqlParameter("@DeviceID", _Device.DeviceID));
                    command.Parameters.Add(new SqlParameter("@Longitude", _Device.Longitude));
                    command.Parameters.Add(new SqlParameter("@Latitude", _Device.Latitude));
                    command.Parameters.Add(new SqlParameter("@CreatedOn", _Device.CreatedOn));

                    command.Connection.Open();
                    command.ExecuteNonQuery();

                    command.Connection.Close();
                    _isSuccess = true;
                }

            }
            catch (Exception)
            {
            }
            return _isSuccess;

        }
    }
}
