/*
 * Shows the frame chosen by Value on this Image every frame and resizes the Image to that sprite's
 * native size.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleSpriteAnimation : MonoBehaviour
{
	public int _value;

	public int Value
	{
		get
		{
			return _value;
		}
		set
		{
			// Out-of-range values are ignored and the current frame stays; _value itself is public
			// and is not checked.
			if( value >= 0 && value < Frames.Length )
			{
				_value = value;
			}
		}
	}

	public Sprite[] Frames;

	private Image _image;

	private void Start()
	{
		_image = GetComponent<Image>();
	}

	private void Update()
	{
		_image.sprite = Frames[Value];
		_image.SetNativeSize();
	}
}
