/*
 * Property bag whose fkEvent, fkUserId and fkPathologist are plain strings. Signature is a string
 * here, while UserProfile.Signature is a byte array. It also holds name, qualification, lab fields
 * and OnDate.
 */
using System;

namespace dorreVex.BO
{
    public class PathologistSignature
    {
        public string fkEvent { get; set; }
        public string fkUserId { get; set; }
        public string fkPathologist { get; set; }
        public string Comments { get; set; }
        public string Signature { get; set; }
        public string UserName { get; set; }
        public string qualification { get; set; }
        public string labID { get; set; }
        public string pcode { get; set; }
        public string LABNO { get; set; }
        public DateTime OnDate { get; set; }
    }
}
