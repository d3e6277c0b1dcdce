/*
 * Reads and writes user profiles and mobile verification codes through stored procedures. Each
 * result row becomes a business object, and each object's properties become procedure parameters.
 * Readers run a procedure, walk its rows and pass each row to a mapper: FillDataRecord for users,
 * or FillVerifyCodeDataRecord or FillVerifyCodeDataDSRecord for codes, which expect different
 * column names. Single-object readers keep the last row read, and collection readers keep every
 * row. Writers judge success from the affected-row count and let database errors reach the caller;
 * the class has no fields, so calls share no state and need no set order.
 */
using dorreVex.BO;
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Text;

namespace dorreVex.DB
{
    /// <summary>
    /// Data access for users, mobile verification codes and BMI entries. Every method opens its own
    /// connection from the "dorrevexlayer" connection string and calls one stored procedure by
    /// name.
    /// </summary>
    public class UserRegistrationDB
    {

        public static UserRegistrationCollection GetUserInfoByMobileNo(string mobno)
        {
            UserRegistrationCollection _userinfo = new UserRegistrationCollection();
            // The connection string lookup sits outside the try, so a missing "dorrevexlayer"
            // entry surfaces as a NullReferenceException from .ConnectionString that the catch
            // below never sees.
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                // An error while opening, executing or reading is caught here only to close the
                // connection and is then thrown on to the caller, so a result is returned only
                // when the whole read succeeds.
                try
                {

                    using (SqlCommand cmd = new SqlCommand("spGetUserInfoByMobileNo", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@mobno", mobno);
                        conn.Open();
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            try
                            {
                                // When HasRows is false the loop is skipped and _userinfo stays
                                // empty.
                                if (dr.HasRows)
                                {
                                    while (dr.Read())
                                    {
                                        _userinfo.Add(FillDataRecord(dr));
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
            return _userinfo;
        }

        /// <summary>
        /// Runs GetUserInfoByPkey, not the spGetUserInfoByPkey used by GetUserInfoByPkey and
        /// GetUserInfoServiceByPkey. The result is never null: with no rows it is the freshly
        /// constructed UserRegistration, so a missing user has to be detected from its fields
        /// rather than by a null check.
        /// </summary>
        public static UserRegistration GetUserInfoByPkeyID(string UserPkey)
        {
            UserRegistration _userinfo = new UserRegistration();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {

                    using (SqlCommand cmd = new SqlCommand("GetUserInfoByPkey", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        // UserPkey is a string, so AddWithValue types the parameter as nvarchar
                        // regardless of the type the procedure declares, and SQL Server converts
                        // the value on the way in.
                        cmd.Parameters.AddWithValue("@Pkey", UserPkey);
                        conn.Open();
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (dr.HasRows)
                                {
                                    while (dr.Read())
                                    {
                                        // Each row overwrites the previous one, so if the
                                        // procedure returns two rows for one key the second is
                                        // kept.
                                        _userinfo = FillDataRecord(dr);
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
            return _userinfo;
        }

        /// <summary>
        /// Builds one UserRegistration from the current row. Each column is read in its own try, so
        /// a missing column (GetOrdinal throws), a NULL value or a mismatched type leaves just that
        /// property at its initial value while the rest of the row still maps. Email, RegDate,
        /// Image and sync are not read here.
        /// </summary>
        private static UserRegistration FillDataRecord(IDataRecord dbRecord)
        {
            UserRegistration reg = new UserRegistration();
            try { reg.pid = dbRecord.GetString(dbRecord.GetOrdinal("pid")); } catch (Exception) { }
            try { reg.Name = dbRecord.GetString(dbRecord.GetOrdinal("UserName")); } catch (Exception) { }
            try { reg.phone = dbRecord.GetString(dbRecord.GetOrdinal("phone")); } catch (Exception) { }
            try { reg.TDATE = dbRecord.GetDateTime(dbRecord.GetOrdinal("TDATE")); } catch (Exception) { }
            // On a SqlDataReader the getter must match the column type exactly: GetDouble needs a
            // float column and GetInt32 an int, so a real, decimal or smallint column is skipped
            // just like a NULL.
            try { reg.Height = dbRecord.GetDouble(dbRecord.GetOrdinal("Height")); } catch (Exception) { }
            try { reg.Weight = dbRecord.GetDouble(dbRecord.GetOrdinal("Weight")); } catch (Exception) { }
            try { reg.Diet = dbRecord.GetString(dbRecord.GetOrdinal("Diet")); } catch (Exception) { }
            try { reg.Sex = dbRecord.GetString(dbRecord.GetOrdinal("Sex")); } catch (Exception) { }
            try { reg.Address = dbRecord.GetString(dbRecord.GetOrdinal("Address")); } catch (Exception) { }
            try { reg.BMI = dbRecord.GetDouble(dbRecord.GetOrdinal("BMI")); } catch (Exception) { }
            try { reg.Age = dbRecord.GetInt32(dbRecord.GetOrdinal("Age")); } catch (Exception) { }
            // BP alone falls back to "0" when it can't be read, so a NULL or absent BP column
            // still yields "0" rather than the initial value.
            try { reg.BP = dbRecord.GetString(dbRecord.GetOrdinal("BP")); } catch (Exception) { reg.BP = "0"; }
            try { reg.Country = dbRecord.GetString(dbRecord.GetOrdinal("Country")); } catch (Exception) { }
            try { reg.State = dbRecord.GetString(dbRecord.GetOrdinal("State")); } catch (Exception) { }
            try { reg.District = dbRecord.GetString(dbRecord.GetOrdinal("District")); } catch (Exception) { }
            // Village falls back to an empty string in the same way, for example for a result set
            // with no Village column.
            try { reg.Village = dbRecord.GetString(dbRecord.GetOrdinal("Village")); } catch (Exception) { reg.Village = ""; }
            return reg;
        }


        /// <summary>
        /// Sends the number and code to spInsertOrUpDateMobileCode. Database errors are rethrown
        /// rather than turned into false.
        /// </summary>
        public static bool InsertOrUpdateMobileCode(MobilCode _mbCode)
        {
            var result = false;

            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spInsertOrUpDateMobileCode", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;

                        cmd.Parameters.AddWithValue("@MobileNo", _mbCode.mobileno);

                        cmd.Parameters.AddWithValue("@Code", _mbCode.Code);

                        conn.Open();

                        try
                        {

                            // ExecuteNonQuery returns the affected-row count, or -1 when the
                            // procedure reports none (for instance under SET NOCOUNT ON): 1 or 0
                            // gives true, while -1 gives false without any exception.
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


        public static MobilCode GetVerifyCode(string _mbCode)
        {
            MobilCode result = null;
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {

                    using (SqlCommand cmd = new SqlCommand("spVerifyExistCode", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Code", _mbCode);
                        conn.Open();
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (dr.HasRows)
                                {
                                    while (dr.Read())
                                    {
                                        // With several matching rows only the last one read is
                                        // returned.
                                        result = FillVerifyCodeDataRecord(dr);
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
            return result;
        }

        private static MobilCode FillVerifyCodeDataRecord(IDataRecord dbRecord)
        {
            MobilCode code = new MobilCode();
            // MOBVERCODE is read outside any try, so a NULL or missing code column throws out of
            // the reader loop and through GetVerifyCode to its caller, whereas a missing MOBILE
            // only leaves mobileno unset.
            code.Code = dbRecord.GetString(dbRecord.GetOrdinal("MOBVERCODE"));
            try { code.mobileno = dbRecord.GetString(dbRecord.GetOrdinal("MOBILE")); } catch (Exception) { }

            return code;
        }
        /// <summary>
        /// Like FillVerifyCodeDataRecord, this reads the code into Code and the number into
        /// mobileno, here from the "VerificationCode" and "Mobileno" columns that GetAllMobileCode
        /// and GetAllMobileCodeByMobileNo receive.
        /// </summary>
        private static MobilCode FillVerifyCodeDataDSRecord(IDataRecord dbRecord)
        {
            MobilCode code = new MobilCode();
            // The code column is required here too: a NULL or missing VerificationCode throws to
            // the caller, while Mobileno is optional.
            code.Code = dbRecord.GetString(dbRecord.GetOrdinal("VerificationCode"));
            try { code.mobileno = dbRecord.GetString(dbRecord.GetOrdinal("Mobileno")); } catch (Exception) { }

            return code;
        }
        /// <summary>
        /// Calls the same spGetUserInfoByPkey as GetUserInfoServiceByPkey but keeps every row in a
        /// collection, which is empty when the key matches nothing.
        /// </summary>
        public static UserRegistrationCollection GetUserInfoByPkey(string _userid)
        {
            UserRegistrationCollection _userinfo = new UserRegistrationCollection();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {

                    using (SqlCommand cmd = new SqlCommand("spGetUserInfoByPkey", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@pkey", _userid);
                        conn.Open();
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (dr.HasRows)
                                {
                                    while (dr.Read())
                                    {
                                        _userinfo.Add(FillDataRecord(dr));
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
            return _userinfo;
        }



        public static bool InsertOrUpdateUser(UserRegistration _userreg, int status)
        {
            var result = false;

            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spInsertOrUpdateUser", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;

                        cmd.Parameters.AddWithValue("@Name", _userreg.Name);
                        // pid is sent here but not by InsertBMIEntries.
                        cmd.Parameters.AddWithValue("@pid", _userreg.pid);
                        cmd.Parameters.AddWithValue("@Email", _userreg.Email);
                        cmd.Parameters.AddWithValue("@phone", _userreg.phone);
                        cmd.Parameters.AddWithValue("@RegDate", _userreg.RegDate);
                        cmd.Parameters.AddWithValue("@Image", _userreg.Image);
                        cmd.Parameters.AddWithValue("@Sex", _userreg.Sex);
                        cmd.Parameters.AddWithValue("@Height", _userreg.Height);
                        cmd.Parameters.AddWithValue("@Weight", _userreg.Weight);
                        cmd.Parameters.AddWithValue("@Diet", _userreg.Diet);
                        cmd.Parameters.AddWithValue("@Address", _userreg.Address);
                        cmd.Parameters.AddWithValue("@BMI", _userreg.BMI);
                        cmd.Parameters.AddWithValue("@Age", _userreg.Age);

                        cmd.Parameters.AddWithValue("@Bp", _userreg.BP);
                        // sync, Email, RegDate and Image are written here but not read back by
                        // FillDataRecord, so a user loaded by the readers and saved again sends
                        // those properties as initialised unless the caller sets them.
                        cmd.Parameters.AddWithValue("@sync", _userreg.sync);
                        cmd.Parameters.AddWithValue("@isnew", status);
                        cmd.Parameters.AddWithValue("@Country", _userreg.Country);
                        cmd.Parameters.AddWithValue("@State", _userreg.State);
                        cmd.Parameters.AddWithValue("@District", _userreg.District);
                        cmd.Parameters.AddWithValue("@Village", _userreg.Village);

                        conn.Open();

                        try
                        {
                            // Same rule as InsertOrUpdateMobileCode: a count of 0 or more is
                            // success, and -1 gives false.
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
        /// Calls spGetALlGCode with no parameters and maps rows through the mapper
        /// FillVerifyCodeDataDSRecord.
        /// </summary>
        public static MobileCodeCollection GetAllMobileCode()
        {
            MobileCodeCollection result = new MobileCodeCollection();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {

                    using (SqlCommand cmd = new SqlCommand("spGetALlGCode", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;

                        conn.Open();
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (dr.HasRows)
                                {
                                    while (dr.Read())
                                    {
                                        // Each row becomes one entry, so repeated rows are kept as
                                        // repeated entries; no rows leaves the collection empty
                                        // rather than null.
                                        result.Add(FillVerifyCodeDataDSRecord(dr));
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
            return result;
        }


        public static MobilCode GetAllMobileCodeByMobileNo(string _mobileno)
        {
            MobilCode result = null;
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {

                    using (SqlCommand cmd = new SqlCommand("spGetALlGCode", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@MobileNo", _mobileno);
                        conn.Open();
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (dr.HasRows)
                                {
                                    while (dr.Read())
                                    {
                                        result = FillVerifyCodeDataDSRecord(dr);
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
            return result;
        }



        /// <summary>
        /// Uses the same procedure and mapper as GetUserInfoByPkey but returns a single object. It
        /// returns null when no row matches, otherwise the last row read, unlike
        /// GetUserInfoByPkeyID, which never returns null.
        /// </summary>
        public static UserRegistration GetUserInfoServiceByPkey(string _userid)
        {
            UserRegistration _userinfo = null;
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {

                    using (SqlCommand cmd = new SqlCommand("spGetUserInfoByPkey", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@pkey", _userid);

                        conn.Open();
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (dr.HasRows)
                                {
                                    while (dr.Read())
                                    {
                                        _userinfo = FillDataRecord(dr);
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
            return _userinfo;
        }



        /// <summary>
        /// Writes one BMI entry through spInsertBMIUser from eight of the user's properties; pid
        /// and the profile fields are not sent. The success rule matches the other writers: for
        /// example, one inserted row returns 1 and gives true.
        /// </summary>
        public static bool InsertBMIEntries(UserRegistration _user)
        {
            var result = false;

            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spInsertBMIUser", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                    
                        cmd.Parameters.AddWithValue("@Name", _user.Name);
                        cmd.Parameters.AddWithValue("@Email", _user.Email);
                        cmd.Parameters.AddWithValue("@phone", _user.phone);
                        cmd.Parameters.AddWithValue("@RegDate", _user.RegDate);
                        cmd.Parameters.AddWithValue("@Height", _user.Height);
                        cmd.Parameters.AddWithValue("@Weight", _user.Weight);
                        cmd.Parameters.AddWithValue("@BMI", _user.BMI);
                        cmd.Parameters.AddWithValue("@BP", _user.BP);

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

    }
}
