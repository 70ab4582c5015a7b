/*
 * Keeps prefab instances in two lists. Instance moves one from unused to used and first creates
 * growSize more when none remain; Free moves it back.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabPool : MonoBehaviour
{
    public int initSize = 4;
    public bool canGrow = true;
    public int growSize = 4;

    public GameObject prefab;

    private List<GameObject> unused;
    private List<GameObject> used;

    public void Clear()
    {
        foreach (GameObject obj in unused)
        {
            Destroy(obj);
        }
        foreach (GameObject obj in used)
        {
            Destroy(obj);
        }
    }

    private void Start()
    {
        // The lists exist only from Start on, so calling Instance, Free or Clear earlier throws on
        // null.
        unused = new List<GameObject>(initSize);
        used = new List<GameObject>(initSize);

        Fill(initSize);
    }

    private void Fill(int size)
    {
        for (int i = 0; i < size; i++)
        {
            unused.Add(Instantiate(prefab) as GameObject);
        }
    }

    public GameObject Instance()
    {
        if (unused.Count == 0)
        {
            Fill(growSize);
        }
        // Taking from the end of the list means the removal shifts no elements.
        GameObject obj = unused[unused.Count - 1];
        unused.RemoveAt(unused.Count - 1);
        used.Add(obj);
        return obj;
    }

    public void Free(GameObject obj)
    {
        used.Remove(obj);
        unused.Add(obj);
    }
}
