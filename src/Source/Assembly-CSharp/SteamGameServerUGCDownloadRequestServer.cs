/*
 * Fetches one Steam Workshop item on a game server through SteamGameServerUGC and keeps its
 * progress in State for the caller to poll. The constructor either queries the item's details,
 * which QueryCompleted receives, or goes straight to DownloadWorkshopMap. That method starts a
 * download only for a missing or stale item, and DownloadItemResult resumes when Steam reports the
 * download. Succeeded is finally settled by GetInstallInfo, which records the install folder and,
 * when no query supplied metadata, reads the level name from config.txt.
 */
using System.Linq;
using Steamworks;
using UnityEngine;

public class SteamGameServerUGCDownloadRequestServer
{
    public EDownloadRequestState State;
    public string StatusString = null;
    public ulong BytesDownloaded = 0;
    public ulong BytesTotal = 0;
    public PublishedFileId_t PublishedFileId;

    /// <summary>
    /// Held in a field so the call result stays referenced until the query reply comes back.
    /// </summary>
    private CallResult<SteamUGCQueryCompleted_t> _queryCompleted;
    private readonly Callback<DownloadItemResult_t> _downloadItemResult;
    /// <summary>
    ///  If the Steam Workshop Download succeeds this points to the install folder of the workshop item
    /// </summary>
    public string InstallFolder;
    public SteamUGCDetails_t SteamUgcDetails;

    // Metadata contains level name
    public string Metadata;
    public SteamGameServerUGCDownloadRequestServer(ulong id, bool skipQuery)
    {
        PublishedFileId = new PublishedFileId_t(id);
        if (_downloadItemResult == null)
        {
            _downloadItemResult = Callback<DownloadItemResult_t>.CreateGameServer(DownloadItemResult);
        }

        if (!skipQuery)
        {
            _queryCompleted = CallResult<SteamUGCQueryCompleted_t>.Create(QueryCompleted);
                
            // Queries this one id; SetReturnMetadata makes the reply carry the metadata string
            // that QueryCompleted copies into Metadata.
            var handle = SteamGameServerUGC.CreateQueryUGCDetailsRequest(new[] { PublishedFileId }, 1);
            SteamGameServerUGC.SetReturnMetadata(handle, true);
            var result = SteamGameServerUGC.SendQueryUGCRequest(handle);
            StatusString = "Querying Steam Workshop";
            State = EDownloadRequestState.Querying;
            _queryCompleted.Set(result);
            
        }
        else
        {
            // Without a query Metadata stays null, so GetInstallInfo has to read the level name
            // from config.txt.
            DownloadWorkshopMap();
        }

       
    }

    /// <summary>
    /// Fails fast at each step: the reply must hold exactly one item, with 0 meaning the id is
    /// unknown, and that item's details and metadata must read from index 0.
    /// </summary>
    private void QueryCompleted(SteamUGCQueryCompleted_t param, bool bIOFailure)
    {
        if (param.m_unNumResultsReturned != 1)
        {
            Debug.Log("Workshop item doesn't exist");
            StatusString = "Workshop item doesn't exist";
            State = EDownloadRequestState.Failed;
            return;
        }

        if (!SteamGameServerUGC.GetQueryUGCResult(param.m_handle, 0, out SteamUgcDetails))
        {
            Debug.Log("Getting queried object returned false?");
            State = EDownloadRequestState.Failed;
            return;
        }

        if (!SteamGameServerUGC.GetQueryUGCMetadata(param.m_handle, 0, out Metadata, 999))
        {
            Debug.Log("Getting queried metadata returned false?");
            State = EDownloadRequestState.Failed;
            return;
        }
        Debug.Log(param.m_unNumResultsReturned);

        DownloadWorkshopMap();
    }


    private void DownloadWorkshopMap()
    {
        var stateFlags = SteamGameServerUGC.GetItemState(PublishedFileId);

        Debug.Log("Workshop " + PublishedFileId + " state flags: " + GetStateFlags(stateFlags));
        // Downloads if NeedsUpdate is set or Installed is clear. Example: flags 5 (Subscribed 1 +
        // Installed 4) skip the download, while 13 adds NeedsUpdate 8 and 1 lacks Installed, so
        // both of those download.
        if ((stateFlags & (uint)EItemState.k_EItemStateNeedsUpdate) != 0 || (stateFlags & (uint)EItemState.k_EItemStateInstalled) == 0)
        {
   
            Debug.Log("Initiating download...");
            var worked = SteamGameServerUGC.DownloadItem(PublishedFileId, true);
            // A refused download still reads whatever is already installed, so an older copy with
            // a readable level name can end Succeeded.
            if (!worked)
            {
                // Download failed?
                GetInstallInfo();
                return;
            }
            State = EDownloadRequestState.Downloading;

        }
        else
        {
            GetInstallInfo();
            
            Debug.Log("Item is upto date");
        }
    }


    /// <summary>
    /// Size and timestamp outputs are dropped, and the path is read up to 999 characters. Example:
    /// folder /w/42 gives /w/42/config.txt where the separator is '/'.
    /// </summary>
    private void GetInstallInfo()
    {
        ulong dontcare = default(ulong);
        uint uintdontcare = default(uint);

        SteamGameServerUGC.GetItemInstallInfo(PublishedFileId, out dontcare, out InstallFolder, 999, out uintdontcare);
        Debug.Log("Workshop file should be installed to " + InstallFolder);

        if (Metadata == null)
        {
            var configPath = InstallFolder + System.IO.Path.DirectorySeparatorChar + "config.txt";
            if (!System.IO.File.Exists(configPath))
            {
                Debug.Log("Missing config file insdie workshop folder");
                State = EDownloadRequestState.Failed;
                return;
            }
            try
            {
                var res = JsonUtility.FromJson<HurtworldLevelWorkshopConfiguration>(System.IO.File.ReadAllText(configPath));
                Metadata = res.SceneName;
            }
            catch (System.Exception)
            {
                Debug.Log("Loading config data from asset bundle failed");
                State = EDownloadRequestState.Failed;
                return;
            }


        }


        State = EDownloadRequestState.Succeeded;

    }

   

    /// <summary>
    /// Names each EItemState whose bits appear in the word, for the log; None (0) can never match.
    /// Example: 5 gives "k_EItemStateSubscribed, k_EItemStateInstalled".
    /// </summary>
    private string GetStateFlags(uint stateFlags)
    {

        return string.Join(", ",
                   (from item in ((EItemState[])System.Enum.GetValues(typeof(EItemState))).ToList()
                    where ((int)item & stateFlags) != 0
                    select item).Select(x => x.ToString()).ToArray());
    }

    /// <summary>
    /// Results arrive for every item through the game server callback, so other ids are logged and
    /// skipped. Succeeded is set before GetInstallInfo, which can still turn it to Failed when
    /// config.txt is needed and can't be read.
    /// </summary>
    private void DownloadItemResult(DownloadItemResult_t param)
    {
        if (param.m_nPublishedFileId != PublishedFileId)
        {
            Debug.Log(string.Format("Download finished with wrong item: expected {0}, got {1}", PublishedFileId, param.m_nPublishedFileId));
            return;
        }

        Debug.Log("Download result callback " + param.m_eResult);
        if (param.m_eResult == EResult.k_EResultOK)
        {
            State = EDownloadRequestState.Succeeded;
            StatusString = "Download Completed";

            GetInstallInfo();
        }
        else
        {
            State = EDownloadRequestState.Failed;
            Debug.Log("Download failed " + param.m_eResult);
            StatusString = param.m_eResult.ToString();
        }
    }

    public void RefreshProgress()
    {
        if (State == EDownloadRequestState.Downloading)
        {
            SteamGameServerUGC.GetItemDownloadInfo(PublishedFileId, out BytesDownloaded, out BytesTotal);
            // Raising 0 to 1 keeps GetProgress from dividing by zero after a refresh.
            if (BytesTotal == 0)
                BytesTotal = 1;
            // Integer division comes first: 2,500,000 bytes shows as 2441, formatted with the
            // culture's default decimals, such as 2441.00.
            StatusString = string.Format("Downloading Map {0:F}/{1:F}kb", BytesDownloaded / 1024, BytesTotal / 1024);
        }
    }

    public float GetProgress()
    {
        // If no refresh ran during the download, both counts are 0 and this gives NaN.
        return (float)BytesDownloaded / (float)BytesTotal;
    }

    public bool HasCompleted()
    {
        return State == EDownloadRequestState.Failed || State == EDownloadRequestState.Succeeded;
    }
    public enum EDownloadRequestState
    {
        Querying,
        Downloading,
        Failed,
        Succeeded
    }
}
