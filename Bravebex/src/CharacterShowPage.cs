/*
 * Shows the knight or pet whose id is in ProtoId. On entering, it plays a sound and instantiates
 * the model's Lottery prefab. It sets up the name card with the model's InGameID and star level 0,
 * and turns on the matching title. It then attaches an effect and hides the popup dimmer, the menu
 * page and both UIActorCtrl cameras. OnExitEnd destroys the instance and turns those objects back
 * on. ProtoId must be set before the page is entered, and it must resolve to a KnightModel or a
 * PetModel so that m_ModelIns is created.
 */
using UnityEngine;
using FendaTix;

public class CharacterShowPage : BasePage
{
    public static CharacterShowPage Ins;

    public Camera m_Camera;

    public GameObject m_EffectPrefab;
    public GameObject m_KnightTitle;
    public GameObject m_PetTitle;

    public AudioItem m_Sound;

    /// <summary>
    /// Set by the caller before entering; OnEnterBegin reads it to look the model up in ModelHub.
    /// </summary>
    [HideInInspector]
    public int ProtoId;

    private GameObject m_ModelIns;
    private GameObject m_EffectIns;

    public override void Awake()
    {
        base.Awake();
        Ins = this;
    }

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();

        // Both titles are turned off first, so only the one matching the model type is shown.
        m_KnightTitle.SetActive(false);
        m_PetTitle.SetActive(false);

        SoundManager.PlayOnce(m_Sound);

        BaseModel model = ModelHub.Ins.GetModel<BaseModel>(ProtoId);
        if (model is KnightModel)
        {
            var knightModel = model as KnightModel;
            m_ModelIns = Instantiate(knightModel.Lottery, knightModel.Lottery.transform.position, knightModel.Lottery.transform.rotation) as GameObject;
            UILotteryCharacterController charaCtrller = m_ModelIns.GetComponent<UILotteryCharacterController>();
            NameCardCtrl namecardCtrl = charaCtrller.GetNameCardInst();
            // The card type tells the name card which kind of InGameID it is given.
            namecardCtrl.SetIndex(NameCardCtrl.CardType.Knight, knightModel.InGameID);
            namecardCtrl.BindAnchor(charaCtrller.m_NameCardAnchor, m_Camera);
            var efCtrl = m_ModelIns.GetComponent<LevelControlEffects>();
            // Star level 0 shows the model's base effects.
            efCtrl.SetStarLevel(0);
            m_KnightTitle.SetActive(true);
        }
        else if (model is PetModel)
        {
            var petModel = model as PetModel;
            m_ModelIns = Instantiate(petModel.Lottery, petModel.Lottery.transform.position, petModel.Lottery.transform.rotation) as GameObject;
            UILotteryCharacterController charaCtrller = m_ModelIns.GetComponent<UILotteryCharacterController>();
            NameCardCtrl namecardCtrl = charaCtrller.GetNameCardInst();
            namecardCtrl.SetIndex(NameCardCtrl.CardType.Pet, petModel.InGameID);
            namecardCtrl.BindAnchor(charaCtrller.m_NameCardAnchor, m_Camera);
            var efCtrl = m_ModelIns.GetComponent<LevelControlEffects>();
            efCtrl.SetStarLevel(0);
            m_PetTitle.SetActive(true);
        }
        // Spawned for either model type and parented to the model instance, so destroying
        // m_ModelIns in OnExitEnd removes it too.
        GameObject effectIns = Instantiate(m_EffectPrefab, m_EffectPrefab.transform.position, m_EffectPrefab.transform.rotation) as GameObject;
        effectIns.transform.parent = m_ModelIns.transform;

        // Hides the other UI while the model is shown; OnExitEnd turns the same objects back on in
        // reverse.
        m_PageManager.m_PopupDimmer.SetActive(false);
        UIActorCtrl.Ins.m_Camera.gameObject.SetActive(false);
        UIActorCtrl.Ins.m_BackgroundCamera.gameObject.SetActive(false);

        m_PageManager.m_MenuPage.Show = false;
    }

    protected override void OnExitEnd()
    {
        base.OnExitEnd();

        if (m_ModelIns != null)
        {
            Destroy(m_ModelIns);
            m_ModelIns = null;
        }

        Destroy(m_EffectIns);
        m_EffectIns = null;

        // Restores the cameras that OnEnterBegin turned off.
        UIActorCtrl.Ins.m_Camera.gameObject.SetActive(true);
        UIActorCtrl.Ins.m_BackgroundCamera.gameObject.SetActive(true);
        m_PageManager.m_PopupDimmer.SetActive(true);

        m_PageManager.m_MenuPage.Show = true;
    }

    public void OnClickShare()
    {
        ShareToFacebook();
    }
}
