/// <summary>
/// Names why an interaction is blocked; None, value 0, is the default.
/// </summary>
public enum EInteractionBlockedReason
{
    None,
    NotBlocked,
    NotRipeYet
}
