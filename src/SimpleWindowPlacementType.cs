/// <summary>
/// Three placements: Floating, SidebarLeft and SidebarRight.
/// </summary>
public enum SimpleWindowPlacementType
{
    Floating,
    SidebarLeft,
    SidebarRight
}
