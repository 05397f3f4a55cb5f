/*
 * Announcement sync response: a list of entries with timing, priority and text.
 */
using UnityEngine;

public class RspAnnouncePack
{
    public class AnnouceInfo
    {
        public int Interval;
        public int beginTime;
        public int InvalidTime;
        public byte Priority;
        /// <summary>
        /// Starts empty, not null.
        /// </summary>
        public string Content = string.Empty;
    }

    public class RspAnnounceSyncData : RspPack
	{
        public AnnouceInfo[] announceList;
	}
}
