/*
 * Builds URLs step by step and can be reused for one URL after another. SetBaseURL clears the text
 * and the query flag, then writes the base. Each AddQueryParam then adds a key=value pair, and
 * EnsureQuery puts '?' before the first pair and '&' before each later one.
 */
using System.Text;
using UnityEngine;

public class UrlBuilder
{
    private readonly StringBuilder _stringBuilder;
    /// <summary>
    /// True once '?' has been written, so later pairs are joined with '&amp;'.
    /// </summary>
    private bool _hasQuery;

    public UrlBuilder()
    {
        _stringBuilder = new StringBuilder();
    }

    public UrlBuilder SetBaseURL(string baseUrl)
    {
        _stringBuilder.Length = 0;
        _hasQuery = false;
        _stringBuilder.Append(baseUrl);
        return this;
    }

    public UrlBuilder AddQueryParam(string key, string value)
    {
        EnsureQuery();
        _stringBuilder.Append(WWW.EscapeURL(key));
        _stringBuilder.Append('=');
        _stringBuilder.Append(WWW.EscapeURL(value));
        return this;
    }

    /// <summary>
    /// Only the key is escaped here; the value is appended through its ToString. For example, a
    /// Guid appears in hyphenated form, and a boxed null Guid? leaves "key=" with nothing after it.
    /// </summary>
    public UrlBuilder AddQueryParam(string key, object value)
    {
        EnsureQuery();
        _stringBuilder.Append(WWW.EscapeURL(key));
        _stringBuilder.Append('=');
        _stringBuilder.Append(value);
        return this;
    }


    private void EnsureQuery()
    {
        if (!_hasQuery)
        {
            _stringBuilder.Append('?');
            _hasQuery = true;
        }
        else
        {
            _stringBuilder.Append('&');
        }
        
    }

    public override string ToString()
    {
        return _stringBuilder.ToString();
    }
}
