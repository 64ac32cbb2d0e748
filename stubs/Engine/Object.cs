// Stand-in for the game engine's object model (not the real engine library): objects, game objects,
// components, behaviours and scriptable objects, run by the frame loop in EngineRuntime.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null.
    /// </summary>
    public class Object
    {
        string m_Name = string.Empty;
        internal bool m_Destroyed;
        static int s_NextId;
        int m_InstanceId = ++s_NextId;

        public string name
        {
            get
            {
                Component c = this as Component;
                if ((object)c != null && (object)c.m_GameObject != null) return c.m_GameObject.name;
                return m_Name;
            }
            set
            {
                Component c = this as Component;
                if ((object)c != null && (object)c.m_GameObject != null) c.m_GameObject.name = value;
                else m_Name = value;
            }
        }

        public int GetInstanceID()
        {
            return m_InstanceId;
        }

        /// <summary>A field-by-field copy with its own instance id (assets and scriptable objects).</summary>
        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceId = ++s_NextId;
            copy.m_Destroyed = false;
            return copy;
        }

        internal static bool IsNull(Object o)
        {
            return (object)o == null || o.m_Destroyed;
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null) return false;
            return this == o;
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>Copies an object; a game object or component copies its whole hierarchy.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)InstantiateCopier.Copy(original);
        }

        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            EngineRuntime.ScheduleDestroy(obj, 0f);
        }

        /// <summary>Keeps a root object (or the root of a component's object) across scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component c) go = c.gameObject;
            if (IsNull(go)) return;
            if ((object)go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_DontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineRuntime.FindLiveObjects(type, false))
                return o;
            return null;
        }
    }

    /// <summary>
    /// An object in the scene: a name, an active flag, a transform and components.
    /// Every game object carries a RectTransform as its transform.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        internal RectTransform m_Transform;

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Transform = new RectTransform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            EngineRuntime.RegisterGameObject(this);
            if (components != null)
            {
                foreach (Type t in components) AddComponent(t);
            }
        }

        /// <summary>Creates an object without the default constructor's bookkeeping (used by Instantiate).</summary>
        internal GameObject(string name, bool active)
        {
            this.name = name;
            m_ActiveSelf = active;
            m_Transform = new RectTransform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            EngineRuntime.RegisterGameObject(this);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                Transform p = m_Transform.m_Parent;
                return (object)p == null || p.gameObject.activeInHierarchy;
            }
        }

        /// <summary>Activates or deactivates the object, sending OnEnable/OnDisable down its hierarchy.</summary>
        public void SetActive(bool value)
        {
            if (m_Destroyed) return;
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            EngineRuntime.RefreshHierarchy(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds a component made through its (possibly non-public) constructor, after any component
        /// its [RequireComponent] attributes name. On an active object its Awake and OnEnable run.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return m_Transform;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            EngineRuntime.RegisterComponent(c);
            EngineRuntime.RefreshComponent(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(GetComponents<T>());
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.gameObject.CollectInChildren(list, includeInactive);
            }
        }

        /// <summary>Searches this object and then its parents.</summary>
        public T GetComponentInParent<T>()
        {
            Transform t = m_Transform;
            while ((object)t != null)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
                t = t.m_Parent;
            }
            return default(T);
        }
    }

    /// <summary>Base of everything attached to a game object.</summary>
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_GameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_GameObject.GetComponentInParent<T>();
        }
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_IsLive;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (!m_Destroyed && (object)m_GameObject != null) EngineRuntime.RefreshComponent(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return !m_Destroyed && m_Enabled && (object)m_GameObject != null && m_GameObject.activeInHierarchy; }
        }

        /// <summary>Engine-side work when the component becomes active and enabled.</summary>
        internal virtual void OnEngineEnable()
        {
        }

        /// <summary>Engine-side work when the component stops being active and enabled.</summary>
        internal virtual void OnEngineDisable()
        {
        }
    }

    /// <summary>
    /// Base of the game's scripts. The engine calls Awake, OnEnable, Start, Update, OnDisable and
    /// OnDestroy on it by name, and runs its coroutines.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the routine up to its first yield now and the rest as the frames go by.
        /// On an inactive object nothing starts and an error is logged.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine 'routine' is null");
                return null;
            }
            if (m_Destroyed || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineRuntime.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            if (routine.m_Owner == this) EngineRuntime.StopCoroutine(routine);
        }
    }

    /// <summary>
    /// A data object outside any scene.
    /// </summary>
    public class ScriptableObject : Object
    {
    }
}
