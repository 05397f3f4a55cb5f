/// <summary>
/// Skill ids of the player's buttons; the same numbers as SkillIDs.
/// </summary>
public static class SkillType
{
    public const int Sweep = SkillIDs.SweepID;
    public const int Jet = SkillIDs.JetID;
    public const int Sprint = SkillIDs.DashID;
    public const int Special = SkillIDs.SpecialID;
}
