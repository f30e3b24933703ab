/*
 * Binds a slider and labels to a MachineBar and refreshes value, colours, text and range every
 * frame from the bar's delegates. Clear unbinds it and clears the bar's delegates.
 */
using UnityEngine;
using UnityEngine.UI;

public class MachineDisplayBar : MonoBehaviour
{
    public Text Label;
    public Text Value;

    public Image Background;
    public Image SliderHandle;
    public Slider Slider;

    private MachineBar _bar;

    public void SetData(MachineBar bar)
    {
        _bar = bar;
        Label.text = _bar.LabelKey.String;
        // The value is set before the range, so the slider may clamp it to the old limits until
        // the next Update.
        Slider.value = _bar.Value();

        Vector2 v = _bar.Range();
        Slider.minValue = v.x;
        Slider.maxValue = v.y;
    }

    private void Update()
    {
        if (_bar == null)
            return;

        if (!_bar.LabelKey.Valid)
        {
            _bar.LabelKey.Recalculate();
            Label.text = _bar.LabelKey.String;
        }

        float newValueF = _bar.Value();
        Slider.value = newValueF;
        Background.color = _bar.GetBackgroundColor();
        SliderHandle.color = _bar.GetForegroundColor();
        // Shown to one decimal place; for example, 12.345 shows as 12.3.
        Value.text = newValueF.ToString("F1");

        Vector2 v = _bar.Range();
        Slider.minValue = v.x;
        Slider.maxValue = v.y;
    }

    public void Clear()
    {
        if (_bar == null)
            return;
        _bar.Clear();
        _bar = null;
    }
}
