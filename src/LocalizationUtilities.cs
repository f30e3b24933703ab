using System.IO;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/*
 *  Localisation terms are spread throughout many files, to make adding logic having many per file 
 *  would take a long time to translate.
 *  
 *  If a new term is added it's original string (also formatted manually until translated by i2 localisation) will be 
 *  used as placeholder until there's time to translate these into usable terms.
 *  
 *  Translations.csv is where the localisaiton of terms is stored, which are held seperately by language in different 
 *  colums of the csv.
 *  
 *  Terms are hierarchical, seperated by '/'.
 */
public static class LocalizationUtilities
{
    /*
     * allows users to specify additional translations via a file if required
     */
    public static void LoadTranslationsFromFile()
    {
        // The Translations folder sits beside the data folder. If it is missing, nothing is
        // loaded.
        var path = string.Format("{0}/../Translations", Application.dataPath);

        if (!Directory.Exists(path))
            return;

        var files = Directory.GetFiles(path, "*.csv");

        for (var i = 0; i < files.Length; i++)
        {
            var r = LocalizationReader.ReadCSVfile(files[i]);
            // Every file is merged into the first source.
            LocalizationManager.Sources[0].Import_CSV(string.Empty, r, eSpreadsheetUpdateMode.Merge);
        }
    }

    public static string TryTranslation(this string term)
    {
        if (string.IsNullOrEmpty(term))
            return string.Empty;

        string s;

        // An untranslated term falls back to its last '/' segment.
        if (!LocalizationManager.TryGetTermTranslation(term, out s))
            s = CleanUp(term);

        return s;
    }

    /// <summary>
    /// Returns null for empty input, whereas TryTranslation returns an empty string.
    /// </summary>
    public static string CleanUp(string s)
    {
        if (string.IsNullOrEmpty(s))
            return null;

        var index = s.LastIndexOf('/');

        if (index < 0)
            return s;

        // "Items/Rock" gives "Rock". A trailing '/' gives an empty string.
        return s.Substring(index + 1, s.Length - index - 1);
    }
}
