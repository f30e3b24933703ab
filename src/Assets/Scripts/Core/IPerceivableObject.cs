/// <summary>
/// Empty interface with no members, usable only as a type marker.
/// </summary>
public interface IPerceivableObject
{
}
