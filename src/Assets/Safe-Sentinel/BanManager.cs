/*
 * Decides whether a 64-bit player ID is banned by checking two sets. The local set is loaded from
 * and saved to a text file, one ID per line. The global set is refreshed from the master server
 * every 120 seconds. Start must run before IsBanned, because Start creates the global set and
 * performs the first Load.
 */
using System.Linq;

public class BanManager : Singleton<BanManager> {
    private string _banlistPath = "banlist.txt";
    private System.Collections.Generic.HashSet<ulong> _bans;
    private System.Collections.Generic.HashSet<ulong> _globalBans;

    public BanManager() {}

    public void Start() {
        _globalBans = new System.Collections.Generic.HashSet<ulong>();
        Load();
        StartCoroutine(UpdateGlobalBans());
    }

    private System.Collections.IEnumerator UpdateGlobalBans() {
        for (;;) {
            var req = new MasterServerInterface.ReqGetOfficialServers();
            yield return StartCoroutine(MasterServerInterface.GetGlobalBanlist(req));
            // On failure the previous global list is kept, and the fetch is retried after the same
            // 120-second wait.
            if (!req.Success) {
                UnityEngine.Debug.LogError("Failed to fetch global ban list!");
                yield return new UnityEngine.WaitForSeconds(120f);
                continue;
            }
            
            // The set is cleared only after a successful fetch. Each CRLF-separated line adds its
            // first space-separated token, so "123 spam" adds 123, and lines that fail to parse
            // are skipped.
            _globalBans.Clear();
            string[] addresses = req.ServerList.Split(new string[]{"\r\n"}, System.StringSplitOptions.RemoveEmptyEntries);
            for (var i = 0; i < addresses.Length; i++) {
                try {
                    string[] s = addresses[i].Split(' ');
                    _globalBans.Add(System.UInt64.Parse(s[0]));
                } catch (System.Exception) {
                }
            }
            
            yield return new UnityEngine.WaitForSeconds(120f);
        }
    }

    public void Load() {
        // A fresh set replaces any earlier one, so reloading discards bans added since the last
        // Save. Lines that are not plain unsigned integers are ignored.
        _bans = new System.Collections.Generic.HashSet<ulong>();
        if (System.IO.File.Exists(_banlistPath)) {
            var fileReader = new System.IO.StreamReader(_banlistPath);
            while (!fileReader.EndOfStream) {
                string steamIdString = fileReader.ReadLine();
                ulong steamId;
                if (ulong.TryParse(steamIdString, out steamId)) {
                    _bans.Add(steamId);
                }
            }
            fileReader.Close();
        }
    }

    public void Save() {
        // IDs are written in HashSet enumeration order. The check below tests only that the file
        // exists afterwards.
        System.IO.File.WriteAllLines(_banlistPath, _bans.Select(x => x.ToString()).ToArray());
        if (!System.IO.File.Exists(_banlistPath)) {
            UnityEngine.Debug.LogError("Failed to save Banlist!");
        }
    }

    public bool IsBanned(ulong steamId) {
        return _bans.Contains(steamId) || _globalBans.Contains(steamId);
    }
    
    public void AddBan(ulong guid) {
        _bans.Add(guid);
        Save();
    }

    public bool RemoveBan(ulong guid) {
        // Only local bans can be removed, so an ID in the global list stays banned. The file is
        // rewritten even when nothing was removed.
        bool removed = _bans.Remove(guid);
        Save();
        
        return removed;
    }
}
