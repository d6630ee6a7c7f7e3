// Stand-in for UnityEngine.Object (Unity engine, not rebuilt): names, fake null, Instantiate's deep copy,
// deferred Destroy, DontDestroyOnLoad and the object searches the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal int id = ++nextId;
        internal bool destroyed;
        string ownName = "";

        public virtual string name { get { return ownName; } set { ownName = value; } }
        public int GetInstanceID() { return id; }
        /// <summary>
        /// The type name here is the short one, so a GameObject named Player prints as "Player
        /// (GameObject)". Unity prints the full name, "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return id; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, position, rotation); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var o = Clone(original, null, null, parent);
            return (T)o;
        }
        public static Object Instantiate(Object original) { return Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }

        static Object Clone(Object original, Vector3? pos, Quaternion? rot, Transform parent = null)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType());
                Cloner.CopyFields(original, copy, new Dictionary<object, object>(), true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            var go = Cloner.CloneHierarchy(srcGo, map);
            go.name = srcGo.name + "(Clone)";
            if (parent != null) go.transform.SetParent(parent, false);
            if (pos.HasValue) go.transform.position = pos.Value;
            if (rot.HasValue) go.transform.rotation = rot.Value;
            Cloner.FinishCopy(map);
            go.Activate();
            return original is GameObject ? go : (Object)map[original];
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.DestroyLater(obj, t);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object, or a component on one, marks its whole root hierarchy as kept. Unity
            // applies DontDestroyOnLoad only to root GameObjects or components on them, and just
            // warns about anything else.
            if (go != null) go.transform.root.gameObject.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (var go in Engine.Objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }
    }

    // Instantiate's deep copy: serialized fields are copied as Unity's serializer would, references into the
    // copied hierarchy are pointed at the copies.
    static class Cloner
    {
        internal static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, true);
            go.activeSelfValue = src.activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.components)
            {
                if (c.GetType() == typeof(Transform)) continue;
                var copy = go.AddComponentRaw(c.GetType());
                map[c] = copy;
            }
            foreach (Transform child in src.transform)
            {
                var cc = CloneHierarchy(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
            }
            return go;
        }

        internal static void FinishCopy(Dictionary<object, object> map)
        {
            foreach (var kv in map.ToArray())
                if (kv.Key is Component c && c.GetType() != typeof(Transform))
                {
                    CopyFields(c, kv.Value, map, c.GetType().Assembly == typeof(Object).Assembly);
                    if (c is Behaviour b) ((Behaviour)kv.Value).enabledValue = b.enabled;
                }
        }

        static IEnumerable<FieldInfo> Fields(Type t, bool all)
        {
            for (; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (all || Serialized(f)) yield return f;
        }

        internal static bool Serialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsInitOnly) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return SerializableType(f.FieldType);
        }

        internal static bool SerializableType(Type t)
        {
            // A jagged array such as int[][] counts as serializable here, because its element type
            // int[] passes this same check; a List of Lists passes the same way. Unity's
            // serializer does not serialize nested arrays or lists.
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(Object).Assembly) return t.IsValueType || t.IsSerializable;
            return t.IsSerializable;
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, bool all)
        {
            foreach (var f in Fields(src.GetType(), all))
            {
                if (f.IsInitOnly) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map, all));
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool shallow)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Assembly == typeof(Object).Assembly)) return v;
            if (shallow && !(v is IList)) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, false), i);
                return na;
            }
            if (v is IList l && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in l) nl.Add(CopyValue(e, map, false));
                return nl;
            }
            if (t.IsSerializable && !t.IsValueType && !(v is Delegate))
            {
                object copy;
                try { copy = Activator.CreateInstance(t, true); } catch { return v; }
                CopyFields(v, copy, map, false);
                return copy;
            }
            if (t.IsValueType && t.IsSerializable)
            {
                object copy = Activator.CreateInstance(t);
                CopyFields(v, copy, map, false);
                return copy;
            }
            return v;
        }

        // Unity's serializer never leaves a serialized array, list, string or [Serializable] class null.
        internal static void FillSerialized(object o, int depth = 0)
        {
            // Nested [Serializable] fields are filled at most seven levels deep, depth 0 through
            // 6. Unity's serializer instead goes down to a depth limit of 10.
            if (depth > 6) return;
            for (var t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly) break;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f) || f.GetValue(o) != null) continue;
                    var ft = f.FieldType;
                    object v = null;
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType) v = Activator.CreateInstance(ft);
                    else if (!typeof(Object).IsAssignableFrom(ft) && ft.IsClass && ft.GetConstructor(Type.EmptyTypes) != null && ft != o.GetType())
                    {
                        v = Activator.CreateInstance(ft);
                        FillSerialized(v, depth + 1);
                    }
                    if (v != null) f.SetValue(o, v);
                }
            }
        }
    }
}
