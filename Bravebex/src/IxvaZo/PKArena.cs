/*
 * Holds PK arena setup and plain battle data. PKFee is an id–count pair. PKArena keeps the entry
 * costs, the reward, a daily open window and the battlefield, and TryEnter checks the entry cost
 * and the window without taking anything. PKKnightData and PKRound carry per-knight stats and
 * per-round results.
 */
using System;
using IxvaZo;

namespace IxvaZo
{
    public class PKFee
    {
        public int Id;
        public int Cnt;
        public PKFee(int id, int cnt)
        {
            Id = id;
            Cnt = cnt;
        }
    }

    public class PKArena : SystemData
    {
        public string UISpriteSmall;

        public PvpFee EnterFee;
        public PvpFee EnterTicket;
        public PvpFee WinReward;

        public TimeSpan StartTime;
        public TimeSpan EndTime;

        /// <summary>
        /// 战斗场景
        /// </summary>
        public int BattleFieldId;

        public PKArena(int id) : base(id, QsType.PKArena)
        {
        }

        /// <summary>
        /// Open in the half-open window from StartTime up to EndTime in server time of day: with
        /// 10:00 to 22:00, exactly 22:00 is closed, and a StartTime not below EndTime is never
        /// open.
        /// </summary>
        public bool IsTimeValid()
        {
            DateTime now = QsTimeUtil.StampToServerDate(QsTimeUtil.ServerTimeStamp);
            TimeSpan ts = now.TimeOfDay;
            if (StartTime <= ts && ts < EndTime)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A ticket the player holds is enough on its own; only without one is EnterFee checked. A
        /// fee error is returned before the time check, and an untouched QsError means entry is
        /// allowed.
        /// </summary>
        public QsError TryEnter()
        {
            QsError result = new QsError();
            if (EnterTicket == null || !Player.Ins.Asset.Exist(EnterTicket.Id, EnterTicket.Cnt))
            {
                if (!Player.Ins.Asset.Exist(EnterFee.Id, EnterFee.Cnt))
                {
                    result.SetError(ECode.NOT_ENOUGH, EnterFee.Id, (int)EReason.NO_ENOUGH_FEES);
                    return result;
                }
            }
            
            if (!IsTimeValid())
            {
                result.SetError(ECode.NO_QUALIFICATION, QsID, (int)EReason.NOT_OPEN_NOW);
                return result;
            }

            return result;
        }
    }

    public class PKKnightData
    {
        public int PortaitId;
        public int Ability;
        public int KnightId;
        public int PetId;
        public int LifeMax;
        public int LifeCur;
        public int PowerMax;
        public int PowerCur;
        public int BaseAttack;
        public int Level;
        public PKKnightData()
        {
        }
    }

    public class PKRound
    {
        public int knightId;
        public int petId;
        public int result;

        public PKRound()
        {
        }
    }
}
