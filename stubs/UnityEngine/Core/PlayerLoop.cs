// Stand-in for the Unity player loop (Unity engine, absent here): the scene's objects and one frame in Unity's order, steppable by tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private sealed class InvokeCall
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Time;
            public float Rate;
            public bool Cancelled;
        }

        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<InvokeCall> s_Invokes = new List<InvokeCall>();
        private static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
        private static volatile bool s_Quit;

        public static bool quitRequested
        {
            get { return s_Quit; }
        }

        internal static void RequestQuit()
        {
            s_Quit = true;
        }

        public static void Step()
        {
            Step(Time.fixedDeltaTime);
        }

        public static void Step(float deltaTime)
        {
            Time.s_FrameCount++;
            Time.s_DeltaTime = deltaTime;
            // Time advances by the whole given delta with no ceiling in this stub, unlike Unity,
            // which limits each frame's time step by Time.maximumDeltaTime. Only Run imitates that
            // limit, with its own fixed ceiling of one third of a second.
            Time.s_Time += Time.s_DeltaTime;
            RunStarts();
            while (Time.fixedDeltaTime > 0f && Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-6)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixedUpdate = true;
                try
                {
                    RunStarts();
                    RunMessage(b => b.m_FixedUpdate);
                    Rigidbody.Simulate(Time.fixedDeltaTime);
                    PhysicsTriggers.Step();
                    ResumeCoroutines(WaitKind.FixedUpdate);
                }
                finally
                {
                    Time.s_InFixedUpdate = false;
                }
            }
            RunStarts();
            RunMessage(b => b.m_Update);
            ResumeCoroutines(WaitKind.NextFrame);
            RunInvokes();
            RunMessage(b => b.m_LateUpdate);
            ResumeCoroutines(WaitKind.EndOfFrame);
            RunDestroys();
            Compact();
        }

        public static void Run()
        {
            var clock = Stopwatch.StartNew();
            double last = -1.0 / 60;
            while (!s_Quit)
            {
                double period = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
                double now = clock.Elapsed.TotalSeconds;
                Step((float)Math.Min(now - last, 1.0 / 3));
                last = now;
                double wait = now + period - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (!b.m_Destroyed)
                {
                    Messages.Call(b, "OnApplicationQuit");
                }
            }
            DestroyAll();
        }

        public static void Reset()
        {
            DestroyAll();
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_StartQueue.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_PendingDestroy.Clear();
            s_Quit = false;
            Time.Reset();
            Resources.ClearCache();
            SceneManagement.SceneManager.Reset();
        }

        private static void DestroyAll()
        {
            for (int i = s_Objects.Count - 1; i >= 0; i--)
            {
                GameObject go = s_Objects[i];
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
                {
                    DestroyNow(go);
                }
            }
        }

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
        }

        internal static void Register(MonoBehaviour b)
        {
            s_Behaviours.Add(b);
            b.m_Update = Messages.Action(b, "Update");
            b.m_FixedUpdate = Messages.Action(b, "FixedUpdate");
            b.m_LateUpdate = Messages.Action(b, "LateUpdate");
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            for (int i = 0; i < s_Objects.Count; i++)
            {
                GameObject go = s_Objects[i];
                if (!go.m_Destroyed && go.activeInHierarchy)
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<GameObject> RootObjects()
        {
            for (int i = 0; i < s_Objects.Count; i++)
            {
                GameObject go = s_Objects[i];
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<Object> FindLive(Type type)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                    {
                        yield return c;
                    }
                }
            }
        }

        internal static void Activate(Component component)
        {
            var b = component as MonoBehaviour;
            if (b == null || b.m_Destroyed)
            {
                return;
            }
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Messages.Call(b, "Awake");
            }
            if (b.m_Enabled && !b.m_EnableCalled && !b.m_Destroyed && b.m_GameObject.IsLive)
            {
                b.m_EnableCalled = true;
                Messages.Call(b, "OnEnable");
                if (!b.m_Started)
                {
                    s_StartQueue.Add(b);
                }
            }
        }

        internal static void Deactivate(MonoBehaviour b)
        {
            if (b.m_EnableCalled)
            {
                b.m_EnableCalled = false;
                Messages.Call(b, "OnDisable");
            }
        }

        internal static void ActivateTree(GameObject go)
        {
            if (!go.IsLive)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                Activate(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                ActivateTree(child.m_GameObject);
            }
        }

        internal static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    Deactivate(b);
                    b.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    DeactivateTree(child.m_GameObject);
                }
            }
        }

        private static void RunStarts()
        {
            for (int i = 0; i < s_StartQueue.Count; i++)
            {
                MonoBehaviour b = s_StartQueue[i];
                if (b.m_Started || !b.m_EnableCalled || b.m_Destroyed)
                {
                    continue;
                }
                b.m_Started = true;
                if (Messages.Call(b, "Start") is IEnumerator routine)
                {
                    StartCoroutine(b, routine, "Start");
                }
            }
            s_StartQueue.Clear();
        }

        private static void RunMessage(Func<MonoBehaviour, Action> select)
        {
            int count = s_Behaviours.Count;
            // Messages go out in the order the behaviours were registered, a fixed order in this
            // stub, unlike Unity, which keeps no fixed order between scripts unless a script
            // execution order is set.
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour b = s_Behaviours[i];
                if (b.m_Destroyed || !b.m_EnableCalled || !b.m_Started)
                {
                    continue;
                }
                Action message = select(b);
                if (message == null)
                {
                    continue;
                }
                try
                {
                    message();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, b);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.m_GameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            owner.m_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            c.m_Done = true;
            c.m_Owner.m_Coroutines.Remove(c);
        }

        private static void Finish(Coroutine c)
        {
            StopCoroutine(c);
            if (c.m_Waiters != null)
            {
                foreach (Coroutine waiter in c.m_Waiters)
                {
                    if (!waiter.m_Done)
                    {
                        Advance(waiter);
                    }
                }
            }
        }

        private static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0)
                {
                    Finish(c);
                    return;
                }
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.m_Owner);
                    StopCoroutine(c);
                    return;
                }
                if (c.m_Done)
                {
                    return;
                }
                if (!more)
                {
                    c.m_Stack.Pop();
                    continue;
                }
                object current = top.Current;
                c.m_WaitFrame = Time.s_FrameCount;
                switch (current)
                {
                    case IEnumerator nested:
                        c.m_Stack.Push(nested);
                        continue;
                    case Coroutine other when !other.m_Done:
                        c.m_WaitKind = WaitKind.Coroutine;
                        (other.m_Waiters ??= new List<Coroutine>()).Add(c);
                        return;
                    case WaitForSeconds wait:
                        c.m_WaitKind = WaitKind.Seconds;
                        c.m_WaitUntil = Time.s_Time + wait.m_Seconds;
                        return;
                    case WaitForFixedUpdate _:
                        c.m_WaitKind = WaitKind.FixedUpdate;
                        return;
                    case WaitForEndOfFrame _:
                        c.m_WaitKind = WaitKind.EndOfFrame;
                        return;
                    default:
                        c.m_WaitKind = WaitKind.NextFrame;
                        return;
                }
            }
        }

        private static void ResumeCoroutines(WaitKind phase)
        {
            int count = s_Coroutines.Count;
            for (int i = 0; i < count; i++)
            {
                Coroutine c = s_Coroutines[i];
                if (c.m_Done)
                {
                    continue;
                }
                if (c.m_Owner.m_Destroyed)
                {
                    StopCoroutine(c);
                    continue;
                }
                bool ready;
                switch (c.m_WaitKind)
                {
                    case WaitKind.NextFrame:
                        ready = phase == WaitKind.NextFrame && Time.s_FrameCount > c.m_WaitFrame;
                        break;
                    case WaitKind.Seconds:
                        ready = phase == WaitKind.NextFrame && Time.s_FrameCount > c.m_WaitFrame && Time.s_Time >= c.m_WaitUntil - 1e-6;
                        break;
                    default:
                        ready = phase == c.m_WaitKind;
                        break;
                }
                if (ready)
                {
                    Advance(c);
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Invokes.Add(new InvokeCall { Owner = owner, Method = method, Time = Time.s_Time + time, Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (InvokeCall call in s_Invokes)
            {
                if (call.Owner == owner && (method == null || call.Method == method))
                {
                    call.Cancelled = true;
                }
            }
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Exists(call => !call.Cancelled && call.Owner == owner && call.Method == method);
        }

        private static void RunInvokes()
        {
            int count = s_Invokes.Count;
            for (int i = 0; i < count; i++)
            {
                InvokeCall call = s_Invokes[i];
                for (int n = 0; n < 100 && !call.Cancelled && call.Time <= Time.s_Time + 1e-6; n++)
                {
                    if (call.Owner.m_Destroyed)
                    {
                        call.Cancelled = true;
                        break;
                    }
                    if (call.Rate > 0f)
                    {
                        call.Time += call.Rate;
                    }
                    else
                    {
                        call.Cancelled = true;
                    }
                    var method = Messages.Find(call.Owner.GetType(), call.Method, null);
                    if (method == null || method.GetParameters().Length != 0)
                    {
                        Debug.LogError("Trying to Invoke method: " + call.Owner.GetType().Name + "." + call.Method + " couldn't be called.");
                        call.Cancelled = true;
                        break;
                    }
                    Messages.Invoke(call.Owner, method, null);
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + delay));
        }

        private static void RunDestroys()
        {
            for (int round = 0; round < 10; round++)
            {
                var due = new List<Object>();
                s_PendingDestroy.RemoveAll(pair =>
                {
                    if (pair.Value <= Time.s_Time + 1e-6)
                    {
                        due.Add(pair.Key);
                        return true;
                    }
                    return pair.Key.m_Destroyed;
                });
                if (due.Count == 0)
                {
                    return;
                }
                foreach (Object obj in due)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed || obj is GameObject dying && dying.m_Destroying)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component component:
                    DestroyComponent(component);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour b)
            {
                Deactivate(b);
                b.StopAllCoroutines();
                if (b.m_Awoken && !b.m_GameObject.m_IsAsset)
                {
                    Messages.Call(b, "OnDestroy");
                }
            }
            component.m_Destroyed = true;
            component.m_GameObject.m_Components.Remove(component);
        }

        private static void DestroyGameObject(GameObject go)
        {
            var tree = new List<GameObject>();
            Collect(go.m_Transform, tree);
            if (go.IsLive)
            {
                DeactivateTree(go);
            }
            foreach (GameObject g in tree)
            {
                g.m_Destroying = true;
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour b)
                    {
                        b.StopAllCoroutines();
                        if (b.m_Awoken && !g.m_IsAsset)
                        {
                            Messages.Call(b, "OnDestroy");
                        }
                    }
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                }
                g.m_Destroyed = true;
            }
            Transform parent = go.m_Transform.m_Parent;
            if (parent != null)
            {
                parent.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
            }
        }

        private static void Collect(Transform t, List<GameObject> into)
        {
            into.Add(t.m_GameObject);
            foreach (Transform child in t.m_Children)
            {
                Collect(child, into);
            }
        }

        private static void Compact()
        {
            s_Objects.RemoveAll(go => go.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
            s_Invokes.RemoveAll(call => call.Cancelled);
        }
    }
}
