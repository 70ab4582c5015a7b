// Stand-in for Unity's Transform (the Unity engine is not here): a hierarchy with local values and
// world values computed through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        Quaternion _localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }

        public Transform parent { get { return _parent; } set { SetParent(value, true); } }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation;
            var before = gameObject != null ? Engine.ActiveBehaviours(gameObject) : null;
            if (_parent != null) _parent.children.Remove(this);
            _parent = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
            if (before != null) Engine.ActivationChanged(gameObject, before);
        }

        public Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int i) { return children[i]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                Transform found = null;
                foreach (var c in t.children) if (c.name == part && !c.destroyed) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (var c in children.ToArray())
                foreach (var d in c.SelfAndDescendants()) yield return d;
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// Unlike Unity, whose lossyScale is read from the world matrix and so reflects parent
        /// rotations, this stub multiplies the scales component by component up the parent chain
        /// and ignores every rotation.
        /// </summary>
        public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localPosition + _localRotation * Vector3.Scale(localScale, p);
            return _parent == null ? local : _parent.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = _parent == null ? p : _parent.InverseTransformPoint(p);
            var q = Quaternion.Inverse(_localRotation) * (local - localPosition);
            return new Vector3(Div(q.x, localScale.x), Div(q.y, localScale.y), Div(q.z, localScale.z));
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Vector3 point) { LookAt(point, Vector3.up); }
        public void LookAt(Vector3 point, Vector3 up)
        {
            var d = point - position;
            if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, up);
        }
    }
}
