// Stand-ins for Unity's script attributes and small types (the Unity engine is not here).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// One type only; Unity's also takes two or three.
        /// </summary>
        public RequireComponent(Type t) { m_Type0 = t; }
    }
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
    public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

    public class MissingReferenceException : Exception { public MissingReferenceException() { } }

    [Serializable]
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
        /// <summary>
        /// A fixed table, where Unity reads names from project settings.
        /// </summary>
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Ground", "Checker", "Player", "Animal", "Building", "Map", "Cloud", "NGUI" };
        public static int NameToLayer(string name) { return Array.IndexOf(names, name); }
        public static int GetMask(params string[] layers) { int m = 0; foreach (var l in layers) { var i = NameToLayer(l); if (i >= 0) m |= 1 << i; } return m; }
    }
}
