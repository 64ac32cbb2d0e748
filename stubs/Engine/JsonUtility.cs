// Stand-in for the game engine's JSON serializer (not the real engine library), built on
// System.Text.Json. Beyond the engine it writes a top-level engine object's name and writes
// audio clips, sprites and textures inline by name and size.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    /// <summary>
    /// Serializes public fields and non-public [SerializeField] fields: numbers, strings, bools,
    /// enums (as numbers), arrays, lists and nested [Serializable] classes and structs.
    /// An AudioClip is written as {"name","length"}, a Sprite and a Texture2D as {"name","width","height"};
    /// reading one back makes a new asset of that size; other engine objects are written as {"instanceID"}.
    /// </summary>
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            JsonObject root = new JsonObject();
            if (obj is Object uo)
            {
                root["name"] = uo.name;
            }
            WriteFields(obj, root, 0);
            return root.ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
        }

        /// <summary>
        /// A new T with the JSON's values; fields missing from the JSON keep their initial values.
        /// A ScriptableObject is made as an asset is loaded: fields first, then Awake and OnEnable.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Component).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            // Unity's FromJson does not create UnityEngine.Object types such as ScriptableObject.
            // This stub creates any non-component type with Activator, engine objects included.
            object target = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, target);
            if (target is ScriptableObject so)
            {
                // As the engine loads an asset: its fields are set before Awake and OnEnable.
                EngineRuntime.RegisterScriptableObject(so);
                EngineRuntime.SendMessage(so, "Awake");
                EngineRuntime.SendMessage(so, "OnEnable");
            }
            return target;
        }

        /// <summary>Sets the fields of an existing object that the JSON names.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            JsonObject root = JsonNode.Parse(json) as JsonObject;
            if (root == null) throw new ArgumentException("JSON parse error: the root is not an object.");
            // Unlike Unity, a top-level "name" key renames the engine object being overwritten.
            if (objectToOverwrite is Object uo && root.TryGetPropertyValue("name", out JsonNode nameNode) && nameNode != null)
            {
                uo.name = nameNode.GetValue<string>();
            }
            ReadFields(root, objectToOverwrite, 0);
        }

        // ---- field selection ----

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType)
                && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (!IsSerializableType(f.FieldType)) continue;
                    yield return f;
                }
            }
        }

        static bool IsSerializableType(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray)
            {
                Type e = type.GetElementType();
                return type.GetArrayRank() == 1 && !e.IsArray && !IsList(e) && IsSerializableType(e);
            }
            if (IsList(type))
            {
                Type e = type.GetGenericArguments()[0];
                return !e.IsArray && !IsList(e) && IsSerializableType(e);
            }
            if (type.IsGenericType || type.IsAbstract || type.IsInterface) return false;
            if (typeof(Delegate).IsAssignableFrom(type)) return false;
            if (typeof(Events.UnityEventBase).IsAssignableFrom(type)) return false;
            if (type.Namespace != null && type.Namespace.StartsWith("System")) return false;
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        // ---- writing ----

        static void WriteFields(object obj, JsonObject target, int depth)
        {
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                target[f.Name] = WriteValue(f.GetValue(obj), f.FieldType, depth);
            }
        }

        static JsonNode WriteValue(object value, Type type, int depth)
        {
            if (type.IsEnum) return JsonValue.Create(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (type == typeof(string)) return JsonValue.Create((string)value ?? string.Empty);
            if (type == typeof(bool)) return JsonValue.Create((bool)value);
            if (type == typeof(float)) return JsonValue.Create((float)value);
            if (type == typeof(double)) return JsonValue.Create((double)value);
            if (type == typeof(char)) return JsonValue.Create((int)(char)value);
            if (type.IsPrimitive) return JsonValue.Create(Convert.ToDecimal(value, CultureInfo.InvariantCulture));
            if (typeof(Object).IsAssignableFrom(type)) return WriteObjectReference((Object)value);
            if (type.IsArray || IsList(type))
            {
                Type e = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                JsonArray array = new JsonArray();
                if (value != null && depth < MaxDepth)
                {
                    foreach (object item in (IEnumerable)value) array.Add(WriteValue(item, e, depth));
                }
                return array;
            }
            JsonObject obj = new JsonObject();
            if (depth >= MaxDepth) return obj;
            if (value == null) value = Activator.CreateInstance(type, true);
            WriteFields(value, obj, depth + 1);
            return obj;
        }

        static JsonNode WriteObjectReference(Object o)
        {
            if (o == null) return null;
            if (o is AudioClip clip)
            {
                return new JsonObject { ["name"] = clip.name, ["length"] = clip.length };
            }
            if (o is Sprite sprite)
            {
                return new JsonObject { ["name"] = sprite.name, ["width"] = (int)sprite.rect.width, ["height"] = (int)sprite.rect.height };
            }
            if (o is Texture tex)
            {
                return new JsonObject { ["name"] = tex.name, ["width"] = tex.width, ["height"] = tex.height };
            }
            return new JsonObject { ["instanceID"] = o.GetInstanceID() };
        }

        // ---- reading ----

        static void ReadFields(JsonObject source, object target, int depth)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                JsonNode node;
                if (!source.TryGetPropertyValue(f.Name, out node)) continue;
                object current = f.GetValue(target);
                f.SetValue(target, ReadValue(node, f.FieldType, current, depth));
            }
        }

        static object ReadValue(JsonNode node, Type type, object current, int depth)
        {
            if (type.IsEnum)
            {
                if (node == null) return current;
                JsonValue v = node.AsValue();
                // An enum is also read from its name, matched without regard to case. Unity reads
                // enums only as numbers.
                if (v.TryGetValue(out string s)) return Enum.Parse(type, s, true);
                return Enum.ToObject(type, v.GetValue<long>());
            }
            if (type == typeof(string))
            {
                if (node == null) return null;
                JsonValue v = node.AsValue();
                if (v.TryGetValue(out string s)) return s;
                return node.ToJsonString();
            }
            if (type == typeof(bool))
            {
                if (node == null) return current;
                JsonValue v = node.AsValue();
                if (v.TryGetValue(out bool b)) return b;
                return Convert.ToDouble(v.ToJsonString(), CultureInfo.InvariantCulture) != 0;
            }
            if (type == typeof(char))
            {
                if (node == null) return current;
                return (char)node.AsValue().GetValue<int>();
            }
            if (type.IsPrimitive)
            {
                if (node == null) return current;
                JsonValue v = node.AsValue();
                double d;
                if (v.TryGetValue(out string s)) d = double.Parse(s, CultureInfo.InvariantCulture);
                else d = v.GetValue<double>();
                if (type == typeof(float)) return (float)d;
                if (type == typeof(double)) return d;
                return Convert.ChangeType(Math.Round(d), type, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(type)) return ReadObjectReference(node as JsonObject, type);
            if (type.IsArray || IsList(type))
            {
                JsonArray array = node as JsonArray;
                if (array == null) return node == null ? null : current;
                Type e = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList list = type.IsArray ? (IList)Array.CreateInstance(e, array.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < array.Count; i++)
                {
                    object item = ReadValue(array[i], e, e.IsValueType ? Activator.CreateInstance(e) : null, depth);
                    if (type.IsArray) list[i] = item;
                    else list.Add(item);
                }
                return list;
            }
            JsonObject obj = node as JsonObject;
            if (obj == null) return node == null ? (type.IsValueType ? current : null) : current;
            object instance = Activator.CreateInstance(type, true);
            if (depth < MaxDepth) ReadFields(obj, instance, depth + 1);
            return instance;
        }

        static object ReadObjectReference(JsonObject obj, Type type)
        {
            if (obj == null) return null;
            string name = obj.TryGetPropertyValue("name", out JsonNode n) && n != null ? n.GetValue<string>() : string.Empty;
            if (typeof(AudioClip).IsAssignableFrom(type))
            {
                float length = obj.TryGetPropertyValue("length", out JsonNode l) && l != null ? l.GetValue<float>() : 0f;
                return AudioClip.CreateWithLength(name, length);
            }
            if (typeof(Sprite).IsAssignableFrom(type) || typeof(Texture2D).IsAssignableFrom(type))
            {
                int width = obj.TryGetPropertyValue("width", out JsonNode w) && w != null ? (int)w.GetValue<double>() : 0;
                int height = obj.TryGetPropertyValue("height", out JsonNode h) && h != null ? (int)h.GetValue<double>() : 0;
                Texture2D texture = new Texture2D(width, height);
                texture.name = name;
                if (typeof(Texture2D).IsAssignableFrom(type)) return texture;
                Sprite sprite = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
                sprite.name = name;
                return sprite;
            }
            if (obj.TryGetPropertyValue("instanceID", out JsonNode id) && id != null)
            {
                int wanted = id.GetValue<int>();
                foreach (Object o in EngineRuntime.FindLiveObjects(type, true))
                {
                    if (o.GetInstanceID() == wanted) return o;
                }
            }
            return null;
        }
    }
}
