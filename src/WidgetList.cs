/*
 * Registry of widget prefabs that Insert checks instances against. Awake copies the inspector
 * Widgets into a static array, so Insert works only after some WidgetList has awoken.
 * ManagedWidget calls Insert from its Awake and destroys its own object when Insert returns false.
 */
using System;
using System.Collections.Generic;
using MyDebuger;
using UnityEngine;
using Object = UnityEngine.Object;

public class WidgetList : MonoBehaviour
{
    [Serializable]
    public class UIEventArgs : EventArgs
    {
        public string Target;
    }

    [Serializable]
    public class WidgetInfo
    {
        public enum WidgetType
        {
            Panel,
            Dialog,
            CommonWidget,
        }

        public GameObject Prefab;
        public bool Singleton = true;

        /// <summary>
        /// References to destroyed objects are dropped at the next Insert, so a destroyed singleton
        /// can be shown again.
        /// </summary>
        internal List<WeakReference> gameObjects = new List<WeakReference>();
    }

    public WidgetInfo[] Widgets;

    private static WidgetInfo[] _widgets;

    // Use this for initialization
    void Awake()
    {
        _widgets = Widgets;
    }

    public static bool Insert(GameObject go)
    {
        // Matching is by exact name, so the object's name must equal its prefab's name.
        var widget = Array.Find(_widgets, i => i.Prefab.name == go.name);

        if (widget == null)
        {
            throw new Exception("Unmanaged!");
        }
        else if (widget.Singleton)
        {
            widget.gameObjects.RemoveAll(r => r.Target as GameObject == null);
            // A singleton entry rejects the new object while any earlier instance is still alive;
            // non-singleton entries accept every object.
            if (widget.gameObjects.Count != 0)
            {
                return false;
            }
        }

        widget.gameObjects.Add(new WeakReference(go));

        return true;
    }

    public static void Show(GameObject sender, UIEventArgs e)
    {
    }
}
