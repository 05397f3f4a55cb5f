namespace IxvaZo
{
    public static class CommonDef
    {
        /// <summary>
        /// How the player signs in, one for each Player.LoginAs* operation; sent as a byte.
        /// </summary>
        public enum ELoginModel
        {
            eTourist,
            eShouQ,
            eWeixin,
            eGameCenter,
            eAiSi,
            eXKY,
            eXY,
            eGHW,
        }
    }
}
