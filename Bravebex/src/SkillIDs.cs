/// <summary>
/// don't change id. 
/// It is special purpose for battle optimization usage.
/// </summary>
public class SkillIDs
{
    /// <summary>
    /// These values are used directly as skill indices and are compared as literals elsewhere, so
    /// they must stay fixed.
    /// </summary>
    public const int SweepID = 0;
    public const int JetID = 1;
    public const int DashID = 2;
    public const int BreakID = 3;
    public const int SpecialID = 4;
    public const int ParryID = 5;
    public const int DuelBreakID = 6;

    public const int CrashID = 7;
    public const int SeparateDuelID = 8;
}
