/*
 * Loads model IDs and counts from a CSV into FirstRewardData.Ins once. Column 0 is appended to
 * Models and column 1 to Counts, so the same index pairs them.
 */
using UnityEngine;
using IxvaZo;

public class FirstRewardDataConf : MonoBehaviour
{
    public DynamicTextAsset FirstRewardCsv;

    private static bool s_Initialized = false;

    void Awake()
    {
        LoadData();
    }

    private void LoadData()
    {
        if (s_Initialized) return;
        // The flag is set before parsing, so if parsing fails, later instances do not try again.
        s_Initialized = true;

        string[,] gridRes = CSVReader.SplitCsvGrid(FirstRewardCsv.text, false);
        int rowCount = gridRes.GetLength(1);

        for (int i = 2; i < rowCount - 2; i++)
        {
            int modelid = int.Parse(gridRes[0, i]);
            int count = int.Parse(gridRes[1, i]);

            FirstRewardData.Ins.Models.Add(modelid);
            FirstRewardData.Ins.Counts.Add(count);
        }
    }
}
