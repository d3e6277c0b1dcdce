/*
 * Name, an int fkCountry matching Country.pkey, and a long pkey.
 */
namespace dorreVex.BO
{
    public class State
    {
        public string Name { get; set; }
        public int fkCountry { get; set; }
        public long pkey { get; set; }
    }
}
