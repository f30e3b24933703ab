/*
 * Eases a toggle's Image colour each frame toward HoverColor while the pointer is over it, and
 * otherwise toward OnColor or OffColor depending on the toggle's state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SimpleToggleColor : MonoBehaviour, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
{
	private void Start()
	{
		this._toggle = base.GetComponent<Toggle>();
		this._image = base.GetComponent<Image>();
	}

	private void Update()
	{
		if (this._isHover)
		{
			// The lerp factor TransitionSpeed * deltaTime closes a fraction of the remaining gap
			// each frame. With speed 1 at 60 fps that is about 1/60, so the change slows as it
			// nears the target.
			this._image.color = Color.Lerp(this._image.color, this.HoverColor, this.TransitionSpeed * Time.deltaTime);
			return;
		}
		this._image.color = Color.Lerp(this._image.color, (!this._toggle.isOn) ? this.OffColor : this.OnColor, this.TransitionSpeed * Time.deltaTime);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		this._isHover = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		this._isHover = false;
	}

	private void OnDisable()
	{
		// Clears hover so the image does not come back in its hover colour after being re-enabled.
		this._isHover = false;
	}

	public Color OnColor;

	public Color HoverColor;

	public Color OffColor;

	public float TransitionSpeed = 1f;

	private Toggle _toggle;

	private Image _image;

	private bool _isHover;
}
