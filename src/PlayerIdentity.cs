/*
 * Stores a saved per-player record: a Steam ID, a name and an opaque byte snapshot of the player's
 * world state. WriteFromEntity fills that snapshot from the connected session's live entity. The
 * SteamId setter keeps the 64-bit copy in step, and OnDeserialize rebuilds the ID from that copy
 * after loading.
 */
using FixedPoint;
using Steamworks;
using UnityEngine;
using System.Xml.Serialization;
using uLink;

public class PlayerIdentity
{
    public const int MAX_CHARACTER_NAME_LENGTH = 32;
    public SleeperCrate Sleeper;
    private CSteamID _steamId;
    [XmlAttribute("SteamId")]
    private ulong _steamId64;

    [XmlIgnore]
    public string Name;

    [XmlAttribute("PlayerState")]
    public string PlayerStateString;

    public byte[] PlayerStateByes;

    [XmlIgnore]
    public PlayerSession ConnectedSession;

    public CSteamID SteamId
    {
        get
        {
            return _steamId;
        }

        set
        {
            _steamId = value;
            _steamId64 = value.m_SteamID;
        }
    }

    public void WriteFromEntity()
    {
        try
        {
            // Without a session and a spawned entity there is nothing to capture, and the previous
            // snapshot stays.
            if (ConnectedSession == null || ConnectedSession.WorldPlayerEntity == null)
            {
                return;
            }
            var playerEntity = ConnectedSession.WorldPlayerEntity;
            var stream = new uLink.BitStream(false);
            //position

            bool dead = playerEntity.GetComponent<PlayerStatManager>().Dead;
            stream.WriteBoolean(dead);
            // A reader must follow this exact order and read a position only when the dead flag is
            // false.
            if (!dead) //players cant be saved when they are dead, they respawn
                stream.WriteVector3(playerEntity.transform.position);
            stream.WriteQuaternion(playerEntity.transform.rotation);

            var inventory = playerEntity.GetComponent<Inventory>();
            inventory.WriteItemsToStream(stream);
            stream.WriteInt32(playerEntity.GetComponent<EquippedHandlerServer>().GetEquippedSlotNumber());

            playerEntity.GetComponent<EntityStats>().WriteOwnerUpdate(stream, true);

            PlayerStateByes = stream._data;   
        }
        catch (System.Exception e)
        {
            // A failure is only logged, and PlayerStateByes keeps its earlier value.
            Debug.Log("Exception writing player to save " + e.Message + " " + e.StackTrace);
        }
    }

    public PlayerIdentity Clone()
    {
        // Copies the name, the ID (through the setter, so both ID fields) and a separate array of
        // the snapshot bytes. Sleeper, PlayerStateString and ConnectedSession are left unset.
        return new PlayerIdentity
        {
            Name = Name,
            SteamId = SteamId,
            PlayerStateByes = (PlayerStateByes == null ? null : (byte[])PlayerStateByes.Clone())
        };
    }

    public void OnDeserialize()
    {
        // Rebuilds the Steam ID from the 64-bit value once that value has been loaded.
        _steamId = new CSteamID(_steamId64);
    }

    public override string ToString()
    {
		return string.Format("{0} ({1})", Name, SteamId);
    }
}
