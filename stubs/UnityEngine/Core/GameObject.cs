// Stand-in for UnityEngine.GameObject (Unity engine): components, active state, tag/layer, lookups and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_template;
        internal bool m_keep;
        bool m_activeSelf = true;
        bool m_activeInHierarchy;
        readonly Transform m_transform;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get { return m_transform; } }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy { get { return m_activeInHierarchy; } }
        public GameObject gameObject { get { return this; } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public GUIText guiText { get { return GetComponent<GUIText>(); } }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool template)
        {
            this.name = name;
            m_template = template;
            m_activeInHierarchy = !template;
            m_transform = new Transform();
            Attach(m_transform);
            EngineLoop.Objects.Add(this);
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            RefreshActive();
        }

        internal void RefreshActive()
        {
            Transform parent = m_transform.parent;
            bool now = !m_template && m_activeSelf && !m_destroyed && (parent == null || parent.gameObject.m_activeInHierarchy);
            if (now == m_activeInHierarchy) return;
            m_activeInHierarchy = now;
            foreach (Component c in m_components.ToArray())
            {
                var b = c as Behaviour;
                if (b != null && !b.m_destroyed && m_activeInHierarchy == now) b.ActiveChanged(now);
            }
            if (m_activeInHierarchy != now) return;
            foreach (Transform child in m_transform.m_children.ToArray()) child.gameObject.RefreshActive();
        }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
            var b = c as Behaviour;
            if (b != null && m_activeInHierarchy) b.ActiveChanged(true);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components) if (c is T && !c.m_destroyed) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            Collect(list, false, false);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, true, includeInactive);
            return list.Count > 0 ? list[0] : default(T);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            Collect(list, true, includeInactive);
            return list.Find(type.IsInstanceOfType);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, true, includeInactive);
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.parent)
            {
                if (!t.gameObject.m_activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        void Collect<T>(List<T> list, bool children, bool includeInactive)
        {
            if (children && !includeInactive && !m_activeInHierarchy) return;
            foreach (Component c in m_components) if (c is T && !c.m_destroyed) list.Add((T)(object)c);
            if (children)
                foreach (Transform child in m_transform.m_children) child.gameObject.Collect(list, true, includeInactive);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component c in m_components.ToArray())
                if (c is MonoBehaviour && !c.m_destroyed && LifeCycle.HasMethod(c, methodName))
                {
                    received = true;
                    LifeCycle.CallWithArg(c, methodName, value, false);
                }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineLoop.Objects)
                if (go.m_activeInHierarchy && go.MatchesPath(name)) return go;
            return null;
        }

        bool MatchesPath(string path)
        {
            string[] parts = path.TrimStart('/').Split('/');
            Transform t = m_transform;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != parts[i]) return false;
            return !path.StartsWith("/") || t == null;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString(), typeof(MeshFilter), typeof(MeshRenderer));
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else go.AddComponent<BoxCollider>();
            return go;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineLoop.Objects.FindAll(go => go.m_activeInHierarchy && go.tag == tag).ToArray();
        }
    }

    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }
}
