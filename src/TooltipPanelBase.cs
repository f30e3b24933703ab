/*
 * Base for tooltip panels. Each subclass reports its panel type and fills its widgets from an
 * ItemInstance in SetItem. This class supplies Hide and shared helpers that build the localized
 * rarity, stack and class strings; its defaults report the title type and do nothing in SetItem.
 */
using UnityEngine;

public class TooltipPanelBase : HurtMonoBehavior
{
	public virtual EToolTipPanel GetPanelType()
	{
		return EToolTipPanel.Title;
	}

	public virtual void SetItem(ItemInstance instance)
	{
	}

	public void Hide()
	{
		// Skips deactivation while the game is quitting or once Unity reports this object as
		// destroyed.
		if (Singleton<GameManager>.IsQuitting() || !gameObject)
		{
			return;
		}

		gameObject.SetActive(false);
	}

	protected string GetRarityWithDescriptiveCategory( ItemInstance instance )
	{
		string format = LocalizationUtilities.TryTranslation( "Tooltips/Descriptive Category" );

		string base_weapon_type = LocalizationUtilities.TryTranslation( instance.Item.GetDescriptiveCategoryTag() );
		// The rarity key is built from the enum value's name, so adding a rarity needs a matching
		// Items/Rarities entry in the translations.
		string rarity = LocalizationUtilities.TryTranslation( string.Format( "Items/Rarities/{0}", instance.Item.GetItemRarity() ) );

		// The format receives the rarity as {0} and the category as {1}.
		return string.Format( format, rarity, base_weapon_type );
	}

	protected string GetStackSize( ItemInstance instance )
	{
		// A stackable item holding 3 of a maximum of 20 gives 3/20; items with a maximum of 1 or
		// less give an empty string.
		return instance.Item.MaxStackSize > 1 ? string.Format( "{0}/{1}", instance.StackSize, instance.Item.MaxStackSize ) : string.Empty;
	}

	protected string GetItemClass( ItemInstance instance )
	{
		// Slots are tested in the order hands, head, body, feet, legs, and the first match wins;
		// items that fit none fall back to their own class tag.
		if( instance.Item.IsSlotType( Assets.Scripts.Core.ESlotType.HandsSlot ) )
		{
			return LocalizationUtilities.TryTranslation( "Tooltips/Gloves" );
		}
		else if( instance.Item.IsSlotType( Assets.Scripts.Core.ESlotType.HeadSlot ) )
		{
			return LocalizationUtilities.TryTranslation( "Tooltips/Head" );
		}
		else if( instance.Item.IsSlotType( Assets.Scripts.Core.ESlotType.BodySlot ) )
		{
			return LocalizationUtilities.TryTranslation( "Tooltips/Chest" );
		}
		else if( instance.Item.IsSlotType( Assets.Scripts.Core.ESlotType.FeetSlot ) )
		{
			return LocalizationUtilities.TryTranslation( "Tooltips/Shoes" );
		}
		else if( instance.Item.IsSlotType( Assets.Scripts.Core.ESlotType.LegSlot ) )
		{
			return LocalizationUtilities.TryTranslation( "Tooltips/Pants" );
		}
		
		return LocalizationUtilities.TryTranslation( instance.Item.GetClassTag() );
	}
}
