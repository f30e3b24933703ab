/*
 * Drives a read-only slider that eases toward a target value and tints itself by where it sits in
 * its range. Callers set the target, range, format and ease rate. Each Update first colours and
 * labels the slider from the value it already holds, then moves that value one step toward the
 * target, so the colours and text trail the bar by one frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComplexDisplaySlider : MonoBehaviour
{
    private Slider _slider;
    
    public Gradient ForegroundColor;
    public Gradient BackgroundColor;
    public float    ChaseSpeed = 1f;
    
    private Image _backgroundImage;
    private Image _foregroundImage;
    private float _targetDisplayValue;
    private float _currentDisplayValue;


    public Text  ValueText;
    private string _formatString = "{0}";

    public void Awake()
    {
        _slider          = GetComponent<Slider>();
        // Needs a Slider on this object with its fill rect assigned; the background image may be
        // missing, which Update allows for.
        _foregroundImage = _slider.fillRect.GetComponent<Image>();
        _backgroundImage = GetComponent<Image>();
    }

    public void SetValue(float value)
    {
        // Only stores the target; Update eases the bar toward it over later frames.
        _targetDisplayValue = value;
        
    }

    public void SetMinmax(Vector2 minmax)
    {
        _slider.minValue = minmax.x;
        _slider.maxValue = minmax.y;
    }

    public void SetFormatString(string formatString)
    {
        _formatString = formatString;
    }

    public void Update()
    {
        // Position within the range as 0 to 1, which picks the gradient colour: min 0, max 200 and
        // value 50 give 0.25.
        var value = (_slider.value - _slider.minValue) / (_slider.maxValue - _slider.minValue);
        if (_backgroundImage != null)
        {
            _backgroundImage.color           = BackgroundColor.Evaluate(value);
        }

        if (_foregroundImage != null)
        {
            _foregroundImage.color           = ForegroundColor.Evaluate(value);
        }

        if (ValueText != null)
        {
            ValueText.text = string.Format(_formatString, Mathf.RoundToInt(_slider.value));
        }

        // ChaseSpeed is the fraction of the remaining gap closed each frame: from 0 toward 100 at
        // 0.1 gives 10, then 19, while 1 jumps straight to the target.
        _currentDisplayValue = Mathf.Lerp(_currentDisplayValue, _targetDisplayValue, ChaseSpeed);
        _slider.value = _currentDisplayValue;
    }

    public void SetChaseSpeed(float value)
    {
        ChaseSpeed = value;
    }
}
