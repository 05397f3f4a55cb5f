/*
 * Parses the attached config text once per process in Awake. It copies the value from each of the
 * first nine non-empty lines into the GameMeta statics in a fixed order, then lets a
 * ChannelInfoConf on the same object load its data. Ins always points at the latest instance to
 * awake, even when parsing is skipped.
 */
using UnityEngine;

public class GameMetaConf : MonoBehaviour
{
    public TextAsset m_ConfigFile;

    public static GameMetaConf Ins = null;

    private static bool _Init = false;

    private void Initialize()
    {
        if (_Init)
        {
            return;
        }

        // Blank lines are dropped, so line indexes count only non-empty lines, and CRLF, CR and LF
        // endings all split correctly.
        string[] eachLine = m_ConfigFile.text.Split(new string[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        string[] eachElementPerLine = null;
        char[] charArrSplit = new char[] { ' ' };

        // Each line is read as key then value, and only the second space-separated token is kept.
        // So "Version 1.2" gives "1.2", and a value containing spaces is cut at the first space.
        eachElementPerLine = eachLine[0].Split(charArrSplit, System.StringSplitOptions.RemoveEmptyEntries);
        GameMeta.Version = eachElementPerLine[1].Trim();

        eachElementPerLine = eachLine[1].Split(charArrSplit, System.StringSplitOptions.RemoveEmptyEntries);
        GameMeta.BundleServer = eachElementPerLine[1].Trim();

        eachElementPerLine = eachLine[2].Split(charArrSplit, System.StringSplitOptions.RemoveEmptyEntries);
        GameMeta.HttpLogServer = eachElementPerLine[1].Trim();

        eachElementPerLine = eachLine[3].Split(charArrSplit, System.StringSplitOptions.RemoveEmptyEntries);
        GameMeta.DataEyeAppID = eachElementPerLine[1].Trim();

        eachElementPerLine = eachLine[4].Split(charArrSplit, System.StringSplitOptions.RemoveEmptyEntries);
        GameMeta.ServerName = eachElementPerLine[1].Trim();

        eachElementPerLine = eachLine[5].Split(charArrSplit, System.StringSplitOptions.RemoveEmptyEntries);
        GameMeta.ChannelID = int.Parse(eachElementPerLine[1].Trim());

        eachElementPerLine = eachLine[6].Split(charArrSplit, System.StringSplitOptions.RemoveEmptyEntries);
        GameMeta.TestinAppID = eachElementPerLine[1].Trim();

        eachElementPerLine = eachLine[7].Split(charArrSplit, System.StringSplitOptions.RemoveEmptyEntries);
        GameMeta.SplitBundleServer = eachElementPerLine[1].Trim();

        eachElementPerLine = eachLine[8].Split(charArrSplit, System.StringSplitOptions.RemoveEmptyEntries);
        GameMeta.SplitBundleMD5 = eachElementPerLine[1].Trim();

        if (Application.isEditor)
        {
        }

        var channelInfo = gameObject.GetComponent<ChannelInfoConf>();
        if (channelInfo)
        {
            channelInfo.LoadData();
        }

        // Set last, so a parse failure above leaves it false and the next Awake tries again.
        _Init = true;
    }

    void Awake()
    {
        Ins = this;
        Initialize();
    }

}
