/*
 * Shows one binary effect as an icon with a wipe that counts down from the effect's ExpireTime. It
 * opens the shared BinaryEffectTooltip while the pointer is over the icon. SetData starts _timer
 * at ExpireTime. Update subtracts the frame time and sets the wipe to the remaining fraction.
 * _tooltipActive makes each open and close reach the tooltip only once, and disabling the item
 * closes its tooltip.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BinaryEffectDisplayItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image WipeImage;
    public Image SpriteImage;
    public BinaryEffectInstance EffectInstance;

    private float _timer;
    private bool _tooltipActive;

    public void SetData(BinaryEffectInstance effect)
    {
        this.EffectInstance = effect;

        var icon = effect.EffectDefinition.GetIconName();
        var sprite = SpriteResourceLoader.GetSprite(icon, false);
        this.SpriteImage.sprite = sprite;
        // ExpireTime is used here as the full duration in seconds, and the timer counts down from
        // it.
        this._timer = effect.ExpireTime;
    }

    private void Update()
    {
        if (this.EffectInstance == null)
        {
            Debug.LogError("Should this happen???");
            this.gameObject.SetActive(false);
            return;
        }

        this._timer -= Time.deltaTime;

        // Example: with ExpireTime 10 and 4 seconds elapsed, the timer is 6 and the fill is 0.6.
        var fillAmount = this.GetFillAmount();

        // The image is written only when the fill has changed by more than float tolerance.
        if (!Mathf.Approximately(fillAmount, this.WipeImage.fillAmount))
        {
            this.WipeImage.fillAmount = fillAmount;
        }
    }

    public float GetFillAmount()
    {
        // Covers expiry and the negative infinity that Clear sets, so the result is never below 0.
        if (this._timer <= 0.0f)
            return 0f;
        return this._timer / this.EffectInstance.ExpireTime;   // Fill the Wipe Image as the effect diminishes
    }

    public void Clear()
    {
        this.EffectInstance = null;
        // Negative infinity makes GetFillAmount return 0 and GetSecondsLeft return a negative
        // value.
        this._timer = float.NegativeInfinity;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        this.OpenTooltip();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.CloseTooltip();
    }

    /// <summary>
    /// Closes a tooltip opened for this item when the bar deactivates the item.
    /// </summary>
    public void OnDisable()
    {
        this.CloseTooltip();
    }

    private void OpenTooltip()
    {
        if (this._tooltipActive)
            return;

        this._tooltipActive = true;
        Singleton<BinaryEffectTooltip>.Instance.SetData(this);
    }

    private void CloseTooltip()
    {
        if (!this._tooltipActive)
            return;

        this._tooltipActive = false;
        Singleton<BinaryEffectTooltip>.Instance.Hide();
    }

    public float GetSecondsLeft()
    {
        return this._timer;
    }
}
