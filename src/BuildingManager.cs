/*
 * Keeps the list of placed buildings and writes each blueprint into the world's chunks. Cells
 * start as pending schema cells, and the player fills them one at a time, which counts down
 * RestBlocks until OnFinish pays out gold, gems and experience. Buildings and purchase counts are
 * kept in Pref, and Load must run first, as Awake does, because it creates _buildings and
 * _buildingBuyDict. Every frame the nearest unfinished building is looked up and Hint is moved to
 * its first pending cube.
 */
using Libs;
using Libs.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;
using Voxel;
using Voxel.Math;
using Voxel.World;
using Voxel.World.Block;
using Voxel.Module.Building;
using Libs.Unity.Attributes;

public class BuildingManager : YcBehaviour, IEnumerable, IEnumerable<BuildingInstance>, ISavable
{
	[Serializable]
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

	[Serializable]
	public class NamePair
	{
		public string Name;

		public int Count;
	}

	public GameObject Hint;

	public TextAsset Csv;

	/// <summary>
	/// When set, any BuildingInfo for which it returns false is reported locked by IsLock.
	/// </summary>
	public static Func<BuildingInfo, bool> Limit = null;

	public List<string> BuildingList;

	public BuildingRepertory Repertory;

	[MonoBean]
	protected UnityWorld _world;

	[MonoBean]
	private Player _player;

	[Persistent]
	[SerializeField]
	private List<BuildingInstance> _buildings;

	[MonoBean]
	private Achievement _achievement;

	/// <summary>
	/// Set by PlaceBuildingBlock so that the OnFillBuildingBlock callback knows which building's
	/// pending list to extend.
	/// </summary>
	private BuildingInstance _building;

	private BuildingInstance _nearBuilding;

	private List<NamePair> _buyBuildingNum = new List<NamePair>();

	/// <summary>
	/// Extra purchased slots, keyed by building name; Save rebuilds _buyBuildingNum from it.
	/// </summary>
	private Dictionary<string, NamePair> _buildingBuyDict;

	public event Action<BuildingInstance> OnStart;

	public event Action<BuildingInstance> OnRemove;

	public event Action<BuildingInstance> OnFinish;

	public event Action<BuildingInstance> NearChanged;

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public int GetCount(string building)
	{
		int count = 0;
		for (int i = 0; i < _buildings.Count; i++)
		{
			BuildingInstance buildingInstance = _buildings[i];
			if (buildingInstance.Name == building)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Returns the first building whose bounds contain the location, or null if there is none.
	/// </summary>
	public BuildingInstance Find(Vector3i location)
	{
		BuildingInstance result = _buildings.Find((BuildingInstance building) => building.Bounds.Contains(location));
		return result;
	}

	/// <summary>
	/// Rejects boxes that reach above Config.ChunkY or start below layer 1.
	/// </summary>
	public bool Available(Bounds b)
	{
		if (b.max.y > Config.ChunkY)
		{
			return false;
		}
		if (b.min.y < 1f)
		{
			return false;
		}
		// The height is stretched to 10000 so that any building overlapping the footprint in x and
		// z blocks placement, whatever its height.
		b = new Bounds(b.center, new Vector3(b.size.x, 10000f, b.size.z));
		for (int i = 0; i < _buildings.Count; i++)
		{
			BuildingInstance buildingInstance = _buildings[i];
			if (buildingInstance.Bounds.Intersects(b))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The blueprint size rotated about y must equal to - from. For a 4x3x2 blueprint at 90 degrees
	/// the rotation gives (2,3,-4), which becomes (2,3,4) after taking absolute values. Because
	/// that size is never negative, to must lie at or above from on each axis, or the method
	/// throws.
	/// </summary>
	public BuildingInstance Add(Vector3i from, Vector3i to, int rotation, BuildingInfo buildingInfo, bool finish = false)
	{
		byte[,,] blocks = buildingInfo.Data.Blocks;
		Vector3 rotatedSize = Quaternion.Euler(0f, rotation, 0f) * new Vector3(blocks.GetLength(0), blocks.GetLength(1), blocks.GetLength(2));
		rotatedSize.x = Mathf.Abs(rotatedSize.x);
		rotatedSize.y = Mathf.Abs(rotatedSize.y);
		rotatedSize.z = Mathf.Abs(rotatedSize.z);
		if (rotatedSize != to - from)
		{
			MyDebuger.Debuger.Log(Quaternion.Euler(0f, rotation, 0f) * new Vector3(blocks.GetLength(0), blocks.GetLength(1), blocks.GetLength(2)));
			MyDebuger.Debuger.Log(to - from);
			throw new Exception();
		}
		BuildingInstance buildingInstance = new BuildingInstance(buildingInfo, new Vector3i(Mathf.Min(from.x, to.x), Mathf.Min(from.y, to.y), Mathf.Min(from.z, to.z)), new Vector3i(Mathf.Max(from.x, to.x), Mathf.Max(from.y, to.y), Mathf.Max(from.z, to.z)), rotation);
		_buildings.Add(buildingInstance);
		if (!finish)
		{
			PlaceBuilding(buildingInstance, blocks);
		}
		else
		{
			PlaceAndFinishBuilding(buildingInstance, blocks);
		}
		// Awake's handler for this saves both the player and the buildings, so the new building is
		// already in _buildings when that save happens.
		if (this.OnStart != null)
		{
			this.OnStart(buildingInstance);
		}
		return buildingInstance;
	}

	/// <summary>
	/// OnRemove fires before any cell is cleared. Only cells flagged Schema are emptied, so ground
	/// filled under the building stays.
	/// </summary>
	public void Remove(BuildingInstance building)
	{
		if (this.OnRemove != null)
		{
			this.OnRemove(building);
		}
		Vector3i.CubeLoop(building.From, building.To, delegate (Vector3i pos)
		{
			if ((_world.State[pos] & BlockState.Schema) == BlockState.Schema)
			{
				_world.Block[pos] = 0;
				_world.State[pos] = BlockState.Nothing;
			}
		});
		_buildings.Remove(building);
	}

	/// <summary>
	/// Maps an offset inside the building's box to a blueprint index, with size taken from the
	/// unrotated blueprint. For size.x=4 at 90 degrees, v=(1,0,2) gives (4-1-2,0,1)=(1,0,1). Any
	/// angle other than 90, 180 or 270, including 0 and negative angles, returns v unchanged.
	/// </summary>
	private static Vector3i Rotate(Vector3i v, Vector3i size, int r)
	{
		switch (r % 360)
		{
		default:
			return v;
		case 90:
			return new Vector3i(size.x - 1 - v.z, v.y, v.x);
		case 180:
			return new Vector3i(size.x - 1 - v.x, v.y, size.z - 1 - v.z);
		case 270:
			return new Vector3i(v.z, v.y, size.z - 1 - v.x);
		}
	}

	/// <summary>
	/// Writes the blueprint as already built, fills the ground beneath it, then sets RestBlocks to
	/// zero and fires OnFinish.
	/// </summary>
	private void PlaceAndFinishBuilding(BuildingInstance buildingInstance, byte[,,] blocks)
	{
		Vector3i from = buildingInstance.From;
		Vector3i to = buildingInstance.To;
		int rotation = buildingInstance.Rotation;
		Vector3i size = new Vector3i(blocks.GetLength(0), blocks.GetLength(1), blocks.GetLength(2));
		// ij.y holds the world z coordinate. Each column first writes its floor layer at From.y,
		// then the layers above it.
		Vector2i.RectLoop(new Vector2i(from.x, from.z), new Vector2i(to.x, to.z), delegate (Vector2i ij)
		{
			int x = ij.x;
			int y = ij.y;
			int baseY = buildingInstance.From.y;
			var chunk = _world.Chunk[x, 0, y];
			Vector3i index = Rotate(new Vector3i(x - from.x, 0, y - from.z), size, rotation);
			byte b = blocks[index.x, index.y, index.z];
			// Adding the chunk size before the second modulo maps negative coordinates into the
			// chunk. With ChunkX=16 and x=-3, -3%16 is -3, then 13%16 gives 13.
			Vector3i localCell = new Vector3i((Config.ChunkX + x % Config.ChunkX) % Config.ChunkX, baseY, (Config.ChunkZ + y % Config.ChunkZ) % Config.ChunkZ);
			int existing = chunk.GetBlock(localCell.x, localCell.y, localCell.z);
			if (existing == 0)
			{
				_world.RemoveBlock(x, baseY, y);
			}
			if (b != 0)
			{
				// Only non-empty floor cells are recorded here. The list is cleared again at the
				// end of this method.
				buildingInstance.BuildingCubes.Add(new Vector3i(x, baseY, y));
			}
			chunk.SetBlock(localCell.x, localCell.y, localCell.z, b);
			chunk.SetState(localCell.x, localCell.y, localCell.z, (b == 0) ? BlockState.Nothing : (BlockState.Discorver | BlockState.Schema | BlockState.Select));
			// to.y is exclusive: with to - from equal to the blueprint size, the last layer
			// written is From.y + size.y - 1.
			for (int i = from.y + 1; i < to.y; i++)
			{
				index = Rotate(new Vector3i(x - from.x, i - from.y, y - from.z), size, rotation);
				b = blocks[index.x, index.y, index.z];
				chunk.SetBlock(localCell.x, i, localCell.z, b);
				chunk.SetState(localCell.x, i, localCell.z, (b == 0) ? BlockState.Nothing : (BlockState.Discorver | BlockState.Schema | BlockState.Select));
			}
		});
		// Empty cells in layers 1 to From.y-1 under the footprint are filled with the block found
		// at layer 1, or TUDI when that cell is empty. Each filled cell gets that block's default
		// state.
		for (int i = buildingInstance.From.x; i < buildingInstance.To.x; i++)
		{
			for (int j = buildingInstance.From.z; j < buildingInstance.To.z; j++)
			{
				var chunk = _world.Chunk[i, 0, j];
				Vector3i localColumn = new Vector3i((Config.ChunkX + i % Config.ChunkX) % Config.ChunkX, 1, (Config.ChunkZ + j % Config.ChunkZ) % Config.ChunkZ);
				byte fillBlock = chunk.GetBlock(localColumn.x, 1, localColumn.z);
				fillBlock = ((fillBlock != 0) ? fillBlock : (byte)BlockInfo.TUDI);
				for (int k = 1; k < buildingInstance.From.y; k++)
				{
					if (chunk.GetBlock(localColumn.x, k, localColumn.z) == 0)
					{
						chunk.SetBlock(localColumn.x, k, localColumn.z, fillBlock);
						chunk.SetState(localColumn.x, k, localColumn.z, BlockDef.List[fillBlock].State);
					}
				}
			}
		}
		buildingInstance.RestBlocks = 0;
		buildingInstance.BuildingCubes.Clear();
		if (buildingInstance.Finish && this.OnFinish != null)
		{
			this.OnFinish(buildingInstance);
		}
	}

	/// <summary>
	/// Same layout as PlaceAndFinishBuilding, but the cells are left pending. Floor cells get
	/// Discorver|Air|Schema and upper cells Air|Shadow|Schema, and RestBlocks keeps the blueprint's
	/// count.
	/// </summary>
	private void PlaceBuilding(BuildingInstance buildingInstance, byte[,,] blocks)
	{
		Vector3i from = buildingInstance.From;
		Vector3i to = buildingInstance.To;
		int rotation = buildingInstance.Rotation;
		Vector3i size = new Vector3i(blocks.GetLength(0), blocks.GetLength(1), blocks.GetLength(2));
		Vector2i.RectLoop(new Vector2i(from.x, from.z), new Vector2i(to.x, to.z), delegate (Vector2i ij)
		{
			int x = ij.x;
			int y = ij.y;
			int baseY = buildingInstance.From.y;
			var chunk = _world.Chunk[x, 0, y];
			Vector3i index = Rotate(new Vector3i(x - from.x, 0, y - from.z), size, rotation);
			byte b;
			// Logs the computed index and the blueprint size before rethrowing when Rotate yields
			// an index outside the array.
			try
			{
				b = blocks[index.x, index.y, index.z];
			}
			catch (Exception ex)
			{
				MyDebuger.Debuger.Log(index);
				MyDebuger.Debuger.Log(new Vector3(blocks.GetLength(0), blocks.GetLength(1), blocks.GetLength(2)));
				throw ex;
			}
			Vector3i localCell = new Vector3i((Config.ChunkX + x % Config.ChunkX) % Config.ChunkX, baseY, (Config.ChunkZ + y % Config.ChunkZ) % Config.ChunkZ);
			int existing = chunk.GetBlock(localCell.x, localCell.y, localCell.z);
			if (existing == 0)
			{
				_world.RemoveBlock(x, baseY, y);
			}
			if (b != 0)
			{
				// Floor cells are the first fillable cells; upper cells join BuildingCubes later
				// through OnFillBuildingBlock as neighbours get filled.
				buildingInstance.BuildingCubes.Add(new Vector3i(x, baseY, y));
			}
			chunk.SetBlock(localCell.x, localCell.y, localCell.z, b);
			chunk.SetState(localCell.x, localCell.y, localCell.z, (b == 0) ? BlockState.Nothing : (BlockState.Discorver | BlockState.Air | BlockState.Schema));
			for (int i = from.y + 1; i < to.y; i++)
			{
				index = Rotate(new Vector3i(x - from.x, i - from.y, y - from.z), size, rotation);
				b = blocks[index.x, index.y, index.z];
				chunk.SetBlock(localCell.x, i, localCell.z, b);
				chunk.SetState(localCell.x, i, localCell.z, (b == 0) ? BlockState.Nothing : (BlockState.Air | BlockState.Shadow | BlockState.Schema));
			}
		});
		for (int i = buildingInstance.From.x; i < buildingInstance.To.x; i++)
		{
			for (int j = buildingInstance.From.z; j < buildingInstance.To.z; j++)
			{
				var chunk = _world.Chunk[i, 0, j];
				Vector3i localColumn = new Vector3i((Config.ChunkX + i % Config.ChunkX) % Config.ChunkX, 1, (Config.ChunkZ + j % Config.ChunkZ) % Config.ChunkZ);
				byte fillBlock = chunk.GetBlock(localColumn.x, 1, localColumn.z);
				fillBlock = ((fillBlock != 0) ? fillBlock : (byte)BlockInfo.TUDI);
				for (int k = 1; k < buildingInstance.From.y; k++)
				{
					if (chunk.GetBlock(localColumn.x, k, localColumn.z) == 0)
					{
						chunk.SetBlock(localColumn.x, k, localColumn.z, fillBlock);
						chunk.SetState(localColumn.x, k, localColumn.z, BlockDef.List[fillBlock].State);
					}
				}
			}
		}
	}

	/// <summary>
	/// Broadcast callback. A schema cell that has not yet been discovered becomes a visible pending
	/// cell and is appended to _building's BuildingCubes. Errors are logged as warnings, and the
	/// method returns true in every case.
	/// </summary>
	private bool OnFillBuildingBlock(Vector3i pos, int step)
	{
		try
		{
			BlockState blockState = _world.State[pos];
			if (GameUtils.HasFlag(blockState, BlockState.Schema) && !GameUtils.HasFlag(blockState, BlockState.Discorver))
			{
				_building.BuildingCubes.Add(pos);
				_world.State[pos] = (BlockState.Discorver | BlockState.Air | BlockState.Schema);
			}
		}
		catch (Exception e)
		{
			MyDebuger.Debuger.LogWarning(e);
		}
		return true;
	}

	/// <summary>
	/// Returns 0 when the position lies outside the building or the block item's Use fails.
	/// Otherwise it returns the block id taken from the world at that cell.
	/// </summary>
	public int PlaceBuildingBlock(Vector3i position, BuildingInstance building, int index)
	{
		MyDebuger.Debuger.Log("PlaceBuildingBlock");
		// Must be set before the Broadcast below, because OnFillBuildingBlock reads it.
		_building = building;
		Bounds bounds = building.Bounds;
		if (!bounds.Contains(position))
		{
			return 0;
		}
		int block = _world.Block[position];
		BlockItem item = new BlockItem
		{
			Info = new Item.ItemInfo
			{
				Type = "Block",
				MetaInfo = block
			}
		};
		// A block item of the blueprint's own block type is put in the player's hand, and
		// InBuilding is flagged, before Use is called on it.
		_player.Equip[_player.Equip.OnHand] = item;
		_player.Equip.InBuilding = true;
		if (!item.Use(_player))
		{
			return 0;
		}
		MyDebuger.Debuger.Log(position);
		// On success the cell is marked finished and leaves the pending list. Undiscovered schema
		// cells within a 2x2x2 box around it are then revealed.
		_world.State[position] = (BlockState.Discorver | BlockState.Schema | BlockState.Select);
		building.BuildingCubes.Remove(position);
		GameUtils.Broadcast(position, new Bounds(position, new Vector3(2f, 2f, 2f)), OnFillBuildingBlock);
		building.RestBlocks--;
		if (building.Finish && this.OnFinish != null)
		{
			this.OnFinish(building);
		}
		return block;
	}

	/// <summary>
	/// Turns every still-pending cell in the box into a finished cell and counts each one off
	/// RestBlocks. It throws unless the count lands exactly on zero.
	/// </summary>
	public void FinishBuilding(BuildingInstance building)
	{
		if (building == null)
		{
			return;
		}
		MyDebuger.Debuger.Log("Finish:" + building.Name);
		for (int i = building.From.x; i < building.To.x; i++)
		{
			for (int j = building.From.z; j < building.To.z; j++)
			{
				var chunk = _world.Chunk[i, 0, j];
				Vector3i localColumn = new Vector3i((Config.ChunkX + i % Config.ChunkX) % Config.ChunkX, 0, (Config.ChunkZ + j % Config.ChunkZ) % Config.ChunkZ);
				for (int k = building.From.y; k < building.To.y; k++)
				{
					BlockState state = chunk.GetState(localColumn.x, k, localColumn.z);
					if (GameUtils.HasFlag(state, BlockState.Discorver | BlockState.Air | BlockState.Schema) || GameUtils.HasFlag(state, BlockState.Air | BlockState.Shadow | BlockState.Schema))
					{
						chunk.SetState(localColumn.x, k, localColumn.z, BlockState.Discorver | BlockState.Schema | BlockState.Select);
						building.RestBlocks--;
					}
				}
			}
		}
		if (building.RestBlocks != 0)
		{
			throw new Exception("Not Finished!");
		}
		building.BuildingCubes.Clear();
		if (building.Finish && this.OnFinish != null)
		{
			this.OnFinish(building);
		}
	}

	/// <summary>
	/// Finished buildings get float.MaxValue, so only unfinished ones can win. max is compared
	/// against squared distance: the default 9999 means roughly 100 blocks. On equal distances the
	/// earlier building in the list is kept.
	/// </summary>
	public BuildingInstance FindNearBuilding(Vector3 location, float max = 9999f)
	{
		BuildingInstance result = null;
		float nearest = max;
		for (int i = 0; i < _buildings.Count; i++)
		{
			BuildingInstance buildingInstance = _buildings[i];
			float distance = (!buildingInstance.Finish) ? buildingInstance.Bounds.SqrDistance(location) : float.MaxValue;
			if (nearest > distance)
			{
				result = buildingInstance;
				nearest = distance;
			}
		}
		return result;
	}

	public void RemoveBuilding(Vector3i location)
	{
		BuildingInstance building = Find(location);
		Remove(building);
	}

	/// <summary>
	/// Initialises every repertory entry and loads saved state, then hooks the save and reward
	/// handlers. If the finished building's name is not in the repertory, the reward is 10 gold and
	/// 5 experience.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		for (int i = 0; i < Repertory.Buildings.Count; i++)
		{
			Repertory.Buildings[i].Init();
		}
		Load();
		this.OnStart += delegate (BuildingInstance building)
		{
			MyDebuger.Debuger.Log("Building Start:" + building.Name);
			_player.Save();
			Save();
		};
		this.OnFinish += delegate (BuildingInstance building)
		{
			BuildingInfo buildingInfo = Repertory[building.Name];
			if (buildingInfo == null)
			{
				_player.Backpack.Gold += 10;
				_player.Backpack.Gem += 0;
				_player.Exp += 5;
			}
			else
			{
				_player.Backpack.Gold += buildingInfo.GainGold;
				_player.Backpack.Gem += buildingInfo.GainGem;
				_player.Exp += buildingInfo.GainExp;
			}
			_player.Save();
			Save();
		};
		// Schedules a Save through TimeTask with a delay of 3 seconds.
		TimeTask(3f, delegate
		{
			Save();
			return true;
		});
		Hint.SetActiveRecursively(false);
		this.OnStart += delegate (BuildingInstance building)
		{
			Platform.LogEventWithParam("StartBuilding", "name", building.Name);
		};
		this.OnFinish += delegate (BuildingInstance building)
		{
			Platform.LogEventWithParam("FinishBuilding", "name", building.Name);
		};
	}

	public BuildingInstance NearBuilding
	{
		get
		{
			return _nearBuilding;
		}
		set
		{
			// NearChanged fires only when a different reference is assigned, not on every frame.
			if (value != _nearBuilding)
			{
				_nearBuilding = value;
				if (this.NearChanged != null)
				{
					this.NearChanged(_nearBuilding);
				}
			}
		}
	}

	/// <summary>
	/// The hint is shown only when the nearest unfinished building still has pending cubes. It is
	/// placed at the centre of the first pending cube.
	/// </summary>
	private void UpdateNearBuilding()
	{
		NearBuilding = FindNearBuilding(_player.Position);
		bool showHint = false;
		if (_nearBuilding != null && _nearBuilding.BuildingCubes.Count != 0)
		{
			showHint = true;
			Vector3 cell = _nearBuilding.BuildingCubes[0];
			if (Hint.transform.position != cell)
			{
				Hint.transform.position = cell.ToBlockCenter();
			}
		}
		if (Hint.active != showHint)
		{
			Hint.SetActiveRecursively(showHint);
		}
	}

	public void Update()
	{
		UpdateNearBuilding();
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void UpdateBuildingArea()
	{
	}

	/// <summary>
	/// Besides the usual Save, the list is also written as XML under the "BuildingState" key.
	/// </summary>
	public void OnDestroy()
	{
		Save();
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<BuildingInstance>));
		StringBuilder stringBuilder = new StringBuilder();
		xmlSerializer.Serialize(new StringWriter(stringBuilder), _buildings);
		Pref.SetString("BuildingState", stringBuilder.ToString());
		Pref.Save();
	}

	public IEnumerator<BuildingInstance> GetEnumerator()
	{
		return _buildings.GetEnumerator();
	}

	/// <summary>
	/// Every one of four conditions must hold: level, gold, gems, and a current count below
	/// GetMaxCount.
	/// </summary>
	public bool CheckCost(BuildingInfo buildingInfo)
	{
		if (_player.Level >= buildingInfo.Level && _player.Backpack.Gold >= buildingInfo.CostGold && _player.Backpack.Gem >= buildingInfo.CostGem && GetCount(buildingInfo.BuildingName) < GetMaxCount(buildingInfo))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// A null info, a veto from Limit, or a player level below the building's level all count as
	/// locked.
	/// </summary>
	public bool IsLock(BuildingInfo building)
	{
		if (building == null)
		{
			return true;
		}
		if (Limit != null && !Limit(building))
		{
			return true;
		}
		if (_player.Level < building.Level)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Guide mode starts from empty state and reads nothing. Otherwise buildings are loaded per
	/// world under "{WorldName}-BuildingState" and purchase counts from the shared "BuyBuildingNum"
	/// key. A name appearing twice in the saved purchases makes Dictionary.Add throw.
	/// </summary>
	public void Load()
	{
		if (UnityWorld.GuideMode)
		{
			_buildings = new List<BuildingInstance>();
			_buyBuildingNum = new List<NamePair>();
			_buildingBuyDict = new Dictionary<string, NamePair>();
			return;
		}
		string key = string.Format("{0}-BuildingState", _world.WorldName);
		if (Pref.HasKey(key))
		{
			_buildings = Pref.GetObj<List<BuildingInstance>>(key);
		}
		else
		{
			_buildings = new List<BuildingInstance>();
		}
		if (Pref.HasKey("BuyBuildingNum"))
		{
			_buyBuildingNum = Pref.GetObj<List<NamePair>>("BuyBuildingNum");
		}
		else
		{
			_buyBuildingNum = new List<NamePair>();
		}
		_buildingBuyDict = new Dictionary<string, NamePair>();
		for (int i = 0; i < _buyBuildingNum.Count; i++)
		{
			NamePair namePair = _buyBuildingNum[i];
			_buildingBuyDict.Add(namePair.Name, namePair);
		}
	}

	/// <summary>
	/// Does nothing in guide mode, matching Load.
	/// </summary>
	public void Save()
	{
		if (!UnityWorld.GuideMode)
		{
			string key = string.Format("{0}-BuildingState", _world.WorldName);
			Pref.SetObj(key, _buildings);
			_buyBuildingNum = new List<NamePair>();
			foreach (KeyValuePair<string, NamePair> pair in _buildingBuyDict)
			{
				_buyBuildingNum.Add(pair.Value);
			}
			Pref.SetObj("BuyBuildingNum", _buyBuildingNum);
		}
	}

	/// <summary>
	/// MaxNum, plus LevelNum for each level the player is above the building's level, plus
	/// purchased slots. MaxNum 2, player level 5, building level 3, LevelNum 1 and one purchase
	/// give 2+2+1=5. Only the branch without purchases is clamped at zero.
	/// </summary>
	public int GetMaxCount(BuildingInfo building)
	{
		NamePair value = null;
		if (_buildingBuyDict.TryGetValue(building.BuildingName, out value))
		{
			return building.MaxNum + (_player.Level - building.Level) * building.LevelNum + value.Count;
		}
		return Mathf.Max(building.MaxNum + (_player.Level - building.Level) * building.LevelNum, 0);
	}

	/// <summary>
	/// Adds one purchased slot and saves. Unlike BuyBuilding(string), it also logs a BuyBuilding
	/// event.
	/// </summary>
	public void BuyBuiding(BuildingInfo building)
	{
		NamePair value = null;
		if (_buildingBuyDict.TryGetValue(building.BuildingName, out value))
		{
			value.Count++;
		}
		else
		{
			_buildingBuyDict[building.BuildingName] = new NamePair
			{
				Name = building.BuildingName,
				Count = 1
			};
		}
		Save();
		Platform.LogEventWithParam("BuyBuilding", "name", building.BuildingName);
	}

	public void BuyBuilding(string buildingName)
	{
		NamePair value = null;
		if (_buildingBuyDict.TryGetValue(buildingName, out value))
		{
			value.Count++;
		}
		else
		{
			_buildingBuyDict[buildingName] = new NamePair
			{
				Name = buildingName,
				Count = 1
			};
		}
		Save();
	}
}
