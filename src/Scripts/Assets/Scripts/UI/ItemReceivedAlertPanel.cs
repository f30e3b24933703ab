/*
 * Item alert panel showing an item's icon, rarity-coloured translated name and a received count.
 * The count is shown only when above 1.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Core;

public class ItemReceivedAlertPanel : BaseAlert
{
    public Color[] RarityForegroundColors;

    public Text EventText;
    public Text ItemNameText;
    public Image ItemIcon;
    public Text CountText;

    public void SetItem(IItem item, int count)
    {
        ItemIcon.sprite = SpriteResourceLoader.GetSprite(item.GetIconName());
        // The rarity enum's integer value indexes RarityForegroundColors, so that array needs an
        // entry for every rarity.
        ItemNameText.color = RarityForegroundColors[(int)item.GetItemRarity()];
        ItemNameText.text = LocalizationUtilities.TryTranslation(item.GetNameKey()).ToUpper();
        ItemCount = count;
        RefreshCount();
    }

    public void AddItem(int count = 1)
    {
        ItemCount += count;
        RefreshCount();
    }

    void RefreshCount()
    {
        // For example, SetItem with 1 hides the count, then AddItem(2) makes it 3 and shows "3".
        if (ItemCount > 1)
        {
            CountText.text = ItemCount.ToString();
            CountText.enabled = true;
        }
        else 
        {
            CountText.enabled = false;
        }
    }
}
