/*
 * Menu tooltip that shows one translated label 28 units below this object's position.
 */
using UnityEngine;

public class MenuTooltipSimpleLabel : MenuTooltip
{
    public string LabelKey = "UI/Server Browser/Featured Community Server";

    protected override void SetData()
    {
        Manager.SetPosition(transform.position.xy() + new Vector2(0f, -28));
        Manager.SetString(LocalizationUtilities.TryTranslation(LabelKey));
    }
}
