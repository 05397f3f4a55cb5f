/*
 * Rebuilds BroadcastHub's fake broadcast types from one CSV, once per process. Rows whose column 7
 * parses to 0 are skipped. Every other row yields a FakeBroadcast with reward ids from the
 * '|'-separated column 6 and a format string from column 8.
 */
using System;
using IxvaZo;
using FendaTix;
using UnityEngine;


public class BroadcastDataConf : MonoBehaviour
{
    public DynamicTextAsset m_ConfigCsv;
    
    private static bool Initialized = false;
    void Awake()
    {
        if(Initialized) return;
        Initialized = true;
        string[,] values = CSVReader.SplitCsvGrid(m_ConfigCsv.text, false);
        IxvaZo.BroadcastHub.Ins.FakeMessageTypes.Clear();
        for (int i = DataLoadHub.NUM_CSV_COMMENTS, count = values.GetLength(1) - DataLoadHub.NUM_CSV_COMMENTS; i < count; ++i)
        {
            int fakeDefined = int.Parse(values[7, i]);
            if (fakeDefined == 0) continue;
            IxvaZo.FakeBroadcast fbc = new FakeBroadcast();

            // Each piece goes through int.Parse, so an empty column 6 throws.
            string[] rwdids = values[6, i].Split('|');
            foreach(var r in rwdids)
            {
                fbc.RewardIds.Add(int.Parse(r));
            }
            fbc.Format = values[8, i];
            IxvaZo.BroadcastHub.Ins.FakeMessageTypes.Add(fbc);
        }
    }
}
