/*
 * Holds a building's voxel grid of block ids, together with the number of non-empty cells counted
 * once at construction.
 */
namespace Voxel.Module.Building
{
    public class BuildingData
    {
        public byte[,,] Blocks;
        public int Count;
        public BuildingData(byte[,,] data)
        {
            Blocks = data;
            Count = CalcCounts(data);
        }

        /// <summary>
        /// Counts every cell whose byte is nonzero, since 0 marks an empty cell. Example: a 2×2×2
        /// grid with three nonzero bytes gives 3. Count is set only in the constructor, so later
        /// edits to Blocks do not change it.
        /// </summary>
        public static int CalcCounts(byte[,,] data)
        {
            int count = 0;
            for (int i = 0; i < data.GetLength(0); i++)
            {
                for (int j = 0; j < data.GetLength(1); j++)
                {
                    for (int k = 0; k < data.GetLength(2); k++)
                    {
                        byte b = data[i, j, k];
                        if (b==0)
                        {
                            continue;
                        }
                        count++;
                    }
                }
            }
            return count;
        }

    }
}
