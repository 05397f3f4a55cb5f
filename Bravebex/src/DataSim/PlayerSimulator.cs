/*
 * Simulates one player. Each GetNextAction call returns one action chosen by fixed priority: login
 * while not playing, then collecting tasks, then pending events (sign gifts, unread mail, free
 * lottery tickets), then a knight level or star upgrade, then a battle, and finally a wait. Init
 * must run first: it initializes the battle simulator, sets the state to NotPlaying, builds motive
 * nodes for battle fields, owned objects, coins and seven upgrade kinds, and then connects them.
 * PlayBattle feeds each result back into the field's node fetched from MotiveMap and into
 * NumBattlePlayed, which drives ControlSkill. BattleSimResult carries the outcome of one simulated
 * battle.
 */
using System;
using System.Collections.Generic;
using FendaTix;
using UnityEngine;
using IxvaZo;

namespace DataSim
{
    /// <summary>
    /// 玩家模拟器
    /// </summary>
    [Serializable]
    public class PlayerSimulator : IPlayer
    {
        /// <summary>
        /// PlayerType.Normal picks battles by motive score. Any other type follows the pending
        /// field of mode 100001.
        /// </summary>
        public PlayerType        m_PlayerType;                  ///< 玩家类型
        public BattleSimulator   m_BattleSimulator;             ///< 战斗模拟器
        public AnimationCurve    m_ControlSkillCurve;           ///< 玩家战斗控制策略
        /// <summary>
        /// Divisor for ControlSkill: the curve input reaches 1 after this many battles.
        /// </summary>
        public int               m_SkillImproveBattleCnt;       ///< 玩家战斗技能提升上限
        /// <summary>
        /// GetNextAction waits 3600 times this value, so the default 24 gives 86400.
        /// </summary>
        public int               m_LoginInterval = 24;          ///< 玩家登陆时间间隔
        public BattleMotiveConf  m_BattleMotiveConf;            ///< 战斗动机配置
        public EntityMotiveConf  m_EntityMotiveConf;            ///< 实体动机配置
        public UpgradeMotiveConf m_UpgradeMotiveConf;           ///< 升级动机配置

        /// <summary>
        /// ConstructMotives fills the three motive lists once during Init, and nothing shown here
        /// clears them.
        /// </summary>
        private List<BattleMotiveNode>  _BattleMotives = new List<BattleMotiveNode>();  ///< 战斗动机
        private List<EntityMotiveNode>  _EntityMotives = new List<EntityMotiveNode>();  ///< 实体动机
        private List<UpgradeMotiveNode> _UpgradeMotives = new List<UpgradeMotiveNode>();   ///< 升级动机

        /// <summary>
        /// 获得玩家类型
        /// </summary>
        public PlayerType GetPlayerType()
        {
            return m_PlayerType;
        }

        /// <summary>
        /// 获得战斗模拟器，当玩家进行战斗时使用
        /// </summary>
        public virtual IBattleSimulator GetBattleSimulator()
        {
            return m_BattleSimulator;
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        public void Init()
        {
            // _Initlized is per instance, so each PlayerSimulator builds its motives once.
            if (_Initlized)
            {
                return;
            }
            // The battle simulator is initialized before any node is built. Setting NotPlaying
            // makes the first GetNextAction return a LoginAction. All three lists are complete
            // before any Connect call.
            m_BattleSimulator.Init();
            PlayerState = PlayerState.NotPlaying;
            ConstructMotives();
            InitMotives();
            _Initlized = true;
        }

        /// <summary>
        /// 初始化动机
        /// </summary>
        void ConstructMotives()
        {
            // 战斗动机
            foreach (var node in ModelHub.Ins.GetModels<BattleField>())
            {
                // Fields in mode 100003 get no battle motive, so a Normal player never selects
                // them.
                if (node.ModeId == 100003)
                {
                    continue;
                }
                _BattleMotives.Add(new BattleMotiveNode(node.ProtoID, this));
            }
            // 装备、角色动机
            foreach (var gameProperty in Player.Ins.Asset.GetAllObjects())
            {
                // One node is made per object owned at Init time. Objects gained later get no node
                // because construction runs only once.
                _EntityMotives.Add(new EntityMotiveNode(gameProperty.ProtoID, this));
            }
            // 金币样式
            _EntityMotives.Add(new EntityMotiveNode(10001, this));   


            // 角色升级动机
            _UpgradeMotives.Add(new UpgradeMotiveNode(101, this));
            // 角色升星动机
            _UpgradeMotives.Add(new UpgradeMotiveNode(102, this));
            // 装备等级动机
            _UpgradeMotives.Add(new UpgradeMotiveNode(103, this));
            // 装备升星动机
            _UpgradeMotives.Add(new UpgradeMotiveNode(104, this));
            // 装备消耗品升级动机
            _UpgradeMotives.Add(new UpgradeMotiveNode(105, this));
            // 装备消耗品升星动机
            _UpgradeMotives.Add(new UpgradeMotiveNode(106, this));
            // 装备消耗品抽取动机
            _UpgradeMotives.Add(new UpgradeMotiveNode(107, this));
        }

        /// <summary>
        /// 动机关联
        /// </summary>
        void InitMotives()
        {
            // 动机关联
            foreach (var battleMotive in _BattleMotives)
            {
                battleMotive.Connect();
            }
            foreach (var entityMotive in _EntityMotives)
            {
                entityMotive.Connect();
            }
            foreach (var upgradeMotive in _UpgradeMotives)
            {
                upgradeMotive.Connect();
            }
        }

        /// <summary>
        /// 获取下一个行为关卡ID
        /// </summary>
        int GetNextBattleId()
        {
            // For Normal players, returns the highest-scoring battle node among fields that are
            // enterable, whose key requirement the player's keys cover, and for which
            // HasFieldTicket is false. Returns -1 if no field qualifies.
            if (m_PlayerType == PlayerType.Normal)
            {
                int selectedId = -1;
                float highestMotive = float.MinValue;
                String detail = String.Empty;
                foreach (BattleMotiveNode node in _BattleMotives)
                {
                    BattleField field = ModelHub.Ins.GetModel<BattleField>(node.m_Id);
                    // 关卡可进入状态
                    if (BattleUtilities.GetFieldEnterState(node.m_Id) == EEnterable.InEnterable)
                    {
                        continue;
                    }
                    if (field.KeyRequired > Player.Ins.Asset.Key.Number)
                    {
                        continue;
                    }
                    if (BattleUtilities.HasFieldTicket(node.m_Id))
                    {
                        continue;
                    }

                    float curMotive = node.Evaluate();
                    detail += node.m_Id + " " + curMotive + "\n";
                    if (curMotive > highestMotive)
                    {
                        highestMotive = curMotive;
                        selectedId = node.m_Id;
                    }
                    else if (curMotive == highestMotive)
                    {
                        // With int arguments Random.Range excludes the max, so this is a coin
                        // flip. Ties are settled pairwise: with three equal top scores, the last
                        // wins half the time and the first two a quarter each.
                        selectedId = UnityEngine.Random.Range(0, 2) > 0 ? node.m_Id : selectedId;
                    }
                }
                detail += "\n";
                foreach (EntityMotiveNode node in _EntityMotives)
                {
                    detail += node.m_Id + " " + node.Evaluate() + "\n";
                }
                detail += "\n";
                foreach (UpgradeMotiveNode node in _UpgradeMotives)
                {
                    detail += node.m_Id + " " + node.Evaluate() + "\n";
                }

                return selectedId;
            }
            else
            {
                // Other player types use mode 100001: its pending field if there is one, otherwise
                // its last field. That fallback needs Fields to be non-empty.
                BattleMode mode = ModelHub.Ins.GetModel<BattleMode>(100001);
                BattleField pendingField = BattleUtilities.GetPendingField(100001); ;
                if (pendingField == null)
                {
                    return mode.Fields[mode.Fields.Count - 1].ProtoID;
                }
                else
                {
                    return pendingField.ProtoID;
                }
            }
        }

        /// <summary>
        /// 获取下一个行为
        /// </summary>
        /// <returns></returns>
        public IPlayerAction GetNextAction()
        {
            // The order of checks is the priority: an earlier match returns before later checks
            // run.
            if (PlayerState == PlayerState.NotPlaying)
            {
                return new LoginAction(this);
            }

            // 任务奖励
            bool taskCollectable = false;
            // Both long-term and daily tasks are scanned, and a single achievable task is enough
            // for a TaskAction.
            foreach (TaskData task in TaskHub.Ins.PendingLongTermTasks)
            {
                if (task.CanAchieve)
                {
                    taskCollectable = true;
                }
            }
            foreach (TaskData task in TaskHub.Ins.PendingDailyTasks)
            {
                if (task.CanAchieve)
                {
                    taskCollectable = true;
                }
            }
            if (taskCollectable)
            {
                return new TaskAction(this);
            }

            // 新活动
            bool newEventPending = false;
            // 签到礼物
            if (GiftDataHub.Ins.SignGiftDelivered > GiftDataHub.Ins.SignGiftReceived)
            {
                newEventPending = true;
            }
            // 未读邮件
            if (MailHub.Ins.SystemMails.Find(ele => ele.State == MailState.UnRead) != null)
            {
                newEventPending = true;
            }
            // 免费抽卡
            foreach (LotteryData lottery in LotteryHub.Ins.AllLottery)
            {
                // One lottery with a free ticket is enough, so the loop stops there.
                if (lottery.FreeTicketCnt > 0)
                {
                    newEventPending = true;
                    break;
                }
            }
            if (newEventPending)
            {
                return new NewEventAction(this);
            }

            // 升级
            KnightData knight = Player.Ins.Asset.ActiveKnight;
            UpgradeMotiveNode node = null;
            float threshold = 0;
            // 角色(设备)升级
            node = MotiveMap.Ins.GetData<UpgradeMotiveNode>(101);
            // The same threshold is reused for the star check below.
            threshold = GetUpgradeMotiveConf().m_UpgradeMotiveThreshold;
            // && short-circuits, so TryUpgrade is called only after the motive has passed the
            // threshold.
            if (node.Evaluate() > threshold &&
                knight.TryUpgrade(KnightLevelType.Normal).IsAllRight)
            {
                return new UpgradeAction(this, UpgradeAction.UpgradeType.Normal);
            }
            // 角色(设备)升星
            node = MotiveMap.Ins.GetData<UpgradeMotiveNode>(102);
            if (node.Evaluate() > threshold &&
                knight.TryUpgrade(KnightLevelType.Star).IsAllRight)
            {
                return new UpgradeAction(this, UpgradeAction.UpgradeType.Star);
            }

            // 战斗
            int battleId = GetNextBattleId();
            // A -1 from GetNextBattleId falls through to a WaitAction.
            if (battleId != -1)
            {
                return new BattleAction(this, battleId);
            }
            // 等待
            return new WaitAction(this, 3600 * m_LoginInterval);
        }

        // 战斗动机
        public BattleMotiveConf GetBattleMotiveConf()
        {
            return m_BattleMotiveConf;
        }

        // 实体动机
        public EntityMotiveConf GetEntityMotiveConf()
        {
            return m_EntityMotiveConf;
        }

        // 升级动机
        public UpgradeMotiveConf GetUpgradeMotiveConf()
        {
            return m_UpgradeMotiveConf;
        }

        /// <summary>
        /// This class sets it only in Init, to NotPlaying, which makes GetNextAction return a
        /// LoginAction.
        /// </summary>
        public PlayerState PlayerState { get; set; }        ///< 玩家状态

        /// <summary>
        /// Changed only by PlayBattle, which adds one per call.
        /// </summary>
        public int NumBattlePlayed { get; private set; }    ///< 当前战斗游玩总次数

        public float ControlSkill                           ///< 当前控制技能
        {
            get
            {
                // Example: 5 battles with m_SkillImproveBattleCnt 20 gives progress 0.25. From 20
                // battles on, the clamp keeps it at 1.
                float progress = ((float)NumBattlePlayed / m_SkillImproveBattleCnt);
                progress = Mathf.Clamp(progress, 0f, 1f);
                return m_ControlSkillCurve.Evaluate(progress);
            }
        }

        /// <summary>
        /// 战斗统计
        /// </summary>
        public void PlayBattle(int fieldId, BattleSimResult res)
        {
            // The field's node comes from MotiveMap by fieldId. 0 stars counts only a play, 1 or 2
            // stars also count a pass, and 3 stars count a pass and a perfect.
            ++NumBattlePlayed;
            BattleMotiveNode node = MotiveMap.Ins.GetData<BattleMotiveNode>(fieldId);
            ++node.m_NumPlayed;
            node.m_NumPassed += res.Stars > 0 ? 1 : 0;
            node.m_NumPerfect += res.Stars == 3 ? 1 : 0;
        }

        /// <summary>
        /// Per instance, so each simulator initializes itself once.
        /// </summary>
        private bool _Initlized = false;     ///< 是否初始化
    }

    /// <summary>
    /// 战斗模拟结果
    /// </summary>
    public class BattleSimResult
    {
        /// <summary>
        /// PlayBattle treats any value above 0 as passed and exactly 3 as perfect.
        /// </summary>
        public int Stars;                               ///< 通关星级
        public int Score;                               ///< 得分
        public int BossKilled;                          ///< BOSS击杀数
        public int CoinGet;                             ///< 获得金币数
        public int Distance;                            ///< 前进距离
        public int[] ChestsIds;                         ///< 获得宝箱种类
        public int DiamondPicked;                       ///< 收取钻石数
    }
}
