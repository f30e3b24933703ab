// Stand-in for UnityEngine.PhysicMaterial (Unity engine, absent here): friction and bounce values, held only.
namespace UnityEngine
{
    public enum PhysicMaterialCombine
    {
        Average = 0,
        Minimum = 2,
        Multiply = 1,
        Maximum = 3
    }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
        public float bounciness { get; set; }
        public PhysicMaterialCombine frictionCombine { get; set; }
        public PhysicMaterialCombine bounceCombine { get; set; }

        public PhysicMaterial()
        {
        }

        public PhysicMaterial(string name)
        {
            this.name = name;
        }

        internal PhysicMaterial(PhysicMaterial source)
        {
            name = source.name + " (Instance)";
            dynamicFriction = source.dynamicFriction;
            staticFriction = source.staticFriction;
            bounciness = source.bounciness;
            frictionCombine = source.frictionCombine;
            bounceCombine = source.bounceCombine;
        }
    }
}
