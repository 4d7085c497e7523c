// Stand-in for the Unity engine: the player loop (lifecycle messages, frames, coroutines, Invoke, Destroy)
// and the few host-side calls that Unity has no name for. Engine is used only by the host and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Due;
            public double Rate; // < 0: one-shot Invoke
        }

        internal static readonly List<Transform> Roots = new List<Transform>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        internal static int Frame;
        internal static double Now;

        // Every exception passed to Debug.LogException (messages, coroutines, Invoke, UI listeners, ...).
        public static readonly List<Exception> LoggedExceptions = new List<Exception>();

        // One frame: pending Starts, Update in scene order, due Invokes, coroutines, then the Destroys of the frame.
        public static void RunFrame()
        {
            Frame++;
            // Game time moves a fixed 1/30 s per frame whatever the real time is (after frame 3,
            // Now is 0.1), while Unity's Time advances by the real time each frame took.
            Now = Frame / 30.0;
            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (Transform root in Roots.ToArray())
            {
                CollectLive(root, live);
            }
            foreach (MonoBehaviour mb in live)
            {
                if (mb.m_Live && !mb.m_Started && !mb.m_Destroyed)
                {
                    mb.m_Started = true;
                    Call(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in live)
            {
                if (mb.m_Live && mb.m_Started && !mb.m_Destroyed)
                {
                    // RunFrame sends only Start and Update; unlike Unity's player loop, it never
                    // calls FixedUpdate or LateUpdate.
                    Call(mb, "Update");
                }
            }
            RunInvokes();
            RunCoroutines();
            while (s_PendingDestroy.Count > 0)
            {
                Object[] batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in batch)
                {
                    DestroyImmediate(o);
                }
            }
            Input.EndFrame();
        }

        // True while a coroutine runs, a one-shot Invoke is due by the next frame, or a Destroy waits for the end of
        // the frame. (InvokeRepeating never ends, so it does not count.)
        public static bool HasPendingWork
        {
            get
            {
                foreach (Coroutine c in s_Coroutines)
                {
                    if (!c.m_Done && !c.m_Owner.m_Destroyed)
                    {
                        return true;
                    }
                }
                foreach (InvokeEntry e in s_Invokes)
                {
                    if (e.Rate < 0 && !e.Owner.m_Destroyed && e.Due <= Now + 1.0 / 30)
                    {
                        return true;
                    }
                }
                return s_PendingDestroy.Count > 0;
            }
        }

        // Destroys every scene object at once (inactive roots too), drops coroutines and invokes,
        // resets Time and Input and empties LoggedExceptions.
        public static void ClearScene()
        {
            foreach (Transform root in Roots.ToArray())
            {
                DestroyImmediate(root.m_GameObject);
            }
            Roots.Clear();
            s_PendingDestroy.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            Frame = 0;
            Now = 0;
            Input.Reset();
            LoggedExceptions.Clear();
        }

        public static void SetMousePosition(Vector3 position) => Input.s_MousePosition = position;

        // GetMouseButtonDown/Up are true during the next frame after the change.
        public static void SetMouseButton(int button, bool down)
        {
            if (Input.s_Held[button] != down)
            {
                Input.s_Held[button] = down;
                (down ? Input.s_Down : Input.s_Up)[button] = true;
            }
        }

        // Lasts for one frame.
        public static void SetScroll(Vector2 delta) => Input.s_Scroll = delta;

        public static void SetKey(KeyCode key, bool down) => _ = down ? Input.s_Keys.Add(key) : Input.s_Keys.Remove(key);

        static void CollectLive(Transform t, List<MonoBehaviour> list)
        {
            GameObject go = t.m_GameObject;
            if (!go.m_ActiveSelf)
            {
                return;
            }
            foreach (Component c in go.m_Components)
            {
                if (c is MonoBehaviour mb && mb.m_Live)
                {
                    list.Add(mb);
                }
            }
            foreach (Transform child in t.m_Children)
            {
                CollectLive(child, list);
            }
        }

        // Components of type T on objects active in the hierarchy, in scene order.
        internal static List<T> ActiveComponents<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (Transform root in Roots)
            {
                if (root.m_GameObject.m_ActiveSelf)
                {
                    list.AddRange(root.m_GameObject.GetComponentsInChildren<T>());
                }
            }
            return list;
        }

        // ---- messages ----

        // A parameterless instance method of that name, private or public, the most derived declaration.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                if (found != null)
                {
                    break;
                }
            }
            s_Methods[(type, name)] = found;
            return found;
        }

        internal static object SafeInvoke(MethodInfo method, object target)
        {
            try
            {
                return method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // Calls a Unity message if the behaviour has it; an IEnumerator result runs as a coroutine (IEnumerator Start()).
        internal static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m != null && SafeInvoke(m, mb) is IEnumerator routine)
            {
                StartCoroutine(mb, routine);
            }
        }

        // Brings the object's subtree in line with its activity: Awake once, OnEnable/OnDisable on change.
        internal static void Refresh(GameObject go)
        {
            if (go.m_Destroyed)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    RefreshBehaviour(mb);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    Refresh(child.m_GameObject);
                }
            }
        }

        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            GameObject go = mb.m_GameObject;
            if (mb.m_Destroyed || go == null)
            {
                return;
            }
            if (go.activeInHierarchy)
            {
                if (!mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    Call(mb, "Awake");
                }
                if (!mb.m_Live && mb.m_Enabled && !mb.m_Destroyed && go.activeInHierarchy)
                {
                    mb.m_Live = true;
                    Call(mb, "OnEnable");
                }
            }
            if (mb.m_Live && (!mb.m_Enabled || mb.m_Destroyed || !go.activeInHierarchy))
            {
                mb.m_Live = false;
                if (!go.activeInHierarchy)
                {
                    StopCoroutines(mb);
                }
                Call(mb, "OnDisable");
            }
        }

        // ---- destruction ----

        internal static void Destroy(Object obj)
        {
            if (Object.IsNull(obj) || obj.m_DestroyPending)
            {
                return;
            }
            obj.m_DestroyPending = true;
            s_PendingDestroy.Add(obj);
        }

        internal static void DestroyImmediate(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                Teardown(go);
                Transform t = go.m_Transform;
                (t.m_Parent != null ? t.m_Parent.m_Children : Roots).Remove(t);
            }
            else if (obj is Transform)
            {
                Debug.LogException(new InvalidOperationException("Destroying the transform component is not allowed."));
            }
            else if (obj is Component c)
            {
                Kill(c);
                c.m_GameObject?.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void Teardown(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components.ToArray())
            {
                Kill(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                Teardown(child.m_GameObject);
            }
        }

        static void Kill(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                bool wasLive = mb.m_Live;
                mb.m_Live = false;
                StopCoroutines(mb);
                s_Invokes.RemoveAll(e => e.Owner == mb);
                if (wasLive)
                {
                    Call(mb, "OnDisable");
                }
                if (mb.m_Awoken)
                {
                    Call(mb, "OnDestroy");
                }
            }
            c.m_Destroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogException(new ArgumentNullException(nameof(routine)));
                return null;
            }
            if (Object.IsNull(mb) || !mb.m_GameObject.activeInHierarchy)
            {
                Debug.LogException(new InvalidOperationException("Coroutine couldn't be started because the game object '" + mb?.name + "' is inactive!"));
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = mb, m_LastFrame = Frame };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, string methodName)
        {
            MethodInfo m = FindMethod(mb.GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogException(new MissingMethodException("Coroutine '" + methodName + "' couldn't be started: no such IEnumerator method on " + mb.GetType().Name + "."));
                return null;
            }
            return StartCoroutine(mb, (IEnumerator)SafeInvoke(m, mb));
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine c in s_Coroutines)
            {
                if (c.m_Owner == (object)mb)
                {
                    c.m_Done = true;
                }
            }
        }

        // Runs until the next suspending yield. A yielded IEnumerator runs as a nested coroutine;
        // a yielded Coroutine is waited for; anything else (null) waits one frame.
        static void Step(Coroutine co)
        {
            while (!co.m_Done && co.m_Stack.Count > 0)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    co.m_Done = true;
                    Debug.LogException(e);
                    return;
                }
                if (co.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                if (yielded is Coroutine other)
                {
                    if (other.m_Done)
                    {
                        continue;
                    }
                    co.m_WaitFor = other;
                }
                return;
            }
            co.m_Done = true;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done)
                {
                    continue;
                }
                if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.activeInHierarchy)
                {
                    co.m_Done = true;
                    continue;
                }
                if (co.m_LastFrame == Frame || (co.m_WaitFor != null && !co.m_WaitFor.m_Done))
                {
                    continue;
                }
                co.m_WaitFor = null;
                co.m_LastFrame = Frame;
                Step(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // ---- Invoke / InvokeRepeating (times in game time) ----

        internal static void AddInvoke(MonoBehaviour mb, string methodName, float delay, float rate)
        {
            if (FindMethod(mb.GetType(), methodName) == null)
            {
                Debug.LogException(new MissingMethodException("Trying to Invoke method: " + mb.GetType().Name + "." + methodName + " couldn't be called."));
                return;
            }
            s_Invokes.Add(new InvokeEntry { Owner = mb, Method = methodName, Due = Now + delay, Rate = rate < 0f ? -1.0 : rate });
        }

        // A due call on an object that is not active in the hierarchy is skipped (a one-shot one is dropped).
        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e) || e.Due > Now + 1e-6)
                {
                    continue;
                }
                if (e.Owner.m_Destroyed)
                {
                    s_Invokes.Remove(e);
                    continue;
                }
                if (e.Rate < 0)
                {
                    s_Invokes.Remove(e);
                }
                else
                {
                    e.Due = Math.Max(e.Due + e.Rate, Now + 1e-4);
                }
                if (e.Owner.m_GameObject.activeInHierarchy)
                {
                    Call(e.Owner, e.Method);
                }
            }
        }
    }
}
