/*
 * Records one-time events as PlayerPrefs keys, where a key's presence means the event has
 * happened. FirstEventKey supplies the key strings.
 */
using System;
using UnityEngine;

namespace IxvaZo
{
    /// <summary>
    /// 定义记录的一系列Key,唯一性必须要保证
    /// </summary>
    public class FirstEventKey
    {
        /// <summary>
        /// The string values, not the constant names, are what gets stored, so two constants
        /// sharing a value would share one flag.
        /// </summary>
        public const string KeyFirstStartGame = "KeyFirstStartGame";
        public const string KeyFirstLogin = "KeyFirstLogin";
        public const string KeyFirstLoading = "KeyFirstLoading";
        public const string KeyFirstLottery10 = "KeyFirstLottery10";
        public const string KeyFirstUsePetSkill = "KeyFistUsePetSkill";
        public const string KeyFirstMeetBoss = "KeyFirstMeetBoss";
        public const string KeyFirstPutOnEquip = "KeyFirstPutOnEquip";
    }

    /// <summary>
    /// 当前类是单例,用于记录只执行一次的所有东西
    /// </summary>
    public class FirstLogData 
    {
        public FirstLogData() { }
        private static readonly FirstLogData instance = new FirstLogData();
        public static FirstLogData Ins
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// 用户第一次调用所需传的参数
        /// </summary>
        public bool isNeverDone(string key)
        {
            return !PlayerPrefs.HasKey(key);
        }

        /// <summary>
        /// Only presence is checked, so any stored value counts as done.
        /// </summary>
        public bool isDone(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public void setDone(string key)
        {
            // Null, empty or already-present keys are ignored. Otherwise 1 is stored, and
            // PlayerPrefs keeps it between sessions.
            if (key != null && !key.Equals(string.Empty) && !isDone(key))
            {
                PlayerPrefs.SetInt(key, 1);
            }
        }
    }
}
