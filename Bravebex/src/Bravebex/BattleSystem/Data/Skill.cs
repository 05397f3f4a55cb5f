namespace Bravebex.BattleSystem.Data
{
	/// <summary>
	/// Skill ids a caster's prefab is looked up by; the same numbers as SkillIDs.
	/// </summary>
	public enum Skill
	{
		Sweep = SkillIDs.SweepID,
		SmallJet = SkillIDs.JetID,
		BigJet = SkillIDs.DashID,
		BreakB = SkillIDs.BreakID,
		Parry = SkillIDs.ParryID,
	}
}
