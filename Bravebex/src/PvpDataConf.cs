/*
 * Builds the PvP arena list from a CSV grid once per process, replacing any arenas already held.
 * Each data row becomes an arena with its name, sprites, ticket, fee, reward, daily open window
 * and battlefield ID. Entries written as "$" mean unset: no fee or reward, or an open window
 * spanning the whole day.
 */
using UnityEngine;

[AddComponentMenu("GameConfigs/PvpDataConf")]
public class PvpDataConf : MonoBehaviour
{
    public DynamicTextAsset PvpArenaCsv;

    private static bool s_Initialized = false;

    void Awake()
    {
        LoadData();
    }

    void LoadData()
    {
        // The static flag makes a second component's Awake a no-op, so the arena list is never
        // cleared and rebuilt twice.
        if (s_Initialized) return;
        s_Initialized = true;

        string[,] grid = CSVReader.SplitCsvGrid(PvpArenaCsv.text, false);
        IxvaZo.PvpData.Ins.Arenas.Clear();
        // The grid is indexed [column, row], and the loop skips the first two and last two rows;
        // with 10 rows, rows 2 through 7 become arenas.
        for (int i = 2; i < grid.GetLength(1) - 2; ++i)
        {
            int id = int.Parse(grid[0, i]);
            IxvaZo.PvpArena arena = new IxvaZo.PvpArena(id);
            arena.Name = grid[1, i];
            arena.Desc = grid[2, i];
            arena.UISpriteName = grid[3, i];
            arena.UISpriteSmall = grid[4, i];
            arena.EnterTicket = ParsePvpFee(grid[5, i]);
            arena.EnterFee = ParsePvpFee(grid[6, i]);
            arena.WinReward = ParsePvpFee(grid[7, i]);
            // A missing fee or reward is only logged, and the arena is still added with a null
            // value.
            if (arena.EnterFee == null)
            {
                Debuger.LogError(string.Format("PvpArena({0})'s enter fee is empty", arena.QsID));
            }
            if (arena.WinReward == null)
            {
                Debuger.LogError(string.Format("PvpArena({0})'s win award is empty", arena.QsID));
            }
            string timeText = grid[8, i].Trim();
            // "$" means open all day, from minute 0 to minute 1440.
            if (timeText.Equals("$"))
            {
                arena.StartTime = System.TimeSpan.FromMinutes(0);
                arena.EndTime = System.TimeSpan.FromMinutes(24 * 60);
            }
            else
            {
                // Expects "HH:MM-HH:MM"; for example, "09:30-21:00" gives a start of 570 minutes
                // and an end of 1260 minutes.
                string[] tmrs = timeText.Split(new char[] { '-' });
                string[] tmr0 = tmrs[0].Split(new char[] { ':' });
                int hr0 = int.Parse(tmr0[0]);
                int min0 = int.Parse(tmr0[1]);
                arena.StartTime = System.TimeSpan.FromMinutes(hr0 * 60 + min0);
                tmr0 = tmrs[1].Split(new char[] { ':' });
                hr0 = int.Parse(tmr0[0]);
                min0 = int.Parse(tmr0[1]);
                arena.EndTime = System.TimeSpan.FromMinutes(hr0 * 60 + min0);
            }
            arena.BattleFieldId = int.Parse(grid[9, i]);
            IxvaZo.PvpData.Ins.Arenas.Add(arena);
        }
    }

    /// <summary>
    /// Turns "id:count" into a fee; for example, "101:5" gives id 101 and count 5. "$" yields null,
    /// and malformed text throws from int.Parse or the array index.
    /// </summary>
    IxvaZo.PvpFee ParsePvpFee(string text)
    {
        text = text.Trim();
        if( text.Equals("$") )
        {
            return null;
        }
        string[] tmr0 = text.Split(new char[] { ':' });
        int id0 = int.Parse(tmr0[0]);
        int cnt0 = int.Parse(tmr0[1]);
        return new IxvaZo.PvpFee(id0, cnt0);
    }
}
