/*
 * Declares a parameterless delegate type, returning nothing, inside Assets.Scripts.Core.
 */
namespace Assets.Scripts.Core
{
    public delegate void ForceUnequipDelegate();
}
