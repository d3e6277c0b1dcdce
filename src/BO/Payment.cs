/*
 * Property bag tied to a DeviceID string: paymentMode, four decimal amounts (paidAmt, balanceAmt,
 * TotalCredit, UsedCredit) and paydate.
 */
using System;

namespace dorreVex.BO
{
    public class Payment
    {
        public string DeviceID { get; set; }
        public string paymentMode { get; set; }
        public decimal paidAmt { get; set; }
        public decimal balanceAmt { get; set; }
        public decimal TotalCredit { get; set; }
        public decimal UsedCredit { get; set; }
        public DateTime paydate { get; set; }
    }
}
