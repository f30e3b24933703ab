/*
 * Shows a storage's slots from StartAtSlot up to its capacity in a grid, reusing pooled slot
 * objects, and rebuilds the grid when the storage reports a different capacity.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.UI;

public class RemoteStorageWindow : InteractionWindowBase<RemoteStorageWindow>
{

	public ItemSlot ItemSlot;
	public int StartAtSlot;
	public override string WindowName
	{
		get { return "RemoteStorage"; }
	}

	private GridLayoutGroup _slotLayout;
	private Scrollbar _scrollbar;
	/// <summary>
	/// Pool of slot objects, indexed by slot number minus StartAtSlot.
	/// </summary>
	public List<GameObject> _itemSlots;
	private int _currentCapacity;

	protected override void Initialise()
	{
		_slotLayout = GetComponentInChildren<GridLayoutGroup>();
		_scrollbar = GetComponentInChildren<Scrollbar>();
		_itemSlots  = new List<GameObject>();
	}

	protected override void OnInteractionEnded()
	{
		if (TargetStorage != null)
		{
			TargetStorage.Invalidated -= StorageOnInvalidated;
		}
	}

	public override void OnTargetSet(GameObject target)
	{
		TargetStorage.Invalidated += StorageOnInvalidated;
		TargetStorage.Invalidate(false);
		Rebuild();
	}

	private void Rebuild()
	{
		_currentCapacity = TargetStorage.Capacity;

		var len         = TargetStorage.Capacity;
		var itemsActive = 0;
		// With StartAtSlot 2 and capacity 10, pool entries 0 to 7 bind slots 2 to 9 and are named
		// ItemSlot002 to ItemSlot009, and later entries are deactivated below; if StartAtSlot is
		// at or above capacity, every entry is deactivated.
		for (int i = StartAtSlot; i < len; i++)
		{
			var ii = i - StartAtSlot;
			GameObject go;
			if (ii < _itemSlots.Count)
			{
				_itemSlots[ii].SetActive(true);
				go = _itemSlots[ii];
			}
			else
			{
				// New slots are cloned from the ItemSlot template and kept for later rebuilds.
				go = Instantiate(ItemSlot.gameObject);
				_itemSlots.Add(go);
			}

			var slot = go.GetComponent<ItemSlot>();
			slot.name = "ItemSlot" + i.ToString("000");
			slot.SetStorage(TargetStorage);
			slot.SetSlotNumber(i);
			go.transform.SetParent(_slotLayout.transform);
			slot.Inventory_Invalidated(null, null);
			itemsActive++;
		}

		for (int i = itemsActive; i < _itemSlots.Count; i++)
		{
			_itemSlots[i].SetActive(false);
		}

		TargetStorage.Invalidate(false);
		_scrollbar.value = 1;
	}

	private void StorageOnInvalidated(IStorable storable, System.EventArgs eventArgs)
	{
		// Only a capacity change rebuilds; other invalidations leave the grid as it is.
		if (storable.Capacity != _currentCapacity)
		{
			Rebuild();
		}
	}
}
