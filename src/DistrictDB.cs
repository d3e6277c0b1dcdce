/*
 * Loads the districts of one state by running spSelectAllDistrictByState and turning each row into
 * a District through FillDataRecord. The state id is a long, which AddWithValue sends as bigint.
 * Errors close the reader and connection and are rethrown. An empty result gives an empty
 * DistrictCollection, not null.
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
    public class DistrictDB
    {
        public static DistrictCollection GetAllDistrictByState(long StateId)
        {
            DistrictCollection _coll = new DistrictCollection();
            using (SqlConnection oConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand oCommand = new SqlCommand("spSelectAllDistrictByState", oConnection))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;

                        oCommand.Parameters.AddWithValue("@StateId", StateId);
                        oConnection.Open();
                        using (SqlDataReader oReader = oCommand.ExecuteReader())
                        {
                            try
                            {
                                if (oReader.HasRows)
                                {

                                    while (oReader.Read())
                                    {
                                        _coll.Add(FillDataRecord(oReader));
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
            return _coll;
        }

        /// <summary>
        /// Maps one row to a District. Each column is read in its own try block, so a missing, NULL
        /// or mistyped column leaves only that property at its default. pkey must be a 32-bit int,
        /// and the state key a 64-bit one read from column fKey. For example, a bigint pkey column
        /// fails GetInt32 and leaves pkey unset.
        /// </summary>
        private static District FillDataRecord(IDataRecord dbrecord)
        {
            District _Dist = new District();
            try
            {
                _Dist.pkey = dbrecord.GetInt32(dbrecord.GetOrdinal("pkey"));
            }
            catch (Exception)
            {
            }
            try
            {
                _Dist.fkState = dbrecord.GetInt64(dbrecord.GetOrdinal("fKey"));
            }
            catch (Exception)
            {
            }
            try
            {
                _Dist.district = dbrecord.GetString(dbrecord.GetOrdinal("district"));
            }
            catch (Exception)
            {
            }

            try
            {
                _Dist.districtCode = dbrecord.GetString(dbrecord.GetOrdinal("districtCode"));
            }
            catch (Exception)
            {
            }
            // Never null, even when every column failed to map.
            return _Dist;
        }
    }
}
