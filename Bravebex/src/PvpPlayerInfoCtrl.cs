/*
 * Shows one PvP player's card: name, ability, score gain as a percent, portrait, VIP badge, a
 * spawned knight model and an optional pet model placed at scene anchors. Assigning a different
 * PlayerInfo reference runs Refresh. When the value is null, Refresh falls back to the placeholder
 * state through Reset; otherwise it destroys earlier models through Clear and instantiates new
 * ones. Awake starts the card in the placeholder state, and Update re-reads the portrait sprite
 * each frame while a player is set. Spawned models belong to this component and are destroyed in
 * Clear.
 */
using UnityEngine;

public class PvpPlayerInfoCtrl : MonoBehaviour
{
    public UISprite m_PortraitSprite;
    public UILabel m_PlayerName;
    public UILabel m_Ability;
    public UILabel m_ScoreGain;
    public Transform m_CharAnchor;
    public Transform m_PetAnchor;
    public Camera m_Camera;
    public GameObject m_Unknown;
    public string m_UnknownName;
    public string m_UnknownSpriteName;

    GameObject m_CharInst;
    GameObject m_PetInst;

    /// <summary>
    /// Backing field for PlayerInfo; UpdateVipFlagSprite reads it directly rather than through the
    /// property.
    /// </summary>
    private IxvaZo.PvpPlayer __PlayerInfo;
    public IxvaZo.PvpPlayer PlayerInfo
    {
        get { return __PlayerInfo; }
        set
        {
            // Only a changed reference triggers Refresh, so assigning the same object again
            // rebuilds nothing; call Refresh directly to redraw after changing that object's
            // fields.
            if (__PlayerInfo != value)
            {
                __PlayerInfo = value;
                Refresh();
            }
        }
    }
    void Awake()
    {
        Reset();
    }

    /// <summary>
    /// Writes the placeholder text into every label and the placeholder sprite into the portrait,
    /// shows the optional unknown marker, then destroys any spawned models.
    /// </summary>
    void Reset()
    {
        m_PlayerName.text = m_UnknownName;
        m_Ability.text = m_UnknownName;
        m_ScoreGain.text = m_UnknownName;
        m_PortraitSprite.spriteName = m_UnknownSpriteName;
        if (m_Unknown != null) m_Unknown.SetActive(true);
        Clear();
    }
   public UISprite vipSprite;
   void Update()
        {
            if (PlayerInfo != null)
            {
                // The portrait is set every frame rather than only in Refresh, so a new PortraitId
                // on the same player object shows up without reassigning PlayerInfo.
                m_PortraitSprite.spriteName = UIDisplayData.Ins.GetPortraitSpriteName(PlayerInfo.PortraitId);
            }
        }
    public void Refresh()
    {
        if (PlayerInfo == null)
        {
            Reset();
            return;
        }
        // Refresh calls Clear before spawning, so calling it twice with a player set
        // replaces the earlier models in the scene.
        Clear();
        if (m_Unknown != null) m_Unknown.SetActive(false);
        m_PlayerName.text = PlayerInfo.NickName;
        m_Ability.text = PlayerInfo.Ability.ToString();
        m_ScoreGain.text = UIUtilities.ValueToString(PlayerInfo.ScoreGain, UIUtilities.NumericFormat.Percent);

        // Instantiate character models
        var knightModelInfo = FendaTix.ModelHub.Ins.GetModel<FendaTix.KnightModel>(PlayerInfo.KnightId);
        m_CharInst = Object.Instantiate(knightModelInfo.Lottery) as GameObject;
        m_CharInst.transform.position = m_CharAnchor.position;
        m_CharInst.transform.rotation = m_CharAnchor.rotation;
        // The model is instantiated with no parent, so copying the anchor's world scale into
        // localScale gives it the same visible size as the anchor.
        m_CharInst.transform.localScale = m_CharAnchor.lossyScale;

        UILotteryCharacterController charController = m_CharInst.GetComponent<UILotteryCharacterController>();
        NameCardCtrl charCard = charController.GetNameCardInst();
        charCard.SetIndex(NameCardCtrl.CardType.Knight, knightModelInfo.InGameID);
        charCard.BindAnchor(charController.m_NameCardAnchor, m_Camera);


        // The star level shown comes from the local player's active knight, not from PlayerInfo.
        m_CharInst.GetComponent<LevelControlEffects>().SetStarLevel(IxvaZo.Player.Ins.Asset.ActiveKnight.StarLevel);

        // A PetId of -1 spawns no pet, and m_PetInst stays null after the earlier Clear.
        if (PlayerInfo.PetId != -1)
        {
            var petModelInfo = FendaTix.ModelHub.Ins.GetModel<FendaTix.PetModel>(PlayerInfo.PetId);
            m_PetInst = Object.Instantiate(petModelInfo.Lottery) as GameObject;
            m_PetInst.transform.position = m_PetAnchor.position;
            m_PetInst.transform.rotation = m_PetAnchor.rotation;
            m_PetInst.transform.localScale = m_PetAnchor.lossyScale;

            UILotteryCharacterController petController = m_PetInst.GetComponent<UILotteryCharacterController>();
            NameCardCtrl petCard = petController.GetNameCardInst();
            petCard.SetIndex(NameCardCtrl.CardType.Pet, petModelInfo.InGameID);
            petCard.BindAnchor(petController.m_NameCardAnchor, m_Camera);

            // Pets are always shown at star level 0.
            m_PetInst.GetComponent<LevelControlEffects>().SetStarLevel(0);
        }
       UpdateVipFlagSprite();
    }
    
    public void Clear()
    {
        if (m_CharInst != null)
        {
            Destroy(m_CharInst);
            m_CharInst = null;
        }

        if (m_PetInst != null)
        {
            Destroy(m_PetInst);
            m_PetInst = null;
        }
    }
    /// <summary>
    /// Hides the badge at VIP level 0 and shows it otherwise; the sprite name is "V" plus the level
    /// in both cases, so level 3 gives "V3".
    /// </summary>
    public void UpdateVipFlagSprite()
    {
        if (__PlayerInfo.vipLevel == 0)
        {
            vipSprite.enabled = false;
        }
        else {

            vipSprite.enabled = true;
        }

        string vipsprit = "V"+ __PlayerInfo.vipLevel;
        vipSprite.spriteName = vipsprit;
    }
}
