/*
 * Fills a UITable with one prefab instance per item name, reusing existing children and creating
 * only the missing ones. Names come either from a list passed in or from one of four inspector
 * arrays looked up by filter key.
 */
using System;
using System.Collections.Generic;
using Libs;

public class BagGrid : YcBehaviour
{
    private UITable _grid;
    public UnityEngine.GameObject prefab;
    public bool ShowAll;

    public string[] BASE;
    public string[] BASE2;
    public string[] ANIMAL;
    public string[] PLANT;

    public Dictionary<string, string[]> list = new Dictionary<string, string[]>();

    void Start()
    {
        list["BASE"] = BASE;
        list["BASE2"] = BASE2;
        list["ANIMAL"] = ANIMAL;
        list["PLANT"] = PLANT;

        _grid = GetComponent<UITable>();
    }

    public void UpdateList(string filter)
    {
        try
        {
            // An unknown filter throws on the dictionary lookup. The exception is written to the
            // console and the grid is left unchanged.
            UpdateList(list[filter]);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
    }

    public void UpdateList(IList<string> items)
    {
        // Starting from the current child count means that 3 existing cells and 5 items create
        // just 2 new instances.
        for (int i = _grid.children.Count; i < items.Count; i++)
        {
            var go = UnityEngine.Object.Instantiate(
                prefab,
                UnityEngine.Vector3.zero,
                UnityEngine.Quaternion.identity) as UnityEngine.GameObject;

            go.transform.parent = this.transform;
            go.transform.localScale = UnityEngine.Vector3.one;
            go.transform.parent = _grid.transform;
        }

        _grid.Reposition();

        // Every child is hidden first, so cells beyond items.Count stay inactive when the list
        // shrinks.
        NGUITools.SetActiveChildren(_grid.gameObject, false);

        for (int i = 0; i < items.Count; i++)
        {
            var name = items[i];

            var go = _grid.children[i].gameObject;
            if (PrefabLoader.Loaders.ContainsKey(prefab.name))
            {
                // A loader registered under the prefab's name fills the cell with the item name;
                // without one the cell is only shown.
                PrefabLoader.Loaders[prefab.name](go, name);
            }
            go.SetActiveRecursively(true);
        }

        _grid.Reposition();
    }
}
