/*
 * Pulls finished chunk meshes from the native mc library each frame and copies them into the
 * opaque, alpha-test and transparent meshes of the matching chunk, within a per-frame time budget.
 * State such as instance, the pooled buffers and the quality level is static because UpdateMesh is
 * static. UpdateMesh reaches the component through a weak reference that Start sets and OnDestroy
 * clears. The quality level and the view area adjust shader LOD and fog.
 */
using System;
using System.Diagnostics;
using Libs.Unity.Attributes;
using System.Runtime.InteropServices;
using MyDebuger;
using UnityEngine;
using Voxel.Math;

public class RenderManager : Libs.YcBehaviour
{
	public static int MaxQualityLevel = 3;
	public static int ComputeLevel = 0;

	private static int _qualityLevel;

	/// <summary>
	/// ShaderAndModel is subscribed when the event is initialised, so quality changes reach it
	/// without any registration.
	/// </summary>
	public static event Action<int> LodChanged = ShaderAndModel;

	public static WeakReference instance = null;
	
	public Material[] BlockMaterials;
	
	[MonoBean]
	private ChunkManager _manager;
	
	public bool AutoChange;
	
	private static bool _alloc=true;
	
	/// <summary>
	/// Pool of 100 reusable vertex buffers, where buffer i holds 100*(i+1) vertices, from 100 up to
	/// 10000.
	/// </summary>
	private static RawMeshData[] _meshes;
	
	public static int QualityLevel {
		get { return _qualityLevel; }
		set {
			// The event fires only on a real change. Both values start at 0, so Awake's assignment
			// raises nothing while ComputeLevel stays 0.
			if (_qualityLevel != value) {
				_qualityLevel = value;
				if (LodChanged != null) LodChanged(value);
			}
		}
	}
	
	int count;

	private int _area;

	public int Area {
		get { return _area; }
		set {
			_area = value;
			
			// Below 12 the shader LOD is capped at 1000 with linear fog. From 12 up it is 3000
			// with exponential fog, starting at 70 and ending at 370.
			if (_area < 12) {
				Shader.globalMaximumLOD = 1000;
				RenderSettings.fog = true;
				RenderSettings.fogMode = FogMode.Linear;
			} else {
				Shader.globalMaximumLOD = 3000;
				RenderSettings.fog = true;
				RenderSettings.fogMode = FogMode.Exponential;
				RenderSettings.fogStartDistance = 70f;
				RenderSettings.fogEndDistance = 370f;
			}
			
			// Density shrinks as the area grows. For example, area 6 falls in the second band and
			// sets 0.00013 on every block material and in the render settings. Areas from 12 up
			// keep whatever density was set before.
			if (_area <= 5) {
				float density = 0.00028f;
				foreach (Material material in BlockMaterials) {
					material.SetFloat("FogDensity", density);
				}
				RenderSettings.fogDensity = density;
			} else if (_area <= 7) {
				float density = 0.00013f;
				foreach (Material material in BlockMaterials) {
					material.SetFloat("FogDensity", density);
				}
				RenderSettings.fogDensity = density;
			} else if (_area <= 9) {
				float density = 0.00008f;
				foreach (Material material in BlockMaterials) {
					material.SetFloat("FogDensity", density);
				}
				RenderSettings.fogDensity = density;
			}
			else if(_area <= 11)
			{
				float density = 0.000025f;
				foreach(Material material in BlockMaterials)
				{
					material.SetFloat("FogDensity", density);
				}
				RenderSettings.fogDensity = density;
			}

		}
	}
	
	public static void ShaderAndModel(int level) {
		float ft = 225;
		// Levels outside 0 to 4 leave the shader LOD untouched.
		switch (level) {
		case 0:
			Shader.globalMaximumLOD = 2000;
			ft = 400;
			break;
		case 1:
			Shader.globalMaximumLOD = 2000;
			ft = 260;
			break;
		case 2:
			Shader.globalMaximumLOD = 500;
			ft = 260;
			break;
		case 3:
			Shader.globalMaximumLOD = 200;
			ft = 200;
			break;
		case 4:
			Shader.globalMaximumLOD = 200;
			ft = 200;
			break;
		}
		if (Math.Abs(Screen.dpi) > 0.1f)
			if (Screen.dpi > ft) {
			}
	}

	[DllImport("mc", EntryPoint = "GetUpdateMeshSize")]
	private static extern int GetUpdateMeshSize();

	[DllImport("mc", EntryPoint = "PopMesh")]
	public static extern IntPtr PopMesh();

	[DllImport("mc", EntryPoint = "GetMeshPosition")]
	public static extern void GetMeshPosition(IntPtr chunk, ref Vector3i xyz);

	[DllImport("mc", EntryPoint = "ReleaseMeshData")]
	public static extern void ReleaseMeshData(IntPtr chunk);

	IntPtr data = IntPtr.Zero;

	/// <summary>
	/// Per-frame budget for CheckMesh in milliseconds, compared against its stopwatch.
	/// </summary>
	float maxTime = 2f;
	
	protected override void Awake() {
		base.Awake();
		QualityLevel = ComputeLevel;
	}

	void Start()
	{
		instance = new WeakReference(this);
		// Sets the budget to 2 ms one second after Start.
		StartCoroutine(SetMaxTime(2, 1));
	}

	private System.Collections.IEnumerator SetMaxTime(float t, float sec) {
		yield return new WaitForSeconds(sec);
		maxTime = t;
	}

	private static void UpdateMesh(Vector2i v, IntPtr data) {

		// Returns without touching any mesh if the component is gone or the chunk is unindexed,
		// dead or collected. CheckMesh still releases the native data.
		if (instance == null || !instance.IsAlive){
			return;
		}
		// Once ComputeLevel exceeds 2, pooling is switched off for good and the pool is dropped,
		// since nothing sets _alloc back to true.
		if (ComputeLevel > 2) _alloc = false;

		if (_alloc && _meshes == null) {
			_meshes = new RawMeshData[100];
			for (int i = 0; i < 100; i++) {
				_meshes[i] = new RawMeshData(100 * (i + 1));
			}
		}

		if (!_alloc) {
			_meshes = null;
		}
		
		WeakReference chunkWeak;
		RenderManager ren = instance.Target as RenderManager;
		if (ren == null) {
			return;
		}
		if (ren._manager.Index.TryGetValue(v, out chunkWeak)) {
			Chunk chunk = chunkWeak.Target as Chunk;
			if (chunk == null || chunk.State == Chunk.ChunkState.Died){
				return;
			}

			RawMeshData opaqueData;

			Vector3 opaqueMin = new Vector3();
			Vector3 opaqueMax = new Vector3();

			bool opaqueOwned = false;

			int opaqueVertices = Dll.Instance.GetVertexCount(data, 0);
			Dll.Instance.GetMeshBounds(data, 0, ref opaqueMin, ref opaqueMax);

			// Meshes of 10000 vertices or more, and every mesh while pooling is off, get their own
			// buffer, which is disposed after copying. Otherwise vertices/100 picks the bucket,
			// which always has room: 2550 vertices gives index 25, with space for 2600.
			if (!_alloc || opaqueVertices >= 10000) {
				opaqueData = new RawMeshData(opaqueVertices);
				opaqueOwned = true;
			}else {
				opaqueData = _meshes[opaqueVertices * 100 / 10000];
			}

			
			// Layer 0 is opaque, and layers 1 and 2 below are alpha-test and transparent. Unlike
			// those two, the opaque mesh is filled even when it has no vertices.
			int opaqueElements = Dll.Instance.PeekMesh(data, 0, opaqueData.Ptr);

			opaqueData.vertexCount = opaqueVertices;
			opaqueData.elementCount = opaqueElements;
			Mesh opaqueMesh = chunk.Opaque.mesh;
			opaqueData.ToMesh(opaqueMesh);

			if (opaqueOwned) opaqueData.Dispose();
			opaqueMesh.bounds = new Bounds{min = opaqueMin, max = opaqueMax};
			
			RawMeshData alphaData;

			Vector3 alphaMin = new Vector3();
			Vector3 alphaMax = new Vector3();

			bool alphaOwned = false;

			int alphaVertices = Dll.Instance.GetVertexCount(data, 1);
			Dll.Instance.GetMeshBounds(data, 1, ref alphaMin, ref alphaMax);

			if (!_alloc || alphaVertices >= 10000) {
				alphaData = new RawMeshData(alphaVertices);
				alphaOwned = true;
			}else {
				alphaData = _meshes[alphaVertices * 100 / 10000];
			}

			

			int alphaElements = Dll.Instance.PeekMesh(data, 1, alphaData.Ptr);

			alphaData.vertexCount = alphaVertices;
			alphaData.elementCount = alphaElements;
			// An empty layer clears the chunk's mesh instead of uploading zero vertices.
			if (alphaData.vertexCount != 0) {
				Mesh mesh = chunk.AlphaTest.mesh;
				alphaData.ToMesh(mesh);
				mesh.bounds = new Bounds{min = alphaMin, max = alphaMax};
			}else {
				chunk.AlphaTest.mesh.Clear();
			}

			if (alphaOwned) alphaData.Dispose();
			
			RawMeshData transparentData;

			Vector3 transparentMin = new Vector3();
			Vector3 transparentMax = new Vector3();

			bool transparentOwned = false;

			int transparentVertices = Dll.Instance.GetVertexCount(data, 2);
			Dll.Instance.GetMeshBounds(data, 2, ref transparentMin, ref transparentMax);

			if (!_alloc || transparentVertices >= 10000) {
				transparentData = new RawMeshData(transparentVertices);
				transparentOwned = true;
			}
			else {
				transparentData = _meshes[transparentVertices * 100 / 10000];
			}

			
			int transparentElements = Dll.Instance.PeekMesh(data, 2, transparentData.Ptr);

			transparentData.vertexCount = transparentVertices;
			transparentData.elementCount = transparentElements;
			if (transparentData.vertexCount != 0) {
				Mesh mesh = chunk.Transparent.mesh;
				transparentData.ToMesh(mesh);
				mesh.bounds = new Bounds{min = transparentMin, max = transparentMax};
			}else {
				chunk.Transparent.mesh.Clear();
			}

			if (transparentOwned) transparentData.Dispose();

		}
	}

	void OnDestroy() {
		instance = null;
	}

	void CheckMesh() {
		Stopwatch sw = Stopwatch.StartNew();
		int count = 0;

		if (data == IntPtr.Zero) {
			data = PopMesh();
		}

		Stopwatch timer = Stopwatch.StartNew();

		// If a mesh is pending, at least one is handled per frame because the time check follows
		// the update. The finally block releases each native mesh even when UpdateMesh throws.
		while (data != IntPtr.Zero) {
			Vector3i pos = Vector3i.Zero;
			GetMeshPosition(data, ref pos);

			try {
				UpdateMesh(new Vector2i(pos.x, pos.z), data);
			}
			catch (Exception e)
			{
				Debuger.LogError(e);
			}finally{
				ReleaseMeshData(data);
			}

			++count;

			// Clearing data before the time check means no popped mesh is held across frames.
			data = IntPtr.Zero;
			if (timer.ElapsedMilliseconds > maxTime) {
				break;
			}
			data = PopMesh();
		}
		timer.Stop();
	}

	void Update() {
		CheckMesh();
	}
}
