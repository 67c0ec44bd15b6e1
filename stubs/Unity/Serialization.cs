// Stand-in for Unity's serialization: Object.Instantiate's copy of a hierarchy and JsonUtility. Both use
// Unity's rule of which fields are serialized: public or [SerializeField], not static, readonly or
// [NonSerialized], of a type Unity can serialize.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    static class Fields
    {
        static readonly HashSet<string> bookkeeping = new HashSet<string> { "parentT", "children", "awoken", "started", "onEnabled", "coroutines", "timers" };
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            if (t.IsValueType) return t.Assembly == engine || t.IsSerializable;
            return t.IsSerializable || t.Assembly == engine && (t == typeof(Gradient) || t == typeof(AnimationCurve));
        }

        /// <summary>The fields Unity serializes; for the engine's own components, all of their state.</summary>
        internal static IEnumerable<FieldInfo> Of(Type type, bool engineState)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engineState && t.Assembly == engine && !t.IsValueType)
                    {
                        if (!bookkeeping.Contains(f.Name) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) yield return f;
                        continue;
                    }
                    // Skipping every name containing '<' drops all auto-property backing fields,
                    // including ones marked [field: SerializeField], which Unity serializes.
                    if (f.IsInitOnly || f.IsNotSerialized || f.Name.Contains("<")) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (Serializable(f.FieldType)) yield return f;
                }
        }

        internal static object New(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }
    }

    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Fields.New(original.GetType());
                foreach (FieldInfo f in Fields.Of(original.GetType(), true)) f.SetValue(copy, f.GetValue(original));
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = Create(source, null, map);
            foreach (KeyValuePair<object, object> pair in map)
                if (pair.Key is Component c)
                    foreach (FieldInfo f in Fields.Of(c.GetType(), true)) f.SetValue(pair.Value, Copy(f.GetValue(c), map));
            root.name = source.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, false);
            else
            {
                root.transform.localPosition = source.transform.position;
                root.transform.localRotation = source.transform.rotation;
                root.transform.localScale = source.transform.lossyScale;
            }
            if (root.activeInHierarchy) Engine.Activate(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject Create(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            bool building = Engine.building;
            Engine.building = true;
            GameObject g = new GameObject(source.name);
            Engine.building = building;
            g.awoken = false;
            g.active = source.active;
            if (parent != null) { Engine.roots.Remove(g); g.transform.parentT = parent; parent.children.Add(g.transform); }
            map[source] = g;
            map[source.transform] = g.transform;
            foreach (Component c in source.components)
                if (!(c is Transform) && !c.destroyed) map[c] = g.AddComponentInternal(c.GetType());
            foreach (Transform child in source.transform.children) Create(child.gameObject, g.transform, map);
            return g;
        }

        static object Copy(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (value is Array a)
            {
                Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map), i);
                return r;
            }
            if (value is IList l)
            {
                IList r = (IList)Activator.CreateInstance(value.GetType());
                foreach (object e in l) r.Add(Copy(e, map));
                return r;
            }
            if (value.GetType().IsSerializable && value.GetType().Assembly != typeof(Object).Assembly)
            {
                object r = Fields.New(value.GetType());
                foreach (FieldInfo f in Fields.Of(value.GetType(), false)) f.SetValue(r, Copy(f.GetValue(value), map));
                return r;
            }
            return value;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        /// <summary>
        /// The prettyPrint argument is ignored, so the output is always compact; Unity's
        /// JsonUtility indents the JSON when it is true.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            StringBuilder sb = new StringBuilder();
            WriteObject(sb, obj);
            return sb.ToString();
        }

        static void WriteObject(StringBuilder sb, object obj)
        {
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in Fields.Of(obj.GetType(), false))
            {
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, f.Name);
                sb.Append(':');
                WriteValue(sb, f.GetValue(obj), f.FieldType);
            }
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object v, Type t)
        {
            if (typeof(Object).IsAssignableFrom(t)) { sb.Append("{\"instanceID\":").Append(v is Object o && o ? o.GetInstanceID() : 0).Append('}'); return; }
            if (t == typeof(string)) { WriteString(sb, (string)v ?? string.Empty); return; }
            if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
            if (t == typeof(float)) { sb.Append(((float)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(double)) { sb.Append(((double)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t.IsEnum) { sb.Append(Convert.ToInt64(v)); return; }
            if (t.IsPrimitive) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            Type element = t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : null;
            if (element != null)
            {
                sb.Append('[');
                if (v != null)
                {
                    bool first = true;
                    foreach (object e in (IList)v)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        WriteValue(sb, e, element);
                    }
                }
                sb.Append(']');
                return;
            }
            WriteObject(sb, v ?? Fields.New(t));
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                return ReadObject(doc.RootElement, type);
            }
        }

        static object ReadObject(JsonElement e, Type type)
        {
            object obj = Fields.New(type);
            foreach (FieldInfo f in Fields.Of(type, false))
                if (e.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(obj, ReadValue(v, f.FieldType, f.GetValue(obj)));
            return obj;
        }

        static object ReadValue(JsonElement v, Type t, object old)
        {
            if (typeof(Object).IsAssignableFrom(t)) return null;
            switch (v.ValueKind)
            {
                case JsonValueKind.Null: return t.IsValueType ? old : null;
                case JsonValueKind.String:
                    return t == typeof(string) ? v.GetString() : old;
                case JsonValueKind.True: case JsonValueKind.False:
                    return t == typeof(bool) ? v.GetBoolean() : old;
                case JsonValueKind.Number:
                    if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
                    if (t.IsPrimitive) return Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
                    return old;
                case JsonValueKind.Array:
                    Type element = t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : null;
                    if (element == null) return old;
                    List<object> items = new List<object>();
                    foreach (JsonElement item in v.EnumerateArray()) items.Add(ReadValue(item, element, element.IsValueType ? Fields.New(element) : null));
                    if (t.IsArray)
                    {
                        Array a = Array.CreateInstance(element, items.Count);
                        for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                        return a;
                    }
                    IList l = (IList)Activator.CreateInstance(t);
                    foreach (object item in items) l.Add(item);
                    return l;
                case JsonValueKind.Object:
                    return t.IsPrimitive || t == typeof(string) ? old : ReadObject(v, t);
            }
            return old;
        }
    }
}
