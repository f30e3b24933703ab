/*
 * Sets this Image's colour directly to a hover, pressed or normal colour in response to pointer
 * events. TargetColor records the last colour chosen, but nothing eases toward it. A Button on the
 * same object, if there is one, gates every change through DoButtonCheck.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent( typeof( Image ) )]
public class ButtonColorLerp : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
	public Color OnHoverColor;
	public Color OnExitColor;
	public Color OnClickColor;

	private Color TargetColor;
	private Image _image;
	private Button _button;

	private void Awake()
	{
		TargetColor = OnExitColor;
		_image = GetComponent<Image>();
		_button = GetComponent<Button>();

		_image.color = OnExitColor;
	}

	/// <summary>
	/// Re-enabling always starts from the normal colour, so a hover or press left over from before
	/// the disable is not shown.
	/// </summary>
	private void OnEnable()
	{
		_image.color = OnExitColor;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if( !DoButtonCheck() )
		{
			return;
		}

		TargetColor = OnHoverColor;
		_image.color = TargetColor;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if( !DoButtonCheck() )
		{
			return;
		}

		TargetColor = OnExitColor;
		_image.color = TargetColor;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if( !DoButtonCheck() )
		{
			return;
		}

		TargetColor = OnClickColor;
		_image.color = TargetColor;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if( !DoButtonCheck() )
		{
			return;
		}

		// Release returns to the normal colour, not the hover colour, even if the pointer is still
		// over the image.
		TargetColor = OnExitColor;
		_image.color = TargetColor;
	}

	/// <summary>
	/// With no Button on the object, every event goes through. With a disabled Button component,
	/// the image is reset to the normal colour and the event is ignored.
	/// </summary>
	private bool DoButtonCheck()
	{
		if( !_button )
		{
			return true;
		}

		if( !_button.enabled )
		{
			_image.color = OnExitColor;
			return false;
		}

		return true;
	}
}
