// Stands in for the game's server: a chapter's cool-down (BattleChapter column 7, "HH:MM:SS" or "$"
// for none) from its last play, as the client counts it; the training chapters have one.
using System;

namespace GameServer
{
    public partial class Connection
    {
        bool CoolingDown(string[] field)
        {
            string coolDown = Chapter(field)[7].Trim();
            int last;
            if (coolDown == "$" || !player.ChapterLastPlay.TryGetValue(Cell(field, 4), out last)) return false;
            return Now - last < TimeSpan.Parse(coolDown).TotalSeconds;
        }
    }
}
