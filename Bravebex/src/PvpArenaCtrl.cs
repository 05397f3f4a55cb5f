/*
 * Presents one PVP arena entry and starts matching. The arena is looked up by m_ArenaId and
 * cached. Refresh shows the owned ticket or the win reward, the entry fee, and whether the arena
 * is open. OnBeginMatching checks entry first, then routes through the infinite-props page, whose
 * completion callback checks entry again and pushes the match page. Failures open a lack-tip box
 * or show a tip.
 */
using System;
using FendaTix;
using IxvaZo;
using UnityEngine;

public class PvpArenaCtrl : MonoBehaviour{
    public int m_ArenaId;
    public UISprite m_SpriteLogo;
    public UISprite m_AwardSprite;
    public UILabel m_AwardLabel;
    public UISprite m_CostSprite;
    public UILabel m_CostLabel;

    public GameObject m_ButtonOpened;
    public GameObject m_ButtonClosed;
    public UILabel m_TimeInterval;

    public PvpMatchPage m_MatchingPage;

    public PvpArena Arena{
        get {
            // Only a found arena is cached; a failed lookup is tried again on the next access.
            if (__Arena == null){
                __Arena = PvpData.Ins.GetArenaById(m_ArenaId);
            }

            return __Arena;
        }
    }

    [HideInInspector]
    public BasePage m_HoldPage;
    public string m_TimeInvalid = "Time Invalid"; // just the word 

    private PvpArena __Arena;



    public void Refresh(){
        if (Arena == null)
            return;

        // When the arena has an entry ticket and the player owns at least one, the ticket is shown
        // in place of the win reward.
        if (Arena.EnterTicket != null && Player.Ins.Asset.Count(Arena.EnterTicket.Id) > 0){
            m_AwardSprite.spriteName = ModelHub.Ins.GetUISpriteNameSmall(Arena.EnterTicket.Id);
            m_AwardLabel.text = Arena.EnterTicket.Cnt.ToString();
        }
        else{
            m_AwardSprite.spriteName = ModelHub.Ins.GetUISpriteNameSmall(Arena.WinReward.Id);
            m_AwardLabel.text = Arena.WinReward.Cnt.ToString();
        }

        m_CostSprite.spriteName = ModelHub.Ins.GetUISpriteNameSmall(Arena.EnterFee.Id);
        m_CostLabel.text = Arena.EnterFee.Cnt.ToString();

        Update();
    }

    /// <summary>
    /// As a MonoBehaviour Update, Unity also calls this every frame, so the open or closed state
    /// follows the clock.
    /// </summary>
    private void Update(){
        if (Arena.IsTimeValid()){
            m_ButtonOpened.SetActive(true);
            m_ButtonClosed.SetActive(false);
        }
        else {
            m_ButtonOpened.SetActive(false);
            m_ButtonClosed.SetActive(true);
            m_TimeInterval.text = FormatTimeSpan(Arena.StartTime, Arena.EndTime);
        }
    }

    private string FormatTimeSpan(TimeSpan start, TimeSpan end){
        // Only the hour and minute parts are used; for example, 9:30 and 21:00 give "09:30-21:00".
        return String.Format("{0:00}:{1:00}-{2:00}:{3:00}", start.Hours, start.Minutes, end.Hours, end.Minutes);
    }

    private void PushToMatchingPage(){
        // Entry is checked again because time may have passed, or currency may have been spent,
        // while the props page was open.
        IxvaZo.QsError ec = Arena.TryEnter();
        if (ec.IsAllRight){
            PvpMatchPage.Ins.Arena = Arena;
            m_HoldPage.PageManager.PushTo(PvpMatchPage.Ins, null);
        }
        else if (ec.iCode == 10001){
            LackTipBox.Ins.m_PageManager = m_HoldPage.PageManager;
            LackTipBox.Ins.Show(LackTipBox.LackType.LACK_OF_COIN);
        }
        else if (ec.iCode == 10002){
            LackTipBox.Ins.m_PageManager = m_HoldPage.PageManager;
            LackTipBox.Ins.ShowLackOfDiamond();
        }
        else {
            m_HoldPage.ShowTips(ec.Description, false);
        }
    }

    public void OnBeginMatching(){
        if (Arena == null || m_HoldPage == null)
            return;

        IxvaZo.QsError ec = Arena.TryEnter();
        if (ec.IsAllRight){
            // Entry checks pass before this point; the match page is reached only when the props
            // page calls back.
            InfinitePropsPage.Ins.OnBuyPropDone = PushToMatchingPage;
            m_HoldPage.PageManager.PushTo(InfinitePropsPage.Ins, null);
            
        }
        else{
            // A closed arena takes priority over any error code and shows m_TimeInvalid.
            if (!Arena.IsTimeValid()){
                m_HoldPage.ShowTips(m_TimeInvalid, false);
            }
            else if (ec.iCode == 10001){
                LackTipBox.Ins.Show(LackTipBox.LackType.LACK_OF_COIN);
                LackTipBox.Ins.m_PageManager = m_HoldPage.PageManager;
            }
            else if (ec.iCode == 10002){
                LackTipBox.Ins.ShowLackOfDiamond();
                LackTipBox.Ins.m_PageManager = m_HoldPage.PageManager;
            }
            else {
                m_HoldPage.ShowTips(ec.Description, false);
            }

            return;
        }
    }
}
