/*
 * Sends a redeem code typed by the player as an OpExchangeCode and reacts to the server's retCode.
 * A value of 2 clears the input and opens the lottery reward popup with the returned rewards, 1
 * shows the already-used tip, and any other value shows the invalid tip.
 */
using IxvaZo;
using System.Collections.Generic;
using UnityEngine;

public class ExchangePage : BasePage
{
    public UIInput m_InputName;
    public string m_CodeEmpty;
    public string m_CodeUesd;
    public string m_CodeInvalid;

    public static ExchangePage Ins;

    public override void Awake()
    {
        base.Awake();
        Ins = this;
    }

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();

        Refresh(null);
        m_InputName.value = string.Empty;
    }

    public override void Refresh(PageEvent p)
    {
        base.Refresh(p);
    }

    public void OnExchangeClicked()
    {
        string code = m_InputName.value.Trim();
        // Only a trimmed code whose length exactly equals the input's characterLimit is sent. Any
        // other length, including an empty field, shows m_CodeEmpty.
        if (code.Length != m_InputName.characterLimit)
        {
            ShowTips(m_CodeEmpty, false);
            return;
        }

        var op = new OpExchangeCode(code);
        op.Execute();
        WaitOperation(op, OnExchangeDone, true);
    }

    void OnExchangeDone(IOperation op)
    {
        if (op.Result.IsAllRight)
        {
            var exchangeOp = (OpExchangeCode)op;
            if (exchangeOp.retCode == 2)
            {
                m_InputName.value = string.Empty;

                List<LotteryRewardPage.RewardInfo> rewardInfos = new List<LotteryRewardPage.RewardInfo>();
                foreach (var r in exchangeOp.m_Rewards)
                {
                    rewardInfos.Add(r);
                }
                m_PageManager.m_LotteryRewardPage.SetRewardInfo(rewardInfos);
                m_PageManager.m_LotteryRewardPage.m_LotteryData = null;
                // Rewards are copied into a list for the shared lottery reward page, whose lottery
                // data is cleared before the popup opens.
                m_PageManager.PopUp(m_PageManager.m_LotteryRewardPage, new PageEvent(2));
            }
            else
            {
                if (exchangeOp.retCode == 1)
                {
                    ShowTips(m_CodeUesd, false);
                }
                else
                {
                    ShowTips(m_CodeInvalid, false);
                }
            }
        }
        else
        {
            // Failed operations go to the shared handler, which is given this callback again.
            HandleCommonException(op, OnExchangeDone);
        }
    }
}
