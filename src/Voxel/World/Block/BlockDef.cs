/*
 * Builds the block tables used by the world: per-id display info (List) and prefab UV data
 * (Prefabs), both static and sized 256 so a byte block id indexes them directly. Init first
 * computes a normalized UV rectangle for each atlas region into Sprites. It then parses the block
 * CSV row by row through LoadBlocks, which resolves each face's sprite and fills that id's slots.
 * InitPrefabs pushes every prefab to native code and sets the water UVs, so it needs Init to have
 * run first. Because the tables are static, a second Init replaces them for every user.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Voxel.World;
using UnityEngine;
using Debuger = MyDebuger.Debuger;

namespace Voxel.World.Block
{
    [Serializable]
    public class BlockDef
    {
        public AtlasInfo BlockAtlasConfig;
        public Assets.Sources.Atlas BlockAtlas;

        public static List<BlockInfo> List;
        public static List<BlockPrefab> Prefabs;
        public static IDictionary<string, Vector4> Sprites = new Dictionary<string, Vector4>();
        public static IDictionary<int, BlockPrefab.Draw> CustomDrawFunc = new Dictionary<int, BlockPrefab.Draw>();

        /// <summary>
        /// Column 0 is the id, 1 and 2 are names, 3 is the main sprite, 4–9 are face sprites and
        /// 10–11 are sounds; an empty face falls back to the main sprite. An unknown sprite name or
        /// an id outside 0–255 is caught and logged with the id, and the slots stay at their
        /// defaults. Parsing the id and reading columns happen before the try, so those failures
        /// reach the caller.
        /// </summary>
        private static void LoadBlocks(string[] title, string[] strings)
        {
            int id = int.Parse(strings[0]);          //方块ID

            string nameCh = strings[1];                     //方块中文名
            string name = strings[2];                       //方块英文名

            string main = strings[3];
            string left = strings[4];
            string right = strings[5];
            string front = strings[6];
            string top = strings[7];
            string bottom = strings[8];
            string behind = strings[9];

            string walk=strings[10];
            string put =strings[11];

            try
            {
                Vector4 all = Sprites[main];
                Vector4 lt = string.IsNullOrEmpty(left) ? all : Sprites[left];
                Vector4 rt = string.IsNullOrEmpty(right) ? all : Sprites[right];
                Vector4 ft = string.IsNullOrEmpty(front) ? all : Sprites[front];
                Vector4 tp = string.IsNullOrEmpty(top) ? all : Sprites[top];
                Vector4 btm = string.IsNullOrEmpty(bottom) ? all : Sprites[bottom];
                Vector4 bd = string.IsNullOrEmpty(behind) ? all : Sprites[behind];

                BlockPrefab.Draw func = null;
                CustomDrawFunc.TryGetValue(id, out func);
                if (func!=null)
                {
                    Debuger.Log("!!!!!DDD");
                }
                Prefabs[id] =new BlockPrefab
                {
                    draw =func,
                    uv = new float[]
                    {
                        btm.x, btm.y,
                        lt.x, lt.y,
                        ft.x, ft.y,
                        bd.x, bd.y,
                        rt.x, rt.y,
                        tp.x, tp.y
                    },
                    State = id==19?0:1
                };

                // Every block defined in the CSV gets BlockState.Cell.
                List[id] = new BlockInfo
                {
                    Name = nameCh,
                    BlockType = (byte) id,
                    State = BlockState.Cell,
                    WalkSound = walk,
                    PutSound = put,
                };
            }
            catch (Exception e)
            {
                Debuger.Log(id+":"+e);
            }
        }

        public void Init(TextAsset blocks)
        {
            Sprites=new Dictionary<string, Vector4>();
            CustomDrawFunc = new Dictionary<int, BlockPrefab.Draw>();
            List = new List<BlockInfo>();
            Prefabs =new List<BlockPrefab>();
            // One shared BlockPrefab fills all 256 prefab slots, so ids missing from the CSV share
            // a single instance.
            BlockPrefab solid = new BlockPrefab();

            for (int i = 0; i < 256; i++)
            {
                List.Add(new BlockInfo());
                Prefabs.Add(solid);
            }

            BlockAtlas =new Assets.Sources.Atlas(BlockAtlasConfig.Atlas.text);

            float w = BlockAtlasConfig.Texture.width;
            float h = BlockAtlasConfig.Texture.height;

            for (int i = 0; i < BlockAtlas.Images.Count; i++)
            {
                Assets.Sources.Atlas.ImageRegion region =BlockAtlas.Images[i];
                float u = region.X/w;
                float v = region.Y/h;
                // Stores (u, v, width, height) normalized to the texture, with v flipped from the
                // atlas's top-based Y. Example: on a 256-high texture, a region at Y = 0 with
                // SizeY = 32 gives v = 1 - 0 - 0.125 = 0.875 and height 0.125.
                Sprites[region.Name] =new Vector4(u,1-v-region.SizeY/h,region.SizeX/w,region.SizeY/h);
            }
            UnityUtils.ReadCsv(blocks, LoadBlocks);
            // After the CSV pass, slot 19 is set to Cell again and slot 0 is reset to a default
            // BlockInfo, so id 0 stays Air whatever the CSV says; Prefabs[0] is left as loaded.
            List[19].State = BlockState.Cell;
            List[0] = new BlockInfo();
        }

        /// <summary>
        /// Implemented in the native library "mc".
        /// </summary>
        [System.Runtime.InteropServices.DllImport("mc")]
        private static extern void SetWaterUV(float x, float y, float width, float height);

        /// <summary>
        /// Sends every one of the 256 slots, shared defaults included, to Dll. The atlas must
        /// contain "shui.png", or the Sprites lookup throws KeyNotFoundException.
        /// </summary>
        public static void InitPrefabs()
        {
            for (int i = 0; i < Prefabs.Count; i++)
            {
                BlockPrefab bp = Prefabs[i];
                Dll.Instance.AddPrefab(i,bp.uv,bp.State,bp.modelCount,bp.models);
            }
            Vector4 waterSprite = Sprites["shui.png"];
            SetWaterUV(waterSprite.x,waterSprite.y,waterSprite.z,waterSprite.w);
        }

        [Serializable]
        public class AtlasInfo
        {
            public Texture2D Texture;
            public TextAsset Atlas;
        }
    }
}
