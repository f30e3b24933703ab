/*
 * A one-shot loot pickup. The sibling usable's begin-use event rolls LootConfig, gives every
 * rolled stack to the using player, and then net-destroys the object, even when the roll comes
 * back empty.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class LootOnPickup : HurtMonoBehavior {
	public ELootConfig LootConfig;
	private BaseUsableDevice _usable;

	public void Start() {
		_usable = GetComponent<BaseUsableDevice>();
		_usable.OnBeginUseEvent += OnBeginUseEvent;
	}

	void OnBeginUseEvent(WorldItemInteractServer player) {
		List<ItemInstance> items = LootCalculator.Instance.RollConfig(LootConfig);

		for (int i = 0; i < items.Count; i++) {
			GlobalItemManager.Instance.GiveItem(player.Owner, items[i].Item, items[i].StackSize);
		}

		HNetworkManager.Instance.NetDestroy(networkView);
	}
}
