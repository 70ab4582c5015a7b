/*
 * Display and sound data for one block id, defaulting to "Air" in the Normal state; the constants
 * hold fixed block ids.
 */
namespace Voxel.World
{
    public class BlockInfo
    {
        public const int CAODI = 1;
        public const int TUDI = 3;
        public const int JIYAN = 17;

        public const byte SHADI = 12;

        public byte BlockType;
        public string Name = "Air";
        public BlockState State = BlockState.Normal;
        public string WalkSound;
        public string PutSound;
    }
}
