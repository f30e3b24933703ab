/*
 * Keeps an input field and a slider showing the same number; setting Value writes to both and
 * raises OnValueChanged.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SimpleSliderSync : MonoBehaviour
{
	public InputField Input;
	public Slider Slider;

	private float _value;
	private bool _isInit;
	public UnityEvent OnValueChanged;

	public float Value
	{
		get { return _value; }
		set
		{
			// Listeners are registered on first use, so Value can be set before Start.
			if (!_isInit)
			{
				Init();
			}

			_value = value;
			Slider.value = _value;
			// "F" formatting shows two decimals, so 3 appears as 3.00.
			Input.text = _value.ToString("F");

			OnValueChanged.Invoke();
		}
	}

	private void Init()
	{
		Slider.onValueChanged.AddListener(UpdateFromSlider);
		Input.onEndEdit.AddListener(UpdateFromInput);
		_isInit = true;
	}

	private void Start()
	{
		if (!_isInit)
		{
			Init();
		}
	}

	private void UpdateFromInput(string s)
	{
		var value = 0f;
		// Text that does not parse, or lies outside the slider's range, is ignored and the stored
		// value kept.
		if (float.TryParse(s, out value) && 
			value >= Slider.minValue && 
			value <= Slider.maxValue)
		{
			Value = value;
		}
	}

	private void UpdateFromSlider(float f)
	{
		Value = f;
	}
}
