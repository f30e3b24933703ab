/// <summary>
/// UI size options in order, with Normal as the default value 0.
/// </summary>
public enum EUISize
{
    Normal,
    Enlarged,
    Big
}
