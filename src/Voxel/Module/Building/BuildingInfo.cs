/*
 * Serializable building definitions holding costs, rewards and limits, plus a TextAsset of packed
 * voxel data. Init decodes that data through VoxUtils.LoadFastVolume into Data and Count. Init
 * must run before Size is read, because Size dereferences Data. FastBuildCost instead falls back
 * to 999999 while Data is null. BuildingRepertory keeps a list of these definitions and finds one
 * by name.
 */
using System;
using System.Collections.Generic;
using Voxel.Math;
using UnityEngine;

namespace Voxel.Module.Building
{
    [Serializable]
    public class BuildingInfo
    {
        public string BuildingName;
        public string BuildingType;
        public int Level;
        public int LevelNum;
        public int MaxNum;
        public int CostGold;
        public int CostGem;
        public int GainExp;
        public int GainGold;
        public int GainGem;
        public int BuyPrice;
        public TextAsset RawBytes;
        /// <summary>
        /// Ten per non-empty block; for example, 37 blocks cost 370. The ceiling changes nothing
        /// because Count is an integer.
        /// </summary>
        public int FastBuildCost
        {
            get
            {
                if (Data==null)
                {
                    return 999999;
                }
                return Mathf.CeilToInt(Data.Count*10f);
            }
        }

        public int Count;
        public BuildingData Data;
        public BuildingInfo(string buildingName, string buildingType, int level, int maxNum, int levelNum, 
            int costGold, int costGem, int gainExp, int gainGold, 
            int gainGem, int buyPrice,TextAsset rawBytes)
        {
            BuildingName = buildingName;
            BuildingType = buildingType;//用于分类，同类型的同时只能建造一座
            Level = level;
            MaxNum = maxNum;
            LevelNum = levelNum;
            CostGold = costGold;
            CostGem = costGem;
            GainExp = gainExp;
            GainGold = gainGold;
            GainGem = gainGem;
            BuyPrice = buyPrice;

            RawBytes = rawBytes;
        }

        /// <summary>
        /// The grid dimensions in x, y, z order, read from the array lengths.
        /// </summary>
        public Vector3i Size
        {
            get
            {
                return new Vector3i(Data.Blocks.GetLength(0),Data.Blocks.GetLength(1),Data.Blocks.GetLength(2));
            }
        }

        public void Init()
        {
            Data =new BuildingData(VoxUtils.LoadFastVolume(RawBytes.bytes));
            Count = Data.Count;
        }
    }

    [Serializable]
    public class BuildingRepertory
    {
        public List<BuildingInfo> Buildings = new List<BuildingInfo>();

        /// <summary>
        /// Linear search that returns the first entry whose BuildingName matches, or null when none
        /// does.
        /// </summary>
        public BuildingInfo this[string name]
        {
            get
            {
                return Buildings.Find(info => info.BuildingName == name);
            }
        }
    }
}
