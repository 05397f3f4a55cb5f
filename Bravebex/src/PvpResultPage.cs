/*
 * Shows the outcome of one PVP match record and lets the player acknowledge it. On entry the page
 * picks a record, either the one matching RecordId or the first with PendingView state. An
 * InProgress record is first queried from the server; otherwise Refresh fills portraits, names,
 * scores, result badges, the reward and the win/lose effects and sound. Confirming a PendingView
 * record marks it read, then shows the next pending record or switches to the record page. The
 * menu page is hidden while this page is open and its earlier visibility is restored on exit.
 */
using UnityEngine;
using System;

using IxvaZo;
using System.Linq;
using FendaTix;

/// <summary>
/// PVP对战结果
/// </summary>

public class PvpResultPage : BasePage
{
    [System.Serializable]
    public class Result
    {
        public GameObject Win;
        public GameObject Lose;
        public GameObject Draw;

        /// <summary>
        /// Hides all three badges, then shows the one matching res: 1 shows Win, 0 shows Draw, -1
        /// shows Lose. Any other value, such as the 2 used for in-progress matches, leaves all
        /// three hidden.
        /// </summary>
        public void Set(int res)
        {
            Win.SetActive(false);
            Lose.SetActive(false);
            Draw.SetActive(false);
            if(res == 1)
            {
                Win.SetActive(true);
            }
            else if(res == 0)
            {
                Draw.SetActive(true);
            }
            else if(res == -1)
            {
                Lose.SetActive(true);
            }
        }
    };

    public UISprite m_MyPortraitSprite;
    public UISprite m_OpPortraitSprite;
    public GameObject m_MyPortraitFrame;
    public GameObject m_OpPortraitFrame;


    public UILabel m_MyNickName;
    public UILabel m_MyScore;
    public Result m_MyReult;

    public UILabel m_OpNickName;
    public UILabel m_OpScore;
    public UILabel m_OpInprogress;
    public Result m_OpResult;

    public UISprite m_RewardSprite;
    public UILabel m_RewardLabel;

    public GameObject m_WinEffect;
    public GameObject m_LostEffect;

    public AudioItem m_WinSound;
    public AudioItem m_LoseSound;
    public AudioItem m_DrawSound;

    /// <summary>
    /// When true, OnEnterBegin looks up RecordId instead of the first pending record. OnExitEnd
    /// resets it to false, so it must be set again before each entry that should focus on a record.
    /// </summary>
    [HideInInspector]
    public bool FocusOnRecord;
    [HideInInspector]
    public int RecordId;
    

    /// <summary>
    /// The record being shown. Refresh draws nothing while it is null.
    /// </summary>
    PvpRecord m_Record;

    /// <summary>
    /// Effect instances owned by this page. Refresh and OnExitEnd destroy them, so effects from an
    /// earlier record are never stacked.
    /// </summary>
    GameObject m_WinEffectInst;
    GameObject m_LostEffectInst;

    /// <summary>
    /// Assigned in Awake, so it holds the most recently awakened page.
    /// </summary>
    public static PvpResultPage Ins;

    public UISprite vipSprite;
    public UISprite vipSprite1;

    public override void  Awake()
    {
        base.Awake();
        PvpResultPage.Ins = this;
    }

    /// <summary>
    /// Menu visibility captured on entry. OnExitEnd restores this value instead of forcing the menu
    /// visible.
    /// </summary>
    bool _CachedShowMenu;
    protected override void  OnEnterBegin()
    {
        base.OnEnterBegin();

        if (FocusOnRecord)
        {
            m_Record = PvpData.Ins.Records.Find(x => x.RecordId == RecordId);
        }
        else
        {
            // FirstOrDefault yields null when no record is PendingView, and the page then stays
            // empty.
            m_Record = PvpData.Ins.Records.Where(x => x.State == PvpRecord.EState.PendingView).FirstOrDefault();
        }

        // With a null record, both the server query and Refresh are skipped.
        if (m_Record != null)
        {
            // An in-progress record has no final result yet, so Refresh waits until the query
            // completes successfully.
            if (m_Record.State == PvpRecord.EState.InProgress)
            {
                PvpData.QueryResult op = new PvpData.QueryResult(m_Record.RecordId);
                op.Execute();
                WaitOperation(op, OnQueryResultDone);
            }
            else
            {
                Refresh();
            }
        }

        // The value must be saved before it is overwritten on the next line, or the restore in
        // OnExitEnd would always hide the menu.
        _CachedShowMenu = PageManager.m_MenuPage.Show;
        PageManager.m_MenuPage.Show = false;
    }

    /// <summary>
    /// Callback for the result query. It passes itself back to HandleCommonException on failure, so
    /// that handler can call it again.
    /// </summary>
    void OnQueryResultDone(IOperation op)
    {
        if (op.Result.IsAllRight)
        {
            Refresh();
        }
        else
        {
            HandleCommonException(op, OnQueryResultDone);
        }
    }

    protected override void OnExitEnd()
    {
        base.OnExitEnd();

        if (m_WinEffectInst != null)
        {
            GameObject.Destroy(m_WinEffectInst);
            m_WinEffectInst = null;
        }

        if (m_LostEffectInst != null)
        {
            GameObject.Destroy(m_LostEffectInst);
            m_LostEffectInst = null;
        }

        PageManager.m_MenuPage.Show = _CachedShowMenu;

        // Cleared so that a later plain entry falls back to the first pending record.
        this.FocusOnRecord = false;
    }

    /// <summary>
    /// Appends two comma-terminated fields after the base data. For example, FocusOnRecord true and
    /// RecordId 42 add "True,42,".
    /// </summary>
    public override string PageSave()
    {
        string strSave = base.PageSave();

        strSave += FocusOnRecord.ToString();
        strSave += ",";
        strSave += RecordId.ToString();
        strSave += ",";

        return strSave;
    }

    /// <summary>
    /// Reads the two fields written by PageSave, starting at start. It returns the index after the
    /// second comma so later loaders can continue from there. For "True,42," at 0: the first comma
    /// is at 4, giving true; the second is at 7, giving 42; it returns 8. A missing comma makes
    /// IndexOf return -1, and Substring then throws.
    /// </summary>
    public override int PageLoad(string str, int start = 0)
    {
        start = base.PageLoad(str, start);

        int i = str.IndexOf(',', start);
        FocusOnRecord = bool.Parse(str.Substring(start, i - start));

        start = i + 1;
        i = str.IndexOf(',', start);
        RecordId = int.Parse(str.Substring(start, i - start));

        return i + 1;
    }

    /// <summary>
    /// Hides each badge when its level is 0. The sprite name "V" plus the level is assigned either
    /// way, e.g. level 3 gives "V3".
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

        var name = "V" + m_Record.MyvipLevel;
        vipSprite.spriteName = name;

        if (m_Record.OpvipLevel == 0)
        {
            vipSprite1.enabled = false;
        }
        else
        {
            vipSprite1.enabled = true;
        }
        
		name = "V" + m_Record.OpvipLevel;
        vipSprite1.spriteName = name;
    }

    /// <summary>
    /// Earlier effects are destroyed before new ones spawn, because this runs again when
    /// OnTakeRewardDone moves on to the next pending record.
    /// </summary>
    public override void Refresh(PageEvent p = null)
    {
        base.Refresh(p);

        if (m_Record == null)
        {
            return;
        }

        UpdateVipFlagSprite();

        if (m_WinEffectInst != null)
        {
            GameObject.Destroy(m_WinEffectInst);
            m_WinEffectInst = null;
        }

        if (m_LostEffectInst != null)
        {
            GameObject.Destroy(m_LostEffectInst);
            m_LostEffectInst = null;
        }

        m_MyPortraitSprite.spriteName = UIDisplayData.Ins.GetPortraitSpriteName(m_Record.MyPortraitId);
        m_OpPortraitSprite.spriteName = UIDisplayData.Ins.GetPortraitSpriteName(m_Record.OpPortraitId);
        // The local player's name comes from the player object, not from the record.
        m_MyNickName.text = IxvaZo.Player.Ins.NickName;
        m_MyScore.text = m_Record.MyScore.ToString();

        m_OpNickName.text = m_Record.OpNickName;

        switch (m_Record.State)
        {
            case PvpRecord.EState.InProgress:
                {
                    // Passing 2 to Set hides every badge on both sides while the match is
                    // unresolved.
                    m_MyReult.Set(2);
                    m_OpResult.Set(2);

                    m_OpScore.gameObject.SetActive(false);
                    m_OpInprogress.gameObject.SetActive(true);

                    m_RewardSprite.gameObject.SetActive(false);
                    m_RewardLabel.gameObject.SetActive(false);
                }
                break;
            case PvpRecord.EState.PendingView:
            case PvpRecord.EState.Viewed:
                {
                    m_MyReult.Set(m_Record.Result);
                    // The opponent's result is the negation of the player's: a win (1) shows Lose
                    // (-1) for the opponent, and a draw (0) stays 0.
                    m_OpResult.Set(-m_Record.Result);

                    m_OpScore.gameObject.SetActive(true);
                    m_OpInprogress.gameObject.SetActive(false);

                    m_OpScore.text = m_Record.OpScore.ToString();

                    m_RewardSprite.gameObject.SetActive(true);
                    m_RewardLabel.gameObject.SetActive(true);
                    PvpArena arena = PvpData.Ins.GetArenaById(m_Record.ArenaId);
                    // The reward icon shows the arena's win reward even after a loss or draw. Only
                    // the count differs: the win count on a win, otherwise "0".
                    IBaseModel rewardModel = ModelHub.Ins.GetModel<IBaseModel>(arena.WinReward.Id);
                    m_RewardSprite.spriteName = rewardModel.UISpriteSmall;
                    m_RewardLabel.text = m_Record.Result == 1 ? arena.WinReward.Cnt.ToString() : "0";

                    // The win effect goes on the winner's frame and the lose effect on the
                    // loser's. A draw spawns no effects and only plays the draw sound.
                    if (m_Record.Result == 1)
                    {
                        m_WinEffectInst = SpawnEffect(m_WinEffect, m_MyPortraitFrame.transform);
                        m_LostEffectInst = SpawnEffect(m_LostEffect, m_OpPortraitFrame.transform);
                        SoundManager.PlayOnce(m_WinSound);
                    }
                    else if (m_Record.Result == -1)
                    {
                        m_WinEffectInst = SpawnEffect(m_WinEffect, m_OpPortraitFrame.transform);
                        m_LostEffectInst = SpawnEffect(m_LostEffect, m_MyPortraitFrame.transform);
                        SoundManager.PlayOnce(m_LoseSound);
                    }
                    else
                    {
                        SoundManager.PlayOnce(m_DrawSound);
                    }
                }
                break;
        }


    }

    /// <summary>
    /// Returns null for a missing prefab, so the instance fields stay null and the cleanup skips
    /// them. After reparenting, the prefab's local transform values are copied so the effect sits
    /// relative to the anchor frame.
    /// </summary>
    GameObject SpawnEffect(GameObject prefab, Transform anchor)
    {
        if (prefab == null)
        {
            return null;
        }

        GameObject inst = GameObject.Instantiate(prefab) as GameObject;
        inst.transform.parent = anchor;
        inst.transform.localPosition = prefab.transform.localPosition;
        inst.transform.localRotation = prefab.transform.localRotation;
        inst.transform.localScale = prefab.transform.localScale;

        return inst;
    }


    protected override void OnUpdate()
    {
        base.OnUpdate();

    }

    /// <summary>
    /// A PendingView record must be marked read on the server before the page moves on. Any other
    /// state simply returns to the previous page.
    /// </summary>
    public void OnConfirmClicked()
    {
        if (m_Record.State == PvpRecord.EState.PendingView)
        {
            QsNetOperation op = new PvpData.MarkAsRead(m_Record.RecordId);
            op.Execute();
            WaitOperation(op, OnTakeRewardDone);
        }
        else
        {
            PageManager.GoBack();
        }
    }

    /// <summary>
    /// A focused record returns to the previous page. Otherwise the next PendingView record is
    /// shown, one at a time, until none remain; the page then switches to the record list.
    /// </summary>
    void OnTakeRewardDone(IOperation op)
    {
        if (op.Result.IsAllRight)
        {
            if (FocusOnRecord)
            {
                PageManager.GoBack();
            }
            else
            {
                m_Record = PvpData.Ins.Records.Where(x => x.State == PvpRecord.EState.PendingView).FirstOrDefault();
                if (m_Record == null)
                {
                    PageManager.SwitchTo(PvpRecordPage.Ins);
                }
                else
                {
                    Refresh();
                }
            }

        }
        else
        {
            HandleCommonException(op, OnTakeRewardDone);
        }
    }
}
