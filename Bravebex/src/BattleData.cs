using UnityEngine;

/// <summary>
/// Per-fighter life, power and kill rewards.
/// </summary>
[System.Serializable]
public class BattleData
{
    public float LifeMax = 10f;        // Life maximum
    public float LifeCur = 10f;        // Life
    public float PowerMax = 100f;      // Power maximum
    public float PowerCur = 0f;        // Power
    public float BaseAttack = 10f;     // Basic attack damage
    public float AngleAward = 1f;      // Angel Amount award for killing target
    public int ScoreAward = 0;         // Score Award for killing target
    public int DiamondAward = 0;       // Diamond Award for killing target
    public ElementAttribute  Elements;

    /// <summary>
    /// Refills life to its maximum and empties power; the other fields keep their values.
    /// </summary>
    public void Reset()
    {
        LifeCur = LifeMax;
        PowerCur = 0f;
    }
}
