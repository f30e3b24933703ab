/*
 * Server-side harvest of a growing plant. After net instantiation, the prompt shows Gather but is
 * blocked as not ripe. The plant's OnRipe event clears that block, resyncs the prompt and marks
 * the plant ripe. A use while ripe rolls LootConfig, gives each rolled stack to the user's
 * storage, and then net-destroys the plant.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using Assets.Scripts.Core;

public class GrowingPlantUsable : BaseUsableDevice {
	public ELootConfig LootConfig = ELootConfig.Owrong;

	private GrowingPlantServer _plant;
	private bool _isRipe;

	public void Awake() {
		_plant = GetComponent<GrowingPlantServer>();
		_plant.OnRipe.AddListener(OnRipe);
	}

	public override void OnNetInstantiate() {
		_isRipe = false;
		base.OnNetInstantiate();
		DisplayData.InteractionVerb = EInteractionVerb.Gather;
		DisplayData.BlockedReason = EInteractionBlockedReason.NotRipeYet;
		SyncDisplayData(true);
	}

	void OnRipe() {
		DisplayData.InteractionVerb = EInteractionVerb.Gather;
		DisplayData.BlockedReason = EInteractionBlockedReason.None;
		SyncDisplayData(true);
		_isRipe = true;
	}

	public override void OnBeginUse(WorldItemInteractServer player) {
		// Uses before ripening do nothing, because the blocked reason already tells the player
		// why.
		if (!_isRipe) {
			return;
		}

		List<ItemInstance> items = LootCalculator.Instance.RollConfig(LootConfig);
		for (int i = 0; i < items.Count; i++) {
			GlobalItemManager.Instance.GiveItem(items[i].Item, items[i].StackSize, player.GetComponentByInterface<IStorable>());
		}
		HNetworkManager.Instance.NetDestroy(networkView);
	}
}
