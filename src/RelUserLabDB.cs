/*
 * Reads and writes operator-to-lab rows through stored procedures. Two readers fill
 * RelUserLabCollection objects through the shared FillDataRecord, which copies whichever known
 * columns a row contains. InsertOrUpdateUserLab writes a collection item by item to
 * spInsertOrUpdateRelUserLab over one connection. Each method creates and disposes its own
 * connection from the "dorrevexlayer" string, so nothing is kept between calls.
 */
using System;
using System.Text;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using dorreVex.BO.Collection;
using dorreVex.BO;
namespace dorreVex.DB
{
    /// <summary>
    /// Holds only static methods and no fields, so calls do not affect one another.
    /// </summary>
    public class RelUserLabDB
    {
        /// <summary>
        /// Calls spAssignedOperator, the same procedure that RelUserEventDB.getAssignedOperator
        /// uses, but maps the rows into RelUserLab objects. A result with no rows gives an empty
        /// collection.
        /// </summary>
        public static RelUserLabCollection getAssignedOperator()
        {
            RelUserLabCollection userColl = new RelUserLabCollection();
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand com = new SqlCommand("spAssignedOperator", con))
                    {
                        com.CommandType = CommandType.StoredProcedure;
                        con.Open();
                        using (SqlDataReader dbReader = com.ExecuteReader())
                        {
                            try
                            {
                                if (dbReader.HasRows)
                                {
                                    while (dbReader.Read())
                                    {
                                        userColl.Add(FillDataRecord(dbReader));
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                dbReader.Close();
                                throw ex;
                            }
                            dbReader.Close();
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
            return userColl;
        }

        /// <summary>
        /// Each column is read in its own try, so a missing column, a NULL value or a non-string
        /// type leaves only that field at its default. LabID is filled from the eventname column
        /// and lab from labName; no LabId column is read.
        /// </summary>
        private static RelUserLab FillDataRecord(IDataRecord dbRecord)
        {

            RelUserLab ReluserLab = new RelUserLab();
            try
            {
                ReluserLab.LabID = dbRecord.GetString(dbRecord.GetOrdinal("eventname"));
            }
            catch (Exception ex)
            { 
            }
            try
            {
                ReluserLab.lab = dbRecord.GetString(dbRecord.GetOrdinal("labName"));
            }
            catch (Exception ex)
            { 
            }
            try
            {
                ReluserLab.operatorID = dbRecord.GetString(dbRecord.GetOrdinal("UserName"));
            }
            catch (Exception ex)
            {
            }
            try
            {
                ReluserLab.pkey = dbRecord.GetString(dbRecord.GetOrdinal("pkey"));
            }
            catch (Exception ex)
            {
            }
            try
            {
                ReluserLab.operators = dbRecord.GetString(dbRecord.GetOrdinal("Operator"));
            }
            catch (Exception ex)
            {
            }
            return ReluserLab;
        }

        public static RelUserLabCollection GetOperatorListByLabid(string labid)
        {
            RelUserLabCollection userColl = new RelUserLabCollection();

            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand com = new SqlCommand("spGetAllOperatorByLabId", con))
                    {
                        com.CommandType = CommandType.StoredProcedure;
                        com.Parameters.AddWithValue("@lab", labid);
                        con.Open();
                        using (SqlDataReader dbReader = com.ExecuteReader())
                        {
                            try
                            {
                                if (dbReader.HasRows)
                                {
                                    while (dbReader.Read())
                                    {
                                        userColl.Add(FillDataRecord(dbReader));
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                dbReader.Close();
                                throw ex;
                            }
                            dbReader.Close();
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
            return userColl;
        }

        /// <summary>
        /// Sends pkey, LabID and operatorID for each item over one open connection without a
        /// transaction, so items already written stay in place if a later one throws. Returns true
        /// if any item reported a non-negative count, and false for an empty collection.
        /// </summary>
        public static bool InsertOrUpdateUserLab(RelUserLabCollection _reluserLabcol)
        {
            bool isAdded = false;
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    con.Open();
                    foreach (RelUserLab _event in _reluserLabcol)
                    {
                        using (SqlCommand com = new SqlCommand("spInsertOrUpdateRelUserLab", con))
                        {
                            com.CommandType = CommandType.StoredProcedure;
                            com.Parameters.AddWithValue("@pkey", _event.pkey);
                            com.Parameters.AddWithValue("@labid", _event.LabID);
                            com.Parameters.AddWithValue("@operatorID", _event.operatorID);
                            try
                            {
                                // A result of -1 from ExecuteNonQuery, as when the procedure
                                // suppresses row counts, leaves isAdded unchanged for this item.
                                if (com.ExecuteNonQuery() >= 0)
                                {
                                    isAdded = true;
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
            return isAdded;
        }
    }
}
