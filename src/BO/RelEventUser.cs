/*
 * Property bag that repeats most of UserRegistration's fields (Name, phone, Email, Diet, Sex,
 * Address, Country, State, District, Village, RegDate, Age, Height, Weight, BMI, sync) together
 * with EventId, eventname, labid, LABNO and PCODE. It spells Bp where UserRegistration has BP. It
 * has UserId, pkey and date, but no pid, TDATE or Image.
 */
using System;

namespace dorreVex.BO
{
    public class RelEventUser
    {
        public string UserId { get; set; }
        public string eventname { get; set; }
        public string Name { get; set; }
        public string District { get; set; }
        public string Village { get; set; }
        public string pkey { get; set; }
        public string PCODE { get; set; }
        public string EventId { get; set; }
        public string Email { get; set; }
        public string phone { get; set; }
        public string LABNO { get; set; }
        public string Diet { get; set; }
        public string Sex { get; set; }
        public string Address { get; set; }
        public string Bp { get; set; }
        public string Country { get; set; }
        public string State { get; set; }
        public string labid { get; set; }
        public DateTime date { get; set; }
        public DateTime RegDate { get; set; }
        public int sync { get; set; }
        public int Age { get; set; }
        public double Height { get; set; }
        public double Weight { get; set; }
        public double BMI { get; set; }
    }
}
