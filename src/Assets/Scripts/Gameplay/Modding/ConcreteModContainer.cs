/*
 * Mod container for an asset bundle at a fixed local path, loaded synchronously. Callers chain the
 * builder methods to attach on-load handlers, the shared-environment flag and a dependency name,
 * then call Load. Load opens the bundle, runs the handlers and reports failure through the
 * ModLoadState instead of throwing. IsLoading stays true from construction until Load finishes,
 * whether it succeeds or fails.
 */
using UnityEngine;
using uLink;

namespace Modding
{
    public class ConcreteModContainer : IModContainer
    {
        private bool _isSharedEnvironment;
        private AssetBundleEvent _onLoad;

        public bool IsLoading { get; private set; }
        public bool Error { get; private set; }
        public AssetBundle AssetBundle;
        public string Path;
        public string DependencyName;

        public ConcreteModContainer(string path)
        {
            IsLoading = true;
            Path = path;
            
        }

        public void Load(ModLoadState state)
        {
            AssetBundle = AssetBundle.LoadFromFile(Path);
            if (AssetBundle == null)
            {
                Debug.LogError("Failed to load mod " + Path);
                IsLoading = false;
                state.Error = true;
                state.ErrorText = "Failed to load mod @ " + Path;
                return;
            }

            // The handler's returned build number is discarded here, and GetBuildNumber reports 0.
            // A handler exception is logged and turned into a load error.
            if (_onLoad != null)
            {
                try
                {
                    _onLoad(AssetBundle);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    IsLoading = false;
                    state.Error = true;
                    state.ErrorText = "Failed to load mod @ " + Path;
                    return;
                }
            }

            IsLoading = false;
            Debug.Log(string.Format("Loaded mod at {0}", Path));
        }

        /// <summary>
        /// Wraps the synchronous Load so the container fits coroutine callers; the work is done
        /// before the first yield.
        /// </summary>
        public System.Collections.IEnumerator LoadAsync(ModLoadState state) {
            Load(state);
            yield break;
        }

        /// <summary>
        /// A null bundle is reported only once loading has ended, so unloading a container whose
        /// Load never ran stays silent.
        /// </summary>
        public void Unload()
        {
            if (AssetBundle != null)
                AssetBundle.Unload(true);
            else if (!IsLoading)
                Debug.LogError("AssetBundle was null when unloading " + DependencyName);
        }

        public void WriteDependencyID(uLink.BitStream bitStream)
        {
            bitStream.WriteString(DependencyName);
        }

        public bool IsSharedEnvironment()
        {
            return _isSharedEnvironment;
        }

        public ushort GetBuildNumber()
        {
            return 0;
        }

        public ConcreteModContainer AddOnLoadDelegate(AssetBundleEvent action)
        {
            _onLoad += action;
            return this;
        }

        public ConcreteModContainer SetSharedEnvironment(bool isShared)
        {
            _isSharedEnvironment = isShared;
            return this;
        }

        public IModContainer SetDependencyName(string dependencyName)
        {
            DependencyName = dependencyName;
            return this;
        }
    }
}
