// Stand-in for the game engine's player loop (not the real engine library): message dispatch by
// reflection, object lifetimes, coroutines, deferred destruction and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The engine's bookkeeping: every live object, the coroutines, pending destroys and the pending
    /// scene load. EngineHost drives it one frame at a time.
    /// </summary>
    internal static class EngineRuntime
    {
        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<Component> s_Components = new List<Component>();
        static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_MethodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static string s_PendingScene;
        internal static string s_ActiveScene = string.Empty;

        // ---- registration ----

        internal static void RegisterGameObject(GameObject go)
        {
            s_GameObjects.Add(go);
        }

        internal static void RegisterComponent(Component c)
        {
            s_Components.Add(c);
        }

        internal static void RegisterScriptableObject(ScriptableObject so)
        {
            s_ScriptableObjects.Add(so);
        }

        internal static IEnumerable<Object> FindLiveObjects(Type type, bool includeInactive)
        {
            foreach (Component c in s_Components.ToArray())
            {
                if (c.m_Destroyed || !type.IsInstanceOfType(c)) continue;
                if (!includeInactive && !c.m_GameObject.activeInHierarchy) continue;
                if (c is Behaviour b && !includeInactive && !b.m_Enabled) continue;
                yield return c;
            }
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (go.m_Destroyed || !type.IsInstanceOfType(go)) continue;
                if (!includeInactive && !go.activeInHierarchy) continue;
                yield return go;
            }
            foreach (ScriptableObject so in s_ScriptableObjects.ToArray())
            {
                if (!so.m_Destroyed && type.IsInstanceOfType(so)) yield return so;
            }
        }

        // ---- messages ----

        /// <summary>
        /// The most derived parameterless instance method with that name, declared between the
        /// runtime type and MonoBehaviour/ScriptableObject (private ones in base classes too).
        /// </summary>
        static MethodInfo FindMessage(Type type, string message)
        {
            Dictionary<string, MethodInfo> byName;
            if (!s_MethodCache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                s_MethodCache[type] = byName;
            }
            MethodInfo found;
            if (byName.TryGetValue(message, out found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethod(message, flags, null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            byName[message] = found;
            return found;
        }

        /// <summary>Calls the named message on a script; an exception is logged and the frame goes on.</summary>
        internal static void SendMessage(Object target, string message)
        {
            MethodInfo m = FindMessage(target.GetType(), message);
            if (m == null) return;
            try
            {
                object result = m.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                ReportException(e.InnerException ?? e);
            }
        }

        internal static void ReportException(Exception e)
        {
            EngineHost.Exceptions.Add(e);
            Debug.LogException(e);
        }

        // ---- activation ----

        /// <summary>Brings every component under go in line with its active state, parents first.</summary>
        internal static void RefreshHierarchy(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                RefreshComponent(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                RefreshHierarchy(child.gameObject);
            }
        }

        /// <summary>
        /// Awake once the object is active; OnEnable when it becomes active and enabled, OnDisable
        /// when it stops being so. An inactive object loses its coroutines.
        /// </summary>
        internal static void RefreshComponent(Component c)
        {
            Behaviour b = c as Behaviour;
            if ((object)b == null || b.m_Destroyed) return;
            GameObject go = b.m_GameObject;
            if (go.activeInHierarchy && !b.m_Awoken)
            {
                b.m_Awoken = true;
                SendMessage(b, "Awake");
            }
            if (b.m_Destroyed) return;
            bool live = b.m_Enabled && go.activeInHierarchy;
            if (live && !b.m_IsLive)
            {
                b.m_IsLive = true;
                b.OnEngineEnable();
                SendMessage(b, "OnEnable");
            }
            else if (!live && b.m_IsLive)
            {
                b.m_IsLive = false;
                b.OnEngineDisable();
                SendMessage(b, "OnDisable");
            }
            if (!go.activeInHierarchy && b is MonoBehaviour mb)
            {
                StopCoroutines(mb, null);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            s_Coroutines.Remove(c);
        }

        /// <summary>Stops the owner's coroutines running that routine, or all of them for null.</summary>
        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Owner == (object)owner && (routine == null || c.m_Routine == routine)) StopCoroutine(c);
            }
        }

        /// <summary>Runs the routine to its next yield and records what it waits for.</summary>
        static void Step(Coroutine c)
        {
            c.m_WaitingOn = null;
            c.m_Custom = null;
            c.m_Async = null;
            c.m_ResumeTime = double.NegativeInfinity;
            bool more;
            try
            {
                more = c.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                ReportException(e);
                more = false;
            }
            if (c.m_Done) return;
            if (!more)
            {
                Finish(c);
                return;
            }
            c.m_ResumeFrame = Time.s_FrameCount + 1;
            object y = c.m_Routine.Current;
            if (y is WaitForSeconds w)
            {
                c.m_ResumeTime = Time.s_Time + w.m_Seconds;
            }
            else if (y is Coroutine other)
            {
                if (!other.m_Done)
                {
                    c.m_WaitingOn = other;
                    other.m_Waiters.Add(c);
                }
            }
            else if (y is CustomYieldInstruction custom)
            {
                c.m_Custom = custom;
            }
            else if (y is AsyncOperation op)
            {
                c.m_Async = op;
            }
            else if (y is IEnumerator nested)
            {
                if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.activeInHierarchy) return;
                Coroutine child = StartCoroutine(c.m_Owner, nested);
                if (!child.m_Done && !c.m_Done)
                {
                    c.m_WaitingOn = child;
                    child.m_Waiters.Add(c);
                }
            }
        }

        /// <summary>Ends a coroutine and resumes the ones waiting for it at once.</summary>
        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            s_Coroutines.Remove(c);
            foreach (Coroutine w in c.m_Waiters.ToArray())
            {
                if (!w.m_Done && w.m_WaitingOn == c) Step(w);
            }
            c.m_Waiters.Clear();
        }

        static void RunDueCoroutines()
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done || c.m_WaitingOn != null) continue;
                if (Time.s_FrameCount < c.m_ResumeFrame) continue;
                if (Time.s_Time + 1e-6 < c.m_ResumeTime) continue;
                if (c.m_Custom != null && c.m_Custom.keepWaiting) continue;
                if (c.m_Async != null && !c.m_Async.isDone) continue;
                Step(c);
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (Object.IsNull(obj)) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed; destroy the game object instead.");
                return;
            }
            s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
        }

        static void ProcessDestroys()
        {
            while (true)
            {
                List<Object> due = new List<Object>();
                for (int i = 0; i < s_PendingDestroy.Count; i++)
                {
                    KeyValuePair<Object, double> p = s_PendingDestroy[i];
                    if (p.Value <= Time.s_Time + 1e-6 || p.Key.m_Destroyed)
                    {
                        due.Add(p.Key);
                        s_PendingDestroy.RemoveAt(i);
                        i--;
                    }
                }
                if (due.Count == 0) return;
                foreach (Object o in due) DestroyNow(o);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (o is Component c)
            {
                DestroyComponent(c);
            }
            else
            {
                SendMessage(o, "OnDisable");
                SendMessage(o, "OnDestroy");
                o.m_Destroyed = true;
                if (o is ScriptableObject so) s_ScriptableObjects.Remove(so);
            }
        }

        static void CollectHierarchy(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) CollectHierarchy(child.gameObject, list);
        }

        /// <summary>OnDisable and OnDestroy down the hierarchy, then the objects are gone.</summary>
        static void DestroyGameObject(GameObject root)
        {
            List<GameObject> all = new List<GameObject>();
            CollectHierarchy(root, all);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if ((object)b == null || b.m_Destroyed) continue;
                    if (b is MonoBehaviour mb) StopCoroutines(mb, null);
                    if (b.m_IsLive)
                    {
                        b.m_IsLive = false;
                        b.OnEngineDisable();
                        SendMessage(b, "OnDisable");
                    }
                }
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is Behaviour b && b.m_Awoken && !b.m_Destroyed) SendMessage(b, "OnDestroy");
                }
            }
            Transform parent = root.m_Transform.m_Parent;
            if ((object)parent != null) parent.m_Children.Remove(root.m_Transform);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb) StopCoroutines(mb, null);
                }
                go.m_Destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            Behaviour b = c as Behaviour;
            if ((object)b != null)
            {
                if (b is MonoBehaviour mb) StopCoroutines(mb, null);
                if (b.m_IsLive)
                {
                    b.m_IsLive = false;
                    b.OnEngineDisable();
                    SendMessage(b, "OnDisable");
                }
                if (b.m_Awoken) SendMessage(b, "OnDestroy");
            }
            c.m_Destroyed = true;
            c.m_GameObject.m_Components.Remove(c);
        }

        /// <summary>Removes destroyed objects from the bookkeeping lists.</summary>
        static void Sweep()
        {
            s_GameObjects.RemoveAll(g => g.m_Destroyed);
            s_Components.RemoveAll(c => c.m_Destroyed);
        }

        // ---- scenes ----

        internal static void RegisterScene(string name, Action build)
        {
            s_SceneBuilders[name] = build;
        }

        internal static void RequestSceneLoad(string name)
        {
            s_PendingScene = name;
        }

        /// <summary>Destroys every root object not kept with DontDestroyOnLoad, then builds the scene.</summary>
        static void LoadPendingScene()
        {
            string name = s_PendingScene;
            s_PendingScene = null;
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad)
                {
                    DestroyGameObject(go);
                }
            }
            Sweep();
            s_ActiveScene = name;
            Action build;
            // The new scene's contents come only from a builder the host registered under that
            // name, not from scene assets as in Unity.
            if (s_SceneBuilders.TryGetValue(name, out build))
            {
                try
                {
                    build();
                }
                catch (Exception e)
                {
                    ReportException(e);
                }
            }
            else
            {
                // A scene with no builder still loses its old root objects here, and the active
                // scene name still changes; Unity instead logs an error for a scene it cannot load
                // and leaves the current scene as it was.
                Debug.Log("Scene '" + name + "' has no registered builder; only the active scene name changed.");
            }
        }

        // ---- the frame ----

        /// <summary>
        /// One frame: Start for scripts not started, Update, due coroutines, audio, web requests,
        /// layout, then end-of-frame destroys and a pending scene load.
        /// </summary>
        internal static void RunFrame(float frameTime)
        {
            Time.s_FrameCount++;
            Time.s_Time += frameTime;
            Time.s_DeltaTime = frameTime;

            Component[] snapshot = s_Components.ToArray();
            foreach (Component c in snapshot)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || mb.m_Destroyed || !mb.m_IsLive || mb.m_Started) continue;
                mb.m_Started = true;
                SendMessage(mb, "Start");
            }
            foreach (Component c in snapshot)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || mb.m_Destroyed || !mb.m_IsLive || !mb.m_Started) continue;
                SendMessage(mb, "Update");
            }

            // This stub never sends FixedUpdate or LateUpdate. Unity calls FixedUpdate on its
            // fixed timestep, and calls LateUpdate each frame after Update and the coroutines.
            RunDueCoroutines();

            foreach (Component c in s_Components.ToArray())
            {
                if (c is AudioSource a && !a.m_Destroyed && a.isActiveAndEnabled) a.Advance(frameTime);
            }

            Networking.UnityWebRequest.CompleteFinished();

            foreach (Component c in s_Components.ToArray())
            {
                if (c is UI.VerticalLayoutGroup v && !v.m_Destroyed && v.isActiveAndEnabled) v.Layout();
            }

            ProcessDestroys();
            if (s_PendingScene != null) LoadPendingScene();
            Sweep();
        }

        /// <summary>Forgets everything: live scripts get OnDisable (so they leave static events), then every object is dropped.</summary>
        internal static void Reset()
        {
            foreach (Component c in s_Components.ToArray())
            {
                if (c is Behaviour b && b.m_IsLive && !b.m_Destroyed)
                {
                    b.m_IsLive = false;
                    b.OnEngineDisable();
                    SendMessage(b, "OnDisable");
                }
            }
            foreach (Component c in s_Components) c.m_Destroyed = true;
            foreach (GameObject go in s_GameObjects) go.m_Destroyed = true;
            foreach (ScriptableObject so in s_ScriptableObjects) so.m_Destroyed = true;
            foreach (Coroutine c in s_Coroutines) c.m_Done = true;
            s_Components.Clear();
            s_GameObjects.Clear();
            s_ScriptableObjects.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_SceneBuilders.Clear();
            s_PendingScene = null;
            s_ActiveScene = string.Empty;
            Time.s_Time = 0;
            Time.s_DeltaTime = 0;
            Time.s_FrameCount = 0;
        }
    }
}
