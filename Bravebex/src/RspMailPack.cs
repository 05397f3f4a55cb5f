/*
 * Mail response packets: full mail records for sync, plus ID and value arrays for receiving one
 * mail or all of them.
 */
using UnityEngine;

public class RspMailPack
{
    public class MailInfo
    {
        public int Id;
        public string SenderName;
        public string Title;
        public string Content;
        public int DeliverTime;
        public int DisposeTime;
        public byte Type;
        public byte ReadBehaviour;
        public byte MailState;
        /// <summary>
        /// Attachment IDs and counts are two separate arrays, both null unless they are filled.
        /// </summary>
        public int[] AttachmentId;
        public int[] AttachmentCnt;
    }
   

    public class RspMailSyncData : RspPack
    {
        public MailInfo[] allMails;

        /// <summary>
        /// Defaults of 15 per day and a limit of 20 apply whenever these values are not set
        /// otherwise.
        /// </summary>
        public int KeyAcceptPerDay = 15;
        public int KeyAcceptNumLimit = 20;
    }

    public class RspMailReceive : RspPack
    {
        public int[] ids;
        public int[] values;
    }

    public class RspMailReceiveAll : RspPack
    {
        public int[] ids;
        public int[] values;
    }

    public class RsqNoticeFBReward : RspPack
    {
    }
}
