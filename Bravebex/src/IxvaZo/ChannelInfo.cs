/*
 * Process-wide channel settings that start as ID 3001, name "Windows" and login mode 0. They keep
 * those values until something such as ChannelInfoConf.LoadData overwrites them.
 */
using IxvaZo;
using UnityEngine;

namespace IxvaZo
{
    public class ChannelInfo
    {
        public ChannelInfo()
        {
            ChannelID = 3001;
            ChannelName = "Windows";
            LoginMode = 0;
        }

        private static readonly ChannelInfo instance = new ChannelInfo();
        public static ChannelInfo Ins
        {
            get
            {
                return instance;
            }
        }

        public int ChannelID
        {
            get;
            set;
        }

        public string ChannelName
        {
            get;
            set;
        }

        public int LoginMode
        {
            get;
            set;
        }
    }
}
