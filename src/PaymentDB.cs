/*
 * Records operator payments and maintains device balances. InsertOperatorPaymentDetails writes a
 * full payment row, while UpdateBalnceDetails sends only the balance and used credit for a device.
 * GetPaymentDetailsBylabid returns every payment row for a lab, whereas getBlncDetailByDeviceID
 * returns the last row for a device. Both readers map rows through FillDataRecord. UsedCredit is
 * written by both writers but never read back, so objects from the readers carry its default
 * value.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using dorreVex.BO;
using dorreVex.BO.Collection;

namespace dorreVex.DB
{
    public class PaymentDB
    {
        /// <summary>
        /// Sends seven Payment fields to InsertOperatorPaymentDetails. Returns true for a row count
        /// of zero or more and false for -1, and rethrows any database error.
        /// </summary>
        public static bool InsertOperatorPaymentDetails(Payment _pay)
        {
            bool retVal = false;
            using (SqlConnection dbConn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("InsertOperatorPaymentDetails", dbConn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@DeviceID",_pay.DeviceID);
                        cmd.Parameters.AddWithValue("@paidAmt",_pay.paidAmt);
                        cmd.Parameters.AddWithValue("@payDate",_pay.paydate);
                        cmd.Parameters.AddWithValue("@PaymentMode",_pay.paymentMode);
                        // The balance is taken as the caller set it; nothing here derives it from
                        // paidAmt, TotalCredit or UsedCredit.
                        cmd.Parameters.AddWithValue("@BalAmt",_pay.balanceAmt);
                        cmd.Parameters.AddWithValue("@TotalCredit", _pay.TotalCredit);
                        cmd.Parameters.AddWithValue("@UsedCredit", _pay.UsedCredit);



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

        /// <summary>
        /// Runs spGetPaymentDetailsBylabid and adds one Payment per row, giving an empty collection
        /// when the lab has no rows.
        /// </summary>
        public static PaymentCollection GetPaymentDetailsBylabid(string labid)
        {
            PaymentCollection _PaymentCollection = new PaymentCollection();
            using (SqlConnection dbConn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spGetPaymentDetailsBylabid", dbConn))
                    {

                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@labid", labid);

                        dbConn.Open();

                        using (SqlDataReader dbRecord = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (dbRecord.HasRows)
                                {
                                    while (dbRecord.Read())
                                    {
                                        _PaymentCollection.Add(FillDataRecord(dbRecord));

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
            return _PaymentCollection;
        }
        /// <summary>
        /// Column names differ from property names: balanceAmt comes from "Balnc" and paydate from
        /// "PayDate". GetDecimal accepts only decimal or money columns, so an int, a float or a
        /// NULL throws, and that field is left at its default. For example, a row with PaidAmt
        /// 100.00 and a NULL Balnc gives paidAmt 100.00 and a default balanceAmt.
        /// </summary>
        private static Payment FillDataRecord(IDataRecord dbrecord)
        {
            Payment _pay = new Payment();
            try {
                _pay.balanceAmt = dbrecord.GetDecimal(dbrecord.GetOrdinal("Balnc"));
            }
            catch (Exception ex) { }

            try
            {
                _pay.paidAmt = dbrecord.GetDecimal(dbrecord.GetOrdinal("PaidAmt"));
            }
            catch (Exception ex) { }
            try
            {
                _pay.TotalCredit = dbrecord.GetDecimal(dbrecord.GetOrdinal("TotalCredit"));
            }
            catch (Exception ex) { }
            try
            {
                _pay.paydate = dbrecord.GetDateTime(dbrecord.GetOrdinal("PayDate"));
            }
            catch (Exception) { }
            try
            {
                _pay.paymentMode = dbrecord.GetString(dbrecord.GetOrdinal("PaymentMode"));
            }
            catch (Exception ex) { }
            try
            {
                _pay.DeviceID = dbrecord.GetString(dbrecord.GetOrdinal("DeviceID"));
            }
            catch (Exception ex) { }
            return _pay;
        }


        /// <summary>
        /// Starts from a new Payment rather than null, so a device with no rows yields a Payment
        /// holding only defaults. Callers cannot detect "no record" with a null check. When several
        /// rows match, the last one read is returned.
        /// </summary>
        public static Payment getBlncDetailByDeviceID(string deviceID)
        {
            Payment _pay = new Payment();
            using (SqlConnection dbConn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("spGetBanlceDetailsbyDevice", dbConn))
                    {

                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@deviceID", deviceID);

                        dbConn.Open();

                        using (SqlDataReader dbRecord = cmd.ExecuteReader())
                        {
                            try
                            {
                                if (dbRecord.HasRows)
                                {
                                    while (dbRecord.Read())
                                    {
                                        _pay =  FillDataRecord(dbRecord);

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
            return _pay;
        }

        /// <summary>
        /// Sends only DeviceID, balanceAmt and UsedCredit to UpdateBalanceDetails, and all other
        /// Payment fields are ignored. An object obtained from getBlncDetailByDeviceID sends
        /// UsedCredit at its default unless the caller sets it first, because FillDataRecord never
        /// fills it. Returns true for a row count of zero or more and false for -1.
        /// </summary>
        public static bool UpdateBalnceDetails(Payment _pay)
        {
            bool retVal = false;
            using (SqlConnection dbConn = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("UpdateBalanceDetails", dbConn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@DeviceID", _pay.DeviceID);
                        cmd.Parameters.AddWithValue("@BalAmt", _pay.balanceAmt);
                        cmd.Parameters.AddWithValue("@UsedCredit", _pay.UsedCredit);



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
    }
}
