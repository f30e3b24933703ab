/*
 * Runs the in-game text console: it collects Unity log output into a line buffer and parses typed
 * commands that change server settings, manage players and run debugging actions. Start subscribes
 * to Unity's log callback, so every Debug.Log made while a command runs comes back through
 * CaptureLog and AppendLine into the console. ExecuteCommand wraps ExecuteCommandRaw, which trims
 * the input, splits it and dispatches on the first word through a long if/else chain. For remote
 * administration, a connected client sends text through the rcon command to the server's RCON RPC.
 * That RPC turns on capture, runs the command, and returns every line appended meanwhile to the
 * caller through AppendServerLog. Many commands need a particular GameState, server role or
 * headless build, and they print a message when the state does not match.
 */
using Pathfinding.JsonFx;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using uLink;
using Modding;
using UnityEngine.EventSystems;
using Steamworks;
using System.Text;
using Assets.Scripts.Core;

public class ConsoleManager : Singleton<ConsoleManager>, IEventSystemHandler
{
    /// <summary>
    /// Running count of appended lines, incremented once per AppendLine call and passed to the
    /// history buffer to pick the slot for the next line.
    /// </summary>
    int _headLineIndex = 0;
    /// <summary>
    /// Holds the console text lines; AppendLine writes each new line into the entry returned by
    /// GetForSave.
    /// </summary>
    public HistoryBufferSeq<LogLine> LogLines = new HistoryBufferSeq<LogLine>();
    /// <summary>
    /// Collects output for an RCON reply; it is cleared at the start of each RCON call and only
    /// written while _tempCapturing is set.
    /// </summary>
    StringBuilder _tempCapture = new StringBuilder();
    /// <summary>
    /// True only for the span of one RCON execution, so normal log lines are not added to the reply
    /// buffer outside that window.
    /// </summary>
    bool _tempCapturing = false;

    /// <summary>
    /// Static entry point so other code can write to the console without holding a reference; it
    /// goes through the singleton Instance.
    /// </summary>
    public static void SendLog(string log)
    {
        Instance.AppendLine(log);
    }

    /// <summary>
    /// Subscribing here means every later Debug.Log, warning, error and exception, including the
    /// messages the command handlers print, is routed into AppendLine.
    /// </summary>
    private void Start()
    {
        Application.logMessageReceived += CaptureLog;
    }

    /// <summary>
    /// Formats a Unity log event as one console line, using rich-text color tags to mark severity.
    /// </summary>
    void CaptureLog(string condition, string stackTrace, LogType type)
    {
        // Warnings and errors keep only the message text, wrapped in yellow or red; exceptions log
        // the stack trace string instead of the condition; all other log types pass through
        // unchanged.
        if (type == LogType.Warning)
        {
            AppendLine("<color=yellow>" + condition + "</color>");
        } else if (type == LogType.Error)
        {
            AppendLine("<color=red>" + condition + "</color>");
        } else if (type == LogType.Exception)
        {
            AppendLine(stackTrace);
        } else
        {
            AppendLine(condition);
        }
    }

    /// <summary>
    /// Public command entry; exceptions that escape the handlers, including ones rethrown by
    /// dumpview, maxplayers, servername and targetfps, are caught here and logged with their stack
    /// trace.
    /// </summary>
    public void ExecuteCommand(string pCommand)
    {
        try
        {
            ExecuteCommandRaw(pCommand);
        } catch(Exception e)
        {
            Debug.Log("Exception executing command: " + e.Message + "\n" + e.StackTrace);
        }
    }

    /// <summary>
    /// Parses and dispatches one command line. The first token is matched in lower case, while
    /// handlers that need the original spelling (paths, names, tokens, map names) read the same
    /// index from the case-preserving split.
    /// </summary>
    void ExecuteCommandRaw(string pCommand)
	{
        // Null or empty input does nothing; no echo is printed.
        if (string.IsNullOrEmpty(pCommand))
            return;

        // Trimming before the split and before any Substring use means offsets such as 11 or 13
        // characters are counted from the command word itself.
        pCommand = pCommand.Trim();
        var cl = pCommand.ToLower();

        // splitList is used for matching and numeric parsing, splitListCase for values whose case
        // must survive.
        var splitList = ConsoleUtilities.SplitArgs(cl);
        var splitListCase = ConsoleUtilities.SplitArgs(pCommand);

        // Echoes the command into the log, so it shows in the console and in an RCON reply when
        // capture is on.
        Debug.Log("> " + pCommand + "\n");

        // Most handlers below wrap their work in try/catch, so a missing argument (index out of
        // range) or an unparsable number prints that handler's usage text instead of propagating.
        if (splitList[0] == "connect")
        {
            try
            {
                if (splitList[1].IndexOf(':') > 0)
                {
                    var split = splitList[1].Split(':');
                    var port = int.Parse(split[1]);
                    Singleton<GameManager>.Instance.Connect(split[0], port);
                }
                else
                {
                    Singleton<GameManager>.Instance.Connect(splitList[1], 12871);
                }
            }
            catch
            {
                Debug.Log("Invalid format, host must be of the format 192.168.1.1:123");
            }
        }
        else if (splitList[0] == "loadmod")
        {
            // Each following token is a workshop id parsed as an unsigned 64-bit number; a
            // non-numeric token throws and jumps to the usage message, and ids before it stay
            // added.
            try
            {
                for (int i = 1; i < splitList.Length; i++)
                {
                    var modId = splitList[i];
                    var workshopId = Convert.ToUInt64(modId);
                    // The game state is checked on every iteration; the first failure returns at
                    // once, leaving earlier mods in the list.
                    if (Singleton<GameManager>.Instance.GameState != EGameState.Ready)
                    {
                        Debug.LogError("Failed to load mod: GameState not valid: " + Singleton<GameManager>.Instance.GameState);
                        return;
                    }
                    // Each mod container gets UnpackAssetBundle as its load callback before it is
                    // handed to the server mod manager.
                    ModManagerServer.Instance.AddWorkshopMod(new WorkshopModContainer(workshopId).AddOnLoadDelegate(ModManagerServer.Instance.UnpackAssetBundle));
                    Debug.Log("Added mod: " + splitList[i]);
                }

            }
            catch
            {
                Debug.Log("Invalid format, you must enter loadmod <workshopID>");
            }
        } 
        else if (splitList[0] == "savepath")
        {
            try
            {
                // Uses the case-preserving token so file system paths keep their original
                // capitalisation.
                Singleton<GameManager>.Instance.ServerConfig.SavePath = splitListCase[1];
                Debug.Log("Set savepath to " + splitListCase[1]);
            }
            catch
            {
                Debug.Log("Invalid format, you must enter savepath <absolutePath>");
            }
        }
        else if (splitList[0] == "structureframepacketlimit")
        {
            try
            {
                ConstructionManager.StructureFramePacketLimit = int.Parse(splitList[1]);
                Debug.Log("Set StructureFramePacketLimit to " + splitListCase[1]);
            }
            catch
            {
                Debug.Log("Invalid format, you must enter structureframepacketlimit <value>");
            }
        } else if (splitList[0] == "structuredecayenabled")
        {
            try
            {
                // Boolean settings in this console treat only the exact text "1" as true; any
                // other argument, such as "true" or "yes", sets false.
                ConstructionManager.StructureDecayEnabled = splitList[1] == "1";
                Debug.Log("Set StructureDecayEnabled to " + splitListCase[1]);
            }
            catch
            {
                Debug.Log("Invalid format, you must enter structuredecayenabled <bool>");
            }
        } else if (splitList[0] == "structuredecayfrequency")
        {
            try
            {
                ConstructionManager.StructureDecayFrequency = float.Parse(splitList[1]);

                // Values under 30 are still stored; the check only adds a warning after the
                // assignment.
                if(ConstructionManager.StructureDecayFrequency < 30)
                {
                    Debug.LogWarning("Setting a low StructureDecayFrequency may have a performance impact!");
                }

                Debug.Log("Set StructureDecayFrequency to " + splitListCase[1]);
            }
            catch
            {
                Debug.Log("Invalid format, you must enter structuredecaytime <bool>");
            }
        }
        else if (splitList[0] == "structuredecaydamage")
        {
            try
            {
                // One value sets both min and max, e.g. "structuredecaydamage 5" gives (5, 5); two
                // values give a range, e.g. "3 8" gives (3, 8). Any other argument count changes
                // nothing and prints nothing.
                if(splitList.Length == 2)
                {
                    ConstructionManager.StructureDecayDamage = new Vector2(float.Parse(splitList[1]), float.Parse(splitList[1]));
                    Debug.Log("Set StructureDecayDamage to " + splitListCase[1]);
                } else if (splitList.Length == 3)
                {
                    ConstructionManager.StructureDecayDamage = new Vector2(float.Parse(splitList[1]), float.Parse(splitList[2]));
                    Debug.Log(string.Format("Set StructureDecayDamage to {0}-{1}", splitListCase[1], splitListCase[2]));
                }
                
            }
            catch
            {
                Debug.Log("Invalid format, you must enter structuredecaydamage <min> <max>");
            }
        } else if (splitList[0] == "structuredecaymodifytime")
        {
            try
            {
                ConstructionManager.StructureDecayModifyTime = float.Parse(splitList[1]);
                Debug.Log("Set StructureDecayModifyTime to " + splitListCase[1]);
            }
            catch
            {
                Debug.Log("Invalid format, you must enter structuredecaytime <bool>");
            }
        } else if (splitList[0] == "ignoresharedenvironment")
        {
            try
            {
                // Takes no argument; the flag can only be turned on from here, not off.
                ModManagerServer.IgnoreSharedEnvironment = true;
                Debug.Log("Ignoring shared environment");
            } catch
            {

            }
        } else if (splitList[0] == "addadmin")
        {
            try
            {
                // The argument must be a decimal 64-bit Steam id; it is wrapped in a CSteamID
                // before being registered as admin.
                UInt64 steamId = Convert.ToUInt64(splitList[1]);
                Singleton<GameManager>.Instance.SetAdmin(new CSteamID(steamId));
                Debug.Log("Admin user added: " + splitList[1]);
            }
            catch
            {
                Debug.Log("Invalid format, you must enter steamid64 (use playerid to query)");
            }
        }
        else if (splitList[0] == "structurecomplexitylimit")
        {
            try
            {
                // The first argument is cast straight to the cost-type enum and the second parsed
                // as unsigned, so a negative limit fails to parse and prints the usage listing the
                // type numbers.
                Singleton<ConstructionManager>.Instance.SetStructureComplexityLimitServer((EStructureCostType)int.Parse(splitList[1]), uint.Parse(splitList[2]));
            }
            catch
            {
                Debug.Log("Invalid format, you must enter structurecomplexitylimit <type> <value>\n" + 
                    "Type: \t0 = Structure\n" +
                    "\t1 = Machines\n" +
                    "\t2 = Plants");
            }
        }
        else if (splitList[0] == "attachmentlist")
        {
            try
            {
                Debug.Log(ConstructionAttachmentManager.Instance.DumpIds());
            }
            catch(Exception e)
            {
                Debug.LogException(e);
            }
        } else if (splitList[0] == "aggressiveemptyrestart")
        {
            try
            {
                // Takes no argument and only ever enables the flag.
                Singleton<GameManager>.Instance.ServerConfig.AggressiveEmptyRestart = true;
                Debug.Log("Enabled Agressive Empty Restart");
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        } else if (splitList[0] == "sendbuffersize")
        {
            // Changing the network send buffer is refused outside a headless build, before any
            // argument is parsed.
            if (!Singleton<GameManager>.Instance.HeadlessBuild)
            {
                Debug.LogError("Cannot alter sendbuffersize on client!");
                return;
            }
            try
            {
                // Parsing as uint rejects a negative input, which prints the usage message instead
                // of setting a value.
                int newSize = (int)uint.Parse(splitList[1]);
                Network.config.sendBufferSize = newSize;
                Debug.Log("Set sendbuffersize to " + Network.config.sendBufferSize);
            }
            catch
            {
                Debug.Log("Invalid format, you must enter sendBufferSize <value>");
            }
        } else if (splitList[0] == "forceload")
        {
            try
            {
                // Sets a static flag on GameSerializer; no argument is read.
                GameSerializer.ForceLoad = true;
                Debug.Log("Forcing savegame load. CAUTION - THIS MAY CORRUPT SAVEGAMES. USE AT YOUR OWN RISK.");
            }
            catch
            {
                Debug.Log("Invalid command");
            }
        } else if (splitList[0] == "networktimeoutdelay")
        {
            try
            {
                // Same unsigned parse as sendbuffersize, so a negative delay prints usage; the
                // value is read back from the network config when logged.
                var newValue = (int)uint.Parse(splitList[1]);
                Network.config.timeoutDelay = newValue;
                Debug.Log("Set timeout delay to " + Network.config.timeoutDelay);
            }
            catch
            {
                Debug.Log("Invalid format, you must enter networktimeoutdelay <value>");
            }
        } else if (splitList[0] == "afkkicktime")
        {
            try
            {
                Singleton<GameManager>.Instance.ServerConfig.AfkKickTime = float.Parse(splitList[1]);
            }
            catch
            {
                Debug.Log("Invalid format, you must enter afkkicktime <seconds>");
            }
        } else if (splitList[0] == "checkid")
        {
            // Builds two separate identifiers with the same PrefabKey and logs whether the
            // dictionary finds the second after storing the first, which shows whether the type's
            // equality and hashing compare by key.
            var id1 = new ConstructionAttachmentIdentifier
            {
                PrefabKey = "C4Test"
            };

            var id2 = new ConstructionAttachmentIdentifier
            {
                PrefabKey = "C4Test"
            };

            var dict = new Dictionary<ConstructionAttachmentIdentifier, bool>();
            dict.Add(id1, true);
            Debug.Log(dict.ContainsKey(id2));
        } else if (splitList[0] == "monitorloadbalancer")
        {
            try
            {
                // Performance monitoring is on only for the exact argument "1".
                Singleton<LoadBalancer>.Instance.MonitorPerformance = splitList[1] == "1";
            }
            catch
            {
                Debug.Log("Invalid format, you must enter monitorloadbalancer <1/0>");
            }
        } else if (splitList[0] == "bindip")
        {
            try
            {
                Singleton<GameManager>.Instance.ServerConfig.BoundIP = splitList[1];
                Debug.Log("Set bound IP to " + splitList[1]);
            }
            catch
            {
                Debug.Log("Invalid format, expected bindip <ip>");
            }
        } else if (splitList[0] == "dumploadbalancer")
        {
            try
            {
                Debug.Log(Singleton<LoadBalancer>.Instance.Dump());
            }
            catch
            {
                Debug.Log("Invalid format, expected bindip <ip>");
            }
        } else if (splitList[0] == "ban")
        {
            try
            {
                // Admins cannot be banned. Otherwise the order is: record the ban, kick the player
                // by the id's decimal string, then announce to all players.
                UInt64 steamId = Convert.ToUInt64(splitList[1]);
                if (Singleton<GameManager>.Instance.IsAdmin(new CSteamID(steamId)))
                {
                    Debug.Log("Can't ban an admin");
                    return;
                }
                Singleton<BanManager>.Instance.AddBan(steamId);
                Singleton<GameManager>.Instance.KickPlayer(steamId.ToString(), "Banned from server");
                Singleton<ChatManagerServer>.Instance.AppendNoticeAll("Player Banned", Color.red);
                Debug.Log("User banned " + steamId);
            }
            catch
            {
                Debug.Log("Invalid format, you must enter steamid64 (use playerid to query)");
            }
        }
        else if (splitList[0] == "unban")
        {
            try
            {
                UInt64 steamId = Convert.ToUInt64(splitList[1]);
                // RemoveBan's boolean result decides which message is printed, so unbanning an id
                // that is not on the list reports "User not found".
                if (Singleton<BanManager>.Instance.RemoveBan(steamId))
                {
                    Debug.Log("User unbanned");
                }
                else
                {
                    Debug.Log("User not found");
                }
            }
            catch
            {
                Debug.Log("Invalid format, you must enter steamid64 (use playerid to query)");
            }
        } else if (splitList[0] == "stakedeauthtime")
        {
            try
            {
                Singleton<GameManager>.Instance.ServerConfig.StakeDeauthTime = float.Parse(splitList[1]);
            }
            catch
            {
                Debug.Log("Invalid format, you must enter: stakedeauthtime <seconds>");
            }
        } else if (splitList[0] == "autosaveenabled")
        {
            try
            {
                Singleton<GameManager>.Instance.ServerConfig.AutosaveEnabled = splitList[1] == "1";
            }
            catch
            {
                Debug.Log("Invalid format, you must enter: stakedeauthtime <seconds>");
            }
        } else if (splitList[0] == "vehicledecaytime")
        {
            try
            {
                Singleton<GameManager>.Instance.ServerConfig.VehicleDecayTime = float.Parse(splitList[1]);
            }
            catch
            {
                Debug.Log("Invalid format, you must enter: vehicledecaytime <seconds>");
            }
        } else if (splitList[0] == "testhost")
        {
            // Only runs on a headless build; it hosts with the fixed default port, no save game
            // and a fixed map name.
            if (!Singleton<GameManager>.Instance.HeadlessBuild)
                return;
            Singleton<GameManager>.Instance.Host(12871, null, "zonetest");
        } else if (splitList[0] == "verifyshaders")
        {
            // Logs every asset name in the shader bundle, then checks three named shaders with
            // Shader.Find and logs an error for each one that is not found.
            string[] all = GameManager.Instance.ShaderBundle.GetAllAssetNames();
            foreach(string s in all)
            {
                Debug.Log(s);
            }

            var shader = Shader.Find("Hidden/Nature/Tree Creator Bark Optimized");
            if(shader == null)
            {
                Debug.LogError("Hidden/Nature/Tree Creator Bark Optimized null");
            }
            shader = Shader.Find("Hidden/Nature/Tree Creator Leaves Optimized");
            if(shader == null)
            {
                Debug.LogError("Hidden/Nature/Tree Creator Leaves Optimized");
            }
            shader = Shader.Find("Nature/CustomLeavesLow");
            if(shader == null)
            {
                Debug.LogError("Nature/CustomLeavesLow");
            }
        } else if (splitList[0] == "wipeinterval")
        {
            try
            {
                // The config is invalidated after the new interval is stored, so the change is
                // picked up; autowipe below does not invalidate.
                Singleton<GameManager>.Instance.ServerConfig.WipeInterval = int.Parse(splitList[1]);
                Debug.Log("Set WipeInterval to " + splitList[1]);
                Singleton<GameManager>.Instance.InvalidateServerConfig();
            }
            catch (Exception)
            {
                Debug.LogError("Error! Expected: wipeinterval <seconds>");
            }
        } else if (splitList[0] == "autowipe")
        {
            try
            {
                Singleton<GameManager>.Instance.ServerConfig.AutoWipe = splitList[1] == "1";
                Debug.Log("Set AutoWipe to " + splitList[1]);
            } catch (Exception)
            {
                Debug.LogError("Error! Expected: autowipe <value>");
            }
        } else if (splitList[0] == "serveraccounttoken")
        {
            try
            {
                // The token keeps its original case; the value itself is never echoed to the log.
                Singleton<GameManager>.Instance.ServerConfig.ServerAccountToken = splitListCase[1];
                Debug.Log("Set serveraccounttoken");
            }
            catch (Exception)
            {
                Debug.LogError("Error! Expected: serveraccounttoken <value>");
            }
        } else if (splitList[0] == "adminmessage")
        {
            // Only a hosting game broadcasts. Substring(13) skips "adminmessage " (12 letters plus
            // a space) and keeps the rest with its original case, e.g. "adminmessage Restart soon"
            // sends "Restart soon".
            if(Singleton<GameManager>.Instance.GameState == EGameState.Hosting)
            {
                Singleton<ChatManagerServer>.Instance.AppendNoticeAll(pCommand.Substring(13), Color.red);
            }
        } else if (splitList[0] == "find")
        {
            // Logs every MeshFilter in the scene whose sharedMesh is null, passing the GameObject
            // as context.
            var meshes = FindObjectsOfType<MeshFilter>();
            foreach (var mesh in meshes)
            {
                if (mesh.sharedMesh == null)
                {
                    Debug.Log("Found missing mesh ", mesh.gameObject);
                }
            }
        } else if (splitList[0] == "countframes")
        {
            DumpFPS.Instance.CountFrames = true;
        }
        else if (splitList[0] == "host")
        {
            // Hosting from the console only works on a headless build; the argument count picks
            // the overload used below.
            if (!Singleton<GameManager>.Instance.HeadlessBuild)
                return;

            try
            {
                var port = int.Parse(splitList[1]);

                // "host <port> <map> <loadgame>": four or more tokens pass both the save name
                // (token 3) and the map (token 2), three tokens pass only the map, and a bare port
                // uses a fixed default map.
                if (splitList.Length > 3)
                {
                    Singleton<GameManager>.Instance.Host(port, splitListCase[3], splitListCase[2]);
                }
                else if (splitList.Length > 2)
                {
                    Singleton<GameManager>.Instance.Host(port, null, splitListCase[2]);
                }
                else if (splitList.Length == 2)
                {
                    Singleton<GameManager>.Instance.Host(port, null, "DiemensLand");
                }
                else
                {
                    Debug.Log("Invalid format. Expected: host <port> <map> <loadgame>");
                }
            }
            catch
            {
                Debug.Log("Invalid format. Expected: host <port> <map> <loadgame>");
            }
        }
        else if (splitList[0] == "stockvehicles")
        {
            // Server only. Each vehicle's inventory restrictions are walked, and every empty
            // restricted slot is filled with a full stack of the first known item that fits that
            // slot type.
            if (Network.isServer)
            {
                foreach (var vehicle in FindObjectsOfType<VehicleControllerBase>())
                {
                    var inventory = vehicle.GetComponent<RestrictedInventory>();

                    foreach (var restriction in inventory.Restrictions)
                    {
                        // Occupied slots are skipped, so items players already put in a vehicle
                        // are kept.
                        if (inventory.Items[restriction.SlotNumber] != null)
                            continue;
                        var bestItem = Singleton<GlobalItemManager>.Instance.GetItems().Values.FirstOrDefault(x => x.IsSlotType(restriction.SlotType));

                        if (bestItem != null)
                        {
                            inventory.Items[restriction.SlotNumber] = new ItemInstance(bestItem, ((bestItem as IItem).MaxStackSize));
                        }
                        // Invalidate runs once per restriction visited past the occupied-slot
                        // check, whether or not an item was found.
                        inventory.Invalidate(false);
                    }
                }
            }
        } else if (splitList[0] == "sleepersenabled")
        {
            try
            {
                // Only the integer 1 enables; 0 or any other integer disables, and non-numbers
                // print the format. The server-side warning below runs in either case.
                var intSleepEnabled = int.Parse(splitList[1]);
                var sEnabled = intSleepEnabled == 1;
                Singleton<GameManager>.Instance.ServerConfig.SleepersEnabled = sEnabled;
            }
            catch
            {
                Debug.Log("format is: sleepersenabled <0/1>");
            }
            // The value is stored even when this warning prints; the warning only shows on a
            // non-server that is not in the Ready state.
            if (!Network.isServer && Singleton<GameManager>.Instance.GameState != EGameState.Ready)
            {
                Debug.Log("sleeper config must be changed on server");
            }
        } else if (splitList[0] == "sleepernames")
        {
            try
            {
                // Same parse rule and warning as sleepersenabled, applied to the sleeper name
                // setting.
                var intSleepEnabled = int.Parse(splitList[1]);
                var sEnab = intSleepEnabled == 1;
                Singleton<GameManager>.Instance.ServerConfig.SleeperNames = sEnab;
            }
            catch
            {
                Debug.Log("format is: sleepernames <0/1>");
            }
            if (!Network.isServer && Singleton<GameManager>.Instance.GameState != EGameState.Ready)
            {
                Debug.Log("sleeper config must be changed on server");
            }
        }
        else if (splitList[0] == "freezetime")
        {
            // Holds the current time of day by making day and night extremely long and setting the
            // initial offset to where the day is now; e.g. at DayPercentage 0.5 the offset becomes
            // 0.5 × 86400 = 43200.
            if (Network.isServer)
            {
                var dayTime = 86400;
                var currentTime = Singleton<TimeManager>.Instance.GetCurrentGameTime();
                var dayPerc = currentTime.DayPercentage;


                Singleton<TimeManager>.Instance.DayLength = 9.999999e6F;
                Singleton<TimeManager>.Instance.NightLength = 9.999999e6F;
                Singleton<TimeManager>.Instance.InitialTimeOffset = dayPerc * dayTime;
            } else
            {
                Debug.LogError("SetTime must be executed on the server!");
            }
        } else if (splitList[0] == "setbiome")
        {
            // With no argument the search text is "None". The first enum value whose lower-case
            // name contains the text is chosen; if none match, FirstOrDefault returns the enum's
            // default value.
            string biomeString = splitList.Length == 1 ? "None" : splitList[1];
            var biome = ((EBiomePreset[])Enum.GetValues(typeof(EBiomePreset))).FirstOrDefault(x => x.ToString().ToLower().Contains(biomeString.ToLower()));
            // The override is only applied when a BiomeManager exists in the scene; otherwise
            // nothing is logged.
            if (BiomeManager.SceneInstance != null)
            {
                BiomeManager.SceneInstance.OverridePreset = biome;
                Debug.Log("Forcing biome " + biome.ToString());
            }
        }
        else if (splitList[0] == "settime")
        {
            // Jumping to a time of day is done by shifting InitialTimeOffset rather than setting
            // the clock directly.
            if (splitList.Length == 0)
            {
                return;
            }
            if (!Network.isServer)
            {
                Debug.LogError("SetTime must be executed on the server!");
                return;
            }


            try
            {
                // The target is a fraction of the day. The offset moves by the difference times
                // 86400; e.g. wanting 0.5 at a current 0.25 with offset 1000 gives (0.5 - 0.25) ×
                // 86400 + 1000 = 22600.
                var dayTime = 86400;

                var wantedDayPerc = float.Parse(splitList[1]);

                var currentTime = Singleton<TimeManager>.Instance.GetCurrentGameTime();
                var currentDayPerc = currentTime.DayPercentage;

                var currentTimeOffset = Singleton<TimeManager>.Instance.InitialTimeOffset;

                var newTimeOffset = (wantedDayPerc - currentDayPerc) * dayTime + currentTimeOffset;

                Singleton<TimeManager>.Instance.InitialTimeOffset = newTimeOffset;
            }
            catch
            {
                Debug.Log("format settime <percentage through the day(0.5)>");
            }
        }
        else if (splitList[0] == "lowlod")
        {
            // Only characters whose network view is not owned locally get the LOD flag, so the
            // local player's own character is left alone.
            var chars = FindObjectsOfType<CharacterAnimationInputs>();
            var owners = chars.Where(x => !x.networkView.isMine);
            bool lowLod = splitList[1] == "1";
            owners.ToList().ForEach(x => x.UseLowLod = lowLod);
            Debug.Log("Set " + (chars.Length - 1) + " players to " + (lowLod ? "Low" : "High") + " lod");
        }
        else if (splitList[0] == "autobackupinterval")
        {
            // This and the following settings share one pattern: the command alone prints the
            // current value, and the command with an argument parses and stores a new one.
            if (splitList.Length == 1)
            {
                Debug.Log("autobackupinterval = " + Singleton<GameManager>.Instance.ServerConfig.AutoBackupInterval);
            } else
            {
                try
                {
                    float newValue = float.Parse(splitList[1]);
                    Singleton<GameManager>.Instance.ServerConfig.AutoBackupInterval = newValue;
                }
                catch
                {
                    Debug.Log("format: autobackupinterval <seconds>");
                }
            }
        }
        else if (splitList[0] == "maxping")
        {
            if (splitList.Length == 1)
            {
                Debug.Log("maxping = " + Singleton<GameManager>.Instance.ServerConfig.MaxPing);
            }
            else
            {
                try
                {
                    int newMaxPing = int.Parse(splitList[1]);
                    Singleton<GameManager>.Instance.ServerConfig.MaxPing = newMaxPing;
                }
                catch
                {
                    Debug.Log("format: maxping <pingms>");
                }
            }
        }
        else if (splitList[0] == "spawnercellupdatesperframe")
        {
            if (splitList.Length == 1)
            {
                Debug.Log("spawnercellupdatesperframe = " + Singleton<GameManager>.Instance.ServerConfig.SpawnerCellUpdatesPerFrame);
            }
            else
            {
                try
                {
                    int newVal = int.Parse(splitList[1]);
                    Singleton<GameManager>.Instance.ServerConfig.SpawnerCellUpdatesPerFrame = newVal;
                }
                catch
                {
                    Debug.Log("format: spawnercellupdatesperframe <count>");
                }
            }
        } 
        else if (splitList[0] == "combatlogtimeout")
        {
            if (splitList.Length == 1)
            {
                Debug.Log("combatlogtimeout = " + Singleton<GameManager>.Instance.ServerConfig.CombatLogTimeout);
            }
            else
            {
                try
                {
                    float combatLogTimeout = float.Parse(splitList[1]);
                    // The stored timeout is clamped to 1..1000; e.g. 5000 is stored as 1000 and 0
                    // as 1.
                    Singleton<GameManager>.Instance.ServerConfig.CombatLogTimeout = Mathf.Clamp(combatLogTimeout, 1, 1000);
                }
                catch
                {
                    Debug.Log("format: combatlogtimeout <seconds>");
                }
            }
        }
        else if (splitList[0] == "warmshaders")
        {
            Shader.WarmupAllShaders();
        }
        else if (splitList[0] == "chatspambudget")
        {
            try
            {
                // Float parse of the first argument; a missing or non-numeric value logs an error
                // instead of a plain message.
                Singleton<GameManager>.Instance.ServerConfig.ChatSpamBudget = float.Parse(splitList[1]);
                Debug.Log(string.Format("Set chatspambudget to {0}", splitList[1]));
            }
            catch (Exception)
            {
                Debug.LogError("Error! Expected: chatspambudget <value>");
            }
        }
        else if (splitList[0] == "chatconnectionmessagesenabled")
        {
            try
            {
                // These two chat flags follow the exact-"1" rule; anything else turns the message
                // type off.
                Singleton<GameManager>.Instance.ServerConfig.ChatConnectionMessagesEnabled = splitList[1] == "1";
            }
            catch (Exception)
            {
                Debug.LogError("Error! Expected: chatconnectionmessagesenabled <value>");
            }
        } 
        else if (splitList[0] == "chatdeathmessagesenabled")
        {
            try
            {
                Singleton<GameManager>.Instance.ServerConfig.ChatDeathMessagesEnabled = splitList[1] == "1";
            }
            catch (Exception)
            {
                Debug.LogError("Error! Expected: chatdeathmessagesenabled <value>");
            }
        } else if (splitList[0] == "mute")
        {
            try
            {
                // The server check runs inside the try, so a client gets the error and returns
                // before any argument is read.
                if (!Network.isServer)
                {
                    Debug.LogError("Must be executed on the server!");
                    return;
                }
                // Arguments are a 64-bit Steam id and a duration as a float, passed as-is to the
                // chat manager.
                ulong id = ulong.Parse(splitList[1]);
                float timer = float.Parse(splitList[2]);
                Singleton<ChatManagerServer>.Instance.Mute(id, timer);
            }
            catch (Exception)
            {
                Debug.LogError("Error! Expected: mute <steamID64> <seconds>");
            }
        }
        else if (splitList[0] == "unmute")
        {
            try
            {
                if (!Network.isServer)
                {
                    Debug.LogError("Must be executed on the server!");
                    return;
                }
                // Only the Steam id is read for unmuting.
                ulong id = ulong.Parse(splitList[1]);
                Singleton<ChatManagerServer>.Instance.Unmute(id);
            }
            catch (Exception)
            {
                Debug.LogError("Error! Expected: mute <steamID64> <seconds>");
            }
        } else if (splitList[0] == "dumpview")
        {
            try
            {
                // After printing the format, the exception is rethrown, so it also reaches the
                // ExecuteCommand handler or the RCON catch.
                var subId = int.Parse(splitList[1]);
                HNetworkManager.Instance.Logger.DumpView(subId);
            }
            catch (Exception)
            {
                Debug.Log("Format: dumpview <viewsubid>");
                throw;
            }
        } else if (splitList[0] == "g" && splitList[1] == "all")
        {
            var gim = FindObjectOfType<GlobalItemManager>();
            var max = gim.MaxStaticItemId();
            for (int i = 1; i <= max; i++)
            {
                var item = gim.GetItem(i);
                if (item == null)
                    continue;
                gim.GiveItemClient(i, (item as IItem).MaxStackSize);
            }
        }
        else if (splitList[0] == "g")
        {
            // Item giving requires a client connected to a server.
            if (Singleton<GameManager>.Instance.GameState != EGameState.ClientReady)
            {
                Debug.Log("Must be client connected to a server.");
                return;
            }

            try
            {
                // The count is parsed first, so a missing count fails even for a valid item id.
                var count = int.Parse(splitList[2]);

                int itemId;
                // A numeric first argument is treated as an item id; otherwise every item whose
                // lower-cased name key contains the text is given, so "g wood 10" can give several
                // matching items.
                if (int.TryParse(splitList[1], out itemId))
                {
                    FindObjectOfType<GlobalItemManager>().GiveItemClient(itemId, count);
                }
                else
                {
                    var availableItems = Singleton<GlobalItemManager>.Instance.GetItems().Where(x => x.Value.GetNameKey().ToLower().Contains(splitList[1]) && x.Value != null).ToList();
                    foreach (var item in availableItems)
                    {
                        FindObjectOfType<GlobalItemManager>().GiveItemClient(item.Key, count);
                    }

                    if(availableItems.Count == 0)
                    {
                        Debug.Log("No items found under the name " + splitList[1]);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("Invalid format. Expceted: give <itemid / itemname> <count>");
                Debug.Log(e.Message);
            }

        } else if (splitList[0] == "unloadassets")
        {
            Resources.UnloadUnusedAssets();
            // GC.GetTotalMemory reports bytes; integer division by 1024 twice gives whole
            // megabytes, e.g. 52428800 bytes prints "50mb".
            var mem = GC.GetTotalMemory(false);
            Debug.Log("Unloaded assets, current Mono memory allocated: " + (mem / 1024 / 1024) + "mb");
        } 
        else if (splitList[0] == "queryport")
        {
            if (splitList.Length == 1)
            {
                Debug.Log("queryport = " + Singleton<GameManager>.Instance.ServerConfig.MasterServerPort);
            }
            else
            {
                try
                {
                    int newVal = int.Parse(splitList[1]);
                    Singleton<GameManager>.Instance.ServerConfig.MasterServerPort = newVal;
                }
                catch
                {
                    Debug.Log("format: queryport <port>");
                }
            }
        }
        else if (splitList[0] == "enforceeac")
        {
            if (splitList.Length == 1)
            {
                Debug.Log("enforceeac = " + Singleton<GameManager>.Instance.ServerConfig.EnforceEac);
            }
            else
            {
                try
                {
                    // Unlike most flags here, both "1" and "true" enable this setting.
                    Singleton<GameManager>.Instance.ServerConfig.EnforceEac = splitList[1] == "1" || splitList[1] == "true";
                }
                catch
                {
                    Debug.Log("format: enforceeac <0/1>");
                }
            }
        } 
        else if (splitList[0] == "deferredspawnframebudget")
        {
            if (splitList.Length == 1)
            {
                Debug.Log("deferredspawnframebudget = " + Singleton<GameManager>.Instance.ServerConfig.DeferredSpawnFrameBudget);
            }
            else
            {
                try
                {
                    int newVal = int.Parse(splitList[1]);
                    // The budget is clamped to 1..100; e.g. 0 is stored as 1 and 250 as 100.
                    Singleton<GameManager>.Instance.ServerConfig.DeferredSpawnFrameBudget = Mathf.Clamp(newVal, 1, 100);
                }
                catch
                {
                    Debug.Log("format: deferredspawnframebudget <budget>");
                }
            }
        } else if (splitList[0] == "loadbalancerframebudget")
        {
            if (splitList.Length == 1)
            {
                Debug.Log("loadbalancerframebudget = " + Singleton<GameManager>.Instance.ServerConfig.FrameBudget);
            }
            else
            {
                try
                {
                    int newVal = int.Parse(splitList[1]);
                    // The budget is clamped to 50..500; e.g. 20 is stored as 50.
                    Singleton<GameManager>.Instance.ServerConfig.FrameBudget = Mathf.Clamp(newVal, 50, 500);
                }
                catch
                {
                    Debug.Log("format: loadbalancerframebudget <budget>");
                }
            }
        }
        else if (splitList[0] == "itemlist")
        {

            // Lists items of a connected client only; entries are ordered by ItemId and optionally
            // filtered by a lower-case name fragment.
            if (Singleton<GameManager>.Instance.GameState != EGameState.ClientReady)
            {
                Debug.Log("Must be client connected to a server.");
                return;
            }

            var availableItems = Singleton<GlobalItemManager>.Instance.GetItems();
            var itemNames = availableItems.Values.OrderBy(x => x.ItemId).ToList();

            if (splitList.Length > 1)
            {
                itemNames = itemNames.Where(x => x.GetNameKey().ToLower().Contains(splitList[1])).ToList();
            }
            var sb = new StringBuilder();
            foreach (var item in itemNames)
            {
                // Unique items are left out of the listing.
                if (item.IsUnique())
                    continue;
                sb.Append(string.Format("{0} : {1}\n", item.ItemId, LocalizationUtilities.CleanUp(item.GetNameKey())));
            }

            Debug.Log(sb.ToString());
        } 
        else if (splitList[0] == "refreshai")
        {
            GameManager.Instance.RefreshAIClient();
        }
        else if (splitList[0] == "maxplayers")
        {
            try
            {
                var newMax = int.Parse(splitList[1]);

                // While hosting, the new maximum may not exceed the running network's connection
                // limit. The stored value is capped at 60, e.g. 100 is stored as 60, and the
                // config is invalidated afterwards.
                if(GameManager.Instance.GameState == EGameState.Hosting)
                {
                    if(Network.maxConnections < newMax)
                    {
                        Debug.Log("Can't increase max players while a server is running");
                        return;
                    }
                }

                GameManager.Instance.ServerConfig.MaxPlayers = Math.Min(60, newMax);
                GameManager.Instance.InvalidateServerConfig();
            }
            catch (Exception)
            {
                // Rethrowing after the message hands the exception to the outer catch, which logs
                // its details.
                Debug.Log("Inavlid format");
                throw;
            }
        }
        else if (splitList[0] == "servername")
        {
            try
            {
                // With no argument the current name is printed and nothing changes.
                if (splitList.Length == 1)
                {
                    Debug.Log("Server name: " + GameManager.Instance.ServerConfig.GameName);
                    return;
                }

                // Substring(11) skips "servername " (10 letters plus a space) and keeps the rest
                // of the original text, spaces and case included, as the new name.
                GameManager.Instance.ServerConfig.GameName = pCommand.Substring(11);
                GameManager.Instance.InvalidateServerConfig();
            }
            catch (Exception)
            {
                Debug.Log("Inavlid format");
                throw;
            }
        }
        else if (splitList[0] == "targetfps")
        {
            try
            {
                // Query-or-set: the bare command prints the target frame rate; with an argument it
                // stores the parsed value and invalidates the config.
                if (splitList.Length == 1)
                {
                    Debug.Log("Target fps: " + GameManager.Instance.ServerConfig.TargetFPS);
                    return;
                }else
                {
                    Singleton<GameManager>.Instance.ServerConfig.TargetFPS = int.Parse(splitList[1]);
                    Singleton<GameManager>.Instance.InvalidateServerConfig();
                }
            }
            catch (Exception)
            {
                Debug.Log("Inavlid format");
                throw;
            }
        }
        else if (splitList[0] == "quit")
        {
            // The bare command quits with 0; one argument is parsed as the integer passed to Quit;
            // more arguments do nothing.
            if (splitList.Length == 1)
            {
                GameManager.Instance.Quit(0);
            }
            else if (splitList.Length == 2)
            {
                Singleton<GameManager>.Instance.Quit(int.Parse(splitList[1]));
            }
        }
        else if (splitList[0] == "cancelquit")
        {
            GameManager.Instance.CancelQuit();
        } else if (splitList[0] == "creativemode")
        {
            try
            {
                // 0 turns creative mode off and any other integer turns it on.
                int newMode = int.Parse(splitList[1]);
                if (newMode == 0)
                {
                    ConstructionItem.CreativeMode = false;
                }
                else
                {
                    ConstructionItem.CreativeMode = true;
                }
            }
            catch (Exception)
            {
                Debug.Log("creativemode <1/0>");
            }
        }
        else if (splitList[0] == "dumpbiome")
        {
            // Client only. Samples biome data at the focused player's horizontal position and logs
            // each biome with its weight.
            if (Network.isClient)
            {
                var player = Singleton<GameManager>.Instance.FocusedPlayer;
                if (player)
                {
                    var cell = new BiomeCellData();
                    BiomeManager.SceneInstance.FillGenerateBiomeData(player.transform.position.xz(), cell);
                    for (int i = 0; i < cell.Biome.Length; i++)
                    {
                        Debug.Log(string.Format("Biome: {0}\tWeight: {1}", (EBiomePreset)cell.Biome[i], cell.Weights[i]));
                    }
                }
            }
        }
        else if (splitList[0] == "serverstatus")
        {
            if (Singleton<GameManager>.Instance.GameState != EGameState.ClientReady)
            {
                Debug.Log("Not connected to a server");
                return;
            }
            // The status request is sent to the server as an RPC; any answer comes back through
            // the network, not from this call.
            Singleton<GameManager>.Instance.RPC("GetServerStatus", RPCMode.Server);
        }
        else if (splitList[0] == "playerid")
        {
            Debug.Log(Singleton<GameManager>.Instance.LocalIdentifier.ToString());
        }
        else if (splitList[0] == "rcon")
        {
            if (Singleton<GameManager>.Instance.GameState != EGameState.ClientReady)
            {
                Debug.Log("Must be connect to a server");
                return;
            }

            // Strips the command word and one space, e.g. "rcon ban 123" sends "ban 123"; the
            // server's RCON method runs it and replies through AppendServerLog.
            RPC("RCON", RPCMode.Server, pCommand.Substring(splitList[0].Length + 1));

        }
        else if (splitList[0] == "kick")
        {
            // Kicking requires hosting. The reason starts after the first two tokens and two
            // separating spaces, e.g. "kick 7656 spamming chat" gives "spamming chat".
            if (Singleton<GameManager>.Instance.GameState != EGameState.Hosting)
            {
                Debug.Log("Must be executed on the server");
                return;
            }
            if (splitList.Length == 1)
            {
                Debug.Log("kick <start of playerid> <reason>");
            }

            if (splitList.Length == 2)
            {
                Debug.Log("Must supply a reason");
            }
            try
            {
                Singleton<GameManager>.Instance.KickPlayer(splitList[1], pCommand.Substring(splitList[0].Length + splitList[1].Length + 2));
            }
            catch (Exception)
            {
                Debug.LogError("Parse failed! Expected format is:\nkickplayer <statusindex> <reason>");
            }
        }
        else if (splitList[0] == "changelevel")
        {
            // Changing level is allowed for a connected client or a host; the map name keeps its
            // case.
            if (Singleton<GameManager>.Instance.GameState != EGameState.ClientReady && Singleton<GameManager>.Instance.GameState != EGameState.Hosting)
            {
                Debug.Log("Not connected to a server");
                return;
            }
            Singleton<GameManager>.Instance.ChangeLevel(splitListCase[1]);
        }
        else if (splitList[0] == "teleport")
        {
            if (Singleton<GameManager>.Instance.GameState != EGameState.ClientReady && Singleton<GameManager>.Instance.GameState != EGameState.Hosting)
            {
                Debug.Log("Not connected to a server");
                return;
            }

            // Both player arguments are needed; they are sent lower-cased to the server's
            // TeleportPlayer RPC.
            if (splitList.Length < 3)
            {
                Debug.Log("invalid format: teleport <fromplayer> <toplayer>");
                return;
            }

            Singleton<GameManager>.Instance.RPC("TeleportPlayer", RPCMode.Server, splitList[1], splitList[2]);
        }
        else if (splitList[0] == "saveserver")
        {
            if (Singleton<GameManager>.Instance.GameState != EGameState.Hosting)
            {
                Debug.Log("Must be executed on the server");
                return;
            }
            // A given name keeps its case; without one the save is named "autosave_" plus the
            // current map. The save runs as a coroutine on this component.
            if (splitList.Length > 1)
            {
                StartCoroutine(Singleton<GameSerializer>.Instance.SaveServer(splitListCase[1], true));
            }
            else
            {
                StartCoroutine(Singleton<GameSerializer>.Instance.SaveServer("autosave_" + Singleton<GameManager>.Instance.ServerConfig.Map, true));
            }
        }
        else if (splitList[0] == "destroyall")
        {
            if (Singleton<GameManager>.Instance.GameState != EGameState.Hosting)
            {
                Debug.Log("Must be executed on the server");
                return;
            }

            if (splitList.Length != 2)
            {
                Debug.Log("Usage: destroyall <partialname>");
                return;
            }

            // Destroys every active, enabled NetworkView whose object name contains the text,
            // compared case-insensitively, through the network manager so the removal goes over
            // the network.
            var netObjs = FindObjectsOfType<NetworkView>();
            int dCount = 0;
            foreach (var netObj in netObjs)
            {
                if (netObj.isActiveAndEnabled && netObj.name.ToLower().Contains(splitList[1].ToLower()))
                {
                    HNetworkManager.Instance.NetDestroy(netObj);
                    dCount++;
                }
            }

            Debug.Log("Destroyed " + dCount + " objects");
        }
        else if (splitList[0] == "count")
        {
            if (Singleton<GameManager>.Instance.GameState != EGameState.Hosting)
            {
                Debug.Log("Must be executed on the server");
                return;
            }
            if (splitList.Length != 2)
            {
                Debug.Log("Usage: count <partialname>");
                return;
            }


            // Same case-insensitive name match as destroyall, but only counts the objects.
            var netObjs = FindObjectsOfType<NetworkView>();

            int dCount = 0;
            foreach (var netObj in netObjs)
            {
                if (netObj.isActiveAndEnabled && netObj.name.ToLower().Contains(splitList[1].ToLower()))
                {
                    dCount++;
                }
            }
       
            Debug.Log("Found " + dCount + " objects");
        }
        else if (splitList[0] == "kill")
        {
            if (Singleton<GameManager>.Instance.GameState != EGameState.ClientReady)
            {
                Debug.Log("Not connected to a server");
                return;
            }
            Singleton<GameManager>.Instance.KillPlayerClient();
        } else if (splitList[0] == "disableui")
        {
            try
            {
                // "1" hides the UI and anything else shows it; a missing argument is ignored
                // without a message.
                CanvasSettings.DisableUI = splitList[1] == "1";
            } catch (Exception)
            {

            }
        }
        else if (splitList[0] == "loadserver")
        {
            if (Singleton<GameManager>.Instance.GameState != EGameState.Hosting)
            {
                Debug.Log("Must be executed on a server");
                return;
            }

            // Loading is host only; the save name is taken from the case-preserving token.
            Singleton<GameManager>.Instance.LoadServer(splitListCase[1]);
        }
        else if (splitList[0] == "changename")
        {
            // Length 3 to 13 inclusive is accepted; a valid name is only sent while connected as a
            // client, otherwise nothing happens.
            if(splitList[1].Length <= 13 && splitList[1].Length >= 3)
            {
                if(Singleton<GameManager>.Instance.GameState == EGameState.ClientReady)
                {
                    Singleton<GameManager>.Instance.ChangeNameClient(splitList[1]);
                }
            } else
            {
                Debug.LogError("Names must be between 3 and 13 characters");
            }
        }
        else if (splitList[0] == "spawn")
        {
            // Passes the lower-cased prefab name to the network manager's client-side spawn.
            Singleton<HNetworkManager>.Instance.SpawnPrefabClient(splitList[1]);
        }
        else if (splitList[0] == "debug")
        {
            if (splitList.Length != 2)
            {
                Debug.Log("Invalid use of debug - format is `debug 1` or `debug 0`");
            }

            // Only "1" and "0" are accepted; anything else prints the usage text.
            switch (splitList[1])
            {
                case "1":
                    Singleton<InstantDebug>.Instance.SetEnabled(true);
                    break;
                case "0":
                    Singleton<InstantDebug>.Instance.SetEnabled(false);
                    break;
                default:
                    Debug.Log("Invalid use of debug - format is `debug 1` or `debug 0`");
                    break;
            }
        }
        else if (splitList[0] == "playerlootmode")
        {
            if (splitList.Length != 2)
            {
                Debug.Log("Usage: playerlootmode <modenumber>");
                Debug.Log("0: Drop nothing");
                Debug.Log("1: Drop backpack contents only");
                Debug.Log("2: Drop backpack + random items depending on infamy level");
                Debug.Log("3: Everything");
            }

            // Maps 0 to 4 onto the loot modes; the listing above shows 0 to 3, and 4 selects
            // DestroyAll.
            switch (splitList[1])
            {
                case "0":
                    Singleton<GameManager>.Instance.ServerConfig.PlayerLootMode = EServerPlayerLootMode.None;
                    break;
                case "1":
                    Singleton<GameManager>.Instance.ServerConfig.PlayerLootMode = EServerPlayerLootMode.BackpackOnly;
                    break;
                case "2":
                    Singleton<GameManager>.Instance.ServerConfig.PlayerLootMode = EServerPlayerLootMode.BackpackOnlyWithInfamy;
                    break;
                case "3":
                    Singleton<GameManager>.Instance.ServerConfig.PlayerLootMode = EServerPlayerLootMode.Everything;
                    break;
                case "4":
                    Singleton<GameManager>.Instance.ServerConfig.PlayerLootMode = EServerPlayerLootMode.DestroyAll;
                    break;
                default:
                    Debug.Log("Invalid use of playerlootmode - Usage: playerlootmode <modenumber>");
                    break;
            }
        } else if (splitList[0] == "deleteprefs")
        {
            PlayerPrefs.DeleteAll();
            Debug.Log("Deleted all player preferences.");
        } else if (splitList[0] == "deletepreference")
        {
            if(splitList.Length < 2)
            {
                Debug.LogError("Format Exception: expected deletepreference <key>");
                return;
            }

            // Rejoins the case-preserving tokens with single spaces so keys containing spaces can
            // be deleted, e.g. "deletepreference My Key" removes "My Key".
            StringBuilder builder = new StringBuilder(splitListCase[1]);
            for(int i = 2; i < splitListCase.Length; i++)
            {
                builder.Append(" ");
                builder.Append(splitListCase[i]);
            }

            // The key is checked before deletion so a missing key reports an error instead of
            // silently doing nothing.
            if(!PlayerPrefs.HasKey(builder.ToString()))
            {
                Debug.LogError(string.Format("No key with name '{0}' found!", builder));
                return;
            }

            PlayerPrefs.DeleteKey(builder.ToString());
            Debug.Log(string.Format("Deleted key with name '{0}'", builder));
        }
        else if  (splitList[0] == "dumpleaks")
        {
            // Builds one report with three sections: tracked behaviour counts, network bit-stream
            // pool leaks and generic pool counts, each appended by its own manager.
            var dump = new System.Text.StringBuilder();

            dump.AppendLine("Ref tracked behaviors: ");
            foreach(var leaker in LeakTracker.RegisteredLeakers)
            {
                // Each leaker's value is an expression that is compiled and invoked here, so the
                // count is read at the moment of the dump.
                dump.AppendLine("\t" + leaker.Key + " : " + leaker.Value.Compile().Invoke());
            }

            dump.AppendLine("BitStream Counts: ");
            HNetworkManager.Instance.BitStreamPool.DumpStreamLeaks(dump);

            dump.AppendLine("Generic Pools: ");
            ClassInstancePool.Instance.DumpPoolCounts(dump);
            
            Debug.Log(dump.ToString());
        }
        else if (splitList[0] == "time")
        {
            // HasInstance is checked first so the command prints nothing when there is no
            // TimeManager.
            if (Singleton<TimeManager>.HasInstance())
            {
                Debug.Log(Singleton<TimeManager>.Instance.GetCurrentGameTime().ToString());
            }
        }
        else if (splitList[0] == "spawncooldown")
        {
            try
            {
                // The respawn cooldown speed and increment can only be changed while not hosting;
                // both arguments are required.
                if (Singleton<GameManager>.Instance.GameState != EGameState.Hosting)
                {
                    Singleton<GameManager>.Instance.ServerConfig.RespawnTimeCooldownSpeed = float.Parse(splitList[1]);
                    Singleton<GameManager>.Instance.ServerConfig.RespawnTimeCooldownIncrement = float.Parse(splitList[2]);
                } else
                {
                    Debug.LogError("Cannot change respawn vars while hosting, please restart your server with these in the autoexec.cfg");
                }
            }
            catch (Exception)
            {
                Debug.LogError("Error! Expected: spawncooldown <cooldown speed> <cooldown increment>");
            }
        }
        else if (splitList[0] == "lodbudget")
        {
            try
            {
                var newVal = int.Parse(splitList[1]);

                // Budgets below 10 are raised to 10; a missing focused player or LOD manager
                // throws and logs the error.
                if (newVal < 10)
                    newVal = 10;

                Singleton<GameManager>.Instance.FocusedPlayer.GetComponent<PlayerOwnerLODManager>().Budget = newVal;
            }
            catch (Exception)
            {
                Debug.LogError("Couldn't set LOD budget");
            }
        }
        else
        {
            // Any first word that matched none of the branches is reported with its lower-cased
            // text.
            Debug.Log("Unknown command: '" + splitList[0] + "'");
        }         
    }

    /// <summary>
    /// Adds one line to the console buffer and, during an RCON run, to the reply. A newline goes
    /// before each captured line except the line ".", e.g. "a" then "." capture as
    /// "\nSVR&gt;&gt;aSVR&gt;&gt;.".
    /// </summary>
    public void AppendLine(string pCommand)
    {
        var line = LogLines.GetForSave(_headLineIndex++);
        line.Data.Text = pCommand;
        if (_tempCapturing)
        {
            _tempCapture.Append(pCommand == "." ? string.Empty : "\n");
            _tempCapture.Append("SVR>>" + pCommand);
        }
    }

    /// <summary>
    /// Called on a client by the server's RCON reply; the server side ignores it, so it only
    /// appends on clients.
    /// </summary>
    [RPC]
	public void AppendServerLog(string log)
	{
		if (Network.isServer)
            return;

        AppendLine(log);
	}

    /// <summary>
    /// Server-side handler for the rcon command. Senders whose session is not admin are ignored
    /// without a reply.
    /// </summary>
    [RPC]
    public void RCON(string command, NetworkMessageInfo info)
    {
        var session = Singleton<GameManager>.Instance.GetSession(info.sender);
        if (!session.IsAdmin)
            return;

        // Logged before capture starts, so this line appears in the server's own console but not
        // in the reply.
        Debug.Log(string.Format("RCON EXECUTE {0}({1}): {2}", session.Name, session.SteamId, command));

        // The buffer is cleared and capture switched on before running, so the reply holds only
        // output from this command, gathered via the log callback and AppendLine.
        _tempCapture.Length = 0;
        _tempCapturing = true;
        try
        {
            // ExecuteCommandRaw is called directly so an exception can be caught here and added to
            // the reply instead of only being logged on the server.
            ExecuteCommandRaw(command);
        }
        catch(Exception e)
        {
            _tempCapture.AppendLine("Exception: " + e.Message);
        }
        // Capture is turned off before the reply is sent, so the RPC call and later logs are not
        // added to the buffer.
        _tempCapturing = false;

        RPC("AppendServerLog", info.sender, _tempCapture.ToString());
    }
}
