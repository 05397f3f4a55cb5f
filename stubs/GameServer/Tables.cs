// Stands in for the game's server: the data tables it answers from are the client's own
// (Bravebex/Resources/Tables), or the files it serves in their place (the --tables option), read
// as the game's loaders read them: the game's CSV reader, two header rows, then the data rows up to
// the two trailing ones.
using System;
using System.Collections.Generic;
using System.IO;

namespace GameServer
{
    public static class Tables
    {
        static readonly Dictionary<string, List<string[]>> s_Tables = new Dictionary<string, List<string[]>>();
        static Dictionary<string, string> s_Served = new Dictionary<string, string>();
        public static string Folder = FindFolder();

        static string FindFolder()
        {
            foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    var p = Path.Combine(d.FullName, "Bravebex", "Resources", "Tables");
                    if (Directory.Exists(p)) return p;
                }
            throw new DirectoryNotFoundException("Bravebex/Resources/Tables not found above the program or the current folder");
        }

        // Serves these files (a folder gives each of its files) by name, a later one in place of an
        // earlier one of its name: the tables are read from them from now on. Returns them by name.
        public static Dictionary<string, string> Serve(IEnumerable<string> paths)
        {
            var files = new Dictionary<string, string>();
            foreach (string p in paths)
                foreach (string f in Directory.Exists(p) ? Directory.GetFiles(p) : new[] { p })
                    files[Path.GetFileNameWithoutExtension(f)] = f;
            lock (s_Tables) { s_Served = files; s_Tables.Clear(); }
            return files;
        }

        // The data rows of a table ("KnightModel"), each its cells by column.
        public static List<string[]> Rows(string table)
        {
            List<string[]> rows;
            lock (s_Tables)
            {
                if (s_Tables.TryGetValue(table, out rows)) return rows;
                string file;
                if (!s_Served.TryGetValue(table, out file)) file = Path.Combine(Folder, table + ".csv");
                string[,] grid = CSVReader.SplitCsvGrid(File.ReadAllText(file), false);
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
