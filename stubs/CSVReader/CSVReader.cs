// Stand-in for the CSVReader helper (CSVReader.SplitCsvGrid), written from the game's config loaders.
// The grid is indexed grid[column, row]. The text is cut into rows at each '\n' (a '\r' before it is
// dropped), so a text ending in a newline has an empty last row; the grid then has one more column
// and one more row than the text, left null, as the loaders expect: they read rows up to
// GetUpperBound(1) or up to GetLength(1) - 2, and columns up to GetUpperBound(0).
// Cells are split at commas; a cell in double quotes may hold commas, and "" in it stands for ".
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class CSVReader
{
    /// <summary>
    /// Splits CSV text into a grid; with outputGrid set the grid is also written to the log.
    /// </summary>
    public static string[,] SplitCsvGrid(string csvText, bool outputGrid)
    {
        string[] lines = csvText.Split('\n');
        List<string>[] rows = new List<string>[lines.Length];
        int width = 0;
        for (int i = 0; i < lines.Length; i++)
        {
            rows[i] = SplitCsvLine(lines[i].TrimEnd('\r'));
            if (rows[i].Count > width) width = rows[i].Count;
        }

        string[,] grid = new string[width + 1, lines.Length + 1];
        for (int y = 0; y < rows.Length; y++)
            for (int x = 0; x < rows[y].Count; x++)
                grid[x, y] = rows[y][x];

        if (outputGrid)
        {
            StringBuilder sb = new StringBuilder();
            for (int y = 0; y < grid.GetLength(1); y++)
            {
                for (int x = 0; x < grid.GetLength(0); x++)
                    sb.Append(grid[x, y]).Append('|');
                sb.Append('\n');
            }
            Debug.Log(sb.ToString());
        }
        return grid;
    }

    /// <summary>Cells of one line; an empty line gives one empty cell.</summary>
    static List<string> SplitCsvLine(string line)
    {
        List<string> cells = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (quoted)
            {
                if (c != '"') cell.Append(c);
                else if (i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; }
                else quoted = false;
            }
            else if (c == '"') quoted = true;
            else if (c == ',') { cells.Add(cell.ToString()); cell.Length = 0; }
            else cell.Append(c);
        }
        cells.Add(cell.ToString());
        return cells;
    }
}
