/*
 * Builds platform-specific file paths under the game's data folder: maps/<level>.<platform>.map
 * and mods/<name>.<platform>.mod.
 */
using System.IO;
using UnityEngine;

namespace Modding
{
    public static class ModUtilities
    {
        /// <summary>
        /// Maps the running player platform to the suffix used in bundle file names; any platform
        /// not listed gets win64.
        /// </summary>
        public static string GetPlatformString()
        {
            if (Application.platform == RuntimePlatform.WindowsPlayer)
                return "win64";
            if (Application.platform == RuntimePlatform.OSXPlayer)
                return "osx64";
            if (Application.platform == RuntimePlatform.LinuxPlayer)
                return "linux";
            // Inspector defaults to windows atm.
            return "win64";
        }

        public static string GetMapPath(string levelName)
        {
            return Application.dataPath + Path.DirectorySeparatorChar + "maps" + Path.DirectorySeparatorChar + levelName + "." + GetPlatformString() + ".map";
        }

        /// <summary>
        /// E.g. name foo on Linux gives &lt;data folder&gt;/mods/foo.linux.mod.
        /// </summary>
        public static string GetModPath(string modName)
        {
            return Application.dataPath + Path.DirectorySeparatorChar + "mods" + Path.DirectorySeparatorChar + modName + "." + GetPlatformString() + ".mod";
        }
    }
}
