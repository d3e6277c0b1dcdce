/*
 * Loads every country. GetAllCountry runs spGetAllCountry with no parameters, and FillDataRecord
 * turns each row into a Country held in a CountryCollection. The collection comes back empty when
 * there are no rows. Failures while connecting or reading propagate to the caller; failures on a
 * single column do not.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using dorreVex.BO;

namespace dorreVex.DB
{
    /// <summary>
    /// Reads the country list through a stored procedure on the "dorrevexlayer" database.
    /// </summary>
    public class CountryDB
    {
        public static CountryCollection GetAllCountry()
        {
            CountryCollection _CountryCollection = new CountryCollection();

            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("spGetAllCountry", connection))
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        // The connection is opened just before ExecuteReader, and the using blocks
                        // dispose the reader and the connection even when an exception is
                        // rethrown.
                        connection.Open();
                        using (SqlDataReader dataReader = command.ExecuteReader())
                        {
                            try
                            {
                                // An empty result skips the loop and still returns the empty
                                // collection.
                                if (dataReader.HasRows)
                                {
                                    while (dataReader.Read())
                                    {
                                        _CountryCollection.Add(FillDataRecord(dataReader));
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
            return _CountryCollection;
        }

        private static Country FillDataRecord(IDataRecord dbrecord)
        {
            Country _Country = new Country();



            try
            {
                // The database column is Name, while the property is the lowercase name; a missing
                // or null column is ignored and leaves the default.
                _Country.name = dbrecord.GetString(dbrecord.GetOrdinal("Name"));
            }
            catch (Exception) { }

            try
            {
                // The key comes from the CountryId column and is read with GetInt32, so it needs
                // an int column; a bigint or null there throws, and pkey stays at its default.
                _Country.pkey = dbrecord.GetInt32(dbrecord.GetOrdinal("CountryId"));
            }
            catch (Exception) { }

            return _Country;
        }


    }
}
