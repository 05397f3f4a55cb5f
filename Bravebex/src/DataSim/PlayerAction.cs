/*
 * Defines scripted player steps that a simulation replays. Each action turns itself into an
 * ordered list of client operations, network operations and waits, through GetClientActions, and
 * has OnStart and OnDone hooks, a rest time and a text label. BattleAction keeps its battle result
 * in a field, so GetClientActions must run before OnDone for that result to reach the player.
 * Several actions read global hubs such as Player.Ins, TaskHub.Ins and LotteryHub.Ins directly
 * rather than going through the stored player.
 */
using System.Collections.Generic;

using FendaTix;
using IxvaZo;

namespace DataSim
{
    /// <summary>
    /// One scripted player step that expands into client operations to replay.
    /// </summary>
    public abstract class PlayerAction : IPlayerAction
    {
        /// <summary>
        /// The simulated player this action drives. BattleAction reads its type and simulator, and
        /// LoginAction sets its state.
        /// </summary>
        protected IPlayer m_Player;
        /// <summary>
        /// should be a non-instance client operation to work one the client simluation
        /// ugly, i know
        /// </summary>
        public abstract IList<IClientAction> GetClientActions ();

        public PlayerAction(IPlayer player)
        {
            m_Player = player;
        }

        /// <summary>
        /// Default pause in seconds after the action.
        /// </summary>
        public virtual int RestTime()
        {
            // Five seconds for every action here, since none of the subclasses shown overrides it.
            return 5;
        }

        /// <summary>
        /// Empty hook. None of the actions shown overrides it.
        /// </summary>
        public virtual void OnStart() { }

        /// <summary>
        /// Empty hook. LoginAction and BattleAction override it and call this base first.
        /// </summary>
        public virtual void OnDone() { }

        public virtual string Desc()
        {
            return "No Description";
        }
    }

    public class LoginAction : PlayerAction
    {
        public LoginAction(IPlayer player) : base(player) { }

        public override System.Collections.Generic.IList<IClientAction> GetClientActions()
        {
            IList<IClientAction> res = new List<IClientAction>();
            // Login is queued before the full sync, so the sync runs for the account that has just
            // logged in.
            res.Add(new ClientNetAction(new Player.LoginAsTourist()));
            res.Add(new ClientNetAction(new QsNetOpHelper.SyncAllData()));
            return res;
        }

        /// <summary>
        /// The player only starts playing after login and sync have completed.
        /// </summary>
        public override void OnDone()
        {
            base.OnDone();
            m_Player.PlayerState = PlayerState.Playing;
        }

        public override string Desc()
        {
            return "Player Login";
        }
    }

    public class WaitAction : PlayerAction
    {
        /// <summary>
        /// Seconds to wait, fixed when the action is built.
        /// </summary>
        private float m_WaitTime;

        public WaitAction(IPlayer player, float sec) : base(player) { m_WaitTime = sec;}

        public override IList<IClientAction> GetClientActions()
        {
            IList<IClientAction> res = new List<IClientAction>();
            res.Add(new ClientWaitAction(m_WaitTime));
            return res;
        }

        public override string Desc()
        {
            // For example, sec 2.5 gives "Wait 2.5 Seconds".
            return "Wait " + m_WaitTime + " Seconds";
        }
    }

    // reset the client is better than logout
    public class LogoutAction : PlayerAction
    {
        public LogoutAction(IPlayer player) : base(player) { }

        public override IList<IClientAction> GetClientActions()
        {
            // An empty list, so replaying it sends nothing.
            return new List<IClientAction>();
        }
    }

    public class UpgradeAction : PlayerAction
    {
        public enum UpgradeType
        {
            Normal,
            Star,
            Equip,
        }
        
        /// <summary>
        /// param is kept only as the equip index, and only Desc reads it. It defaults to 0.
        /// </summary>
        public UpgradeAction(IPlayer player, UpgradeType t, int param = 0)
            : base(player)
        {
            _Type = t;
            _EquipIndex = param;
        }

        private UpgradeType _Type;
        private int _EquipIndex;

        /// <summary>
        /// Equip upgrades produce no operations; only the label records the index.
        /// </summary>
        public override IList<IClientAction> GetClientActions()
        {
            // The active knight is read when the list is built, not when the action is
            // constructed, so the upgrade targets whichever knight is active at that moment.
            KnightData curKnight = Player.Ins.Asset.ActiveKnight;
            IList<IClientAction> res = new List<IClientAction>();
            if (_Type == UpgradeType.Normal)
            {
                res.Add(new ClientNetAction(new KnightData.UpgradeOp(curKnight, KnightLevelType.Normal)));
            }
            else if (_Type == UpgradeType.Star)
            {
                res.Add(new ClientNetAction(new KnightData.UpgradeOp(curKnight, KnightLevelType.Star)));
            }

            return res;
        }

        public override string Desc()
        {
            if (_Type == UpgradeType.Normal)
            {
                return "Upgrade Action Normal";
            }
            else if (_Type == UpgradeType.Star)
            {
                return "Upgrade Action Star";
            }
            // Every type other than Normal and Star lands here. For example, Equip with param 2
            // gives "Upgrade Action Equip : 2".
            return "Upgrade Action Equip : " + _EquipIndex;
        }
    }

    public class BattleAction : PlayerAction
    {
        /// <summary>
        /// Set only by GetClientActions, then read by OnDone and Desc.
        /// </summary>
        BattleSimResult m_Res = null;
        public int m_FieldId = -1;
        
        public BattleAction(IPlayer player, int FieldId) : base(player)
        {
            m_FieldId = FieldId;
        }

        public override IList<IClientAction> GetClientActions()
        {
            IList<IClientAction> res = new List<IClientAction>();
            // Player types other than Stupid and Cheat get an empty list and a null result, which
            // OnDone still passes to PlayBattle.
            if (m_Player.GetPlayerType() == PlayerType.Stupid)
            {
                res.Add(new ClientNetAction(new OpBattleEnter(m_FieldId)));
                // A fixed 30-second wait sits between entering the field and uploading the result.
                res.Add(new ClientWaitAction(30.0f));
                // Simulated while building the list, before the enter operation runs, so the
                // result does not depend on the enter outcome.
                m_Res = m_Player.GetBattleSimulator().Simulate(m_Player, m_FieldId);
                // The upload copies five of the result fields. BossKilled is not sent.
                OpBattleUpload upload = new OpBattleUpload();
                upload.Stars = m_Res.Stars;
                upload.CoinGet = m_Res.CoinGet;
                upload.Score = m_Res.Score;
                upload.Distance = m_Res.Distance;
                upload.DiamondPicked = m_Res.DiamondPicked;
                res.Add(new ClientNetAction(upload));
			}
			else if (m_Player.GetPlayerType () == PlayerType.Cheat)
			{
                res.Add(new ClientNetAction(new OpBattleEnter(m_FieldId)));
                res.Add(new ClientWaitAction(5.0f));
                // Cheat builds a fixed result, 3 stars and 9999 for every count, instead of
                // calling the simulator, and waits only 5 seconds.
                m_Res = new BattleSimResult();
                m_Res.Stars = 3;
                m_Res.Score = 9999;
                m_Res.BossKilled = 9999;
                m_Res.CoinGet = 9999;
                m_Res.Distance = 9999;
                m_Res.DiamondPicked = 9999;
                OpBattleUpload upload = new OpBattleUpload();
                upload.Stars = m_Res.Stars;
                upload.CoinGet = m_Res.CoinGet;
                upload.Score = m_Res.Score;
                upload.Distance = m_Res.Distance;
                upload.DiamondPicked = m_Res.DiamondPicked;
                res.Add(new ClientNetAction(upload));
			}
			return res;
        }

        public override void OnDone()
        {
            base.OnDone();
            // Hands the field and the result to the player. If GetClientActions was never called,
            // m_Res is still null here.
            m_Player.PlayBattle(m_FieldId, m_Res);
        }
        public override string Desc()
        {
            // Before a result exists the label ends in two spaces, for example "Battle Action 12
            // ". After a 2-star run it reads "Battle Action 12 2".
            return "Battle Action " + m_FieldId + " " + (m_Res != null ? m_Res.Stars.ToString() : " ");
        }
    }

    public class TaskAction : PlayerAction
    {
        public TaskAction(IPlayer player) : base(player) { }

        public override IList<IClientAction> GetClientActions()
        {
            // A snapshot of achievable tasks is taken first, because completing tasks may change
            // the hub collections.
            List<TaskData> acSna = new List<TaskData>();
            // Long-term tasks are gathered before daily ones, so their completions are queued
            // first.
            foreach (TaskData tData in TaskHub.Ins.PendingLongTermTasks)
            {
                if (tData.CanAchieve)
                {
                    acSna.Add(tData);
                }
            }
            foreach (TaskData tData in TaskHub.Ins.PendingDailyTasks)
            {
                if (tData.CanAchieve)
                {
                    acSna.Add(tData);
                }
            }

            IList<IClientAction> res = new List<IClientAction>();
            res.Clear();
            foreach(TaskData tData in acSna)
            {
                // One completion per task in the snapshot. With no achievable tasks the list is
                // empty.
                res.Add(new ClientNetAction(new TaskData.CompleteTask(tData)));
            }
            return res;
        }

        public override string Desc()
        {
            return "Task Action";
        }
    }

    public class NewEventAction : PlayerAction
    {
        public NewEventAction(IPlayer player) : base(player) { }

        public override IList<IClientAction> GetClientActions()
        {
            IList<IClientAction> res = new List<IClientAction>();
            res.Clear();
            // Claims only the next unclaimed sign gift (index = received count), one per action.
            if (GiftDataHub.Ins.SignGiftDelivered > GiftDataHub.Ins.SignGiftReceived)
            {
                // For example, with 3 delivered and 1 received this takes SignGifts[1]. When the
                // two counts are equal, no gift is taken.
                SignGiftData data = GiftDataHub.Ins.SignGifts[GiftDataHub.Ins.SignGiftReceived];
                res.Add(new ClientNetAction(new SignGiftData.TakeGift(data)));
            }

            // One unread system mail is enough to queue a single ReadAll for the whole system
            // mailbox.
            if (MailHub.Ins.SystemMails.Find((ele)=> {return ele.State == MailState.UnRead;}) != null)
            {
                res.Add(new ClientNetAction(new MailHub.ReadAll(MailType.SystemMail)));
            }

            // One free draw per lottery per action, even when more free tickets are held.
            foreach (LotteryData loD in LotteryHub.Ins.AllLottery)
            {
                if (loD.FreeTicketCnt > 0)
                {
                    // Each draw uses the single-draw method.
                    res.Add(new ClientNetAction(new LotteryData.LotteryDraw(loD, LotteryData.LotteryMethod.Once)));
                }
            }
            return res;
        }

        public override string Desc()
        {
            return "New Event Action";
        }
    }
}
