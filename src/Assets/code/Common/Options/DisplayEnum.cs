/*
 * Fills the enum field with one label per connected display, "0" up to the count minus one, before
 * the base class wires the field to the config.
 */
using UnityEngine;

public class DisplayEnum : OptionsIntEnum
{
    
    protected override void Init()
    {
        this._enumField = base.GetComponentInChildren<EnumField>();

        int n = Display.displays.Length;

        this._enumField.Enum = new string[n];

        for (int i = 0; i < n; i++)
        {
            this._enumField.Enum[i] = i.ToString();
        }

        base.Init();
    }

}
