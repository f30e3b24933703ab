/*
 * Fills the Text on the same object with a localized term, optionally upper-cased, and refreshes
 * it on any frame where the term reports itself stale, such as after a language switch.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
    public LocalizedTerm Term;
    public bool ToUpper;

    private Text _text;
    public void Awake()
    {
        _text = GetComponent<Text>();
        if (!_text)
        {
            Debug.LogError("Failed to find text on object " + name, this);
            return;
        }
        Refresh();
    }

    private void Refresh()
    {
        // Term is a struct field, so calling Recalculate on it updates the stored copy in place.
        Term.Recalculate();

        if (ToUpper)
        {
            _text.text = Term.String.ToUpper();
        }
        else
        {
            _text.text = Term.String;
        }
    }

    public void Update()
    {
        if (!Term.Valid)
            Refresh();
    }
}
