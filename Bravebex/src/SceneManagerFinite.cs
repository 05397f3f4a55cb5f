/*
 * Finite mode: the next level comes from the current level's NextLevel list, picked
 * quasi-randomly, or else from m_LevelSequence in order. Once the current level has no NextLevel
 * and the sequence is used up, ending the level plays m_ExitStory once, hides the countdown, kills
 * all enemies and stops music instead of starting a transition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SceneManagerFinite : SceneManager
{
	public		List<IndirectReference>	m_LevelSequence;
	public		Story	m_ExitStory;

	private int	m_CurrentIndex = 0;
	private bool		m_InvokedExitStory = false;

	// Quasi-random array
	private QuasiRandom m_QuasiRandom = new QuasiRandom();

	// initializer of game objects
	protected override void	OnAwake()
	{
		currentGameMode = SceneMode.eFinite;
		
		m_CurrentIndex = 0;
		m_InvokedExitStory = false;
		
		// Fields are reset before base.OnAwake, which already calls NextCandidate for the first
		// level.
		base.OnAwake();
	}
	
	// get next candidate of scene level
	protected override IndirectReference NextCandidate()
	{
		// recursive levels
		if (m_SceneLevel != null && m_SceneLevel.NextLevel.Count > 0)
			return m_SceneLevel.NextLevel[m_QuasiRandom.Range(0, m_SceneLevel.NextLevel.Count)];

		// sequential levels
		if (m_CurrentIndex < m_LevelSequence.Count)
			return m_LevelSequence[m_CurrentIndex++];
		
		return null;
	}

	public override void OnInvokeEndLevel()
	{
		if (m_SceneLevel.NextLevel.Count == 0 && m_CurrentIndex == m_LevelSequence.Count)
		{
			if (!m_InvokedExitStory)
			{
				StoryManager.Instance.Spawn(m_ExitStory);
				m_InvokedExitStory = true;
				
				// refine something
				UIInterface.Instance.HideCountDown();
				SceneManager.Instance.KillAll(null);
				
				// stop background music
				SceneManager.Instance.NewBackgroundSound(null, 0);
			}
		}
		else
			base.OnInvokeEndLevel();
	}
	
	// query
	public override bool IsExiting()
	{
		return m_InvokedExitStory;
	}
}
