using UnityEngine;

[AddComponentMenu("GameConfigs/PlayerOptionsConf")]
public class PlayerOptionsConf : MonoBehaviour
{
    public DynamicTextAsset m_OptionsCsv;
    private static bool Initialized = false;

    void Awake()
    {
        // The static flag limits parsing to the first instance that wakes.
        if (Initialized) return;
        Initialized = true;
        // Grid is indexed [column, row]: row 2 of columns 1 to 3 holds the three option values.
        string[,] grid = CSVReader.SplitCsvGrid(m_OptionsCsv.text, false);
        IxvaZo.PlayerOptions.Ins.Parse(IxvaZo.PlayerOptions.EParseKey.KeyIncMaxLimit, grid[1, 2]);
        IxvaZo.PlayerOptions.Ins.Parse(IxvaZo.PlayerOptions.EParseKey.KeyIncInterval, grid[2, 2]);
        IxvaZo.PlayerOptions.Ins.Parse(IxvaZo.PlayerOptions.EParseKey.RenameCost, grid[3, 2]);
    }
}
