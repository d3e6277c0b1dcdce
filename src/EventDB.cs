/*
 * Reads and writes screening event rows through three stored procedures. Each result row is mapped
 * into an Event by one shared mapper. GetAllEvents and GetEventDetailsByPkey both pass a
 * SqlDataReader row by row to FillDataRecord. That mapper requires a pkey column and treats every
 * other column as optional. InsertOrUpdateEvent sends an Event's fields as procedure parameters
 * and reports whether the call returned a non-negative count.
 */
using System;
using System.Text;
using dorreVex.BO;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;

namespace dorreVex.DB
{
   /// <summary>
   /// Static data-access methods for screening events. Each call opens its own connection from the
   /// "dorrevexlayer" connection string and closes it before returning or rethrowing.
   /// </summary>
   public class EventDB
    {
       /// <summary>
       /// Returns every row of spGetAllEvents as an Event, in the order the procedure yields them.
       /// An empty result gives an empty collection, never null.
       /// </summary>
       public static EventCollection GetAllEvents()
       {
           EventCollection _EventCollection = new EventCollection();
           // The connection string is read before the try, so a missing "dorrevexlayer" entry
           // throws when the null settings object is dereferenced, and the catch below never sees
           // it.
           using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
           {
               try
               {
                   using (SqlCommand cmd = new SqlCommand("spGetAllEvents", conn))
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
                                       // A row whose pkey cannot be read makes FillDataRecord
                                       // throw, which aborts the whole call, and the partly filled
                                       // collection is discarded.
                                       _EventCollection.Add(FillDataRecord(dr));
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
           return _EventCollection;

       }
       
/// <summary>
/// Builds an Event from the current reader row. Only pkey is mandatory: a missing column or a NULL
/// there throws to the caller. Every other field is read in its own try. A missing column, a NULL
/// or a type mismatch leaves only that property at its default, and the rest still fill.
/// </summary>
private static Event FillDataRecord(IDataRecord dbRecord)
{

   Event _event = new Event();

    _event.pkey = dbRecord.GetString(dbRecord.GetOrdinal("pkey"));

try
{
    _event.Description = dbRecord.GetString(dbRecord.GetOrdinal("Description"));
}
catch (Exception)
{
}
try
{
    // The Name property is filled from the column named eventname, not Name.
    _event.Name = dbRecord.GetString(dbRecord.GetOrdinal("eventname"));
}
catch (Exception)
{
}
try
{
    _event.FromDate = dbRecord.GetDateTime(dbRecord.GetOrdinal("FromDate"));
}
catch (Exception)
{
}
try
{
    _event.ToDate = dbRecord.GetDateTime(dbRecord.GetOrdinal("ToDate"));
}
catch (Exception)
{
}
try
{
    _event.State = dbRecord.GetString(dbRecord.GetOrdinal("State"));
}
catch (Exception)
{
}
try
{
    _event.ZipCode = dbRecord.GetString(dbRecord.GetOrdinal("ZipCode"));
}
catch (Exception)
{

}
try
{
    // Country is filled from the CountryId column through GetString, which does no conversion, so
    // a non-character column there leaves Country unset.
    _event.Country = dbRecord.GetString(dbRecord.GetOrdinal("CountryId"));
}
catch (Exception)
{

}
try
{
    _event.District = dbRecord.GetString(dbRecord.GetOrdinal("District"));
}
catch (Exception)
{

}
try
{
    _event.Village = dbRecord.GetString(dbRecord.GetOrdinal("Village"));
}
catch (Exception)
{

}

return _event;

        }

       public static bool InsertOrUpdateEvent(Event _event, int Isnew)
       {
           bool result = false;

           using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
           {
               try
               {
                   using (SqlCommand cmd = new SqlCommand("spInsertOrUpdateEvents", conn))
                   {
                       cmd.CommandType = System.Data.CommandType.StoredProcedure;

                       // Null strings become DBNull.Value because SqlClient treats a parameter
                       // whose Value is null as not supplied.
                       cmd.Parameters.AddWithValue("@Pkey", (object)_event.pkey ?? DBNull.Value);
                       cmd.Parameters.AddWithValue("@Description", (object)_event.Description ?? DBNull.Value);
                       cmd.Parameters.AddWithValue("@eventname", (object)_event.Name ?? DBNull.Value);
                       cmd.Parameters.AddWithValue("@Fromdate", _event.FromDate);
                       cmd.Parameters.AddWithValue("@ToDate", _event.ToDate);
                       cmd.Parameters.AddWithValue("@State", (object)_event.State ?? DBNull.Value);
                       cmd.Parameters.AddWithValue("@CountryId", (object)_event.Country ?? DBNull.Value);
                       cmd.Parameters.AddWithValue("@IsNew", Isnew);
                       cmd.Parameters.AddWithValue("@ZipCode", (object)_event.ZipCode ?? DBNull.Value);
                       cmd.Parameters.AddWithValue("@District", (object)_event.District ?? DBNull.Value);
                       cmd.Parameters.AddWithValue("@Village", (object)_event.Village ?? DBNull.Value);
                       conn.Open();
                       try
                       {
                           // ExecuteNonQuery returns the affected-row count, or -1 when no count
                           // is reported, for example under SET NOCOUNT ON. Only 0 or more sets
                           // result to true, so a -1 return gives false even though no exception
                           // was raised.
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
       /// Fetches one event by pkey. If the procedure yields several rows, the loop keeps
       /// overwriting _event and the last row wins. With no rows the method returns null.
       /// </summary>
       public static Event GetEventDetailsByPkey(string EventID)
       {
              Event _event = null;
           using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
           {
               try
               {
                   using (SqlCommand cmd = new SqlCommand("spGetEventDetailByPkey", conn))
                   {
                       cmd.CommandType = System.Data.CommandType.StoredProcedure;
                       cmd.Parameters.AddWithValue("@pkey", EventID);

                       conn.Open();
                       using (SqlDataReader dr = cmd.ExecuteReader())
                       {

                           try
                           {
                               if (dr.HasRows)
                               {

                                   while (dr.Read())
                                   {
                                       _event = FillDataRecord(dr);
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
           return _event;

       }

    }
}
