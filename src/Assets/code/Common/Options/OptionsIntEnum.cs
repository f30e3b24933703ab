/*
 * Binds an EnumField to an integer setting, where the setting is the field's index.
 */
using UnityEngine;

public class OptionsIntEnum : OptionsComponent
{

    protected EnumField _enumField;

    /// <summary>
    /// With Reverse, index i stands for the value length - 1 - i: with 4 labels, a stored 0 shows
    /// as index 3, and selecting index 1 stores 2.
    /// </summary>
    public bool Reverse;


    protected override void Init()
    {
        this._enumField = base.GetComponentInChildren<EnumField>();
        this._enumField.OnValueChanged.AddListener(UpdateFromEnumField);
        _isInit = true;
    }

    public override void UpdateValueFromConfig()
    {
        int val = (int)GetVar();
        if (Reverse)
        {
            val = _enumField.Enum.Length - 1 - val;
        }
        this._enumField.Value = val;
        

    }

    public virtual void UpdateFromEnumField(int f)
    {
        if(Reverse)
        {
            f = _enumField.Enum.Length - 1 - f;
        }

        SetVar(f);

    }

}
