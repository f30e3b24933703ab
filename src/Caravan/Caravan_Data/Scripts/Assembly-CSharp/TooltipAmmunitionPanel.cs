/*
 * Tooltip panel for projectile weapons. The ammo name is translated; for weapons with a clip it
 * becomes "name: current/clip", with the instance's AuxData as the current count. The result is
 * then wrapped in the localized display format.
 */
using UnityEngine;
using UnityEngine.UI;

public class TooltipAmmunitionPanel : TooltipPanelBase
{
    public Text AmmoText;

    public override EToolTipPanel GetPanelType()
    {
        return EToolTipPanel.Ammunition;
    }

    public override void SetItem(ItemInstance instance)
    {
        // Direct cast, so the item must implement IProjectileBasedWeapon.
        var item = (IProjectileBasedWeapon)instance.Item;

        var clipSize = item.GetClipSize();
        var ammoType = item.GetAmmoType().GetNameKey();
        var translatedAmmo = LocalizationUtilities.TryTranslation(ammoType);
        var format = LocalizationUtilities.TryTranslation("Tooltips/Ammo Display Format");
        string bulletCountInfo = AmmoText.text = translatedAmmo;

        if (clipSize != 0)
        {
            bulletCountInfo = string.Format("{0}: {1}/{2}", translatedAmmo, instance.AuxData, clipSize);
        }

        AmmoText.text = string.Format(format, bulletCountInfo);
    }
}
