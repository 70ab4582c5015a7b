/*
 * Replaces this placeholder with a copy of Prefab. Awake spawns the copy with the placeholder's
 * position, rotation, parent, scale, tag and layer. Start destroys the placeholder and sets the
 * copy active or inactive according to Active. In the static Loaders table, SetLoader overwrites
 * an entry while SetLoaderOnce keeps the first one registered.
 */
using System;
using System.Collections.Generic;
using Libs;
using UnityEngine;

[AddComponentMenu("Utils/PrefabLoader")]
public class PrefabLoader : YcBehaviour
{
    public GameObject Prefab;

    public static Dictionary<string, Action<GameObject, string>> Loaders =
        new Dictionary<string, Action<GameObject, string>>();

    public static void SetLoader(string name, Action<GameObject, string> method)
    {
        Loaders[name] = method;
    }

    public static void SetLoaderOnce(string name, Action<GameObject, string> method)
    {
        if (!Loaders.ContainsKey(name))
        {
            Loaders[name] = method;
        }
    }

    public static void AddLoader(string name, Action<GameObject, string> method)
    {
    }

    private GameObject spawned;

    protected override void Awake()
    {
        base.Awake();
        spawned = Instantiate(Prefab, transform.position, transform.rotation) as GameObject;
        spawned.name = Prefab.name;
        spawned.transform.parent = transform.parent;
        spawned.transform.localScale = transform.localScale;

        spawned.tag = tag;
        spawned.layer = gameObject.layer;
    }

    public bool Active = true;

    public void Start()
    {
        // Destroy takes effect at the end of the frame, so gameObject and spawned can still be
        // used on the following lines.
        Destroy(gameObject);
        Console.WriteLine(gameObject.name);
        spawned.SetActiveRecursively(Active);
    }
}
