/*
 * Changes a character's skin material and beard over the network. The owner calls an Owner method,
 * which sends a request RPC to the server. The server checks the sender, drops the earlier
 * buffered RPC of that name, and sends a buffered RPC to everyone else, who apply it. _currentSkin
 * keeps the last applied index so Reapply can set it again locally.
 */
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class SkinChanger : HurtMonoBehavior
{
    public SkinnedMeshRenderer[] SkinMeshPieces;
    public SkinnedMeshRenderer[] HairMeshPieces;
    public Material[] SkinMaterials;
    public Material[] HairMaterials;
    public Material DefaultMaterial;
    public Material DefaultHairMaterial;
    public ECharacterMeshBodyPartItem[] BeardCodes;

    private int _currentSkin;

    public void Awake()
    {
        HairMeshPieces = GetComponentsInChildren<SkinnedMeshRenderer>().Where(x => x.sharedMaterial == DefaultHairMaterial).ToArray();
    }

    public void OnNetInstantiate()
    {
        _currentSkin = 0;
    }

    /// <summary>
    /// A skin change needs the sender to be an admin and also this view's owner; the upper index
    /// bound is checked again here on the server side.
    /// </summary>
    [uLink.RPC]
    public void ChangeSkinServer(int skin, uLink.NetworkMessageInfo info)
    {
        if (!Singleton<GameManager>.Instance.GetSession(info.sender).IsAdmin)
        {
            return;
        }
        if (info.sender != networkView.owner)
        {
            return;
        }

        if (skin >= SkinMaterials.Length)
        {
            Debug.Log("Skin index out of range");
            return;
        }

        // Removing the old buffered call first leaves only the latest skin buffered, so late
        // joiners receive one ChangeSkin rather than every change.
        RemoveRPCsByName("ChangeSkin");
        RPC("ChangeSkin", uLink.RPCMode.OthersBuffered, skin);
    }

    [uLink.RPC]
    public void ChangeSkin(int skin)
    {
        for (int i = 0; i < SkinMeshPieces.Length; i++)
        {
            // Assigning .material gives each piece its own material instance; skin must be a valid
            // index into SkinMaterials.
            SkinMeshPieces[i].material = SkinMaterials[skin];
        }
        _currentSkin = skin;
    }

    public void ChangeSkinOwner(int skin)
    {
        if (skin >= SkinMaterials.Length)
        {
            Debug.Log("Skin index out of range");
            return;
        }
        RPC("ChangeSkinServer", uLink.RPCMode.Server, skin);
    }

    [uLink.RPC]
    public void ChangeBeardServer(int itemCode, int color, uLink.NetworkMessageInfo info)
    {
        if (info.sender != networkView.owner)
        {
            return;
        }

        RemoveRPCsByName("ChangeBeard");
        RPC("ChangeBeard", uLink.RPCMode.OthersBuffered, itemCode, color);
    }

    [uLink.RPC]
    public void ChangeBeard(int itemCode, int color)
    {
        Debug.Log("Changing hair to item " + (ECharacterMeshBodyPartItem) itemCode);
        GetComponent<CharacterMeshManager>().SetBodyPartVisible(ECharacterMeshBodyPart.Beard, (ECharacterMeshBodyPartItem) itemCode, true, color);
    }

    /// <summary>
    /// itemCode indexes BeardCodes, and the looked-up enum value is what travels to the server and
    /// then to other clients.
    /// </summary>
    public void ChangeBeardOwner(int itemCode, int color)
    {
        RPC("ChangeBeardServer", uLink.RPCMode.Server, (int) BeardCodes[itemCode], color);
    }

    /// <summary>
    /// Reapplies the stored skin locally, with no RPC.
    /// </summary>
    internal void Reapply()
    {
        ChangeSkin(_currentSkin);
    }
}
