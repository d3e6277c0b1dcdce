/*
 * Reads lab records, writes lab rate and revenue data, and fetches stored PDF report bytes for a
 * patient at a lab. GetAllLabs maps rows through FillDataRecord, in which every column is
 * optional. The revenue and rate writers push LabRevenueType values into stored procedures and
 * report success from the affected-row count. InsertOrUpdateLabRate reuses one open connection for
 * a whole collection. GetPatientReportBytes is the one method that runs inline SQL rather than a
 * stored procedure.
 */
using System;
using System.Text;
using dorreVex.BO;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;
using dorreVex.BO.Collection;

namespace dorreVex.DB
{
    public class LabDB
    {



        /// <summary>
        /// Returns every lab the procedure yields, in its order. No rows gives an empty collection.
        /// </summary>
        public static LabCollection GetAllLabs()
        {
            LabCollection _LabCollection = new LabCollection();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spGetAllLabs", conn))
                    {
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        conn.Open();
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {

                            try
                            {
                                if (dr.HasRows)
                                {

                                    while (dr.Read())
                                    {
                                        _LabCollection.Add(FillDataRecord(dr));
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                dr.Close();

                                throw ex;
                            }
                            dr.Close();

                        }

                    }
                }
                catch (Exception ex)
                {
                    conn.Close();
                    throw ex;


                }

                conn.Close();
            }
            return _LabCollection;

        }
        /// <summary>
        /// No column is mandatory here: each field is read in its own try. Even a row lacking every
        /// expected column yields a Lab with all properties at their defaults rather than an
        /// exception.
        /// </summary>
        private static Lab FillDataRecord(IDataRecord dbRecord)
        {

            Lab _Lab = new Lab();

           

            try
            {
                // LabName is filled from the column NAME, LabID from LABID, email from EMAILID and
                // licence from LICENCENO, all read as strings.
                _Lab.LabName = dbRecord.GetString(dbRecord.GetOrdinal("NAME"));
            }
            catch (Exception)
            {
            }
            try
            {
                _Lab.LabID = dbRecord.GetString(dbRecord.GetOrdinal("LABID"));
            }
            catch (Exception)
            {
            }
            try
            {
                _Lab.email = dbRecord.GetString(dbRecord.GetOrdinal("EMAILID"));
            }
            catch (Exception)
            {
            }
            try
            {
                _Lab.address = dbRecord.GetString(dbRecord.GetOrdinal("address"));
            }
            catch (Exception)
            {
            }
            try
            {
                _Lab.licence = dbRecord.GetString(dbRecord.GetOrdinal("LICENCENO"));
            }
            catch (Exception)
            {
            }
            return _Lab;

        }





        public static bool InsertOrUpdateLabRevenue(LabRevenueType _lrt,int isnew)
        {
            bool result = false;


            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spInsertOrUpdateLabRevenue", conn))
                    {
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;



                        // No DBNull substitution is applied, so each property is sent exactly as
                        // _lrt holds it.
                        cmd.Parameters.AddWithValue("@LabID", _lrt.LabID);
                        cmd.Parameters.AddWithValue("@userid", _lrt.userid);
                        cmd.Parameters.AddWithValue("@type", _lrt.type);
                        cmd.Parameters.AddWithValue("@testid", _lrt.testid);
                        cmd.Parameters.AddWithValue("@rate", _lrt.rate);
                        cmd.Parameters.AddWithValue("@ActualPrice", _lrt.ActualPrice);
                        cmd.Parameters.AddWithValue("@revenue", _lrt.revenue);
                        cmd.Parameters.AddWithValue("@CreatedDate", _lrt.CreatedDate);
                        cmd.Parameters.AddWithValue("@isnew", isnew);

                        conn.Open();
                        try
                        {
                            if (cmd.ExecuteNonQuery() >= 0)
                            {
                                result = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            conn.Close();
                            throw ex;
                        }
                    }
                    conn.Close();
                }
                catch (Exception ex)
                {
                    conn.Close();
                    throw ex;
                }
            }
            return result;

        }
        public static bool UpdatelabdetregByRevenue(LabRevenueType _lrt)
        {
            bool result = false;


            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spUpdatelabdetregByRevenue", conn))
                    {
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@LabID", _lrt.LabID);
                        cmd.Parameters.AddWithValue("@revenue_type", _lrt.type);
                        cmd.Parameters.AddWithValue("@revenue",_lrt.revenue);
                        cmd.Parameters.AddWithValue("@last_update",_lrt.CreatedDate);
                        
                        
                         conn.Open();
                        try
                        {
                            if (cmd.ExecuteNonQuery() >= 0)
                            {
                                result = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            conn.Close();
                            throw ex;
                        }
                    }
                    conn.Close();
                }
                catch (Exception ex)
                {
                    conn.Close();
                    throw ex;
                }
            }
            return result;

        }

        /// <summary>
        /// Writes each rate in the collection as its own call to spInsertOrUpdateLabRate over one
        /// connection opened before the loop. The calls are not wrapped in a transaction, so if one
        /// throws, rows written before it stay written and the rest are not attempted. result
        /// becomes true once any call reports 0 or more rows and is never reset. An empty
        /// collection therefore returns false, and a later -1 does not undo an earlier true.
        /// </summary>
        public static bool InsertOrUpdateLabRate(LabRateCollection _lrcol,int isnew)
        {
            bool result = false;

            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    conn.Open();
                    foreach (LabRevenueType _lrt in _lrcol)
                    {
                        // Each item gets a fresh command carrying its own parameter set, while the
                        // connection stays open across them.
                        using (SqlCommand cmd = new SqlCommand("spInsertOrUpdateLabRate", conn))
                        {

                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.Parameters.AddWithValue("@LabID", _lrt.LabID);
                            cmd.Parameters.AddWithValue("@testid", _lrt.testid);
                            cmd.Parameters.AddWithValue("@rate", _lrt.rate);
                            cmd.Parameters.AddWithValue("@testname", _lrt.TestName);
                            cmd.Parameters.AddWithValue("@isnew", isnew);


                            try
                            {
                                if (cmd.ExecuteNonQuery() >= 0)
                                {
                                    result = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                conn.Close();
                                throw ex;
                            }
                        }
                    }
                    conn.Close();
                    
                }
                catch (Exception ex)
                {
                    conn.Close();
                    throw ex;
                }
            }
            return result;

        }

    public static  bool DeleteLabRate(string labid,int isnew)
    {
         bool result = false;

            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spInsertOrUpdateLabRate", conn))
                    {
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@LabID", labid );
                        cmd.Parameters.AddWithValue("@isnew", isnew);

                        conn.Open();
                        try
                        {
                            if (cmd.ExecuteNonQuery() >= 0)
                            {
                                result = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            conn.Close();
                            throw ex;
                        }
                    }
                    conn.Close();
                }
                catch (Exception ex)
                {
                    conn.Close();
                    throw ex;
                }
            }
            return result;
        }
/// <summary>
/// Looks up the stored PDF for one patient code at one lab with a parameterized text query. Returns
/// its bytes, or null when the column is NULL or no row matches. If several rows match,
/// ExecuteScalar takes the first column of the first row returned.
/// </summary>
public static byte[] GetPatientReportBytes(string labID, string patientCode)
    {
           byte[] reportBytes = null;

            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("SELECT PdfBytes FROM ReportPdf WHERE PCODE = @pcode AND LABID = @labid", conn))
                    {
                        // A null ID is sent as an empty string, so the query searches for an empty
                        // code instead of comparing against NULL.
                        cmd.Parameters.AddWithValue("@pcode", patientCode ?? string.Empty);
                        cmd.Parameters.AddWithValue("@labid", labID ?? string.Empty);
                        conn.Open();
                        try
                        {
                            object result = cmd.ExecuteScalar();
                            // When no row matches, ExecuteScalar returns null rather than DBNull.
                            // That value passes this check and casts to a null array, so
                            // reportBytes stays null.
                            if (result != DBNull.Value)
                            {
                                // The cast expects PdfBytes to be a binary column. Any other type
                                // throws InvalidCastException, which is caught, the connection
                                // closed, and the exception rethrown.
                                reportBytes = (byte[])result;
                            }
                        }
                        catch (Exception ex)
                        {
                            conn.Close();
                            throw ex;
                        }
                    }
                    conn.Close();
                }
                catch (Exception ex)
                {
                    conn.Close();
                    throw ex;
                }
            }

            // Callers must handle a null return, since no empty array is substituted.
            return reportBytes;   
    }
}
}
