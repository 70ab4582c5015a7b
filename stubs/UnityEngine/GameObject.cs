// Stand-in for Unity's GameObject and Component (the Unity engine is not here): components,
// activation with Awake/OnEnable/OnDisable, lookups, SendMessage, and Unity 4's shortcuts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true, dontDestroy, isPrefab;
        readonly Transform _transform;
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _transform = new Transform();
            AttachComponent(_transform);
            Engine.Register(this);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy { get { return activeSelfFlag && !destroyed && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public bool isStatic { get; set; }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            var before = Engine.ActiveBehaviours(this);
            activeSelfFlag = value;
            Engine.ActivationChanged(this, before);
        }

        public void SetActiveRecursively(bool value)
        {
            var before = Engine.ActiveBehaviours(this);
            foreach (var t in _transform.SelfAndDescendants()) t.gameObject.activeSelfFlag = value;
            Engine.ActivationChanged(this, before);
        }

        internal void AttachComponent(Component c)
        {
            c.go = this;
            c.name = name;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (req != null && typeof(Component).IsAssignableFrom(req) && GetComponent(req) == null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            AttachComponent(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
        public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

        public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return _transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.GetComponents(type)).ToArray();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t.parent) { var c = t.gameObject.GetComponent(typeof(T)); if (c != null) return (T)(object)c; }
            return default(T);
        }

        public bool CompareTag(string t) { return tag == t; }

        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var c in components.ToList())
                if (c is MonoBehaviour && !c.destroyed) received |= Engine.Call(c, method, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + method + " has no receiver!");
        }
        public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
        public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var t in _transform.SelfAndDescendants().ToList())
                if (t.gameObject.activeInHierarchy) t.gameObject.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
        }
        public void SendMessageUpwards(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            for (var t = _transform; t != null; t = t.parent) t.gameObject.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.Trim('/').Split('/');
                foreach (var go in Engine.Objects)
                    if (go.transform.parent == null && go.name == parts[0] && go.activeInHierarchy)
                    {
                        var t = parts.Length == 1 ? go.transform : go.transform.Find(string.Join("/", parts.Skip(1).ToArray()));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go == null ? null : go.transform; } }
        public override string name { get { return go == null ? base.name : go.name; } set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string t) { return go.tag == t; }

        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(string type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return go.GetComponents(type); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public Component GetComponentInChildren(Type type) { return go.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return go.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(method, value, options); }
        public void SendMessage(string method, SendMessageOptions options) { go.SendMessage(method, null, options); }
        public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.BroadcastMessage(method, value, options); }

        public Rigidbody rigidbody { get { return go.rigidbody; } }
        public Collider collider { get { return go.collider; } }
        public Renderer renderer { get { return go.renderer; } }
        public Camera camera { get { return go.camera; } }
        public Animation animation { get { return go.animation; } }
        public AudioSource audio { get { return go.audio; } }
        public ParticleSystem particleSystem { get { return go.particleSystem; } }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                bool was = Engine.IsLive(this);
                enabledFlag = value;
                Engine.EnabledChanged(this, was);
            }
        }
        public bool isActiveAndEnabled { get { return enabledFlag && go != null && go.activeInHierarchy; } }
    }
}
