/*
 * Fills a UIGrid with one item object per string, reusing existing grid children and instantiating
 * prefab for the rest. In Start the strings come from the List text asset, when it is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MyDebuger;

[RequireComponent(typeof(UIGrid))]
public class YcGrid : MonoBehaviour
{
    private UIGrid _grid;
    public GameObject prefab;
    public TextAsset List;
    public string Data;

    void Start()
    {
        _grid = GetComponent<UIGrid>();

        if (List != null)
        {
            // Breaks on any whitespace and skips empty items, so a text of "a b\r\nc\n" yields three
            // items.
            UpdateList(List.text.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries));
        }
    }

    GameObject GetItemObject(int i)
    {
        GameObject obj;
        // Past the current children a new prefab instance is created and appended, so with 2
        // children, index 2 instantiates.
        if (i >= _grid.GetChildList().size)
        {
            obj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            _grid.AddChild(obj.transform);
        }
        else
        {
            obj = _grid.GetChild(i).gameObject;
        }
        return obj;
    }

    public void UpdateList(IList<string> items)
    {
        // Every child is hidden first, so with 5 children and 3 items the last two stay inactive
        // at zero scale.
        foreach (var child in _grid.GetChildList())
        {
            child.gameObject.SetActiveRecursively(false);
            child.localScale = Vector3.zero;
        }

        for (int i = 0; i < items.Count; i++)
        {
            var item = items[i];
            GameObject obj = GetItemObject(i);
            obj.transform.localScale = Vector3.one;
            // A loader must be registered in PrefabLoader.Loaders under the prefab's name; it
            // fills obj from the item string.
            PrefabLoader.Loaders[prefab.name](obj, item);
            obj.SetActiveRecursively(true);
        }
    }
}
