/*
 * Runs the server side of a crafting station whose clients select a recipe, queue it or cancel a
 * queued entry through RPCs, each checked first by HasAuthority. ItemQueue holds recipe indices,
 * and only its head is timed. Update counts TimeTilCompletion down each frame, and
 * CompleteCrafting then delivers the item, pops the head and starts the next entry. Every state
 * change, and every invalidation of the attached storage while running as server, ends in
 * InvalidateServer, which packs the selected recipe, the timer and the queue into a stream for
 * clients.
 */
using Assets.Scripts.Core;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using uLink;


public class CrafterServer : CrafterCommon {

	#region Private Varibles

	// This class has a generic interface to storage
	private IStorable _storage; // Field to hold the storage interface.
	/// <summary>
	/// Only consulted by HasAuthority for senders who are not the network owner; when it is null
	/// such senders are refused.
	/// </summary>
	private IUsable _usable; // Usable to get permissions.


	#endregion

	#region Public Varibles

	/// <summary>
	/// RPCStartCraftingSelected refuses once ItemQueue.Count reaches this, so with 3 a fourth
	/// request gets the queue-full alert instead.
	/// </summary>
	public byte QueueLimit = 3;

	public float SpeedMultiplier = 1f;

	#endregion

	#region MonoBehaviour Functions

	public override void Awake () {
		base.Awake ();

		// Get the storable and usable of this object
		_storage = this.GetComponentByInterface<IStorable>();
		_usable = this.GetComponentByInterface<IUsable>();

		// Any change to the storage contents rebroadcasts the crafter state, but the handler only
		// acts on the server.
		_storage.Invalidated += _storage_Invalidated;
	}

	void _storage_Invalidated (IStorable storable, System.EventArgs e) {
		if (Network.isServer) InvalidateServer();
	}

	public virtual void Update() {
		// Do a shitty timer for changing i guess
		if (TimeTilCompletion > 0f) {
			TimeTilCompletion -= Time.deltaTime;
		}

		// The timer must drop strictly below zero. With an empty queue a negative timer just stays
		// negative, and nothing happens until BeginCrafting resets it.
		if (TimeTilCompletion < 0f && ItemQueue.Count > 0) {
			CompleteCrafting();
		}
	}

	#endregion

	#region Network Functions

	#region Custom Functions

	[RPC]
	public virtual void RPCClientRequestUpdate(NetworkMessageInfo info) {
		InvalidateServer();
	}

	void CompleteCrafting() {
		if (ItemQueue.Count < 1)
		{
			return;
		}

		// Always crafts the head of the queue; Random.value hands the generator a roll between 0
		// and 1.
		ItemInstance itemToGive = RecipeDefinitions.GetRecipeByIndex(ItemQueue[0]).Generator.GenerateItem(Random.value);
		// When storage refuses the item, it is spawned as a world item at the storage instead of
		// being dropped here.
		if (!_storage.GiveItemServer(itemToGive, 0, int.MaxValue, false))
		{
			GlobalItemManager.SpawnWorldItem(itemToGive, _storage);
		}

		ItemQueue.RemoveAt(0);
		// Only a non-empty queue restarts the timer, because BeginCrafting reads ItemQueue[0].
		if (ItemQueue.Count > 0)
		{
			BeginCrafting();
		}

		InvalidateServer();
	}

	/// <summary>
	/// Refund the specified storage of the recipe.
	/// </summary>
	/// <param name="storage">Storage.</param>
	/// <param name="recipe">Recipe.</param>
	void Refund(IStorable storage, RecipeDefinition recipe) {
		// Returns each material at its full recipe stack size.
		for (int i=0; i<recipe.Materials.Count; i++) {
			GlobalItemManager.Instance.GiveItem(recipe.Materials[i].Item, recipe.Materials[i].StackSize, storage);
		}
	}

	#endregion



	#region Control functions

	void BeginCrafting() {
		// Reads the head of the queue, so callers must make sure ItemQueue is not empty.
		TimeTilCompletion = RecipeDefinitions.GetRecipeByIndex(ItemQueue[0]).CraftTime;
	}

	[RPC]
	public virtual void RPCSetRecipeIndex(ushort value, NetworkMessageInfo info) {
		if (!HasAuthority(info.sender)) {Debug.Log("Client trying to do something its not allowed. 18"); return;}

		ChangeRecipe(value);
		InvalidateServer();
	}

	/// <summary>
	/// Changes the recipe.
	/// </summary>
	/// <param name="value">Value.</param>
	void ChangeRecipe(ushort value) {
		SelectedRecipeIndex = value;
		InvalidateServer();
	}

	[RPC]
	public virtual void RPCStartCraftingSelected(NetworkMessageInfo info) {
		if (!HasAuthority(info.sender)) {Debug.Log("Client trying to do something its not allowed. 18"); return;}
	
		// First, check if the queue is long enough
		if (ItemQueue.Count >= QueueLimit) {
			AlertManager.Instance.GenericTextNotificationServer("Alerts/Queue Full", info.sender);
			InvalidateServer();
			return;
		}

		bool hasMaterials = true;
		RecipeDefinition selectedRecipe = RecipeDefinitions.GetRecipeByIndex(SelectedRecipeIndex);
		// hasMaterials is ANDed across every material, so a single shortfall fails the whole
		// check.
		for (int i=0; i<selectedRecipe.Materials.Count; i++) {
			hasMaterials &= _storage.HasItem(selectedRecipe.Materials[i].Item.ItemId, selectedRecipe.Materials[i].StackSize);
		}
	
		if (!hasMaterials) {
			AlertManager.Instance.GenericTextNotificationServer("Alerts/Insufficient Resources", info.sender);
			InvalidateServer();
			return;
		}

		// Remove all materials
		for (int i=0; i<selectedRecipe.Materials.Count; i++) {
			_storage.FindItem(selectedRecipe.Materials[i].Item.ItemId, selectedRecipe.Materials[i].StackSize);
		}

		// Add to fabrication queue
		ItemQueue.Add(RecipeDefinitions.GetIndexOfRecipe(selectedRecipe));
		
		// If we just added the FIRST item to the queue
		if (ItemQueue.Count == 1) {
			BeginCrafting();
		}

		InvalidateServer();
	}

	void InvalidateServer() {
		BitStreamPooled bs = HNetworkManager.Instance.BitStreamPool.GetStream(false, 20);

		// Layout is UInt16 selected index, Single timer, UInt16 count, then one UInt16 per queued
		// index. For example, two queued items take 2 + 4 + 2 + 2×2 = 12 bytes.
		bs.Stream.WriteUInt16(SelectedRecipeIndex);
		bs.Stream.WriteSingle(TimeTilCompletion);

		int queueSize = ItemQueue.Count;

		bs.Stream.WriteUInt16((ushort)queueSize);
		for (int i = 0; i < ItemQueue.Count; i++) {
			bs.Stream.WriteUInt16(ItemQueue[i]);
		}

		// A local instance sends to everyone with buffering; otherwise only the other peers
		// receive it.
		RPCS("UpdateStateClient", IsLocal ? RPCMode.AllBuffered : RPCMode.Others, true, bs);
	}


	/// <summary>
	/// Dead senders are refused first, the network owner is always allowed, and anyone else needs
	/// the usable component to allow their interaction.
	/// </summary>
	bool HasAuthority(NetworkPlayer networkPlayer) {
		GameObject entity = GameManagerUtilities.GetPlayerEntity(networkPlayer);
		PlayerStatManager stats = entity.GetComponent<PlayerStatManager>();
		
		if (stats.Dead) return false;

		if (networkView.owner == networkPlayer) {
			return true;
		}
		if (_usable == null) {
			Debug.LogError("User trying to get permissions on storage without usable");
			return false;
		}
		return _usable.IsAllowed(stats.InteractServer);
	}


	[RPC]
	public virtual void RPCCancelItem(int itemIndex, NetworkMessageInfo info) {
		if (!HasAuthority(info.sender)) {Debug.Log("Client trying to do something its not allowed. 18"); return;}

		if (itemIndex < 0 || itemIndex >= ItemQueue.Count)
		{
			Debug.LogError("Workbench attempted to cancel an item that wasn't in the queue!");
			return;
		}

		Refund(_storage, RecipeDefinitions.GetRecipeByIndex(ItemQueue[itemIndex]));
		ItemQueue.RemoveAt(itemIndex);
		// Only cancelling the head restarts the timer, so the next entry begins its full craft
		// time. Cancelling a later entry leaves the running countdown untouched.
		if (ItemQueue.Count > 0 && itemIndex == 0)
		{
			BeginCrafting();
		}

		InvalidateServer();
	}
	#endregion

	
	#endregion

}
