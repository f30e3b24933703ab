/// <summary>
/// Empty enum that defines no named values, only the default zero.
/// </summary>
public enum EResourceLinkType
{
}
