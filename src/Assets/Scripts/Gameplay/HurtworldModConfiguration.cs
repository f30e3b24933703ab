/*
 * Asset that a mod bundle carries to describe itself: textures and UI windows to register, extra
 * attachment point type names, and the build number read when the bundle is unpacked.
 */
using System.Collections.Generic;
using UnityEngine;

[DontStrip]
public class HurtworldModConfiguration : ScriptableObject, ISerializationCallbackReceiver
{
    public List<Texture> ResourceTextures;
    public List<GameObject> UIWindows;
    public List<string> CustomAttachmentPointTypes;

    public int BuildNumber;
    public ulong PublishedFileId;
    public string FriendlyName;

    public string Title = "Unnamed Workshop Item";

    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
    }
}
