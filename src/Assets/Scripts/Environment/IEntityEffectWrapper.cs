/*
 * Holds one IEntityEffect; Reset leaves Effect untouched.
 */
using Assets.Scripts.Core;

public class IEntityEffectWrapper : IResetable
{
    public IEntityEffect Effect;

    public void Reset()
    {
    }
}
