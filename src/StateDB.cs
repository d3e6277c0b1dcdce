/*
 * Lists the states of one country by calling spGetAllStateByCountryId and mapping each row into a
 * State with FillDataRecord. An unknown country id, or any empty result, gives an empty
 * StateCollection.
 */
using System;
using System.Text;
using dorreVex.BO;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace dorreVex.DB
{
 public  class StateDB
 {
     public static StateCollection GetAllStateByCountryId(int CountryId)
     {
         StateCollection _Statecol = new StateCollection();
         using (SqlConnection Con = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
         {
             try
             {
                 using (SqlCommand com = new SqlCommand("spGetAllStateByCountryId",Con))
                 {
                     com.CommandType = CommandType.StoredProcedure;
                     com.Parameters.AddWithValue("@CountryId", CountryId);
                     Con.Open();
                     using (SqlDataReader dbReader=com.ExecuteReader())
                     {
                         try
                         {
                             if (dbReader.HasRows)
                             {
                                 while (dbReader.Read())
                                 {
                                     _Statecol.Add(FillDataRecord(dbReader));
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
         return _Statecol;
     }

     /// <summary>
     /// The typed getters need exact column types: CountryId must be int for GetInt32, and pkey
     /// must be bigint for GetInt64. For example, a pkey column of type int makes GetInt64 throw
     /// InvalidCastException. The catch swallows it, pkey stays at its default, and Name and
     /// fkCountry still fill.
     /// </summary>
     private static State FillDataRecord(IDataRecord dbrecord)
     { 
         State _State= new State();
         try
         {
             _State.Name = dbrecord.GetString(dbrecord.GetOrdinal("Name"));

         }
         catch (Exception ex)
         { }
         try
         {
             _State.fkCountry = dbrecord.GetInt32(dbrecord.GetOrdinal("CountryId"));

         }
         catch (Exception ex)
         { }
         try
         {
             _State.pkey = dbrecord.GetInt64(dbrecord.GetOrdinal("pkey"));

         }
         catch (Exception ex)
         { }
         return _State;
     }
 }
}
