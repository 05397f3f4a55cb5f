/*
 * Holds a buff's extra score and coin ratios; Merge adds two records field by field, e.g. score
 * ratios 0.1 and 0.2 give 0.3.
 */
using System;

[Serializable]
public struct SummaryBuffData
{
	public float ExtraScoreRatio;
	public float ExtraCoinRatio;

	public static SummaryBuffData Merge(SummaryBuffData lhs, SummaryBuffData rhs)
	{
		lhs.ExtraScoreRatio += rhs.ExtraScoreRatio;
		lhs.ExtraCoinRatio += rhs.ExtraCoinRatio;
		return lhs;
	}
}

public class SummaryBuff : BaseBuff
{
	public SummaryBuffData m_SummaryBuffData;
}
