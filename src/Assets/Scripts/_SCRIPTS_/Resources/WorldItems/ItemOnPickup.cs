/*
 * A one-shot pickup. The sibling usable's begin-use event builds Count items of ItemCode, gives
 * them to the using player, and then destroys this object over the network.
 */
using UnityEngine;
using UnityEngine.Events;

public class ItemOnPickup : HurtMonoBehavior {
	public EItemCode ItemCode;
	public int Count = 1;
	private BaseUsableDevice _usable;

	public void Start() {
		_usable = GetComponent<BaseUsableDevice>();
		_usable.OnBeginUseEvent += OnBeginUseEvent;
	}

	void OnBeginUseEvent(WorldItemInteractServer player) {
		ItemInstance item = GlobalItemManager.Instance.ConstructItem(ItemCode, Count);
		GlobalItemManager.Instance.GiveItem(player.Owner, item.Item, item.StackSize);
		HNetworkManager.Instance.NetDestroy(networkView);
	}
}
