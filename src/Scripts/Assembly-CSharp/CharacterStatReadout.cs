/*
 * Every frame, shows the assigned fluid effect's translated name and value, and its rate of change
 * with a down or up arrow. Velocity-type stats and rates approximately equal to zero leave the
 * velocity text empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterStatReadout : MonoBehaviour
{
    public StandardEntityFluidEffect FluidEffect;
    public Text TitleText;
    public Text ValueText;
    public Text VelocityText;

    void Update()
    {
        // The Equals(null) check also returns early for objects that compare equal to null without
        // being a null reference.
        if (this.FluidEffect == null || this.FluidEffect.Equals(null))
            return;

        this.TitleText.text = LocalizationUtilities.TryTranslation(this.FluidEffect.FriendlyName);

        var val = this.FluidEffect.GetValue();
        this.ValueText.text = val.ToString("F");

        if (this.FluidEffect.IsVelocityStat())
        {
            this.VelocityText.text = string.Empty;
            return;
        }

        var velocity = this.FluidEffect.GetVelocity();

        if (Mathf.Approximately(velocity, 0f))
        {
            this.VelocityText.text = string.Empty;
        }
        else if (velocity < 0f)
        {
            // The sign is shown by the arrow, not the number. Example: -1.256 formats as "1.26
            // ↓".
            this.VelocityText.text = string.Format("{0}  ↓", Mathf.Abs(velocity).ToString("##.##"));
        }
        else if (velocity > 0f)
        {
            this.VelocityText.text = string.Format("{0}  ↑", Mathf.Abs(velocity).ToString("##.##"));
        }
    }
}
