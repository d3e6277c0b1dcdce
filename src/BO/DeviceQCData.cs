/*
 * Property bag keyed by a DeviceID string, holding five doubles (L1, L2, C1, C2, C3), an EmailDate
 * and a QcType string.
 */
using System;

namespace dorreVex.BO
{
    public class DeviceQCData
    {
        public string DeviceID { get; set; }
        public double L1 { get; set; }
        public double L2 { get; set; }
        public double C1 { get; set; }
        public double C2 { get; set; }
        public double C3 { get; set; }
        public DateTime EmailDate { get; set; }
        public string QcType { get; set; }
    }
}
