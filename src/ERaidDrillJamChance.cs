/// <summary>
/// The raid drill's banded jam likelihood: below 0.33 Low, below 0.66 Medium, otherwise High.
/// </summary>
public enum ERaidDrillJamChance
{
	Low,
	Medium,
	High
}
