/*
 * Queries and writes the link between users and events, mapping reader rows into RelEventUser
 * objects gathered in an EventUserCollection. Two mappers serve the queries. FillDataRecord reads
 * a short row shape and is used only by GetAllUserEventByMobileNo. FillServiceDataRecord reads the
 * full registration and health profile and backs the mobile-number detail, event, date-range and
 * lab lookups. InsertOrUpdateUserEvent is the one write path, passing three identifiers to a
 * stored procedure and reporting success from the returned row count.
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
   /// Holds only static methods and keeps no state between calls.
   /// </summary>
   public class EventUserDB
    {
       public static EventUserCollection GetAllUserEventByMobileNo(string key)
       {
           EventUserCollection _EventUserCollection = new EventUserCollection();
           using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
           {
               try
               {
                   using (SqlCommand cmd = new SqlCommand("spGetAllUserEventByMobileNo", conn))
                   {
                       cmd.CommandType = System.Data.CommandType.StoredProcedure;
                       cmd.Parameters.AddWithValue("@mobno", key);

                       conn.Open();
                       using (SqlDataReader dr = cmd.ExecuteReader())
                       {

                           // On a read or mapping error the reader is closed and the exception
                           // rethrown. The outer catch then closes the connection and rethrows the
                           // same exception object to the caller.
                           try
                           {
                               if (dr.HasRows)
                               {

                                   // HasRows only guards the loop, so an empty result simply
                                   // leaves the collection empty.
                                   while (dr.Read())
                                   {
                                       // Uses the short mapper, so the PCODE, contact and health
                                       // fields of each RelEventUser are not read here.
                                       _EventUserCollection.Add(FillDataRecord(dr));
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
           return _EventUserCollection;

       }
       /// <summary>
       /// Maps the short row shape. UserId is required and throws to the caller if missing or NULL.
       /// The other columns are optional and are set only when present with the expected SQL type.
       /// </summary>
       private static RelEventUser FillDataRecord(IDataRecord dbRecord)
       {

           RelEventUser _User = new RelEventUser();
           _User.UserId = dbRecord.GetString(dbRecord.GetOrdinal("UserId"));
           try
           {
               // eventname is filled from the column named lab, whereas FillServiceDataRecord
               // reads it from a column named eventname.
               _User.eventname = dbRecord.GetString(dbRecord.GetOrdinal("lab"));
           }
           catch (Exception)
           {
           }
           try
           {
               _User.Name = dbRecord.GetString(dbRecord.GetOrdinal("Name"));
           }
           catch (Exception)
           {
           }
           try
           {
               _User.District = dbRecord.GetString(dbRecord.GetOrdinal("District"));
           }
           catch (Exception)
           {
           }



           try
           {
               _User.Village = dbRecord.GetString(dbRecord.GetOrdinal("Village"));
           }
           catch (Exception)
           {
           }
           try
           {
               // date comes from the TDATE column, which must be a SQL date/time type for
               // GetDateTime to succeed.
               _User.date = dbRecord.GetDateTime(dbRecord.GetOrdinal("TDATE"));
           }
           catch (Exception)
           {
           }
           return _User;

       }


       /// <summary>
       /// Writes one user-event link through spInsertOrUPdateUserEvent. Returns true when the
       /// procedure reports 0 or more affected rows and false on -1. A database error is rethrown
       /// after the connection is closed.
       /// </summary>
       public static bool InsertOrUpdateUserEvent(RelEventUser _eve)
       {
           bool result = false;

           using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
           {
               try
               {
                   using (SqlCommand cmd = new SqlCommand("spInsertOrUPdateUserEvent", conn))
                   {
                       cmd.CommandType = System.Data.CommandType.StoredProcedure;

                       // These three values get no DBNull substitution, unlike
                       // EventDB.InsertOrUpdateEvent, so each is sent exactly as the object holds
                       // it.
                       cmd.Parameters.AddWithValue("@pkey", _eve.pkey);
                       // The labid property is what fills the @eventId parameter.
                       cmd.Parameters.AddWithValue("@eventId", _eve.labid);
                       cmd.Parameters.AddWithValue("@UserId", _eve.UserId);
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
       /// Takes the same lookup key as GetAllUserEventByMobileNo but runs
       /// spGetAllUserEventDetailByMobileNo and the full mapper, so each result also carries the
       /// profile and health fields.
       /// </summary>
       public static EventUserCollection GetAllUserEventDetailByMobileNo(string MobileNo)
       {
           EventUserCollection _EventUserCollection = new EventUserCollection();
           using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
           {
               try
               {
                   using (SqlCommand cmd = new SqlCommand("spGetAllUserEventDetailByMobileNo", conn))
                   {
                       cmd.CommandType = System.Data.CommandType.StoredProcedure;
                       cmd.Parameters.AddWithValue("@mobno", MobileNo);

                       conn.Open();
                       using (SqlDataReader dr = cmd.ExecuteReader())
                       {

                           try
                           {
                               if (dr.HasRows)
                               {

                                   while (dr.Read())
                                   {
                                       _EventUserCollection.Add(FillServiceDataRecord(dr));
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
           return _EventUserCollection;

       }
       /// <summary>
       /// Maps the full row shape used by four queries. UserId is required, and each other property
       /// is read in isolation, so one absent or NULL column leaves only that property at its
       /// default. The typed getters do no conversion. sync and AGE must be int columns, and
       /// HEIGHT, WEIGHT and BMI must be SQL float columns; otherwise that single value is skipped.
       /// </summary>
       private static RelEventUser FillServiceDataRecord(IDataRecord dbRecord)
       {

           RelEventUser _eventuser = new RelEventUser();
           _eventuser.UserId = dbRecord.GetString(dbRecord.GetOrdinal("UserId"));
           try
           {
               _eventuser.eventname = dbRecord.GetString(dbRecord.GetOrdinal("eventname"));
           }
           catch (Exception)
           {
           }
           try
           {
               // pkey is optional in this shape, so a row without it yields a RelEventUser with
               // pkey unset rather than an error.
               _eventuser.pkey = dbRecord.GetString(dbRecord.GetOrdinal("pkey"));
           }
           catch (Exception)
           {
           }
           try
           {
               _eventuser.PCODE = dbRecord.GetString(dbRecord.GetOrdinal("PCODE"));
           }
           catch (Exception)
           {
           }

           try
           {
               // EventId is read with GetString, so an integer EventId column fails here and
               // leaves the property unset.
               _eventuser.EventId = dbRecord.GetString(dbRecord.GetOrdinal("EventId"));
           }
           catch (Exception)
           {
           }

           try
           {
               _eventuser.Name = dbRecord.GetString(dbRecord.GetOrdinal("Name"));
           }
           catch (Exception)
           {
           }
           try
           {
               _eventuser.District = dbRecord.GetString(dbRecord.GetOrdinal("District"));
           }
           catch (Exception)
           {
           }
           try
           {
               _eventuser.Village = dbRecord.GetString(dbRecord.GetOrdinal("Village"));

           }
           catch (Exception)
           {
           }
           try
           {
               _eventuser.Email = dbRecord.GetString(dbRecord.GetOrdinal("Email"));

           }
           catch (Exception)
           {
           }
           try
           {
               // phone is filled from the MOBILE column.
               _eventuser.phone = dbRecord.GetString(dbRecord.GetOrdinal("MOBILE"));

           }
           catch (Exception)
           {
           }
           try
           {
               _eventuser.LABNO = dbRecord.GetString(dbRecord.GetOrdinal("LABNO"));

           }
           catch (Exception)
           {
           }

           try
           {
               // A bit or smallint sync column would fail GetInt32 and leave sync at its default.
               _eventuser.sync = dbRecord.GetInt32(dbRecord.GetOrdinal("sync"));

           }
           catch (Exception)
           {
           }
           try
           {
               _eventuser.RegDate = dbRecord.GetDateTime(dbRecord.GetOrdinal("Regdate"));

           }
           catch (Exception)
           {
           }
           try
           {
               _eventuser.Height = dbRecord.GetDouble(dbRecord.GetOrdinal("HEIGHT"));

           }
           catch (Exception)
           {
           }
           try
           {
               _eventuser.Weight = dbRecord.GetDouble(dbRecord.GetOrdinal("WEIGHT"));

           }
           catch (Exception)
           {
           }
           try
           {
               _eventuser.Diet = dbRecord.GetString(dbRecord.GetOrdinal("DIET"));

           }
           catch (Exception)
           {
           }
           try
           {
               _eventuser.Sex = dbRecord.GetString(dbRecord.GetOrdinal("Sex"));

           }
           catch (Exception)
           {
           }
           try
           {
               _eventuser.Address = dbRecord.GetString(dbRecord.GetOrdinal("address"));

           }
           catch (Exception)
           {
           }
           try
           {
               // BMI is taken from the row as stored and is not computed here from Height and
               // Weight.
               _eventuser.BMI = dbRecord.GetDouble(dbRecord.GetOrdinal("BMI"));

           }
           catch (Exception)
           {
           }
           try
           {
               // Age likewise comes straight from the row and is not derived from any date field
               // here.
               _eventuser.Age = dbRecord.GetInt32(dbRecord.GetOrdinal("AGE"));

           }
           catch (Exception)
           {
           }
           try
           {
               _eventuser.Bp = dbRecord.GetString(dbRecord.GetOrdinal("Bp"));

           }
           catch (Exception)
           {
           }
           try
           {
               _eventuser.Country = dbRecord.GetString(dbRecord.GetOrdinal("Country"));

           }
           catch (Exception)
           {
           }
            try
            {
                _eventuser.State = dbRecord.GetString(dbRecord.GetOrdinal("State"));

            }
           catch (Exception)
           {
           }
           
           return _eventuser;

       }

       public static EventUserCollection GetAllUserByEvent(string eventname)
       {
           EventUserCollection _EventUserCollection = new EventUserCollection();
           using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
           {
               try
               {
                   using (SqlCommand cmd = new SqlCommand("spGetAllUserByEvent", conn))
                   {
                       cmd.CommandType = System.Data.CommandType.StoredProcedure;
                       cmd.Parameters.AddWithValue("@Event", eventname);

                       conn.Open();
                       using (SqlDataReader dr = cmd.ExecuteReader())
                       {

                           try
                           {
                               if (dr.HasRows)
                               {

                                   while (dr.Read())
                                   {
                                       // A row without a readable UserId throws out of
                                       // FillServiceDataRecord and ends the whole query.
                                       _EventUserCollection.Add(FillServiceDataRecord(dr));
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
           return _EventUserCollection;

       }


       public static EventUserCollection GetAllUserByDate(DateTime datefrom,DateTime dateto)
       {
           EventUserCollection _EventUserCollection = new EventUserCollection();
           using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
           {
               try
               {
                   using (SqlCommand cmd = new SqlCommand("spGetAllUserByDate", conn))
                   {
                       cmd.CommandType = System.Data.CommandType.StoredProcedure;
                       cmd.Parameters.AddWithValue("@fromDate", datefrom);
                       cmd.Parameters.AddWithValue("@toDate", dateto);

                       conn.Open();
                       using (SqlDataReader dr = cmd.ExecuteReader())
                       {

                           try
                           {
                               if (dr.HasRows)
                               {

                                   while (dr.Read())
                                   {
                                       // Rows are appended in the order the procedure returns
                                       // them, with no sorting or de-duplication here.
                                       _EventUserCollection.Add(FillServiceDataRecord(dr));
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
           return _EventUserCollection;

       }
       public static EventUserCollection getAllUserByLab(string labname)
       {
           EventUserCollection _EventUserCollection = new EventUserCollection();
           using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
           {
               try
               {
                   using (SqlCommand cmd = new SqlCommand("spGetAllUserByLab", conn))
                   {
                       cmd.CommandType = System.Data.CommandType.StoredProcedure;
                       cmd.Parameters.AddWithValue("@lab", labname);

                       conn.Open();
                       using (SqlDataReader dr = cmd.ExecuteReader())
                       {

                           try
                           {
                               if (dr.HasRows)
                               {

                                   while (dr.Read())
                                   {
                                       _EventUserCollection.Add(FillServiceDataRecord(dr));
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
           return _EventUserCollection;

       }
    }
}
