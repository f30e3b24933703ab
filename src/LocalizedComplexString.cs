/*
 * Pairs a string with the language that was current when it was built, so Valid stays true only
 * until LocalizationManager switches language.
 */
using I2.Loc;

public struct LocalizedComplexString
{
    public string String;
    public string Language;

    public LocalizedComplexString(string s)
    {
        String = s;
        Language = LocalizationManager.CurrentLanguage;
    }

    public bool Valid
    {
        get
        {
            if (Language == LocalizationManager.CurrentLanguage)
                return true;

            return false;
        }
    }
}
