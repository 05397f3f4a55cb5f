/// <summary>
/// On start, a dash buff calls the character controller's dash for m_DashDurationTime seconds
/// (default 3), a jet buff calls jet, and then the base start runs.
/// </summary>
public class SkillBuff : BaseBuff
{
	public SkillBuff.SkillType m_SkillType;
	public float m_DashDurationTime = 3f;

	protected override void OnStart()
	{
		SkillType skillType = this.m_SkillType;
		if (skillType != SkillBuff.SkillType.eDash)
		{
			if (skillType == SkillBuff.SkillType.eJet)
			{
				CharacterController2D.Instance.JetNow();
			}
		}
		else
		{
			CharacterController2D.Instance.DashNow(this.m_DashDurationTime);
		}
		base.OnStart();
	}

	public enum SkillType
	{
		eDash,
		eJet
	}
}
