/*
 * Data holder: a Name, with long pkey and fkState keys matching State.pkey's type.
 */
namespace dorreVex.BO
{
    public class City
    {
        public string Name { get; set; }
        public long fkState { get; set; }
        public long pkey { get; set; }
    }
}
