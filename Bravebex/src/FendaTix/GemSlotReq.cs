/*
 * Requirements for a gem slot: a level requirement and a star requirement.
 */
namespace FendaTix
{
    public struct GemSlotReq
    {
        public int LevelReq;
        public int StarReq;
    }
}
