// Stands in for the game's server: mail, broadcasts, tasks, the daily sign-in, the main-line gift and
// the activities, answered from what it keeps of each player, with rewards from the client's tables
// (Tasks, TaskActivities, ActivityData, FirstRewardData, KaifuReward).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public partial class PlayerState
    {
        public List<RspMailPack.MailInfo> Mails = new List<RspMailPack.MailInfo>(); // held for the player; each goes once read
        public Dictionary<int, int> TasksDone = new Dictionary<int, int>(); // task id -> day done
        public int SignInReceived, SignInDay = -1;                          // gifts taken, day of the last
        public int MainLineGift = 1, MainLineDay = -1;                      // next gift (a KaifuReward row), day of the last
        public Dictionary<int, int[]> ActivityProgress = new Dictionary<int, int[]> { { 1001, new[] { 1, 1 } } }; // reward activities: current, total
        public HashSet<int> ActivitiesClaimed = new HashSet<int>();
        public int FirstPay; // 0 never paid, 1 paid and the award due, 2 the award taken

        // A reward as the client adds it: currencies to their counters, anything else to the props.
        public void AddReward(int id, int count)
        {
            Give(id, count);
            int n;
            if (Props.TryGetValue(id, out n) && n <= 0) Props.Remove(id);
        }
    }

    public static class Events
    {
        public static int Now { get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

        // The mail the server starts the returning player with (Type: 0 announcement, 1 system, 2 friend).
        public static RspMailPack.MailInfo[] FirstMails()
        {
            return new[] { Mail(1, 1, "系统", "登录奖励", "送上金币，祝冒险愉快。", 10001, 500), Mail(2, 1, "系统", "补偿", "服务器维护补偿。", 10002, 20),
                Mail(3, 0, "系统", "版本公告", "新的活动已经开放，快去看看吧。"), Mail(4, 2, "好友", "好友的钥匙", "送你一把钥匙。", 10004, 1) };
        }

        static RspMailPack.MailInfo Mail(int id, byte type, string sender, string title, string content, params int[] attachment)
        {
            return new RspMailPack.MailInfo { Id = id, Type = type, SenderName = sender, Title = title, Content = content,
                DeliverTime = Now - 3600, DisposeTime = Now + 7 * 86400,
                AttachmentId = attachment.Length > 0 ? new[] { attachment[0] } : new int[0],
                AttachmentCnt = attachment.Length > 0 ? new[] { attachment[1] } : new int[0] };
        }

        // The broadcasts every player's bar scrolls.
        public static readonly List<string> Broadcasts = new List<string> { "欢迎来到勇者的世界，每日签到领取好礼！" };

        // The 30 days of the sign-in: coins, then diamonds, rising each week.
        public static RspSignInPack.SignInInfo SignInGift(int day)
        {
            return new RspSignInPack.SignInInfo { RewardId = day % 2 == 0 ? 10001 : 10002, RewardCnt = (day % 2 == 0 ? 500 : 10) * (day / 7 + 1), CntMulti = 1 };
        }

        public static bool InDate(string[] row, int start)
        {
            DateTime now = DateTime.UtcNow;
            return DateTime.Parse(row[start]) <= now && now <= DateTime.Parse(row[start + 1]);
        }
    }

    public partial class Connection
    {
        static void Give(PlayerState p, List<int[]> rewards, out int[] ids, out int[] values)
        {
            foreach (var r in rewards) p.AddReward(r[0], r[1]);
            ids = rewards.Select(r => r[0]).ToArray();
            values = rewards.Select(r => r[1]).ToArray();
        }

        static List<int[]> Attachments(RspMailPack.MailInfo m)
        {
            return m.AttachmentId.Select((id, i) => new[] { id, m.AttachmentCnt[i] }).ToList();
        }

        [Answers(PackDefine.REQ_MAIL_SYNCDATA)]
        void MailSync(BasePack req, RspPack rsp) { ((RspMailPack.RspMailSyncData)rsp).allMails = player.Mails.ToArray(); }

        [Answers(PackDefine.REQ_MAIL_RECEIVE)]
        void MailReceive(BasePack req, RspPack rsp)
        {
            var r = (RspMailPack.RspMailReceive)rsp;
            var mail = player.Mails.Find(m => m.Id == ((ReqMailPack.ReqMailReceive)req).Id);
            if (mail == null) { rsp.state = IxvaZo.QsError.DataConflict; return; }
            Give(player, Attachments(mail), out r.ids, out r.values);
            player.Mails.Remove(mail);
        }

        [Answers(PackDefine.REQ_MAIL_RECEIVEALL)]
        void MailReceiveAll(BasePack req, RspPack rsp)
        {
            var r = (RspMailPack.RspMailReceiveAll)rsp;
            int type = ((ReqMailPack.ReqMailReceiveAll)req).Type;
            Give(player, player.Mails.Where(m => m.Type == type).SelectMany(Attachments).ToList(), out r.ids, out r.values);
            player.Mails.RemoveAll(m => m.Type == type);
        }

        [Answers(PackDefine.REQ_ANNOUNCE_SYNCDATA)]
        void BroadcastSync(BasePack req, RspPack rsp)
        {
            ((RspAnnouncePack.RspAnnounceSyncData)rsp).announceList = Events.Broadcasts
                .Select(b => new RspAnnouncePack.AnnouceInfo { Content = b, Interval = 60, beginTime = -1, InvalidTime = -1, Priority = 1 }).ToArray();
        }

        // Tasks: long-term ones (Tasks) and daily ones (TaskActivities, done until the day ends),
        // one bit each from the smallest id of the table.
        static List<string[]> TaskRows(bool longTerm) { return Tables.Rows(longTerm ? "Tasks" : "TaskActivities"); }

        bool TaskDone(string[] row, bool longTerm)
        {
            int day;
            return player.TasksDone.TryGetValue(int.Parse(row[0]), out day) && (longTerm || day == Game.Today);
        }

        [Answers(PackDefine.REQ_TASK_SYNCDATA)]
        void TaskSync(BasePack req, RspPack rsp)
        {
            var r = (RspTaskPack.RspTaskSyncData)rsp;
            r.allTasks = TaskBits(true);
            r.allActivitys = TaskBits(false);
        }

        sbyte[] TaskBits(bool longTerm)
        {
            var bits = new sbyte[64];
            var rows = TaskRows(longTerm);
            int first = rows.Min(x => int.Parse(x[0]));
            foreach (var row in rows.Where(x => TaskDone(x, longTerm)))
            {
                int offset = int.Parse(row[0]) - first;
                bits[offset / 8] |= (sbyte)(1 << (offset % 8));
            }
            return bits;
        }

        [Answers(PackDefine.REQ_TASK_REWARD)]
        void TaskReward(BasePack req, RspPack rsp)
        {
            var t = (ReqTaskPack.ReqTaskReward)req;
            var row = TaskRows(t.isTask).Find(x => x[0] == t.id.ToString());
            if (row == null || TaskDone(row, t.isTask)) { rsp.state = IxvaZo.QsError.DataConflict; return; }
            foreach (var reward in Game.Rewards(row[7])) player.AddReward(reward[0], reward[1]);
            player.TasksDone[t.id] = Game.Today;
        }

        // The sign-in: one gift a day, in order, 30 in all; the main-line gift: one KaifuReward row a day.
        [Answers(PackDefine.REQ_SIGNIN_SYNCDATA)]
        void SignInSync(BasePack req, RspPack rsp)
        {
            var r = (RspSignInPack.RspSignInSyncData)rsp;
            r.NumReceived = player.SignInReceived;
            r.NumDelivered = Math.Min(30, player.SignInReceived + (player.SignInDay == Game.Today ? 0 : 1));
            r.allSignIns = Enumerable.Range(0, 30).Select(Events.SignInGift).ToArray();
            r.curMainLineGift = MainLineGift();
            r.NextSyncTime = (Game.Today + 1) * 86400;
        }

        RspSignInPack.MainLineGift MainLineGift()
        {
            var rows = Tables.Rows("KaifuReward");
            if (player.MainLineGift > rows.Count) return null;
            var rewards = Game.Rewards(rows[player.MainLineGift - 1][1], '|');
            return new RspSignInPack.MainLineGift { GiftId = player.MainLineGift, CanReceive = player.MainLineDay != Game.Today,
                RewardIds = rewards.Select(x => x[0]).ToArray(), RewardParams = rewards.Select(x => x[1]).ToArray() };
        }

        [Answers(PackDefine.REQ_SIGNIN_TAKEGIFT)]
        void SignInTakeGift(BasePack req, RspPack rsp)
        {
            var r = (RspSignInPack.RspSignInTakeGift)rsp;
            if (player.SignInDay == Game.Today || player.SignInReceived >= 30) { rsp.state = IxvaZo.QsError.DataConflict; return; }
            var gift = Events.SignInGift(player.SignInReceived);
            Give(player, new List<int[]> { new[] { gift.RewardId, gift.RewardCnt } }, out r.ids, out r.values);
            player.SignInReceived++;
            player.SignInDay = Game.Today;
        }

        [Answers(PackDefine.REQ_MAINLINE_TAKEGIFT)]
        void MainLineTakeGift(BasePack req, RspPack rsp)
        {
            var r = (RspSignInPack.RspMainLineTakeGift)rsp;
            var gift = MainLineGift();
            if (gift == null || !gift.CanReceive || gift.GiftId != ((ReqSignInPack.ReqMainLineTakeGift)req).id) { rsp.state = IxvaZo.QsError.DataConflict; return; }
            Give(player, gift.RewardIds.Select((id, i) => new[] { id, gift.RewardParams[i] }).ToList(), out r.CurRewardIds, out r.CurRewardParams);
            player.MainLineGift++;
            player.MainLineDay = Game.Today;
            r.nextMainLineGift = MainLineGift();
        }

        // Activities in date and not claimed: a reward one by the progress kept, a collect one by the props held.
        int[] ActivityState(string[] row)
        {
            if (row[2] != "Collect")
            {
                int[] kept;
                return player.ActivityProgress.TryGetValue(int.Parse(row[0]), out kept) ? kept : new[] { 0, 1 };
            }
            var need = Game.Rewards(row[3], '|')[0];
            int held;
            player.Props.TryGetValue(need[0], out held);
            return new[] { Math.Min(held, need[1]), need[1] };
        }

        IEnumerable<string[]> OpenActivities()
        {
            return Tables.Rows("ActivityData").Where(row => Events.InDate(row, 6) && !player.ActivitiesClaimed.Contains(int.Parse(row[0])));
        }

        [Answers(PackDefine.REQ_ACTIVITY_PROGRESS)]
        void ActivityProgress(BasePack req, RspPack rsp)
        {
            ((RspMallPack.RspActivityProgress)rsp).progress = OpenActivities().Select(row => new { row, state = ActivityState(row) }).Select(a => new RspMallPack.AcitvityProgressInfo {
                Id = int.Parse(a.row[0]), Current = a.state[0], Total = a.state[1] }).ToArray();
        }

        // ret 0 when the activity is claimed, out of date or not met; the items collected are taken.
        [Answers(PackDefine.REQ_ACTIVITY_CLAIM)]
        void ActivityClaim(BasePack req, RspPack rsp)
        {
            var r = (RspMallPack.RspActivityClaim)rsp;
            int id = ((ReqMallPack.ReqActivityClaim)req).activityID;
            var row = OpenActivities().FirstOrDefault(x => x[0] == id.ToString());
            int[] state = row == null ? null : ActivityState(row);
            if (row == null || state[0] < state[1]) return;
            foreach (var item in Game.Rewards(row[3], '|')) player.AddReward(item[0], -item[1]);
            Give(player, Game.Rewards(row[4], '|'), out r.ids, out r.values);
            player.ActivitiesClaimed.Add(id);
            r.ret = 1;
        }

        // The first-recharge award: only for a player who has paid and not yet taken it.
        [Answers(PackDefine.REQ_GET_RIRSTPAY)]
        void FirstPayAward(BasePack req, RspPack rsp)
        {
            var r = (RspMallPack.RspGetFirstPay)rsp;
            if (player.FirstPay != 1) { rsp.state = IxvaZo.QsError.DataConflict; return; }
            Give(player, Tables.Rows("FirstRewardData").Select(x => new[] { int.Parse(x[0]), int.Parse(x[1]) }).ToList(), out r.ids, out r.values);
            r.firstPay = (byte)(player.FirstPay = 2);
        }
    }
}
