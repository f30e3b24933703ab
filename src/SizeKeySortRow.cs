/*
 * Chooses a size key from the map under the current placement mode; the values are material maps
 * for the material row. Rebuild lists one button per size, or, with at most one size, selects it,
 * hides the row and returns false. ResolveIdentifier gets the identifier from ChildRow and sets
 * the size key on it. SetIdentifier sets the size here and then passes the identifier down.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SizeKeySortRow : ConstructionSortRow<string>
{
    /// <summary>
    /// Map from size key to material maps, kept from the last Rebuild and null before it.
    /// </summary>
    private Dictionary<string, Dictionary<string, ConstructionAttachmentIdentifier>> _childMapping;

    public override bool Rebuild(object parentKey, IDictionary dictionary)
    {
        ParentKey = parentKey;

        Dictionary<string, Dictionary<string, ConstructionAttachmentIdentifier>> typed = (Dictionary<string, Dictionary<string, ConstructionAttachmentIdentifier>>)dictionary;
        if (typed == null)
        {
            Debug.LogError("Failed to get dictionary!", this);
            return false;
        }

        _childMapping = typed;

        SetHighlightPosition(CurrentlySelectedSprite.transform);

        var rootEnum = _childMapping.GetEnumerator();
        int i = 0;
        // Buttons are only made for two or more sizes, so ReleaseButtons gets the number actually
        // used.
        if (_childMapping.Count > 1)
        {
            while (rootEnum.MoveNext())
            {
                var button = GetButtonInstance(i);
                button.Value = rootEnum.Current.Key;
                button.OnPressAction.RemoveAllListeners();
                button.OnPressAction.AddListener(SetValue);
                button.SetSprite(GetSprite(rootEnum.Current.Key.ToString()));
                button.SetParentSortRow(this);
                if (rootEnum.Current.Key.Equals(CurrentValue))
                {
                    button.SetSelected(true);
                    SetHighlightPosition(button.transform);
                }

                i++;
            }
        }

        ReleaseButtons(i);

        // Do not show this.
        // Automatically skip this row.
        if (_childMapping.Count <= 1)
        {
            SetValue(_childMapping.First().Key);
            gameObject.SetActive(false);
            return false;
        }

        gameObject.SetActive(true);

        // Keeps the earlier size if still present; with old value S and keys L and M, L is chosen.
        if (_childMapping.ContainsKey(GetCurrentValue()))
        {
            SetValue(GetCurrentValue());
        }
        else
        {
            SetValue(_childMapping.First().Key);
        }

        return true;
    }

    public override ConstructionAttachmentIdentifier ResolveIdentifier()
    {
        ConstructionAttachmentIdentifier identifier = ChildRow.ResolveIdentifier();
        identifier.SizeKey = GetCurrentValue();

        return identifier;
    }

    /// <summary>
    /// Steps to the next size in button order and moves the cursor to its button. From the last or
    /// a missing size, it wraps to the first one.
    /// </summary>
    public override void Increment()
    {
        if (_childMapping == null)
            return;

        if (_childMapping.Count == 0)
            return;

        var enumerator = _childMapping.GetEnumerator();
        bool incrementNext = false;
        int i = 0;
        while (enumerator.MoveNext())
        {
            if (incrementNext)
            {
                SetValue(enumerator.Current.Key);
                ConstructionBrowserCursor.SetTargetTransform(Buttons[i].transform);
                return;
            }
            else if (enumerator.Current.Key == GetCurrentValue())
            {
                incrementNext = true;
            }

            i++;
        }


        SetValue(_childMapping.First().Key);
        if (Buttons.Count > 0)
        {
            ConstructionBrowserCursor.SetTargetTransform(Buttons[0].transform);
        }
    }

    protected override int GetCurrentCount()
    {
        if (_childMapping == null)
            return 0;

        return _childMapping.Count;
    }

    /// <summary>
    /// Returns the material map for the current size, or null when there is no mapping or the size
    /// is not a key.
    /// </summary>
    protected override IDictionary GetChildMapping()
    {
        var key = GetCurrentValue();
        if (_childMapping == null)
            return null;
        
        Dictionary<string, ConstructionAttachmentIdentifier> outval;
        _childMapping.TryGetValue(key, out outval);

        return outval;
    }

    public override void SetIdentifier(ConstructionAttachmentIdentifier currentIdentifier)
    {
        SetValue(currentIdentifier.SizeKey);
        ChildRow.SetIdentifier(currentIdentifier);
    }

    protected override Sprite GetSprite(string value)
    {
        // A size key X uses the sprite named SizeKey_X.
        return base.GetSprite(string.Format("SizeKey_{0}", value));
    }
}
