/*
 * Binds a Slider and an InputField to a float setting, or to an integer one when UseInt is set,
 * within SliderRange. Either widget writes the setting and updates the other; Reverse flips the
 * slider's direction relative to the stored value.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsSlider : OptionsComponent
{

    public bool UseInt;

    private Slider _slider;

    private InputField _input;

    /// <summary>
    /// With Reverse, the slider position is maxValue - value: for a range of 0 to 10, a stored 3
    /// puts the slider at 7.
    /// </summary>
    public bool Reverse;

    public Vector2 SliderRange;

    protected override void Init()
    {
        this._slider = base.GetComponentInChildren<Slider>();

        this._slider.minValue = SliderRange.x;
        this._slider.maxValue = SliderRange.y;
        this._slider.wholeNumbers = UseInt;

        this._slider.onValueChanged.AddListener(UpdateFromSlider);

        this._input = base.GetComponentInChildren<InputField>();
        this._input.onEndEdit.AddListener(UpdateFromInput);
        this._input.characterLimit = 6;

        this._isInit = true;
    }

    public override void UpdateValueFromConfig()
    {
        if (!UseInt)
        {
            float val = (float)GetVar();
            if (this.Reverse)
            {
                // Setting value raises onValueChanged when the value changes, which runs
                // UpdateFromSlider and writes the same value back.
                this._slider.value = this._slider.maxValue - val;
            }
            else
            {
                this._slider.value = val;
            }

            // "##.##" keeps up to two decimals, so 12.345 shows as "12.35".
            this._input.text = val.ToString("##.##");
        }
        else
        {
            int val = (int)GetVar();
            this._input.text = val.ToString();

            if(this.Reverse)
            {
                val = (int)this._slider.maxValue - val;
            }
            this._slider.value = (int)val;
        }
    }

    public void UpdateFromSlider(float f)
    {

        if (this.Reverse)
        {
            f = this._slider.maxValue - f;
        }

        if (!UseInt)
        {
            SetVar(f);
        } else
        {
            // Int mode truncates the slider value before storing it.
            SetVar((int)f);
        }

        this._input.text = f.ToString("##.##");


    }

    public void UpdateFromInput(string s)
    {
        if (!UseInt)
        {
            float i;
            // Text that does not parse is ignored, and the setting stays unchanged.
            if (float.TryParse(s, out i))
            {
                // Typed values are clamped to the slider range in stored units, before any
                // reversal is applied.
                if (i < this._slider.minValue)
                {
                    i = this._slider.minValue;
                }
                else if (i > this._slider.maxValue)
                {
                    i = this._slider.maxValue;
                }

                SetVar(i);

                if (this.Reverse)
                {
                    i = this._slider.maxValue - i;
                }

                this._slider.value = i;


            }
        }
        else
        {
            int i;
            if (int.TryParse(s, out i))
            {
                if(i < this._slider.minValue)
                {
                    i = (int)this._slider.minValue;
                }
                else if(i > this._slider.maxValue)
                {
                    i = (int)this._slider.maxValue;
                }

                SetVar(i);

                if (this.Reverse)
                {
                    i = (int)this._slider.maxValue - i;
                }

                this._slider.value = i;


            }
        }

    }

}
