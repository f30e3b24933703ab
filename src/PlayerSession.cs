/*
 * Holds per-connection state for one player: Steam identity, network player, saved identity,
 * spawned entity, and the results of auth-ticket and anti-cheat checks. The nullable fields hold
 * no value until set.
 */
using uLink;
using Steamworks;
using UnityEngine;
using System.Xml.Serialization;
using EasyAntiCheat.Server;

public class PlayerSession
{
    public CSteamID SteamId;
    public string Name;
    public bool IsLoaded;

    [XmlIgnore]
    public bool IsAdmin = false;

    public byte[] AuthTicketBuffer;

    public EAuthSessionResponse? ValidationResponse;
    public uLink.NetworkPlayer Player;
    public PlayerIdentity Identity;
    public GameObject WorldPlayerEntity;
    public UserStatus? EACResponse;
    public int PingStrikes;
    public float ConnectionTime;
}
