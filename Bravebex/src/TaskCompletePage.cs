/*
 * Shows a reward list when a task completes. SetParams loads reward ids and counts into the model
 * list and stores a delegate, and OnHide runs that delegate on every hide until SetParams replaces
 * it.
 */
using UnityEngine;

public class TaskCompletePage : BasePage
{
	public ModelListCtrl m_ModelList;
	
	private EventDelegate m_OnPageHide = null;
	
	public static TaskCompletePage Ins;

    public override void Awake()
	{
		base.Awake();
		
		Ins = this;
	}
	
	public override void OnHide()
	{
		base.OnHide();
		if(m_OnPageHide != null)
		{
			m_OnPageHide.Execute();
		}
	}
	
	public void SetParams(int[] rewards, int[] counts, EventDelegate onHide)
	{
		m_ModelList.Reset();
		m_ModelList.HoldPage = this;
		m_ModelList.Models.Clear();
		m_ModelList.Models.AddRange(rewards);
		
		m_ModelList.Counts.Clear();
		m_ModelList.Counts.AddRange(counts);
		m_ModelList.Dirty = true;
		
		m_OnPageHide = onHide;
	}
}
