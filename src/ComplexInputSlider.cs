/*
 * Turns a dragged slider into a single change event. Each Update compares the slider with last
 * frame's value and marks it dirty while it moves. It raises OnValueChanged once the value holds
 * still for a frame. SetValuePure lets code move the slider without raising the event.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComplexInputSlider : MonoBehaviour
{
    [System.NonSerialized]
    public FloatEvent OnValueChanged;
    private Slider    _slider;
    private Text      _text;
    private float _lastFrameValue;
    private bool      _isDirty;

    public void Awake()
    {
        OnValueChanged = new FloatEvent();
        _slider        = GetComponentInParent<Slider>();
        _text          = GetComponentInChildren<Text>();
    }

    public void SetValuePure(float value)
    {
        // Recording the new value as last frame's keeps the next Update from seeing a change, so
        // no event is raised.
        _lastFrameValue = value;
        _slider.value   = value;
    }

    public void Update()
    {
        _text.text = Mathf.RoundToInt(_slider.value).ToString();
        // For a drag from 10 to 20 that then stops, the frame that reads 20 marks dirty and the
        // next frame, still at 20, raises 20.
        if (Mathf.Approximately(_slider.value, _lastFrameValue))
        {
            if (_isDirty)
            {
                if (OnValueChanged != null)
                {
                    OnValueChanged.Invoke(_slider.value);
                }

                _isDirty = false;
            }
        }
        else
        {
            _isDirty = true;
        }

        _lastFrameValue = _slider.value;
    }

    public void SetMinMax(Vector2 minmax)
    {
        _slider.minValue = minmax.x;
        _slider.maxValue = minmax.y;
    }

    public void SetInteractable(bool isEnabled)
    {
        _slider.interactable = isEnabled;
    }
}
