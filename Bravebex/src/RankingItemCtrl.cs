/*
 * Renders one leaderboard row from m_RankingData: VIP badge, portrait and name, rank display,
 * background, highlight, score and knight and pet icons. Rows belonging to the local player use
 * that player's own portrait and nickname. Refresh runs in Start and once more in the first
 * Update, because Dirty starts true and is only ever cleared. Later changes to m_RankingData are
 * drawn only when Refresh is called from outside.
 */
using UnityEngine;

using IxvaZo;
using FendaTix;

/// <summary>
/// 排行榜的一项
/// </summary>
public class RankingItemCtrl : MonoBehaviour
{
    public UILabel m_CrownNum;
    public UILabel m_NormalNum;
    public UILabel m_NoRankLabel;
    public UITexture m_PortraitTex;
    public UISprite m_PortraitSprite;
    public UILabel m_NickName;
    public UILabel m_Score;
    public UILabel m_NoScore;
    public UISprite m_Knight;
    public UISprite m_Pet;

    public UISprite m_Background;
    public GameObject m_HightLight;
    public GameObject m_Decorator;

    public string m_SpriteBgNormal;
    public string m_SpriteBgMine;
    /// <summary>
    /// index 0: rank 1, 1: rank 2, 2: rank 3
    /// </summary>
    public string[] m_SpriteBest ;

    /// <summary>
    /// Indexed by KnightModel.Index and PetModel.Index. m_SpritePetEmpty is used when the row has
    /// no pet model.
    /// </summary>
    public string[] m_SpriteKnights;
    public string[] m_SpritePets;
    public string m_SpritePetEmpty;


    [HideInInspector]
    public BasePage m_HoldPage;
    [HideInInspector]
    public RankData m_RankingData;

    private bool Dirty = true;

    public UISprite vipSprite;

    void Awake()
    {
        // Finds the nearest BasePage above this object.
        m_HoldPage = gameObject.GetComponentInParent<BasePage>();
    }

    void Start()
    {
        Refresh();
    }

    void Update()
    {
        if (Dirty)
        {
            Refresh();
            Dirty = false;
        }
    }

    /// <summary>
    /// Hides the badge at VIP level 0. The name "V" plus the level, e.g. "V5", is still assigned.
    /// </summary>
    public void UpdateVipFlagSprite()
    {
        if(m_RankingData.vipLevel == 0)
        {
            vipSprite.enabled = false;
        }
        else
        {
            vipSprite.enabled = true;
        }

        var name = "V" + m_RankingData.vipLevel;
        vipSprite.spriteName = name;
    }

    public void Refresh()
    {
        if (m_RankingData == null)
        {
            return;
        }

        UpdateVipFlagSprite();

        if (m_RankingData.RoleID == IxvaZo.Player.Ins.PlayerID)
        {
            m_PortraitSprite.spriteName = IxvaZo.Player.Ins.PortraitSpriteName;
            m_NickName.text = IxvaZo.Player.Ins.NickName;
        }
        else
        {
            m_PortraitSprite.spriteName = UIDisplayData.Ins.GetPortraitSpriteName(m_RankingData.PortraitId);
            m_NickName.text = m_RankingData.RoleName;
        }
        // A score of 0 counts as unranked whatever Rank holds: both rank labels are cleared, the
        // no-rank and no-score labels show, and the decorator is hidden.
        if (m_RankingData.Score == 0)
        {
            m_NoRankLabel.gameObject.SetActive(true);
            m_NormalNum.text = string.Empty;
            m_CrownNum.text = string.Empty;

            if (m_RankingData.RoleID == IxvaZo.Player.Ins.PlayerID)
            {
                m_Background.spriteName = m_SpriteBgMine;
            }
            else
            {
                m_Background.spriteName = m_SpriteBgNormal;
            }
            m_Decorator.SetActive(false);
            m_Score.gameObject.SetActive(false);
            m_NoScore.gameObject.SetActive(true);
        }
        else
        {
            m_NoRankLabel.gameObject.SetActive(false);
            m_Score.gameObject.SetActive(true);
            m_NoScore.gameObject.SetActive(false);

            // Ranks 1 to 3 get the crown label and a top background from m_SpriteBest, even on the
            // player's own row; m_SpriteBgMine applies only to other ranks.
            if (1 <= m_RankingData.Rank && m_RankingData.Rank <= 3)
            {
                m_NormalNum.text = string.Empty;
                // 'A' - 1 + Rank turns rank 1, 2 and 3 into "A", "B" and "C".
                m_CrownNum.text = char.ConvertFromUtf32('A' - 1 + m_RankingData.Rank).ToString();

                m_Background.spriteName = m_SpriteBest[m_RankingData.Rank - 1];
                m_Decorator.SetActive(true);
            }
            else
            {
                m_CrownNum.text = string.Empty;
                m_NormalNum.text = m_RankingData.Rank.ToString();
                if (m_RankingData.RoleID == IxvaZo.Player.Ins.PlayerID)
                {
                    m_Background.spriteName = m_SpriteBgMine;
                }
                else
                {
                    m_Background.spriteName = m_SpriteBgNormal;
                }
                m_Decorator.SetActive(false);
            }
        }

        // The highlight object is optional; when present, it shows only on the local player's row.
        if (m_HightLight != null)
        {
            m_HightLight.SetActive(m_RankingData.RoleID == IxvaZo.Player.Ins.PlayerID);
        }

        // The score text is set even when the score label was hidden above.
        m_Score.text = m_RankingData.Score.ToString();
        KnightModel knightModel = ModelHub.Ins.GetModel<KnightModel>(m_RankingData.KnightId);
        PetModel petModel = ModelHub.Ins.GetModel<PetModel>(m_RankingData.PetId);
        // The knight model is used without a null check, while a missing pet model falls back to
        // the empty pet sprite.
        m_Knight.spriteName = m_SpriteKnights[knightModel.Index];
        if (petModel != null)
        {
            m_Pet.spriteName = m_SpritePets[petModel.Index];
        }
        else
        {
            m_Pet.spriteName = m_SpritePetEmpty;
        }
    }

}
