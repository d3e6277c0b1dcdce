/*
 * Property bag with pid and personal and address strings, Height, Weight and BMI as doubles, Age
 * and sync as ints, an Image byte array, TDATE and RegDate. No property computes another, so BMI
 * is stored as given, not derived from Height and Weight.
 */
using System;

namespace dorreVex.BO
{
    public class UserRegistration
    {
        public string pid { get; set; }
        public string Name { get; set; }
        public string phone { get; set; }
        public string Email { get; set; }
        public string Diet { get; set; }
        public string Sex { get; set; }
        public string Address { get; set; }
        public string BP { get; set; }
        public string Country { get; set; }
        public string State { get; set; }
        public string District { get; set; }
        public string Village { get; set; }
        public DateTime TDATE { get; set; }
        public DateTime RegDate { get; set; }
        public double Height { get; set; }
        public double Weight { get; set; }
        public double BMI { get; set; }
        public int Age { get; set; }
        public byte[] Image { get; set; }
        public int sync { get; set; }
    }
}
