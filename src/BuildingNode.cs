/*
 * Shows one building entry in the building list: assigning Building fills the sprite, labels,
 * buttons and lock mark from a BuildingInfo, with counts taken from the injected BuildingManager.
 * The constructor registers a prefab loader that looks a building name up in the manager's
 * repertory, assigns the result and derives the preference key for the "new" marker. After that,
 * UpdateView runs every frame to refresh the lock state, counts, selection highlight and new
 * marker. Filter changes show or hide the whole node by building type.
 */
using Libs;
using Libs.Unity;
using Libs.Unity.Attributes;
using MyDebuger;
using UnityEngine;
using Voxel.Module.Building;
public class BuildingNode : YcBehaviour
{
	private BuildingInfo _building;
	public UISprite Displayer;
	public GameObject LockMark;

	public UILabel Title;
	public UILabel Level;
	public UILabel BuildingCount;
	public UILabel Cost;
	public UILabel NameLabel;
	public UILabel Gain;
	public GameObject Select;

	public UILabel HaveBuilding;
	public BuildingButton BuildingButton;
	public ViewBuildingButton ViewButton;
	public GameObject NewMark;
	public string BuildingNew;
	[MonoBean]
	BuildingDetail _detail;
	[MonoBean]
	BuildingManager _buildingManager;
	[MonoBean]
	BuildingPanel panel;
	[MonoBean]
	BuildingMap map;

	public BuildingNode()
	{
		// The loader is registered only once per key, so later instances keep the first one. The
		// loader relies on _buildingManager already being injected on the loaded object when it
		// runs.
		if (!PrefabLoader.Loaders.ContainsKey("BuildingNode2"))
		{
			PrefabLoader.Loaders["BuildingNode2"] = new System.Action<GameObject, string>((obj, name) =>
			{
				BuildingNode node = obj.GetComponent<BuildingNode>();
				node.Building = node._buildingManager.Repertory[name];
				node.BuildingNew = name + "_New";
			});
		}
	}

	public BuildingInfo Building
	{
		get { return _building; }
		set
		{
			_building = value;
			if (Displayer != null)
			{
				Displayer.spriteName = _building.BuildingName;
			}
			if (Title != null)
			{
				Title.text = _building.BuildingName;
			}
			if (NameLabel != null)
			{
				NameLabel.text = _building.BuildingName;
			}
			if (ViewButton != null)
			{
				ViewButton.Building = _building;
			}
			if (Level != null)
			{
				Level.text = string.Format("Lv. {0}", _building.Level);
			}
			// A building with no gold gain and no experience gain shows how many more can be built
			// instead of its yield.
			bool NeedBuild = _building.GainGold == 0 && _building.GainExp == 0;
			if (Gain != null)
			{
				if (NeedBuild)
				{
					Gain.alignment = NGUIText.Alignment.Center;
					// Remaining is max minus built, floored at zero: with a max of 5 and 2 built
					// it shows 3, and with a max of 3 and 5 built it shows 0.
					Gain.text = string.Format("Remaining:\n[FFC90E]{0}[-]",
												Mathf.Max(_buildingManager.GetMaxCount(_building) -
													_buildingManager.GetCount(_building.BuildingName), 0));
				}
				else
				{
					Gain.alignment = NGUIText.Alignment.Left;
					string goldText = string.Empty;
					// Each yield line appears only when it is nonzero, so gold 10 with exp 0 gives
					// just the gold line, including its trailing line break.
					if (_building.GainGold != 0)
					{
						goldText = string.Format("[gold][sub]+{0}[/sub]\n", _building.GainGold);
					}
					string expText = string.Empty;
					if (_building.GainExp != 0)
					{
						expText = string.Format("[xp][sub]+{0}[/sub]", _building.GainExp);
					}
					Gain.text = goldText + expText;
				}
			}
			if (BuildingCount != null)
			{
				BuildingCount.text = string.Format("{0}/{1}",
													_buildingManager.GetCount(_building.BuildingName),
													_buildingManager.GetMaxCount(_building));
			}
			if (this.BuildingButton != null)
			{
				this.BuildingButton.BuildingInfo = value;
			}
			if (LockMark != null)
			{
				LockMark.SetActiveRecursively(_buildingManager.IsLock(_building));
			}
		}
	}
	void Start()
	{
		BuildingFilter.OnFilterChanged += OnFilterChanged;
	}
	void OnDestroy()
	{
		BuildingFilter.OnFilterChanged -= OnFilterChanged;
	}
	void OnFilterChanged(string filter)
	{
		try
		{
			if (_buildingManager == null)
			{
				return;
			}
			// Any filter other than "ALL" keeps only the nodes whose BuildingType equals it
			// visible. A node with no building is left as it is.
			if (filter != "ALL")
			{
				if (_building != null)
				{
					gameObject.SetActiveRecursively(_building.BuildingType == filter);
					if (_building.BuildingType == filter)
					{
						if (LockMark != null)
						{
							LockMark.SetActiveRecursively(_buildingManager.IsLock(_building));
						}
					}
				}
			}
			else
			{
				gameObject.SetActiveRecursively(true);
				if (LockMark != null)
				{
					LockMark.SetActiveRecursively(_buildingManager.IsLock(_building));
				}
			}
		}
		catch (System.Exception e)
		{
			MyDebuger.Debuger.LogError(e);
		}
	}
	void OnEnable()
	{
		try
		{
			BuildingCount.text = string.Format("{0}/{1}",
													_buildingManager.GetCount(_building.BuildingName),
													_buildingManager.GetMaxCount(_building));
			UpdateView();
			// isFirst limits this to the first enable, and the coroutine waits one frame before
			// clicking.
			if (isFirst)
			{
				isFirst = false;
				StartCoroutine(ClickLater());
			}
		}
		catch (System.Exception)
		{
		}
	}
	bool isFirst = true;
	System.Collections.IEnumerator ClickLater()
	{
		yield return null;
		// Only the entry named "Well" triggers the view button's first click.
		if (_building.BuildingName == "Well")
		{
			ViewButton.FirstClick();
		}
	}
	public void UpdateView()
	{
		if (_building == null)
		{
			return;
		}
		// Counts and the remaining text are refreshed only when a lock mark is assigned.
		if (LockMark != null)
		{
			LockMark.SetActiveRecursively(_buildingManager.IsLock(_building));
			BuildingCount.text = string.Format("{0}/{1}",
													_buildingManager.GetCount(_building.BuildingName),
													_buildingManager.GetMaxCount(_building));
			bool NeedBuild = _building.GainGold == 0 && _building.GainExp == 0;
			if (NeedBuild)
			{
				Gain.text = string.Format("Remaining:\n[FFC90E]{0}[-]",
											Mathf.Max(_buildingManager.GetMaxCount(_building) -
												_buildingManager.GetCount(_building.BuildingName), 0));
			}
		}
		if (Select != null)
		{
			Select.SetActiveRecursively(_detail.Current == _building);
		}
		if (_buildingManager.IsLock(_building))
		{
			NewMark.SetActiveRecursively(false);
		}
		else
		{
			// The new marker shows for an unlocked building until the preference under BuildingNew
			// becomes nonzero. Locked buildings never show it.
			if (BuildingNew != null)
			{
				NewMark.SetActiveRecursively(Pref.GetInt(BuildingNew, 0) == 0);
			}
			else
			{
				NewMark.SetActiveRecursively(false);
			}
		}
	}
	void Update()
	{
		UpdateView();
	}
	void Click()
	{
		map.Show(Building);
		panel.gameObject.SetActiveRecursively(false);
	}
}
