// Stand-in for Unity's UnityEngine.Object, ScriptableObject and the prefab copy that Instantiate makes.
// Plain managed objects: a destroyed object compares equal to null, as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool destroyPending;
        [NonSerialized] static int nextId;
        [NonSerialized] readonly int instanceId = ++nextId;
        [SerializeField] string m_Name = "";

        public string name
        {
            get { var c = this as Component; return c != null && c.gameObjectRaw != null ? c.gameObjectRaw.name : m_Name; }
            set { var c = this as Component; if (c != null && c.gameObjectRaw != null) c.gameObjectRaw.name = value; else m_Name = value; }
        }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
        public override int GetHashCode() { return instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0) { PlayerLoop.delayedDestroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj)); return; }
            if (obj.destroyPending) return;
            obj.destroyPending = true;
            PlayerLoop.pendingDestroys.Add(obj);
        }
        public static void DestroyImmediate(Object obj) { PlayerLoop.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
            if (go == null) return;
            go.transform.root.gameObject.SetSceneRecursive(SceneManagement.Scene.dontDestroyOnLoad);
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in GameObject.all.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && !(c is Behaviour b && !b.enabled)) found.Add(c);
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Clone(original, parent, instantiateInWorldSpace, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, t => { t.position = position; t.rotation = rotation; });
        }
        public static Object Instantiate(Object original) { return Clone(original, null, false, null); }

        static Object Clone(Object original, Transform parent, bool worldStays, Action<Transform> place)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var material = original as Material;
                var copy = material != null ? new Material(material) : (Object)Activator.CreateInstance(original.GetType(), true);
                if (material == null) Copier.CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + " (Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            var pairs = new List<KeyValuePair<GameObject, GameObject>>();
            GameObject root = Copier.CopyHierarchy(source, map, pairs);
            foreach (var p in pairs)
                for (int i = 0; i < p.Key.components.Count; i++)
                    Copier.CopyFields(p.Key.components[i], p.Value.components[i], map);
            root.name = source.name + " (Clone)";
            root.transform.SetParent(parent, worldStays);
            place?.Invoke(root.transform);
            root.SetSceneRecursive(parent != null ? parent.gameObject.scene : SceneManagement.SceneManager.GetActiveScene());
            foreach (var p in pairs) p.Value.activeSelfRaw = p.Key.activeSelf;
            root.Activate();
            return original is GameObject ? (Object)root : (Object)map[original];
        }
    }

    static class Copier
    {
        internal static GameObject CopyHierarchy(GameObject src, Dictionary<object, object> map, List<KeyValuePair<GameObject, GameObject>> pairs)
        {
            var go = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            // Inactive until every copy holds its fields, so no Awake runs on a half-made copy.
            go.tag = src.tag; go.layer = src.layer; go.activeSelfRaw = false;
            map[src] = go;
            pairs.Add(new KeyValuePair<GameObject, GameObject>(src, go));
            foreach (var c in src.components)
            {
                Component copy = c is Transform ? go.transform : go.AddComponentRaw(c.GetType());
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
                CopyHierarchy(child.gameObject, map, pairs).transform.SetParent(go.transform, false);
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] result;
            if (fieldCache.TryGetValue(type, out result)) return result;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool engine = f.DeclaringType.Assembly == typeof(Object).Assembly;
                    if (f.IsNotSerialized || f.IsInitOnly && !engine) continue;
                    if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
                }
            return fieldCache[type] = list.ToArray();
        }

        // The field types the engine serializes.
        static bool Serialized(Type t)
        {
            // This recursion accepts nested collections such as int[][] or List<List<int>>, which
            // Unity does not serialize.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == typeof(Object).Assembly
                || t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
        }

        /// <summary>Fills null serialized fields with empty values, as the engine does for a new component.</summary>
        internal static void InitSerialized(object o, int depth = 0)
        {
            foreach (var f in Fields(o.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(o) != null || f.DeclaringType.Assembly == typeof(Object).Assembly || typeof(Object).IsAssignableFrom(t) || !Serialized(t)) continue;
                if (t == typeof(string)) f.SetValue(o, "");
                else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (depth < 7 && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    // The depth check above stops filling nested objects after seven levels, while
                    // Unity's serialization depth limit is ten.
                    object v = Activator.CreateInstance(t);
                    if (!t.IsGenericType) InitSerialized(v, depth + 1);
                    f.SetValue(o, v);
                }
            }
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || t.IsValueType && t.Assembly == typeof(Object).Assembly) return v;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
            {
                object copy = t.IsValueType ? v : Activator.CreateInstance(t, true);
                CopyFields(v, copy, map);
                return copy;
            }
            // A field of a type Unity does not serialize still reaches this point when Fields took
            // it for being public or marked SerializeField. The clone then shares the same
            // reference. Unity's Instantiate copies only serialized data and leaves such a field
            // as the new instance's constructor set it.
            return v;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var o = (T)Activator.CreateInstance(typeof(T), true);
            Copier.InitSerialized(o);
            return o;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    /// <summary>
    /// These attributes discard their arguments, while Unity's HeaderAttribute, RangeAttribute and
    /// TooltipAttribute keep them in public readonly fields: header, min and max, and tooltip.
    /// </summary>
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class SelectionBaseAttribute : Attribute { }
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
}
