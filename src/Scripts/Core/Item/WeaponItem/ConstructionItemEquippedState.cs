/*
 * Equipped state for construction items, fields only and with no behaviour. It holds the server
 * and proxy ghost objects, the chosen attachment and prefab name, the browser window, references
 * to the holder and several flags.
 */
using UnityEngine;

public class ConstructionItemEquippedState : ItemBaseEquippedState
{
    /// <summary>
    /// Set inline, so a new state never has a null attachment identifier.
    /// </summary>
    public ConstructionAttachmentIdentifier CurrentAttachmentIdentifier = new ConstructionAttachmentIdentifier();
    public IStorable Storage;
    public ConstructionPrefabServer GhostObject;
    public ConstructionPrefabProxy GhostObjectProxy;
    public EntityStats Stats;
    public PlayerIdentity OwnerIdentity;

    public bool OpenSelectionWindowLastState;
    public ConstructionBrowserWindow BrowserWindow;

    public bool LastSecondary;
    public bool LastPrimary;
    public bool NeedsUIRefresh;
    public bool LastUse;

    public string CurrentPrefabName;

    public float ProxyLastServerInvalidateTime;
}
