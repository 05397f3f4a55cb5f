/*
 * Polls the pressure-test host for Android/Broadcast.txt in a coroutine that keeps restarting
 * itself, and records whether the last request succeeded and how long the last successful one
 * took, in unscaled seconds.
 */
using UnityEngine;
using System.Collections;

public class BroadcastTest : MonoBehaviour {

	private float    m_TimeStart;
	private float    m_Delay    ;
	private bool     m_Connected;
	
	// Use this for initialization
	void Start () {
		StartCoroutine(UpdateBroadcast());
	}
	
	/// <summary>
	/// Uses unscaled time for the delay, so the measurement ignores Time.timeScale.
	/// </summary>
	private IEnumerator UpdateBroadcast()
	{
		m_TimeStart =  Time.unscaledTime;
		string url = "http://" + PressureTestManager.Instance.m_HostIP + "/Android/Broadcast.txt";
	    using (WWW www = new WWW(url))
	    {
	        yield return www;
	        if (string.IsNullOrEmpty(www.error))
	        {
				m_Connected = true;
				// For example, a start at 10.0 and a finish at 10.25 give 0.25; a failed request
				// keeps the previous delay.
				m_Delay     = Time.unscaledTime - m_TimeStart;
	        }
	        else
	        {
				m_Connected = false;
	        }
		}
		yield return new WaitForSeconds(PressureTestManager.Instance.m_ActionInterval);
		yield return StartCoroutine(UpdateBroadcast());
	}
	
	public float GetDelay()
	{
		return m_Delay;
	}
	public bool  IsConnected()
	{
		return m_Connected;
	}
}
