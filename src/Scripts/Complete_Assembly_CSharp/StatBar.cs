/*
 * Base class for stat bars. On Awake it caches its RectTransform and LayoutElement. SetBar records
 * the fluid effect type, and subclasses override the virtual hooks to display values.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatBar : MonoBehaviour
{
	public virtual void Awake()
	{
		this.RectTransform = base.GetComponent<RectTransform>();
		this.LayoutElement = base.GetComponent<LayoutElement>();
	}

	public virtual void StatsOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
	{
	}

	public virtual void SetBar(IFluidEffectStatBar item, EEntityFluidEffectType key, bool isAlertBox)
	{
		this.Type = key;
	}

	public float Priority;

	public EEntityFluidEffectType Type;

	public RectTransform RectTransform;

	public LayoutElement LayoutElement;
}
