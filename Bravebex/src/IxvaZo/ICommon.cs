/*
 * Shared contracts for game data and operations: editable system data records, parameter codes,
 * equip slots, and recyclable, countable and sellable items. They also cover equipment stats and
 * an operation that reports an OpState and a QsError. The enums name the states of gifts and
 * entry, the mail kinds and read states, and where a mail goes after it is read.
 */
namespace IxvaZo
{
    public interface ISystemData
    {
        int QsID
        {
            set;
            get;
        }

        QsType DataType
        {
            set;
            get;
        }

        string Name
        {
            set;
            get;
        }
        string Desc
        {
            set;
            get;
        }

        string UISpriteName
        {
            set;
            get;
        }
    }

    public static class PCode
    {
        /// <summary>
        /// NOTSET is -1, which keeps it apart from every real code, since those start at 1.
        /// </summary>
        public const int NOTSET = -1;
        public const int NUMBER = 1;
        public const int CHANCE = 2;
        public const int LEVEL = 3;
        public const int STARLEVEL = 4;
        public const int ENABLED = 5;
        public const int COMPOUND = 6;
        public const int CLAIM = 7;
        public const int EQUIPSLOT = 8;
        public const int STARNUMBER = 9;
    }

    /// <summary>
    /// Pairs a ProtoId with an InsId for one equip slot.
    /// </summary>
    public struct EquipSlot
    {
        public int ProtoId;
        public int InsId;
    } 

    public interface IRecyclable
    {
        int RecycleExp
        {
            get;
        }
    }

    /// <summary>
    /// NumberMax is read-only while Number is settable, so callers can change a count but not its
    /// cap.
    /// </summary>
    public interface ICountable
    {
        int NumberMax { get; }
        int Number { get; set; }
    }

    /// <summary>
    /// A pollable operation: CanExecute gates Execute, Update advances it, and IsDone, State and
    /// Result report its progress and outcome.
    /// </summary>
    public interface IOperation
    {
        bool CanExecute();

        void Execute();

        void Update();

        void Reset();

        bool IsDone();

        OpState State
        {
            get;
        }

        QsError Result
        {
            get;
        }
    }

    public interface ISellable
    {
        int SellPrice
        {
            get;
        }
    }

    /// <summary>
    /// EqOperation acts on a value; PredicteByData tests one and returns a bool.
    /// </summary>
    public delegate void EqOperation<T>(T t);
    public delegate bool PredicteByData<T>(T t);

    /// <summary>
    /// Level, Exp and WearBy are settable, while the quality, slot, level cap and level-up costs
    /// are read-only.
    /// </summary>
    public interface IEquipData
    {
        int Level
        {
            get;
            set;
        }

        int Exp
        {
            get;
            set;
        }

        int WearBy
        {
            get;
            set;
        }

        int Quality
        {
            get;
        }

        int EquipSlotId
        {
            get;
        }

        int LevelMax
        {
            get;
        }

        bool IsMaxLevel
        {
            get;
        }

        int LvUpExpCost
        {
            get;
        }

        int LvUpCoinCost
        {
            get;
        }
    }

    public enum GiftState
    {
        InActive,
        Pending,
        Received,
    }

    public enum EEnterable
    {
        Completed,
        Pending,
        InEnterable,
    }

    public enum MailType
    {
        SystemMail,
        PlayerMail,
        Announcement
    }

    public enum MailState 
    {
        UnRead,
        Read,
    }

    public enum MailReadBehivour 
    {
        Dispose,
        OnTop,
        KeepPos,
        OnBottom
    }

   
}
