/*
 * String helpers for case-insensitive replacement and for restoring escaped line breaks.
 */
using System;
using System.Text;

public static class StringExtensions
{
    public static string ReplaceCaseInsensitive(this string text, string find, string replace)
    {
        // Null or empty text, or an empty search string, returns the text unchanged; an empty
        // search string would otherwise match at the same index forever.
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(find))
        {
            return text;
        }
        StringBuilder result = new StringBuilder();
        int start = 0;
        int index = text.IndexOf(find, StringComparison.OrdinalIgnoreCase);
        while (index >= 0)
        {
            result.Append(text, start, index - start);
            result.Append(replace);
            // The search resumes after each match, so inserted text is never rescanned: replacing
            // "ab" with "b" in "aab" gives "ab".
            start = index + find.Length;
            index = text.IndexOf(find, start, StringComparison.OrdinalIgnoreCase);
        }
        result.Append(text, start, text.Length - start);
        return result.ToString();
    }

    // Translation texts carry their line breaks as the two characters \n; turn them back into line breaks.
    public static string DestripNewlines(this string text)
    {
        if (text == null)
        {
            return null;
        }
        return text.Replace("\\n", "\n");
    }
}
