/*
 * Sends alert messages from the server to clients over uLink RPCs and shows them on the client
 * through AlertPanelManager. Methods ending in Server build the RPC; the [RPC] methods run on the
 * receiving side and return early when that side is the server. Items travel as an item id and are
 * looked up again on the client.
 */
using Assets.Scripts.Core;
using uLink;

public partial class AlertManager : Singleton<AlertManager>
{
    public void GenericTextNotificationServer(string text, NetworkPlayer player)
    {
        // Messages addressed to the server itself are dropped.
        if (player == NetworkPlayer.server)
            return;

        RPC("GenericTextClient", player, text);
    }

    public void GenericTextNotificationServer(string text)
    {
        // Broadcasts to every connection other than this one.
        RPC("GenericTextClient", RPCMode.Others, text);
    }

    public void ItemReceivedServer(IItem item, int count, NetworkPlayer player)
    {
        RPC("ItemReceivedClient", player, item.ItemId, count);
    }

    /************CLIENT ONLY************/
    [RPC]
    public void GenericTextClient(string text)
    {
        if (Network.isServer)
            return;

        Singleton<AlertPanelManager>.Instance.GenericTextAlert(text);
    }

    [RPC]
    public void ItemReceivedClient(int itemId, int count)
    {
        // The id is resolved back into an item through GlobalItemManager before it is shown.
        var item = Singleton<GlobalItemManager>.Instance.GetItem(itemId);

        Singleton<AlertPanelManager>.Instance.ItemReceivedAlert(item, count);
    }

    public void ParameterisedAlertServer(string key, string parameter, NetworkPlayer player)
    {
        if (player == NetworkPlayer.server)
            return;

        RPC("RPCParameterisedAlertServer", player, key, parameter);
    }

    /************CLIENT ONLY************/
    [RPC]
    public void RPCParameterisedAlertServer(string key, string parameter)
    {
        if (Network.isServer)
            return;

        // The translation is used as a format string with the parameter as {0}; a translation of
        // "Found {0}" with parameter "Axe" shows "Found Axe".
        var translation = LocalizationUtilities.TryTranslation(key);
        var localizedText = string.Format(translation, parameter);
        Singleton<AlertPanelManager>.Instance.GenericTextAlert(localizedText);
    }
}
