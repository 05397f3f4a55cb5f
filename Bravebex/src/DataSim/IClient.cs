/*
 * Lets a simulated client expose its player, report its time and skip ahead by whole seconds.
 */
namespace DataSim
{
    public interface IClient
    {
        IPlayer GetPlayer();

        float GetTime();

        void FastFoward(int sec);
    }
}
