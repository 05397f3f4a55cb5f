/*
 * Applies saved settings to SystemSetting when the component awakes, and only for keys already
 * present in PlayerPrefs. A stored value that is not "True" or "False" makes bool.Parse throw.
 */
using UnityEngine;
using IxvaZo;

public class SettingsDataConf : MonoBehaviour 
{
	void Awake()
	{
		if (PlayerPrefs.HasKey(SystemSetting.KeyMusicOnOff))
		{
			SystemSetting.Ins.SetMusicOnOff(bool.Parse(PlayerPrefs.GetString(SystemSetting.KeyMusicOnOff)));
		}
		
		if (PlayerPrefs.HasKey(SystemSetting.KeyVibration))
		{
			// Assigned directly rather than through SetVibration, so loading does not vibrate the
			// device.
			SystemSetting.Ins.Vibration = bool.Parse(PlayerPrefs.GetString(SystemSetting.KeyVibration));
		}
		
		if (PlayerPrefs.HasKey(SystemSetting.KeyMessagePush))
		{
			SystemSetting.Ins.SetMessagePush(bool.Parse(PlayerPrefs.GetString(SystemSetting.KeyMessagePush)));
		}

        if (PlayerPrefs.HasKey(SystemSetting.KeyFacebookShareCheck))
        {
            SystemSetting.Ins.SetFacebookShareCheck(bool.Parse(PlayerPrefs.GetString(SystemSetting.KeyFacebookShareCheck)));
        }
	}
}
