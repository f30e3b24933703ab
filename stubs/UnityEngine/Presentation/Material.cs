// Stand-in for UnityEngine.Material, Shader and MaterialPropertyBlock (Unity engine, absent here): named property values kept in memory; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    [System.Serializable]
    internal sealed class PropertyTable
    {
        private List<PropertyValue> _values = new List<PropertyValue>();

        private int IndexOf(int id)
        {
            return _values.FindIndex(v => v.Id == id);
        }

        public bool Has(string name) { return IndexOf(Shader.PropertyToID(name)) >= 0; }
        public void Set(string name, float number) { Set(Shader.PropertyToID(name), new PropertyValue { Number = number }); }
        public void Set(string name, Vector4 vector) { Set(Shader.PropertyToID(name), new PropertyValue { Vector = vector }); }
        public void Set(string name, Texture texture) { Set(Shader.PropertyToID(name), new PropertyValue { Texture = texture }); }
        public void Set(int id, float number) { Set(id, new PropertyValue { Number = number }); }
        public void Set(int id, Vector4 vector) { Set(id, new PropertyValue { Vector = vector }); }
        public void Set(int id, Texture texture) { Set(id, new PropertyValue { Texture = texture }); }

        private void Set(int id, PropertyValue value)
        {
            value.Id = id;
            int index = IndexOf(id);
            if (index >= 0)
            {
                _values[index] = value;
            }
            else
            {
                _values.Add(value);
            }
        }

        public PropertyValue Get(string name) { return Get(Shader.PropertyToID(name)); }

        public PropertyValue Get(int id)
        {
            int index = IndexOf(id);
            return index >= 0 ? _values[index] : default(PropertyValue);
        }

        public void CopyFrom(PropertyTable other)
        {
            foreach (PropertyValue value in other._values)
            {
                Set(value.Id, value);
            }
        }

        public void Clear() { _values.Clear(); }
    }

    internal struct PropertyValue
    {
        public int Id;
        public float Number;
        public Vector4 Vector;
        public Texture Texture;
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> Found = new Dictionary<string, Shader>();
        private static readonly PropertyTable Globals = new PropertyTable();
        private static readonly Dictionary<int, Matrix4x4> GlobalMatrices = new Dictionary<int, Matrix4x4>();

        /// <summary>
        /// Any name gets a shader here, made on first request and cached; Unity returns null when
        /// no shader with that name exists.
        /// </summary>
        public static Shader Find(string name)
        {
            lock (Found)
            {
                if (!Found.TryGetValue(name, out Shader shader))
                {
                    shader = new Shader { name = name };
                    Found[name] = shader;
                }
                return shader;
            }
        }

        public static int PropertyToID(string name)
        {
            lock (Ids)
            {
                if (!Ids.TryGetValue(name, out int id))
                {
                    id = Ids.Count + 1;
                    Ids[name] = id;
                }
                return id;
            }
        }

        public static void SetGlobalFloat(string name, float value) { Globals.Set(name, value); }
        public static void SetGlobalVector(string name, Vector4 value) { Globals.Set(name, value); }
        public static void SetGlobalMatrix(string name, Matrix4x4 value) { GlobalMatrices[PropertyToID(name)] = value; }
        /// <summary>
        /// This stub has an empty body, so nothing is compiled or prewarmed as it is in Unity.
        /// </summary>
        public static void WarmupAllShaders() { }
    }

    public class Material : Object
    {
        private PropertyTable _values = new PropertyTable();

        private Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }

        /// <summary>
        /// This is true here only for properties that have been set on this material; Unity reports
        /// the properties that the material's shader declares, whether or not they were set.
        /// </summary>
        public bool HasProperty(string name) { return _values.Has(name); }
        public void SetFloat(string name, float value) { _values.Set(name, value); }
        public void SetFloat(int nameID, float value) { _values.Set(nameID, value); }
        public float GetFloat(string name) { return _values.Get(name).Number; }
        public float GetFloat(int nameID) { return _values.Get(nameID).Number; }
        public void SetColor(string name, Color value) { _values.Set(name, (Vector4)value); }
        public void SetColor(int nameID, Color value) { _values.Set(nameID, (Vector4)value); }
        public Color GetColor(string name) { return _values.Get(name).Vector; }
        public Color GetColor(int nameID) { return _values.Get(nameID).Vector; }
        public void SetVector(string name, Vector4 value) { _values.Set(name, value); }
        public void SetVector(int nameID, Vector4 value) { _values.Set(nameID, value); }
        public Vector4 GetVector(string name) { return _values.Get(name).Vector; }
        public void SetTexture(string name, Texture value) { _values.Set(name, value); }
        public void SetTexture(int nameID, Texture value) { _values.Set(nameID, value); }
        public Texture GetTexture(string name) { return _values.Get(name).Texture; }

        public void CopyPropertiesFromMaterial(Material source)
        {
            shader = source.shader;
            _values.CopyFrom(source._values);
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly PropertyTable Values = new PropertyTable();

        public void SetFloat(string name, float value) { Values.Set(name, value); }
        public void SetFloat(int nameID, float value) { Values.Set(nameID, value); }
        public float GetFloat(string name) { return Values.Get(name).Number; }
        public void SetColor(string name, Color value) { Values.Set(name, (Vector4)value); }
        public void SetColor(int nameID, Color value) { Values.Set(nameID, (Vector4)value); }
        public Color GetColor(string name) { return Values.Get(name).Vector; }
        public void SetVector(string name, Vector4 value) { Values.Set(name, value); }
        public void SetVector(int nameID, Vector4 value) { Values.Set(nameID, value); }
        public Vector4 GetVector(string name) { return Values.Get(name).Vector; }
        public void SetTexture(string name, Texture value) { Values.Set(name, value); }
        public void SetTexture(int nameID, Texture value) { Values.Set(nameID, value); }
        public Texture GetTexture(string name) { return Values.Get(name).Texture; }
        public void Clear() { Values.Clear(); }
    }
}
