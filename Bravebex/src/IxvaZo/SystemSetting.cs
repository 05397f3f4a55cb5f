/*
 * Singleton of user toggles, each persisted to PlayerPrefs under its key constant as bool.ToString
 * text, which SettingsDataConf reads back with bool.Parse. Every setter writes to PlayerPrefs only
 * when the value actually changes, and then applies the matching side effect: audio, quality,
 * frame rate or a vibration pulse. The getters just return the fields.
 */
using UnityEngine;
using FendaTix;

namespace IxvaZo
{
	public class SystemSetting
	{
		/// <summary>
		/// These key strings are stored in PlayerPrefs; renaming one orphans values already saved
		/// under the old key.
		/// </summary>
		public const string KeyMusicOnOff = "MusicOnOff";
		public const string KeyVibration = "Vibration";
		public const string KeyMessagePush = "MessagePush";
		public const string KeyBestGraphics = "BestGraphics";
		public const string KeyBatterySaving = "BatterySaving";
        public const string KeyFacebookShareCheck = "KeyFacebookShareCheck";
		
		/// <summary>
		/// Defaults used until SettingsDataConf applies the saved values.
		/// </summary>
		public bool MusicOnOff = true;
		public bool Vibration = true;
		public bool MessagePush = true;
		public bool BestGraphics = false;
		public bool BatterySaving = false;
        public bool FacebookShareCheck = true;
		
		static readonly SystemSetting instance = new SystemSetting();
		public static SystemSetting Ins
		{
			get { return instance; }
		}

        public bool GetMusicOnOff()
		{
			return MusicOnOff;
		}

		public void SetMusicOnOff(bool p)
		{
			// music on/off
			AudioListener.volume = p ? 1 : 0;
			
			// The volume above is set even when the value has not changed, so a load at startup
			// applies it without restarting or saving the music.
			if (MusicOnOff != p)
			{
				MusicOnOff = p;
				
				if (p)
				{
					BGMCtrl.Inst.Play();
				}
				else
				{
					BGMCtrl.Inst.Stop();
				}
				
				PlayerPrefs.SetString(KeyMusicOnOff, MusicOnOff.ToString());
			}
        }

		public bool GetBestGraphics()
		{
			return BestGraphics;
		}
		
		public void SetBestGraphics(bool p)
        {
			if (BestGraphics != p)
			{
				BestGraphics = p;
				
				PlayerPrefs.SetString(KeyBestGraphics, BestGraphics.ToString());

                // The quality refresh runs only after the new value is stored, so ScreenResolution
                // sees it.
                ScreenResolution.Instance.UpdateQuality();
			}
        }
		
		public bool GetVibration()
		{
			return Vibration;
		}
		
		public void SetVibration(bool p)
		{
			if (Vibration != p)
			{
				Vibration = p;
				
				// vibrate
				Handheld.Vibrate();
				
				PlayerPrefs.SetString(KeyVibration, Vibration.ToString());
			}
        }
		
		public bool GetMessagePush()
		{
			return MessagePush;
		}
		
		public void SetMessagePush(bool p)
        {
			if (MessagePush != p)
			{
				MessagePush = p;
				
				PlayerPrefs.SetString(KeyMessagePush, MessagePush.ToString());
			}
        }
		
		public bool GetBatterySaving()
		{
			return BatterySaving;
		}
		
		public void SetBatterySaving(bool p)
        {
			if (BatterySaving != p)
			{
				BatterySaving = p;
				
				PlayerPrefs.SetString(KeyBatterySaving, BatterySaving.ToString());

                // The target frame rate is recomputed only after the new value is stored.
                ScreenResolution.Instance.UpdateTargetFPS();
			}
		}

        public bool GetFacebookShareCheck()
        {
            return FacebookShareCheck;
        }

        public void SetFacebookShareCheck(bool p)
        {
            if (FacebookShareCheck != p)
            {
                FacebookShareCheck = p;

                PlayerPrefs.SetString(KeyFacebookShareCheck, FacebookShareCheck.ToString());
            }
        }
    }
}
