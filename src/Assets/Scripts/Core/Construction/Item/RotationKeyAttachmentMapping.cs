/*
 * Defines a serializable resource port description and a fixed-slot map from rotation keys to
 * structure attachment points. The map accepts only keys 0, 8, 12, 4, 3 and 1, each held in its
 * own field. Any other key logs an error: it is ignored when set and reads as null. Presence,
 * removal and counting all test those six fields for null. IsVisible and CopyToList consider a
 * point only when its Count is at least 8.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ResourcePortData
{
    public EResourceLinkType LinkType;
    public int MinItemSlot;
    public int MaxItemSlot;
    public EEntityFluidEffectType FluidType;
    /// <summary>
    /// The only field with a non-default initial value.
    /// </summary>
    public bool RequiresConnection = true;
    public bool InputSlot;
    public MonoBehaviour Handler;
    public int PortIndex;
    public long PortCell;
    public byte DirectionKey;
}

public class RotationKeyAttachmentMapping
{
    private StructureAttachmentPoint _key0;
    private StructureAttachmentPoint _key8;
    private StructureAttachmentPoint _key12;
    private StructureAttachmentPoint _key4;
    private StructureAttachmentPoint _key3;
    private StructureAttachmentPoint _key1;

    /// <summary>
    /// Assigning null through the indexer has the same effect as Remove.
    /// </summary>
    public StructureAttachmentPoint this[sbyte key]
    {
        get { return GetValue(key); }
        set { SetValue(key, value); }
    }

    private void SetValue(sbyte key, StructureAttachmentPoint value)
    {
        switch (key)
        {
            case 0:
                _key0 = value;
                break;
            case 8:
                _key8 = value;
                break;
            case 12:
                _key12 = value;
                break;
            case 4:
                _key4 = value;
                break;
            case 3:
                _key3 = value;
                break;
            case 1:
                _key1 = value;
                break;
            default:
                // An unsupported key is logged and dropped instead of throwing.
                Debug.LogError("Unsupported rotation key: " + key);
                break;
        }
    }

    private StructureAttachmentPoint GetValue(sbyte key)
    {
        switch (key)
        {
            case 0:
                return _key0;
            case 8:
                return _key8;
            case 12:
                return _key12;
            case 4:
                return _key4;
            case 3:
                return _key3;
            case 1:
                return _key1;
            default:
                Debug.LogError("Unsupported rotation key: " + key);
                return null;
        }
    }

    public bool ContainsKey(sbyte rotationKey)
    {
        // An unsupported key logs an error and gives false.
        return GetValue(rotationKey) != null;
    }

    public void Remove(sbyte rotationkey)
    {
        SetValue(rotationkey, null);
    }

    /// <summary>
    /// Counts occupied slots, from 0 to 6, without the Count threshold that IsVisible applies.
    /// </summary>
    public int GetCount()
    {
        int count = 0;

        if (_key0 != null)
        {
            ++count;
        }

        if (_key8 != null)
        {
            ++count;
        }

        if (_key12 != null)
        {
            ++count;
        }

        if (_key4 != null)
        {
            ++count;
        }

        if (_key3 != null)
        {
            ++count;
        }

        if (_key1 != null)
        {
            ++count;
        }

        return count;
    }

    /// <summary>
    /// True when any slot holds a point with Count of at least 8. A single occupied slot whose
    /// point has Count 7 gives false.
    /// </summary>
    public bool IsVisible()
    {
        if (_key0 != null && _key0.Count >= 8)
        {
            return true;
        }

        if (_key8 != null && _key8.Count >= 8)
        {
            return true;
        }

        if (_key12 != null && _key12.Count >= 8)
        {
            return true;
        }

        if (_key4 != null && _key4.Count >= 8)
        {
            return true;
        }

        if (_key3 != null && _key3.Count >= 8)
        {
            return true;
        }

        if (_key1 != null && _key1.Count >= 8)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Appends without clearing the list, in the order 0, 12, 8, 4, 3, 1, which differs from
    /// GetFirst's order. It uses the same Count threshold as IsVisible.
    /// </summary>
    public void CopyToList(List<sbyte> list)
    {
        if (_key0 != null && _key0.Count >= 8)
        {
            list.Add(0);
        }

        if (_key12 != null && _key12.Count >= 8)
        {
            list.Add(12);
        }

        if (_key8 != null && _key8.Count >= 8)
        {
            list.Add(8);
        }
        if (_key4 != null && _key4.Count >= 8)
        {
            list.Add(4);
        }

        if (_key3 != null && _key3.Count >= 8)
        {
            list.Add(3);
        }

        if (_key1 != null && _key1.Count >= 8)
        {
            list.Add(1);
        }
    }

    /// <summary>
    /// Returns the first occupied slot in the order 0, 8, 12, 4, 3, 1, ignoring Count. Returns null
    /// when all slots are empty.
    /// </summary>
    public StructureAttachmentPoint GetFirst()
    {
        if (_key0 != null)
        {
            return _key0;
        }

        if (_key8 != null)
        {
            return _key8;
        }

        if (_key12 != null)
        {
            return _key12;
        }

        if (_key4 != null)
        {
            return _key4;
        }
        if (_key3 != null)
        {
            return _key3;

        }
        if (_key1 != null)
        {
            return _key1;
        }
        return null;
    }
}
