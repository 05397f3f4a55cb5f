/*
 * Runs the first-recharge reward page: Start copies the reward models and counts into a model
 * list, decorates an item after a short delay, and sets the claim button from
 * Player.FirstRechargeState. Update reapplies the button when the state turns to 1, and claiming
 * sends GetFirstPayAward, then shows the returned rewards in the lottery reward popup. State 1
 * also drives the notice sprite.
 */
using UnityEngine;
using IxvaZo;
using System.Collections.Generic;

public class ActivityDetailCtrl : BasePage
{    
    //奖励
    public ModelListCtrl m_ModelList;
    public UIButton btn_Recharge;
    public UIButton btn_GetAward;

    public GameObject m_SpriteButtonGreen;
    public GameObject m_SpriteButtonGray;
    public GameObject m_LabelCanGet;
    public GameObject m_LabelAlreadyGet;
    public UISprite   m_NewFirstPay;

    public GameObject m_JinBian;

    public override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Appends FirstRewardData models and counts pairwise by index, so Counts must hold at least as
    /// many entries as Models; the list is not cleared first, so each call adds the rewards again.
    /// </summary>
    public void initPropView()
    {
        int num = FirstRewardData.Ins.Models.Count > 0 ? FirstRewardData.Ins.Models.Count : 0;
        for (int ii = 0; ii < num; ii++)
        {
            m_ModelList.Models.Add(FirstRewardData.Ins.Models[ii]);
            m_ModelList.Counts.Add(FirstRewardData.Ins.Counts[ii]);
        }

        m_ModelList.HoldPage = this;
        m_ModelList.Dirty = true;

        // Invoke calls AddJinBian by name 0.1 seconds later, so renaming that method breaks this
        // call.
        Invoke("AddJinBian", 0.1f);

    }

    public void AddJinBian()
    {
        // Attaches a copy of the m_JinBian prefab under the ModelItemCtrl found in the grid at a
        // small fixed offset; if no item is found, item is null and this throws.
        ModelItemCtrl item = Utilities.GetComponentInChildren<ModelItemCtrl>(m_ModelList.m_GridGo);
        GameObject jinbian = NGUITools.AddChild(item.gameObject, m_JinBian);
        Transform tform = jinbian.GetComponent<Transform>();
        tform.localPosition = new Vector3(-0.3f, 11.4f, 0f);
    }
    #region 公共定义

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();
        UpdateEventNotation();
    }

    #endregion

    public override void Start()
    {
        // The page manager is looked up from the parents here, since base.Start is not called.
        m_PageManager = GetComponentInParent<PageManager>();

        initPropView();
        setBtnGetAwardEnable(IxvaZo.Player.Ins.FirstRechargeState);
    }

    public override void Update()
    {
        base.Update();
        //这里加判断条件是避免每次进入页面都会刷新界面，判断只有按钮状态有可能发生改变时才刷新
        if (IxvaZo.Player.Ins.FirstRechargeState == 1 && m_SpriteButtonGray.activeSelf)
        {
            setBtnGetAwardEnable(IxvaZo.Player.Ins.FirstRechargeState);
        }
    }

    /// <summary>
    /// States 0 and 2 both disable the button with the gray sprite, differing only in whether the
    /// can-get or already-got label shows; state 1 enables it with the green sprite. Any other
    /// value, or an unassigned button, changes nothing.
    /// </summary>
    public void setBtnGetAwardEnable(int state)
    {
        if (btn_GetAward != null)
        {
            switch (state)
            {
                case 0:
                    btn_GetAward.isEnabled = false;
                    m_SpriteButtonGray.SetActive(true);
                    m_SpriteButtonGreen.SetActive(false);
                    m_LabelCanGet.SetActive(true);
                    m_LabelAlreadyGet.SetActive(false);
                    break;
                case 1:
                    btn_GetAward.isEnabled = true;
                    m_SpriteButtonGray.SetActive(false);
                    m_SpriteButtonGreen.SetActive(true);
                    m_LabelCanGet.SetActive(true);
                    m_LabelAlreadyGet.SetActive(false);
                    break;
                case 2:
                    btn_GetAward.isEnabled = false;
                    m_SpriteButtonGray.SetActive(true);
                    m_SpriteButtonGreen.SetActive(false);
                    m_LabelCanGet.SetActive(false);
                    m_LabelAlreadyGet.SetActive(true);
                    break;
            }        
        }
    }

    //领取按钮
    public void FuncGetAward()
    {
        // WaitOperation hands the finished operation to GetAwardSuccess.
        Player.GetFirstPayAward getAwardOp = new Player.GetFirstPayAward();
        getAwardOp.Execute();
        WaitOperation(getAwardOp, GetAwardSuccess, true);
    }

    public void FuncGotoStore()
    {
        BasePage.PageEvent tempEvent = new BasePage.PageEvent();
        // Pushes the store over this page, so GoBack returns here; IntParam 3 is passed to the
        // store as it is.
        tempEvent.IntParam = 3;
        m_PageManager.PushTo(StorePage.Ins, tempEvent);
    }

    private void GetAwardSuccess(IOperation op)
    {
        // On success the button and notice are refreshed from the new state and the operation's
        // rewards are copied into a new list for the lottery reward page, with m_LotteryData
        // cleared. On failure HandleCommonException receives this method again as its callback.
        if (op.Result.IsAllRight)
        {
            setBtnGetAwardEnable(IxvaZo.Player.Ins.FirstRechargeState);
            UpdateEventNotation();
            IxvaZo.Player.GetFirstPayAward tempGetAwardOp = (IxvaZo.Player.GetFirstPayAward)op;

            List<LotteryRewardPage.RewardInfo> rewardInfoList = new List<LotteryRewardPage.RewardInfo>();

            foreach (LotteryRewardPage.RewardInfo info in tempGetAwardOp.m_Rewards)
            {
                rewardInfoList.Add(info);
            }
            m_PageManager.m_LotteryRewardPage.SetRewardInfo(rewardInfoList);
            m_PageManager.m_LotteryRewardPage.m_LotteryData = null;
            m_PageManager.PopUp(m_PageManager.m_LotteryRewardPage, new PageEvent(EParamType.DailyPayCallBack));
        }
        else
        {
            HandleCommonException(op, GetAwardSuccess);
            return;
        }
    }

    public void UpdateEventNotation()
    {
        // The notice sprite shows only when FirstRechargeState is 1; with no sprite assigned
        // nothing happens.
        if (m_NewFirstPay != null)
        {
            bool mbBoo = false;
           
           mbBoo = IxvaZo.Player.Ins.FirstRechargeState == 1;

            m_NewFirstPay.gameObject.SetActive(mbBoo);
        }
    }
}
