/*
 * Asset that describes a level workshop item. Before each serialization it copies the referenced
 * scene object's name into SceneName, or an empty string when no scene is set.
 */
using UnityEngine;

[DontStrip]
public class HurtworldLevelWorkshopConfiguration : ScriptableObject, ISerializationCallbackReceiver
{
    [HideInInspector]
    public string SceneName;
    public ulong PublishedFileId;
    public Object LevelScene;
    public string FriendlyName;

    public string Title = "Unnamed Workshop Item";

    public void OnBeforeSerialize()
    {
        SceneName = !LevelScene ? string.Empty : LevelScene.name;
    }

    public void OnAfterDeserialize()
    {
    }
}
