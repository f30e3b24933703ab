/*
 * Binds an enum field to a language setting. The labels are the localization languages, and the
 * stored value is the language name rather than its index.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

public class LanguagePickerOption : OptionsComponent
{
    EnumField _enumField;

    List<string> _languages;

    protected override void Init()
    {
        _enumField = base.GetComponentInChildren<EnumField>();
        _enumField.OnValueChanged.AddListener(UpdateFromEnumField);

        _languages = LocalizationManager.GetAllLanguages();

        _enumField.Enum = _languages.ToArray();

        _isInit = true;

    }

    public override void UpdateValueFromConfig()
    {
        var lang = (string)GetVar();

        // An unsupported language is logged, and the field keeps its current index.
        if(!_languages.Contains(lang))
        {
            Debug.LogError(string.Format("Language {0} not supported.", lang));
            return;
        }

        for (int i = 0; i < _languages.Count;i++)
        {
            if(_languages[i] == lang)
            {
                _enumField.Value = i;
                break;
            }
        }

    }

    public void UpdateFromEnumField(int f)
    {
        // Index f is mapped back to a name through the same list that supplied the labels.
        SetVar(_languages[f]);
    }

}
