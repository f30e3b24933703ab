// Stand-in for Steamworks.NET Callback<T>/CallResult<T> and SteamAPI.RunCallbacks (Steam SDK wrapper, absent here): results are queued and delivered on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamAPI
    {
        private static readonly Queue<Action> Pending = new Queue<Action>();
        private static readonly Dictionary<ulong, object> CallResults = new Dictionary<ulong, object>();
        private static ulong _nextCall = 1;
        private static GameObject _pump;

        /// <summary>
        /// Always succeeds here, even with no Steam client running.
        /// </summary>
        public static bool Init()
        {
            return true;
        }

        public static void RunCallbacks()
        {
            int count = Pending.Count;
            for (int i = 0; i < count; i++)
            {
                Pending.Dequeue()();
            }
        }

        public static void Shutdown()
        {
        }

        internal static void Post(Action action)
        {
            Pending.Enqueue(action);
            if (_pump == null)
            {
                _pump = new GameObject("SteamCallbacks");
                UnityEngine.Object.DontDestroyOnLoad(_pump);
                // This object pumps the callbacks automatically each frame, whereas Steamworks.NET
                // delivers them only when the game calls RunCallbacks.
                _pump.AddComponent<SteamCallbackPump>();
            }
        }

        internal static SteamAPICall_t StoreResult(object result)
        {
            var call = new SteamAPICall_t(_nextCall++);
            CallResults[call.m_SteamAPICall] = result;
            return call;
        }

        internal static bool TakeResult(SteamAPICall_t call, out object result)
        {
            if (CallResults.TryGetValue(call.m_SteamAPICall, out result))
            {
                CallResults.Remove(call.m_SteamAPICall);
                return true;
            }
            return false;
        }
    }

    public sealed class SteamCallbackPump : MonoBehaviour
    {
        private void Update()
        {
            SteamAPI.RunCallbacks();
        }
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private static readonly List<Callback<T>> Registered = new List<Callback<T>>();
        private readonly DispatchDelegate _func;

        private Callback(DispatchDelegate func)
        {
            _func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            Registered.Add(callback);
            return callback;
        }

        public static Callback<T> CreateGameServer(DispatchDelegate func)
        {
            // Game server callbacks share the client queue here.
            return Create(func);
        }

        public void Unregister()
        {
            Registered.Remove(this);
        }

        internal static void Raise(T param)
        {
            SteamAPI.Post(() =>
            {
                foreach (var callback in Registered.ToArray())
                {
                    callback._func(param);
                }
            });
        }
    }

    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private readonly APIDispatchDelegate _func;

        private CallResult(APIDispatchDelegate func)
        {
            _func = func;
        }

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T>(func);
        }

        public void Set(SteamAPICall_t call, APIDispatchDelegate func = null)
        {
            var target = func ?? _func;
            object result;
            bool found = SteamAPI.TakeResult(call, out result) && result is T;
            SteamAPI.Post(() => target?.Invoke(found ? (T)result : default(T), !found));
        }
    }
}
