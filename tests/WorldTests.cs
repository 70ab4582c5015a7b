/*
 * Checks the voxel world: boot quality probing, chunk loading around a centre, block add and
 * remove events, blocks kept across runs, clouds on a grid, flooring of negative coordinates,
 * block definitions from CSV and atlas, the volume readers and the voxel ray walk. World tests
 * enter through EnterWorld, which loads the game and asks ActorManager to load chunks around an
 * anchor object; the other tests call the parsers and math directly. Chunks are 16 cells wide in x
 * and z, and positions floor toward negative infinity before the chunk corner is taken.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Voxel;
using Voxel.Math;
using Voxel.Module.Building;
using Voxel.World;
using Voxel.World.Block;
using Xunit;

public class WorldTests
{
    /// <summary>
    /// Puts an anchor GameObject at centre and hands it to UpdateArea with the given area, then
    /// waits 0.1 seconds for the chunks to load.
    /// </summary>
    static UnityWorld EnterWorld(GameRun run, Vector3 centre, int area = 1)
    {
        run.Load("game");
        var anchor = new GameObject("Centre");
        anchor.transform.position = centre;
        GameRun.The<ActorManager>().UpdateArea(new List<KeyValuePair<GameObject, int>> { new KeyValuePair<GameObject, int>(anchor, area) });
        run.Type("wait 0.1");
        return GameRun.The<UnityWorld>();
    }

    [Fact]
    public void BootProbesTheQualityThenShowsTheSplash()
    {
        using (var run = new GameRun())
        {
            // Within 0.6 seconds the quality scene sets compute level 3 and a shader LOD of 200
            // and moves on to the begin scene.
            run.Load("quality").Type("wait 0.6");
            Assert.Equal("begin", Application.loadedLevelName);
            Assert.Equal(3, RenderManager.ComputeLevel);
            Assert.Equal(200, Shader.globalMaximumLOD);
            run.NoErrors();
        }
    }

    [Fact]
    public void TheChunksAroundACentreLoadWithGroundAndBlocksAreAddedAndRemoved()
    {
        using (var run = new GameRun())
        {
            var world = EnterWorld(run, new Vector3(-5, 10, 3));
            // x -5 floors into the chunk starting at -16 and z 3 into the one starting at 0.
            Assert.True(GameRun.The<ChunkManager>().Index.ContainsKey(new Vector2i(-16, 0)));
            Assert.NotNull(GameRun.Find("Chunk -16,0"));
            // Generated ground holds block 1 at height 4 and block 17 at height 0.
            Assert.Equal(1, world.Block[-20, 4, 7]);
            Assert.Equal(17, world.Block[-20, 0, 7]);
            var added = new List<UnityWorld.BlockEvent>();
            var removed = new List<UnityWorld.BlockEvent>();
            world.OnBlockAdded += (w, e) => added.Add(e);
            world.OnBlockRemoved += (w, e) => removed.Add(e);
            // An added block is stored with Cell state and raises one added event at its position.
            world.AddBlock(new Vector3i(-3, 5, 2), 7);
            Assert.Equal(7, world.Block[-3, 5, 2]);
            Assert.Equal(BlockState.Cell, world.State[-3, 5, 2]);
            Assert.Equal(new Vector3i(-3, 5, 2), added.Single().position);
            world.RemoveBlock(-3, 5, 2);
            world.RemoveBlock(-3, 0, 2);
            Assert.Equal(0, world.Block[-3, 5, 2]);
            Assert.Equal(17, world.Block[-3, 0, 2]);
            Assert.Equal(2, removed.Count);
            Vector3i hit;
            // With (-3,5,2) removed, a downward ray from 9.5 reaches the ground top at (-3,4,2).
            Assert.True(BlockRay.Raycast(new Ray(new Vector3(-2.5f, 9.5f, 2.5f), Vector3.down), out hit, 20));
            Assert.Equal(new Vector3i(-3, 4, 2), hit);
            run.NoErrors();
        }
    }

    [Fact]
    public void APlacedBlockIsThereInTheNextRunAndLeavingExitsTheWorldOnce()
    {
        var first = new GameRun();
        // The block placed in the first run must be read back from the second run's loaded chunk.
        EnterWorld(first, new Vector3(40, 10, 40)).AddBlock(new Vector3i(41, 5, 42), 7);
        using (var second = first.Restart())
        {
            var world = EnterWorld(second, new Vector3(40, 10, 40));
            Assert.Equal(7, world.Block[41, 5, 42]);
            var index = GameRun.The<ChunkManager>().Index;
            // The first LoadScene unloads every chunk; a second one, after the wait, ends in the
            // welcome scene.
            world.LoadScene();
            Assert.Empty(index);
            world.AddBlock(new Vector3i(41, 5, 42), 6);
            world.LoadScene();
            second.Type("wait 0.1");
            Assert.Equal("welcome", Application.loadedLevelName);
            second.NoErrors();
        }
    }

    [Fact]
    public void AChunkOnTheCloudGridGetsACloudUntilItIsRemoved()
    {
        using (var run = new GameRun())
        {
            // Area 0 around (1,10,1) yields a single cloud at (-64,90,-64); after the player moves
            // to (1030,10,1030) it is at (960,90,960), both 64 short of a multiple of 1024.
            EnterWorld(run, new Vector3(1, 10, 1), 0);
            Assert.Equal(new Vector3(-64, 90, -64), UnityEngine.Object.FindObjectsOfType<Cloud>().Single().transform.position);
            GameRun.The<Player>().transform.position = new Vector3(1030, 10, 1030);
            GameRun.The<ActorManager>().UpdateArea();
            run.Type("wait 0.1");
            Assert.Equal(new Vector3(1024 - 64, 90, 1024 - 64), UnityEngine.Object.FindObjectsOfType<Cloud>().Single().transform.position);
        }
    }

    [Fact]
    public void NegativePositionsFallInTheChunkBelowThem()
    {
        // The cast floors each component, so -0.5 becomes -1 and -16.1 becomes -17; ToChunkPos
        // then rounds -1 and -17 down to -16 and -32.
        Assert.Equal(new Vector3i(-1, 2, -17), (Vector3i)new Vector3(-0.5f, 2.9f, -16.1f));
        Assert.Equal(new Vector2i(-16, -32), new Vector3i(-1, 2, -17).ToChunkPos());
        Assert.Equal(new Vector2i(0, 16), new Vector3i(15, 0, 16).ToChunkPos());
    }

    [Fact]
    public void BlockDefinitionsComeFromTheCsvAndAtlasAndABadRowIsSkipped()
    {
        using (new GameRun())
        {
            Dll.Start();
            // A row with id 30 is appended for the parser to skip, so entry 30 stays Air.
            var csv = File.ReadAllText(Path.Combine(Engine.AssetsPath, "blocks.csv")) + "\n\n30,坏,Bad,nothing.png,,,,,,,walk_stone,put_stone\n";
            var def = new BlockDef { BlockAtlasConfig = new BlockDef.AtlasInfo { Texture = new Texture2D(256, 256), Atlas = TextAsset.FromFile("blocks.atlas.txt") } };
            def.Init(new TextAssetWith(csv));
            Assert.Equal("草地", BlockDef.List[1].Name);
            Assert.Equal("put_stone", BlockDef.List[4].PutSound);
            Assert.Equal("Air", BlockDef.List[30].Name);
            // A 32-pixel sprite at the atlas top-left becomes offset (0, 1 - 32/256) and size
            // 32/256 in texture space of the 256 by 256 texture.
            Assert.Equal(new Vector4(0, 1 - 32 / 256f, 32 / 256f, 32 / 256f), BlockDef.Sprites["caodi_ce.png"]);
            // The prefab keeps state 0 while the definition for id 19 reports Cell.
            Assert.Equal(0, BlockDef.Prefabs[19].State);
            Assert.Equal(BlockState.Cell, BlockDef.List[19].State);
        }
    }

    class TextAssetWith : TextAsset
    {
        /// <summary>
        /// Sets the bytes property through reflection so the test can feed arbitrary CSV text where
        /// a TextAsset is required.
        /// </summary>
        public TextAssetWith(string text) { typeof(TextAsset).GetProperty("bytes").SetValue(this, System.Text.Encoding.UTF8.GetBytes(text), null); }
    }

    [Fact]
    public void VolumesAreReadFromTheFastFormatAndFromMagicaVoxel()
    {
        var fast = new List<byte> { 3, 4, 2, 1, 7 };
        fast.AddRange(BitConverter.GetBytes(2));
        fast.AddRange(new byte[] { 0, 0, 0, 2, 3, 1 });
        // The fast-format reader must return a 3 by 4 by 2 volume with 7 at (2,3,1) and 0 at the
        // other cell checked.
        var volume = VoxUtils.LoadFastVolume(fast.ToArray());
        Assert.Equal(new[] { 3, 4, 2 }, new[] { volume.GetLength(0), volume.GetLength(1), volume.GetLength(2) });
        Assert.Equal(7, volume[2, 3, 1]);
        Assert.Equal(0, volume[1, 1, 1]);

        // The MagicaVoxel reader loads the tree model as a 5 by 7 by 5 volume.
        var tree = VoxUtils.LoadVolume(File.ReadAllBytes(Path.Combine(Engine.AssetsPath, "tree.vox.bytes")));
        Assert.Equal(new[] { 5, 7, 5 }, new[] { tree.GetLength(0), tree.GetLength(1), tree.GetLength(2) });
        Assert.Equal(229, tree[2, 0, 2]);
        Assert.Equal(59, tree[1, 5, 3]);
    }

    [Fact]
    public void AVoxelRayVisitsTheCellsItCrossesInOrder()
    {
        var cells = new List<Vector3i>();
        // Starts at the centre of cell 0 along +x with length 3; the callback returns true once x
        // reaches 2, and the visited list ends there.
        VoxelRaycast.Raycast(new Ray(new Vector3(0.5f, 0.5f, 0.5f), new Vector3(1, 0, 0)), 3, (cell, face) => { cells.Add(cell); return cell.x >= 2; });
        Assert.Equal(new[] { new Vector3i(0, 0, 0), new Vector3i(1, 0, 0), new Vector3i(2, 0, 0) }, cells);
    }
}
