/*
 * Drives the settings page. In Awake each on/off button gets a getter and setter delegate from
 * SystemSetting, so the button reads and writes that setting itself. Each entry fills the account,
 * version, exchange and debug widgets. The other handlers show a placeholder tip, open a
 * self-check tool in dev mode, play a movie, or open the account page.
 */
using UnityEngine;

public class SystemSettingPage : BasePage
{
	public OnOffButton m_MusicOnOffButton;
	public OnOffButton m_VibrationButton;
	public OnOffButton m_MessagePushButton;
	public OnOffButton m_BestGraphicsButton;
	public OnOffButton m_BatterySavingButton;
	public UILabel m_GameAccount;
	public UILabel m_CurrentVersion;
	public UILabel m_DebugInfo;
	public GameObject m_Exchange;
	public string m_WaitingForDevelopment;
	public string m_LogoutConfirm;
	public string m_LogoutConfirmNo;
	public string m_LogoutGuideIOS;
	public string m_CGName;
	
	public static SystemSettingPage Ins;
	
	public override void Awake()
	{
		base.Awake();
		
		Ins = this;
		
		m_MusicOnOffButton.m_GetValue = IxvaZo.SystemSetting.Ins.GetMusicOnOff;
		m_MusicOnOffButton.m_SetValue = IxvaZo.SystemSetting.Ins.SetMusicOnOff;
		
		m_VibrationButton.m_GetValue = IxvaZo.SystemSetting.Ins.GetVibration;
		m_VibrationButton.m_SetValue = IxvaZo.SystemSetting.Ins.SetVibration;
		
		m_MessagePushButton.m_GetValue = IxvaZo.SystemSetting.Ins.GetMessagePush;
		m_MessagePushButton.m_SetValue = IxvaZo.SystemSetting.Ins.SetMessagePush;
		
		m_BestGraphicsButton.m_GetValue = IxvaZo.SystemSetting.Ins.GetBestGraphics;
		m_BestGraphicsButton.m_SetValue = IxvaZo.SystemSetting.Ins.SetBestGraphics;
		
		m_BatterySavingButton.m_GetValue = IxvaZo.SystemSetting.Ins.GetBatterySaving;
		m_BatterySavingButton.m_SetValue = IxvaZo.SystemSetting.Ins.SetBatterySaving;
	}
	
	protected override void OnEnterBegin()
	{
		m_GameAccount.text = IxvaZo.Player.Ins.PlayerID.ToString();
		m_CurrentVersion.text = GameMeta.Version;
		// The exchange entry is shown when networking is off or the runtime flag enables it.
		m_Exchange.SetActive(
			!NetManager.Instance().IsEnabled() || RuntimeGlobalVariables.IsExchangeEnable
		);
		if(RuntimeGlobalVariables.IsDevModeEnable)
		{
			m_DebugInfo.gameObject.SetActive(true);
			// Debug text reads as graphics device, benchmark score, then width x height.
			m_DebugInfo.text = SystemInfo.graphicsDeviceName
					+ "|Score:" + Benchmark.Score + '@'
					+ Screen.width + 'x' + Screen.height;
		}
		else
		{
			m_DebugInfo.gameObject.SetActive(false);
		}
		
		base.OnEnterBegin();
	}
	
	public void OnClick()
	{
		ShowTips(m_WaitingForDevelopment, false);
	}

	public void OnFeedback()
	{
		if(RuntimeGlobalVariables.IsDevModeEnable)
		{
			// Loads the RuntimeSelfCheck prefab from Resources and creates a copy of it.
			GameObject dbgPage = Resources.Load<GameObject>("RuntimeSelfCheck");
			Instantiate(dbgPage);
		}
		else
		{
			OnClick();
		}
	}

	public void OnLogout()
	{
		// Opens the account page as a popup; the SDK logout itself is in DoLogout, not here.
		m_PageManager.PopUp(AccountManagePage.Ins, null);
	}
	

	public void OnPlayCG()
	{
		Handheld.PlayFullScreenMovie(
			m_CGName, Color.black,
			FullScreenMovieControlMode.CancelOnInput,
			FullScreenMovieScalingMode.AspectFit
		);
	}

	public void DoLogout()
	{
		ChannelSDKManage.Instance.Logout();
	}
}
