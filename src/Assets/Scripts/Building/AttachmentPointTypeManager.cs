/*
 * Keeps a two-way map between attachment point type ids and type names. The static constructor
 * fills it from EStructureAttachmentPointType, so each name's id is its position in Enum.GetNames.
 * AddNewType appends custom names after these, and ClearCustomTypes removes them again. Built-in
 * and custom names are kept in separate sets so that each group can be queried on its own.
 */
using System.Collections.Generic;
using Assets.Scripts.Utility;
using System;
using System.Linq;
using UnityEngine;

public static class AttachmentPointTypeManager
	{
    private static SymmetricDictionary<ushort, string> _typeIDMapping;
    private static HashSet<string> _integralTypeKeys;
    private static HashSet<string> _customTypeKeys;
    

    static AttachmentPointTypeManager()
    {
        _customTypeKeys = new HashSet<string>();
        _integralTypeKeys = new HashSet<string>();
        _typeIDMapping = new SymmetricDictionary<ushort, string>();
        string[] enumNames = Enum.GetNames(typeof (EStructureAttachmentPointType));
        for (ushort i = 0; i < enumNames.Length; i++)
        {
            _typeIDMapping.Add(i, enumNames[i]);
            _integralTypeKeys.Add(enumNames[i]);
        }
    }

    public static string Get(ushort id)
    {
        return _typeIDMapping[id];
    }

    /// <summary>
    /// Get ushort id from name
    /// </summary>
    public static ushort Get(string name)
    {
        // A null or empty name maps to the id of the enum member named Disabled, so that member
        // has to exist.
        if (string.IsNullOrEmpty(name))
        {
            return _typeIDMapping["Disabled"];
        }
        return _typeIDMapping[name];
    }

    /// <summary>
    /// Returns the live mapping, not a copy, so any change the caller makes changes the manager's
    /// state.
    /// </summary>
    public static SymmetricDictionary<ushort, string> GetBase()
    {
        return _typeIDMapping;
    }

    public static ushort AddNewType(string typeKey)
    {
        // A name that is already mapped returns its existing id and is not recorded as custom.
        if (_typeIDMapping.Contains(typeKey))
        {
            Debug.Log(string.Format("Duplicate custom type {0}", typeKey));
            return _typeIDMapping[typeKey];
        }

        Debug.Log(string.Format("Added custom type {0}", typeKey));
        // The new id is the mapping's Count at this moment. For example, with 12 built-in names
        // and no custom types, the first custom type gets 12.
        _typeIDMapping.Add((ushort) _typeIDMapping.Count, typeKey);
        _customTypeKeys.Add(typeKey);

        return _typeIDMapping[typeKey];
    }

    public static bool IsInbuiltType(string key)
    {
        return _integralTypeKeys.Contains(key);
    }

    public static HashSet<string> GetCustomTypes()
    {
        return _customTypeKeys;
    }

    public static void ClearCustomTypes()
    {
        foreach (var type in _customTypeKeys)
        {
            _typeIDMapping.Remove(type);
        }

        _customTypeKeys.Clear();
    }
}
