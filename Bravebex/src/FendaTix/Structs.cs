/*
 * Plain value structs that group tuning numbers; they are copied on assignment and default to all
 * zeros.
 */
namespace FendaTix
{
    public struct QsCriAtkParam
    {
        public float ProbGain;
        public float DamGain;
    }

    public struct QsKillGainParam
    {
        public int GainPerKillNum;
        public float DamGain;
        public int AccumNumMax;
    }

    public struct QsRageParam
    {
        public float HitGrow;
        public float KillRatio;
        public float RageLastTime;
    }
}
