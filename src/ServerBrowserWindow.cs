/*
 * Shows the server list from ServerManager, then walks through it one server at a time. Opening
 * the window starts a refresh of all servers, and closing it cancels that refresh.
 * OnServerRefreshCompleted redraws the list and starts the crawl, which asks ServerManager for one
 * server's rules. Each further CrawlMoveNext call moves a shared index on to the next server that
 * has network info. Once the index passes the end, the list is redrawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class ServerBrowserWindow : SimpleWindow<ServerBrowserWindow>
{
    public ServerListEntry EntryTemplate;
    public Transform EntryContainer;

    private readonly List<ServerListEntry> _entries = new List<ServerListEntry>();
    /// <summary>
    /// Index of the server whose rules were last requested. It is reset to -1 before a crawl so the
    /// first pre-increment lands on 0.
    /// </summary>
    private int _crawlIndex;

    public override string WindowName
    {
        get { return "ServerBrowserWindow"; }
    }

    protected override void OnOpen()
    {
        Singleton<ServerManager>.Instance.RefreshAllServersAsync();
    }

    protected override void OnClose()
    {
        Singleton<ServerManager>.Instance.CancelServerRefresh();
    }

    public void RefreshUI()
    {
        List<IServerListEntry> servers = Singleton<ServerManager>.Instance.GetServerList();

        for (int i = 0; i < servers.Count; i++)
        {
            // Entry objects are reused, and new ones are created only when the list has grown past
            // them. For example, 5 entries and 7 servers create 2 new entries.
            if (i >= _entries.Count)
            {
                ServerListEntry entry = Instantiate(EntryTemplate.gameObject).GetComponent<ServerListEntry>();
                entry.transform.SetParent(EntryContainer, false);
                _entries.Add(entry);
            }

            _entries[i].gameObject.SetActive(true);
            _entries[i].SetGame(servers[i]);
        }

        // Surplus entries left from a longer earlier list are hidden, not destroyed.
        for (int i = servers.Count; i < _entries.Count; i++)
        {
            _entries[i].gameObject.SetActive(false);
        }
    }

    public void OnServerRefreshCompleted()
    {
        RefreshUI();
        _crawlIndex = -1;
        CrawlMoveNext();
    }

    public void CrawlMoveNext()
    {
        List<IServerListEntry> servers = Singleton<ServerManager>.Instance.GetServerList();

        // The do-while increments at least once, so successive calls never request the same server
        // twice. Servers whose GetNetworkInfo has no value are skipped.
        do
        {
            _crawlIndex++;
        }
        while (_crawlIndex < servers.Count && !servers[_crawlIndex].GetNetworkInfo().HasValue);

        // An empty list also ends here, because the index goes from -1 to 0.
        if (_crawlIndex >= servers.Count)
        {
            RefreshUI();
            return;
        }

        Singleton<ServerManager>.Instance.RefreshServerRules(servers[_crawlIndex]);
    }
}
