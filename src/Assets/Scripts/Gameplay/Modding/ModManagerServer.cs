/*
 * Server side of mod handling. Initialize loads the shared environment unless
 * IgnoreSharedEnvironment is set, then loads each concrete mod named in the default dependencies
 * file. WriteToStream serializes the loaded non-shared mods in the layout the client's
 * SyncDependencies reads, and SyncDependencies sends that payload to one player by RPC.
 * SaveDependenciesLoaded reads the same layout back and checks each listed mod against what is
 * loaded.
 */
using System.Collections.Generic;
using System.IO;
using uLink;
using UnityEngine;

namespace Modding
{
    public class ModManagerServer : ModManagerCommon<ModManagerServer>
    {
        /// <summary>
        /// Static, so it is shared by all instances, and it is overwritten whenever
        /// SaveDependenciesLoaded reads a stream.
        /// </summary>
        public static bool IgnoreSharedEnvironment = false;

        public void Initialize()
        {
            if (!IgnoreSharedEnvironment)
                LoadSharedEnvironment();
            LoadDefaultDependencies();
        }

        private void LoadDefaultDependencies()
        {
            string configPath = string.Format("{0}defaultdependencies", GameManagerUtilities.GetConfigurationPath());
            if (!File.Exists(configPath))
            {
                Debug.LogError("Default dependencies config didn't exist at " + configPath);
                return;
            }
            // Each line is one mod name. It resolves to mods/<name>.<platform>.mod under the data
            // folder and is kept as the dependency name sent to clients; a failed load quits.
            string[] currentDependencies = File.ReadAllLines(configPath);
            for (int i = 0; i < currentDependencies.Length; i++)
            {
                LoadConcreteMod(new ConcreteModContainer(ModUtilities.GetModPath(currentDependencies[i])).AddOnLoadDelegate(UnpackAssetBundle).SetDependencyName(currentDependencies[i]));
            }
        }

        public void SyncDependencies(uLink.NetworkPlayer player)
        {
            BitStreamPooled streamPooled = Singleton<HNetworkManager>.Instance.BitStreamPool.GetStream();
            WriteToStream(streamPooled.Stream);
            RPCS("SyncDependencies", player, true, streamPooled);
        }

        public void WriteToStream(uLink.BitStream stream)
        {
            stream.WriteBoolean(IgnoreSharedEnvironment);

            // Counted in a first pass because the count must come before the entries;
            // shared-environment bundles are skipped in both passes.
            int count = 0;
            for (int i = 0; i < Mods.Count; i++)
            {
                var mod = Mods[i];
                if (mod.IsSharedEnvironment())
                    continue;
                count++;
            }

            stream.WriteInt32(count);
            for (int i = 0; i < Mods.Count; i++)
            {
                var mod = Mods[i];
                if (mod.IsSharedEnvironment())
                    continue;

                // Entry layout: kind flag, then the name or workshop ID written by the container,
                // then the build number.
                bool isConcrete = mod is ConcreteModContainer;
                stream.WriteBoolean(isConcrete);
                mod.WriteDependencyID(stream);
                stream.WriteUInt16(mod.GetBuildNumber());
            }
        }

        public bool SaveDependenciesLoaded(uLink.BitStream stream)
        {
            // Reading the flag also sets this server's own IgnoreSharedEnvironment.
            IgnoreSharedEnvironment = stream.ReadBoolean();
            int count = stream.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // Returns at the first missing mod, leaving the rest of the stream unread.
                if (stream.ReadBoolean())
                {
                    if (!IsModLoaded(stream.ReadString(), stream.ReadUInt16())) // concrete mod
                    {
                        return false;
                    }
                }
                else if (!IsModLoaded(stream.ReadUInt64(), stream.ReadUInt16())) // workshop mod
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Matches by dependency name with a loaded build at least the required one. Concrete
        /// containers report 0, so only a required 0 matches; e.g. a required 3 fails.
        /// </summary>
        private bool IsModLoaded(string concreteName, ushort buildNumber)
        {
            for (int i = 0; i < Mods.Count; i++)
            {
                var concreteMod = Mods[i] as ConcreteModContainer;
                if (concreteMod == null)
                    continue;
                if (concreteMod.DependencyName == concreteName && concreteMod.GetBuildNumber() >= buildNumber)
                {
                    return true;
                }
            }
            Debug.LogError(string.Format("Mod not found: {0} ({1})", concreteName, buildNumber));
            // With ForceLoad set, a missing mod is logged and treated as present.
            if (GameSerializer.ForceLoad)
            {
                Debug.LogWarning("CAUTION. Forcing load despite missing mod. THIS MIGHT BREAK YOUR SAVE.");
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Same rule for workshop mods, keyed by ID; e.g. a need for build 5 is met by loaded build
        /// 7 but not by build 4.
        /// </summary>
        private bool IsModLoaded(ulong workshopID, ushort buildNumber)
        {
            for (int i = 0; i < Mods.Count; i++)
            {
                var workshopMod = Mods[i] as WorkshopModContainer;
                if (workshopMod == null)
                    continue;
                if (workshopMod.WorkshopID == workshopID && workshopMod.GetBuildNumber() >= buildNumber)
                {
                    return true;
                }
            }
            Debug.LogError(string.Format("Mod not found: {0} ({1})", workshopID, buildNumber));
            if (GameSerializer.ForceLoad)
            {
                Debug.LogWarning("CAUTION. Forcing load despite missing mod. THIS MIGHT BREAK YOUR SAVE.");
                return true;
            }
            else
                return false;
        }

        protected override System.Collections.IEnumerator DownloadWorkshopItem(ulong itemId, WorkshopDownloadState state)
        {
            Debug.Log("Starting download of workshop mod " + itemId);
            if (state == null)
            {
                Debug.LogError("Need to pass state to GetWorkshopItem!");
                yield break;
            }
            float startingDownloadTime = Time.time;
            var downloadRequest = new SteamGameServerUGCDownloadRequestServer(itemId, false);
            while (!downloadRequest.HasCompleted())
            {
                downloadRequest.RefreshProgress();
                state.LoadingProgress = downloadRequest.GetProgress();
                state.LoadingText = downloadRequest.StatusString;
                yield return new WaitForSeconds(1);
                // A download running past Timeout makes the server ask the game to quit instead of
                // marking the state failed.
                if (Time.time > startingDownloadTime + Timeout)
                {
                    Debug.LogError(string.Format("Downloading mod {0} timed out! Quitting...", itemId));
                    Singleton<GameManager>.Instance.Quit(0);
                }
            }
            if (downloadRequest.State == SteamGameServerUGCDownloadRequestServer.EDownloadRequestState.Failed)
            {
                state.Success = false;
                yield break;
            }
            // Same file naming as the client: the install folder, then <item ID>.<platform>.mod.
            string pathToLevel = string.Format("{0}{3}{1}.{2}.mod", downloadRequest.InstallFolder, itemId, ModUtilities.GetPlatformString(), Path.DirectorySeparatorChar);
            if (!File.Exists(pathToLevel))
            {
                state.ErrorText = "File missing from depot, expected " + pathToLevel;
                state.Success = false;
                yield break;
            }
            state.Success = true;
            state.Path = pathToLevel;
        }
    }
}
