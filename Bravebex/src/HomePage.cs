/*
 * Drives the home screen. Each frame it redraws player info when dirty, sets the new-event markers
 * on the navigation buttons, syncs mail and PvP records on timers, pops up unread announcements
 * and scrolls broadcast messages. Refresh computes the markers that need a scan of assets, knights
 * and pets, while OnUpdate handles the ones that change over time. Broadcasting runs in three
 * steps: OnBroadcastMessage starts the scroll and sets m_Broadcasting, OnBroadcastDone fades the
 * bar out, and DisableBroadcastBar clears the flag so the next message can show.
 */
using UnityEngine;
using System.Collections.Generic;
using IxvaZo;
using FendaTix;
using System.Linq;

public class HomePage : BasePage
{
	public RedirectButton	m_KnightSelect;
	public RedirectButton	m_PetSelect;
	public RedirectButton	m_Props;
	public RedirectButton	m_Task;
	public RedirectButton	m_Training;
    public RedirectButton m_Lottery;
	public RedirectButton	m_SignIn;
	public RedirectButton	m_Setting;
	public RedirectButton	m_Mail;
	public RedirectButton	m_Activity;
	public RedirectButton	m_BattleFinite;
	public RedirectButton	m_BattleInfinite;

	public GameObject		m_BroadcastBar;
	public UILabel			m_BroadcastLabel;
	public TweenScale		m_BroadcastFade;
	public TweenPosition	m_BroadcastTweener;
	public UIWidget			m_BroadcastBg;

	/// <summary>
	/// True from the start of a broadcast until its fade-out finishes; while it is set, new
	/// messages are dropped.
	/// </summary>
	bool					m_Broadcasting = false;
	public float			m_BroadcastSpeed = 80;

	public float    m_MailSyncInterval = 300;
	float			m_MailLastSyncTime;

	public float	m_PvpRecordSyncInterval = 180;
	float			m_PvpRecordLastSyncTime;

	float			m_LastBroadcastTime = -100;
	public float	m_BroadcastInterval = 15;

	public UILabel			m_KnightName;
	public UILabel			m_Ability;
	public UILabel			m_FinalScoreGain;
	public UILabel			m_FinalCoinGain;
	public string			m_PlayName;

	public UITexture		m_PortraitTexture;
	public UISprite			m_PortraitSprite;

	public GameObject		m_EndlessEffect;
	public GameObject		m_BattleEffect;

	public string			m_UnderDevelopmentTip;

    public UISprite         vipSprite;

	public override void Awake()
	{
		base.Awake();

		// Starting one interval back makes the first update after Awake sync mail at once, while
		// PvP records wait a full interval.
		m_MailLastSyncTime = Time.unscaledTime - m_MailSyncInterval;
		m_PvpRecordLastSyncTime = Time.unscaledTime;
	}

	protected override void OnEnterBegin()
	{
		base.OnEnterBegin();

		// Backdating by the interval minus 3 makes the first broadcast check pass about 3 seconds
		// after entering, whatever the interval is.
		m_LastBroadcastTime = Time.unscaledTime - m_BroadcastInterval + 3;

		m_EndlessEffect.SetActive(true);

		m_BattleEffect.SetActive(true);

        m_Dirty = true;

        var battleField = IxvaZo.BattleUtilities.GetPendingField(100001);

        if (battleField != null)
        {
            var id = battleField.ProtoID;
            //id >=　101005 是来自新手指引之后的关卡
            if (id >= 101005)
            {
                ChannelSDKManage.Instance.CheckGuestLogin();
            }
        }
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		if (m_Dirty)
		{
			Refresh(null);
			m_Dirty = false;
		}

        bool hasFreeTicket = false;
        int i, max = LotteryHub.Ins.AllLottery.Count;
        for(i=0; i<max; ++i)
        {
            LotteryData lottery = LotteryHub.Ins.AllLottery[i];
            if(lottery.FreeTicketCnt > 0)
            {
                hasFreeTicket = true;
                break;
            }
        }
        m_Lottery.HasNewEvent = hasFreeTicket;

		// PvP records are only re-synced while one is still in progress, and at most once per
		// m_PvpRecordSyncInterval seconds.
		if (PvpData.Ins.Records.Any(x=>x.State==PvpRecord.EState.InProgress))
		{
			if (Time.unscaledTime > m_PvpRecordLastSyncTime + m_PvpRecordSyncInterval)
			{
				var op = new PvpData.SyncRecords();	// (without animation)
				op.Execute();
				m_PvpRecordLastSyncTime = Time.unscaledTime;
			}
		}

		m_BattleInfinite.HasNewEvent = PvpData.Ins.Records.Any(x=>x.State==PvpRecord.EState.PendingView);

		if (Time.unscaledTime > m_MailLastSyncTime + m_MailSyncInterval)
		{
			QsNetOperation op = new MailHub.SyncData();
			op.Execute();
			m_MailLastSyncTime = Time.unscaledTime;
		}

		bool isPending = false;

		// max is reused here and by the announcement loop below; both walk the mail list.
		max = MailHub.Ins.MailList.Count;
		for (i = 0; i < max; i++)
		{
			MailData md = MailHub.Ins.MailList[i];
			if (md.State == MailState.UnRead)
			{
				isPending = true;
				break;
			}
		}
		m_Mail.HasNewEvent = isPending;


		bool hasCompeletedEvent = false;
		hasCompeletedEvent = Player.Ins.hasCompeletedActivities();
		m_Activity.HasNewEvent = hasCompeletedEvent;

		for (i = 0; i < max; i++)
		{
			MailData md = MailHub.Ins.MailList[i];
			if (md.State == MailState.UnRead && md.Type == MailType.Announcement)
			{
				// An unread announcement opens its popup and returns, so broadcasts are skipped on
				// that frame.
				m_PageManager.PopUp(AnnouncementPage.Ins, null);
				return;
			}
		}

		if (Time.unscaledTime > m_LastBroadcastTime + m_BroadcastInterval)
		{
			string msg = BroadcastHub.Ins.GetNextMessage();
			// The timer only restarts when a message was actually taken; with no message waiting,
			// the check repeats each frame.
			if (msg != null)
			{
				OnBroadcastMessage(msg);
				m_LastBroadcastTime = Time.unscaledTime;
			}
		}
	}

	public void OnBroadcastMessage(string message)
	{
		if (m_Broadcasting)
			return;

		m_Broadcasting = true;

		m_BroadcastLabel.text = message;
		m_BroadcastBar.SetActive(true);

		m_BroadcastFade.PlayForward();
		m_BroadcastFade.ResetToBeginning();

		m_BroadcastTweener.ResetToBeginning();

		// The label scrolls left by its own width plus the background's, so it starts and ends
		// outside the bar. The duration is that distance divided by m_BroadcastSpeed: a 400-wide
		// label on an 800-wide bar at speed 80 takes 15 seconds.
		m_BroadcastTweener.to.x = m_BroadcastTweener.from.x - m_BroadcastLabel.width - m_BroadcastBg.width;

		m_BroadcastTweener.duration = (m_BroadcastLabel.width + m_BroadcastBg.width) / m_BroadcastSpeed;
		m_BroadcastTweener.PlayForward();
	}

	public void OnBroadcastDone()
	{
		// The finish handler is added just before the fade-out and removed again in
		// DisableBroadcastBar, so it runs for this fade only.
		m_BroadcastFade.onFinished.Add(new EventDelegate(DisableBroadcastBar));
		m_BroadcastFade.PlayReverse();
	}

	void DisableBroadcastBar()
	{
		m_BroadcastBar.SetActive(false);
		m_Broadcasting = false;
		m_BroadcastFade.RemoveOnFinished(new EventDelegate(DisableBroadcastBar));
	}

	protected override void OnExitBegin()
	{
		base.OnExitBegin();

		m_EndlessEffect.SetActive(false);

		m_BattleEffect.SetActive(false);

		// Leaving the page fades any broadcast out, which also clears m_Broadcasting.
		OnBroadcastDone();
	}

	public override void Refresh(PageEvent p)
	{
		base.Refresh(p);

		UpdateVipFlagSprite();

		m_PortraitTexture.mainTexture = Player.Ins.PortraitTex;
        m_PortraitSprite.spriteName = Player.Ins.PortraitSpriteName;
		m_KnightName.text = Player.Ins.NickName;

        KnightData KD = Player.Ins.Asset.ActiveKnight;
		m_Ability.text = ((int)KD.FinalAbility).ToString();
		m_FinalScoreGain.text = (KD.FinalScoreGain * 100).ToString("F0") + "%";
		m_FinalCoinGain.text = (KD.FinalCoinGain * 100).ToString("F0") + "%";

		List<IGameProperty> frags = Player.Ins.Asset.GetObjects(QsType.Fragment);
		frags.AddRange(Player.Ins.Asset.GetObjects(QsType.Gem));

		// The props marker lights when any fragment or gem is a composition source whose target
		// has every one of its sources held in the required count. A missing target model skips
		// that item.
		bool isAnyCompSrcEnabled = false;
        foreach (IGameProperty data in frags)
        {
			ICompSourceModel cvtSrcModel = ModelHub.Ins.GetModel<ICompSourceModel>(data.ProtoID);
			if (cvtSrcModel != null)
			{
				ICompTargetModel cvtModel = ModelHub.Ins.GetModel<ICompTargetModel>(cvtSrcModel.CompTargetId);
				if (cvtModel == null)
				{
					continue;
				}

				bool isThisCvtSrcEnabled = true;

				foreach (CompSource cvtSrc in cvtModel.CompSources)
				{
					if (!Player.Ins.Asset.Exist(cvtSrc.SrcProtoID, cvtSrc.SrcCount))
					{
						isThisCvtSrcEnabled = false;
					}
				}

				if (isThisCvtSrcEnabled)
				{
					isAnyCompSrcEnabled = true;
					break;
				}
			}
		}

		m_Props.HasNewEvent = isAnyCompSrcEnabled;


		// The knight marker combines every pending op of the active knight with only the NewGem
		// bit of other knights that are not Enabled. Pets below follow the same rule, starting
		// from zero when no pet is active.
		int opMask = KD.GetPendingOpMask();

		// other avaliable knights
		foreach (KnightData knight in Player.Ins.Asset.Knights)
		{
			if (knight.ProtoID != KD.ProtoID && !knight.Enabled)
			{
				opMask |= (knight.GetPendingOpMask() & (int)PendingOp.NewGem);
			}
		}

		m_KnightSelect.HasNewEvent = (opMask != 0);

		opMask = 0;
		PetData pet = Player.Ins.Asset.ActivePet;
		if (pet != null)
		{
			opMask = pet.GetPendingOpMask();
		}

		// other avaliable pets
		foreach (PetData otherPet in Player.Ins.Asset.Pets)
		{
			if (!otherPet.Enabled)
			{
				opMask |= (otherPet.GetPendingOpMask() & (int)PendingOp.NewGem);
			}
		}

		m_PetSelect.HasNewEvent = (opMask != 0);

		m_Task.HasNewEvent = IsExistNewTask();

		// Sign-in is marked while more sign gifts have been delivered than received.
		m_SignIn.HasNewEvent = GiftDataHub.Ins.SignGiftDelivered > GiftDataHub.Ins.SignGiftReceived;
	}

	protected bool IsExistNewTask()
	{
		// Daily tasks are checked before long-term ones, and the first achievable task ends the
		// search.
		for(int i=0;i<TaskHub.Ins.PendingDailyTasks.Count;i++)
		{
			TaskData task = TaskHub.Ins.PendingDailyTasks[i];
			if(task.CanAchieve)
				return true;
		}

		for (int i = 0; i < TaskHub.Ins.PendingLongTermTasks.Count; i++)
		{
			TaskData task = TaskHub.Ins.PendingLongTermTasks[i];
			if (task.CanAchieve)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Under developed tips
	/// </summary>
	public void UnderDevelopmentTips()
	{
		ShowTips(m_UnderDevelopmentTip, false);
	}

    public void UpdateVipFlagSprite()
    {
        if (Player.Ins.VipLevel == 0)
        {
            vipSprite.enabled = false;
        }
        else
        {
            vipSprite.enabled = true;
        }

        // The sprite name follows the level, so level 3 gives "V3". At level 0 the sprite is
        // hidden, though it is still named "V0".
        string vip = "V" + Player.Ins.VipLevel;
        vipSprite.spriteName = vip;
    }
}
