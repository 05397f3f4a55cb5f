/*
 * Loads the trade table text asset into the TradeHub singleton on the first Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using QsLogic = IxvaZo;


public class TradeDataConf : MonoBehaviour
{
    public DynamicTextAsset DealTable;

    static bool s_Initialized = false;

    void Awake()
    {
        LoadData();
    }

    void LoadData()
    {
        if (s_Initialized)
        {
            return;
        }
        // The flag is set before loading, so a failure while parsing is not retried.
        s_Initialized = true;
        List<IxvaZo.TradeData> trades = IxvaZo.TradeHub.LoadFromCsv(DealTable.text);
        foreach (IxvaZo.TradeData trade in trades)
        {
            IxvaZo.TradeHub.Ins.AddTradeData(trade);
        }
    }

}
