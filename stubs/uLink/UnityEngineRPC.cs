// Stand-in for UnityEngine.RPC (Unity's legacy networking attribute, which uLink also honours): marks RPC methods in files that import only UnityEngine.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class RPC : Attribute
    {
    }
}
