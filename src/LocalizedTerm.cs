/*
 * Holds a serialized localization term and caches its translation in String, along with the
 * language it was translated in. Callers check Valid and call Recalculate when it reports false.
 */
using System;
using I2.Loc;
using UnityEngine;

[Serializable]
public struct LocalizedTerm
{
    [SerializeField]
    private string _term;

    [NonSerialized]
    public string Language;
    [NonSerialized]
    public string String;

    public LocalizedTerm(string term = "")
    {
        _term = term;
        String = string.Empty;
        Language = LocalizationManager.CurrentLanguage;
        Recalculate();
    }

    public string Term
    {
        get { return _term; }
        set {
            _term = value;
            Recalculate();
        }
    }

    public bool Valid
    {
        get
        {
            if (Language != LocalizationManager.CurrentLanguage || (string.IsNullOrEmpty(String) && !string.IsNullOrEmpty(Term)))
                return false;

            return true;
        }
    }

    public void Recalculate()
    {
        if (string.IsNullOrEmpty(Term))
            return;

        // On a failed lookup the raw term is shown and Language is left unchanged. Only a
        // successful translation records the current language.
        if (!LocalizationManager.TryGetTermTranslation(Term, out String))
        {
            String = Term;
        }
        else
        {
            Language = LocalizationManager.CurrentLanguage;
        }
    }
}
