/*
 * Chooses when damage is checked: on start, by animation trigger, on end, or on a timer.
 */
namespace Bravebex.BattleSystem.Data
{
    public enum DamageCheckType
    {
        DCT_ON_START,
        DCT_BY_ANIMATION_TRIGGER,
        DCT_ON_END,
        DCT_ON_TIMER
    }
}
