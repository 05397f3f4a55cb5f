/*
 * Drives one reward cell in LotteryRewardPage's grid. The page sets RewardId, Count, the override
 * pair and Container, then calls Hide so the cell stays invisible until its enter tween starts.
 * When the enter begins, the cell loads the model, lets the container open the knight or pet
 * special block, adds the JiPin effect and fills in the icon, name and count. When the enter ends,
 * it calls OnAnimationEnd to start the next cell unless the special block is open; in that case
 * the container calls it from OnSpecialBlockReturn.
 */
using UnityEngine;
using IxvaZo;
using FendaTix;

public class LotteryRewardItemCtrl : QsElementWithTweener {
    public delegate void AnimationEndCalback();

    public UILabel    m_LabelName;
    public GameObject m_CountGo;
    public UILabel    m_LabelCount;

    public UISprite m_SpriteTarget;
    public UISprite m_SpriteFrame;

    [HideInInspector]
    public int RewardId;

    [HideInInspector]
    public int Count;

    /// <summary>
    /// An OverrideId of -1 means no override; any other value replaces the shown model and count.
    /// </summary>
    [HideInInspector]
    public int OverrideId;

    [HideInInspector]
    public int OverrideCount;

    [HideInInspector]
    public LotteryRewardPage Container;

    public AnimationEndCalback OnAnimationEnd;

    GameObject m_EffectInst;
    /// <summary>
    /// True while the container's special block shows this cell's reward, so OnEnterEnd must not
    /// move the chain forward.
    /// </summary>
    bool       m_SpecialShowed;

    public void Hide() {
        m_LabelName.enabled     = false;
        m_CountGo.SetActive(false);
        m_LabelCount.enabled    = false;

        m_SpriteTarget.enabled  = false;
        m_SpriteFrame.enabled   = false;

        m_SpecialShowed         = false;

        Destroy(m_EffectInst);
        m_EffectInst            = null;
    }

    public void ShowEffect(bool show) {
        if (m_EffectInst != null) {
            m_EffectInst.SetActive(show);
        }
    }

    protected override void OnEnterBegin() {
        base.OnEnterBegin();

        // Tweeners are rewound so the enter animation plays from its start every time.
        foreach (UITweener tw in m_Tweeners) {
            tw.ResetToBeginning();
        }

        BaseModel model = ModelHub.Ins.GetModel<BaseModel>(RewardId);
        
        // The override model replaces the reward model for display, but the special block and the
        // JiPin check below still use RewardId.
        if (OverrideId != -1) {
            model = ModelHub.Ins.GetModel<BaseModel>(OverrideId);
        }

        if (model == null) {
            return;
        }

        // A knight or pet reward opens the special block and hands it OnAnimationEnd, pausing the
        // reveal chain until the block is closed.
        this.m_SpecialShowed = Container.ShowSpecialBlock(RewardId, OverrideId, OverrideCount, OnAnimationEnd);

        if (ModelHub.Ins.IsJiPin(RewardId) && Container.m_JiPinEffect != null) {
            m_EffectInst = Instantiate(Container.m_JiPinEffect) as GameObject;

            m_EffectInst.transform.parent        = transform;
            m_EffectInst.transform.localPosition = Container.m_JiPinEffect.transform.localPosition;
            m_EffectInst.transform.localRotation = Container.m_JiPinEffect.transform.localRotation;
            m_EffectInst.transform.localScale    = Container.m_JiPinEffect.transform.localScale;
        }

        m_SpriteTarget.spriteName = model.UISpriteName;
        m_SpriteFrame.spriteName  = model.UIFrameName;

        m_LabelName.text    = model.Name;
        // The label shows Count, or OverrideCount when an override is set; for example, Count 1
        // with an override count of 20 shows "20".
        m_LabelCount.text   = Count.ToString();

        if (OverrideId != -1) {
            m_LabelCount.text   = OverrideCount.ToString();
        }

        // Both branches enable the name, the count label and both sprites; the count holder is
        // shown only for a singleton model that is not a Knight or a Pet.
        if (model.Singleton) {
            m_LabelName.enabled = true;

            if (model.DataType == QsType.Knight || model.DataType == QsType.Pet) {
                m_CountGo.SetActive(false);
            }
            else {
                m_CountGo.SetActive(true);
            }

            m_LabelCount.enabled = true;

            m_SpriteTarget.enabled = true;
            m_SpriteFrame.enabled  = true;
        }
        else {
            m_LabelName.enabled    = true;
            m_CountGo.SetActive(false);
            m_LabelCount.enabled   = true;

            m_SpriteTarget.enabled = true;
            m_SpriteFrame.enabled  = true;
        }
    }

    protected override void OnEnterEnd() {
        base.OnEnterEnd();

        // Without the special block, the chain moves on as soon as this cell's enter finishes.
        if (!m_SpecialShowed && OnAnimationEnd != null) {
            OnAnimationEnd();
        }
    }

    public void OnRewordClicked() {
        // Clicks are ignored while the page still reveals cells. Otherwise the effect camera is
        // hidden and PropInfoPage opens for the override id if there is one, or else for the
        // reward id.
        if (!Container.IsAnimating) {
            Container.ShowEffect(false);

            if (OverrideId != -1) {
                Container.PageManager.PopUp(PropInfoPage.Ins, new BasePage.PageEvent(OverrideId));
            }
            else {
                Container.PageManager.PopUp(PropInfoPage.Ins, new BasePage.PageEvent(RewardId));
            }
        }
    }
}
