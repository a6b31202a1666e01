/*
 * A plain holder for four floats, X, Y, Z and H, and one string, Zn.
 */
namespace GTA5_VEHICLES_PERSISTENCE
{
    public class QuickVehDetails
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public float H { get; set; }
        public string Zn { get; set; }
    }
}
