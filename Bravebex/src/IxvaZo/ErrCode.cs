namespace IxvaZo
{
    /// <summary>
    /// Error tables of the operations. Every eCode is one of ECode's, so IsLogicError and
    /// IsSystemError hold for them; the third code of an error is a PCode or a module below.
    /// </summary>
    public static class ErrCode
    {
        public static class ErrorCode
        {
            public const int ItemNotEnough = ECode.NOT_ENOUGH;
            public const int ScoreNotEnough = ECode.NOT_ENOUGH;
            public const int TimeLimit = ECode.EXCEED_LIMIT;
            public const int MaxAttempt = ECode.EXCEED_LIMIT;
            public const int AlreadyClaimed = ECode.NO_QUALIFICATION;
            public const int NoWipeout = ECode.NO_QUALIFICATION;
            public const int OnceFirst = ECode.NO_QUALIFICATION;
            public const int BattleNotMatch = ECode.BATTLE_RECORD_MISMATCH;
        }

        /// <summary>
        /// Modules that raise an error, given as its third code; above the PCode values.
        /// </summary>
        public const int ModuleBreakEgg = 101;
        public const int ModuleMessageCenter = 102;
    }

    public static class eError
    {
        public const int ErrNotEnough = ECode.NOT_ENOUGH;
        public const int ErrFullLevelLim = ECode.EXCEED_LIMIT;
        public const int ErrUnmatch = ECode.NO_QUALIFICATION;
        public const int ErrDataRace = ECode.DATA_INCONSISTENCY;
    }

    public static class ErrorType
    {
        public const int ET_COIN_SHORTAGE = ECode.NOT_ENOUGH;
        public const int ET_TIME_INTERVAL = ECode.EXCEED_LIMIT;
        public const int QsErrType_OPERATION = ECode.EXCEED_LIMIT;
        public const int ET_LOGIC_ERROR = ECode.CLIENT_UNKNOWN;
    }

    public static class QsErrCode
    {
        public const int RtNotEnoughRes = ECode.NOT_ENOUGH;
        public const int RtFullRes = ECode.EXCEED_LIMIT;
    }

    public static class ERROR_TYPE
    {
        public const int UNKNOWN = ECode.CLIENT_UNKNOWN;
    }

    public enum ErrorLevel
    {
        Error = ECode.NO_QUALIFICATION,
    }

    /// <summary>
    /// Why an error was raised, given as its third code (see PCode).
    /// </summary>
    public enum EReason
    {
        NO_ENOUGH_CHEST = PCode.NUMBER,
        NO_ENOUGH_FEES = PCode.NUMBER,
        OVER_KEY_NUM_LIMIT = PCode.NUMBER,
        NOT_IN_COOL_DOWM = PCode.CHANCE,
        NOT_OPEN_NOW = PCode.CHANCE,
        MAIL_STATE_CONFLICT = PCode.CLAIM,
    }

    public enum EErrorReason
    {
        PetNotEnabled = PCode.ENABLED,
    }
}
