/*
 * Keeps every enabled shack in a static list, so a player's shack can be found by its owner. It
 * saves the owner as a 64-bit Steam ID and restores it through the game manager's identity lookup.
 * The spawn and marker getters return fixed values apart from the position.
 */
using System.Collections.Generic;
using UnityEngine;
using BitStream = uLink.BitStream;

public class ShackDynamicServer : MonoBehaviour, IComponentSerializable
{
    private static readonly List<ShackDynamicServer> _instances = new List<ShackDynamicServer>();

    public PlayerIdentity Owner;

    public static ShackDynamicServer GetPlayerShack(PlayerIdentity identity)
    {
        if (identity == null)
        {
            return null;
        }
        for (int i = 0; i < _instances.Count; i++)
        {
            // A linear scan returns the first shack owned by the identity; a null identity or no
            // match gives null.
            if (_instances[i].Owner == identity)
            {
                return _instances[i];
            }
        }
        return null;
    }

    private void OnEnable()
    {
        _instances.Add(this);
    }

    private void OnDisable()
    {
        _instances.Remove(this);
    }

    public string GetSpawnLabel()
    {
        return "Shack";
    }

    public Vector3 GetSpawnPosition()
    {
        return transform.position;
    }

    public float GetMarkerPercentage()
    {
        return 0f;
    }

    public string GetMarkerIconName()
    {
        return string.Empty;
    }

    public void Serialize(BitStream stream)
    {
        // Without an owner it writes 0, and deserialization passes that to GetIdentity like any
        // other ID.
        stream.WriteUInt64(Owner != null ? Owner.SteamId.m_SteamID : 0UL);
    }

    public void DeSerialize(BitStream stream, string legacyClass = "")
    {
        Owner = GameManager.Instance.GetIdentity(stream.ReadUInt64());
    }
}
