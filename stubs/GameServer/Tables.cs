// Stands in for the game's server: the data tables it answers from are the client's own
// (003_Bravebex/Resources/Tables), read as the game's loaders read them: the game's CSV reader,
// two header rows, then the data rows up to the two trailing ones.
using System;
using System.Collections.Generic;
using System.IO;

namespace GameServer
{
    public static class Tables
    {
        static readonly Dictionary<string, List<string[]>> s_Tables = new Dictionary<string, List<string[]>>();
        public static string Folder = FindFolder();

        static string FindFolder()
        {
            foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    var p = Path.Combine(d.FullName, "003_Bravebex", "Resources", "Tables");
                    if (Directory.Exists(p)) return p;
                }
            throw new DirectoryNotFoundException("003_Bravebex/Resources/Tables not found above the program or the current folder");
        }

        // The data rows of a table ("KnightModel"), each its cells by column.
        public static List<string[]> Rows(string table)
        {
            List<string[]> rows;
            lock (s_Tables)
            {
                if (s_Tables.TryGetValue(table, out rows)) return rows;
                string[,] grid = CSVReader.SplitCsvGrid(File.ReadAllText(Path.Combine(Folder, table + ".csv")), false);
                rows = new List<string[]>();
                for (int y = 2; y < grid.GetLength(1) - 2; y++)
                {
                    var row = new string[grid.GetLength(0)];
                    for (int x = 0; x < row.Length; x++) row[x] = grid[x, y] ?? "";
                    rows.Add(row);
                }
                return s_Tables[table] = rows;
            }
        }

        // The row whose first cell is the id, or null.
        public static string[] Row(string table, int id)
        {
            return Rows(table).Find(r => r[0] == id.ToString());
        }
    }
}
