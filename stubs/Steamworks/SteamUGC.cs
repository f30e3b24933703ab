// Stand-in for Steamworks.NET SteamUGC/SteamGameServerUGC (Steam Workshop, absent here): items come from a local folder, STEAM_WORKSHOP_DIR (default "workshop" beside the executable), one sub-folder per item id.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
    internal static class LocalWorkshop
    {
        private static readonly Dictionary<ulong, PublishedFileId_t[]> Queries = new Dictionary<ulong, PublishedFileId_t[]>();
        private static ulong _nextQuery = 1;

        public static string Root
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("STEAM_WORKSHOP_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(AppContext.BaseDirectory, "workshop") : dir;
            }
        }

        public static string ItemFolder(PublishedFileId_t id)
        {
            return Path.Combine(Root, id.m_PublishedFileId.ToString());
        }

        public static bool Exists(PublishedFileId_t id)
        {
            return Directory.Exists(ItemFolder(id));
        }

        /// <summary>
        /// Only ids whose folder exists under Root are kept, in request order, so the counts
        /// reflect local folders rather than what Steam's servers know of those ids.
        /// </summary>
        public static UGCQueryHandle_t CreateQuery(PublishedFileId_t[] ids, uint count)
        {
            var handle = new UGCQueryHandle_t(_nextQuery++);
            var list = new List<PublishedFileId_t>();
            for (int i = 0; i < count && i < ids.Length; i++)
            {
                if (Exists(ids[i]))
                {
                    list.Add(ids[i]);
                }
            }
            Queries[handle.m_UGCQueryHandle] = list.ToArray();
            return handle;
        }

        public static SteamAPICall_t Send(UGCQueryHandle_t handle)
        {
            PublishedFileId_t[] found;
            Queries.TryGetValue(handle.m_UGCQueryHandle, out found);
            uint n = found == null ? 0u : (uint)found.Length;
            return SteamAPI.StoreResult(new SteamUGCQueryCompleted_t
            {
                m_handle = handle,
                m_eResult = found == null ? EResult.k_EResultFail : EResult.k_EResultOK,
                m_unNumResultsReturned = n,
                m_unTotalMatchingResults = n
            });
        }

        public static bool GetResult(UGCQueryHandle_t handle, uint index, out SteamUGCDetails_t details)
        {
            details = default(SteamUGCDetails_t);
            PublishedFileId_t[] found;
            if (!Queries.TryGetValue(handle.m_UGCQueryHandle, out found) || index >= found.Length)
            {
                return false;
            }
            details.m_nPublishedFileId = found[index];
            details.m_eResult = EResult.k_EResultOK;
            // The title is the id as text and the description is empty, where Steam returns the
            // item's published title and description.
            details.m_rgchTitle = found[index].ToString();
            details.m_rgchDescription = string.Empty;
            return true;
        }

        public static bool GetMetadata(UGCQueryHandle_t handle, uint index, out string metadata)
        {
            metadata = null;
            PublishedFileId_t[] found;
            if (!Queries.TryGetValue(handle.m_UGCQueryHandle, out found) || index >= found.Length)
            {
                return false;
            }
            // Metadata comes from a trimmed metadata.txt in the item folder; without that file the
            // call still returns true, with null metadata.
            string file = Path.Combine(ItemFolder(found[index]), "metadata.txt");
            if (File.Exists(file))
            {
                metadata = File.ReadAllText(file).Trim();
            }
            return true;
        }

        /// <summary>
        /// Any item with a folder counts as subscribed and installed, and never as needing an
        /// update or downloading.
        /// </summary>
        public static uint GetState(PublishedFileId_t id)
        {
            return Exists(id) ? (uint)(EItemState.k_EItemStateSubscribed | EItemState.k_EItemStateInstalled) : 0u;
        }

        public static bool Download(PublishedFileId_t id)
        {
            // No download happens; the result only says whether the folder exists, and the app id
            // is fixed.
            var result = new DownloadItemResult_t
            {
                m_unAppID = new AppId_t(393420u),
                m_nPublishedFileId = id,
                m_eResult = Exists(id) ? EResult.k_EResultOK : EResult.k_EResultFileNotFound
            };
            Callback<DownloadItemResult_t>.Raise(result);
            return true;
        }

        public static bool GetInstallInfo(PublishedFileId_t id, out ulong sizeOnDisk, out string folder, out uint timeStamp)
        {
            // Size and timestamp stay 0, where Steam reports the installed size and update time.
            sizeOnDisk = 0;
            timeStamp = 0;
            folder = string.Empty;
            if (!Exists(id))
            {
                return false;
            }
            folder = ItemFolder(id);
            return true;
        }
    }

    public static class SteamUGC
    {
        public static UGCQueryHandle_t CreateQueryUGCDetailsRequest(PublishedFileId_t[] pvecPublishedFileID, uint unNumPublishedFileIDs)
        {
            return LocalWorkshop.CreateQuery(pvecPublishedFileID, unNumPublishedFileIDs);
        }

        /// <summary>
        /// Ignored here; metadata is always available to GetQueryUGCMetadata.
        /// </summary>
        public static bool SetReturnMetadata(UGCQueryHandle_t handle, bool bReturnMetadata)
        {
            return true;
        }

        public static SteamAPICall_t SendQueryUGCRequest(UGCQueryHandle_t handle)
        {
            return LocalWorkshop.Send(handle);
        }

        public static bool GetQueryUGCResult(UGCQueryHandle_t handle, uint index, out SteamUGCDetails_t pDetails)
        {
            return LocalWorkshop.GetResult(handle, index, out pDetails);
        }

        public static bool GetQueryUGCMetadata(UGCQueryHandle_t handle, uint index, out string pchMetadata, uint cchMetadatasize)
        {
            return LocalWorkshop.GetMetadata(handle, index, out pchMetadata);
        }

        public static uint GetItemState(PublishedFileId_t nPublishedFileID)
        {
            return LocalWorkshop.GetState(nPublishedFileID);
        }

        public static bool DownloadItem(PublishedFileId_t nPublishedFileID, bool bHighPriority)
        {
            return LocalWorkshop.Download(nPublishedFileID);
        }

        public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
        {
            return LocalWorkshop.GetInstallInfo(nPublishedFileID, out punSizeOnDisk, out pchFolder, out punTimeStamp);
        }

        public static bool GetItemDownloadInfo(PublishedFileId_t nPublishedFileID, out ulong punBytesDownloaded, out ulong punBytesTotal)
        {
            punBytesDownloaded = 0;
            punBytesTotal = 0;
            return false;
        }
    }

    public static class SteamGameServerUGC
    {
        public static UGCQueryHandle_t CreateQueryUGCDetailsRequest(PublishedFileId_t[] pvecPublishedFileID, uint unNumPublishedFileIDs)
        {
            return LocalWorkshop.CreateQuery(pvecPublishedFileID, unNumPublishedFileIDs);
        }

        public static bool SetReturnMetadata(UGCQueryHandle_t handle, bool bReturnMetadata)
        {
            return true;
        }

        public static SteamAPICall_t SendQueryUGCRequest(UGCQueryHandle_t handle)
        {
            return LocalWorkshop.Send(handle);
        }

        public static bool GetQueryUGCResult(UGCQueryHandle_t handle, uint index, out SteamUGCDetails_t pDetails)
        {
            return LocalWorkshop.GetResult(handle, index, out pDetails);
        }

        public static bool GetQueryUGCMetadata(UGCQueryHandle_t handle, uint index, out string pchMetadata, uint cchMetadatasize)
        {
            return LocalWorkshop.GetMetadata(handle, index, out pchMetadata);
        }

        public static uint GetItemState(PublishedFileId_t nPublishedFileID)
        {
            return LocalWorkshop.GetState(nPublishedFileID);
        }

        public static bool DownloadItem(PublishedFileId_t nPublishedFileID, bool bHighPriority)
        {
            return LocalWorkshop.Download(nPublishedFileID);
        }

        public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
        {
            return LocalWorkshop.GetInstallInfo(nPublishedFileID, out punSizeOnDisk, out pchFolder, out punTimeStamp);
        }

        public static bool GetItemDownloadInfo(PublishedFileId_t nPublishedFileID, out ulong punBytesDownloaded, out ulong punBytesTotal)
        {
            punBytesDownloaded = 0;
            punBytesTotal = 0;
            return false;
        }
    }
}
