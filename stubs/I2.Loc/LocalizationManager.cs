// Stand-in for I2 Localization (LocalizationManager, LanguageSource, LocalizationReader; absent here): a term table per language filled from CSV (first column the term, then one column per language named in the header).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace I2.Loc
{
    public enum eSpreadsheetUpdateMode
    {
        None,
        Replace,
        Merge,
        AddNewTerms
    }

    public class LanguageData
    {
        public string Name;
        public string Code;
    }

    public class LanguageSource
    {
        public readonly List<LanguageData> mLanguages = new List<LanguageData>();
        public readonly Dictionary<string, string[]> mTerms = new Dictionary<string, string[]>();

        public int GetLanguageIndex(string language)
        {
            return mLanguages.FindIndex(l => string.Equals(l.Name, language, StringComparison.OrdinalIgnoreCase));
        }

        public string Import_CSV(string Category, string CSVstring, eSpreadsheetUpdateMode UpdateMode = eSpreadsheetUpdateMode.Replace, char Separator = ',')
        {
            return Import_CSV(Category, LocalizationReader.ReadCSV(CSVstring, Separator), UpdateMode);
        }

        public string Import_CSV(string Category, List<string[]> CSV, eSpreadsheetUpdateMode UpdateMode = eSpreadsheetUpdateMode.Replace)
        {
            if (CSV == null || CSV.Count == 0 || CSV[0].Length < 2)
            {
                return "Bad CSV";
            }
            if (UpdateMode == eSpreadsheetUpdateMode.None)
            {
                return string.Empty;
            }
            if (UpdateMode == eSpreadsheetUpdateMode.Replace)
            {
                mLanguages.Clear();
                mTerms.Clear();
            }
            string[] header = CSV[0];
            int first = 1;
            while (first < header.Length && (header[first] == "Type" || header[first] == "Desc"))
            {
                first++;
            }
            var columns = new int[header.Length];
            for (int c = first; c < header.Length; c++)
            {
                columns[c] = AddLanguage(header[c].Trim());
            }
            string prefix = string.IsNullOrEmpty(Category) ? string.Empty : Category + "/";
            for (int r = 1; r < CSV.Count; r++)
            {
                string[] row = CSV[r];
                if (row.Length == 0 || string.IsNullOrEmpty(row[0]))
                {
                    continue;
                }
                string term = prefix + row[0];
                string[] translations;
                bool exists = mTerms.TryGetValue(term, out translations);
                if (exists && UpdateMode == eSpreadsheetUpdateMode.AddNewTerms)
                {
                    continue;
                }
                translations = Resize(translations, mLanguages.Count);
                for (int c = first; c < header.Length && c < row.Length; c++)
                {
                    if (!string.IsNullOrEmpty(row[c]))
                    {
                        translations[columns[c]] = row[c];
                    }
                }
                mTerms[term] = translations;
            }
            return string.Empty;
        }

        public bool TryGetTermTranslation(string term, int languageIndex, out string translation)
        {
            translation = null;
            string[] translations;
            if (languageIndex < 0 || !mTerms.TryGetValue(term, out translations) || languageIndex >= translations.Length)
            {
                return false;
            }
            translation = translations[languageIndex];
            return !string.IsNullOrEmpty(translation);
        }

        private int AddLanguage(string header)
        {
            string name = header;
            string code = null;
            int open = header.IndexOf('[');
            if (open > 0 && header.EndsWith("]"))
            {
                name = header.Substring(0, open).Trim();
                code = header.Substring(open + 1, header.Length - open - 2).Trim();
            }
            int index = GetLanguageIndex(name);
            if (index < 0)
            {
                mLanguages.Add(new LanguageData { Name = name, Code = code ?? CodeOf(name) });
                index = mLanguages.Count - 1;
            }
            return index;
        }

        private static string CodeOf(string language)
        {
            foreach (var culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
            {
                if (string.Equals(culture.EnglishName, language, StringComparison.OrdinalIgnoreCase))
                {
                    return culture.TwoLetterISOLanguageName;
                }
            }
            return "en";
        }

        private static string[] Resize(string[] array, int size)
        {
            if (array == null)
            {
                return new string[size];
            }
            if (array.Length < size)
            {
                Array.Resize(ref array, size);
            }
            return array;
        }
    }

    public static class LocalizationManager
    {
        public static readonly List<LanguageSource> Sources = new List<LanguageSource> { CreateDefaultSource() };
        private static string _currentLanguage;

        public static string CurrentLanguage
        {
            get
            {
                if (_currentLanguage == null || !HasLanguage(_currentLanguage))
                {
                    var languages = GetAllLanguages();
                    _currentLanguage = languages.Contains("English") || languages.Count == 0 ? "English" : languages[0];
                }
                return _currentLanguage;
            }
            set
            {
                if (HasLanguage(value))
                {
                    _currentLanguage = Find(value).Name;
                }
            }
        }

        public static string CurrentLanguageCode
        {
            get
            {
                var data = Find(CurrentLanguage);
                return data != null ? data.Code : "en";
            }
        }

        public static List<string> GetAllLanguages()
        {
            var result = new List<string>();
            foreach (var source in Sources)
            {
                foreach (var language in source.mLanguages)
                {
                    if (!result.Contains(language.Name))
                    {
                        result.Add(language.Name);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Initialize is ignored here; I2 Localization first loads its language sources when it is
        /// true.
        /// </summary>
        public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true)
        {
            return Find(Language) != null || (AllowDiscartingRegion && Find(StripRegion(Language)) != null);
        }

        /// <summary>
        /// FixForRTL is ignored and text comes back as stored, whereas I2 Localization reshapes
        /// right-to-left languages such as Arabic when it is true.
        /// </summary>
        public static bool TryGetTermTranslation(string Term, out string Translation, bool FixForRTL = true)
        {
            Translation = null;
            if (string.IsNullOrEmpty(Term))
            {
                return false;
            }
            string language = CurrentLanguage;
            foreach (var source in Sources)
            {
                if (source.TryGetTermTranslation(Term, source.GetLanguageIndex(language), out Translation))
                {
                    return true;
                }
            }
            return false;
        }

        private static LanguageSource CreateDefaultSource()
        {
            var source = new LanguageSource();
            source.mLanguages.Add(new LanguageData { Name = "English", Code = "en" });
            return source;
        }

        private static LanguageData Find(string language)
        {
            if (string.IsNullOrEmpty(language))
            {
                return null;
            }
            foreach (var source in Sources)
            {
                int index = source.GetLanguageIndex(language);
                if (index >= 0)
                {
                    return source.mLanguages[index];
                }
            }
            return null;
        }

        private static string StripRegion(string language)
        {
            int open = language.IndexOf('(');
            return open > 0 ? language.Substring(0, open).Trim() : language;
        }
    }

    public static class LocalizationReader
    {
        public static string ReadCSVfile(string Path)
        {
            return File.ReadAllText(Path, Encoding.UTF8);
        }

        public static List<string[]> ReadCSV(string Text, char Separator = ',')
        {
            var rows = new List<string[]>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < Text.Length; i++)
            {
                char c = Text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < Text.Length && Text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == Separator)
                {
                    row.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < Text.Length && Text[i + 1] == '\n')
                    {
                        i++;
                    }
                    row.Add(field.ToString());
                    field.Clear();
                    rows.Add(row.ToArray());
                    row.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row.ToArray());
            }
            return rows;
        }
    }
}
