using System.Collections.Generic;
using UnityEngine;
using Voxel.Math;
using Voxel.World;
using Voxel.World.Block;

namespace Scenes
{
    /// <summary>
    /// The world's objects, as the game and guide scenes hold them: UnityWorld with its block
    /// definitions, the generator, the chunk, mesh, render and cloud managers, and their prefabs.
    /// </summary>
    public static class WorldObjects
    {
        /// <summary>
        /// Builds a Managers child under root, adds each world manager to it, wires the managers to
        /// one another and returns the UnityWorld it configures last. The cloud and chunk templates
        /// are made with no parent, passed to Engine.MakePrefab and handed to the cloud and chunk
        /// managers. The chunk manager is also given the cloud manager and the world. The world
        /// gets the block CSV, the caller's world data, the guide flag and a block definition with
        /// a 256x256 atlas texture.
        /// </summary>
        public static UnityWorld Build(GameObject root, TextAsset worldData, bool guideMode)
        {
            var managers = SceneKit.Child(root, "Managers");
            var nativeMesh = SceneKit.Add<NativeMesh>(managers, "NativeMesh");
            // The prefab manager below draws its meshes from this NativeMesh, which gets one model
            // config holding a single mesh entry.
            nativeMesh.Models.Add(new NativeMesh.MeshConfig { Mesh = new List<NativeMesh.MeshInfo> { new NativeMesh.MeshInfo { Name = "touying01" } } });

            var prefabs = SceneKit.Add<PrefabManager>(managers, "PrefabManager");
            prefabs.Meshes = nativeMesh;
            prefabs.Plants = new List<PrefabManager.Plant> { new PrefabManager.Plant { Id = 100, Name = "hua" }, new PrefabManager.Plant { Id = 101, Name = "xiaocao" } };

            var genModel = SceneKit.Add<GenModel>(managers, "GenModel");
            genModel.Models = new[] { new GenModel.ModelPair { Key = new GenModel.ModelConfig { ModelFile = TextAsset.FromFile("tree.vox.bytes") } } };
            var generator = SceneKit.Add<GenSurface>(managers, "GenSurface");
            generator.GenModel = genModel;
            generator.Biome = new List<GameObject>();
            // Both curves are linear from (0, 0) to (1, 1), so evaluating either at t returns t.
            generator.CurveA = AnimationCurve.Linear(0, 0, 1, 1);
            generator.CurveB = AnimationCurve.Linear(0, 0, 1, 1);
            generator.F1 = 0.01f;
            generator.F2 = 0.02f;

            var clouds = SceneKit.Add<CloudManager>(managers, "CloudManager");
            var cloud = SceneKit.Child(null, "Cloud", typeof(MeshFilter), typeof(MeshRenderer), typeof(Cloud));
            Engine.MakePrefab(cloud);
            clouds.CloudPrefab = cloud;

            var chunks = SceneKit.Add<ChunkManager>(managers, "ChunkManager");
            chunks.Clouds = clouds;
            // The chunk template keeps one MeshFilter per render pass, Opaque, AlphaTest and
            // Transparent, each on its own child with a MeshRenderer.
            var chunk = SceneKit.Child(null, "Chunk");
            var chunkScript = chunk.AddComponent<Chunk>();
            chunkScript.Opaque = SceneKit.Child(chunk, "Opaque", typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshFilter>();
            chunkScript.AlphaTest = SceneKit.Child(chunk, "AlphaTest", typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshFilter>();
            chunkScript.Transparent = SceneKit.Child(chunk, "Transparent", typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshFilter>();
            Engine.MakePrefab(chunk);
            chunks.ChunkPrefab = chunk;

            SceneKit.Add<RenderManager>(managers, "RenderManager").BlockMaterials = new[] { new Material(Shader.Find("Block")) };
            SceneKit.Add<PhysicManager>(managers, "PhysicManager");
            SceneKit.Add<ActorManager>(managers, "ActorManager");

            var world = SceneKit.Add<UnityWorld>(managers, "World");
            // Set here because the world is created after the chunk manager.
            chunks.World = world;
            world.BlockCofig = TextAsset.FromFile("blocks.csv");
            world.WorldData = worldData;
            world.IsGuideMode = guideMode;
            world.Define = new BlockDef
            {
                BlockAtlasConfig = new BlockDef.AtlasInfo { Texture = new Texture2D(256, 256), Atlas = TextAsset.FromFile("blocks.atlas.txt") }
            };
            return world;
        }
    }
}
