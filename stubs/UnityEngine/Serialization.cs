// Stand-in for Unity's serialization (Unity cannot run here): which fields Instantiate copies, and
// how DESIGN.md's JSON prefabs and assets fill an object's fields. Also JsonUtility, by Newtonsoft.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal static class Serialization
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly object Skip = new object();

        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                && !f.GetCustomAttributes(true).Any(a => a.GetType().Name == "NotSerializedAttribute")
                && !typeof(Delegate).IsAssignableFrom(f.FieldType);
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields)) if (IsSerialized(f)) yield return f;
        }

        // Copies serialized fields; references to objects in map are pointed at their copies.
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                var v = CopyValue(f.GetValue(src), map, depth);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map != null && map.TryGetValue(o, out var m) ? m : o;
            var type = v.GetType();
            if (type.IsValueType || v is string) return v;
            // Nested values more than 16 levels deep are left out here, whereas Unity's own limit
            // on nested serialized classes is 10 levels.
            if (depth > 16 || v is Delegate) return Skip;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Unskip(CopyValue(a.GetValue(i), map, depth + 1)), i);
                return copy;
            }
            // Dictionaries are copied here, but Unity's serializer does not serialize dictionary
            // fields, so a Unity Instantiate would not carry their contents over to the copy.
            if (v is IDictionary d)
            {
                var copy = (IDictionary)Engine.CreateInstance(type);
                foreach (DictionaryEntry e in d) copy[CopyValue(e.Key, map, depth + 1)] = Unskip(CopyValue(e.Value, map, depth + 1));
                return copy;
            }
            if (v is IList l && type.IsGenericType)
            {
                var copy = (IList)Engine.CreateInstance(type);
                foreach (var e in l) copy.Add(Unskip(CopyValue(e, map, depth + 1)));
                return copy;
            }
            if (!type.IsSerializable) return Skip;
            var n = Engine.CreateInstance(type);
            CopyFields(v, n, map, depth + 1);
            return n;
        }
        static object Unskip(object v) { return v == Skip ? null : v; }

        // Unity never leaves a serialized field of a [Serializable] class, array or list null.
        internal static void FillNulls(object obj, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in SerializedFields(obj.GetType()))
            {
                var t = f.FieldType;
                var v = f.GetValue(obj);
                if (v == null)
                {
                    if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Engine.CreateInstance(t);
                    else if (IsPlainSerializable(t)) v = Engine.CreateInstance(t);
                    if (v != null) f.SetValue(obj, v);
                }
                if (v != null && IsPlainSerializable(v.GetType())) FillNulls(v, depth + 1);
            }
        }
        static bool IsPlainSerializable(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsSerializable && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t);
        }

        // ---- DESIGN.md's JSON formats ----
        internal static void Populate(object target, JObject fields, GameObject root)
        {
            foreach (var p in fields.Properties())
            {
                var f = FindField(target.GetType(), p.Name);
                if (f != null) { f.SetValue(target, FromJson(p.Value, f.FieldType, root)); continue; }
                var prop = FindProperty(target.GetType(), p.Name);
                if (prop != null) prop.SetValue(target, FromJson(p.Value, prop.PropertyType, root));
                else Debug.LogWarning("No field '" + p.Name + "' on " + target.GetType().Name);
            }
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, Fields);
                if (f != null && !f.IsStatic && !f.IsLiteral) return f;
            }
            return null;
        }

        static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, Fields);
                if (p != null && p.GetSetMethod(true) != null && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        static float[] Floats(JToken t)
        {
            if (t is JArray a) return a.Select(x => (float)x).ToArray();
            var o = (JObject)t;
            return new[] { "x", "y", "z", "w" }.Where(k => o[k] != null).Select(k => (float)o[k])
                .Concat(new[] { "r", "g", "b", "a" }.Where(k => o[k] != null).Select(k => (float)o[k])).ToArray();
        }
        static float At(float[] v, int i, float def) { return i < v.Length ? v[i] : def; }

        internal static object FromJson(JToken tok, Type type, GameObject root)
        {
            if (tok == null || tok.Type == JTokenType.Null) return null;
            if (typeof(Object).IsAssignableFrom(type))
            {
                var o = tok as JObject;
                if (o?["ref"] != null) return ResolveRef((string)o["ref"], (string)o["type"], type, root);
                if (o?["asset"] != null) return Resources.Load((string)o["asset"], type);
                if (o?["quad"] != null) { var q = Floats(o["quad"]); return Mesh.Quad(q[0], q[1]); }
                if (o == null || type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
                    throw new FormatException("Cannot read a " + type.Name + " from " + tok);
                var inline = (Object)Engine.CreateInstance(type);
                Populate(inline, o, root);
                return inline;
            }
            if (type == typeof(Vector2)) { var v = Floats(tok); return new Vector2(v[0], v[1]); }
            if (type == typeof(Vector3)) { var v = Floats(tok); return new Vector3(v[0], v[1], At(v, 2, 0f)); }
            if (type == typeof(Vector4)) { var v = Floats(tok); return new Vector4(v[0], v[1], At(v, 2, 0f), At(v, 3, 0f)); }
            if (type == typeof(Quaternion))
            {
                var v = Floats(tok);
                return v.Length == 4 ? new Quaternion(v[0], v[1], v[2], v[3]) : Quaternion.Euler(v[0], v[1], v[2]);
            }
            if (type == typeof(Color)) { var v = Floats(tok); return new Color(v[0], v[1], v[2], At(v, 3, 1f)); }
            if (type == typeof(Color32)) { var v = Floats(tok); return new Color32((byte)v[0], (byte)v[1], (byte)v[2], (byte)At(v, 3, 255f)); }
            if (type == typeof(Rect)) { var v = Floats(tok); return new Rect(v[0], v[1], v[2], v[3]); }
            if (type.IsEnum)
                return tok.Type == JTokenType.String ? Enum.Parse(type, ((string)tok).Replace('|', ','), true) : Enum.ToObject(type, (long)tok);
            if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal)) return tok.ToObject(type);
            if (type.IsArray)
            {
                var items = ((JArray)tok).Select(x => FromJson(x, type.GetElementType(), root)).ToArray();
                var arr = Array.CreateInstance(type.GetElementType(), items.Length);
                Array.Copy(items, arr, items.Length);
                return arr;
            }
            if (typeof(IDictionary).IsAssignableFrom(type))
            {
                var args = type.GetGenericArguments();
                var dict = (IDictionary)Engine.CreateInstance(type);
                var entries = tok is JArray pairs
                    ? pairs.Select(x => new KeyValuePair<JToken, JToken>(x["Key"], x["Value"]))
                    : ((JObject)tok).Properties().Select(x => new KeyValuePair<JToken, JToken>(new JValue(x.Name), x.Value));
                foreach (var e in entries) dict[Key(e.Key, args[0], root)] = FromJson(e.Value, args[1], root);
                return dict;
            }
            if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
            {
                var list = (IList)Engine.CreateInstance(type);
                foreach (var x in (JArray)tok) list.Add(FromJson(x, type.GetGenericArguments()[0], root));
                return list;
            }
            var target = Engine.CreateInstance(type);
            Populate(target, (JObject)tok, root);
            return target;
        }

        static object Key(JToken tok, Type type, GameObject root)
        {
            if (type.IsEnum || type == typeof(string)) return FromJson(tok, type, root);
            return Convert.ChangeType((string)tok, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        static Object ResolveRef(string path, string typeName, Type fieldType, GameObject root)
        {
            var t = string.IsNullOrEmpty(path) || path == "." ? root.transform : root.transform.Find(path);
            if (t == null) throw new FormatException("No child '" + path + "' in prefab " + root.name);
            var type = typeName == null ? fieldType : FindType(typeName);
            if (type == typeof(GameObject)) return t.gameObject;
            return t.gameObject.GetComponent(type);
        }

        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            lock (s_Types)
            {
                if (s_Types.TryGetValue(name, out var found)) return found;
                var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } });
                found = all.Where(t => t.FullName == name || t.Name == name).OrderBy(t => typeof(Object).IsAssignableFrom(t) ? 0 : 1).FirstOrDefault();
                if (found == null) throw new TypeLoadException("Unknown type " + name);
                return s_Types[name] = found;
            }
        }

        // ---- JsonUtility: public and [SerializeField] fields of [Serializable] types ----
        internal sealed class UnityContract : DefaultContractResolver
        {
            internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new UnityContract() };
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return SerializedFields(objectType).Where(f => Supported(f.FieldType)).Cast<MemberInfo>().ToList();
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
            static bool Supported(Type t)
            {
                if (t.IsArray) return Supported(t.GetElementType());
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Supported(t.GetGenericArguments()[0]);
                if (typeof(IDictionary).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t)) return false;
                return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || t.IsSerializable;
            }
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        /// <summary>
        /// Unity refuses a MonoBehaviour or ScriptableObject type here and points to
        /// FromJsonOverwrite, while this stub hands every type to Newtonsoft.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            try { return JsonConvert.DeserializeObject(json, type, Serialization.UnityContract.Settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Serialization.UnityContract.Settings);
        }
    }
}
