/*
 * Loads the full list of health sample reference entries from spGetAllHealthSampleMasterData. Each
 * row is mapped into an HSMasterData with a name, full name, low and high limits and a unit.
 * GetAllHealthMasterData drives the reader, and FillDataRecord maps one row at a time, requiring
 * pkey and tolerating failures on every other column.
 */
using System;
using System.Text;
using dorreVex.BO;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;
namespace dorreVex.DB
{
  public   class HSMaterDataDB
    {

       /// <summary>
       /// Takes no filter and returns every row the procedure yields. An empty table gives an empty
       /// collection.
       /// </summary>
       public static HSMaterDataCollection GetAllHealthMasterData()
       {
           HSMaterDataCollection _HSMaterDataCollection = new HSMaterDataCollection();
           using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
           {
               try
               {
                   using (SqlCommand cmd = new SqlCommand("spGetAllHealthSampleMasterData", conn))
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
                                       _HSMaterDataCollection.Add(FillDataRecord(dr));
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
           return _HSMaterDataCollection;

       }

private static HSMasterData FillDataRecord(IDataRecord dbRecord)
{

   HSMasterData _HSMasterData = new HSMasterData();

    // pkey is read outside any try, so a missing or NULL pkey throws and aborts the whole load.
    _HSMasterData.pkey = dbRecord.GetString(dbRecord.GetOrdinal("pkey"));

   

try
{
    _HSMasterData.HealthSample = dbRecord.GetString(dbRecord.GetOrdinal("HealthSample"));
}
catch (Exception)
{
}
try
{
    _HSMasterData.HSFullName = dbRecord.GetString(dbRecord.GetOrdinal("HSFullName"));
}
catch (Exception)
{
}

try
{
    // The limits are read as strings, so they must be character columns. A numeric column would
    // fail GetString and leave the limit unset, and any numeric comparison must parse these
    // strings first.
    _HSMasterData.LowLimit = dbRecord.GetString(dbRecord.GetOrdinal("LowLimit"));
}
catch (Exception)
{
}
try
{
    _HSMasterData.HighLimit = dbRecord.GetString(dbRecord.GetOrdinal("HighLimit"));
}
catch (Exception)
{
}
try
{
    _HSMasterData.unit = dbRecord.GetString(dbRecord.GetOrdinal("unit"));
}
catch (Exception)
{

}
return _HSMasterData;

        }






    }
}
