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
                if (typeof(Component).IsAssignableFrom(r.m_Type0) && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            AttachComponent(c);
            // Awake and OnEnable run here only if the object is active and no scene build is under
            // way. During a build they wait for the scene's activation, unlike Unity, where they
            // run inside AddComponent.
            Engine.ComponentAdded(c);
            return c;
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }

        public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return _transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.GetComponents(type)).ToArray();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var c in components.ToList())
                if (c is MonoBehaviour && !c.destroyed) received |= Engine.Call(c, method, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + method + " has no receiver!");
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

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go == null ? null : go.transform; } }
        public override string name { get { return go == null ? base.name : go.name; } set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

        public Rigidbody rigidbody { get { return go.rigidbody; } }
        public Collider collider { get { return go.collider; } }
        public Renderer renderer { get { return go.renderer; } }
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
    }
}
