/// <summary>
/// Qsmod需要定义的ID
/// </summary>
public class QsModID
{
    //伤害
    public const int Damage = 1;
    //生命上限
    public const int Health = 2;
    //分数加成
    public const int ScoreGain = 3;
    //暴击
    public const int CriAtk = 4;
    //怒气
    public const int Rage = 7;
    //金币加成
    public const int CoinGain = 11;
    //击败(空中敌人) 怒气增强
    public const int AirAtkGain = 12;
    //冲刺后伤害增强
    public const int DamGainAfterDash = 13;
    //每秒护盾值
    public const int ShieldPerSeconds = 14;
    //骑士重生血量值
    public const int ResurgenceHealth = 15;
    //杀敌增伤 目标消灭数量(除了小兵) 伤害加成比例
    public const int KillDamGain = 16;
    //大招击杀奖励
    public const int KillScoreGain = 17;
    //技能param 
    public const int SkillJet = 21;
    /// <summary>
    /// The skill constants are consecutive ids starting at 21.
    /// </summary>
    public const int SkillDash = 22;
    public const int SkillSpecial = 23;
    public const int SkillSweep = 24;
    public const int SkillBreak = 25;

    /// <summary>
    /// Filled once by the static constructor, so lookups never run before all the names are in
    /// place.
    /// </summary>
    private static System.Collections.Generic.Dictionary<int, string> StringMap;

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so every constant registered here must have a
    /// distinct value, or the type initializer fails on first use.
    /// </summary>
    static QsModID()
    {
        StringMap = new System.Collections.Generic.Dictionary<int, string>();
        StringMap.Add(QsModID.Damage, "Damage");
        StringMap.Add(QsModID.Health, "Health");
        StringMap.Add(QsModID.ScoreGain, "ScoreGain");
        StringMap.Add(QsModID.CriAtk, "CriAtk");
        StringMap.Add(QsModID.Rage, "Rage");
        StringMap.Add(QsModID.CoinGain, "CoinGain");
        StringMap.Add(QsModID.AirAtkGain, "AirAtkGain");
        StringMap.Add(QsModID.DamGainAfterDash, "DamGainAfterDash");
        StringMap.Add(QsModID.ShieldPerSeconds, "ShieldPerSeconds");
        StringMap.Add(QsModID.ResurgenceHealth, "ResurgenceHealth");
        StringMap.Add(QsModID.KillDamGain, "KillDamGain");
        StringMap.Add(QsModID.KillScoreGain, "KillScoreGain");
        StringMap.Add(QsModID.SkillJet, "SkillJet");
        StringMap.Add(QsModID.SkillDash, "SkillDash");
        StringMap.Add(QsModID.SkillSpecial, "SkillSpecial");
        StringMap.Add(QsModID.SkillSweep, "SkillSweep");
        StringMap.Add(QsModID.SkillBreak, "SkillBreak");
    }

    /// <summary>
    /// Unknown codes return a fixed placeholder instead of null. For example, getName(5) returns
    /// "Modifier Not Defined!" because no constant is 5.
    /// </summary>
    public static string getName(int code)
    {
        string ret = null;
        StringMap.TryGetValue(code, out ret);
        if( null == ret )
        {
            return "Modifier Not Defined!";
        }
        return ret;
    }
}
