/// <summary>
/// Internal eat intention configured with the tracked food item.
/// </summary>
internal interface IIntentionEat : IAIIntention
{
	void SetData(ITrackedObject foodItemToEat);
}
