/*
 * Shows one training field in one of three looks and handles taps on it. The holding page sets the
 * field, the page and the detail page before Refresh or a click can do anything. Refresh and
 * OnClicked test the field in a different order. A click opens the detail popup only when every
 * check passes.
 */
using System;
using UnityEngine;

public class TrainingFieldCtrl : MonoBehaviour
{
	/// <summary>
	/// One look of the field: its root object and title label.
	/// </summary>
	[Serializable]
	public struct BattleItem
	{
		public GameObject Go;
		public UILabel LabelTitle;
	}
	
	[HideInInspector]
	public FendaTix.BattleField m_BattleAttached;
	
	[HideInInspector]
	public BasePage m_HoldPage;
	
	[HideInInspector]
	public BattleDetailPage m_BattleDetailPage;
	
	public BattleItem m_Active;
	public BattleItem m_InActive;
	public BattleItem m_NoChance;
	
	public string m_InActiveTitle;
	
	public UIButton m_Button;
	
	public string m_UnlockTrainModeTip = "Pass {0} to unlock";
	
	public string m_FieldNotOpenedTip = "The Field is not opened yet";
	
	public string m_OutOfChanceToday = "Out of chance today";
	
	public string m_CoolDownTip = "Cooling down";
	
	public void Refresh()
	{
		if(m_BattleAttached == null)
		{
			return;
		}
		
		// All three looks are hidden first, so exactly one is shown after the checks below.
		m_Active.Go.SetActive(false);
		m_InActive.Go.SetActive(false);
		m_NoChance.Go.SetActive(false);
		
		if(!m_BattleAttached.Opened)
		{
			m_InActive.Go.SetActive(true);
			m_InActive.LabelTitle.text = m_InActiveTitle;
		}
		else if(IxvaZo.BattleUtilities.GetFieldEnterState(
			m_BattleAttached.ProtoID) == IxvaZo.EEnterable.InEnterable)
		{
			// Fields that are opened but not yet enterable also use the inactive look.
			m_InActive.Go.SetActive(true);
			m_InActive.LabelTitle.text = m_InActiveTitle;
		}
		else if(!IxvaZo.BattleUtilities.HasFieldTicket(m_BattleAttached.ProtoID))
		{
			m_NoChance.Go.SetActive(true);
			m_NoChance.LabelTitle.text = m_BattleAttached.Name;
		}
		else
		{
			m_Active.Go.SetActive(true);
			m_Active.LabelTitle.text = m_BattleAttached.Name;
		}
	}
	
	void Start()
	{
		m_Button.onClick.Add(new EventDelegate(OnClicked));
	}
	
	void OnClicked()
	{
		if(m_BattleAttached == null
		|| m_BattleDetailPage == null
		|| m_HoldPage == null)
		{
			return;
		}
		
		if(!m_BattleAttached.Opened)
		{
			m_HoldPage.ShowTips(m_FieldNotOpenedTip, false);
			return;
		}
		else if(!IxvaZo.BattleUtilities.HasFieldTicket(m_BattleAttached.ProtoID))
		{
			m_HoldPage.ShowTips(m_OutOfChanceToday, false);
			return;
		}
		else if(IxvaZo.BattleUtilities.GetChapterCoolDown(m_BattleAttached.ChapterId) > 0)
		{
			// Any cooldown on the field's chapter blocks entry.
			m_HoldPage.ShowTips(m_CoolDownTip, false);
			return;
		}
		else if(IxvaZo.BattleUtilities.GetFieldEnterState(
			m_BattleAttached.ProtoID) == IxvaZo.EEnterable.InEnterable)
		{
			// The tip names the first dependency not yet completed and then stops; if all are
			// completed, no tip is shown.
			foreach(int i in m_BattleAttached.Dependencies)
			{
				if(IxvaZo.BattleUtilities.GetFieldEnterState(i) != IxvaZo.EEnterable.Completed)
				{
					FendaTix.BattleField bf = FendaTix.ModelHub.Ins.GetModel<FendaTix.BattleField>(i);
					m_HoldPage.ShowTips(string.Format(m_UnlockTrainModeTip, bf.Name), false);
					break;
				}
			}
			
			return;
		}
		else
		{
			BasePage.PageEvent p = new BasePage.PageEvent();
			// The detail page receives the field's ProtoID through IntParam.
			p.IntParam = m_BattleAttached.ProtoID;
			m_HoldPage.PageManager.PopUp(m_BattleDetailPage, p);
		}
	}
}
