/// <summary>
/// How one entity regards another: neutral, friend, enemy or food.
/// </summary>
public enum ERelationshipTag
{
	Neutral,
	Friend,
	Enemy,
	Food
}
