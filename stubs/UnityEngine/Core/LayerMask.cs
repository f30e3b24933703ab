// Stand-in for UnityEngine.LayerMask (Unity engine, absent here): a bit mask of layers with a fixed table of layer names.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] s_Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "Water Volume", "Water", "UI", "", "",
            "Players", "LocalPlayer", "Ragdolls", "Items", "Creatures", "Interactable", "Ghost", "Trees",
            "Rocks", "Resources", "Weather", "Foliage", "VehicleWheels", "Terrain", "Constructions", "Hitboxes",
            "Vehicles", "Triggers", "Explosions", "", "NoCollision", "Machines", "Projectiles", "Effects"
        };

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
    }
}
