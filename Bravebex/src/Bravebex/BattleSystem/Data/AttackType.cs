/*
 * Distinguishes an empty attack from short and remote attacks.
 */
namespace Bravebex.BattleSystem.Data
{
    public enum AttackType
    {
        EmptyAttak,
        ShortAttak,
        RemoteAttak,
    }
}
