/*
 * Shows the first reward of the main-line gift from GiftDataHub as a clickable button, with its
 * icon, frame, count, a today or tomorrow marker, and a glow effect while the gift can be
 * received. Start runs Refresh once, and OnTakeGiftDone runs it again after a claim. A click
 * either sends a TakeGift operation that the PageManager waits on, or opens the KaiFu reward page.
 * A successful claim becomes a RewardInfo list for LotteryRewardPage, which pops up with event 2
 * and shows its "any" block.
 */
using UnityEngine;
using System.Collections.Generic;
using IxvaZo;
using FendaTix;

public class KaiFuRewardButton : MonoBehaviour {
    public UILabel m_LabelCount;
    public UISprite m_SpriteTarget;
    public UISprite m_SpriteFrame;

    public GameObject m_GoToday;
    public GameObject m_GoTomorrow;

    public GameObject m_CollectableEffect;

    public KaifuRewardPage m_KaifuRewardPage;
    public PageManager m_PageManager;

    GameObject m_EffectInst;

    void Start() {
        Refresh();
    }

    /// <summary>
    /// Each time the button is enabled again, a live effect instance is put back on the template's
    /// layer.
    /// </summary>
    void OnEnable() {
        if (m_EffectInst != null) {
            Utilities.SetLayerAll(m_EffectInst, m_CollectableEffect.layer);
        }
    }

    void Refresh() {
        // The old effect is destroyed first so repeated refreshes, such as the one after a claim,
        // never leave two effect instances under the button.
        if (m_EffectInst != null) {
            Destroy(m_EffectInst);
            m_EffectInst = null;
        }

        MainLineGiftData m = GiftDataHub.Ins.MainLineGift;

        // With no gift, an Id of -1 or an empty reward list, the whole button is hidden and stays
        // hidden until something reactivates it.
        if (m == null || m.Id == -1 || m.Rewards.Count == 0) {
            gameObject.SetActive(false);
            return;
        }

        BaseModel model = ModelHub.Ins.GetModel<BaseModel>(m.Rewards[0].Id);

        // An unknown model returns early, leaving the markers and labels as they were but with the
        // effect already removed.
        if (model == null) {
            return;
        }

        // display
        if (m.CanReceive) {
            SpawnCollectableEffect();
            m_GoToday.SetActive(true);
            m_GoTomorrow.SetActive(false);
        }
        else {
            m_GoToday.SetActive(false);
            m_GoTomorrow.SetActive(true);
        }

        m_SpriteTarget.spriteName = model.UISpriteName;
        m_SpriteFrame.spriteName = model.UIFrameName;

        m_LabelCount.text = m.Rewards[0].Param.ToString();

        // The count shows only for singleton models that are neither Knight nor Pet; for example,
        // a non-singleton model or a singleton Knight both hide it.
        if (model.Singleton) {
            if (model.DataType == QsType.Knight || model.DataType == QsType.Pet) {
                m_LabelCount.gameObject.SetActive(false);
            }
            else {
                m_LabelCount.gameObject.SetActive(true);
            }
        }
        else {
            m_LabelCount.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The clone is parented first and then given the template's local position, rotation and
    /// scale, so it sits at the same offset under this button as the template.
    /// </summary>
    void SpawnCollectableEffect() {
        m_EffectInst = Instantiate(m_CollectableEffect) as GameObject;

        m_EffectInst.transform.parent        = transform;
        m_EffectInst.transform.localPosition = m_CollectableEffect.transform.localPosition;
        m_EffectInst.transform.localRotation = m_CollectableEffect.transform.localRotation;
        m_EffectInst.transform.localScale    = m_CollectableEffect.transform.localScale;
    }

    public void OnRewardClicked() {
        // The claim is sent only when the gift exists, has an Id other than -1 and can be
        // received; every other click opens the reward page.
        if (GiftDataHub.Ins.MainLineGift != null && GiftDataHub.Ins.MainLineGift.Id != -1 && GiftDataHub.Ins.MainLineGift.CanReceive) {
            MainLineGiftData.TakeGift take = new MainLineGiftData.TakeGift(GiftDataHub.Ins.MainLineGift);

            take.Execute();

            // OnTakeGiftDone runs when the operation completes, and the result is read there
            // rather than after Execute.
            m_PageManager.WaitOperation(take, OnTakeGiftDone, true);
        }
        else {
            m_PageManager.PushTo(m_KaifuRewardPage);
        }
    }

    void OnTakeGiftDone(IOperation op) {
        if (op.Result.HasError) {
            // On error the callback passes itself back to the page manager's exception handler and
            // shows nothing.
            m_PageManager.HandlePageException(op, OnTakeGiftDone);
            return;
        }

        // Each RewardData returned by the claim is copied into a RewardInfo, leaving the override
        // fields at their default of -1.
        MainLineGiftData.TakeGift take = (MainLineGiftData.TakeGift)op;

        List<LotteryRewardPage.RewardInfo> infoList = new List<LotteryRewardPage.RewardInfo>();
        foreach (MainLineGiftData.RewardData rd in take.m_Rewards) {
            LotteryRewardPage.RewardInfo info = new LotteryRewardPage.RewardInfo();
            info.RewardID = rd.Id;
            info.RewardParam = rd.Param;

            infoList.Add(info);
        }

        m_PageManager.m_LotteryRewardPage.SetRewardInfo(infoList);
        // Clearing the lottery data makes the reward page's DoDraw pick the bronze chest effect
        // and removes any earlier lottery from the page.
        m_PageManager.m_LotteryRewardPage.m_LotteryData = null;

        m_PageManager.PopUp(m_PageManager.m_LotteryRewardPage, new BasePage.PageEvent(2));

        // Refresh runs after the popup so the button reflects the gift data after the claim.
        Refresh();
    }
}
