using System.Collections.Generic;

namespace IxvaZo
{
    /// <summary>
    /// PK histoy of one player
    /// </summary>
    public class PKPlayer
    {
        /// <summary>
        /// Knights in the order they are listed for this player.
        /// </summary>
        public string nickName;
        public List<PKKnightData> knights = new List<PKKnightData>();
        public PKRecord records;

        public PKPlayer()
        {
        }
    }
}
