/*
 * Links plant definitions to mesh ids by matching names, then writes each plant's block state and
 * prefab into the static BlockDef tables. It also maps prefab names to display labels.
 */
using UnityEngine;
using System.Collections.Generic;
using Voxel.World;
using Voxel.World.Block;

public class PrefabManager : MonoBehaviour
{
	public NativeMesh Meshes;

	public List<Plant> Plants;

	[System.Serializable]
	public class Plant
	{
		public int Id;

		[HideInInspector]
		public List<int> ModelId = new List<int>();

		public bool Projector;
		
		public string Name;

		public BlockState State = BlockState.QuadPolygon | BlockState.Chequer;
	}

	public void InitPlantsPrefab()
	{
		// Every plant is matched against every mesh of every model, so all meshes that share the
		// plant's name contribute ids.
		for (int i = 0; i < Plants.Count; i++) 
		{
			Plant plant = Plants[i];
			for (int j = 0; j < Meshes.Models.Count; j++) 
			{
				NativeMesh.MeshConfig model = Meshes.Models[j];
				for (int k = 0; k < model.Mesh.Count; k++) 
				{
					NativeMesh.MeshInfo info = model.Mesh[k];
					if(info.Name == plant.Name)
					{
						plant.ModelId.Add(info.Id);
					}
				}
				// After each model, once the plant has any id, a projector plant also gets the id
				// of that model's mesh with the fixed name, if the model has one.
				if(plant.ModelId.Count!=0 && plant.Projector)
				{
					NativeMesh.MeshInfo info = model.Mesh.Find(delegate (NativeMesh.MeshInfo mesh) 
						{
						return mesh.Name == "touying01" ;
					});
				
					if(info!=null)
					{
						plant.ModelId.Add(info.Id);
					}
				}
			}
			// The state is written even when no mesh matched, but a prefab is created only when at
			// least one id was found.
			BlockDef.List[plant.Id].State = plant.State;
			if(plant.ModelId.Count>0)
			{
				BlockDef.Prefabs[plant.Id] = new BlockPrefab(){modelCount = plant.ModelId.Count,models = plant.ModelId.ToArray(),uv=new float[12]};
			}
		}
	}

	public string GetName(string prefabName)
	{
		// Names not listed here are returned unchanged.
		switch(prefabName) {
		case "xiong":return "BEAR";
		case "mao":return "CAT";
		case "niu":return "CATTLE";
		case "ji":return "CHICKEN";
		case "lu":return "DEER";
		case "yazi":return "DUCK";
		case "changjinglu":return "GIRAFFE";
		case "tuzi":return "HARE";
		case "hema":return "HIPPO";
		case "ma":return "HORSE";
		case "shizi":return "LION";
		case "zhu":return "PIG";
		case "xiniu":return "RHINOCEROS";
		case "yang":return "SHEEP";
		case "lang":return "WOLF";
		case "baozi":return "LEOPARD";
		default:return prefabName;
		}
	}
}
