// Stand-in for the FixedPoint namespace (fixed-point math library, absent here): only imported by the game, nothing in it is used.
namespace FixedPoint
{
    internal static class NamespacePlaceholder
    {
    }
}
