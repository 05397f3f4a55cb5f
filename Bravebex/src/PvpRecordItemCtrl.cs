/*
 * Renders one PvP match record row: both players' portraits, names, scores and VIP badges, the
 * arena's reward sprite, and which result marker, crown and ribbon are visible. Callers assign
 * m_Record and then call Refresh; with a null record the row is left as it was. Refresh first
 * hides every result, crown and ribbon object. The record's State and Result then choose which of
 * them to show and how SetLabelColor tints the two score labels.
 */
using UnityEngine;

public class PvpRecordItemCtrl : MonoBehaviour 
{
   /// <summary>
   /// Gradient top, gradient bottom and outline colors that SetLabelColor applies to a label
   /// together; serializable so each set can be edited in the inspector.
   /// </summary>
   [System.Serializable]
   public class FontColor
    {
        public Color Up;
        public Color Down;
        public Color OutLine;
    }

	public UISprite	m_MyPortraitSprite;
	public UISprite	m_OpPortraitSprite;
	public UILabel	m_MyNickName;
	public UILabel	m_MyScore;
	public UILabel	m_OpNickName;
	public UILabel	m_OpScore;
	public GameObject m_MyCrown;
	public GameObject m_OpCrown;
	public UISprite	m_RewardSprite;
	public GameObject m_ResultWin;
	public GameObject m_ResultLose;
	public GameObject m_ResultDraw;
	public GameObject m_ResultInprogress;
	public GameObject m_RibbonFail;
	public GameObject m_RibbonCoin;
	public GameObject m_RibbonDiamond;
    public FontColor m_WinColor;
    public FontColor m_LoseColor;
    public FontColor m_DrawColor;
    public string m_InprogressText = "In Progress";

    [HideInInspector] public BasePage   m_HoldPage;
	[HideInInspector] public IxvaZo.PvpRecord  m_Record;

    public UISprite vipSprite;
    public UISprite vipSprite1;
    void Awake()
	{
		// GetComponentInParent checks this object itself first, then walks up its parents.
		m_HoldPage = gameObject.GetComponentInParent<BasePage>();
    }

    void Update()
    {
    }


	public void Refresh()
	{
		if (m_Record == null)
			return;
		UpdateVipFlagSprite();
        m_MyPortraitSprite.spriteName = UIDisplayData.Ins.GetPortraitSpriteName(m_Record.MyPortraitId);
		m_OpPortraitSprite.spriteName = UIDisplayData.Ins.GetPortraitSpriteName(m_Record.OpPortraitId);
		
		// The local player's own name comes from the player data, not from the record.
		m_MyNickName.text = IxvaZo.Player.Ins.NickName;
		m_MyScore.text = m_Record.MyScore.ToString();

		m_OpNickName.text = m_Record.OpNickName;
		m_OpScore.text = m_Record.OpScore.ToString();

		IxvaZo.PvpArena arena = IxvaZo.PvpData.Ins.GetArenaById(m_Record.ArenaId);
		m_RewardSprite.spriteName = arena.UISpriteSmall;
        // An arena entry fee with item id 10002 selects the diamond ribbon; any other id selects
        // the coin ribbon.
        bool diamond = arena.EnterFee.Id == 10002;
		// Everything is hidden first so a reused row never keeps markers left over from an earlier
		// record.
		m_ResultWin.SetActive(false);
		m_ResultLose.SetActive(false);
		m_ResultDraw.SetActive(false);
		m_ResultInprogress.SetActive(false);

		m_MyCrown.SetActive(false);
		m_OpCrown.SetActive(false);
		m_RibbonFail.SetActive(false);
		m_RibbonCoin.SetActive(false);
		m_RibbonDiamond.SetActive(false);

		switch (m_Record.State)
		{
			// While the match is running, the opponent score label shows m_InprogressText instead
			// of a number.
			case IxvaZo.PvpRecord.EState.InProgress :
				m_OpScore.text = m_InprogressText;
				SetLabelColor (m_OpScore, m_LoseColor);
				SetLabelColor (m_MyScore, m_DrawColor);
				m_ResultInprogress.SetActive(true);
				m_RibbonCoin.SetActive(!diamond);
				m_RibbonDiamond.SetActive(diamond);
				break;
			case IxvaZo.PvpRecord.EState.PendingView :
			case IxvaZo.PvpRecord.EState.Viewed :
				// -1 shows the lose marker, the opponent crown and the fail ribbon; 0 shows the
				// draw marker; 1 shows the win marker and the own crown. Any other value changes
				// no colors and leaves every marker hidden.
				switch (m_Record.Result)
				{
					case -1 :
						SetLabelColor (m_MyScore, m_LoseColor);
						SetLabelColor (m_OpScore, m_WinColor);
						m_ResultLose.SetActive(true);
						m_OpCrown.SetActive(true);
						m_RibbonFail.SetActive(true);
						break;
					case 0 :
						SetLabelColor (m_MyScore, m_DrawColor);
						SetLabelColor (m_OpScore, m_DrawColor);
						m_ResultDraw.SetActive(true);
						m_RibbonCoin.SetActive(!diamond);
						m_RibbonDiamond.SetActive(diamond);
						break;
					case 1 :
						SetLabelColor (m_MyScore, m_WinColor);
						SetLabelColor (m_OpScore, m_LoseColor);
						m_ResultWin.SetActive(true);
						m_MyCrown.SetActive(true);
						m_RibbonCoin.SetActive(!diamond);
						m_RibbonDiamond.SetActive(diamond);
						break;
				}
				break;
			// Other states leave the label colors as they were and show no markers.
			default :
				break;
		}
	}
    
    public void SetLabelColor(UILabel label,FontColor color)
    {
        label.gradientTop = color.Up;
        label.gradientBottom = color.Down;
        label.effectColor = color.OutLine;
    }
    /// <summary>
    /// Both badges follow the same rule: hidden at VIP level 0, sprite name "V" plus the level, so
    /// 5 gives "V5". vipSprite is for the local player and vipSprite1 for the opponent.
    /// </summary>
    public void UpdateVipFlagSprite()
    {
        if (m_Record.MyvipLevel == 0)
        {
            vipSprite.enabled = false;
        }
        else
        {
            vipSprite.enabled = true;
        }
        string vipsprit = "V" + m_Record.MyvipLevel;
        vipSprite.spriteName = vipsprit;

        if (m_Record.OpvipLevel == 0)
        {
            vipSprite1.enabled = false;
        }
        else
        {
            vipSprite1.enabled = true;
        }
        vipsprit = "V" + m_Record.OpvipLevel;
        vipSprite1.spriteName = vipsprit;
    }
}
