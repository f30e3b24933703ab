/// <summary>
/// Two categories of binary effect: Applied and Symptomatic.
/// </summary>
public enum EBinaryEffectCategory
{
	Applied,
	Symptomatic
}
