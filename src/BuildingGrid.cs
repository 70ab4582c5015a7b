/*
 * Fills a UITable with one child per building name and shows or hides the children by the
 * BuildingFilter category. Start builds the children once from BuildingManager.BuildingList and
 * subscribes to filter changes. A filter change repositions the table and resets the scroll view.
 * OnEnable applies the current filter to every BuildingNode child, always hiding the Guide type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Libs.Unity.Attributes;
using MyDebuger;
using Voxel.Module.Building;
using Voxel.World;


public class BuildingGrid : Libs.YcBehaviour
{
    #region Components
    [MonoBean] private BuildingManager _manager;

    private UITable _grid;

    public UIScrollView ScrollView;

    #endregion

    #region InspectorFields

    public UnityEngine.GameObject prefab;
    public bool EditorMode;

    #endregion

    #region Fields

    public List<string> fileList;
    public List<DateTime> lastTime;
    public bool UseCoroutine;

    #endregion

    void Start()
    {
        _grid = GetComponent<UITable>();
        UpdateList(_manager.BuildingList);

        // listen to the filter change event.
        BuildingFilter.OnFilterChanged += Refresh;
    }

    private bool _first = true;

    private void OnEnable()
    {
        if (_first)
        {
            _first = false;
            // The first enable always resets the filter to ALL.
            BuildingFilter.Current = "ALL";
        }

        // An empty filter is set to ALL and nothing else happens on this enable, so the children
        // keep their previous visibility.
        if (string.IsNullOrEmpty(BuildingFilter.Current))
        {
            BuildingFilter.Current = "ALL";
            return;
        }


        var buildingSpots = GetComponentsInChildren<BuildingNode>();
        if (BuildingFilter.Current == "ALL")
        {
            foreach (var buildingSpot in buildingSpots)
            {
                if (buildingSpot.Building.BuildingType == "Guide")
                {
                    buildingSpot.gameObject.SetActiveRecursively(false);
                }
                else
                {
                    buildingSpot.UpdateView();
                    buildingSpot.gameObject.SetActiveRecursively(true);
                }
            }
        }
        else
        {
            foreach (var buildingSpot in buildingSpots)
            {
                // Outside ALL, a node is shown only when its type equals the filter, and shown
                // nodes are refreshed first.
                var show = buildingSpot.Building.BuildingType == BuildingFilter.Current;
                
                if (buildingSpot.Building.BuildingType == "Guide")
                {
                    buildingSpot.gameObject.SetActiveRecursively(false);
                }else
                {
                    if (BuildingFilter.Current == "ALL")
                    {
                        show = true;
                    }

                    if (show)
                    {
                        buildingSpot.UpdateView();
                    }
                    buildingSpot.gameObject.SetActiveRecursively(show);
                }
                
            }
        }
    }

    void Refresh(string s)
    {
        // hack
        Invoke(new Action(() =>
        {
            // Repositions the table, puts the scroll view back to its start and nudges it by
            // 0.001.
            _grid.Reposition();
            ScrollView.ResetPosition();
            ScrollView.Scroll(0.001f);
        }));
    }

    void OnDestroy()
    {
        // Unsubscribing stops filter changes from calling Refresh on this destroyed grid.
        BuildingFilter.OnFilterChanged -= Refresh;
    }

    private void UpdateList(IList<string> buildings)
    {
        // Old children are destroyed first, so a rebuild does not stack duplicates.
        foreach (var each in _grid.children)
        {
            NGUITools.Destroy(each.gameObject);
        }
        if (UseCoroutine)
        {
            StartCoroutine(UpdateBuildings(buildings));
        }
        else
        {
            for (int i = 0; i < buildings.Count; i++)
            {
                // Tree is skipped, so ["House", "Tree", "Farm"] yields two children.
                if (buildings[i].Equals("Tree")) continue;
                string item = buildings[i];
                var obj = NGUITools.AddChild(gameObject, prefab);
                obj.transform.localScale = UnityEngine.Vector3.one;
                // The loader registered under the prefab's name configures each child from its
                // building name.
                PrefabLoader.Loaders[prefab.name](obj, item);
                if (EditorMode)
                {
                    obj.transform.localScale = UnityEngine.Vector3.one*3;
                }
            }
        }
    }

    /// <summary>
    /// Spreads creation over frames, one child per frame. In EditorMode each child is enlarged to
    /// three times its scale only after its frame has passed.
    /// </summary>
    private IEnumerator UpdateBuildings(IList<string> buildings)
    {
        for (int i = 0; i < buildings.Count; i++)
        {
            if (buildings[i].Equals("Tree")) continue;
            string building = buildings[i];
            var obj = NGUITools.AddChild(gameObject, prefab);
            obj.transform.localScale = UnityEngine.Vector3.one;
            PrefabLoader.Loaders[prefab.name](obj, building);
            yield return null;
            if (EditorMode)
            {
                obj.transform.localScale = UnityEngine.Vector3.one * 3;
            }
        }
    }
}
