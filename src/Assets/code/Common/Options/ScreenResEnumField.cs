/*
 * EnumField whose labels are the resolutions returned by OptionsManager.GetResolutions, shown
 * without translation.
 */
using UnityEngine;

public class ScreenResEnumField : EnumField
{
    protected override void Init()
    {
        var resolutions = OptionsManager.GetResolutions();

        this.Enum = new string[resolutions.Length];

        for (int i = 0; i < resolutions.Length; i++)
        {
            this.Enum[i] = resolutions[i].ToString();
        }
    }

    /// <summary>
    /// Replaces the base Update entirely, so the increment and decrement buttons are never hidden
    /// here.
    /// </summary>
    protected override void Update()
    {
        // A negative index selects the last resolution: with 5 resolutions, -1 becomes 4.
        if(this.Value < 0)
        {
            var resolutions = OptionsManager.GetResolutions();

            this.Value = resolutions.Length - 1;
        }

        if (Enum.Length == 0 || Value < 0 || Value > Enum.Length - 1)
        {
            this.Output.text = string.Empty;
            return;
        }
        this.Output.text = Enum[Value];
    }
}
