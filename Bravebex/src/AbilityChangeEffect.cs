/*
 * Shows a short counting animation for an ability change. PlayAnimation picks the increase or
 * decrease object and label by the sign of the change. Each Update then writes the curve-scaled
 * difference, with its sign, into the label until the duration passes.
 */
using UnityEngine;

public class AbilityChangeEffect : MonoBehaviour {

	public GameObject m_IncGo;
	public GameObject m_DecGo;
	public UILabel m_IncLabel;
	public UILabel m_DecLabel;
	public AnimationCurve m_Curve;
	public float m_Duration; // 动画播放时间
	
	private UILabel _AnimatingLabel;
	private GameObject _AnimatingGo;
	private float _StartTime;
	private bool _Animating;
	private int _Interval;
	
	public void PlayAnimation(int from, int to)
	{
		if (from == to)
		{
			return;
		}
		
		// Hides both objects first, so a new call cancels any animation still running and only the
		// chosen object ends up active.
		OnDespawn();
		
		_AnimatingGo = from < to ? m_IncGo : m_DecGo;
		_AnimatingLabel = from < to ? m_IncLabel : m_DecLabel;
		_Interval = to - from;
		_StartTime = Time.unscaledTime;
		_AnimatingGo.SetActive(true);
		_Animating = true;
	}

	void Awake()
	{
		OnDespawn();
	}
	
	void OnDespawn()
	{
		_Animating = false;
		m_IncGo.SetActive(false);
		m_DecGo.SetActive(false);
	}
	
	void Update()
	{
		if (_Animating)
		{
			if (Time.unscaledTime - _StartTime > m_Duration)
			{
				_AnimatingGo.SetActive(false);
				_Animating = false;
			}
			
			// For example, from 100 to 130 the interval is 30, and at a curve value of 0.5 the
			// label shows "+15". The label is still written on the frame the duration ends, so it
			// reaches the curve's end value.
			int value = (int)(_Interval * m_Curve.Evaluate((Time.unscaledTime - _StartTime) / m_Duration));
			_AnimatingLabel.text = (value > 0 ?  "+" : "" ) + value.ToString();
		}
	}
	
}
