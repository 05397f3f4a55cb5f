/*
 * Integer error codes. NOERROR is zero, and 11 to 23 cover client, network, login, data, version,
 * account, bag and relogin failures.
 */
namespace IxvaZo
{
    public static class ECode
    {
        public const int NOERROR = 0;
        public const int CLIENT_UNKNOWN = 11;
        public const int NETWORK_UNKNOWN = 12;
        public const int NETWORK_TIMEOUT = 13;
        public const int DATA_INCONSISTENCY = 14;
        public const int NOT_LOGGEDIN = 15;
        public const int PLAYERID_INVALID = 16;
        public const int GAMEDATA_NOT_REGISTERED = 17;
        public const int VERSION_MISMATCH = 18;
        public const int BATTLE_RECORD_MISMATCH = 19;
        public const int PLAYER_KICKED_OUT = 20;
        public const int ACCOUNT_BENNED = 21;
        public const int BAG_EXCEED_LIMIT = 22;
        public const int SERVER_REQ_RELOGIN = 23;

        /// <summary>
        /// Values 1 to 3 sit below the 11-based range, so they never collide with the codes above.
        /// </summary>
        public const int NOT_ENOUGH = 1;
        public const int EXCEED_LIMIT = 2;
        public const int NO_QUALIFICATION = 3;
    }
}
