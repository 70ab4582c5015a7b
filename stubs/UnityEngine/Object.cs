// Stand-in for Unity's object model (the Unity engine is not here): Object with Unity's
// "destroyed equals null" rule, Instantiate cloning a whole object tree, Destroy at frame end.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        readonly int _id = ++_nextId;
        internal bool destroyed;
        string _name = "";

        public virtual string name { get { return _name; } set { _name = value; } }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override int GetHashCode() { return _id; }
        public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }

        public static void Destroy(Object obj) { Engine.Destroy(obj, false); }
        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }

        static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            // Only a GameObject or a Component can be cloned here, and any other Object, such as a
            // Material, fails on this cast, whereas Unity clones such assets too.
            var go = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            using (Engine.Suspend())
            {
                copy = CopyTree(go, map);
                if (go.isPrefab) copy.activeSelfFlag = true;
                copy.name = go.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
                var t = copy.transform;
                t.SetParent(null, true);
                t.position = position ?? go.transform.position;
                t.rotation = rotation ?? go.transform.rotation;
            }
            Engine.Activate(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name);
            map[src] = dst;
            dst.layer = src.layer; dst.tag = src.tag; dst.activeSelfFlag = src.activeSelfFlag;
            var st = src.transform; var dt = dst.transform;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            map[st] = dt;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.AttachComponent(nc);
                map[c] = nc;
                var b = c as Behaviour; if (b != null) ((Behaviour)nc).enabledFlag = b.enabledFlag;
            }
            foreach (var child in st.children.ToList())
            {
                var cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(dt, false);
                cc.transform.localPosition = child.localPosition; cc.transform.localRotation = child.localRotation; cc.transform.localScale = child.localScale;
            }
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (var type = src.GetType(); type != null && type != typeof(Component) && type != typeof(Object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            var o = v as Object;
            if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : v; }
            var arr = v as Array;
            if (arr != null)
            {
                var na = (Array)arr.Clone();
                for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i);
                return na;
            }
            var list = v as IList;
            if (list != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in list) nl.Add(Remap(e, map));
                return nl;
            }
            // Unity serializes a [Serializable] class of the game's by value: each clone gets its own.
            var type = v == null ? null : v.GetType();
            if (type != null && type.IsClass && type.IsSerializable && !(v is Delegate) && !type.Assembly.GetName().Name.StartsWith("System") && type.Assembly != typeof(object).Assembly)
            {
                var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
                CopyFields(v, copy, map);
                return copy;
            }
            // Any other value is shared, not copied, so a public Dictionary or a field of a
            // non-serializable class points to the same instance in both original and clone; Unity
            // serializes neither, so its clone keeps whatever its own field initializer made.
            return v;
        }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (var go in Engine.Objects)
                if (go.activeInHierarchy)
                {
                    if (type.IsInstanceOfType(go)) list.Add(go);
                    foreach (var c in go.components) if (type.IsInstanceOfType(c)) list.Add(c);
                }
            return list.ToArray();
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
    }
}
