/*
 * Holds one placed building: its name, the box from From to To, its rotation and how many of its
 * blocks are still to be placed. Finish turns true once RestBlocks reaches zero.
 */
using System;
using System.Collections.Generic;
using Voxel.Math;
using UnityEngine;

[Serializable]
public class BuildingInstance
{
	public string Name;
	public Vector3i From;
	public Vector3i To;
	public int RestBlocks;
	public int Rotation;
	public bool Free;
	[SerializeField]
	public List<Vector3> BuildingCubes = new List<Vector3>();

	public BuildingInstance(Voxel.Module.Building.BuildingInfo buildingInfo, Vector3i from, Vector3i to, int rotation = 0)
	{
		Name = buildingInfo.BuildingName;
		RestBlocks = buildingInfo.Count;
		From = from;
		To = to;
		// Only reduced modulo 360, so a negative angle such as -90 stays negative.
		Rotation = rotation%360;
	}
	public BuildingInstance()
	{
	}

	public int FastBuildCost
	{
		get
		{
			if (Free) return 0;
			// Ten per remaining block, so 7 blocks left cost 70.
			return Mathf.CeilToInt(RestBlocks * 10f);
		}
	}

	public Bounds Bounds
	{
		get
		{
			return new Bounds()
				{
					min = From,
					max = To,
				};
		}
	}

	public bool Finish { get { return RestBlocks == 0; } }


    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void DrawDebug(float time = 0)
    {
    }
}
