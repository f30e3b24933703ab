/*
 * Shared base for the client and server mod managers, a singleton per subclass. Concrete mods load
 * at once through LoadConcreteMod. Workshop mods are queued by AddWorkshopMod and handled one at a
 * time by LoadQueuedMods, which downloads through the subclass's DownloadWorkshopItem and then
 * loads the bundle asynchronously. Bundles handed to UnpackAssetBundle have their configuration,
 * sprites, UI windows and prefabs registered with other game systems. ClearDependencies empties
 * Mods and the queue on game reset and on destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UI;
using uLink;
using UnityEngine;

namespace Modding
{
    public abstract class ModManagerCommon<T> : Singleton<T> where T : ModManagerCommon<T>
    {
        protected const float Timeout = 300f;

        public Action<AssetBundle> OnAssetBundleUnpacked;
        protected List<IModContainer> Mods;
        protected Queue<WorkshopModContainer> QueuedMods;
        /// <summary>
        /// Holds the state object of each download that is running, read by the progress methods.
        /// </summary>
        private HashSet<WorkshopDownloadState> _inProgressDownloads;
        private StringBuilder _downloadProgressStringBuilder;

        /// <summary>
        /// Set by ClearDependencies and reset only when LoadQueuedMods starts, so repeated clears
        /// do nothing in between.
        /// </summary>
        private bool _isUnloaded;

        protected ModManagerCommon()
        {
            Mods = new List<IModContainer>();
            QueuedMods = new Queue<WorkshopModContainer>();
            _inProgressDownloads = new HashSet<WorkshopDownloadState>();
            _downloadProgressStringBuilder = new StringBuilder();
        }

        public override void Awake()
        {
            base.Awake();
            Singleton<GameManager>.Instance.OnGameReset += ClearDependencies;
        }

        /// <summary>
        /// Queued entries count as loading even before their download starts.
        /// </summary>
        public virtual bool IsLoading()
        {
            if (QueuedMods.Count > 0)
                return true;
            for (int i = 0; i < Mods.Count; i++)
            {
                if (Mods[i].IsLoading)
                    return true;
            }

            return false;
        }

        public IEnumerator LoadQueuedMods()
        {
            _isUnloaded = false;
            // Dequeues one entry and waits for it to finish, so at most one workshop mod from this
            // loop is downloading or loading at a time.
            while (QueuedMods.Count > 0)
            {
                yield return StartCoroutine(AddWorkshopModAsync(QueuedMods.Dequeue()));
            }
        }

        public void LoadSharedEnvironment()
        {
            Singleton<GameManager>.Instance.LoadingText = "Loading Shared Environment";
            // Both bundles sit in the data folder's sharedenv directory with the platform in the
            // name, e.g. sharedenvironment.win64.bundle.
            string sharedEnvPath = string.Format("{0}{1}sharedenv{1}sharedenvironment.{2}.bundle", Application.dataPath, Path.DirectorySeparatorChar, ModUtilities.GetPlatformString());
            string shaderPackPath = string.Format("{0}{1}sharedenv{1}shaderpack.{2}.bundle", Application.dataPath, Path.DirectorySeparatorChar, ModUtilities.GetPlatformString());
            LoadConcreteMod(new ConcreteModContainer(sharedEnvPath).AddOnLoadDelegate(UnpackAssetBundle).SetSharedEnvironment(true));
            // The shader pack's handler stores the bundle on GameManager, which the LoadAllAssets
            // call below relies on; the 0 it returns is discarded by the concrete container.
            LoadConcreteMod(new ConcreteModContainer(shaderPackPath).AddOnLoadDelegate(((bundle) =>
            {
                Singleton<GameManager>.Instance.ShaderBundle = bundle;
                return 0;
            })).SetSharedEnvironment(true));
            Singleton<GameManager>.Instance.ShaderBundle.LoadAllAssets();
        }

        protected void LoadConcreteMod(IModContainer container)
        {
            // The container is listed before loading, so it counts toward IsLoading and progress
            // even if loading fails. A failure makes the game quit.
            Mods.Add(container);
            ModLoadState loadState = new ModLoadState();
            container.Load(loadState);
            if (loadState.Error)
            {
                Debug.LogError(string.Format("Failed to load concrete mod: {0}", loadState.ErrorText));
                Singleton<GameManager>.Instance.Quit(0);
            }
        }

        public void AddWorkshopMod(WorkshopModContainer workshopID)
        {
            QueuedMods.Enqueue(workshopID);
        }

        private IEnumerator AddWorkshopModAsync(WorkshopModContainer newItem)
        {
            // Added to Mods before the download so that progress counts it; it is removed again if
            // the state check or the load fails.
            Mods.Add(newItem);
            WorkshopDownloadState downloadState = new WorkshopDownloadState();
            _inProgressDownloads.Add(downloadState);
            yield return StartCoroutine(DownloadWorkshopItem(newItem.WorkshopID, downloadState));
            _inProgressDownloads.Remove(downloadState);
            if (!downloadState.Success)
            {
                Debug.LogError("Failed to download mod! " + downloadState.ErrorText);
                Singleton<GameManager>.Instance.Quit(0);
                yield break;
            }

            Debug.Log("Downloaded workshop mod " + newItem.WorkshopID);
            EGameState gameState = Singleton<GameManager>.Instance.GameState;
            // If the game has left ClientPending and Ready during the download, the result is
            // dropped and the container is unloaded.
            if (gameState != EGameState.ClientPending && gameState != EGameState.Ready)
            {
                Debug.LogError(string.Format("Cancelled mod load of {0} due to invalid state {1}", newItem.WorkshopID, gameState));
                Mods.Remove(newItem);
                newItem.Unload();
                yield break;
            }
            newItem.SetPath(downloadState.Path);
            ModLoadState loadState = new ModLoadState();
            yield return newItem.LoadAsync(loadState);
            if (loadState.Error)
            {
                Debug.LogError(string.Format("Failed to load mod {0}: {1}", newItem.WorkshopID, loadState.ErrorText));
                // Headless builds only log and drop the mod. Other builds disconnect, stop every
                // coroutine of this manager including LoadQueuedMods, and show the failure prompt
                // if one exists.
                if (!Singleton<GameManager>.Instance.HeadlessBuild)
                {
                    Singleton<GameManager>.Instance.Disconnect();
                    StopAllCoroutines();
                    if (Singleton<PromptPanel>.HasInstance())
                    {
                        Singleton<PromptPanel>.Instance.ModsFailed();
                    }
                }
                Mods.Remove(newItem);
            }
        }

        /// <summary>
        /// Standard on-load handler for mod bundles. It returns the configuration's build number,
        /// which workshop containers compare with the expected one.
        /// </summary>
        public ushort UnpackAssetBundle(AssetBundle assetBundle)
        {
            var configurations = assetBundle.LoadAllAssets<HurtworldModConfiguration>();

            // A bundle must hold exactly one configuration asset; zero or several throw, and the
            // calling container turns that into a load error.
            if (configurations.Length != 1)
            {
                throw new Exception("Mod didn't contain a valid Configuration and could not be loaded!");
            }
            var configuration = configurations[0];

            Debug.Log(string.Format("Loaded config {0} ({1})", configuration.Title, configuration.BuildNumber));

            for (int i = 0; i < configuration.CustomAttachmentPointTypes.Count; i++)
            {
                string customType = configuration.CustomAttachmentPointTypes[i];
                AttachmentPointTypeManager.AddNewType(customType);
            }

            //Make sure all our textures are loaded
            var sprites = assetBundle.LoadAllAssets<Sprite>();
            SpriteResourceLoader.AddSprites(sprites, true);
            SpriteResourceLoader.AddTextures(configuration.ResourceTextures, true);

            if (!Singleton<GameManager>.Instance.HeadlessBuild)
            {
                Debug.Log("Unpacking UI");
                for (int i = 0; i < configuration.UIWindows.Count; i++)
                {
                    Instantiate(configuration.UIWindows[i]);
                }
            }

            // Each prefab registers either as a construction attachment or, failing that, as a
            // network prefab, never both. Attachments are re-sorted once after the whole pass.
            var allGameObjectPrefabs = assetBundle.LoadAllAssets<GameObject>();
            for (int i = 0; i < allGameObjectPrefabs.Length; i++)
            {
                var prefab = allGameObjectPrefabs[i];
                var constructionAttachment = prefab.GetComponentByInterface<IConstructionAttachment>();
                if (constructionAttachment != null)
                {
                    Singleton<ConstructionAttachmentManager>.Instance.AddConstructionAttachment(constructionAttachment);
                    continue;
                }
                var networkBuildable = prefab.GetComponent<NetworkInstantiateConfig>();
                if (networkBuildable != null)
                {
                    Singleton<NetworkObjectPool>.Instance.AddNetworkPrefab(networkBuildable);
                }
            }
            Singleton<ConstructionAttachmentManager>.Instance.ResortConstructionAttachments();

            if (OnAssetBundleUnpacked != null)
                OnAssetBundleUnpacked(assetBundle);

            // The cast to ushort wraps values above 65535, e.g. 65537 becomes 1.
            return (ushort)configuration.BuildNumber;
        }

        /// <summary>
        /// Stops running downloads and loads first so none add to Mods during the clear, then
        /// unloads every loaded and queued container.
        /// </summary>
        public void ClearDependencies()
        {
            if(_isUnloaded)
                return;
            StopAllCoroutines();
            for (int i = 0; i < Mods.Count; i++)
            {
                Mods[i].Unload();
            }
            Mods.Clear();
            foreach (var queuedMod in QueuedMods)
            {
                if (queuedMod != null)
                    queuedMod.Unload();
            }
            QueuedMods.Clear();
            _isUnloaded = true;

            Debug.Log("Unloaded all mods");
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            ClearDependencies();
            // GameManager may already be gone at shutdown, so the handler is removed only when an
            // instance exists.
            if (Singleton<GameManager>.HasInstance())
            {
                Singleton<GameManager>.Instance.OnGameReset -= ClearDependencies;
            }
        }

        protected abstract IEnumerator DownloadWorkshopItem(ulong itemId, WorkshopDownloadState state);

        /// <summary>
        /// The first line is loaded/total, where queued mods count in the total, followed by one
        /// floored percentage per running download. E.g. two of three listed mods loaded, one
        /// queued, and one download at 0.456 gives 2/4 and 45%.
        /// </summary>
        public string GetLoadProgressString()
        {
            _downloadProgressStringBuilder.Length = 0;
            int numLoaded = 0;
            for (int i = 0; i < Mods.Count; i++)
            {
                var mod = Mods[i];
                if (!mod.IsLoading)
                {
                    numLoaded++;
                }
            }

            _downloadProgressStringBuilder.AppendLine(string.Format("{0}/{1}", numLoaded, Mods.Count + QueuedMods.Count));
            foreach (var inProgressDownload in _inProgressDownloads)
            {
                _downloadProgressStringBuilder.AppendLine(string.Format("{0}%", Mathf.Floor(inProgressDownload.LoadingProgress*100)));
            }
            return _downloadProgressStringBuilder.ToString();
        }

        /// <summary>
        /// Averages progress over running downloads only; with none, 0/0 gives NaN and the method
        /// returns 1.
        /// </summary>
        public float GetTotalLoadProgress()
        {
            int downloadsInProgress = _inProgressDownloads.Count;
            float totalProgress = 0;
            foreach (var download in _inProgressDownloads)
            {
                totalProgress += download.LoadingProgress;
            }
            float progress = totalProgress/downloadsInProgress;
            if (float.IsNaN(progress))
                return 1;
            return progress;
        }
    }
}
