/*
 * Shows the name, icon, description and remaining time of the BinaryEffectDisplayItem passed to
 * SetData, positioned at that item. SetData fixes an end time as Time.time plus the item's seconds
 * left. Update then refreshes the fill from the item and the readout from that fixed end time.
 * Start hides the tooltip, and Hide deactivates it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BinaryEffectTooltip : Singleton<BinaryEffectTooltip>
{
	public Text Title;
	
	public Image Icon;
	public RectTransform TimeContainer;
	public Text TimeReadout;
	public Image TimeImage;
	public Text ModifiersText;

	/// <summary>
	/// Absolute Time.time at which the effect ends. Example: at Time.time 100 with 7 seconds left
	/// this becomes 107, so at 104 the readout shows about 3 seconds.
	/// </summary>
	private float _timeRemoved;
    private BinaryEffectDisplayItem _item;
    
    private void Start()
    {
        this.Hide();
    }

    public void SetData(BinaryEffectDisplayItem item)
    {
        this.gameObject.SetActive(true);
        this._item = item;
        this.transform.position = item.transform.position;

        this.Title.text = LocalizationUtilities.TryTranslation(item.EffectInstance.EffectDefinition.GetNameKey());
        this.Icon.sprite = SpriteResourceLoader.GetSprite(item.EffectInstance.EffectDefinition.GetIconName(), false);

	    var fillAmount = item.GetFillAmount();

	    // The time section is hidden when the fill is zero, and _timeRemoved keeps its previous
	    // value.
	    if (fillAmount <= 0f)
	    {
		    this.TimeContainer.gameObject.SetActive(false);
	    }
		else
	    {
			this.TimeContainer.gameObject.SetActive(true);
			this._timeRemoved = Time.time + item.GetSecondsLeft();
	    }

        this.ModifiersText.text = LocalizationUtilities.TryTranslation(item.EffectInstance.EffectDefinition.GetDescriptionKey());
	}

	private void Update()
	{
		// _item is null only before the first SetData, because Hide does not clear it.
		if (this._item == null)
		{
			this.gameObject.SetActive(false);
			return;
		}

		this.TimeImage.fillAmount = this._item.GetFillAmount();
		this.TimeReadout.text = DateTimeX.ToApproximateString(TimeSpan.FromSeconds(this._timeRemoved - Time.time), true);
	}

    public void Hide()
    {
        this.gameObject.SetActive(false);

    }
}
