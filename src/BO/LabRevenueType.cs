using System;

namespace dorreVex.BO
{
    /// <summary>
    /// Property bag with mixed numeric types: rate is a double while ActualPrice and revenue are
    /// decimals, beside five strings (LabID, testid, TestName, userid, type) and CreatedDate.
    /// </summary>
    public class LabRevenueType
    {
        public string LabID { get; set; }
        public string testid { get; set; }
        public string TestName { get; set; }
        public string userid { get; set; }
        public string type { get; set; }
        public double rate { get; set; }
        public decimal ActualPrice { get; set; }
        public decimal revenue { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
