/*
 * One cell of the sign-in gift grid. Start and every Update call Refresh, which redraws the icon,
 * frame, count, VIP badge and received/pending marker only while _Dirty is set. Tapping a Pending
 * gift sends a TakeGift operation through the holding page. Success shows a tip and sets _Dirty so
 * the new state is drawn.
 */
using UnityEngine;

using FendaTix;
using IxvaZo;

public class SignGiftItemCtrl : MonoBehaviour
{
	public UISprite m_Icon;
	public UISprite m_Frame;
	public GameObject m_Received;
	public GameObject m_Pending;
	public GameObject m_Doubled;
	public UILabel m_Count;
	
	public string m_TipsFormat;
	
	public UISprite m_vipSprite;
	/// <summary>
	/// Set by SignGiftPage. Above 0 it shows the doubled marker and a "V" plus level badge.
	/// </summary>
	public int vipLevel ;	
	
	[HideInInspector]
	public UIGrid m_GridAligner;
	[HideInInspector]
	public BasePage m_HoldPage;
	[HideInInspector]
	public SignGiftData m_GiftData;
	
	
	bool _Dirty = true;
	public bool Dirty { get { return _Dirty; } }
	
	void Start()
	{
		if (m_GiftData == null)
		{
			return;
		}
		Refresh();
	}
	
	/// <summary>
	/// Clears the flag first, so one change causes a single redraw.
	/// </summary>
	void Refresh()
	{
		if (!_Dirty)
		{
			return;
		}
		_Dirty = false;
		
		IBaseModel icon = ModelHub.Ins.GetModel<IBaseModel>(m_GiftData.RewardId);
		m_Icon.spriteName = icon.UISpriteName;
		m_Frame.spriteName = icon.UIFrameName;
		
		m_Doubled.SetActive(vipLevel>0);

		m_vipSprite.spriteName = (vipLevel>0? ("V" + vipLevel) : string.Empty);
		
        string count = m_GiftData.RewardCnt.ToString();
        m_Count.text = count;
		
		m_Received.SetActive(false);
		m_Pending.SetActive(false);
		if (m_GiftData.State == GiftState.Received)
		{
			m_Received.SetActive(true);
		} 
		else if (m_GiftData.State == GiftState.Pending)
		{
			m_Pending.SetActive(true);
		}
	}
	void Update()
	{
		Refresh();
	}
	
	public void OnTakeGift()
	{
		if (m_GiftData == null || m_GiftData.State != GiftState.Pending)
        {
            return;
        }

        // Doubling is applied to takeCopy, not to m_GiftData, so only the request carries the
        // doubled count.
        SignGiftData takeCopy = new SignGiftData(m_GiftData);
        if (m_GiftData.DoubleCnt)
        {
            takeCopy.RewardCnt *= 2;
        }
        QsNetOperation op = new SignGiftData.TakeGift(takeCopy);
		op.Execute();
		m_HoldPage.WaitOperation(op, OnOperationDone);
	}
	
	void OnOperationDone(IOperation op)
	{
		if (op.Result.HasError)
		{
			m_HoldPage.HandleCommonException(op, OnOperationDone);
		}
		else
		{
			string tipsText;	
			
			IBaseModel icon = ModelHub.Ins.GetModel<IBaseModel>(m_GiftData.RewardId);
            // The tip's count matches what was requested, e.g. RewardCnt 5 with DoubleCnt gives
            // 10.
            int towCount = m_GiftData.DoubleCnt ? m_GiftData.RewardCnt * 2 : m_GiftData.RewardCnt;
			tipsText = string.Format(m_TipsFormat, icon.Name, towCount);
			TipsBox.Show(tipsText, true);
			_Dirty = true;
		}
	}
}
