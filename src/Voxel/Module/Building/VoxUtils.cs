/*
 * Loads voxel volumes and remaps their block ids. LoadVolume(string) reads a file from streaming
 * assets and decodes it with VoxImporter.FromMagica. It then builds an id mapping with
 * ReadReflects and rewrites the grid in place with Apply. LoadFastVolume decodes a compact custom
 * byte layout instead. On Android, streaming assets sit inside the package and are fetched through
 * WWW with a busy-wait; other platforms use File.ReadAllBytes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Debuger = MyDebuger.Debuger;

using UnityEngine;

namespace Voxel.Module.Building
{
    public class VoxUtils
    {
        /// <summary>
        /// 从文件读取对应方块
        /// </summary>
        /// <param name="name"></param>
        /// <param name="blocks"></param>
        /// <returns></returns>
        public static BlockReflect[] ReadReflects(string name, byte[,,] blocks)
        {
            List<BlockReflect> list = new List<BlockReflect>();

            try
            {
                MemoryStream fs;
                if (Application.platform == RuntimePlatform.Android)
                {
                    string strPath = Path.Combine(Application.streamingAssetsPath, (name + ".xml"));
                    WWW data = new WWW(strPath);
                    // Spins on the calling thread until the request completes.
                    while (!data.isDone) { }
                    fs = new MemoryStream(data.bytes);
                }
                else
                {
                    string strPath = Path.Combine(Application.streamingAssetsPath, (name + ".xml"));
                    fs =new MemoryStream(File.ReadAllBytes(strPath));
                }

                XmlSerializer serializer = new XmlSerializer(typeof(BlockReflect[]));
                XmlReader reader = XmlReader.Create(fs);
                BlockReflect[] refs = serializer.Deserialize(reader) as BlockReflect[];
                if (refs != null) list.AddRange(refs);
                fs.Close();
            }
            catch (Exception e)
            {
                Debuger.Log(e);
            }

            //查缺补漏
            for (int i = 0; i < blocks.GetLength(0); i++)
            {
                for (int j = 0; j < blocks.GetLength(1); j++)
                {
                    for (int k = 0; k < blocks.GetLength(2); k++)
                    {
                        byte b = blocks[i, j, k];
                        if (b == 0) continue;
                        bool contains = false;
                        // Matching is on real, the file id, with a linear scan for each cell, so
                        // cost grows with cells times entries.
                        for (int l = 0; l < list.Count; l++)
                        {
                            if (list[l].real == b)
                            {
                                contains = true;
                                break;
                            }
                        }
                        if (!contains)
                        {
                            list.Add(new BlockReflect{ current = b, real = b });
                        }
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// 笔记方块对照
        /// </summary>
        /// <param name="reflects"></param>
        /// <param name="blocks"></param>
        public static void Apply(BlockReflect[] reflects,byte[,,] blocks)
        {
            Dictionary<byte,byte> dic = new Dictionary<byte, byte>();
            foreach (var reflect in reflects)
            {
                dic[reflect.real] = reflect.current;
            }
            dic[0] =0;
            
            for (int i = 0; i < blocks.GetLength(0); i++)
            {
                for (int j = 0; j < blocks.GetLength(1); j++)
                {
                    for (int k = 0; k < blocks.GetLength(2); k++)
                    {
                        blocks[i, j, k] = dic[blocks[i, j, k]];
                    }
                }
            }
        }

        /// <summary>
        /// Writes to name.xml relative to the process working directory, not streaming assets, and
        /// overwrites any existing file.
        /// </summary>
        public void WriteReflects(string name, BlockReflect[] reflects)
        {
            using (var fs = new FileStream(name + ".xml", FileMode.Create))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(BlockReflect[]));
                serializer.Serialize(fs, reflects);
            }
        }

        /// <summary>
        /// 读取vox文件
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static byte[,,] LoadVolume(byte[]bytes)
        {
            using (var stream = new MemoryStream(bytes))
            {
                int[] palette;
                // The palette is discarded; only the id grid is returned.
                return VoxImporter.FromMagica(new BinaryReader(stream),out palette);
            }
        }

        /// <summary>
        /// Layout: three bytes for the x, y, z sizes (so each is at most 255), one byte for the
        /// group count, then per group one block id, a 4-byte cell count in machine byte order, and
        /// three coordinate bytes per cell. Example: [2,1,1, 1, 7, 2,0,0,0, 0,0,0, 1,0,0] gives a
        /// 2×1×1 grid with both cells set to 7. Cells not listed stay 0, and truncated input throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static byte[,,] LoadFastVolume(byte[] bytes)
        {
            byte[,,] ret;
            int offset = 0;
            byte x = bytes[offset++];
            byte y = bytes[offset++];
            byte z = bytes[offset++];
            byte groupCount = bytes[offset++];
            ret = new byte[x,y,z];
            for (int i = 0; i < groupCount; i++)
            {
                byte b = bytes[offset++];
                byte[] tbytes =new byte[]
                {
                    bytes[offset++],bytes[offset++],bytes[offset++],bytes[offset++]
                };
                int cellCount = BitConverter.ToInt32(tbytes,0);
                for (int j = 0; j < cellCount; j++)
                {
                    byte xx = bytes[offset++];
                    byte yy = bytes[offset++];
                    byte zz = bytes[offset++];
                    ret[xx,yy,zz] = b;
                }
            }
            return ret;
        }

        /// <summary>
        /// 读取vox文件
        /// </summary>
        /// <param name="vox"></param>
        /// <returns></returns>
        public static byte[,,] LoadVolume(string vox)
        {
            Stopwatch sw = Stopwatch.StartNew();
            byte[] bytes;
            if (Application.platform==RuntimePlatform.Android)
            {
                string strPath = Path.Combine(Application.streamingAssetsPath, vox);
                WWW data = new WWW(strPath);
                while (!data.isDone) { }
                bytes = data.bytes;
            }
            else
            {
                string strPath = Path.Combine(Application.streamingAssetsPath, vox);
                bytes = File.ReadAllBytes(strPath);
            }
            byte[,,] ret = LoadVolume(bytes);
            // The mapping file is looked up by the same path plus ".xml", so "a.vox" reads
            // "a.vox.xml".
            BlockReflect[]  refs = ReadReflects(vox, ret);
            Apply(refs, ret);
            sw.Stop();
            // Elapsed time is logged in Stopwatch ticks, not milliseconds.
            Debuger.LogWarning(sw.ElapsedTicks);
            Debuger.LogWarning("----");
            return ret;
        }

        /// <summary>
        /// real is the id found in the source file; current is the id it becomes after Apply.
        /// </summary>
        public class BlockReflect
        {
            public byte current;
            public byte real;
        }
    }
}
