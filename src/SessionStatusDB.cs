/*
 * Stores and looks up session records holding a user id, a token and a creation time through
 * stored procedures. InsertOrUpdateSessionStatus writes one record together with a caller-chosen
 * IsNew value. The two lookups return a SessionStatus built by FillDataRecord, or null when no row
 * comes back. Each call opens its own connection, so this class holds no session state.
 */
using System;
using System.Text;
using dorreVex.BO;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace dorreVex.DB
{
 public  class SessionStatusDB
    {
     public static Boolean InsertOrUpdateSessionStatus(SessionStatus _SS,int Isnew)
     {
         Boolean IsAdded = false;
         using (SqlConnection Con=new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
         {
             try
             {
                 using (SqlCommand com = new SqlCommand("spInsertOrSessionStatus",Con))
                 {
                     com.CommandType = CommandType.StoredProcedure;
                     com.Parameters.AddWithValue("@UserId", _SS.UserId);
                     com.Parameters.AddWithValue("@Token", _SS.Token);
                     com.Parameters.AddWithValue("@CreateDateTime", _SS.CreateDateTime);
                     com.Parameters.AddWithValue("@IsNew", Isnew);
                     Con.Open();
                     try
                     {
                         if (com.ExecuteNonQuery() >= 0)
                         {
                             IsAdded = true;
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
         return IsAdded;

     }

     /// <summary>
     /// When several rows come back, each one overwrites _SS, so the last row read is returned.
     /// When no row comes back, the result is null rather than an empty object.
     /// </summary>
     public static SessionStatus GetSessionInformationByUserIdToken(string UserId,string token)
     {
         SessionStatus _SS = null;
         using (SqlConnection Con=new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
         {
             try
             {
                 using (SqlCommand com = new SqlCommand("spGetSessionTokenByUserId",Con))
                 {
                     com.CommandType = CommandType.StoredProcedure;
                     com.Parameters.AddWithValue("@UserId", UserId);
                     com.Parameters.AddWithValue("@Token", token);
                     Con.Open();
                     using (SqlDataReader dbReader=com.ExecuteReader())
                     {
                         try
                         {
                             if (dbReader.HasRows)
                             {
                                 while (dbReader.Read())
                                 {
                                     _SS = FillDataRecord(dbReader);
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
                 Con.Close();
                 throw ex;
             }
             Con.Close();
         }
         return _SS;
     }

     /// <summary>
     /// Returns an object even when every read fails: a row lacking all three columns gives a
     /// SessionStatus with default fields, not null. GetDateTime throws for a NULL or non-date
     /// CreateDateTime, the catch swallows it, and the field keeps its default.
     /// </summary>
     private static SessionStatus FillDataRecord(IDataRecord dbRecord)
     {
         SessionStatus _SS = new SessionStatus();
         try
         {
             _SS.UserId = dbRecord.GetString(dbRecord.GetOrdinal("UserId"));

         }
         catch (Exception ex)
         { }
         try
         {
              _SS.Token = dbRecord.GetString(dbRecord.GetOrdinal("Token"));
         }
         catch (Exception ex)
         { }
         try
         {
             _SS.CreateDateTime= dbRecord.GetDateTime(dbRecord.GetOrdinal("CreateDateTime"));
         }
         catch (Exception ex)
         { }
         return _SS;
     }



     //Get information for session by userid
     public static SessionStatus GetSessionInformationByUserId(string UserId)
     {
         // Performs the same lookup as GetSessionInformationByUserIdToken without the token
         // filter. The last row read is returned, and no rows give null.
         SessionStatus _SS = null;
         using (SqlConnection Con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
         {
             try
             {
                 using (SqlCommand com = new SqlCommand("spGetSessionStatusByUserId", Con))
                 {
                     com.CommandType = CommandType.StoredProcedure;
                     com.Parameters.AddWithValue("@UserId", UserId);
                     Con.Open();
                     using (SqlDataReader dbReader = com.ExecuteReader())
                     {
                         try
                         {
                             if (dbReader.HasRows)
                             {
                                 while (dbReader.Read())
                                 {
                                     _SS = FillDataRecord(dbReader);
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
                 Con.Close();
                 throw ex;
             }
             Con.Close();
         }
         return _SS;
     }
    }
}
