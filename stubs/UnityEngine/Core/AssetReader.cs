// Stand-in for Unity's asset deserialisation (Unity engine, absent here): reads the plain text asset format described in README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal sealed class AssetReader
    {
        private sealed class Node
        {
            public string Key;
            public string Value = "";
            public bool Block;
            public int Line;
            public readonly List<Node> Children = new List<Node>();
        }

        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        private static int s_AssemblyCount;

        private readonly string m_File;
        private readonly Func<string, Type, Object> m_ResolveExternal;
        private readonly List<Action> m_Pending = new List<Action>();
        private readonly List<Object> m_Created = new List<Object>();

        private AssetReader(string file, Func<string, Type, Object> resolveExternal)
        {
            m_File = file;
            m_ResolveExternal = resolveExternal;
        }

        public static List<Object> Read(string text, string file, string defaultName, Func<string, Type, Object> resolveExternal, Action<List<Object>> onCreated)
        {
            var reader = new AssetReader(file, resolveExternal);
            var roots = new List<Object>();
            foreach (Node node in Parse(text))
            {
                Object root = reader.BuildRoot(node, defaultName);
                if (root != null)
                {
                    roots.Add(root);
                }
            }
            onCreated(roots);
            foreach (Action apply in reader.m_Pending)
            {
                apply();
            }
            // Unity also calls OnAfterDeserialize on nested plain serializable objects; this stub
            // calls it only on the assets and components it created here, and only after every
            // deferred member, references included, has been set.
            foreach (Object o in reader.m_Created)
            {
                (o as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                (o as ScriptableObject)?.Awaken();
            }
            return roots;
        }

        private Object BuildRoot(Node node, string defaultName)
        {
            if (node.Key == "GameObject")
            {
                var go = new GameObject(node.Value.Length > 0 ? node.Value : defaultName, true);
                BuildGameObject(go, node, go);
                return go;
            }
            if (node.Key == "Object")
            {
                string[] parts = node.Value.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                Object o = parts.Length > 0 ? CreateObject(parts[0], node) : null;
                if (o != null)
                {
                    o.name = parts.Length > 1 ? parts[1].Trim() : defaultName;
                    Defer(o, node.Children, null);
                }
                return o;
            }
            Warn(node, "expected 'GameObject <name>' or 'Object <Type> [<name>]'");
            return null;
        }

        private void BuildGameObject(GameObject go, Node node, GameObject root)
        {
            foreach (Node child in node.Children)
            {
                switch (child.Key)
                {
                    case "active":
                        go.m_ActiveSelf = ParseBool(child.Value);
                        break;
                    case "tag":
                        go.tag = child.Value;
                        break;
                    case "layer":
                        int layer;
                        go.layer = int.TryParse(child.Value, out layer) ? layer : LayerMask.NameToLayer(child.Value);
                        break;
                    case "GameObject":
                        var sub = new GameObject(child.Value, true);
                        sub.m_Transform.m_Parent = go.m_Transform;
                        go.m_Transform.m_Children.Add(sub.m_Transform);
                        BuildGameObject(sub, child, root);
                        break;
                    case "Component":
                        Type type = ResolveType(child.Value);
                        if (type == null || !typeof(Component).IsAssignableFrom(type))
                        {
                            Warn(child, "unknown component type " + child.Value);
                            break;
                        }
                        Component component = go.AddComponentRaw(type);
                        m_Created.Add(component);
                        Defer(component, child.Children, root);
                        break;
                    default:
                        Warn(child, "unknown GameObject entry " + child.Key);
                        break;
                }
            }
            foreach (Component component in go.m_Components.ToArray())
            {
                foreach (RequireComponent require in component.GetType().GetCustomAttributes(typeof(RequireComponent), true))
                {
                    foreach (Type needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                    {
                        if (needed != null && !needed.IsAbstract && go.GetComponent(needed) == null)
                        {
                            go.AddComponentRaw(needed);
                        }
                    }
                }
            }
        }

        private Object CreateObject(string typeName, Node node)
        {
            Type type = ResolveType(typeName);
            if (type == null || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
            {
                Warn(node, "unknown asset type " + typeName);
                return null;
            }
            var o = (Object)Activator.CreateInstance(type, true);
            SerializedDefaults.Fill(o);
            m_Created.Add(o);
            return o;
        }

        private void Defer(object target, List<Node> members, GameObject root)
        {
            m_Pending.Add(() =>
            {
                foreach (Node member in members)
                {
                    SetMember(target, member, root);
                }
            });
        }

        /// <summary>
        /// Unity's serialiser fills fields only, and of those only public ones or ones marked
        /// SerializeField; this stub sets any instance field, public or not, or else any property
        /// with a setter, searching from the object's own type down through its base types.
        /// </summary>
        private void SetMember(object target, Node node, GameObject root)
        {
            FieldInfo field = null;
            PropertyInfo property = null;
            for (Type t = target.GetType(); t != null && field == null && property == null; t = t.BaseType)
            {
                field = t.GetField(node.Key, Members);
                if (field == null)
                {
                    property = t.GetProperty(node.Key, Members);
                    if (property != null && property.GetSetMethod(true) == null)
                    {
                        property = null;
                    }
                }
            }
            if (field == null && property == null)
            {
                Warn(node, target.GetType().Name + " has no member " + node.Key);
                return;
            }
            try
            {
                object value = ParseValue(field != null ? field.FieldType : property.PropertyType, node, root);
                if (field != null)
                {
                    field.SetValue(target, value);
                }
                else
                {
                    property.SetValue(target, value);
                }
            }
            catch (Exception e) when (!(e is TargetInvocationException))
            {
                Warn(node, "bad value for " + node.Key + ": " + e.Message);
            }
        }

        private object ParseValue(Type type, Node node, GameObject root)
        {
            string v = node.Value;
            if (type == typeof(string))
            {
                return node.Block ? v : Unquote(v);
            }
            // Unity loads a list, array or plain serializable class field as an empty or default
            // instance, never null; this stub gives null for such a field when its value is null.
            if (v == "null" && !type.IsValueType)
            {
                return null;
            }
            // Unity does not serialise Nullable fields at all; this stub reads them, with null for
            // a null value.
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                return v == "null" ? null : ParseValue(underlying, node, root);
            }
            if (type == typeof(bool))
            {
                return ParseBool(v);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, v.Replace('|', ','), true);
            }
            if (type == typeof(char))
            {
                return Unquote(v)[0];
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(LayerMask))
            {
                int mask;
                return int.TryParse(v, out mask) ? mask : (LayerMask)LayerMask.GetMask(v.Split('|', ',').Select(s => s.Trim()).ToArray());
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return ParseReference(type, node, root);
            }
            Type element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null)
            {
                var items = new List<object>();
                foreach (Node item in Items(node))
                {
                    items.Add(ParseValue(element, item, root));
                }
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        array.SetValue(items[i], i);
                    }
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in items)
                {
                    list.Add(item);
                }
                return list;
            }
            if (v.Length > 0 && type.IsValueType)
            {
                return ParseNumbers(type, v);
            }
            object instance = Activator.CreateInstance(type, true);
            if (!type.IsValueType)
            {
                SerializedDefaults.Fill(instance);
            }
            // Unity stops nesting plain serializable classes at a depth of ten; this stub recurses
            // as deep as the text goes.
            foreach (Node member in node.Children)
            {
                SetMember(instance, member, root);
            }
            return instance;
        }

        private static IEnumerable<Node> Items(Node node)
        {
            string v = node.Value.Trim();
            if (v.StartsWith("[") && v.EndsWith("]"))
            {
                string inner = v.Substring(1, v.Length - 2).Trim();
                if (inner.Length == 0)
                {
                    yield break;
                }
                foreach (string part in inner.Split(','))
                {
                    yield return new Node { Key = "-", Value = part.Trim(), Line = node.Line };
                }
                yield break;
            }
            foreach (Node child in node.Children)
            {
                if (child.Key == "-")
                {
                    yield return child;
                }
            }
        }

        private static object ParseNumbers(Type type, string v)
        {
            float[] numbers = v.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            if (type == typeof(Bounds) && numbers.Length == 6)
            {
                return new Bounds(new Vector3(numbers[0], numbers[1], numbers[2]), new Vector3(numbers[3], numbers[4], numbers[5]));
            }
            foreach (ConstructorInfo ctor in type.GetConstructors())
            {
                ParameterInfo[] ps = ctor.GetParameters();
                if (ps.Length == numbers.Length && ps.All(p => p.ParameterType.IsPrimitive))
                {
                    return ctor.Invoke(ps.Select((p, i) => Convert.ChangeType(numbers[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
                }
            }
            throw new FormatException("no constructor of " + type.Name + " takes " + numbers.Length + " numbers");
        }

        /// <summary>
        /// Unity links references by file and object identifiers; this stub resolves them by a new
        /// instance, a path under the root GameObject, or an asset name.
        /// </summary>
        private object ParseReference(Type type, Node node, GameObject root)
        {
            string v = node.Value;
            Object result;
            if (v.StartsWith("new "))
            {
                result = CreateObject(v.Substring(4).Trim(), node);
                if (result != null)
                {
                    result.name = "";
                    foreach (Node member in node.Children)
                    {
                        SetMember(result, member, root);
                    }
                }
            }
            else if (v.StartsWith("@"))
            {
                string[] parts = v.Substring(1).Split(':');
                Transform t = root == null ? null : parts[0].Length == 0 || parts[0] == "." ? root.m_Transform : root.m_Transform.Find(parts[0]);
                if (t == null)
                {
                    Warn(node, "no object at " + v);
                    return null;
                }
                result = parts.Length > 1 ? t.m_GameObject.GetComponent(ResolveType(parts[1]) ?? typeof(void)) : t.m_GameObject;
            }
            else
            {
                result = m_ResolveExternal(v, type);
                if (result == null)
                {
                    Warn(node, "no asset " + v);
                    return null;
                }
            }
            if (result is GameObject go && typeof(Component).IsAssignableFrom(type))
            {
                result = go.GetComponent(type);
            }
            if (result != null && !type.IsInstanceOfType(result))
            {
                Warn(node, v + " is not a " + type.Name);
                return null;
            }
            return result;
        }

        private static bool ParseBool(string v)
        {
            return v == "1" || string.Equals(v, "true", StringComparison.OrdinalIgnoreCase);
        }

        private static string Unquote(string v)
        {
            if (v.Length < 2 || v[0] != '"' || v[v.Length - 1] != '"')
            {
                return v;
            }
            var result = new StringBuilder();
            for (int i = 1; i < v.Length - 1; i++)
            {
                char c = v[i];
                if (c == '\\' && i + 1 < v.Length - 1)
                {
                    c = v[++i];
                    c = c == 'n' ? '\n' : c == 't' ? '\t' : c == 'r' ? '\r' : c;
                }
                result.Append(c);
            }
            return result.ToString();
        }

        private void Warn(Node node, string message)
        {
            Debug.LogWarning(m_File + ":" + node.Line + ": " + message);
        }

        internal static Type ResolveType(string name)
        {
            lock (s_Types)
            {
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                if (assemblies.Length != s_AssemblyCount)
                {
                    if (!assemblies.Any(a => a.GetName().Name == "Assembly-CSharp"))
                    {
                        try
                        {
                            Assembly.Load("Assembly-CSharp");
                        }
                        catch (Exception)
                        {
                        }
                        assemblies = AppDomain.CurrentDomain.GetAssemblies();
                    }
                    s_Types.Clear();
                    s_AssemblyCount = assemblies.Length;
                }
                if (s_Types.TryGetValue(name, out Type cached))
                {
                    return cached;
                }
                List<Type> all = assemblies.SelectMany(TypesOf).ToList();
                Type found = all.FirstOrDefault(t => t.FullName == name);
                if (found == null)
                {
                    List<Type> named = all.Where(t => t.Name == name && !t.IsNested).ToList();
                    found = named.FirstOrDefault(t => t.Assembly.GetName().Name == "Assembly-CSharp") ?? named.FirstOrDefault();
                }
                s_Types[name] = found;
                return found;
            }
        }

        private static IEnumerable<Type> TypesOf(Assembly assembly)
        {
            if (assembly.IsDynamic)
            {
                return Array.Empty<Type>();
            }
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private static List<Node> Parse(string text)
        {
            var roots = new List<Node>();
            var stack = new List<KeyValuePair<int, Node>>();
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Replace("\t", "    ");
                string content = line.Trim();
                if (content.Length == 0 || content.StartsWith("#"))
                {
                    continue;
                }
                int indent = line.Length - line.TrimStart().Length;
                var node = new Node { Line = i + 1 };
                if (content == "-" || content.StartsWith("- "))
                {
                    node.Key = "-";
                    node.Value = content.Substring(1).Trim();
                }
                else
                {
                    int space = content.IndexOf(' ');
                    node.Key = space < 0 ? content : content.Substring(0, space);
                    node.Value = space < 0 ? "" : content.Substring(space + 1).Trim();
                }
                if (node.Value == "|")
                {
                    var block = new List<string>();
                    while (i + 1 < lines.Length)
                    {
                        string next = lines[i + 1].Replace("\t", "    ");
                        if (next.Trim().Length > 0 && next.Length - next.TrimStart().Length <= indent)
                        {
                            break;
                        }
                        block.Add(next);
                        i++;
                    }
                    while (block.Count > 0 && block[block.Count - 1].Trim().Length == 0)
                    {
                        block.RemoveAt(block.Count - 1);
                    }
                    int common = block.Where(l => l.Trim().Length > 0).Select(l => l.Length - l.TrimStart().Length).DefaultIfEmpty(0).Min();
                    node.Value = string.Join("\n", block.Select(l => l.Length >= common ? l.Substring(common) : "").Select(l => l.TrimEnd('\r')));
                    node.Block = true;
                }
                while (stack.Count > 0 && stack[stack.Count - 1].Key >= indent)
                {
                    stack.RemoveAt(stack.Count - 1);
                }
                (stack.Count > 0 ? stack[stack.Count - 1].Value.Children : roots).Add(node);
                stack.Add(new KeyValuePair<int, Node>(indent, node));
            }
            return roots;
        }
    }
}
