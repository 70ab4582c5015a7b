/*
 * Level-up reward dialog. When the player's level changes, it waits and then shows itself once its
 * parent is active and scaled to a visible size. On enable it fills the coin, gem and XP reward
 * labels for the new level, hides zero rewards and spreads the remaining icons across the row. It
 * also lists every building unlocked at exactly that level in a scrollable grid and stores that
 * count. Disabling clears the grid again.
 */
using UnityEngine;
using System.Collections;
using Libs.Unity.Attributes;
using System.Collections.Generic;
using Voxel.Module.Building;

public class UpgradeDialog : Libs.YcBehaviour
{
    [MonoBean]
    Player _player;
    [MonoBean]
    BuildingManager _manager;
    public UIGrid Grid;
    public UILabel Coin;
    public UILabel Gem;
    public UILabel Xp;
    public GameObject ImgCoin;
    public GameObject ImgGem;
    public GameObject ImgXp;
    public UILabel Text;
    public UIScrollView ScrollView;
    public GameObject QuickView;

    protected override void Awake() {
        base.Awake();

        _player.LevelChanged += (i)=>{
            // The coroutine runs on the player, so it can start and keep waiting while this dialog
            // object is inactive.
            _player.StartCoroutine(WaitForShow());
        };
    }

    IEnumerator WaitForShow() {
        yield return new WaitForSeconds(0.3f);

        var parent = transform.parent.gameObject;
        // Waits frame by frame until the parent is active and its scale vector has a magnitude of
        // at least 0.1.
        while (!parent.active || parent.transform.localScale.magnitude < 0.1f) {
            yield return new WaitForEndOfFrame();
        }

        gameObject.SetActiveRecursively(true);
    }

    void OnEnable() {
        Coin.text = string.Format("+ {0}", _player.GetEarnCoin(_player.Level));
        Gem.text = string.Format("+ {0}", _player.GetEarnGem(_player.Level));
        Xp.text = string.Format("+ {0}", _player.GetEarnXp(_player.Level));

        List<GameObject> showItem = new List<GameObject>();

        if (_player.GetEarnCoin(_player.Level) == 0)
            ImgCoin.SetActiveRecursively(false);
        else showItem.Add(ImgCoin);
        if (_player.GetEarnGem(_player.Level) == 0)
            ImgGem.SetActiveRecursively(false);
        else showItem.Add(ImgGem);
        if (_player.GetEarnXp(_player.Level) == 0)
            ImgXp.SetActiveRecursively(false);
        else showItem.Add(ImgXp);

        // Centres the visible icons and keeps their y: one at x 0, two at -45 and 45, three at
        // -85, 0 and 85.
        if (showItem.Count == 1) {
            showItem[0].transform.localPosition = new Vector3(0, showItem[0].transform.localPosition.y, 0);
        } else if (showItem.Count == 2) {
            showItem[0].transform.localPosition = new Vector3(-45, showItem[0].transform.localPosition.y, 0);
            showItem[1].transform.localPosition = new Vector3(45, showItem[1].transform.localPosition.y, 0);
        } else if (showItem.Count == 3) {
            showItem[0].transform.localPosition = new Vector3(-85, showItem[0].transform.localPosition.y, 0);
            showItem[1].transform.localPosition = new Vector3(0, showItem[1].transform.localPosition.y, 0);
            showItem[2].transform.localPosition = new Vector3(85, showItem[2].transform.localPosition.y, 0);
        }

        // Destroy takes effect at the end of the frame, so the child count stays fixed while this
        // loop runs.
        for (int i = 0; i < Grid.transform.childCount; i++) {
            Destroy(Grid.transform.GetChild(i).gameObject);
        }
        Grid.GetChildList().Clear();

        // newCount counts buildings unlocked at exactly this level.
        bool hasValue = false;
        int newCount = 0;
        for (int i = 0; i < _manager.Repertory.Buildings.Count; i++) {
            BuildingInfo info = _manager.Repertory.Buildings[i];
            // Only buildings whose level equals the player's current level are added, each as a
            // quick view tied to the shared scroll view.
            if (info.Level == _player.Level) {
                var quickView = Instantiate(QuickView) as GameObject;

                quickView.GetComponent<BuildQuickView>().BuildingName = info.BuildingName;
                var dragScrollView = quickView.AddComponent<UIDragScrollView>();
                dragScrollView.scrollView = ScrollView;

                Grid.AddChild(quickView.transform);
                quickView.transform.localScale = Vector3.one;
                hasValue = true;
                newCount ++;
            }
        }

        // The count is saved under NewBuilding only when not preloading.
        if (!ActiveAllPreload.IsPreload) {
            Pref.SetInt("NewBuilding", newCount);
        }

        // Layout runs now and once more through the behaviour's Invoke helper.
        Grid.Reposition();
        ScrollView.ResetPosition();

        Invoke(()=>{
            Grid.Reposition();
            ScrollView.ResetPosition();
        });

        // The text shows only when at least one building was added.
        Text.enabled = hasValue;
    }

    /// <summary>
    /// Clears the grid so a hidden dialog holds no quick views.
    /// </summary>
    void OnDisable() {
        for (int i = 0; i < Grid.transform.childCount; i++) {
            Destroy(Grid.transform.GetChild(i).gameObject);
        }
        Grid.GetChildList().Clear();
    }
}
