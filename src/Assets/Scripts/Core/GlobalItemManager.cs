/*
 * Acts as the singleton item registry and the item-giving service. Items are built once from
 * StaticItemBuilder and keyed by ItemId, and items registered at runtime receive ids counting up
 * from 20000. Giving items starts on a client as an RPC to the server, which accepts it only from
 * admins. The server then feeds a coroutine that splits the count into stacks and drops into the
 * world whatever the target storage refuses. World items are network-instantiated physics objects
 * with a one-slot storage that holds the item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using uLink;
using UnityEngine;

public class GlobalItemManager : Singleton<GlobalItemManager>
{
    private readonly Dictionary<int, IItem> _items;
    private int _nextItemId = 20000;

    #region Setup


    public GlobalItemManager()
    {
        _items = StaticItemBuilder.BuildStaticItems().ToDictionary(x => x.ItemId);
    }
    #endregion

    public int MaxStaticItemId()
    {
        // This returns the highest key currently held, including any registered ids;
        // Enumerable.Max throws if the dictionary is empty.
        return _items.Max(x => x.Key);
    }

    public IItem GetItem(int itemId)
    {
        IItem item;
        // Unknown ids yield null instead of throwing.
        return _items.TryGetValue(itemId, out item) ? item : null;
    }

    #region Spawn/Destroy

    public static void DestroyItem(ItemInstance item)
    {

    }

    public static void SpawnWorldItem(ItemInstance item, Assets.Scripts.Core.IStorable storage)
    {
        SpawnWorldItemNice(item, storage.GetGameObject().transform.position);
    }

    public static GameObject SpawnWorldItem(ItemInstance item, Vector3 position, Vector3 velocity, ITrackedObject owner = null)
    {
        // Each Euler angle is a random value in the range -360 to 360 degrees, which gives a
        // random tumble orientation.
        return SpawnWorldItem(item, position, velocity, Quaternion.Euler(UnityEngine.Random.insideUnitSphere*360f), owner);
    }

    public static GameObject SpawnWorldItem(ItemInstance item, Vector3 position, Vector3 velocity, Quaternion rotation, ITrackedObject owner = null)
    {
        if (item == null || item.Item == null)
            return null;

        GameObject obj = Singleton<HNetworkManager>.Instance.NetInstantiate(
            item.Item.GetWorldPrefabName(), 
            position, 
            rotation, 
            GameManager.GetSceneTime());

        // The Rigidbody values are set again after instantiation, and a random spin of magnitude
        // up to 3 is added.
        obj.GetComponent<Rigidbody>().position = position;
        obj.GetComponent<Rigidbody>().velocity = velocity;
        obj.GetComponent<Rigidbody>().rotation = rotation;
        obj.GetComponent<Rigidbody>().angularVelocity = UnityEngine.Random.insideUnitSphere * 3f;
        var storable = obj.GetComponentByInterface<Assets.Scripts.Core.IStorable>();
        // The capacity is limited to one slot before the item goes in, so the world object carries
        // exactly this single instance.
        storable.Capacity = 1;
        storable.GiveItemServer(item, 0, int.MaxValue, sendEmptyReplace: false);
        return obj;
    }
    #endregion

    #region Item Manipulation (add/remove)

    public void GiveItem(uLink.NetworkPlayer player, IItem item, int count)
    {
        // A client cannot modify inventories, so the request is forwarded to the server as an RPC.
        if (uLink.Network.isClient)
        {
            GiveItemClient(item, count);
            return;
        }

        Inventory inventory = GameManagerUtilities.GetPlayerEntity(player)
                                          .GetComponentByInterface<Inventory>();
        if (inventory == null)
        {
            throw new Exception("GiveItem failed, entity doesn't have inventory");
        }

        if (item.IsUnique())
        {
            throw new NotSupportedException("Not here yet");
        }

        GiveItem(item, count, inventory);


    }

    public void GiveItem(IItem item, int count, IStorable inv)
    {
        // Giving runs as a coroutine so that large counts are spread across frames.
        StartCoroutine(GiveItemRecursive(item, count, inv));
    }

    public void GiveItem(EItemCode itemCode, int count, IStorable inv)
    {
        IItem realItem = this.GetItem((int)itemCode);
        if (realItem == null)
        {
            // An unknown code is logged and nothing is given.
            Debug.LogError("Failed to give item " + itemCode);
            return;
        }
        this.GiveItem(realItem, count, inv);
    }

    private IEnumerator GiveItemRecursive(IItem item, int count, IStorable inv)
    {
        // Sync is suspended for the whole loop and resumed only if the storage still exists at the
        // end.
        inv.SuspendSync();
        var remoteTransform = inv.GetGameObject().transform;
        while (count > 0)
        {
            // For example, a count of 25 with a MaxStackSize of 10 gives stacks of 10, 10 and 5,
            // with a 0.05 second wait between them.
            var currentCount = Math.Min(item.MaxStackSize, count);
            var newInstance = new ItemInstance(item, currentCount);
            if (!inv.GiveItemServer(newInstance, 0, int.MaxValue, sendEmptyReplace: false))
            {
                // A stack the storage refuses is dropped into the world near the storage instead
                // of being lost.
                SpawnWorldItemNice(newInstance, remoteTransform.position);
            }
            count -= currentCount;
            yield return new WaitForSeconds(0.05f);
            // If the storage is gone after the wait, the remaining count is abandoned.
            if (inv == null)
            {
                break;
            }
        }
        if (inv != null)
        {
            inv.ResumeSync();
        }
    }


    public static void SpawnWorldItemNice(ItemInstance newInstance, Vector3 position)
    {
        Vector3 select = UnityEngine.Random.insideUnitSphere;

        // The item appears 1.5 units above the position plus a random offset of up to one unit,
        // with a random velocity of magnitude up to 1.
        SpawnWorldItem(newInstance,
                       position + Vector3.up*1.5f + select,
                       UnityEngine.Random.insideUnitSphere);
    }

    #endregion

    #region Item Lookup (Id or code)

    public void RegisterItem(IItem item)
    {
        // An item whose current id is already a key is logged and left unchanged; otherwise it
        // receives the next runtime id.
        if (_items.ContainsKey(item.ItemId))
        {
            Debug.Log("Item already registered: " + item.ItemId);
            return;
        }
        item.ItemId = _nextItemId++;
        _items[item.ItemId] = item;
    }

    #endregion

    #region ##### Networking

    public ItemInstance ConstructItem(EItemCode item, int stackSize)
    {
        return new ItemInstance(GetItem((int) item), stackSize);
    }


    public void GiveItemClient(IItem item, int count)
    {
        BitStreamPooled bitStream = Singleton<HNetworkManager>.Instance.BitStreamPool.GetFrameLease();
        if (item.IsUnique())
        {
            throw new NotSupportedException("Non unique item created on client? whats the deal...");
        }
        // The layout is a unique flag, then the id, then the count, and GiveItemRPC reads the
        // fields back in exactly this order.
        bitStream.Stream.WriteBoolean(false);
        bitStream.Stream.Write(item.ItemId);
        bitStream.Stream.Write(count);
        RPCS("GiveItemRPC", uLink.NetworkPlayer.server, true, bitStream);
    }

    public void GiveItemClient(int itemId, int count)
    {

        var item = GetItem(itemId);
        if (item == null)
        {
            throw new Exception("Can't give item that client doesn't know about");
        }
        GiveItemClient(item, count);
    }

    [uLink.RPC]
    private void GiveItemRPC(uLink.BitStream stream, uLink.NetworkMessageInfo info)
    {
        // Requests from non-admin sessions are ignored silently.
        if (!Singleton<GameManager>.Instance.GetSession(info.sender).IsAdmin)
        {
            return;
        }

        if (stream.ReadBoolean())
        {
            //unique item
        }
        else
        {
            int itemId = stream.ReadInt32();
            int count = stream.ReadInt32();
            var item = GetItem(itemId);
            GiveItem(info.sender, item, count);
        }
    }

    public Dictionary<int, IItem> GetItems()
    {
        // This returns the live dictionary, so changes made by callers alter the registry itself.
        return _items;
    }
    #endregion

}
