/*
 * Keeps the main menu's key, coin and diamond displays in step with the player's assets by polling
 * on each update and rewriting a label only when its cached value has changed. Click response set
 * on the menu is passed on to the three currency buttons, and visibility follows the active state
 * of the content object.
 */
using UnityEngine;
using IxvaZo;

public class MainUIMenu : BaseMenu 
{
	// ===================
	// 对属性进行继承性的扩展
	// ===================
	public override bool ResponseClick
	{
		get
		{
			return base.ResponseClick;
		}
		// Sets the base flag first, then copies the value to each of the three buttons so they
		// accept or ignore clicks together.
		set
		{
			base.ResponseClick = value;
			m_ButtonKey.ResponseClick = value;
			m_ButtonCoin.ResponseClick = value;
			m_ButtonDiamond.ResponseClick = value;
		}
	}
	
	public override bool Show 
	{ 
		get{ return m_MenuContent.activeInHierarchy; } 
		set{ m_MenuContent.SetActive( value ); }
	}
	
	// ===================
	// 可见实例组件
	// ===================
	public GameObject						m_MenuContent;
	
	public RedirectButton					m_ButtonKey;
	public RedirectButton					m_ButtonCoin;
	public RedirectButton					m_ButtonDiamond;
	
	public UILabel							m_LabelKey;
	public UILabel							m_LabelMaxKey;
	public Color							m_KeyNormalColor;
	public Color							m_KeyFullColor;

	// ===================
	// Protected Functions
	// ===================
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		RefreshMenu();

	}

	void RefreshMenu()
	{
		// A VIP level change also redraws the key labels, even when the key count is unchanged.
		if( lastKeyNum != Player.Ins.Asset.Key.Number || lastVipLevel != Player.Ins.VipLevel )
		{
			lastVipLevel = Player.Ins.VipLevel;
			
			lastKeyNum = Player.Ins.Asset.Key.Number;
			m_LabelKey.text = Player.Ins.Asset.Key.Number.ToString();
			// The full color is used only when the count is strictly above the limit, e.g. 6 keys
			// with a limit of 5; exactly 5 keeps the normal color.
			m_LabelKey.color = lastKeyNum > PlayerOptions.Ins.KeyIncMaxLimit ? m_KeyFullColor : m_KeyNormalColor;
			m_LabelMaxKey.text = "/" + PlayerOptions.Ins.KeyIncMaxLimit;
		}
		
		if( lastCoinNum != Player.Ins.Asset.Coin.Number )
		{
			m_ButtonCoin.LabelText = Player.Ins.Asset.Coin.Number.ToString();
			lastCoinNum = Player.Ins.Asset.Coin.Number;
		}
		
		if( lastDiamondNum != Player.Ins.Asset.Diamond.Number )
		{
			m_ButtonDiamond.LabelText = Player.Ins.Asset.Diamond.Number.ToString();
			lastDiamondNum = Player.Ins.Asset.Diamond.Number;
		}
	}
	
	/// <summary>
	/// These start at -1 so the first update writes every label, unless a tracked value is itself
	/// -1.
	/// </summary>
	int lastKeyNum = -1;
	int lastCoinNum = -1;
	int lastDiamondNum = -1;
	int lastVipLevel = -1;
}
