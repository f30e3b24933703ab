// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, TrailRenderer and Projector (Unity engine, absent here): hold their materials; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _sharedMaterials = new Material[0];
        private bool _instanced;
        private MaterialPropertyBlock _propertyBlock;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
            set
            {
                if (_sharedMaterials.Length == 0)
                {
                    _sharedMaterials = new Material[1];
                }
                _sharedMaterials[0] = value;
                _instanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_sharedMaterials.Clone(); }
            set { _sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); _instanced = false; }
        }

        public Material material
        {
            get
            {
                if (!_instanced && _sharedMaterials.Length > 0 && _sharedMaterials[0] != null)
                {
                    _sharedMaterials[0] = new Material(_sharedMaterials[0]) { name = _sharedMaterials[0].name + " (Instance)" };
                }
                _instanced = true;
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                _instanced = true;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            _propertyBlock = properties == null ? null : new MaterialPropertyBlock();
            _propertyBlock?.Values.CopyFrom(properties.Values);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (_propertyBlock != null)
            {
                dest.Values.CopyFrom(_propertyBlock.Values);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Returns the stored array itself, so writing into it changes the bones at once; Unity
        /// hands out a copy that must be assigned back.
        /// </summary>
        public Transform[] bones { get; set; } = new Transform[0];
    }

    public class TrailRenderer : Renderer
    {
    }

    public class Projector : Behaviour
    {
        public Material material { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }
}
