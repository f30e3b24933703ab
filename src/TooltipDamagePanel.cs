/*
 * Writes a weapon's damage into a tooltip. The value comes from a damage provider if the item is
 * one, and otherwise from its damage fluid effects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TooltipDamagePanel : TooltipPanelBase
{
	public Text DamageText;

	public override EToolTipPanel GetPanelType()
	{
		return EToolTipPanel.Damage;
	}

	public override void SetItem( ItemInstance instance )
	{
		string format = LocalizationUtilities.TryTranslation( "Tooltips/Generic Weapon Damage" );

		ITooltipDamageProvider provider = instance.Item as ITooltipDamageProvider;
		
		if( provider != null )
		{
			ITooltipDamageProvider damageProvider = provider;
			DamageText.text = string.Format(format, damageProvider.GetDamage()).ToUpper();
		}
		else
		{
			// Items that are neither a damage provider nor a weapon base make this cast throw
			// InvalidCastException.
			IWeaponBaseItem weaponBase = (IWeaponBaseItem)instance.Item;
			List<IEntityEffect> effects = weaponBase.GetEffects();

			// Every damage effect overwrites the text, so the last one in the list is shown; with
			// none, the previous item's text stays.
			for( int i = 0; i < effects.Count; i++ )
			{
				EntityEffectFluid effect = effects[i] as EntityEffectFluid;

				if( effect != null && effect.GetEffectType() == EEntityFluidEffectType.Damage )
				{
					DamageText.text = string.Format( format, effect.GetValue() ).ToUpper();
				}
			}
		}
	}
}
