/*
 * Property bag: a UserId, a Token string and CreateDateTime.
 */
using System;

namespace dorreVex.BO
{
    public class SessionStatus
    {
        public string UserId { get; set; }
        public string Token { get; set; }
        public DateTime CreateDateTime { get; set; }
    }
}
