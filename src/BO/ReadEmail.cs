/*
 * Property bag with sample, deviceId, label and value strings (value kept as text), plus email,
 * password, date, a decimal UsedCredit, an int testCount and an IsCalculated flag.
 */
using System;

namespace dorreVex.BO
{
    public class ReadEmail
    {
        public string sample { get; set; }
        public string deviceId { get; set; }
        public string label { get; set; }
        public string value { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public DateTime date { get; set; }
        public decimal UsedCredit { get; set; }
        public int testCount { get; set; }
        public bool IsCalculated { get; set; }
    }
}
