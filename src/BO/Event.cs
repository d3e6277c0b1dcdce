/*
 * Property bag with string pkey, Name and Description, and State, ZipCode, Country, District and
 * Village kept as free strings rather than keys, plus a FromDate and ToDate pair.
 */
using System;

namespace dorreVex.BO
{
    public class Event
    {
        public string pkey { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
        public string Country { get; set; }
        public string District { get; set; }
        public string Village { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
    }
}
