/*
 * Maintains per-device test rates and lists devices, test names and lab test prices.
 * InsertOrUpdateTestRates writes a rate for a device and sample, and GetTestRateBySampleId reads
 * one back. getAllDevices and getAllTestNames run different parameterless procedures but share
 * FillDataRecord. Each Rate they return therefore holds whichever of the rate, DeviceID, sampleId,
 * Organization and TestName columns the procedure supplied. getAllTestRateByLabID uses its own
 * mapper, FillDataRecordByLabID, producing LabRevenueType entries whose price is read with
 * GetDouble rather than GetDecimal.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using dorreVex.BO;
using dorreVex.BO.Collection;

namespace dorreVex.DB
{
    public class RateDB
    {
        public static bool InsertOrUpdateTestRates(Rate _rate)
        {
            bool retVal = false;
            using (SqlConnection dbConn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("InsertOrUpdateTestRates", dbConn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@deviceid", _rate.DeviceID);
                        cmd.Parameters.AddWithValue("@sampleId", _rate.sampleid);
                        cmd.Parameters.AddWithValue("@rate", _rate.rate);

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

        public static Rate GetTestRateBySampleId(string DeviceId,string sampleID)
        {
            Rate _rate = null;
            using (SqlConnection dbConn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetTestRateBySampleId", dbConn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@sample", sampleID);
                        cmd.Parameters.AddWithValue("@device", DeviceId); 
                        dbConn.Open();

                        using (SqlDataReader dbRecord = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (dbRecord.HasRows)
                                {
                                    while (dbRecord.Read())
                                    {
                                        _rate = FillDataRecord(dbRecord);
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
            return _rate;
        }

        /// <summary>
        /// Serves as the shared mapper for three readers, with each column read in its own try. A
        /// procedure returning only some of these columns, for example just DeviceID, still
        /// produces a Rate whose other fields stay at their defaults. "rate" must be a decimal or
        /// money column for GetDecimal; any other type or NULL leaves it at the default.
        /// </summary>
        private static Rate FillDataRecord(IDataRecord dbRecord)
        {
            Rate _rate = new Rate();
            try { _rate.rate = dbRecord.GetDecimal(dbRecord.GetOrdinal("rate")); }
            catch (Exception ex) { }
            try { _rate.DeviceID = dbRecord.GetString(dbRecord.GetOrdinal("DeviceID")); }
            catch (Exception ex) { }
            try { _rate.sampleid = dbRecord.GetString(dbRecord.GetOrdinal("sampleId")); }
            catch (Exception ex) { }
            try { _rate.Organization = dbRecord.GetString(dbRecord.GetOrdinal("Organization")); }
            catch (Exception ex) { }
            try { _rate.TestName = dbRecord.GetString(dbRecord.GetOrdinal("TestName")); }
            catch (Exception ex) { }
            return _rate;
        }

        /// <summary>
        /// Runs the parameterless spGetAllDevices and wraps each row in a Rate through
        /// FillDataRecord, so only the columns that procedure returns are filled. With no rows the
        /// result is an empty collection.
        /// </summary>
        public static RateCollection getAllDevices()
        {
            RateCollection _RateCollection = new RateCollection();
            using (SqlConnection dbConn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spGetAllDevices", dbConn))
                    {

                        cmd.CommandType = CommandType.StoredProcedure;

                        dbConn.Open();

                        using (SqlDataReader dbRecord = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (dbRecord.HasRows)
                                {
                                    while (dbRecord.Read())
                                    {
                                        _RateCollection.Add(FillDataRecord(dbRecord));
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
            return _RateCollection;
        }

        /// <summary>
        /// Follows the same pattern as getAllDevices but runs getAllTestNames. Each row becomes a
        /// Rate in which typically only the returned columns, such as TestName, are set, and the
        /// result is an empty collection when there are no rows.
        /// </summary>
        public static RateCollection getAllTestNames()
        {
            RateCollection _RateCollection = new RateCollection();
            using (SqlConnection dbConn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("getAllTestNames", dbConn))
                    {

                        cmd.CommandType = CommandType.StoredProcedure;

                        dbConn.Open();

                        using (SqlDataReader dbRecord = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (dbRecord.HasRows)
                                {
                                    while (dbRecord.Read())
                                    {
                                        _RateCollection.Add(FillDataRecord(dbRecord));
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
            return _RateCollection;
        }

        public static LabRateCollection getAllTestRateByLabID(string labid)
        {
            LabRateCollection _LabRateCollection = new LabRateCollection();
            using (SqlConnection dbConn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("getAllTestRateByLabID", dbConn))
                    {

                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@LabID", labid);

                        dbConn.Open();

                        using (SqlDataReader dbRecord = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (dbRecord.HasRows)
                                {
                                    while (dbRecord.Read())
                                    {
                                        _LabRateCollection.Add(FillDataRecordByLabID(dbRecord));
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
            return _LabRateCollection;
        }
        /// <summary>
        /// Maps LABID to LabID, TestName to TestName, BasedPrice to rate and TestCode to testid,
        /// each in its own try. GetDouble accepts only a SQL float column, so a decimal, money or
        /// NULL BasedPrice throws and leaves rate at its default. Likewise, a non-string TestCode
        /// leaves testid unset.
        /// </summary>
        private static LabRevenueType FillDataRecordByLabID(IDataRecord dbRecord)
        {
            LabRevenueType _lrt = new LabRevenueType();
            // GetOrdinal tries an exact name match first and then a case-insensitive one, so
            // "LABID" also finds a column named LabID.
            try { _lrt.LabID = dbRecord.GetString(dbRecord.GetOrdinal("LABID")); }
            catch (Exception ex) { }
            try { _lrt.TestName = dbRecord.GetString(dbRecord.GetOrdinal("TestName")); }
            catch (Exception ex) { }
            try { _lrt.rate = dbRecord.GetDouble(dbRecord.GetOrdinal("BasedPrice")); }
            catch (Exception ex) { }
            try { _lrt.testid = dbRecord.GetString(dbRecord.GetOrdinal("TestCode")); }
            catch (Exception ex) { }
            return _lrt;
        }
    }
}
