/*
 * Holds building data for other code: a CSV text asset, a string list, a BuildingRepertory, and a
 * serializable BuildingConfig row of names, type, level, limits, costs and gains.
 */
using UnityEngine;
using Voxel.Module.Building;
using System.Collections.Generic;

public class Buildings : MonoBehaviour
{
    [System.Serializable]
    public class BuildingConfig
    {
        public string FileName;
        public string BuildingName;
        public string BuildingType;
        public int Level;
        public int MaxNum;
        public int CostGold;
        public int CostGem;
        public int GainExp;
        public int GainGold;
    }
    public TextAsset Csv;

    public List<string> BuildingList;
	public BuildingRepertory Repertory;
}
