/*
 * Manages registered user profiles in SQL Server through stored procedures and keeps the ASP.NET
 * Membership account with the same key in step. Writes each open a connection on the dorrevexlayer
 * string, run one procedure and return a bool. The insert also creates a Membership account inside
 * a transaction and commits the profile only if that succeeds; the update copies the new email to
 * an existing account. Readers map rows with FillDataRecord or, for the paged role listing,
 * FillDataRecordWithRole, filling unreadable optional columns with defaults or leaving them unset.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Configuration;
using dorreVex.BO;
using System.Data;
using System.Web.Security;


namespace dorreVex.DB
{
    public class UserProfileDB
    {
        #region "Generic FIll Method"

        /// <summary>
        /// Insert and update Registered user into database
        /// </summary>
        /// <param name="_userp"></param>
        /// <returns></returns>
        public static bool InsertOrUpdateUserProfile(UserProfile _userp)
        {
            bool IsSubmitted = false;
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                // status is assigned on both branches below: through CreateUser's out parameter,
                // or directly when the account already exists.
                MembershipCreateStatus status;
                // Declared outside the try so the Membership step after the database call can
                // commit or roll back this same transaction.
                SqlTransaction transaction = null;
                try
                {

                    using (SqlCommand cmd = new SqlCommand("spInsertOrUpdateRegistration", connection))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Pkey", _userp.pkey);
                        cmd.Parameters.AddWithValue("@UserName", _userp.UserName);
                        cmd.Parameters.AddWithValue("@EmailAddress", _userp.Email);
                        cmd.Parameters.AddWithValue("@Phone", _userp.Phone);
                        cmd.Parameters.AddWithValue("@Image", _userp.Image);

                        connection.Open();
                        // The transaction begins after Open and is attached to the command, so the
                        // procedure's writes stay pending until the Membership outcome below
                        // decides whether they are kept.
                        transaction = connection.BeginTransaction();
                        cmd.Transaction = transaction;
                        try
                        {
                            // This sets IsSubmitted only provisionally. The Membership step below
                            // overwrites it on both paths, so the returned value reflects the
                            // account outcome rather than the row count.
                            if (cmd.ExecuteNonQuery() >= 0)
                            {
                                IsSubmitted = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            connection.Close();
                            throw ex;
                        }
                    }
                }
                catch (Exception ex)
                {
                    connection.Close();
                    throw ex;
                }
                // Runs only after the database call succeeded, since any failure above rethrows.
                // An existing account (an update) is kept; else one is created, with question and
                // answer null and unapproved, so sign-in stays blocked until it is approved
                // elsewhere. The profile row is committed only with an account, else rolled back.
                if (Membership.GetUser(_userp.pkey) == null)
                    Membership.CreateUser(_userp.pkey, _userp.password, _userp.Email, null, null, false, out status);
                else
                    status = MembershipCreateStatus.Success;
                // For example, if CreateUser reports DuplicateEmail, status differs from Success,
                // so the profile write is rolled back and false is returned.
                if (status.Equals(MembershipCreateStatus.Success))
                {
                    transaction.Commit();
                    IsSubmitted = true;
                }
                else
                {
                    transaction.Rollback();
                    IsSubmitted = false;
                }
                connection.Close();
            }

            return IsSubmitted;
        }

        /// <summary>
        /// Deleting registered user into database
        /// </summary>
        /// <param name="_userp"></param>
        /// <returns></returns>
        public static bool DeleteRegisterUser(string _userp)
        {
            bool IsSubmitted = false;
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {

                    // Only the profile row is deleted through this procedure; no Membership
                    // account is touched.
                    using (SqlCommand cmd = new SqlCommand("DeleteRegisterUser", connection))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Pkey", _userp);
                        connection.Open();
                        try
                        {
                            // A row count of zero or more gives true. A count of -1 leaves false,
                            // and database errors are rethrown rather than returned as false.
                            if (cmd.ExecuteNonQuery() >= 0)
                            {
                                IsSubmitted = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            connection.Close();
                            throw ex;
                        }
                    }

                }
                catch (Exception ex)
                {
                    connection.Close();
                    throw ex;
                }

                connection.Close();
            }

            return IsSubmitted;
        }

        public static UserProfile GetUserInfoByUserId(string _user)
        {
            // Returns null when the procedure yields no rows. When it yields several, only the
            // first row is mapped and the rest are ignored.
            UserProfile _userprofile = null;
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spGetUserInfoByUserId", connection))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@pkey", _user);
                        connection.Open();
                        using (SqlDataReader DataReader = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (DataReader.HasRows)
                                {
                                    if (DataReader.Read())
                                    {
                                        // Uses FillDataRecord, so the result carries Comment and
                                        // IsApproved but no RoleName.
                                        _userprofile = FillDataRecord(DataReader);
                                    }
                                   
                                }
                            }
                            catch (Exception ex)
                            {
                                DataReader.Close();
                                throw ex;
                            }
                            DataReader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    connection.Close();
                    throw ex;
                }
                connection.Close();
            }
            return _userprofile;
        }


        #region "Generic FIll Method"

        /// <summary>
        /// This method used for returning data table to the object as automated entity class
        /// </summary>
        /// <param name="dbRecord">database datarecord</param>
        /// <returns>UserProfileEntityClass</returns>
        private static UserProfile FillDataRecordWithRole(IDataRecord dbRecord)
        {
            UserProfile UserProf = new UserProfile();
            // Pkey is read without a fallback, so a missing or NULL key throws and stops the
            // caller's read loop. Every later column has its own try.
            UserProf.pkey = dbRecord.GetString(dbRecord.GetOrdinal("Pkey"));
            try
            {
                UserProf.UserName = dbRecord.GetString(dbRecord.GetOrdinal("UserName"));
            }
            catch (Exception ex) { UserProf.UserName = "NA"; }
            try
            {
                UserProf.Email = dbRecord.GetString(dbRecord.GetOrdinal("EmailAddress"));
            }
            catch (Exception ex)
            { UserProf.Email = "NA@NA.COM"; }
            try
            {
                UserProf.Phone = dbRecord.GetString(dbRecord.GetOrdinal("Phone"));
            }
            catch (Exception ex)
            { UserProf.Phone = "0000000000"; }
            try
            {
                // The indexer returns DBNull for a NULL column, and the cast to byte[] then
                // throws, so a NULL image ends up as null. Signature below has no fallback and
                // keeps the new object's own value.
                UserProf.Image = (byte[])dbRecord["Image"];
            }
            catch (Exception ex)
            { UserProf.Image = null; }
            try
            {
                UserProf.Signature = (byte[])dbRecord["Signature"];
            }
            catch (Exception ex)
            {

            }
            try
            {
                // isupdated has to be an int column. When it cannot be read, the profile is given
                // 1.
                UserProf.isUpdated = dbRecord.GetInt32(dbRecord.GetOrdinal("isupdated"));
            }
            catch (Exception ex)
            { UserProf.isUpdated = 1; }
            try
            {
                // lastTransectionID and qualification have no fallback; when unreadable, their
                // properties stay as the new object holds them.
                UserProf.lastTransaction = dbRecord.GetInt32(dbRecord.GetOrdinal("lastTransectionID"));
            }
            catch (Exception ex)
            {
            }
            try
            {
                UserProf.qualification = dbRecord.GetString(dbRecord.GetOrdinal("qualification"));
            }
            catch (Exception ex)
            {
            }
            try
            {
                // RoleName is the column this mapper reads beyond FillDataRecord, which reads
                // Comment and IsApproved instead.
                UserProf.RoleName = dbRecord.GetString(dbRecord.GetOrdinal("RoleName"));
            }
            catch (Exception ex)
            {
            }
            try
            {
                // Convert.ToChar accepts a char or a one-character string. NULL, an empty string
                // or a longer string lands in the catch and gives 'N'.
                UserProf.IsDeleted = Convert.ToChar(dbRecord["IsDeleted"]);
            }
            catch (Exception ex)
            {
                UserProf.IsDeleted = 'N';
            }

            return UserProf;
        }

        private static UserProfile FillDataRecord(IDataRecord dbRecord)
        {
            UserProfile UserProf = new UserProfile();
            // Uses the same column mapping and defaults as FillDataRecordWithRole except for the
            // last two columns. Pkey again has no fallback.
            UserProf.pkey = dbRecord.GetString(dbRecord.GetOrdinal("Pkey"));
            try
            {
                UserProf.UserName = dbRecord.GetString(dbRecord.GetOrdinal("UserName"));
            }
            catch (Exception ex) { UserProf.UserName = "NA"; }
            try
            {
                UserProf.IsDeleted = Convert.ToChar(dbRecord["IsDeleted"]);
            }
            catch (Exception ex)
            {
                UserProf.IsDeleted = 'N';
            }
            try
            {
                UserProf.Email = dbRecord.GetString(dbRecord.GetOrdinal("EmailAddress"));
            }
            catch (Exception ex)
            { UserProf.Email = "NA@NA.COM"; }
            try
            {
                UserProf.Phone = dbRecord.GetString(dbRecord.GetOrdinal("Phone"));
            }
            catch (Exception ex)
            { UserProf.Phone = "0000000000"; }
            try
            {
                UserProf.Image = (byte[])dbRecord["Image"];
            }
            catch (Exception ex)
            { UserProf.Image = null; }
            try
            {
                UserProf.Signature = (byte[])dbRecord["Signature"];
            }
            catch (Exception ex)
            {

            }
            try
            {
                UserProf.isUpdated = dbRecord.GetInt32(dbRecord.GetOrdinal("isupdated"));
            }
            catch (Exception ex)
            { UserProf.isUpdated = 1; }
            try
            {
                UserProf.lastTransaction = dbRecord.GetInt32(dbRecord.GetOrdinal("lastTransectionID"));
            }
            catch (Exception ex)
            {
            }
            try
            {
                UserProf.qualification = dbRecord.GetString(dbRecord.GetOrdinal("qualification"));
            }
            catch (Exception ex)
            {
            }
            try
            {
                // The approval comment comes from a column named Comment. When that column is
                // absent or NULL, the property stays as the new object holds it.
                UserProf.ApprovalStringComment = dbRecord.GetString(dbRecord.GetOrdinal("Comment"));
            }
            catch (Exception ex)
            {
            }
            try
            {
                // Convert.ToInt16 turns a bit column's true or false into 1 or 0. A NULL raises
                // InvalidCastException and leaves IsApproved unset.
                UserProf.IsApproved = Convert.ToInt16(dbRecord["IsApproved"]);
            }
            catch (Exception ex)
            {
            }

            return UserProf;
        }
        #endregion

        #region "Get all user Information"
        /// <summary>
        /// Get All User Info
        /// </summary>
        /// <returns></returns>
        public static UserProfileCollection GetAllUserInfo()
        {
            // Lists every row that spGetAllUserInfo returns, mapped with FillDataRecord. No rows
            // gives an empty collection.
            UserProfileCollection UserProfList = new UserProfileCollection();
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spGetAllUserInfo", connection))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        connection.Open();
                        using (SqlDataReader DataReader = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (DataReader.HasRows)
                                {
                                    while (DataReader.Read())
                                    {
                                        UserProfList.Add(FillDataRecord(DataReader));
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                DataReader.Close();
                                throw ex;
                            }
                            DataReader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    connection.Close();
                    throw ex;
                }
                connection.Close();
            }
            return UserProfList;
        }

        #endregion

        #region Get All user info with roles
        /// <summary>
        /// Get All User Info
        /// </summary>
        /// <returns></returns>
        public static UserProfileCollection GetAllUserInfoWithRole(ref long TotalRows, String Search, long PageNo, long NoOfRecords)
        {
            // Reads two result sets in turn: first the page of users, each mapped with
            // FillDataRecordWithRole, then a count row whose first cell is written to TotalRows.
            UserProfileCollection UserProfList = new UserProfileCollection();
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetAllUserInfoWithRole", connection))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        // PageNo and NoOfRecords are long, so SqlParameter infers bigint for both.
                        cmd.Parameters.Add(new SqlParameter("@Page", PageNo));
                        cmd.Parameters.Add(new SqlParameter("@RecsPerPage", NoOfRecords));
                        // A null Search and an empty Search take the same branch, so both reach
                        // the procedure as a null value rather than as the text.
                        if (!string.IsNullOrEmpty(Search))
                        {
                            cmd.Parameters.Add(new SqlParameter("@Search", Search));
                        }
                        else
                        {
                            cmd.Parameters.Add(new SqlParameter("@Search", null));
                        }
                        connection.Open();
                        using (SqlDataReader DataReader = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (DataReader.HasRows)
                                {
                                    while (DataReader.Read())
                                    {
                                        UserProfList.Add(FillDataRecordWithRole(DataReader));
                                    }
                                    // NextResult moves to the count set. This step runs only when
                                    // the page itself had rows, so an empty page leaves TotalRows
                                    // as the caller passed it in.
                                    DataReader.NextResult();
                                    if (DataReader.HasRows)
                                    {
                                        DataReader.Read();
                                        // Only the first column of the first count row is read.
                                        // For example, a cell holding 237 becomes 237L; a NULL
                                        // here throws and is rethrown to the caller.
                                        TotalRows = Convert.ToInt64(DataReader[0]);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                DataReader.Close();
                                throw ex;
                            }
                            DataReader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    connection.Close();
                    throw ex;
                }
                connection.Close();
            }
            return UserProfList;
        }

        public static List<string> GetAllUserInfoWithRoleByUserId(string UserId, ref string RoleName)
        {
            // Loads both result sets into a DataSet. The first row of the first table supplies
            // RoleName, and every row of the second table adds its LabIdPkey, converted to a
            // string, to the returned list.
            List<string> LabNames = new List<string>();
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetAllUserInfoWithRoleByUserId", connection))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Pkey", UserId);
                        // The connection is opened before Fill, so the adapter leaves it open and
                        // the Close calls below end it.
                        connection.Open();
                        DataSet dset = new DataSet();
                        SqlDataAdapter adapt = new SqlDataAdapter(cmd);
                        adapt.Fill(dset);
                        if (dset.Tables.Count > 0)
                        {
                            // With no rows in the first table, RoleName keeps the caller's value.
                            // With no second table, the list comes back empty.
                            if (dset.Tables[0].Rows.Count > 0)
                            {
                                RoleName = Convert.ToString(dset.Tables[0].Rows[0]["RoleName"]);
                            }
                            if (dset.Tables.Count > 1)
                            {
                                foreach (DataRow dr in dset.Tables[1].Rows)
                                {
                                    LabNames.Add(Convert.ToString(dr["LabIdPkey"]));
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    connection.Close();
                    throw ex;
                }
                connection.Close();
            }
            return LabNames;
        }
        #endregion
        #region "Registered User  - Update account information"

        /// <summary>
        /// Update Registration for dorreVex
        /// </summary>
        /// <param name="_userp"></param>
        /// <returns></returns>
        public static bool UpdateUserProfile(UserProfile _userp)
        {
            // Updates the profile row through UpdateRegistration, then copies only the email onto
            // the Membership account. Name, phone and the other fields stay in the database only.
            bool IsSubmitted = false;
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {

                    using (SqlCommand cmd = new SqlCommand("UpdateRegistration", connection))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Pkey", _userp.pkey);
                        cmd.Parameters.AddWithValue("@UserName", _userp.UserName);
                        cmd.Parameters.AddWithValue("@EmailAddress", _userp.Email);
                        cmd.Parameters.AddWithValue("@Phone", _userp.Phone);
                        cmd.Parameters.AddWithValue("@Image", _userp.Image);
                        cmd.Parameters.AddWithValue("@Signature", _userp.Signature);
                        // @lastTansID has to match the procedure's parameter name exactly; it is
                        // fed from lastTransaction.
                        cmd.Parameters.AddWithValue("@lastTansID", _userp.lastTransaction);
                        cmd.Parameters.AddWithValue("@qualification", _userp.qualification);
                        

                        connection.Open();
                        try
                        {
                            // IsSubmitted comes only from the row count, and the Membership update
                            // below does not change it. If that update throws, the exception
                            // reaches the caller after the database change is already in place.
                            if (cmd.ExecuteNonQuery() >= 0)
                            {
                                IsSubmitted = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            connection.Close();
                            throw ex;
                        }
                    }
                }
                catch (Exception ex)
                {
                    connection.Close();
                    throw ex;
                }

                // GetUser returns null when no account exists for pkey: then only the profile row
                // is updated.
                MembershipUser userUpdate = Membership.GetUser(_userp.pkey);
                if (userUpdate != null)
                {
                    userUpdate.Email = _userp.Email;
                    Membership.UpdateUser(userUpdate);
                }
                connection.Close();
            }

            return IsSubmitted;
        }

        /// <summary>
        /// Deleting Operator information with respect to operator key
        /// </summary>
        /// <param name="operatorkey"></param>
        /// <returns></returns>
        public static bool DeleteUserProfile(string operatorkey)
        {
            bool IsSubmitted = false;
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {

                    using (SqlCommand cmd = new SqlCommand("DeleteRegistration", connection))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        // The operator key is bound as @operatorID, not as the @Pkey used by the
                        // other procedures in this class.
                        cmd.Parameters.AddWithValue("@operatorID", operatorkey);
                        connection.Open();
                        try
                        {
                            // The procedure's first result cell decides the outcome: 1 yields
                            // false and any other number yields true. With no result set,
                            // ExecuteScalar returns null, which converts to 0 and also yields
                            // true; a DBNull cell throws and is rethrown.
                            if (Convert.ToInt16(cmd.ExecuteScalar()) == 1)
                            {
                                IsSubmitted = false;
                            }
                            else
                            {
                                IsSubmitted = true;
                            }

                        }
                        catch (Exception ex)
                        {
                            connection.Close();
                            throw ex;
                        }
                    }
                }
                catch (Exception ex)
                {
                    connection.Close();
                    throw ex;
                }

                connection.Close();
            }

            return IsSubmitted;
        }
        #endregion

        #endregion
    }
}
