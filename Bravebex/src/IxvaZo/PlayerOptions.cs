/*
 * Holds player options as a singleton that Parse fills from config text, while the key limit is
 * read live from the VIP level table for the player's current VIP level.
 */
namespace IxvaZo
{
    using UnityEngine;
    using System;

    public sealed class PlayerOptions
    {
        public PlayerOptions()
        {
        }

        private static readonly PlayerOptions instance = new PlayerOptions();
        public static PlayerOptions Ins { get { return instance; } }

        public int KeyIncMaxLimit
        {
            get { return VipLevelInfo.Ins.vipLevelMap[Player.Ins.VipLevel].MaxKey; }
        }
        public int KeyIncInterval { get; set; }
        public int RenameCostId { get; set; }
        public int RenameCostCnt { get; set; }

        public void Parse(EParseKey p, string text)
        {
            switch (p)
            {
                case EParseKey.KeyIncMaxLimit:
                    int.Parse(text);
                    break;
                case EParseKey.KeyIncInterval:
                    this.KeyIncInterval = int.Parse(text);
                    break;
                case EParseKey.RenameCost:
                    // Expects "id:count"; for example, "5:100" sets RenameCostId 5 and
                    // RenameCostCnt 100. Text without a colon throws IndexOutOfRangeException at
                    // subs[1].
                    string[] subs = text.Split(new char[] { ':' });
                    this.RenameCostId = int.Parse(subs[0]);
                    this.RenameCostCnt = int.Parse(subs[1]);
                    break;
            }
        }

        public enum EParseKey
        {
            KeyIncMaxLimit,
            KeyIncInterval,
            RenameCost,
        }
    }
}
