/// <summary>
/// Empty interface; it declares no members for plural relationships.
/// </summary>
public interface AIIRelationshipPlural
{
}
