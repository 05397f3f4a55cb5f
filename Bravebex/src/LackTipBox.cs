/*
 * Pops up a prompt when the player lacks coins, keys or diamonds, or for a VIP tip, choosing one
 * of three message panels and an action for the Yes button. For coins and keys it takes the first
 * trade offer of a fixed store id, shows gain, cost and buys left today, and Yes runs OnBuy, which
 * starts a MakeDeal operation and shows a success tip when it returns. For diamonds, Yes goes to
 * the store. m_Type and m_LeftBuyTimesValue record what is shown so OnYes knows whether to close.
 */
using System.Collections.Generic;
using IxvaZo;
using FendaTix;
using UnityEngine;
using PageEvent = BasePage.PageEvent;

public class LackTipBox : MonoBehaviour
{
	public static LackTipBox Ins;
	void Awake()
	{
		Ins = this;
	}
	public void OnHide()
	{
		this.gameObject.SetActive(false);
	}
	public void OnShow()
	{
		m_Body.SetActive(true);
		this.gameObject.SetActive(true);
	}

	public UILabel m_Title;
	public string m_LackOfCoin = "金币不足";
	public string m_LackOfDiamond = "钻石不足";
	public string m_LackOfKey = "钥匙不足";
	public string m_TIP = "提示";

	public UILabel m_BuyLeftTimes;
	public string m_DailyDealNumExceedLimitFormat = "今天次数已经用完啦";
	public UILabel m_BuyCount;
	public UILabel m_CostCount;
	public UISprite m_BuyIcon;
	public UISprite m_CostIcon;

	public GameObject m_Message1;
	public GameObject m_Message2;
	public GameObject m_Message3;
	public GameObject m_Body;

	public UILabel m_VipCost;
	public UISprite m_VipIcon;

	private EventDelegate m_OnYes;

	public enum LackType
	{
		LACK_OF_COIN,
		LACK_OF_DIAMOND,
		LACK_OF_KEY,
		TIP,
	}

	public AudioItem m_BuySucceedSound;            // 购买物品充足
	public string m_DealSucceedTip = "购买[00FF00]{0}[-]成功";
	private TradeData m_TradeData;
	private int m_DealCnt;

	[HideInInspector]
	public PageManager m_PageManager;

	/// <summary>
	/// Buys left today for the shown offer; set to -1 for diamond and VIP prompts so OnYes always
	/// closes those.
	/// </summary>
	private int m_LeftBuyTimesValue = 0;
	private LackType m_Type;

	/// <summary>
	/// For a coin or key prompt with no buys left, the box stays open while m_OnYes runs, so
	/// OnBuy's limit tip shows over it; in every other case the box closes first.
	/// </summary>
	public void OnYes()
	{
		if ((m_Type == LackType.LACK_OF_KEY ||
			 m_Type == LackType.LACK_OF_COIN) &&
			 m_LeftBuyTimesValue == 0)
		{

		}
		else
		{
			OnHide();
		}
		if (m_OnYes != null)
		{
			m_OnYes.Execute();
		}
	}

	public void ShowLackOfDiamond()
	{
		m_Type = LackType.LACK_OF_DIAMOND;
		m_LeftBuyTimesValue = -1;
		m_Title.text = m_LackOfDiamond;

		m_Message1.SetActive(false);
		m_Message2.SetActive(true);
		m_Message3.SetActive(false);

		m_OnYes = new EventDelegate(JumpToStore);
		OnShow();
	}

	/// <summary>
	/// When the lottery reward page is in front, that page is closed with event 3; otherwise the
	/// store page is pushed with the same event.
	/// </summary>
	public void JumpToStore()
	{
		if (m_PageManager.FrontPage == LotteryRewardPage.Ins)
		{
			m_PageManager.GoBack(new PageEvent(3));
		}
		else
		{
			m_PageManager.PushTo(StorePage.Ins, new PageEvent(3));
		}
	}

	/// <summary>
	/// The VIP icon sprite is "V" followed by the level, e.g. level 3 uses "V3"; onYes is kept as
	/// the Yes action unchanged.
	/// </summary>
	public void ShowVipTip(int vipLevel, int vipCost, EventDelegate onYes)
	{
		m_Type = LackType.TIP;
		OnShow();
		m_OnYes = onYes;
		m_Title.text = m_TIP;

		m_Message1.SetActive(false);
		m_Message2.SetActive(false);
		m_Message3.SetActive(true);

		m_VipCost.text = vipCost.ToString();
		m_VipIcon.spriteName = "V" + vipLevel;

		m_LeftBuyTimesValue = -1;
	}

	/// <summary>
	/// Only coin and key prompts are handled; any other type returns with nothing shown or changed.
	/// </summary>
	public void Show(LackType type)
	{
		if (type != LackType.LACK_OF_COIN &&
			type != LackType.LACK_OF_KEY)
		{
			return;
		}
		int tarCount = 0;
		int srcCount = 0;
		int leftBuyTimes = 0;

		m_OnYes = new EventDelegate(OnBuy);
		m_Message3.SetActive(false);
		switch (type)
		{
			case LackType.LACK_OF_COIN:
				IEnumerable<TradeData> coins = TradeHub.Ins.GetByStoreId(50003);
				// Only the first offer of the store is used; with none, all counts show 0 and
				// m_TradeData keeps the offer from an earlier call.
				foreach (TradeData coin in coins)
				{
					tarCount = coin.TarCnt;
					srcCount = (int)coin.SrcCnt;
					// Buys left is the daily maximum minus today's count, e.g. 5 - 2 = 3.
					leftBuyTimes = coin.DailyExeMax - coin.DailyExeNum;
					m_TradeData = coin;
					break;
				}
				m_Title.text = m_LackOfCoin;
				m_Message1.SetActive(true);
				m_Message2.SetActive(false);
				m_Message3.SetActive(false);
				m_BuyIcon.spriteName = "Coin_Small";
				m_CostIcon.spriteName = "Diamond_Small";
				m_BuyCount.text = tarCount.ToString();
				m_CostCount.text = srcCount.ToString();
				m_BuyLeftTimes.text = (leftBuyTimes).ToString();
				break;
			case LackType.LACK_OF_KEY:
				IEnumerable<TradeData> keys = TradeHub.Ins.GetByStoreId(50002);
				foreach (TradeData key in keys)
				{
					tarCount = key.TarCnt;
					srcCount = (int)key.SrcCnt;
					leftBuyTimes = key.DailyExeMax - key.DailyExeNum;
					m_TradeData = key;
					break;
				}
				m_Title.text = m_LackOfKey;
				m_Message1.SetActive(true);
				m_Message2.SetActive(false);
				m_Message3.SetActive(false);
				m_BuyIcon.spriteName = "Key_Small";
				m_CostIcon.spriteName = "Diamond_Small";
				m_BuyCount.text = 'X' + tarCount.ToString();
				m_CostCount.text = srcCount.ToString();
				m_BuyLeftTimes.text = (leftBuyTimes).ToString();
				break;
		}
		m_Type = type;
		m_LeftBuyTimesValue = leftBuyTimes;
		OnShow();
	}

	/// <summary>
	/// A DailyExeMax of -1 skips the daily limit check; otherwise reaching it shows the limit tip
	/// and no deal starts.
	/// </summary>
	public void OnBuy()
	{
		string name = ModelHub.Ins.GetName(m_TradeData.TarId);
		if (m_TradeData.DailyExeMax != -1 && m_TradeData.DailyExeNum >= m_TradeData.DailyExeMax)
		{
			TipsBox.Show(string.Format(m_DailyDealNumExceedLimitFormat, name));
			return;
		}

		m_DealCnt = m_TradeData.TarCnt; // the deal raises the day's count, and with it TarCnt
		QsNetOperation op = new TradeData.MakeDeal(m_TradeData);
		op.Execute();
		m_PageManager.WaitOperation(op, OnDealDone, true);
	}

	/// <summary>
	/// On error the page manager's handler gets this callback; on success the tip reads the item
	/// name and the count saved before the deal, e.g. "name x500", placed into m_DealSucceedTip.
	/// </summary>
	private void OnDealDone(IOperation op)
	{
		if (op.Result.HasError)
		{
			m_PageManager.HandlePageException(op, OnDealDone);
			return;
		}
		else
		{
			SoundManager.PlayOnce(m_BuySucceedSound);
			string name = ModelHub.Ins.GetName(m_TradeData.TarId);
			string content = string.Format("{0}x{1}", name, m_DealCnt.ToString());
			TipsBox.Show(string.Format(m_DealSucceedTip, content));
		}
	}
}
