/*
 * Implements a building tool whose behaviour is split across the owning client, remote proxies and
 * the server, all sharing one ConstructionItemEquippedState per handler. The owner picks the
 * attachment to build, either from the browser window when ShowBrowser is set or from the fixed
 * identifier. Each frame it aims a client ghost (GhostObjectProxy) along the camera ray and asks
 * the server for a ghost when it has none. The server network-instantiates the ghost named by
 * CurrentPrefabName and deploys it on Primary, then sends NetworkEventTriggerFire to clients,
 * which play the build animation and sound through TriggerFireProxy. A change of prefab name drops
 * the ghost so the next update recreates it.
 */
using System.Linq;

using Assets.Scripts.Core;
using UnityEngine;
using System;
using Rewired;

public class ConstructionItem : WeaponBaseItem<ConstructionItem, ConstructionItemEquippedState>, IEquipTriggerFire {

    public static bool CreativeMode = false;

    /// <summary>
    /// Chooses between browser mode, where the attachment comes from the browser window and the HUD
    /// shows how many placements storage can afford, and single-item mode, where each successful
    /// server deploy removes one item from the stack.
    /// </summary>
    public bool ShowBrowser;
    /// <summary>
    /// Fixed attachment set through SetPrefabIdentifier. The owner uses it only when ShowBrowser is
    /// false, while the server applies it on equip whenever it is non-null.
    /// </summary>
    private ConstructionAttachmentIdentifier _specificPrefab;

    public ConstructionItem(int itemId, string nameKey, string iconName)
        : base(itemId, nameKey, iconName) {
        SetDescriptionTag("Items/Descriptions/Generic Construction");
        SetDescriptiveCategory("Items/Categories/Device");
        SetWillDropOnDeath(true);
        AnimationWeaponType(1);
        MeshAttachment(ECharacterMeshAttachment.Mallet);
    }

    /// <summary>
    /// Resolves the per-handler state and plays the build trigger and build sound at the
    /// character's position.
    /// </summary>
    public void TriggerFireProxy(EquippedHandlerBase handler) {
        ConstructionItemEquippedState state = EquippedState(handler);
        TriggerFire(state);
    }

    private void TriggerFire(ConstructionItemEquippedState state) {

        state.Animator.SetTrigger("Build");
        Singleton<EffectManager>.Instance.BuildSoundClient(state.Character.transform.position);
    }

    protected override void EquipOwner(
        EquippedHandlerOwner player, ConstructionItemEquippedState state, bool gearSlot = false) {
        // Clears proximity highlights and the visibility indicator before the owner-side state is
        // filled in.
        Singleton<AttachmentProximityManager>.Instance.DeActivateAll();
        Singleton<ConstructionVisibilityIndicator>.Instance.SetEnabled(false);

        state.Storage = player.GetComponentByInterface<IStorable>();
        state.BrowserWindow = Singleton<ConstructionBrowserWindow>.Instance;
        // In browser mode the window's current selection becomes the identifier and the window is
        // opened on it. Otherwise the fixed prefab is used, and if neither applies the state keeps
        // whatever identifier it already held.
        if (ShowBrowser) {
            state.CurrentAttachmentIdentifier = Singleton<ConstructionBrowserWindow>.Instance.CurrentIdentifier;
            Singleton<ConstructionBrowserWindow>.Instance.Open();
            Singleton<ConstructionBrowserWindow>.Instance.SetConstructionItemIdentifier(
                Singleton<ConstructionBrowserWindow>.Instance.CurrentIdentifier);
        } else if (_specificPrefab != null) {
            state.CurrentAttachmentIdentifier = _specificPrefab;
        }
        // The prefab name is what later calls compare to decide whether the ghost must be replaced
        // or only retagged.
        state.CurrentPrefabName =
            Singleton<ConstructionAttachmentManager>.Instance.GetAttachmentPrefabName(state.CurrentAttachmentIdentifier);
    }

    protected override void OnReady(ConstructionItemEquippedState state, float delta) { }

    public override void UpdateEqippedOwner(float delta, ItemInstance itemInstance, EquippedHandlerOwner handler,
        ref InputControls input, int slotNumber, bool gearSlot = false) {
        ConstructionItemEquippedState state = EquippedState(handler);
        // The proximity manager follows the player every frame, even when UpdateCommon cuts the
        // rest of the update short.
        Singleton<AttachmentProximityManager>.Instance.SetLocation(handler.transform.position);

        if (!UpdateCommon(state, delta)) {
            return;
        }

        if (ShowBrowser) {
            DoBrowserWindowFocus(state);
        }
        //Prevent attempts to update prefabs before they have been created
        if (state.GhostObjectProxy == null) {
            float time = Time.time;
            // Throttles ghost requests to one every 0.5 s. For example, a request at time 10.0
            // means the next can go out only once Time.time exceeds 10.5. The request asks for
            // attachment index 0 with the current identifier.
            if (time > state.ProxyLastServerInvalidateTime + 0.5f) {
                //Don't hammer the server
                state.ProxyLastServerInvalidateTime = time;
                //Ask the server for a new object proxy
                handler.AddEquipNetworkEvent(
                    new NetworkEventUpdateConstructionItemState {
                        Recipients = ENetworkEventRecipients.Server,
                        LocalAttachmentIndex = 0,
                        Identifier = state.CurrentAttachmentIdentifier
                    }, true);
            }
            // Nothing below can run without a ghost to aim or query.
            return;
        }

        // Because && binds tighter than ||, the HUD refreshes on a fresh Primary press or whenever
        // NeedsUIRefresh was flagged. Setting LastPrimary stops a held button from refreshing
        // every frame.
        if (input.Primary && !state.LastPrimary || state.NeedsUIRefresh) {
            state.NeedsUIRefresh = false;
            state.LastPrimary = true;
            PlacementProperties properties = state.GhostObjectProxy.GetCurrentPlacementProperties();
            if (ShowBrowser) {
                // Number of placements the stored resources allow. For example, 25 items at a cost
                // of 10 gives 2, and a cost of 0 is treated as 1 so the division cannot fail.
                int resources = state.Storage.CountItem((int)properties.ResourceCostItem) /
                    Mathf.Max(properties.ResourceCostCount, 1);
                InvalidateUIHammer(resources, state.GhostObjectProxy.GetCurrentComplexity());
            } else {
                InvalidateUIItem(state.GhostObjectProxy.GetCurrentComplexity());
            }
        }
        // Resets edge detection so the next press counts as new.
        if (!input.Primary) {
            state.LastPrimary = false;
        }
        Vector3 raypos;
        Vector3 dir;

        // First person casts from the camera pivot. Third person casts from one unit in front of
        // the third-person camera along its view direction.
        if (state.Character.State.Perspective == EPerspective.FirstPerson) {
            dir = state.CamPivot.rotation * Vector3.forward;
            raypos = state.CamPivot.position;
        } else {
            dir = state.ThirdPersonCamPos.rotation * Vector3.forward;
            raypos = state.ThirdPersonCamPos.position + dir * 1.0f;
        }
        state.GhostObjectProxy.UpdateGhost(raypos, dir);

        // On the press edge of Secondary, the client ghost steps to its next local attachment
        // point and sends that index and identifier to the server so the server ghost can match.
        if (input.Secondary) {
            if (!state.LastSecondary && state.GhostObjectProxy != null) {
                state.GhostObjectProxy.Mover.IncrementLocalAttachmentPoint();
                state.LastSecondary = true;
                handler.AddEquipNetworkEvent(
                    new NetworkEventUpdateConstructionItemState {
                        Recipients = ENetworkEventRecipients.Server,
                        LocalAttachmentIndex = state.GhostObjectProxy.Mover.GetAttachmentIndex(),
                        Identifier = state.GhostObjectProxy.CurrentIdentifier
                    }, true);
            }
        } else {
            state.LastSecondary = false;
        }
    }

    /// <summary>
    /// Gives the browser focus on the frame the ConstructionMenu button goes down and drops focus
    /// while the button is up and the window shows. OpenSelectionWindowLastState holds the previous
    /// button state, and while UI input is locked the window only loses focus.
    /// </summary>
    private static void DoBrowserWindowFocus(ConstructionItemEquippedState state) {
        if (Singleton<UIFocusManager>.Instance.InputLocked == false) {
            Player rewiredPlayer = Singleton<GameManager>.Instance.CurrentPlayerInput;

            bool openingDoor = rewiredPlayer.GetButton("ConstructionMenu");

            if (openingDoor == false && state.BrowserWindow.IsShowing) {
                state.BrowserWindow.LoseFocus();
            }

            if (openingDoor && !state.OpenSelectionWindowLastState) {
                state.BrowserWindow.GainFocus();
            }
            state.OpenSelectionWindowLastState = openingDoor;
        } else {
            if (state.BrowserWindow.IsShowing) {
                state.BrowserWindow.LoseFocus();
            }
        }
    }

    /// <summary>
    /// Fills the localized template with {0} the affordable placement count, {1} the translated
    /// name of the key bound to ConstructionMenu, and {2} the complexity cost.
    /// </summary>
    private void InvalidateUIHammer(int materialsCount, uint cost) {
        string context =
            LocalizationUtilities.TryTranslation("EquipmentHUD/Construction Menu Context").DestripNewlines();
        string inputCode =
            Singleton<OptionsManager>.Instance.ControlMappingQuery.GetMapping("ConstructionMenu");
        string input = LocalizationUtilities.TryTranslation(string.Format("UI/InputElements/{0}", inputCode));
        Singleton<EquipmentContextHUD>.Instance.SetTextRaw(string.Format(context, materialsCount, input, cost));
    }

    /// <summary>
    /// Single-item HUD text, whose template takes only {0}, the complexity cost.
    /// </summary>
    private void InvalidateUIItem(uint cost) {
        string context =
            LocalizationUtilities.TryTranslation("EquipmentHUD/Construction Menu Item Context").DestripNewlines();
        Singleton<EquipmentContextHUD>.Instance.SetTextRaw(string.Format(context, cost));
    }

    /// <summary>
    /// Undoes all owner-side UI set up while equipped, including the browser window, HUD text,
    /// complexity display and the visualisers.
    /// </summary>
    protected override void UnEquipOwner(EquippedHandlerOwner player, ConstructionItemEquippedState state, bool gearSlot = false) {
        state.Character.HasSightedWeapon = false;
        Singleton<AttachmentProximityManager>.Instance.DeActivateAll();
        Singleton<ConstructionManager>.Instance.DisableOwnershipCellVisualisation();
        Singleton<ConstructionBrowserWindow>.Instance.Close();
        Singleton<EquipmentContextHUD>.Instance.SetTextRaw(string.Empty);
        Singleton<ConstructionBrowserComplexityDisplay>.Instance.Hide();
        Singleton<ConstructionVisibilityIndicator>.Instance.SetEnabled(false);
        Singleton<ConstructionPrefabAnchorpointVisualiser>.Instance.DisableAll();
    }

    protected override void EquipProxy(EquippedHandlerProxy player, ConstructionItemEquippedState state, bool gearSlot = false) { }

    /// <summary>
    /// Proxies keep only the shared timing from UpdateCommon and have no building logic of their
    /// own.
    /// </summary>
    public override void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy handler, int slotNumber, bool gearSlot = false) {
        ConstructionItemEquippedState state = EquippedState(handler);

        if (!UpdateCommon(state, delta)) {
            return;
        }
    }

    protected override void UnEquipProxy(EquippedHandlerProxy player, ConstructionItemEquippedState state, bool gearSlot = false) { }

    protected override void EquipServer(EquippedHandlerServer player, ConstructionItemEquippedState state, bool gearSlot = false) {
        // The server takes storage from its handler, whereas the owner looks it up by interface.
        state.Storage = player.GetStorage();

        //Build animation
        state.TimeTillReady = 0.7f;
        // A null prefab name stops UpdateEquippedServer from spawning a ghost until a prefab is
        // chosen. With a fixed prefab, ChangePrefabServer sets the name immediately.
        state.CurrentPrefabName = null;
        if (_specificPrefab != null) {
            state.CurrentAttachmentIdentifier = _specificPrefab;
            ChangePrefabServer(player, state.CurrentAttachmentIdentifier);
        }
    }

    public override void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input, int slotNumber, bool gearSlot = false) {
        ConstructionItemEquippedState state = EquippedState(handler);

        if (!UpdateCommon(state, delta)) {
            return;
        }

        // Creates the ghost lazily, owned by the equipping player's network owner and parented
        // under ConstructionManager. It is then tagged with the identifier, and its view id is
        // sent out so the client can bind its GhostObjectProxy.
        if (state.GhostObject == null) {
            if (!string.IsNullOrEmpty(state.CurrentPrefabName)) {
                state.GhostObject =
                        Singleton<HNetworkManager>.Instance.NetInstantiate(
                        handler.networkView.owner, state.CurrentPrefabName, Vector3.zero, 
                        Quaternion.identity, GameManager.GetSceneTime()).GetComponent<ConstructionPrefabServer>();
                state.GhostObject.transform.parent = Singleton<ConstructionManager>.Instance.transform;
                state.GhostObject.SetAttachmentIdentifier(state.CurrentAttachmentIdentifier);
                handler.AddEquipNetworkEvent(new NetworkEventAssignGhostConstructionObject {
                    NetworkViewId = state.GhostObject.networkView.viewID,
                    Identifier = state.CurrentAttachmentIdentifier
                }, true);
            } else {
                return;
            }
        }

        // An empty stack blocks deploying.
        if (itemInstance.StackSize < 1) {
            return;
        }

        // No edge detection here. Each attempt instead sets TimeTillReady to 0.3 s in browser
        // mode, or 0.1 s in single-item mode and after a failed deploy.
        if (input.Primary) {
            try {
                if (state.GhostObject == null) {
                    Debug.LogError("Ghost Object was null!");
                    return;
                }

                if (state.GhostObject.Deploy()) {
                    handler.AddEquipNetworkEvent(new NetworkEventTriggerFire { Recipients = ENetworkEventRecipients.Clients }, true);
                    // The ghost object is kept for the next placement and moved back to the origin
                    // where it was spawned.
                    state.GhostObject.transform.position = Vector3.zero;

                    if (ShowBrowser) {
                        state.TimeTillReady = 0.3f;
                    } else {
                        itemInstance.ReduceStackSize(1);
                        state.Storage.Invalidate(false);
                        state.TimeTillReady = 0.1f;
                    }
                } else {
                    state.TimeTillReady = 0.1f;
                }
            } catch (Exception e) {
                Singleton<AlertManager>.Instance.GenericTextNotificationServer("Building failed unexpectedly", handler.networkView.owner);
                Debug.LogError(e.Message + e.StackTrace);
            }
        }
    }

    /// <summary>
    /// An empty prefab key is ignored. A different prefab name destroys the ghost, and
    /// UpdateEquippedServer recreates it next frame under the new name. The same name only retags
    /// the existing ghost.
    /// </summary>
    public void ChangePrefabServer(EquippedHandlerBase handler, ConstructionAttachmentIdentifier prefabIdentifier) {
        if (string.IsNullOrEmpty(prefabIdentifier.PrefabKey)) {
            return;
        }
        ConstructionItemEquippedState state = EquippedState(handler);

        string newPrefabName = Singleton<ConstructionAttachmentManager>.Instance.GetAttachmentPrefabName(prefabIdentifier);

        if (state.GhostObject != null) {
            if (state.CurrentPrefabName != newPrefabName) {
                Singleton<HNetworkManager>.Instance.NetDestroy(state.GhostObject.networkView);
                state.GhostObject = null;
            } else {
                state.GhostObject.SetAttachmentIdentifier(prefabIdentifier);
            }
        }
        state.CurrentPrefabName = newPrefabName;
        state.CurrentAttachmentIdentifier = prefabIdentifier;
    }

    /// <summary>
    /// If the prefab name is unchanged, or none was recorded yet, this applies the identifier and
    /// attachment index to whichever ghosts exist and refreshes the owner HUD. Otherwise a server
    /// holding a ghost destroys it, and anywhere else the client ghost reference is cleared, which
    /// makes the owner update request a new one.
    /// </summary>
    public void SetAttachmentState(EquippedHandlerBase handler,
        ConstructionAttachmentIdentifier identifier, int localAttachmentIndex) {
        string newPrefabName = Singleton<ConstructionAttachmentManager>.Instance.GetAttachmentPrefabName(identifier);
        ConstructionItemEquippedState state = EquippedState(handler);

        if (newPrefabName == state.CurrentPrefabName
            || string.IsNullOrEmpty(state.CurrentPrefabName)) {// had no real change
            if (state.GhostObject != null) {
                state.GhostObject.SetAttachmentIdentifier(identifier);
                state.GhostObject.Mover.SetAttachmentIndex(localAttachmentIndex);
            }
            if (state.GhostObjectProxy != null) {
                state.GhostObjectProxy.SetAttachmentIdentifier(identifier);
                state.GhostObjectProxy.Mover.SetAttachmentIndex(localAttachmentIndex);
                if (ShowBrowser) {
                    PlacementProperties properties = state.GhostObjectProxy.GetCurrentPlacementProperties();
                    int resources = state.Storage.CountItem((int)properties.ResourceCostItem) /
                        Mathf.Max(properties.ResourceCostCount, 1);
                    InvalidateUIHammer(resources, state.GhostObjectProxy.GetCurrentComplexity());
                } else {
                    InvalidateUIItem(state.GhostObjectProxy.GetCurrentComplexity());
                }
            }
        } else {
            if (uLink.Network.isServer && state.GhostObject != null) {
                if (state.GhostObject != null) {
                    Singleton<HNetworkManager>.Instance.NetDestroy(state.GhostObject.networkView);
                }
                state.GhostObject = null;
            } else {
                state.GhostObjectProxy = null;
            }

        }
        // Stored only after the comparison above, so that comparison sees the previous name.
        state.CurrentPrefabName = newPrefabName;
        state.CurrentAttachmentIdentifier = identifier;
    }

    /// <summary>
    /// Same as the indexed overload but leaves the attachment index alone. It also returns early
    /// when the identifier maps to no prefab name, and its server branch does not require an
    /// existing ghost.
    /// </summary>
    public void SetAttachmentState(EquippedHandlerBase handler, ConstructionAttachmentIdentifier identifier) {
        string newPrefabName = Singleton<ConstructionAttachmentManager>.Instance.GetAttachmentPrefabName(identifier);
        if (string.IsNullOrEmpty(newPrefabName)) {
            return;
        }
        ConstructionItemEquippedState state = EquippedState(handler);

        if (newPrefabName == state.CurrentPrefabName
            || string.IsNullOrEmpty(state.CurrentPrefabName)) {// had no real change
            if (state.GhostObject != null) {
                state.GhostObject.SetAttachmentIdentifier(identifier);
            }
            if (state.GhostObjectProxy != null) {
                state.GhostObjectProxy.SetAttachmentIdentifier(identifier);
                if (ShowBrowser)  {
                    PlacementProperties properties = state.GhostObjectProxy.GetCurrentPlacementProperties();
                    int resources = state.Storage.CountItem((int)properties.ResourceCostItem) /
                        Mathf.Max(properties.ResourceCostCount, 1);
                    InvalidateUIHammer(resources, state.GhostObjectProxy.GetCurrentComplexity());
                } else {
                    InvalidateUIItem(state.GhostObjectProxy.GetCurrentComplexity());
                }
            }
        } else {
            if (uLink.Network.isServer) {
                if (state.GhostObject != null) {
                    Singleton<HNetworkManager>.Instance.NetDestroy(state.GhostObject.networkView);
                }
                state.GhostObject = null;
            } else {
                state.GhostObjectProxy = null;
            }

        }
        state.CurrentPrefabName = newPrefabName;
        state.CurrentAttachmentIdentifier = identifier;
    }


    protected override void UnEquipServer(EquippedHandlerServer player, ConstructionItemEquippedState state, bool gearSlot = false) {
        // Destruction is skipped when no HNetworkManager instance exists.
        if (state.GhostObject != null
            && HNetworkManager.HasInstance()) {
            Singleton<HNetworkManager>.Instance.NetDestroy(state.GhostObject.networkView);
        }
    }

    /// <summary>
    /// Records the prefab name before calling SetAttachmentState, so that call sees matching names
    /// and takes the retag-and-refresh path. Without this, the proxy just assigned would be
    /// discarded.
    /// </summary>
    public void SetGhostPrefabProxy(EquippedHandlerBase handler, ConstructionPrefabProxy constructionPrefab, ConstructionAttachmentIdentifier identifier) {
        ConstructionItemEquippedState state = EquippedState(handler);
        state.GhostObjectProxy = constructionPrefab;
        state.CurrentPrefabName = Singleton<ConstructionAttachmentManager>.Instance.GetAttachmentPrefabName(identifier);
        SetAttachmentState(handler, identifier);
    }

    public override string GetClassTag() { return "Tooltips/Placeable Item"; }

    /// <summary>
    /// Fluent setter, returning the item so definitions can be chained.
    /// </summary>
    public ConstructionItem SetPrefabIdentifier(ConstructionAttachmentIdentifier prefabKey) {
        _specificPrefab = prefabKey;
        return this;
    }

    public ConstructionItem SetShowBrowser(bool show) {
        ShowBrowser = show;
        return this;
    }
}
