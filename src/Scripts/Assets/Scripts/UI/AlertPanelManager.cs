/*
 * Shows short-lived alert panels on the client, drawing them from two pools of 20 prebuilt panels
 * each, one for item alerts and one for text alerts. An alert that matches one already on screen
 * by AlertHash updates that panel's count and pushes back its expiry instead of using a new panel.
 * A coroutine started in Start checks every 0.5 seconds for panels past their ExpireTime, hides
 * them and returns them to their pool. When a pool is empty, a new alert that matches no active
 * panel is not shown.
 */
using Assets.Scripts.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AlertPanelManager : Singleton<AlertPanelManager>
{
    public GameObject ItemReceivedAlertPanel, GenericTextPanel;
    public RectTransform AlertContainer;
    public float AlertShowTime = 5f;

    /// <summary>
    /// Hidden panels ready for reuse; a panel is either in one of these queues or in _activeAlerts.
    /// </summary>
    readonly Queue<ItemReceivedAlertPanel> _itemAlertsPool;
    readonly Queue<GenericAlertPanel> _genericAlertsPool;

    /// <summary>
    /// Panels currently visible, searched linearly by TryGetAlert.
    /// </summary>
    readonly List<BaseAlert> _activeAlerts;

    public AlertPanelManager()
    {
        _activeAlerts = new List<BaseAlert>();
        _itemAlertsPool = new Queue<ItemReceivedAlertPanel>();
        _genericAlertsPool = new Queue<GenericAlertPanel>();
    }

    public void Start()
    {
        // The server builds no panels, so both pools stay empty there and alert calls on it show
        // nothing.
        if (!uLink.Network.isServer)
        {
            for (int i = 0; i < 20; i++)
            {
                var panel = Instantiate(ItemReceivedAlertPanel).GetComponent<ItemReceivedAlertPanel>();
                // Panels are parented to AlertContainer, so their layout comes from that
                // container.
                panel.transform.SetParent(AlertContainer);
                _itemAlertsPool.Enqueue(panel);

                panel.gameObject.SetActive(false);
            }

            for (int i = 0; i < 20; i++)
            {
                var panel = Instantiate(GenericTextPanel).GetComponent<GenericAlertPanel>();
                panel.transform.SetParent(AlertContainer);
                _genericAlertsPool.Enqueue(panel);

                panel.gameObject.SetActive(false);
            }
        }

        // The expiry loop runs on server and client alike; on the server it only walks an empty
        // list.
        StartCoroutine(ExpireAlerts());
    }

    /// <summary>
    /// Because checks happen every 0.5 seconds, a panel can stay visible up to about half a second
    /// past its ExpireTime.
    /// </summary>
    IEnumerator ExpireAlerts()
    {
        while (true)
        {
            try
            {
                for (int i = 0; i < _activeAlerts.Count; i++)
                {
                    if (_activeAlerts[i].ExpireTime < Time.time)
                    {
                        var removedItem = _activeAlerts[i];
                        removedItem.gameObject.SetActive(false);
                        // The removed panel goes back to the pool of its own concrete type, so
                        // each type is only handed out again for its own kind of alert.
                        _activeAlerts.Remove(removedItem);

                        var item = removedItem as ItemReceivedAlertPanel;
                        if (item != null)
                        {
                            _itemAlertsPool.Enqueue(item);
                        }
                        else
                        {
                            var panel = removedItem as GenericAlertPanel;
                            if (panel != null)
                            {
                                _genericAlertsPool.Enqueue(panel);
                            }
                        }
                    }
                }
            }
            catch (System.Exception) { }

            yield return new WaitForSeconds(0.5f);
        }
    }
    public void ItemReceivedAlert(IItem item, int count)
    {
        // Item alerts are keyed by item id, so receiving item 12 twice within AlertShowTime shows
        // one panel with the counts added.
        var alertHash = "ITEM_" + item.ItemId;
        BaseAlert alert;
        if (TryGetAlert(alertHash, out alert))
        {
            var itemAlert = (ItemReceivedAlertPanel)alert;
            itemAlert.AddItem(count);
            // Each repeat restarts the full AlertShowTime from now.
            itemAlert.ExpireTime = Time.time + AlertShowTime;
        }
        else if (_itemAlertsPool.Count > 0)
        {
            var newPanel = _itemAlertsPool.Dequeue();
            newPanel.SetItem(item, count);
            _activeAlerts.Add(newPanel);
            newPanel.ExpireTime = Time.time + AlertShowTime;
            newPanel.gameObject.SetActive(true);
            // The hash is stored so later calls for the same item find this panel.
            newPanel.AlertHash = alertHash;
        }
    }

    public void GenericTextAlert(string text)
    {
        BaseAlert alert;
        // Text alerts are keyed by the text itself, so identical messages merge into one panel
        // with a rising counter.
        if (TryGetAlert(text, out alert))
        {
            var itemAlert = (GenericAlertPanel)alert;
            itemAlert.AddItem();
            itemAlert.ExpireTime = Time.time + AlertShowTime;
        }
        else if (_genericAlertsPool.Count > 0)
        {
            var newPanel = _genericAlertsPool.Dequeue();
            newPanel.SetItem(text);
            _activeAlerts.Add(newPanel);
            newPanel.ExpireTime = Time.time + AlertShowTime;
            newPanel.gameObject.SetActive(true);
            newPanel.AlertHash = text;
        }
    }


    /// <summary>
    /// Returns the first active panel whose AlertHash equals the key, or false with a null alert.
    /// </summary>
    bool TryGetAlert(string alertHash, out BaseAlert alert)
    {
        for (int i = 0; i < _activeAlerts.Count; i++)
        {
            if (_activeAlerts[i].AlertHash == alertHash)
            {
                alert = _activeAlerts[i];
                return true;
            }
        }
        alert = null;
        return false;
    }
}
