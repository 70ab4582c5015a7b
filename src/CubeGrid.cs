/*
 * Caches the UIGrid on its own object at Start. Public fields hold a displayer and a prefab, and
 * the body of UpdateList is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Voxel.World;

public class CubeGrid : MonoBehaviour
{
    private UIGrid _grid;

    public BuildingDisplayer Displayer;

    public GameObject prefab;

    // Use this for initialization
    void Start()
    {
        this._grid = GetComponent<UIGrid>();
    }
    public void UpdateList(IList<string> buildings)
    {
    }
}
