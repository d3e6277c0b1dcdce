namespace dorreVex.BO
{
    /// <summary>
    /// fkDistrict is an int, the same type as District.pkey.
    /// </summary>
    public class Villages
    {
        public int pkey { get; set; }
        public int fkDistrict { get; set; }
        public string village { get; set; }
    }
}
