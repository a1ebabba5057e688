/*
 * Pairs a source integer with a destination integer in two mutable fields.
 */
namespace RekisaLib
{
    public struct IntMapping
    {
		public int Src;
		public int Dest;
    }
}
