/*
 * Defines integer ids for five skills plus a count, and a plain container for one skill's tuning
 * values.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace FendaTix
{
	public class SkillID
	{
		public const int Sweep = 0;
		public const int Jet = 1;
		public const int Dash = 2;
		public const int Break = 3;
		public const int Special = 4;
		/// <summary>
		/// One past the last id, so it can size arrays indexed by skill id.
		/// </summary>
		public const int Count = 5;
	}

	public class QsSkillParam
	{
		
		public float CoolDown;

		public float AttackCnt;

		public float RatioGain;

		public float BaseGain;

		public float CriAtkProb;

		public float CriAtkGain;

		public float StunTime;

		public float TriggerAtkProb;

		public float TriggerAtkMinInterval;

		public float TriggerAtkRatio;

		public QsSkillParam()
		{
		}

		/// <summary>
		/// Copies all ten fields, so the new object can be changed without touching the source.
		/// </summary>
		public QsSkillParam(QsSkillParam clone)
		{
			CoolDown = clone.CoolDown;
			AttackCnt = clone.AttackCnt;
			RatioGain = clone.RatioGain;
			BaseGain = clone.BaseGain;
			StunTime = clone.StunTime;
			CriAtkProb = clone.CriAtkProb;
			CriAtkGain = clone.CriAtkGain;
			TriggerAtkProb = clone.TriggerAtkProb;
			TriggerAtkMinInterval = clone.TriggerAtkMinInterval;
			TriggerAtkRatio = clone.TriggerAtkRatio;
		}
	}

}
