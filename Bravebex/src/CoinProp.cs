/*
 * Scoring prop that adds score, coins and diamonds to the scene totals when devoured while the
 * player character is alive.
 */
using System;
using UnityEngine;

public class CoinProp : BaseProp
{
	public int m_ScoreValue;
    public int m_CoinValue;
    public int m_DiamondValue;
    Animator animator;

	protected override void OnAwake()
	{
		animator = GetComponent<Animator>();
		base.OnAwake();
	}

	protected override void OnStart()
	{
        if (animator != null)
        {
            // Advancing the animator by a random 0–1 s puts coins spawned together out of step.
            animator.Update(UnityEngine.Random.Range(0.0f, 1.0f));
        }

		base.OnStart();
	}

	public override void OnDevoured(PropPicker attractor)
	{
		if(!m_Devoured)
		{
			float buffExtraRatio = 0.0f;
			if(CharacterController2D.Instance.IsAlived())
			{
				BuffPool bpool = CharacterController2D.Instance.GetBuffPool();
				buffExtraRatio = bpool.Buff.Adding.ExtraPropScoreAwardRatio;

				// Only the score takes the buff ratio: 10 points with ratio 0.5 add 15. Coins and
				// diamonds are added unchanged.
				SceneManager.Instance.m_TotalScore += m_ScoreValue * (1.0f + buffExtraRatio);
                SceneManager.Instance.m_TotalCoins += m_CoinValue;
                SceneManager.Instance.m_TotalDiamonds += m_DiamondValue;
			}
			
			base.OnDevoured(attractor);
		}
	}
}
