/*
 * Records pathologist sign-off entries and reads signature status for a user.
 * InsertOrUpdatePathologistSignature sends eight fields of a PathologistSignature to one
 * procedure. The two lookups call different procedures with the same @UserId parameter and share
 * FillDataRecord to map rows. GetSignatureStatusUserEvent keeps only the last row, whereas
 * GetUserSignatureDetails collects every row. The fields written and the fields read differ:
 * labID, pcode and LABNO are only sent, while Signature, UserName and qualification are only read
 * back.
 */
using System;
using System.Text;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using dorreVex.BO;
namespace dorreVex.DB
{
    public class PathologistSignatureDB
    {
        /// <summary>
        /// Returns true when ExecuteNonQuery reports zero or more rows and false for -1. Database
        /// errors are rethrown, not converted into false.
        /// </summary>
        public static bool InsertOrUpdatePathologistSignature(PathologistSignature _psign)
        {
            bool retVal = false;
            using (SqlConnection dbConn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {

                try
                {
                    using (SqlCommand cmd = new SqlCommand("spInsertOrUpdatePathologistSignature", dbConn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        // CommandType.StoredProcedure binds parameters by name, so these names
                        // must match the procedure's declarations. The order in which they are
                        // added does not matter.
                        cmd.Parameters.AddWithValue("@fkUserId", _psign.fkUserId);
                        cmd.Parameters.AddWithValue("@fkPathologist", _psign.fkPathologist);
                        cmd.Parameters.AddWithValue("@OnDate",_psign.OnDate);
                        cmd.Parameters.AddWithValue("@fkEvent",_psign.fkEvent);
                        // The property labID is sent as @labid and LABNO as @labno. Their casing
                        // differs from the parameter names, and none of these values is read back
                        // by FillDataRecord.
                        cmd.Parameters.AddWithValue("@labid",_psign.labID);
                        cmd.Parameters.AddWithValue("@pcode", _psign.pcode);
                        cmd.Parameters.AddWithValue("@labno", _psign.LABNO);
                        cmd.Parameters.AddWithValue("@Comments", _psign.Comments);


                        dbConn.Open();
                        try
                        {
                            if (cmd.ExecuteNonQuery() >= 0)
                                retVal = true;
                        }
                        catch (Exception ex)
                        {                            
                            dbConn.Close();
                            throw ex;
                        }                       
                    }
                    dbConn.Close();
                    return retVal;
                }
                catch (Exception ex)
                {                    
                    dbConn.Close();
                    throw ex;
                }
                
            }
        }

        public static PathologistSignature GetSignatureStatusUserEvent(string UserId)
        {

            PathologistSignature _psign = null;
            using (SqlConnection dbConn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spGetSignatureStatusByUserEventId", dbConn))
                    {

                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@UserId", UserId);

                        dbConn.Open();

                        using (SqlDataReader dbRecord = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (dbRecord.HasRows)
                                {
                                    while (dbRecord.Read())
                                    {
                                        _psign = FillDataRecord(dbRecord);

                                    }

                                }
                            }
                            catch (Exception ex)
                            {
                                dbRecord.Close();
                                throw ex;
                            }

                            dbRecord.Close();
                        }
                    }
                }
                catch (Exception ex)
                {                    
                    dbConn.Close();
                    throw ex;
                }
                
                dbConn.Close();

            }
            return _psign;

        }

        /// <summary>
        /// Builds one PathologistSignature per row, reading each column in its own try. A missing
        /// column, a NULL value or a type mismatch, such as OnDate not being a datetime column, is
        /// swallowed and leaves just that property at its default. A returned object can therefore
        /// be partly filled; for example, a row without qualification still yields its other
        /// fields.
        /// </summary>
        private static PathologistSignature FillDataRecord(IDataRecord dbRecord)
        {
            PathologistSignature _psign = new PathologistSignature();

            try { _psign.fkEvent = dbRecord.GetString(dbRecord.GetOrdinal("fkEvent")); }
            catch { }
            try { _psign.fkUserId = dbRecord.GetString(dbRecord.GetOrdinal("fkUserId")); }
            catch { }
            try { _psign.fkPathologist = dbRecord.GetString(dbRecord.GetOrdinal("fkPathologist")); }
            catch { }
            try { _psign.OnDate = dbRecord.GetDateTime(dbRecord.GetOrdinal("OnDate")); }
            catch { }
            try { _psign.Comments = dbRecord.GetString(dbRecord.GetOrdinal("Comments")); }
            catch { }
            try { _psign.Signature = dbRecord.GetString(dbRecord.GetOrdinal("Signature")); }
            catch { }
            try { _psign.UserName = dbRecord.GetString(dbRecord.GetOrdinal("UserName")); }
            catch { }
            try { _psign.qualification = dbRecord.GetString(dbRecord.GetOrdinal("qualification")); }
            catch (Exception ex) { }

            return _psign;
        }

        public static PathologistSignatureCollection GetUserSignatureDetails(string pid)
        {
            PathologistSignatureCollection _PathologistSignatureCollection = new PathologistSignatureCollection();
            using (SqlConnection dbConn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spGetSignatureStatusByUser", dbConn))
                    {

                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@UserId", pid);

                        dbConn.Open();

                        using (SqlDataReader dbRecord = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (dbRecord.HasRows)
                                {
                                    while (dbRecord.Read())
                                    {
                                        // FillDataRecord creates a fresh object on each Read, so
                                        // entries in the collection never share an instance.
                                        _PathologistSignatureCollection.Add(FillDataRecord(dbRecord));

                                    }

                                }
                            }
                            catch (Exception ex)
                            {
                                dbRecord.Close();
                                throw ex;
                            }

                            dbRecord.Close();
                        }
                    }
                }
                catch (Exception ex)
                {                    
                    dbConn.Close();
                    throw ex;
                }
                
                dbConn.Close();

            }
            return _PathologistSignatureCollection;
        }

    }
}
