// Stand-in for UnityEngine.GameObject (Unity engine API): written from the game's calls.
// Components, activation with Unity's Awake/OnEnable/OnDisable order, tags, layers, messages by name,
// and the placeholder rules of shared/DESIGN.md for authored content that the repository does not hold.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        static readonly List<GameObject> s_all = new List<GameObject>();
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_placeholder;
        internal SceneData m_scene;
        Transform m_transform;
        string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false, false) { }
        public GameObject(string name, params Type[] components) : this(name, false, false, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool rect, bool placeholder, bool deferred)
        {
            this.name = name;
            m_placeholder = placeholder;
            m_transform = rect ? new RectTransform() : new Transform();
            m_transform.Attach(this);
            m_components.Add(m_transform);
            s_all.Add(this);
            if (!deferred) MoveToScene(SceneData.Active);
        }

        internal static IEnumerable<GameObject> AllLive() { return s_all.Where(g => !g.m_destroyed).ToArray(); }
        internal static void Forget(GameObject go) { s_all.Remove(go); }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any integer is accepted as a layer here. Unity logs an error for layers outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag, and CompareTag accepts any string too. Unity reports an
        /// error for a tag that is not defined in the tag list.
        /// </summary>
        public string tag { get { return m_tag; } set { m_tag = value; } }
        public Scene scene { get { return new Scene(transform.root.gameObject.m_scene); } }
        public bool CompareTag(string t) { return m_tag == t; }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed || !m_activeSelf) return false;
                Transform p = m_transform.parent;
                if (p != null) return p.gameObject.activeInHierarchy;
                return m_scene != null && m_scene != SceneData.Assets;
            }
        }
        [Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        internal void MoveToScene(SceneData scene)
        {
            if (m_scene == scene) return;
            bool was = activeInHierarchy;
            m_scene?.roots.Remove(this);
            m_scene = scene;
            if (m_transform.parent == null) scene?.roots.Add(this);
            if (!was && activeInHierarchy) ActivateTree();
        }

        internal void SwapTransform(Transform t)
        {
            t.CopyLocal(m_transform);
            foreach (Transform c in m_transform.m_children.ToArray()) c.SetParentRaw(t);
            Transform p = m_transform.parent;
            int idx = p != null ? p.m_children.IndexOf(m_transform) : -1;
            if (p != null) { p.m_children[idx] = t; t.m_parent = p; }
            m_components[m_components.IndexOf(m_transform)] = t;
            m_transform.m_destroyed = true;
            m_transform = t;
            t.Attach(this);
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (!value && was) DeactivateTree();
            if (value && !was && activeInHierarchy) ActivateTree();
        }

        /// <summary>Runs Awake/OnEnable on every component that is now active in the hierarchy.</summary>
        internal void ActivateTree()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in m_components.ToArray()) c.OnBecameActive();
            foreach (Transform child in m_transform.m_children.ToArray())
                if (child.gameObject.m_activeSelf) child.gameObject.ActivateTree();
        }

        internal void DeactivateTree()
        {
            foreach (Transform child in m_transform.m_children.ToArray())
                if (child.gameObject.m_activeSelf) child.gameObject.DeactivateTree();
            foreach (Component c in m_components.ToArray()) c.OnBecameInactive();
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = AddComponentDeferred(type);
            if (c is Transform) return c;
            Placeholders.FillFields(c, 0);
            if (activeInHierarchy) c.OnBecameActive();
            return c;
        }

        internal Component AddComponentDeferred(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(m_transform)) return m_transform;
                var t = (Transform)Activator.CreateInstance(type, true);
                SwapTransform(t);
                return t;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (need != null && !need.IsAbstract && GetComponentRaw(need) == null) AddComponentDeferred(need);
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            m_components.Add(c);
            return c;
        }

        internal Component GetComponentRaw(Type type)
        {
            foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            Component c = GetComponentRaw(type);
            // On a placeholder object, a missing component is created and returned. Unity would
            // return null.
            if (c == null && m_placeholder && Placeholders.CanMake(type)) c = AddComponent(type);
            return c;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in m_components) if (!c.m_destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return m_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component c = GetComponentsInChildren(type, includeInactive).FirstOrDefault();
            // When nothing matches, a component is added to the first placeholder in the subtree.
            // Unity would return null.
            if (c != null || !Placeholders.CanMake(type)) return c;
            GameObject authored = FirstPlaceholder(includeInactive);
            return authored != null ? authored.AddComponent(type) : null;
        }
        /// <summary>The first placeholder (authored content) in this subtree, this object first.</summary>
        GameObject FirstPlaceholder(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            if (m_placeholder) return this;
            foreach (Transform child in m_transform.m_children)
            {
                GameObject p = child.gameObject.FirstPlaceholder(includeInactive);
                if (p != null) return p;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> result) { GetComponentsInChildren(false, result); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            CollectChildren(type, includeInactive, list);
            return list.ToArray();
        }
        void CollectChildren(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(GetComponents(type));
            foreach (Transform child in m_transform.m_children.ToArray()) child.gameObject.CollectChildren(type, includeInactive, list);
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        /// <summary>
        /// Components on inactive parents are returned here as well. Unity's form without
        /// includeInactive skips inactive GameObjects.
        /// </summary>
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_transform; t != null; t = t.parent)
            {
                Component c = t.gameObject.GetComponentRaw(type);
                if (c != null) return c;
            }
            return null;
        }
        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        /// <summary>
        /// Messages reach this object even when it is inactive. Unity does not send messages to
        /// inactive objects.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (Component c in m_components.ToArray())
                if (c is MonoBehaviour mb && !c.m_destroyed) found |= Messages.Call(mb, methodName, value, true);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        /// <summary>
        /// The options argument is ignored and "no receiver" is never logged here, because every
        /// level uses DontRequireReceiver. Unity logs an error when RequireReceiver finds no
        /// receiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            foreach (Transform child in m_transform.m_children.ToArray())
                child.gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string path = name.TrimStart('/');
            bool rooted = name.StartsWith("/");
            foreach (GameObject go in SceneData.AllRoots())
            {
                if (!go.activeInHierarchy) continue;
                int slash = path.IndexOf('/');
                if (slash < 0) { if (go.name == path) return go; }
                else if (go.name == path.Substring(0, slash))
                {
                    Transform t = go.transform.FindNoPlaceholder(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                if (rooted || slash >= 0) continue;
                Transform deep = FindDeep(go.transform, path);
                if (deep != null) return deep.gameObject;
            }
            if (!rooted && path.Contains("/"))
                foreach (GameObject go in SceneData.AllRoots())
                {
                    if (!go.activeInHierarchy) continue;
                    Transform deep = FindDeepPath(go.transform, path);
                    if (deep != null) return deep.gameObject;
                }
            return null;
        }
        static Transform FindDeep(Transform t, string name)
        {
            foreach (Transform c in t.m_children)
            {
                if (!c.gameObject.activeInHierarchy) continue;
                if (c.name == name) return c;
                Transform r = FindDeep(c, name);
                if (r != null) return r;
            }
            return null;
        }
        static Transform FindDeepPath(Transform t, string path)
        {
            foreach (Transform c in t.m_children)
            {
                if (!c.gameObject.activeInHierarchy) continue;
                Transform r = c.parent.FindNoPlaceholder(path);
                if (r != null && r.gameObject.activeInHierarchy) return r;
                r = FindDeepPath(c, path);
                if (r != null) return r;
            }
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag gives an empty array here. Unity throws for a tag that is not
            // defined.
            return AllLive().Where(g => g.activeInHierarchy && g.m_tag == tag).ToArray();
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            switch (type)
            {
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule: go.AddComponent<CapsuleCollider>(); break;
                // Cylinder, Plane and Quad all get a BoxCollider here, and no mesh is assigned. In
                // Unity a Cylinder gets a CapsuleCollider, and a Plane or Quad gets a
                // MeshCollider.
                default: go.AddComponent<BoxCollider>(); break;
            }
            return go;
        }
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
