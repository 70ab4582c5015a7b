using System.Collections.Generic;
using UnityEngine;
using Voxel.Module.Building;

namespace Scenes
{
    /// <summary>
    /// The buildings the game offers, with their blueprints in assets/buildings: name, type,
    /// unlock level, copies, extra copies per level, costs, gains and the gem price of one more.
    /// </summary>
    public static class Catalogue
    {
        public static BuildingRepertory Repertory()
        {
            var repertory = new BuildingRepertory();
            repertory.Buildings.Add(Building("House", "House", 1, 1, 1, 100, 0, 150, 50, 1, 5));
            repertory.Buildings.Add(Building("Well", "Decoration", 1, 2, 0, 50, 0, 60, 20, 0, 0));
            repertory.Buildings.Add(Building("Tower", "House", 2, 1, 1, 300, 3, 400, 100, 2, 0));
            repertory.Buildings.Add(Building("Flowerbed", "Decoration", 1, 3, 0, 30, 0, 0, 0, 0, 0));
            return repertory;
        }

        public static List<string> BuildingList()
        {
            return new List<string> {"House", "Well", "Tower", "Flowerbed"};
        }

        static BuildingInfo Building(string name, string type, int level, int maxNum, int levelNum, int costGold, int costGem, int gainExp, int gainGold, int gainGem, int buyPrice)
        {
            return new BuildingInfo(name, type, level, maxNum, levelNum, costGold, costGem, gainExp, gainGold, gainGem, buyPrice, TextAsset.FromFile("buildings/" + name + ".bytes"));
        }
    }
}
