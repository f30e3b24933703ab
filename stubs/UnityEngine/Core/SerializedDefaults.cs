// Stand-in for the Unity serializer's defaults (Unity engine, absent here): a new script instance gets non-null serialized fields, as in Unity.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedDefaults
    {
        public static void Fill(object target, int depth = 0)
        {
            if (depth > 7)
            {
                return;
            }
            for (Type type = target.GetType(); type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsNotSerialized || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
                    {
                        continue;
                    }
                    object current = field.GetValue(target);
                    if (current != null)
                    {
                        Type valueType = current.GetType();
                        // Only class values are filled further, so strings and lists inside a
                        // serializable struct field stay null here. Unity serializes such structs
                        // and fills those fields too.
                        if (valueType.IsClass && valueType.IsSerializable && valueType != typeof(string) && !valueType.IsArray && !(current is Object) && !(current is System.Collections.IList) && !(current is Delegate))
                        {
                            Fill(current, depth + 1);
                        }
                        continue;
                    }
                    object value = Create(field.FieldType, depth);
                    if (value != null)
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }

        private static object Create(Type type, int depth)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type.IsSerializable && !typeof(Object).IsAssignableFrom(type)
                && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                && (!type.IsGenericType || typeof(Events.UnityEventBase).IsAssignableFrom(type)))
            {
                object instance = Activator.CreateInstance(type, true);
                Fill(instance, depth + 1);
                return instance;
            }
            return null;
        }
    }
}
