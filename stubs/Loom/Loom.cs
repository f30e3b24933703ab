// Stand-in for Loom (threading helper asset, absent here): runs actions on new threads and queues actions for the main thread, run by the Loom component's Update in the next frame.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// Queued actions run in the Update of the one Loom object that Initialize creates.
/// DispatchToMainThread does not call Initialize itself. With waitForExecution set, a call from
/// another thread blocks until the main thread has run the action. In safeMode, exceptions are
/// logged rather than rethrown.
/// </summary>
public class Loom : MonoBehaviour
{
    private static readonly Queue<Action> MainThreadQueue = new Queue<Action>();
    private static Loom _instance;
    private static int _mainThreadId = -1;

    public static void Initialize()
    {
        if (_instance != null)
        {
            return;
        }
        _mainThreadId = Thread.CurrentThread.ManagedThreadId;
        var go = new GameObject("Loom");
        DontDestroyOnLoad(go);
        _instance = go.AddComponent<Loom>();
    }

    public static Thread StartSingleThread(Action targetMethod, System.Threading.ThreadPriority priority = System.Threading.ThreadPriority.Normal, bool runInBackground = false)
    {
        Initialize();
        var thread = new Thread(() => targetMethod());
        thread.Priority = priority;
        thread.IsBackground = runInBackground;
        thread.Start();
        return thread;
    }

    public static void DispatchToMainThread(Action dispatchCall, bool waitForExecution = false, bool safeMode = true)
    {
        Action call = dispatchCall;
        if (safeMode)
        {
            call = () =>
            {
                try
                {
                    dispatchCall();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            };
        }
        if (waitForExecution && Thread.CurrentThread.ManagedThreadId == _mainThreadId)
        {
            call();
            return;
        }
        if (!waitForExecution)
        {
            lock (MainThreadQueue)
            {
                MainThreadQueue.Enqueue(call);
            }
            return;
        }
        using (var done = new ManualResetEventSlim(false))
        {
            lock (MainThreadQueue)
            {
                MainThreadQueue.Enqueue(() =>
                {
                    try
                    {
                        call();
                    }
                    finally
                    {
                        done.Set();
                    }
                });
            }
            done.Wait();
        }
    }

    private void Update()
    {
        Action[] calls;
        lock (MainThreadQueue)
        {
            calls = MainThreadQueue.ToArray();
            MainThreadQueue.Clear();
        }
        foreach (var call in calls)
        {
            call();
        }
    }
}
