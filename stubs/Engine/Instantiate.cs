// Stand-in for the game engine's object copying (not the real engine library): Instantiate
// copies a hierarchy and points references inside it at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies objects for Object.Instantiate. A game object (or a component's game object) is copied
    /// with its children, active flags, components and every field value; a reference to an object
    /// or component inside the copied hierarchy is pointed at its copy (also inside arrays, lists
    /// and [Serializable] class or struct values, which are copied); other references are kept.
    /// </summary>
    internal static class InstantiateCopier
    {
        const int MaxDepth = 10;

        sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }

        internal static Object Copy(Object original)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceRoot = original as GameObject;
            if ((object)sourceRoot == null && original is Component comp) sourceRoot = comp.gameObject;
            if ((object)sourceRoot == null)
            {
                return CopyPlainObject(original);
            }

            Dictionary<object, object> map = new Dictionary<object, object>(new ReferenceComparer());
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject cloneRoot = CreateClone(sourceRoot, null, map, pairs);
            cloneRoot.name = sourceRoot.name + "(Clone)";

            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, StopType(pair.Key), map, 0);
            }

            EngineRuntime.RefreshHierarchy(cloneRoot);
            return (Object)map[original];
        }

        /// <summary>Copies a scriptable object or asset; a scriptable object's Awake and OnEnable run.</summary>
        static Object CopyPlainObject(Object original)
        {
            Object copy = original.ShallowCopy();
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject so)
            {
                Dictionary<object, object> map = new Dictionary<object, object>(new ReferenceComparer());
                map[original] = copy;
                CopyFields(original, copy, typeof(ScriptableObject), map, 0);
                EngineRuntime.RegisterScriptableObject(so);
                EngineRuntime.SendMessage(so, "Awake");
                EngineRuntime.SendMessage(so, "OnEnable");
            }
            return copy;
        }

        static GameObject CreateClone(GameObject source, Transform cloneParent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject clone = new GameObject(source.name, source.m_ActiveSelf);
            RectTransform st = source.m_Transform;
            RectTransform ct = clone.m_Transform;
            ct.CopyLayoutFrom(st);
            if ((object)cloneParent != null)
            {
                ct.m_Parent = cloneParent;
                cloneParent.m_Children.Add(ct);
            }
            map[source] = clone;
            map[st] = ct;

            foreach (Component c in source.m_Components.ToArray())
            {
                if (c.m_Destroyed || c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = clone;
                clone.m_Components.Add(copy);
                EngineRuntime.RegisterComponent(copy);
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }

            foreach (Transform child in st.m_Children.ToArray())
            {
                if (child.gameObject.m_Destroyed) continue;
                CreateClone(child.gameObject, ct, map, pairs);
            }
            return clone;
        }

        /// <summary>The engine base type whose fields (bookkeeping) are not copied.</summary>
        static Type StopType(Component c)
        {
            if (c is MonoBehaviour) return typeof(MonoBehaviour);
            if (c is Behaviour) return typeof(Behaviour);
            return typeof(Component);
        }

        static void CopyFields(object source, object target, Type stopAt, Dictionary<object, object> map, int depth)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            // Every instance field below the stop type is copied, including private, readonly and
            // [NonSerialized] ones. Unity's Instantiate copies only serialized fields and leaves
            // the rest of the clone at the values its constructor and field initializers give.
            for (Type t = source.GetType(); t != null && t != stopAt && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    object value = f.GetValue(source);
                    object copied;
                    if (TryCopyValue(value, map, depth, out copied))
                    {
                        f.SetValue(target, copied);
                    }
                }
            }
        }

        static bool IsCopiedClass(Type type)
        {
            if (type.IsArray || type.IsPrimitive || type.IsEnum || type == typeof(string)) return false;
            if (typeof(Delegate).IsAssignableFrom(type)) return false;
            // UnityEvent fields are not copied, so the clone keeps whatever event its own
            // constructor made, with no listeners. Unity carries an event's persistent listeners,
            // set in the Inspector, over to the clone.
            if (typeof(Events.UnityEventBase).IsAssignableFrom(type)) return false;
            if (type.IsGenericType) return false;
            if (type.Namespace != null && type.Namespace.StartsWith("System")) return false;
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>
        /// The copy of a field value, or false when the value is of a kind that is not copied
        /// (the copy then keeps what its own constructor gave it).
        /// </summary>
        static bool TryCopyValue(object value, Dictionary<object, object> map, int depth, out object copied)
        {
            copied = value;
            if (value == null) return true;
            Type type = value.GetType();
            if (value is Object o)
            {
                object mapped;
                if (map.TryGetValue(o, out mapped)) copied = mapped;
                return true;
            }
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal) return true;
            if (depth >= MaxDepth) return false;
            // Arrays and lists are copied at any nesting up to the depth limit, including arrays
            // of arrays and lists of lists. Unity does not serialize those, so its Instantiate
            // does not copy them.
            if (value is Array array)
            {
                if (array.Rank != 1) return false;
                Array newArray = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object element;
                    if (!TryCopyValue(array.GetValue(i), map, depth + 1, out element)) return false;
                    newArray.SetValue(element, i);
                }
                copied = newArray;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)value;
                IList newList = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    object element;
                    if (!TryCopyValue(item, map, depth + 1, out element)) return false;
                    newList.Add(element);
                }
                copied = newList;
                return true;
            }
            if (type.IsValueType)
            {
                if (type.Namespace != null && type.Namespace.StartsWith("System")) return true;
                object box = RuntimeHelpers.GetObjectValue(value);
                object newBox = Activator.CreateInstance(type);
                CopyFields(box, newBox, typeof(ValueType), map, depth + 1);
                copied = newBox;
                return true;
            }
            if (IsCopiedClass(type))
            {
                object instance = Activator.CreateInstance(type, true);
                CopyFields(value, instance, typeof(object), map, depth + 1);
                copied = instance;
                return true;
            }
            return false;
        }
    }
}
