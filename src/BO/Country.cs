/*
 * Data holder: a name and an int pkey, the same type as State.fkCountry.
 */
namespace dorreVex.BO
{
    public class Country
    {
        public string name { get; set; }
        public int pkey { get; set; }
    }
}
