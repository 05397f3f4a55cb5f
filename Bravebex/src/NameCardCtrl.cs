/*
 * Keeps a UI name card over a 3D character and shows the name, "Lv" level text and star of one
 * knight or pet from the player's assets. Each frame, LateUpdate projects an anchor transform from
 * the character camera's viewport into the UI camera's world space. It rewrites the labels only
 * when the star level or level differs from the cached values. SetIndex picks the record and
 * refreshes at once. BindAnchor must supply the anchor and camera before the first LateUpdate,
 * which Start already calls. The container is hidden while UIActorCtrl is in an info, upgrade or
 * PVP matching state.
 */
using UnityEngine;
using IxvaZo;

public class NameCardCtrl : MonoBehaviour {
    public enum CardType
    {
        Knight = 0,
        Pet    = 1,
    }
    
	public GameObject m_Container;
    public UILabel m_NameLabel;
    public UILabel m_LevelLabel;
    public GameObject[] m_Stars;

    private CardType m_CardType;
    private int m_BindIndex;

    /// <summary>
    /// Start at -1 so the first LateUpdate after assets are ready always differs and fills the
    /// labels.
    /// </summary>
    private int m_LastStarLevel = -1;
    private int m_LastLevel     = -1;

	private Camera m_UICamera;
	private Camera m_CharCamera;
    private Transform m_Anchor;

    /// <summary>
    /// Both steps pass through Vector2, so the depth from the character camera is dropped and the
    /// UI point is taken at viewport depth 0; the caller's transform.position also ends with z = 0.
    /// </summary>
    private Vector2 GetNameCardPos()
    {
        Vector3 charPos = m_Anchor.position;
        
        Vector2 viewerPos = m_CharCamera.WorldToViewportPoint(charPos);
        Vector2 uiPos = m_UICamera.ViewportToWorldPoint(viewerPos);
        
        return uiPos;
    }

    void Awake()
	{
		m_UICamera = Utilities.FindWithTag("UICamera").camera;
	}

    void Start()
    {
		// Runs the positioning and data pass once at start, so BindAnchor must already have set
		// m_Anchor and m_CharCamera.
		LateUpdate();
    }

    void LateUpdate()
    {
        // Until player assets are initialized the card is neither moved nor filled, and the cached
        // values stay -1.
        if (!Player.Ins.Asset.Initialized)
            return;

		this.gameObject.transform.position = GetNameCardPos ();

		int starLevel = 0;
		int level     = 0;
		
        if(m_CardType == CardType.Knight)
        {
            KnightData pKnight = Player.Ins.Asset.Knights[m_BindIndex];
            starLevel = pKnight.StarLevel;
            level     = pKnight.Level;
            // Label colours are reapplied every frame, not only when the data changes.
            UIDisplayData.Ins.SetLabelColor(m_NameLabel,pKnight.ColorGrade);
            UIDisplayData.Ins.SetLabelColor(m_LevelLabel,pKnight.ColorGrade);
        }
        else if (m_CardType == CardType.Pet)
        {  
            PetData pPet = Player.Ins.Asset.Pets[m_BindIndex];
            starLevel = pPet.StarLevel;
            level = pPet.Level;
            UIDisplayData.Ins.SetLabelColor(m_NameLabel, pPet.ColorGrade);
            UIDisplayData.Ins.SetLabelColor(m_LevelLabel, pPet.ColorGrade);
        }
		// Example: the cache holds -1 and the knight has level 5, so OnDataChanged runs and stores
		// 5; later frames skip until the level changes.
		if(starLevel != m_LastStarLevel || level != m_LastLevel)
		{
			OnDataChanged();
		}

        if (UIActorCtrl.Ins.CharState == UIActorCtrl.UICharState.KnightInfo ||
            UIActorCtrl.Ins.CharState == UIActorCtrl.UICharState.PetInfo ||
            UIActorCtrl.Ins.CharState == UIActorCtrl.UICharState.KnightUpgrade ||
            UIActorCtrl.Ins.CharState == UIActorCtrl.UICharState.PetUpgrade ||
            UIActorCtrl.Ins.CharState == UIActorCtrl.UICharState.PvpMatching)
        {
            m_Container.SetActive(false);
        }
        else
        {
            m_Container.SetActive(true);
        }
    }

	void OnDataChanged()
    {
        if (!Player.Ins.Asset.Initialized)
            return;
       
        if (m_CardType == CardType.Knight)
        {
            KnightData pKnight = Player.Ins.Asset.Knights[m_BindIndex];
            m_NameLabel.text  = pKnight.Name;
            m_LevelLabel.text = "Lv" + pKnight.LevelNumber.ToString();

            for (int i = 0; i < m_Stars.Length; i++ )
            {
                // Only one star is lit, at index StarLevelNumber - 1. A StarLevelNumber of 3
                // lights m_Stars[2], and 0 or a value past the array lights none.
                if (i == pKnight.StarLevelNumber - 1) m_Stars[i].SetActive(true);
                else m_Stars[i].SetActive(false);
            }

            // The raw Level and StarLevel are cached, not the displayed *Number values, because
            // LateUpdate compares against the raw ones.
            m_LastLevel = pKnight.Level;
            m_LastStarLevel = pKnight.StarLevel;
        }
        else if (m_CardType == CardType.Pet)
        {
            PetData pPet = Player.Ins.Asset.Pets[m_BindIndex];
            m_NameLabel.text = pPet.Name;
            m_LevelLabel.text = "Lv" + pPet.LevelNumber.ToString();

            for (int i = 0; i < m_Stars.Length; i++)
            {
                if (i == pPet.StarLevelNumber - 1) m_Stars[i].SetActive(true);
                else m_Stars[i].SetActive(false);
            }

            m_LastLevel = pPet.Level;
            m_LastStarLevel = pPet.StarLevel;
        }
    }

    public void SetIndex(CardType type,int idx)
    {
        m_CardType = type;
        m_BindIndex = idx;
        // If assets are not ready yet this refresh returns early, and LateUpdate fills the card
        // later because the cache is still -1.
        OnDataChanged();
    }

	public void BindAnchor(Transform trans, Camera charCamera)
    {
        m_Anchor = trans;
		m_CharCamera = charCamera;
    }
}
