/*
 * Chooses a prefab key from the full four-level mapping, as the top row. Unlike the lower rows, it
 * is never hidden, and Rebuild always returns true once the cast succeeds. For each prefab key it
 * remembers the identifier last resolved under it. When that key is chosen again, the remembered
 * identifier is pushed into ChildRow before the child is rebuilt, so the lower rows return to
 * their earlier placement mode, size and material.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PrefabKeySortRow : ConstructionSortRow<string>
{
    private Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, ConstructionAttachmentIdentifier>>>> _childMapping;
    /// <summary>
    /// Last resolved identifier per prefab key. ResolveIdentifier writes it and SetValue reads it;
    /// it is created in the constructor.
    /// </summary>
    private Dictionary<string, ConstructionAttachmentIdentifier> _memory;

    private PrefabKeySortRow()
    {
        _memory = new Dictionary<string, ConstructionAttachmentIdentifier>();
    }

    /// <summary>
    /// Cyclic step in button order. When the current key is last or absent, it wraps to the first
    /// key and button 0.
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

    public override bool Rebuild(object parentKey, IDictionary dictionary)
    {
        ParentKey = parentKey;

        Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, ConstructionAttachmentIdentifier>>>> typed = (Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, ConstructionAttachmentIdentifier>>>>)dictionary;
        if (typed == null)
        {
            Debug.LogError("Failed to get dictionary!", this);
            return false;
        }

        _childMapping = typed;

        SetHighlightPosition(CurrentlySelectedSprite.transform);

        var rootEnum = _childMapping.GetEnumerator();
        int i = 0;
        // With only one key no buttons are drawn, yet the row still stays active.
        if (_childMapping.Count > 1)
        {
            while (rootEnum.MoveNext())
            {
                var button = GetButtonInstance(i);
                button.Value = rootEnum.Current.Key;
                button.OnPressAction.RemoveAllListeners();
                button.OnPressAction.AddListener(SetValue);
                button.SetSprite(GetSprite(rootEnum.Current.Key));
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

        // If there is not memory, leave this alone so it sets to its default.
        var current = GetCurrentValue();
        if (!string.IsNullOrEmpty(current) && _childMapping.ContainsKey(current))
        {
            SetValue(current);
        }


        return true;
    }

    public override ConstructionAttachmentIdentifier ResolveIdentifier()
    {
        // Lower rows fill their fields first. The prefab key is then added and the finished
        // identifier stored, replacing any earlier entry for this key.
        ConstructionAttachmentIdentifier attachIdentifier = ChildRow.ResolveIdentifier();
        attachIdentifier.PrefabKey = GetCurrentValue();

        _memory[GetCurrentValue()] = attachIdentifier;

        return attachIdentifier;
    }

    protected override int GetCurrentCount()
    {
        if (_childMapping == null)
            return 0;

        return _childMapping.Count;
    }

    protected override IDictionary GetChildMapping()
    {
        if (_childMapping == null)
            return null;

        var key = GetCurrentValue();
        Dictionary<string, Dictionary<string, Dictionary<string, ConstructionAttachmentIdentifier>>> outval;
        _childMapping.TryGetValue(key, out outval);

        return outval;
    }

    protected override void SetValue(object value)
    {
        ConstructionAttachmentIdentifier identifier;
        // The value is cast to string. Keys with no remembered identifier go through the base
        // selection.
        if (_memory.TryGetValue((string)value, out identifier))
        {
            // If we previously selected this sort key, we know its identifier and can go ahead and
            // skip any child mapping lookup.

            CurrentValue = value;
            CurrentlySelectedSprite.SetSprite(GetSprite(GetCurrentValue().ToString()));

            // The child gets the remembered identifier before its Rebuild. That Rebuild then keeps
            // the child's current value when the new map still has it.
            ChildRow.SetIdentifier(identifier);

            var currentChild = GetChildMapping();
            if (currentChild != null)
            {
                // ChildRow is shown only when its Rebuild returns true, which the lower rows do
                // only for two or more keys.
                if (ChildRow.Rebuild(CurrentValue, currentChild))
                {
                    ChildRow.Show();
                }
            }
        }
        else
        {
            base.SetValue(value);
        }
    }

    public override void SetIdentifier(ConstructionAttachmentIdentifier currentIdentifier)
    {
        // SetValue may first restore from memory. The passed identifier is then applied to
        // ChildRow, so its lower keys override the remembered ones.
        SetValue(currentIdentifier.PrefabKey);
        ChildRow.SetIdentifier(currentIdentifier);
    }

    protected override Sprite GetSprite(string value)
    {
        return base.GetSprite(string.Format("PrefabKey_{0}", value));
    }
}
