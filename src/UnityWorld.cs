/*
 * Owns the voxel World, wires it to native libraries and scene managers, and forwards Unity's
 * frame callbacks to it. The constructor builds the World and its block, state and chunk indexes.
 * Awake configures native state, loads optional world data and initialises the managers in a fixed
 * order before World.Start. AddBlock and RemoveBlock edit the indexes and raise events. World.Exit
 * runs once, whichever of LoadScene or OnDestroy comes first.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using MyDebuger;
using Voxel.World;
using Voxel.Math;
using System.Runtime.InteropServices;
using Voxel.World.Block;
using Libs.Unity.Attributes;

[AddComponentMenu("Single/World")]
public class UnityWorld : Libs.YcBehaviour {

	[DllImport("tbb", EntryPoint = "init")]
	static extern int init();
	
	[DllImport("mc", EntryPoint = "SetGuideMode")]
	static extern void SetGuideMode(bool mode);
	
	[DllImport("mc",EntryPoint = "SetWorldData")]
    static extern void SetWorldData(byte[] bytes, int sizeX, int sizeY, int sizeZ);

	[MonoBean][HideInInspector]
	public PrefabManager PrefabManager;

	[MonoBean][HideInInspector]
	public GenSurface Generator;

	[HideInInspector][MonoBean]
	public NativeMesh NativeMesh;

	[MonoBean][HideInInspector]
	public ChunkManager ChunkManager;

	public string WorldName = "default";
	public TextAsset BlockCofig, WorldData;

	public readonly World World;
	public readonly World.BlockIndex Block;
	public readonly World.StateIndex State;
	public readonly World.ChunkIndex Chunk;

	public BlockDef Define;
	
	public static bool GuideMode;
	
	public bool IsGuideMode;
	
	private bool disposed=false;

	public event Action<UnityWorld, BlockEvent> OnBlockAdded;
	public event Action<UnityWorld, BlockEvent> OnBlockRemoved;

	public struct BlockEvent {
		public Vector3i position;
		public byte block;
	}

	public UnityWorld() {
		// A failure in the native init is logged, and construction continues.
		try {
			init();
		}catch(Exception ex) {
			Debuger.Log(ex);
		}
		World = new World();
		Block = World.Block;
		State = World.State;
		Chunk = World.Chunk;
	}

	protected override void Awake() {
		base.Awake();

		if(!Directory.Exists(string.Format("{0}/{1}", Application.persistentDataPath, WorldName)))
			Directory.CreateDirectory(string.Format("{0}/{1}", Application.persistentDataPath, WorldName));

		GuideMode = IsGuideMode;

		// World.Init receives the processor count, or 2 if the system reports zero.
		int count = SystemInfo.processorCount;
		if (count == 0)
			count = 2;
		World.Init(count);
		SetGuideMode(GuideMode);
        
        if(WorldData != null) {
            byte[,,] blocks = Voxel.Module.Building.VoxUtils.LoadFastVolume(WorldData.bytes);
            byte[] data = new byte[blocks.Length];
            // Copies the 3D volume into a flat array in row-major order, with the last index
            // varying fastest. The byte count equals the product of the three dimensions. Without
            // world data, the native side gets null and zero sizes.
            System.Buffer.BlockCopy(blocks, 0, data, 0, blocks.GetLength(0) * blocks.GetLength(1) * blocks.GetLength(2) * sizeof(byte));
            SetWorldData(data, blocks.GetLength(0), blocks.GetLength(1), blocks.GetLength(2));
        }else{
            SetWorldData(null, 0, 0, 0);
        }
        
        this.NativeMesh.Init();
		Dll.Start();
        Generator.Init();
        Dll.Instance.SetConfig(new WorldConfig()
			{ persistentDataPath = Application.persistentDataPath, worldName = WorldName,
			generatorFunc = GenSurface.GenerateWorld, saveTerrain = true});

		// Block definitions are read from BlockCofig before the plants write their states and
		// prefabs into BlockDef, and BlockDef.InitPrefabs runs after that.
		Define.Init(BlockCofig);
		PrefabManager.InitPlantsPrefab();
		BlockDef.InitPrefabs();
		
		ChunkManager.Init();
		World.Start();
	}

	void Update() {
		World.Update();
	}

	protected override void LateUpdate() {
		base.LateUpdate();
		World.LateUpdate();
	}

	void OnDestroy() {
		Debuger.Log("Exit");
		// The disposed flag, shared with LoadScene, keeps World.Exit from running twice.
		if(!disposed) {
			disposed = true;
			World.Exit();
		}
	}

	System.Collections.IEnumerator LoadWelcome(){
		yield return new WaitForEndOfFrame();
		// Waits for the end of the frame before loading the welcome scene.
		Application.LoadLevel("welcome");
	}
	
	public void LoadScene(){
		if(!disposed) {
			disposed = true;			
			World.Exit();
		}
		StartCoroutine(LoadWelcome());
	}
	
	void OnApplicationQuit() {
		Dll.instance.ExitApp();
	}

	public void FixedUpdate() {
		World.FixedUpdate();
	}
	
	public void AddBlock(Vector3i position, byte block) {
		Block[position] = block;
		// The state comes from the block's definition, so the block id must index BlockDef.List.
		State[position] = BlockDef.List[block].State;
	    if (OnBlockAdded != null)
	        OnBlockAdded(this, new BlockEvent {position = position, block = block});
	}

	public void RemoveBlock(int x, int y, int z) {
	    // Immortal blocks keep their block and state, yet the removal event is still raised, with
	    // its block field left at 0.
	    if ((State[x, y, z] & BlockState.Immortal) == 0) {
	        Block[x, y, z] = 0;
	        State[x, y, z] = BlockState.Air;
	    }
	    if (OnBlockRemoved != null)
	        OnBlockRemoved(this, new BlockEvent {position = new Vector3i(x, y, z)});
	}
}
