// Stand-in for UnityEngine.Object (Unity engine API): written from the game's calls.
// Identity, fake-null after Destroy, Instantiate as a deep copy of a hierarchy, Destroy at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int s_nextId = 1;
        readonly int m_id = s_nextId++;
        internal bool m_destroyed;
        string m_name;

        public virtual string name { get { return m_name ?? ""; } set { m_name = value; } }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() { return m_id; }
        public override int GetHashCode() { return m_id; }
        public override bool Equals(object other) { return CompareBaseObjects(this, other as Object) && (other is Object || other == null); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
        static bool CompareBaseObjects(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator ==(Object a, Object b) { return CompareBaseObjects(a, b); }
        public static bool operator !=(Object a, Object b) { return !CompareBaseObjects(a, b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        // ---- destruction ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t <= 0f) Engine.QueueDestroy(obj);
            else Engine.QueueDelayed(t, () => Engine.QueueDestroy(obj));
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, so any object is destroyed at once; Unity
        /// refuses to destroy an asset unless that flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            Engine.DestroyNow(obj);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // This stub moves the whole root hierarchy of a child object into the kept scene;
            // Unity applies DontDestroyOnLoad only to root GameObjects and components on them, and
            // only warns for a child.
            if (go != null) go.transform.root.gameObject.MoveToScene(SceneManagement.SceneData.DontDestroy);
        }

        // ---- finding ----
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (GameObject go in GameObject.AllLive())
            {
                if (!go.activeInHierarchy) continue;
                // Asking for Object itself matches here only the GameObjects and none of their
                // components, unlike Unity, where every loaded object of the type is returned.
                if (type.IsAssignableFrom(typeof(GameObject))) { result.Add(go); continue; }
                foreach (Component c in go.m_components)
                    if (!c.m_destroyed && type.IsInstanceOfType(c)) result.Add(c);
            }
            return result.ToArray();
        }

        // ---- instantiation ----
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }
        public static Object Instantiate(Object original) { return Instantiate(original, null, false); }
        public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Instantiate(original, position, rotation, null);
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Clone(original, parent, false, t => { t.position = position; t.rotation = rotation; });
        }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Clone(original, parent, instantiateInWorldSpace, null);
        }

        static Object Clone(Object original, Transform parent, bool worldStays, Action<Transform> place)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)original.MemberwiseClone();
                copy.m_destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject clone = Cloner.CloneHierarchy(srcGo, parent, worldStays, place);
            clone.name = srcGo.name + "(Clone)";
            if (original is GameObject) return clone;
            int idx = srcGo.m_components.IndexOf((Component)original);
            return clone.m_components[idx];
        }
    }

    /// <summary>Deep copy of a GameObject hierarchy with serialized fields, remapping references inside it.</summary>
    internal static class Cloner
    {
        public static GameObject CloneHierarchy(GameObject src, Transform parent, bool worldStays, Action<Transform> place)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = CopyObjects(src, map);
            foreach (var pair in map)
                if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
            Vector3 lp = src.transform.localPosition; Quaternion lr = src.transform.localRotation; Vector3 ls = src.transform.localScale;
            if (parent != null) clone.transform.SetParent(parent, false);
            else clone.MoveToScene(SceneManagement.SceneData.Active);
            clone.transform.localPosition = lp; clone.transform.localRotation = lr; clone.transform.localScale = ls;
            if (worldStays) { clone.transform.position = src.transform.position; clone.transform.rotation = src.transform.rotation; }
            place?.Invoke(clone.transform);
            clone.ActivateTree();
            return clone;
        }

        static GameObject CopyObjects(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform, src.m_placeholder, deferred: true);
            go.m_activeSelf = src.m_activeSelf;
            go.tag = src.tag; go.layer = src.layer;
            map[src] = go; map[src.transform] = go.transform;
            go.transform.CopyLocal(src.transform);
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component nc = go.AddComponentDeferred(c.GetType());
                map[c] = nc;
            }
            foreach (Transform child in src.transform.m_children.ToArray())
            {
                GameObject cc = CopyObjects(child.gameObject, map);
                cc.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            foreach (var f in Serialization.SerializedFields(src.GetType()))
                f.SetValue(dst, Remap(f.GetValue(src), map));
            if (src is Behaviour b) ((Behaviour)dst).m_enabled = b.m_enabled;
            if (src is ICloneHook h) h.OnCloned(dst);
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : v;
            if (v is Events.UnityEventBase ev) return ev.CloneFor(t => t != null && map.TryGetValue(t, out var mt) ? mt : t);
            if (v is Array arr && !arr.GetType().GetElementType().IsPrimitive)
            {
                var na = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(Remap(arr.GetValue(i), map), i);
                return na;
            }
            if (v is System.Collections.IList list && v.GetType().IsGenericType)
            {
                var nl = (System.Collections.IList)Activator.CreateInstance(v.GetType());
                foreach (var e in list) nl.Add(Remap(e, map));
                return nl;
            }
            return v;
        }
    }

    /// <summary>Stand-in-only: components that keep state outside serialized fields copy it on Instantiate.</summary>
    internal interface ICloneHook { void OnCloned(Component copy); }
}
