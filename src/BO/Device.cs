/*
 * Property bag with ten string fields, two DateTime fields (date and CalDate) and isRunning as an
 * int, not a bool. No property validates anything or sets a default, so unset strings stay null.
 */
using System;

namespace dorreVex.BO
{
    public class Device
    {
        public string pkey { get; set; }
        public string desc { get; set; }
        public string deviceId { get; set; }
        public string mobile { get; set; }
        public string Email { get; set; }
        public string address { get; set; }
        public string organization { get; set; }
        public string mobileLab { get; set; }
        public string labName { get; set; }
        public string Status { get; set; }
        public DateTime date { get; set; }
        public DateTime CalDate { get; set; }
        public int isRunning { get; set; }
    }
}
