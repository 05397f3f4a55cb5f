/*
 * Talent kinds and triggered-attack kinds. Count closes each enum, so its value equals the number
 * of entries before it (9 and 3).
 */
namespace FendaTix
{
    public enum ETalent
    {
        AirAtkGain,
        KillAtkGain,
        KillScoreGain,
        DashAtkGain,
        TriggerLightingAtk,
        TriggerShodowAtk,
        TriggerShield,
        Resurgence,
        ReduceJetCD,

        Count
    }

    public enum ETriggerAtkType
    {
        None,
        Shadow,
        Lighting,
        Count
    }
}
