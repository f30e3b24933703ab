/*
 * Text alert panel showing a translated, upper-cased key and a repeat counter that stays hidden
 * until the same text arrives a second time.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenericAlertPanel : BaseAlert
{
    public Color[] RarityForegroundColors;

    public Text EventText;
    public Text ItemNameText;
    public Text CountText;

    public void SetItem(string key)
    {
        CountText.enabled = false;
        ItemCount = 1;
        ItemNameText.text = LocalizationUtilities.TryTranslation(key).ToUpper();
    }

    public void AddItem()
    {
        // A second identical alert makes this 2 and reveals the counter.
        ItemCount++;
        CountText.enabled = true;
        CountText.text = ItemCount.ToString();
    }
}
