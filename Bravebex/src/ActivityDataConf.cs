/*
 * Reads two CSV assets once per process and fills the ActivityData singleton. Each row of
 * m_ActivityCsv becomes an ActivityDesc keyed by id, and each row of m_ActivityDescCSv becomes an
 * ActivityMainDesc keyed by activity type. Grids are indexed column first and row second. The
 * first and last DataLoadHub.NUM_CSV_COMMENTS rows of each grid are skipped.
 */
using System;
using System.Collections.Generic;
using IxvaZo;
using UnityEngine;

public class ActivityDataConf : MonoBehaviour
{
    public DynamicTextAsset m_ActivityCsv;
    public DynamicTextAsset m_ActivityDescCSv;
    
    /// <summary>
    /// Static, so every instance of the component shares it and only the first Awake loads. It is
    /// set before parsing, so it stays true for the rest of the process even if a Parse call below
    /// throws.
    /// </summary>
    private static bool Initialized = false;

    void Awake()
    {
        if (Initialized) return;
        Initialized = true;
        string[,] values = CSVReader.SplitCsvGrid(m_ActivityCsv.text, false);
        for (int i = DataLoadHub.NUM_CSV_COMMENTS; i < values.GetLength(1) - DataLoadHub.NUM_CSV_COMMENTS; ++i)
        {
            ActivityData.ActivityDesc desc = new ActivityData.ActivityDesc();
            desc.id = int.Parse(values[0, i]);
            desc.name = values[1, i];
            desc.type = (ActivityData.ActivityType)Enum.Parse(typeof(ActivityData.ActivityType), values[2, i]);

            // Column 3 holds the collect pairs and column 4 the reward pairs. Column 5 is not
            // read.
            ParseModelsCount(out desc.CollectModels,out desc.CollectCounts,values[3, i]);
            ParseModelsCount(out desc.RewardModels, out desc.RewardCounts, values[4, i]);

            desc.StartDate = DateTime.Parse(values[6, i]);
            desc.EndDate = DateTime.Parse(values[7, i]);

            // A later row with the same id replaces the earlier one. The main table below keeps
            // only one entry per type.
            ActivityData.Ins.activityDesc[desc.id] = desc;

        }

        string[,] mValues = CSVReader.SplitCsvGrid(m_ActivityDescCSv.text, false);
        for (int i = DataLoadHub.NUM_CSV_COMMENTS; i < mValues.GetLength(1) - DataLoadHub.NUM_CSV_COMMENTS; ++i)
        {
            ActivityData.ActivityMainDesc desc = new ActivityData.ActivityMainDesc();
            desc.id = int.Parse(mValues[0, i]);
            desc.name = mValues[1, i];
            desc.type = (ActivityData.ActivityType)Enum.Parse(typeof(ActivityData.ActivityType), mValues[2, i]);
            desc.desc = mValues[3, i];
            desc.showPriority = int.Parse(mValues[4, i]);
            
            desc.StartDate = DateTime.Parse(mValues[5, i]);
            desc.EndDate = DateTime.Parse(mValues[6, i]);
            
            ActivityData.Ins.activitymainDesc[desc.type] = desc;

        }

    }

    /// <summary>
    /// Splits on '|' and then on ':', keeping only pieces with exactly two parts. For example
    /// "101:5|x|102:3" gives models [101, 102] and counts [5, 3], and an empty string gives two
    /// empty lists.
    /// </summary>
    void ParseModelsCount(out List<int>models,out List<int>counts,string val)
    {
        models = new List<int>();
        counts = new List<int>();

        string[] strs = val.Split('|');
        foreach (var i in strs)
        {
            string[] strss = i.Split(':');
            if (strss.Length == 2)
            {
                models.Add(int.Parse(strss[0]));
                counts.Add(int.Parse(strss[1]));
            }
        }
    }

}
