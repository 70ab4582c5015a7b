/*
 * Offers a gem purchase when the backpack reports a missing item. ShowDialog records the item,
 * shows the animal or plant page and writes the price into Cost. OnClickOK then charges that price
 * and grants the item.
 */
using Libs;
using Libs.Unity;
using Libs.Unity.Attributes;
using MyDebuger;
using System.Collections.Generic;
using UnityEngine;
using Voxel;
public class BuyPlantAndAnimal : YcBehaviour
{
	[MonoBean]
	Backpack backpack;
	[MonoBean]
	Player player;
	[MonoBean]
	PrefabManager manager;
	[MonoBean]
	BagGrid _grid;
	[MonoBean]
	ShopPanel shop;
	public GameObject AnimalPage;
	public GameObject PlantPage;
	public UILabel Cost;
	public UIButton OK;
	public int PlantPackPrice = 100;
	public int PlantPackCount = 20;
	public int AnimalPrice = 10;
	void Start()
	{
		backpack.NoItem += ShowDialog;
		OK.onClick.Add(new EventDelegate(OnClickOK));
	}
	void OnClickOK()
	{
		// The price is read back from the Cost label. With 80 gems and a cost of 100, the gem shop
		// opens and nothing is bought.
		if (backpack.Gem < int.Parse(Cost.text))
		{
			shop.ShowGem();
			return;
		}
		backpack.Gem -= int.Parse(Cost.text);
		if (_current is AnimalItem)
		{
			_current.SetCount(player, _current.Count(player) + 1);
			Platform.LogEventWithParam("BuyAnimal", "type", _current.Info.MetaInfoStr);
		}
		else if (_current is PlantItem)
		{
			// A plant purchase adds PlantPackCount to every plant listed in the grid, not only the
			// missing one.
			foreach (string item in _grid.PLANT)
			{
				Item info = Item.FromString(item);
				info.SetCount(player, info.Count(player) + PlantPackCount);
			}
			Platform.LogEvent("BuyPlant");
		}
		gameObject.SetActiveRecursively(false);
	}

	Item _current;
	void ShowDialog(Item item)
	{
		_current = item;
		// Items that are neither animals nor plants still become current but show no dialog.
		if (item is AnimalItem)
		{
			gameObject.SetActiveRecursively(true);
			PlantPage.SetActiveRecursively(false);
			UpdateAnimal(item);
			Cost.text = AnimalPrice.ToString();
		}
		else if (item is PlantItem)
		{
			gameObject.SetActiveRecursively(true);
			AnimalPage.SetActiveRecursively(false);
			Cost.text = PlantPackPrice.ToString();
		}
	}

	public UILabel AnimalName;

	void OnDisable()
	{
		gameObject.SetActive(false);
	}

	public void UpdateAnimal(Item item)
	{
		Debuger.Log(item.Info.MetaInfoStr);
		string name = item.Info.MetaInfoStr;
		UpdateModelPosition.Clear();
		for (int i = 0; i < Models.childCount; i++)
		{
			GameObject go = Models.GetChild(i).gameObject;
			go.SetActiveRecursively(go.name == name);
			Vector3 pos = go.transform.position;
			// Update reapplies each captured position every frame, holding the models where they
			// stood when the dialog opened.
			UpdateModelPosition.Add(() =>
			{
				go.transform.position = pos;
			});
		}
		AnimalName.text = manager.GetName(name);
	}

	public Transform Models;
	List<System.Action> UpdateModelPosition = new List<System.Action>();
	void Update()
	{
		for (int i = 0; i < UpdateModelPosition.Count; i++)
		{
			System.Action item = UpdateModelPosition[i];
			item();
		}
	}
}
