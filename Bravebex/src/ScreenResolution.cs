/*
 * Sets up display and frame-rate settings, keeping native size, target FPS and an initialised flag
 * in static fields so they outlive scene reloads, while Instance points at the latest component.
 * Awake resets the time scale on every load. Start runs one-time setup only on the first load: it
 * records the native screen size, applies saved graphics and battery choices, then picks a quality
 * level, render resolution and frame rate. UpdateQuality and UpdateTargetFPS can be called again
 * when those settings change.
 */
using UnityEngine;
using IxvaZo;

public class ScreenResolution : MonoBehaviour
{
	public int		m_OverrideTargetFPS = 0;

	static int		m_InitialScreenWidth = 0;
	static int		m_InitialScreenHeight = 0;
	/// <summary>
	/// Read by SceneManager for the slow-motion physics step; it stays 0 until UpdateTargetFPS
	/// runs.
	/// </summary>
	static int		m_TargetFPS = 0;
	static bool	m_Initialized = false;

	public static ScreenResolution	Instance;

	public int NativeWidth
	{
		get { return m_InitialScreenWidth; }
	}

	public int NativeHeight
	{
		get { return m_InitialScreenHeight; }
	}

	public int	TargetFPS
	{
		get { return m_TargetFPS; }
	}
	
	void Awake()
	{
		Instance = this;
		Time.timeScale = 1.0f;	// maybe some slow motion remains when scene restarted

	}

	void Start()
	{
		if (!m_Initialized)
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			// Captured once, before any SetResolution call, so later scaling always starts from
			// the real native size.
			m_InitialScreenWidth = Screen.width;
			m_InitialScreenHeight = Screen.height;
			m_Initialized = true;

			InitializeGraphics();
			ErrorLogger.Instance.Initialized();
			HttpLogger.Ins.Initialized();
		}
	}

	public void UpdateTargetFPS()
	{
		// 30 with battery saving, else 60; a non-zero override wins, and the result is at least 1.
		// At 60, the fixed step is about 0.0167 s.
		m_TargetFPS = SystemSetting.Ins.BatterySaving ? 30 : 60;
		
		if (m_OverrideTargetFPS != 0)
			m_TargetFPS = m_OverrideTargetFPS;

		m_TargetFPS = Mathf.Max(1, m_TargetFPS);
		Application.targetFrameRate = m_TargetFPS;
		
		Time.fixedDeltaTime = 1.0f / m_TargetFPS;
		
		Debuger.Log("TargetFPS:" + m_TargetFPS);
	}
	
	void InitializeGraphics()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// On an iPhone's first play, best graphics becomes the default when the longer side is
			// at least 1136 pixels; saved prefs below override this.
			if (Intro.IsFirstTimePlay)
			{
				int maxSize = Mathf.Max(Screen.width, Screen.height);
				
				SystemSetting.Ins.BestGraphics = (maxSize >= 1136);
			}
		}
		
		// Stored as bool.ToString text so bool.Parse can read it back; only BestGraphics is
		// written here.
		if (PlayerPrefs.HasKey("BestGraphics"))
			SystemSetting.Ins.BestGraphics = bool.Parse(PlayerPrefs.GetString("BestGraphics"));
		
		if (PlayerPrefs.HasKey("BatterySaving"))
			SystemSetting.Ins.BatterySaving = bool.Parse(PlayerPrefs.GetString("BatterySaving"));
		
		UpdateQuality();
		UpdateTargetFPS();
		
		PlayerPrefs.SetString("BestGraphics", SystemSetting.Ins.BestGraphics.ToString());
	}
	
	public void UpdateQuality()
	{
		if (SystemSetting.Ins.BestGraphics)
		{
			QualitySettings.SetQualityLevel(1);
			
			Shader.EnableKeyword("LUT_ON");
			Debuger.Log("Best Graphics Quality");
		}
		else
		{
			QualitySettings.SetQualityLevel(0);

			if (ShouldDisableMSAA())
			{
				QualitySettings.antiAliasing = 0;
				Debuger.Log("AntiAliasing Disabled");
			}
			
			Shader.DisableKeyword("LUT_ON");
			Debuger.Log("Fast Graphics Quality");
		}

		UpdateResolution(false);
	}

	/// <summary>
	/// Ignored on Windows players. Main-game resolution scales native size by 2/3, or by 4/5 on
	/// iPhones under 1920. Otherwise, high quality uses 25/32 at 1920 and above and native size
	/// below that, and low quality uses 3/4.
	/// </summary>
	public void UpdateResolution(bool mainGameResolution)
	{
		if (Application.platform != RuntimePlatform.WindowsPlayer)
		{
			int		szw = 0 , szh = 0;

			int maxSize = Mathf.Max(NativeWidth, NativeHeight);

			if (mainGameResolution)
			{
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					if (maxSize >= 1920)
					{
						szw = Mathf.CeilToInt(NativeWidth * 2.0f / 3);
						szh = Mathf.CeilToInt(NativeHeight * 2.0f / 3);
					}
					else
					{
						szw = Mathf.CeilToInt(NativeWidth * 4.0f / 5);
						szh = Mathf.CeilToInt(NativeHeight * 4.0f / 5);
					}
				}
				else
				{
					szw = Mathf.CeilToInt(NativeWidth * 2.0f / 3);
					szh = Mathf.CeilToInt(NativeHeight * 2.0f / 3);
				}
			}
			else
			{
				if (QualitySettings.GetQualityLevel() > 0)	// high quality
				{
					if (maxSize >= 1920)
					{
						szw = Mathf.CeilToInt(NativeWidth * 25.0f / 32);
						szh = Mathf.CeilToInt(NativeHeight * 25.0f / 32);
					}
					else
					{
						szw = NativeWidth;
						szh = NativeHeight;
					}
				}
				else	// low quality
				{
					szw = Mathf.CeilToInt(NativeWidth * 3.0f / 4);
					szh = Mathf.CeilToInt(NativeHeight * 3.0f / 4);
				}
			}

			// avoid undersize resolution
			if (szw < 800)
			{
				// Width is raised to 800, or to native width if that is smaller, and height keeps
				// the native aspect: low quality on 960x640 gives 720x480, which becomes 800 by
				// ceil(640 * 800 / 960) = 534.
				szw = Mathf.Min(NativeWidth, 800);
				szh = Mathf.CeilToInt(NativeHeight * (float)szw / NativeWidth);
			}

			// Skipped when the screen is already at that size.
			if (Screen.width != szw || Screen.height != szh)
			{
				Screen.SetResolution(szw, szh, false);
				DebugLog(szw, szh);
			}
		}
	}

	/// <summary>
	/// Only iPhones whose longer side is 960 pixels or less drop MSAA, and only on low quality.
	/// </summary>
	bool ShouldDisableMSAA()
	{
		bool result = false;

		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			int maxSize = Mathf.Max(NativeWidth, NativeHeight);
			result = maxSize <= 960;
		}
		
		return result;
	}

	void DebugLog(int w, int h)
	{
		Debuger.Log("Initial Resolution:" + m_InitialScreenWidth + " " + m_InitialScreenHeight);
		Debuger.Log("Set Resolution:" + w + " " + h);
	}
	
	void HandleLog(string logString, string stackTrace, LogType type)
	{
		// Warnings, errors and exceptions are forwarded; plain logs and asserts are not.
		if (type == LogType.Warning || type == LogType.Error || type == LogType.Exception)
		{
			ErrorLogger.Instance.Log(type, stackTrace, logString);
		}
	}
	
	void OnApplicationPause(bool pause)
	{
		// On resume, the orientation is set back to landscape-left.
		if (!pause)
			Screen.orientation = ScreenOrientation.LandscapeLeft;
	}
}
