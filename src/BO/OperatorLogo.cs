/*
 * Property bag: a string pkey, Logo held as a string, and RequestDate.
 */
using System;

namespace dorreVex.BO
{
    public class OperatorLogo
    {
        public string pkey { get; set; }
        public string Logo { get; set; }
        public DateTime RequestDate { get; set; }
    }
}
