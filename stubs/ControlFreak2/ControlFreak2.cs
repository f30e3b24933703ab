// Stand-in for the ControlFreak2 namespace (touch-input asset, absent here): only imported by the game, nothing in it is used.
namespace ControlFreak2
{
    internal static class NamespacePlaceholder
    {
    }
}
