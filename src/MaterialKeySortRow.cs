/*
 * Chooses a material key from a flat map of keys to attachment identifiers, as the last row of the
 * construction browser's sort rows. Rebuild fills one button per key, or, with at most one key,
 * selects that key and hides the row. Because its child mapping is null, ResolveIdentifier starts
 * a new identifier holding only the material key, and each row that calls it through ChildRow adds
 * its own key. Every value change asks the browser window to resolve again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MaterialKeySortRow : ConstructionSortRow<string>
{
    /// <summary>
    /// Mapping from the last Rebuild; it stays null until then, which Increment and GetCurrentCount
    /// check for.
    /// </summary>
    private Dictionary<string, ConstructionAttachmentIdentifier> _rootMapping;

    public override bool Rebuild(object parentKey, IDictionary dictionary)
    {
        ParentKey = parentKey;

        Dictionary<string, ConstructionAttachmentIdentifier> typed = dictionary as Dictionary<string, ConstructionAttachmentIdentifier>;
        if (typed == null)
        {
            Debug.LogError("Failed to get dictionary!", this);
            return false;
        }

        _rootMapping = typed;

        // Default highlight, moved below to the button whose key equals CurrentValue if one
        // exists.
        SetHighlightPosition(CurrentlySelectedSprite.transform);

        var rootEnum = _rootMapping.GetEnumerator();
        int i = 0;
        // Buttons are created only for two or more keys. Otherwise i stays zero, and
        // ReleaseButtons receives zero.
        if (_rootMapping.Count > 1)
        {
            while (rootEnum.MoveNext())
            {
                var button = GetButtonInstance(i);
                button.Value = rootEnum.Current.Key;
                button.OnPressAction.RemoveAllListeners();
                button.SetSprite(GetSprite(rootEnum.Current.Key));
                button.OnPressAction.AddListener(SetValue);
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
        if (_rootMapping.Count <= 1)
        {
            SetValue(_rootMapping.First().Key);
            gameObject.SetActive(false);
            return false;
        }

        gameObject.SetActive(true);

        // Keeps the previous choice when the new map still has it, else takes the first key; with
        // old value B and keys A and C, A is chosen.
        if (_rootMapping.ContainsKey(GetCurrentValue()))
        {
            SetValue(GetCurrentValue());
        }
        else
        {
            SetValue(_rootMapping.First().Key);
        }

        return true;
    }

    public override ConstructionAttachmentIdentifier ResolveIdentifier()
    {
        ConstructionAttachmentIdentifier indentifier = new ConstructionAttachmentIdentifier();
        indentifier.MaterialKey = GetCurrentValue();

        return indentifier;
    }

    protected override void SetValue(object value)
    {
        base.SetValue(value);

        // Runs for every change, including the automatic choices Rebuild makes.
        ConstructionBrowserWindow.Instance.ResolveIdentifier();
    }

    protected override IDictionary GetChildMapping()
    {
        return null;
    }

    public override void SetIdentifier(ConstructionAttachmentIdentifier currentIdentifier)
    {
        SetValue(currentIdentifier.MaterialKey);
    }

    protected override Sprite GetSprite(string value)
    {
        // A key X looks up the sprite named MaterialKey_X.
        return base.GetSprite("MaterialKey_" + value);
    }

    public override void SetSelectionFinished(bool isFinished)
    {
        ConstructionBrowserCursor.SetValid(isFinished);
    }

    protected override int GetCurrentCount()
    {
        if (_rootMapping == null)
            return 0;

        return _rootMapping.Count;
    }

    /// <summary>
    /// Steps to the key after the current one in enumeration order, the same order Rebuild used to
    /// number buttons, so i indexes the matching button. With keys A, B and C and current B, C is
    /// chosen and the cursor moves to button 2. A current key that is last or absent wraps to the
    /// first key.
    /// </summary>
    public override void Increment()
    {
        if (_rootMapping == null)
            return;

        if (_rootMapping.Count == 0)
            return;

        var enumerator = _rootMapping.GetEnumerator();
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


        SetValue(_rootMapping.First().Key);
        if (Buttons.Count > 0)
        {
            ConstructionBrowserCursor.SetTargetTransform(Buttons[0].transform);
        }
    }
}
