// Stand-in for UnityEngine.LayerMask (Unity engine, absent here): a bit mask of layers; the layer names are read from the game's data.
using System.IO;

namespace UnityEngine
{
    public struct LayerMask
    {
        // The project's layer table, the game's own: Data/settings/Layers.txt, a line a named layer (number, name).
        private static readonly string[] s_Names = ReadNames(Path.Combine(Application.dataPath, "settings", "Layers.txt"));

        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            return new LayerMask { m_Mask = intVal };
        }

        /// <summary>
        /// Names come only from the file read above; if it is missing, every entry stays empty, so
        /// this returns -1 for all names, even Unity's built-in ones such as Default.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < s_Names.Length; i++)
            {
                if (s_Names[i].Length > 0 && s_Names[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < s_Names.Length ? s_Names[layer] : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        private static string[] ReadNames(string file)
        {
            var names = new string[32];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = "";
            }
            foreach (string line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
            {
                int space = line.IndexOf(' ');
                if (space > 0 && int.TryParse(line.Substring(0, space), out int layer))
                {
                    names[layer] = line.Substring(space + 1).Trim();
                }
            }
            return names;
        }
    }
}
