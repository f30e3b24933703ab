/*
 * Client side of mod syncing. After StartWaitForSync, IsLoading reports true until the server's
 * SyncDependencies RPC arrives. That handler reads the shared-environment flag and the dependency
 * list, loads local concrete mods at once, queues workshop mods with their expected build numbers,
 * and then starts the queued downloads. Each download polls the workshop request once per second
 * and hands the installed file path back through a WorkshopDownloadState.
 */
using System.Collections;
using System.IO;
using UI;
using uLink;
using UnityEngine;

namespace Modding
{
    public class ModManagerClient : ModManagerCommon<ModManagerClient>
    {
        private bool _waitingForSync;

        public void StartWaitForSync()
        {
            _waitingForSync = true;
        }

        public override bool IsLoading()
        {
            if (_waitingForSync)
                return true;
            return base.IsLoading();
        }

        [uLink.RPC]
        private void SyncDependencies(uLink.BitStream stream)
        {
            if (uLink.Network.isServer)
            {
                Debug.LogError("This should never be called on the server!");
                return;
            }

            if (Mods.Count > 0 || QueuedMods.Count > 0)
            {
                Debug.LogError("Mods already loaded somehow, something has gone wrong. Please restart.");
            }

            // The flag is the server's IgnoreSharedEnvironment, so the shared bundles load here
            // only when the server loaded them too.
            bool ignore = stream.ReadBoolean();
            if (!ignore)
                LoadSharedEnvironment();

            int currentCount = stream.ReadInt32();
            for (int i = 0; i < currentCount; i++)
            {
                // Each entry is a kind flag, then a name (concrete) or a workshop ID, then a
                // 16-bit build number, in the server's WriteToStream order. The build number is
                // read in both branches to keep the stream position in step.
                bool isConcrete = stream.ReadBoolean();
                if (isConcrete)
                {
         
                    string modName = stream.ReadString();
                    ushort buildNumber = stream.ReadUInt16();
                    // Names come from the server, so the resolved path must stay under the local
                    // mods folder. A name that resolves outside it cancels the connection and
                    // stops reading the list.
                    string modPath = ModUtilities.GetModPath(modName);
                    if (!IsInsideModFolder(modPath))
                    {
                        Debug.LogError("Invalid mod name received from server: " + modName);
                        _waitingForSync = false;
                        Singleton<GameManager>.Instance.CancelConnect();
                        Singleton<PromptPanel>.Instance.ModsFailed();
                        return;
                    }
                    LoadConcreteMod(new ConcreteModContainer(modPath).AddOnLoadDelegate(UnpackAssetBundle));
                }
                else
                {
                    ulong modID = stream.ReadUInt64();
                    ushort buildNumber = stream.ReadUInt16();
                    AddWorkshopMod(new WorkshopModContainer(modID).AddOnLoadDelegate(UnpackAssetBundle).SetExpectedBuildNumber(buildNumber));
                }
            }

            // Cleared before the coroutine starts, so from here IsLoading depends on the queue and
            // on each container.
            _waitingForSync = false;
            StartCoroutine(LoadQueuedMods());
            Debug.Log(string.Format("Synced {0} dependencies", currentCount));
        }

        /// <summary>
        /// Compares full paths with a trailing separator, so e.g. a sibling folder named mods2 does
        /// not pass as inside mods. Any path exception counts as outside.
        /// </summary>
        private static bool IsInsideModFolder(string modPath)
        {
            try
            {
                string modFolder = Path.GetFullPath(Application.dataPath + Path.DirectorySeparatorChar + "mods") + Path.DirectorySeparatorChar;
                return Path.GetFullPath(modPath).StartsWith(modFolder, System.StringComparison.Ordinal);
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        
        protected override IEnumerator DownloadWorkshopItem(ulong itemId, WorkshopDownloadState state)
        {
            if (state == null)
            {
                Debug.LogError("Need to pass state to GetWorkshopItem!");
                yield break;
            }
            // The timeout is checked after each one-second wait; on expiry the connection is
            // cancelled and the failure prompt is shown.
            float startingDownloadTime = Time.time;
            var downloadRequest = new SteamUGCDownloadRequest(itemId, false);
            while (!downloadRequest.HasCompleted())
            {
                downloadRequest.RefreshProgress();
                state.LoadingProgress = downloadRequest.GetProgress();
                state.LoadingText = downloadRequest.StatusString;
                yield return new WaitForSeconds(1);
                if (Time.time > startingDownloadTime + Timeout)
                {
                    Singleton<GameManager>.Instance.CancelConnect();
                    Singleton<PromptPanel>.Instance.ModsFailed();
                    state.Success = false;
                    state.ErrorText = "Download timed out";
                    yield break;
                }
            }

            if (downloadRequest.State == SteamUGCDownloadRequest.EDownloadRequestState.Failed)
            {
                state.Success = false;
                state.ErrorText = "Failed to download";
                yield break;
            }
            // The expected file is the install folder, a separator, then <item ID>.<platform>.mod,
            // e.g. 42.win64.mod on Windows.
            string pathToMod = string.Format("{0}{3}{1}.{2}.mod", downloadRequest.InstallFolder, itemId, ModUtilities.GetPlatformString(), Path.DirectorySeparatorChar);
            if (!File.Exists(pathToMod))
            {

                state.ErrorText = "File missing from depot, expected " + pathToMod;
                state.Success = false;
                yield break;
            }
            state.ErrorText = null;
            state.Path = pathToMod;
            state.Success = true; 
        }
    }
}
