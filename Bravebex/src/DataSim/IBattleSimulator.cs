/*
 * A battle simulator that Init prepares and whose Simulate returns a result for a player on a
 * field id.
 */
namespace DataSim
{
    public interface IBattleSimulator
    {
        void Init();

        BattleSimResult Simulate(IPlayer p, int filedId);
    }
}
