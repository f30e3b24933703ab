/*
 * Shows one line of context text on a HUD label. SetText passes the text through
 * LocalizationUtilities.TryTranslation first, while SetTextRaw shows it unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentContextHUD : Singleton<EquipmentContextHUD>
{
    public Text ContextText;

    public void SetTextRaw(string text)
    {
        ContextText.text = text;
    }

    public void SetText(string text)
    {
        SetTextRaw(LocalizationUtilities.TryTranslation(text));
    }
}
