// Stand-in for Unity's script message dispatch (Unity engine, absent here): finds message methods by name on any access level.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string, Type), MethodInfo> s_Cache = new Dictionary<(Type, string, Type), MethodInfo>();

        public static MethodInfo Find(Type type, string name, object arg)
        {
            Type argType = arg?.GetType();
            var key = (type, name, argType);
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(key, out MethodInfo cached))
                {
                    return cached;
                }
            }
            MethodInfo best = null;
            for (Type t = type; t != null && best == null; t = t.BaseType)
            {
                MethodInfo zero = null;
                MethodInfo one = null;
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.ContainsGenericParameters)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0)
                    {
                        zero = m;
                    }
                    else if (ps.Length == 1 && (argType == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsAssignableFrom(argType)))
                    {
                        one = m;
                    }
                }
                best = arg != null ? one ?? zero : zero ?? one;
            }
            lock (s_Cache)
            {
                s_Cache[key] = best;
            }
            return best;
        }

        public static object Call(object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, null);
            if (m == null || m.GetParameters().Length != 0)
            {
                return null;
            }
            return Invoke(target, m, null);
        }

        public static object Invoke(object target, MethodInfo m, object arg)
        {
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target as Object);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target as Object);
            }
            return null;
        }

        public static Action Action(object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, null);
            if (m == null || m.GetParameters().Length != 0 || m.ReturnType != typeof(void))
            {
                return null;
            }
            return (Action)m.CreateDelegate(typeof(Action), target);
        }

        public static bool Send(GameObject go, string name, object value)
        {
            if (!go.IsLive)
            {
                return false;
            }
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour && !c.m_Destroyed)
                {
                    MethodInfo m = Find(c.GetType(), name, value);
                    if (m != null)
                    {
                        received = true;
                        Invoke(c, m, value);
                    }
                }
            }
            return received;
        }
    }
}
