/*
 * Manages which labs a user is assigned to through the DeleteLabsByUser and CreateAssignLab
 * procedures. AssignLabsToUser runs the delete and the inserts on one connection under one
 * transaction. DeleteLabsByUser runs the delete on its own, without a transaction. Both methods
 * identify the user by the same UserIDPkey value.
 */
using System;
using System.Collections.Generic;
using dorreVex.BO;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace dorreVex.DB
{
    public class tblLabsAssignToUsersDB
    {
        /// <summary>
        /// Replaces all of a user's lab assignments. The old ones are deleted as DeleteLabsByUser
        /// does, then each lab is inserted through CreateAssignLab, all in one transaction: if an
        /// insert fails, closing the connection rolls it back and the user keeps the old labs. An
        /// empty or all-blank list removes every lab and returns false.
        /// </summary>
        public static bool AssignLabsToUser(List<string> LabIDs, string UserIdPkey)
        {
            bool IsAssigned = false;
            using (SqlConnection Con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    Con.Open();
                    // Every command on this connection must be given this transaction. While the
                    // transaction is pending, SqlClient throws InvalidOperationException for any
                    // command that lacks it.
                    SqlTransaction transaction = Con.BeginTransaction();
                    // The delete must run before the inserts, or the old assignments would remain
                    // alongside the new ones. Its result is ignored.
                    using (SqlCommand com = new SqlCommand("DeleteLabsByUser", Con, transaction))
                    {
                        com.CommandType = CommandType.StoredProcedure;
                        com.Parameters.AddWithValue("@UserIDPkey", UserIdPkey);
                        com.ExecuteNonQuery();
                    }
                    foreach (string LabId in LabIDs)
                    {
                        // Blank and whitespace-only entries are skipped. A null entry makes Trim
                        // throw; the outer catch rethrows it, and the whole replacement is rolled
                        // back.
                        if (LabId.Trim().Length > 0)
                        {
                            using (SqlCommand com = new SqlCommand("CreateAssignLab", Con, transaction))
                            {
                                try
                                {
                                    com.CommandType = CommandType.StoredProcedure;
                                    com.Parameters.AddWithValue("@LabIDPKey", LabId);
                                    com.Parameters.AddWithValue("@UserIDPkey", UserIdPkey);
                                    if (com.ExecuteNonQuery() >= 0)
                                    {
                                        // Any one successful insert sets this flag, so a list with
                                        // one valid id among blanks still returns true.
                                        IsAssigned = true;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Con.Close();
                                    throw ex;
                                }
                            }
                        }
                    }
                    // Nothing is kept until this commit, which runs only after the last insert has
                    // finished.
                    transaction.Commit();
                    Con.Close();
                }
                catch (Exception ex)
                {
                    Con.Close();
                    throw ex;
                }
            }
            return IsAssigned;
        }

        /// <summary>
        /// Removes all of a user's lab assignments outside any transaction. Returns true whenever
        /// the procedure runs and reports a non-negative count, so a user who had no labs still
        /// gives true.
        /// </summary>
        public static bool DeleteLabsByUser(string UserIDPkey)
        {
           
            bool IsDeleted = false;
            using (SqlConnection Con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand com = new SqlCommand("DeleteLabsByUser", Con))
                    {
                        com.CommandType = CommandType.StoredProcedure;
                        com.Parameters.AddWithValue("@UserIDPkey", UserIDPkey);
                        Con.Open();
                        try
                        {
                            if (com.ExecuteNonQuery() >= 0)
                            {
                                IsDeleted = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Con.Close();
                            throw ex;
                        }
                    }
                    Con.Close();
                }
                catch (Exception ex)
                {
                    Con.Close();
                    throw ex;
                }
            }
            return IsDeleted;

        }

    }
}
