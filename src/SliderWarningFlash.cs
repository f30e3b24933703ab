/*
 * Makes this CanvasGroup pulse once the parent Slider's value reaches NormalizedWarningAmount of
 * its range, and hides it below that.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderWarningFlash : MonoBehaviour
{
	private Slider _slider;
	private CanvasGroup _canvasGroup;

	[Range( 0, 1 )]
	public float NormalizedWarningAmount = 0.75f;
	public float FlashFrequency = 10.0f;

	public void Awake()
	{
		_slider = GetComponentInParent<Slider>();
		_canvasGroup = GetComponent<CanvasGroup>();
	}

	public void Update()
	{
		// Maps the value into 0..1 across the slider's range: min 0, max 200 and value 160 give
		// 0.8, which is above the default 0.75.
		float normalized = ( _slider.value - _slider.minValue ) / ( _slider.maxValue - _slider.minValue );

		if( normalized < NormalizedWarningAmount )
		{
			_canvasGroup.alpha = 0;
			return;
		}

		// Alpha follows a sine wave shifted into 0..1. FlashFrequency is in radians per second, so
		// 10 gives one pulse about every 0.63 seconds.
		_canvasGroup.alpha = ( Mathf.Sin( Time.time * FlashFrequency ) + 1 ) / 2;
	}
}
