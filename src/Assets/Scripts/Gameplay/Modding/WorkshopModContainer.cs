/*
 * Container for a workshop mod, built from its ID and loaded in two stages. The manager first sets
 * the downloaded file path with SetPath, then runs LoadAsync, which opens the bundle
 * asynchronously and runs the on-load handlers. The handlers' returned number becomes BuildNumber
 * and is compared with any number set by SetExpectedBuildNumber. Errors are reported through the
 * ModLoadState.
 */
using System;
using System.Collections;
using uLink;
using UnityEngine;

namespace Modding
{
    public class WorkshopModContainer : IModContainer
    {
        public bool IsLoading { get; private set; }
        public ulong WorkshopID;

        public ushort BuildNumber;
        /// <summary>
        /// Nullable, so a container with no expected build accepts any number.
        /// </summary>
        private ushort? _expectedBuildNumber;

        private string _path;

        public AssetBundle AssetBundle;

        private AssetBundleEvent _onLoad;

        public WorkshopModContainer(ulong workshopID)
        {
            IsLoading = true;
            WorkshopID = workshopID;
        }

        /// <summary>
        /// Only reports an error, so these containers must be loaded through LoadAsync.
        /// </summary>
        public void Load(ModLoadState state)
        {
            state.Error = true;
            state.ErrorText = "Workshop mods can only be loaded asynchronously: " + WorkshopID;
        }

        public IEnumerator LoadAsync(ModLoadState state)
        {
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(_path);
            yield return request;
            AssetBundle = request.assetBundle;
            if (AssetBundle == null)
            {
                Debug.LogError("Failed to load mod " + _path);
                IsLoading = false;
                state.Error = true;
                state.ErrorText = "Failed to load mod @ " + _path;
                yield break;
            }

            if (_onLoad != null)
            {
                try
                {
                    // With several handlers chained, the delegate call returns the last handler's
                    // value.
                    BuildNumber = _onLoad(AssetBundle);
                }
                catch (Exception e)
                {
                    // A handler exception becomes a load error carrying its message, and
                    // BuildNumber keeps its previous value.
                    state.Error = true;
                    state.ErrorText = e.Message;
                }

                // Also runs after a handler error, and its message then replaces the exception's.
                // E.g. expected 4 with a returned 3 gives Expected build number 4, got 3.
                if (_expectedBuildNumber.HasValue && (BuildNumber != _expectedBuildNumber || !_expectedBuildNumber.HasValue))
                {
                    state.ErrorText = string.Format("Expected build number {0}, got {1}", _expectedBuildNumber, BuildNumber);
                    state.Error = true;
                }
            }
            IsLoading = false;
        }

        /// <summary>
        /// Unload errors are logged rather than thrown, so ClearDependencies can go on to the
        /// remaining containers.
        /// </summary>
        public void Unload()
        {
            if (AssetBundle != null)
                try
                {
                    AssetBundle.Unload(true);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            else if (!IsLoading)
                Debug.LogError("AssetBundle was null when unloading " + WorkshopID);
        }

        public void WriteDependencyID(uLink.BitStream bitStream)
        {
            bitStream.WriteUInt64(WorkshopID);
        }

        public bool IsSharedEnvironment()
        {
            return false;
        }

        public ushort GetBuildNumber()
        {
            return BuildNumber;
        }

        public WorkshopModContainer AddOnLoadDelegate(AssetBundleEvent action)
        {
            _onLoad += action;
            return this;
        }

        public void SetPath(string path)
        {
            _path = path;
        }

        public WorkshopModContainer SetExpectedBuildNumber(ushort expectedBuildNumber)
        {
            _expectedBuildNumber = expectedBuildNumber;
            return this;
        }
    }
}
