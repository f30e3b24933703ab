/*
 * Every frame, shows the translated "Change Name" label, upper-cased for the current language's
 * culture, followed by the quoted player name saved in PlayerPrefs, or "UnknownPlayer" if none is
 * saved.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class ChangeNameOptionsButton : MonoBehaviour
{
    public Text Text;
    void Update()
    {
        this.UpdateNameText();
    }

    public void UpdateNameText()
    {
        var label = LocalizationUtilities.TryTranslation("UI/Options/Account/Change Name").ToUpper(new CultureInfo(I2.Loc.LocalizationManager.CurrentLanguageCode));
        this.Text.text = string.Format("{1}: \"{0}\"", PlayerPrefs.GetString("PlayerName", "UnknownPlayer"), label);
    }
}
