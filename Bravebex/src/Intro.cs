/*
 * Plays a splash sequence of objects one after another, each for its showTime, then clears message
 * boxes and loads the Login scene. A PlayerPrefs flag marks whether this is the first run, and
 * items marked playOnlyFirstTime are skipped on later runs. Start also loads channel info, sets up
 * the analytics agent and channel SDK, and sends a first-start log once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IxvaZo;

public class Intro : MonoBehaviour 
{
	[Serializable]
	public class Item {
		// 展示内容
		public GameObject go;
		// 是否只播放第一次
		public bool playOnlyFirstTime;
		public float showTime = 0.5f;
	}
	
	enum State
	{
		eShow,
		eComplete,
		eFinished,	
	}

	public List<Item> m_Sequences;

	float m_LastStateTime;
	int m_CurrentIndex;

	State m_State;

	static bool m_FirstTimePlay;
	public static bool IsFirstTimePlay
	{
		get { return m_FirstTimePlay; }
	}

	void Awake()
	{
		for (int i=0; i < m_Sequences.Count; ++i) 
		{
			m_Sequences [i].go.SetActive(false);
		}

		// -1 makes the first ShowNextSequence start at index 0 with no earlier item to hide.
		m_CurrentIndex = -1;


		string playFirstTime = PlayerPrefs.GetString ("playFirstTime", "true");
        // The stored value is read before it is overwritten with "false", so only a launch without
        // that stored value counts as a first run.
        m_FirstTimePlay =  playFirstTime == null || !playFirstTime.Equals("false");
        PlayerPrefs.SetString("playFirstTime", "false");
	}

	void Start()
	{
		this.ShowNextSequence ();
		LoadChannelInfo();

		DCAgent.setDebugMode(false);
		
		DCAgent.getInstance().initWithAppIdAndChannelId(GameMeta.DataEyeAppID,IxvaZo.ChannelInfo.Ins.ChannelName);

        ChannelSDKManage.Instance.Init ();

		if(IxvaZo.FirstLogData.Ins.isNeverDone("KeyFirstStartGame"))
		{
			HttpLogger.LogPacket packet = HttpLogger.CreateLogPacket(10003);
			HttpLogger.Ins.SendLog(packet);
			IxvaZo.FirstLogData.Ins.setDone("KeyFirstStartGame");
		}
	}

	void LoadChannelInfo()
	{
		ChannelInfoConf confObj = this.gameObject.GetComponent<ChannelInfoConf>();
		if (confObj) 
		{
			confObj.LoadData ();
		}
	}

	void Update()
	{
		switch(m_State)
		{
		case State.eShow:
			if(Time.time - m_LastStateTime > m_Sequences[m_CurrentIndex].showTime)
			{
				m_LastStateTime = Time.time;
				ShowNextSequence ();	
			}
			break;
		case State.eComplete:
			MessageboxManage.Instance.CleanMessagebox ();// 清除 开始游戏时需要显示的错误信息
			Application.LoadLevel("Login");
			m_State = State.eFinished;
			break;
		default:
			break;
		}
	}

	void ShowNextSequence()
	{
		int index = m_CurrentIndex;
		// Skips first-run-only items on later runs and stops at Count when none remain. For
		// example, with three items and only the middle one first-run-only, a later run shows 0
		// and then 2.
		while ((m_CurrentIndex += 1) < m_Sequences.Count) 
		{
			if(!m_Sequences[m_CurrentIndex].playOnlyFirstTime || m_FirstTimePlay)
			{
				break;
			}
		}
		
		// If no valid index is left, eComplete makes the next Update load Login once, and
		// eFinished stops further work.
		if(SetActiveSequence(m_CurrentIndex, true))
		{
			SetActiveSequence(index, false);
			m_LastStateTime = Time.time;
			m_State = State.eShow;	
		}
		else
		{
			m_State = State.eComplete;
        }
	}

	bool SetActiveSequence(int i, bool active)
	{
		if(m_Sequences.Count > i && i >= 0)
		{
			m_Sequences[i].go.SetActive(active);
			return true;
		}
	
		return false;		
	}


}
