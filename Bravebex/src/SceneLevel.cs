/*
 * Per-level settings component placed on a level prefab: SceneManager instantiates it and reads
 * its distances, LUT points, music, entrance story, countdown and end conditions. On Awake it
 * creates and destroys one copy of the carriage prefab, and ReservedPoolables registers the listed
 * poolables with the pool spawner.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using IxvaZo;

public class SceneLevel : MonoBehaviour
{
	[System.Serializable]
	public struct LUTPoint
	{
		public float	Distance;
		public Texture2D	LUT;
	}

	public int Seed = 0;
	public List<IndirectReference> NextLevel;

	public float DistanceLength = 1000.0f;
	public SceneLayerRangeBased m_GroundLayer;
	public float RoadHeight = 2.06f;
	public float LevelEndDistance = 950.0f;

	public Story m_EntranceStory;

	public string m_BGMPath;
	public float m_CountDownTime = 0;

	public GharryController2D m_Mache;

	public Color m_BackgroundColor = Color.white;

	/// <summary>
	/// SceneManager.SetLevelLUT blends between neighbouring entries in list order, so entries are
	/// expected in ascending Distance.
	/// </summary>
	public List<LUTPoint> m_LUTPoints;

	public string	m_DustType = "Dust";

	public float	PreWarmStep = 10;

	public string	m_SceneType = string.Empty;
	public float	m_BGMVolume = 1.0f;

	public float	m_SpeedScale = 1.0f;
	public float	m_CoinRatio = 1.0f;

	public bool m_CanResurgence = true;

	// for proper evaluating gale speed rule
	public float GroundLayerSpeed()
	{
		// Falls back to 0.7 when no ground layer is set; for example, factor 0.5 with m_SpeedScale
		// 2 gives 1.0.
		return (m_GroundLayer != null ? m_GroundLayer.m_SpeedFactor : 0.7f) * m_SpeedScale;
	}

	// for proper evaluating gale speed rule
	public float GroundLayerGlobalSpeed()
	{
		return GroundLayerSpeed() * SceneManager.Instance.m_GlobalSpeed;
	}

	public List<DistanceBarCheckPoint>	m_DistanceBarCheckPoints;

	public List<Poolable>	m_ReservedPoolables;

	public Material m_OptimizeAtlas = null;

	// variable for quickly finishing the level on editor
	public SceneLayerContext.EventCanInvokeLevelEnd	OnCanInvokeLevelEnd = null;

	// Use this for initialization
	void Awake()
	{
		// For PreWarm Purpose
		if (m_Mache != null)
		{
			UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate(m_Mache.gameObject));
		}
	}

	public void ReservedPoolables()
	{
		// Each entry is reserved with a count of 0.
		foreach (var poolable in m_ReservedPoolables)
			PoolSpawner.AddReserve(poolable.gameObject, 0);
	}
}
