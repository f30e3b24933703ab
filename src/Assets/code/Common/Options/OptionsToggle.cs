/*
 * Binds a Toggle to a bool setting; setting isOn from the config raises onValueChanged, which
 * writes the same value back.
 */
using UnityEngine.UI;

public class OptionsToggle : OptionsComponent
{
    Toggle _toggle;

    protected override void Init()
    {
        this._toggle = base.GetComponentInChildren<Toggle>();
        this._toggle.onValueChanged.AddListener(UpdateFromToggle);
        this._isInit = true;
    }

    public override void UpdateValueFromConfig()
    {
        bool val = (bool)GetVar();
        this._toggle.isOn = val;
    }

    public void UpdateFromToggle(bool b)
    {
        SetVar(b);
    }

}
