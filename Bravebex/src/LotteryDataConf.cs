/*
 * Loads the lottery table into LotteryHub once per process, guarded by a static flag, from the
 * assigned text asset.
 */
using UnityEngine;
using IxvaZo;

using L = IxvaZo.LotteryHub;

public class LotteryDataConf : MonoBehaviour
{
    public DynamicTextAsset DealTable;

    static bool s_Initialized = false;
    void Awake()
    {
		
        if (s_Initialized)
        {
            return;
        }
        s_Initialized = true;

        L.Ins.LoadFromFile(DealTable.text);
		
    }
}
