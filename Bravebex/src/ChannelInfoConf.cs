/*
 * Finds the row of a channel CSV whose id matches GameMeta.ChannelID and copies its name and login
 * mode into the ChannelInfo singleton. Awake does nothing; loading waits for an explicit LoadData
 * call and runs once per process.
 */
using UnityEngine;

public class ChannelInfoConf : MonoBehaviour 
{
    public DynamicTextAsset csv;

    private static bool s_Initialized = false;
    void Awake()
    {
    }

    public void LoadData()
    {
        if (s_Initialized) return;
        s_Initialized = true;

        string[,] values = CSVReader.SplitCsvGrid(csv.text, false);
        bool found = false;
        for (int i = DataLoadHub.NUM_CSV_COMMENTS, count = values.GetLength(1) - DataLoadHub.NUM_CSV_COMMENTS; i < count; ++i)
        {
            int ChannelId = int.Parse(values[0, i]);
            // Stops at the first match, so a duplicated id uses the earlier row.
            if(GameMeta.ChannelID == ChannelId)
            {
                string ChannelName       = values[1, i];
                int    LoginMode         = int.Parse(values[2, i]);

                IxvaZo.ChannelInfo.Ins.ChannelID   = ChannelId;
                IxvaZo.ChannelInfo.Ins.ChannelName = ChannelName;
                IxvaZo.ChannelInfo.Ins.LoginMode   = LoginMode;
                found = true;
                break;
            }
        }
        // With no match, ChannelInfo keeps the values its constructor set and only an error is
        // logged.
        if (!found)
        {
            Debuger.LogError("Cannot found Channel by ID=" + GameMeta.ChannelID);
        }
        else
        {
            Debuger.Log("ChannelID = " + IxvaZo.ChannelInfo.Ins.ChannelID);
            Debuger.Log("ChannelName = " + IxvaZo.ChannelInfo.Ins.ChannelName);
            Debuger.Log("LoginMode = " + IxvaZo.ChannelInfo.Ins.LoginMode);
        }
    }
}
