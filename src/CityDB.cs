/*
 * Loads the cities of one state. GetAllCityByStateId runs spGetAllCityByStateId with the state
 * key, and FillDataRecord maps each row into a City that is added to a CityCollection. Errors
 * while connecting or reading are rethrown to the caller, but an error on a single column is
 * swallowed.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using dorreVex.BO;

namespace dorreVex.DB
{
    /// <summary>
    /// Reads cities through stored procedures on the database named by the "dorrevexlayer"
    /// connection string.
    /// </summary>
    public class CityDB
    {
        /// <summary>
        /// Returns an empty collection, never null, when no rows come back; the HasRows check only
        /// skips a loop that Read would end at once.
        /// </summary>
        public static CityCollection GetAllCityByStateId(long StateId)
        {
            CityCollection _CityCollection = new CityCollection();

            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("spGetAllCityByStateId", connection))
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@fkState", StateId);
                        connection.Open();
                        using (SqlDataReader dataReader = command.ExecuteReader())
                        {
                            try
                            {
                                if (dataReader.HasRows)
                                {
                                    while (dataReader.Read())
                                    {
                                        // The reader itself is passed as the IDataRecord, so
                                        // FillDataRecord reads the current row before the next
                                        // Read advances it.
                                        _CityCollection.Add(FillDataRecord(dataReader));
                                    }

                                }

                            }
                            catch (Exception ex)
                            {
                                dataReader.Close();
                                throw ex;
                            }
                            finally
                            {
                                dataReader.Close();
                            }
                        }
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
            return _CityCollection;
        }

        private static City FillDataRecord(IDataRecord dbrecord)
        {
            City _City = new City();



            // Each column is read in its own try, so a missing column, a DBNull or a type mismatch
            // leaves only that property at its default; a row with a null Name still yields a City
            // with its keys set.
            try
            {
                _City.Name = dbrecord.GetString(dbrecord.GetOrdinal("Name"));
            }
            catch (Exception) { }
            try
            {
                // GetInt64 needs a bigint column; any other column type throws here and the
                // exception is swallowed.
                _City.fkState = dbrecord.GetInt64(dbrecord.GetOrdinal("fkState"));
            }
            catch (Exception) { }
                            try
            {
                _City.pkey = dbrecord.GetInt64(dbrecord.GetOrdinal("pkey"));
            }
            catch (Exception) { }
            return _City;
        }


    }
}
