using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SceneManagerInfinite : SceneManager
{
	// class definition
	[Serializable]
	public class LevelSplit
	{
		public		int							Start;
		/// <summary>
		/// Levels from Start to End inclusive use this split's candidates.
		/// </summary>
		public		int							End;	// -1 for no ending
		public		List<IndirectReference>		Candidates;
		public		List<float>					Weights;
		public		List<float>					NormalizedWeights;

		public LevelSplit() {}
	}
	
	// level split, starting from 1, to +INF
	[HideInInspector]
	public		List<LevelSplit> m_LevelSplits;
	
	// private fields
	private	int	m_CachedLevelSplit = 0;	// 0 based index to cache the level split
	
	private QuasiRandom m_QuasiRandom = new QuasiRandom();

	// initializer of game objects
	protected override void OnAwake()
	{
		currentGameMode = SceneMode.eInfnite;
		
		Validate();
		
		m_CachedLevelSplit = 0;
		
		base.OnAwake();
	}
	
	// get next candidate of scene level
	protected override  IndirectReference NextCandidate()
	{
		// recursive levels
		if (m_SceneLevel != null && m_SceneLevel.NextLevel.Count > 0)
			return m_SceneLevel.NextLevel[m_QuasiRandom.Range(0, m_SceneLevel.NextLevel.Count)];

		// use the normalized weights of the selected level split
		LevelSplit	currentSplit = SelectedLevelSplit();
		float		random = m_QuasiRandom.Range(0.0f, 1.0f);
		for (int i = 0; i < currentSplit.NormalizedWeights.Count; i++)
		{
			// NormalizedWeights are read as cumulative, increasing values. A random draw below the
			// first value picks candidate 0.
			if (currentSplit.NormalizedWeights[i] > random)
				return currentSplit.Candidates[i];
		}

		// this shall not happen anyway
		Debuger.LogError("Unexpected candidate!");
		return null;
	}
	
	// for ND
	protected override string GetSceneLevelKey()
	{
		// The key is the 1-based number of the level about to be played.
		return (m_LevelPassCount + 1).ToString();
	}
	
	LevelSplit	SelectedLevelSplit()
	{
		// find correct LevelSplit node
		for (int attempt = 0; attempt < m_LevelSplits.Count; attempt++)
		{
			// The search starts from the cached index and wraps around, so each split is checked
			// at most once per call.
			LevelSplit	current = m_LevelSplits[m_CachedLevelSplit];
			int			end = current.End < 0 ? int.MaxValue : current.End;
			if (current.Start <= m_LevelPassCount + 1 && m_LevelPassCount + 1 <= end)
			{
				return current;
			}

			m_CachedLevelSplit = m_CachedLevelSplit == m_LevelSplits.Count - 1 ? 0 : m_CachedLevelSplit + 1;
		}
		
		Debuger.LogError("Unexpected LevelSplit!");
		return null;
	}

	// validate all settings and replace-by-default is required
	public void Validate()
	{
		// validate level splits
		if (m_LevelSplits == null)
			m_LevelSplits = new List<LevelSplit>();
		
		for (int i = 0; i < m_LevelSplits.Count; i++)
		{
			LevelSplit	levelSplit = m_LevelSplits[i];
			
			// validate level split candidates
			if (levelSplit.Candidates == null)
				levelSplit.Candidates = new List<IndirectReference>();
			
			// validate weights and normalize if necessary
			Utilities.ValidateList<float>(ref levelSplit.Weights, levelSplit.Candidates.Count, 1);
			levelSplit.NormalizedWeights = Utilities.CalculateNormalizedWeights(levelSplit.Weights);
			
			// enforce the first start to ba 0
			if (i == 0)
				levelSplit.Start = 0;
			
			// enforce the last end to be -1
			if (i == m_LevelSplits.Count - 1)
				levelSplit.End = -1;
		}
	}
}
