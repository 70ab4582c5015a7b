/*
 * Parses a MagicaVoxel stream: it checks the "VOX " and MAIN headers, then walks MAIN's child
 * chunks by their declared sizes. It keeps the first SIZE and XYZI pair as a y-up volume of
 * palette indices and replaces the default palette from an RGBA chunk when one is present. A bad
 * header, or no XYZI chunk, throws InvalidDataException.
 */
using System;
using System.IO;
using System.Text;

namespace Voxel.Module.Building
{
    /// <summary>
    /// Reads MagicaVoxel .vox files ("VOX ", chunks MAIN, SIZE, XYZI, RGBA). Only the first model
    /// is read.
    /// </summary>
    public static class VoxImporter
    {
        /// <summary>
        /// Returns palette indices laid out [x, y, z] with y up (the file has z up), 0 for empty.
        /// <paramref name="palette"/> gets 256 colours as 0xAARRGGBB, entry i for index i.
        /// </summary>
        public static byte[,,] FromMagica(BinaryReader reader, out int[] palette)
        {
            palette = DefaultPalette();
            if (ReadId(reader) != "VOX ")
            {
                throw new InvalidDataException("not a MagicaVoxel file");
            }
            reader.ReadInt32();
            if (ReadId(reader) != "MAIN")
            {
                throw new InvalidDataException("MAIN chunk expected");
            }
            int mainContent = reader.ReadInt32();
            int mainChildren = reader.ReadInt32();
            // MAIN's own content is skipped; only its children carry data, and end marks where
            // they stop.
            reader.ReadBytes(mainContent);

            byte[,,] volume = null;
            int sx = 0, sy = 0, sz = 0;
            long end = reader.BaseStream.Position + mainChildren;
            // Twelve bytes are a chunk's id and its two sizes, so a trailing fragment shorter than
            // a header ends the loop.
            while (reader.BaseStream.Position + 12 <= end)
            {
                string id = ReadId(reader);
                int content = reader.ReadInt32();
                int children = reader.ReadInt32();
                // Computed before the body is read, so the seek at the bottom skips any unread
                // content and all nested children.
                long next = reader.BaseStream.Position + content + children;
                if (id == "SIZE" && volume == null)
                {
                    sx = reader.ReadInt32();
                    sy = reader.ReadInt32();
                    sz = reader.ReadInt32();
                }
                else if (id == "XYZI" && volume == null)
                {
                    // The file's y and z swap: a voxel at file (x, y, z) is stored at [x, z, y],
                    // so file z becomes the array's upward index. Voxels outside SIZE are dropped.
                    volume = new byte[sx, sz, sy];
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        byte[] v = reader.ReadBytes(4);
                        if (v[0] < sx && v[1] < sy && v[2] < sz)
                        {
                            volume[v[0], v[2], v[1]] = v[3];
                        }
                    }
                }
                else if (id == "RGBA")
                {
                    for (int i = 0; i < 256; i++)
                    {
                        byte[] c = reader.ReadBytes(4);
                        // File colour i becomes palette entry i + 1, so index 1 in XYZI finds the
                        // first file colour; the 256th file colour has no slot, and entry 0 is set
                        // to 0 for empty.
                        if (i < 255)
                        {
                            palette[i + 1] = Pack(c[0], c[1], c[2], c[3]);
                        }
                    }
                    palette[0] = 0;
                }
                reader.BaseStream.Position = next;
            }
            if (volume == null)
            {
                throw new InvalidDataException("no model in file");
            }
            return volume;
        }

        private static string ReadId(BinaryReader reader)
        {
            byte[] id = reader.ReadBytes(4);
            return id.Length == 4 ? Encoding.ASCII.GetString(id) : "";
        }

        private static int Pack(int r, int g, int b, int a)
        {
            // Alpha goes in the top byte, so an alpha of 0xff gives a negative int.
            return (a << 24) | (r << 16) | (g << 8) | b;
        }

        /// <summary>
        /// MagicaVoxel's palette when the file has no RGBA chunk: a 6x6x6 colour cube, then ramps
        /// of blue, green, red and grey.
        /// </summary>
        private static int[] DefaultPalette()
        {
            int[] palette = new int[256];
            int[] steps = { 0xff, 0xcc, 0x99, 0x66, 0x33, 0x00 };
            int[] ramp = { 0xee, 0xdd, 0xbb, 0xaa, 0x88, 0x77, 0x55, 0x44, 0x22, 0x11 };
            int n = 1;
            foreach (int r in steps)
                foreach (int g in steps)
                    foreach (int b in steps)
                        if (n < 216) palette[n++] = Pack(r, g, b, 0xff);
            foreach (int v in ramp) palette[n++] = Pack(0, 0, v, 0xff);
            foreach (int v in ramp) palette[n++] = Pack(0, v, 0, 0xff);
            foreach (int v in ramp) palette[n++] = Pack(v, 0, 0, 0xff);
            foreach (int v in ramp) palette[n++] = Pack(v, v, v, 0xff);
            return palette;
        }
    }
}
