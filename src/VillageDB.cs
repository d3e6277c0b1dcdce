/*
 * Loads the villages of one district by calling spSelectAllVillagesByDistrict with the id as
 * @District and mapping each row into a Villages object gathered in a VillageCollection. Errors
 * close the connection and are thrown on to the caller.
 */
using dorreVex.BO;
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace dorreVex.DB
{
    public class VillageDB
    {
        /// <summary>
        /// Returns an empty collection, not null, when the procedure yields no rows; a missing
        /// connection string entry throws before the try is entered.
        /// </summary>
        public static VillageCollection GetAllVillageByDistrict(int DistrictId)
        {
            VillageCollection _VillageCollection = new VillageCollection();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spSelectAllVillagesByDistrict", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@District", DistrictId);
                        conn.Open();
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (dr.HasRows)
                                {
                                    while (dr.Read())
                                    {
                                        _VillageCollection.Add(FillDataRecord(dr));
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                dr.Close();
                                throw ex;
                            }
                            finally
                            {
                                dr.Close();
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    conn.Close();
                    throw ex;
                }
                finally
                {
                    conn.Close();
                }
            }

            return _VillageCollection;
        }

        /// <summary>
        /// Each column is read in its own try, so a NULL, missing or mistyped value leaves that
        /// field at its initial value while the others still map. fkDistrict is read from the
        /// column named "fKey".
        /// </summary>
        private static Villages FillDataRecord(IDataRecord dbrecord)
        {
            Villages village = new Villages();
            try { village.pkey = dbrecord.GetInt32(dbrecord.GetOrdinal("pkey")); } catch (Exception) { }
            try { village.fkDistrict = dbrecord.GetInt32(dbrecord.GetOrdinal("fKey")); } catch (Exception) { }
            try { village.village = dbrecord.GetString(dbrecord.GetOrdinal("village")); } catch (Exception) { }
            return village;
        }
    }
}
