/*
 * Spawns one cloud prefab for each grid cell of Size*Scale world units when a chunk on that grid
 * is passed to CreateCloud, and destroys it in RemoveCloud. The clouds dictionary, keyed by chunk
 * position, keeps a cell from getting a second cloud. Init allocates the shared CloudArray and
 * sets up the noise and the Cloud threshold.
 */
using MyDebuger;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Voxel.World;
using Voxel.Math;

public class CloudManager : Libs.YcBehaviour {
	public FastNoise Noise;

	Dictionary<Vector2, GameObject> clouds = new Dictionary<Vector2, GameObject>();
	public GameObject CloudPrefab;
	/// <summary>
	/// Holds Size*H*Size bytes, which is 128*8*128 = 131072 with the defaults, and is allocated by
	/// Init.
	/// </summary>
	public static byte[] CloudArray;

	public static int H = 8;

	public int Size = 128;
	public int Scale = 2;
	public int Height = 90;

	public float Freq = 10;
	public float Threshold2, Threshold = 0.98f, Threshold3, Threshold4;

	public bool IsRunning = false;

	IEnumerator GenerateCloud(Voxel.World.Chunk chunk) {
		int x = chunk.Position.x, y = chunk.Position.y;
		int gap = Size * Scale;

		// Only chunks whose position is a multiple of gap get a cloud. With the defaults gap is
		// 256, so (512,256) qualifies and (128,0) does not.
		if (x % gap != 0 || y % gap != 0)
			yield break;

		Vector2i pos = chunk.Position;

		if (!clouds.ContainsKey(pos)) {
			GameObject cloud = Instantiate(CloudPrefab, new Vector3(pos.x, Height, pos.y), Quaternion.identity) as GameObject;
			cloud.GetComponent<Cloud>().Manager = this;
			cloud.GetComponent<Cloud>().Pos = pos / Scale;
			cloud.transform.localScale = new Vector3(Scale, 1, Scale);
			// Shifts the cloud back by half of Size on x and z, so with the defaults a cloud for
			// chunk (512,256) sits at (448,90,192).
			cloud.transform.position = cloud.transform.position - new Vector3(Size / 2f, 0, Size / 2f);
			clouds[pos] = cloud;
			yield break;
		}
		yield break;
	}

	public void CreateCloud(Voxel.World.Chunk chunk) {
		StartCoroutine(GenerateCloud(chunk));
	}

	public void RemoveCloud(Voxel.World.Chunk chunk) {
	    int x=chunk.Position.x, y=chunk.Position.y;
		int gap = Size * Scale;

		if (x % gap != 0 || y % gap != 0)
			return;

		if(!clouds.ContainsKey(chunk.Position))
			return;
		Destroy(clouds[chunk.Position]);
		clouds.Remove(chunk.Position);
	}

	public void Init() {
		CloudArray = new byte[Size * H * Size];
		Cloud.Threshold = Threshold;
		Noise = new FastNoise(1337);
		Noise.SetFrequency(Freq);
		Noise.SetInterp(FastNoise.Interp.Hermite);
		Noise.SetNoiseType(FastNoise.NoiseType.SimplexFractal);
		Noise.SetFractalType(FastNoise.FractalType.FBM);
		Noise.SetFractalOctaves(2);
	}

	void OnDestroy() {
	}
}
