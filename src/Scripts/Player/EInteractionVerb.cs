/// <summary>
/// Interaction verb names, valued from Arm = 0 in declaration order.
/// </summary>
public enum EInteractionVerb
{
    Arm,
    Close,
    ClosesShut,
    Diffuse,
    Extinguish,
    Gather,
    ItemIconDefer,
    Light,
    Open
}
