/*
 * Runs the construction browser: a chain of sort rows (prefab key, placement mode, size, material)
 * built from the browser attachment identifiers. On level load it fills the identifier mapping and
 * rebuilds the top row. Each frame it tells the rows whether the current selection resolves to a
 * known identifier and, while showing, turns button releases into row increments. Choosing an
 * identifier updates the material cost display and the player's equipped construction state and
 * ghost, then sends the change to the server.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ConstructionBrowserWindow : SimpleWindow<ConstructionBrowserWindow>
{
    public GameObject SelectorRowPrefab;
    public ConstructionAttachmentIdentifier CurrentIdentifier;

    public GameObject SortRowGameObject;

    public bool IsShowing;

    /// <summary>
    /// Maps prefab key, placement mode, size and material to an identifier, and feeds the row
    /// chain's rebuilds.
    /// </summary>
    private ConstructionIdentifierMapping _mapper;

    private IConstructionSortRow _prefabKeySortRow;

    private ConstructionBrowserMaterialDisplay _browserMaterialDisplay;

    private GameObject _player;
    /// <summary>
    /// Cached lazily in Update once a player exists.
    /// </summary>
    private Rewired.Player _playerInput;

    public override string WindowName
    {
        get { return "ConstructionBrowserWindow"; }
    }

    protected override void Initialise()
    {
        _prefabKeySortRow = SortRowGameObject.GetComponentByInterface<IConstructionSortRow>();
        _browserMaterialDisplay = GetComponentInChildren<ConstructionBrowserMaterialDisplay>();
        _mapper = new ConstructionIdentifierMapping();
        Singleton<GameManager>.Instance.OnGameStateChange += OnGameStateChange;
        Singleton<GameManager>.Instance.OnLevelLoadFinish += OnLevelLoad;
    }

    private void OnLevelLoad()
    {
        List<ConstructionAttachmentIdentifier> identifiers = Singleton<ConstructionAttachmentManager>.Instance.BrowserAttachmentIdentifiers;

        // Needs at least one browser identifier; an empty list throws here.
        CurrentIdentifier = identifiers[0];
        // Cleared before refilling, so a later level load starts from an empty mapping.
        _mapper.Clear();

        for (int i = 0; i < identifiers.Count; i++)
        {
            ConstructionAttachmentIdentifier current = identifiers[i];
            _mapper.AddMapping(
                current.PrefabKey,
                current.PlacementMode,
                current.SizeKey,
                current.MaterialKey,
                current);

        }

        CurrentIdentifier = Singleton<ConstructionAttachmentManager>.Instance.BrowserAttachmentIdentifiers[0];
        _prefabKeySortRow.SetIdentifier(CurrentIdentifier);
            // The top row has no parent, so its parent key is null.
            _prefabKeySortRow.Rebuild(null, _mapper.Mapping);
    }

    private void OnGameStateChange(EGameState oldState, EGameState newState)
    {
        // Every state change re-reads the focused player, which may be null, and closes the
        // window.
        _player = Singleton<GameManager>.Instance.FocusedPlayer;
        Close();
    }

    public void Update()
    {
        ConstructionAttachmentIdentifier resolvedIdentifier = _prefabKeySortRow.ResolveIdentifier();
        // Runs even without a player. The rows' cursor is marked valid when their selection
        // resolves to an identifier in the browser list.
        _prefabKeySortRow.SetSelectionFinished(Singleton<ConstructionAttachmentManager>.Instance.BrowserAttachmentIdentifiers.Contains(resolvedIdentifier));

        if (_player == null) return;

        if (_playerInput == null)
        {
            _playerInput = Singleton<GameManager>.Instance.CurrentPlayerInput;
        }

        // Input is handled only after GainFocus has set IsShowing.
        if (!IsShowing) return;

        // Because this is an else-if chain, at most one increment happens per frame, and category
        // wins over the others.
        if (_playerInput.GetButtonUp("NextCategory"))
        {
            DebugHelper.Dump("NextCategory", DebugLoggingLevel.High);
            IncrementPrefabKey();
        }
        else if (_playerInput.GetButtonUp("NextSubcategory"))
        {
            DebugHelper.Dump("NextSubcategory", DebugLoggingLevel.High);
            IncrementPlacementMode();
        }
        else if (_playerInput.GetButtonUp("NextSize"))
        {
            DebugHelper.Dump("NextSize", DebugLoggingLevel.High);
            IncrementSize();
        }
        else if (_playerInput.GetButtonUp("NextMaterial"))
        {
            DebugHelper.Dump("NextMaterial", DebugLoggingLevel.High);
            IncrementMaterial();
        }
    }

    protected override void OnOpen()
	{
        // Opening starts with every row hidden; GainFocus is what shows them.
        LoseFocus();
	}

    public void GainFocus()
    {
        IsShowing = true;
        // IsShowing is set even when the browser is already open; the flag only prevents a second
        // rebuild.
        if (Singleton<UIFocusManager>.Instance.BrowserWindowOpen)
            return;
        Singleton<UIFocusManager>.Instance.BrowserWindowOpen = true;
        _prefabKeySortRow.Rebuild(null, _mapper.Mapping);
        _prefabKeySortRow.Show();
    }

    public void LoseFocus()
    {
        HideAllRows();
        IsShowing = false;
        Singleton<UIFocusManager>.Instance.BrowserWindowOpen = false;
    }

    public void SetConstructionItemIdentifier(ConstructionAttachmentIdentifier identifier)
    {
        // The material display updates even if there is no player or the identifier is rejected
        // below.
        InvalidateMaterialDisplay(identifier);

        if (_player == null) return;

        EquippedHandlerBase equippedHandler = _player.GetComponent<EquippedHandlerBase>();
        ConstructionItemEquippedState equippedState = equippedHandler.EquippedState as ConstructionItemEquippedState;
        // Nothing to do if both the window and the equipped item already hold this identifier.
        if (CurrentIdentifier.Equals(identifier)
            && equippedState != null
            && equippedState.CurrentAttachmentIdentifier.Equals(identifier))
            return;

        if (!Singleton<ConstructionAttachmentManager>.Instance.BrowserAttachmentIdentifiers.Contains(identifier))
        {
            Debug.LogError(string.Format("Attempted to set identifier to {0} but it wasn't recognised!", identifier));
            return;
        }

        CurrentIdentifier = identifier;
        // With no construction item equipped, only CurrentIdentifier changes and no network event
        // is sent.
        if (equippedState == null) return;
        equippedState.CurrentAttachmentIdentifier = identifier;
        // Compared with the ghost's prefab name to decide whether the existing ghost can take the
        // new identifier.
        string prefabName = Singleton<ConstructionAttachmentManager>.Instance.GetAttachmentPrefabName(identifier);

        //our mover needs to reflect the current index because this is used client side and we need it to be in line with what goes into the event below
        int localAttachmentIndex = 0;

        //a catch for if we've changed the attachment identifier when the ghost is already selected
        if (equippedState.GhostObjectProxy != null && equippedState.CurrentPrefabName == prefabName)
        {
            equippedState.GhostObjectProxy.SetAttachmentIdentifier(identifier);
            equippedState.NeedsUIRefresh = true;
            localAttachmentIndex = equippedState.GhostObjectProxy.Mover.GetAttachmentIndex();
        }

        // Sent to the server; LocalAttachmentIndex stays 0 unless the ghost branch above ran.
        equippedHandler.AddEquipNetworkEvent(new NetworkEventUpdateConstructionItemState
        {
            Recipients = ENetworkEventRecipients.Server,
            Identifier = identifier,
            LocalAttachmentIndex = localAttachmentIndex
        });
    }

    private void InvalidateMaterialDisplay(ConstructionAttachmentIdentifier identifier)
    {
        Dictionary<ushort, IConstructionAttachment> possiblePrefabs = Singleton<ConstructionAttachmentManager>.Instance.GetAttachmentPrefabsFromIdentifier(identifier);

        if (possiblePrefabs.Count == 0)
        {
            _browserMaterialDisplay.Hide();
        }
        else
        {
            // Only the first prefab's cost is shown, so the dictionary's enumeration order decides
            // which one that is.
            IConstructionAttachment prefab = possiblePrefabs.First().Value;
            PlacementProperties props = prefab.GetConstructionAttachmentProperties().PlacementProperties;
            if (props.UseResourceCost)
            {
                _browserMaterialDisplay.SetData(props.ResourceCostItem, props.ResourceCostCount);
            }
            else
            {
                _browserMaterialDisplay.Hide();
            }
        }
    }

    public void ResolveIdentifier()
    {
        ConstructionAttachmentIdentifier identifier = _prefabKeySortRow.ResolveIdentifier();
        // Unknown identifiers are ignored here rather than logged.
        if (Singleton<ConstructionAttachmentManager>.Instance.BrowserAttachmentIdentifiers.Contains(identifier))
        {
            SetConstructionItemIdentifier(identifier);
        }
    }

    public void HideAllRows()
    {
        // Passing true hides every child row down the chain as well.
        _prefabKeySortRow.Hide(true);
    }

    public void IncrementPrefabKey()
    {
        _prefabKeySortRow.Increment();
    }

    public void IncrementPlacementMode()
    {
        // Placement mode is the top row's child; size and material rows sit one and two levels
        // further down.
        _prefabKeySortRow.GetChildRow().Increment();
    }

    public void IncrementSize()
    {
        _prefabKeySortRow.GetChildRow().GetChildRow().Increment();
    }

    public void IncrementMaterial()
    {
        _prefabKeySortRow.GetChildRow().GetChildRow().GetChildRow().Increment();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // GameManager may be gone during teardown, so it is checked before unsubscribing.
        if (Singleton<GameManager>.HasInstance())
        {
            Singleton<GameManager>.Instance.OnGameStateChange -= OnGameStateChange;
            Singleton<GameManager>.Instance.OnLevelLoadFinish -= OnLevelLoad;
        }
    }
}
