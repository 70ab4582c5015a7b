/*
 * Counts each repertory building whose level the player has reached and whose "_New" preference is
 * still 0. It stores that count under "NewBuilding", then reads it back every frame to drive the
 * red dot and the number.
 */
using Libs;
using Libs.Unity;
using Libs.Unity.Attributes;
using MyDebuger;
using UnityEngine;
[RequireComponent(typeof(UIButton))]
public class BuildingPanelButton : YcBehaviour
{
	public GameObject Red;
	public UILabel Num;
	[MonoBean]
	BuildingManager _manager;
	[MonoBean]
	Player _player;
	void Start()
	{
		Red.SetActiveRecursively(false);
	}
	void UpdateNum()
	{
		int count = 0;
		for (int i = 0; i < _manager.Repertory.Buildings.Count; i++)
		{
			var building = _manager.Repertory.Buildings[i];
			if (building.Level <= _player.Level)
			{
				string newKey = building.BuildingName + "_New";
				if (Pref.GetInt(newKey, 0) == 0)
				{
					++count;
				}
			}
		}
		Pref.SetInt("NewBuilding", count);
	}
	void Update()
	{
		UpdateNum();
		int n = Pref.GetInt("NewBuilding");
		Red.SetActiveRecursively(n != 0);
		Num.text = n.ToString();
	}
}
