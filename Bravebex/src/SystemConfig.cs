/*
 * A lazily created singleton that holds channel settings read from an XML file in streaming
 * assets. LoadChannel is a coroutine that reads the file through WWW on Android and through File
 * elsewhere. It takes the channel type and version number from the file, sets beLoad, then invokes
 * the callback that GHVersionUpdate uses to start its server check. GetGUID produces a per-install
 * 32-bit id kept in PlayerPrefs. Boolean options are set by name through a static setter map.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

public class SystemConfig
{
    private const string VERSION_NAME = "version";
    private const string CHANNEL_NAME = "ChannelType";

    private delegate bool GetBooleanOptionFunc(SystemConfig config);
    private delegate void SetBooleanOptionFunc(SystemConfig config, bool value);

    ConfigClass m_config;
    public bool beLoad = false;

    private SystemConfig()
    {
        this.DebugLevel = 0;
        this.EnterLevelID = 0;
    }

    /// <summary>
    /// ReadBooleanOption applies only the names registered here; any other name is read and then
    /// ignored.
    /// </summary>
    static SystemConfig()
    {
        Dictionary<string, SetBooleanOptionFunc> map = new Dictionary<string, SetBooleanOptionFunc>();
        map.Add("UseKJSDK", SetUseKJSDKBooleanOption);
        map.Add("UseUCSDK", SetUseUCSDKBooleanOption);
        setMap = map;

        SystemConfig.channelFilePath = "channel.xml";
    }

    public static SystemConfig Instance
    {
        get { return Nested.Instance; }
    }

    public static string channelFilePath;
    
    string versionNumber = "0.0.0.0";
    public string VersionNumber
    {
        get
        {
            return versionNumber;
        }
    }
    
    public int DebugLevel { get; set; }

    public uint EnterLevelID { get; set; }

    public bool UseKJSDK { get; set; }
    public bool UseUCSDK { get; set; }

    public int channelType { get; set; }


    public delegate void OnReadVersionNumberOK();
    public System.Collections.IEnumerator LoadChannel( OnReadVersionNumberOK callback )
    {
        string text = string.Empty;
        XmlDocument xml = new XmlDocument();
        // Clearing the resolver stops the XML parser from fetching external entities or DTDs.
        xml.XmlResolver = null;
        string localPath = Application.streamingAssetsPath + "/" + channelFilePath;
        if( Application.platform == RuntimePlatform.Android )
        {
            // On Android the file sits inside the apk, so it is read through a jar:file URL with
            // WWW, which is polled each frame until done.
            localPath = "jar:file://" + Application.dataPath + "!/assets/" + channelFilePath;
            ATrace.Log("localPath:" + localPath);
            WWW data = new WWW(localPath);
            while (!data.isDone)
            {
                yield return null;
            }
			text = data.text;
		}
        else
        {
             text = File.ReadAllText( localPath, System.Text.Encoding.UTF8);
         }

        // An empty file skips parsing and leaves channel type 0 and the default version, yet
        // beLoad and the callback still run.
        if (text.Length > 0)
        {
            xml.LoadXml(text);
            this.m_config = new ConfigClass(xml);

            string channelStr = this.m_config.ReadConfig(CHANNEL_NAME);
            // A non-numeric channel value makes Convert.ToInt32 throw, which ends the coroutine
            // before the callback runs.
            channelType = Convert.ToInt32(channelStr);

            versionNumber = this.m_config.ReadConfig(VERSION_NAME);
        }

        beLoad = true;

        callback();
    }

    public static int GetGUID()
    {
        if (_guid == 0)
        {
            if (PlayerPrefs.HasKey("Externals.EnvironmentManager.GUID"))
            {
                _guid = PlayerPrefs.GetInt("Externals.EnvironmentManager.GUID");
            }
            else
            {
                Guid id = Guid.NewGuid();
                byte[] bytes = id.ToByteArray();
                // Packs the first four Guid bytes little-endian, e.g. 01 02 03 04 become
                // 0x04030201; the result may be negative.
                _guid = bytes[0] | bytes[1] << 8 | bytes[2] << 16 | bytes[3] << 24;
                PlayerPrefs.SetInt("Externals.EnvironmentManager.GUID", _guid);
            }
        }

        return _guid;
    }

    static private int _guid = 0;

    static IDictionary<string, SetBooleanOptionFunc> setMap;

    public void ReadBooleanOption(string name)
    {
        // Needs m_config from a LoadChannel call that parsed a non-empty file.
        bool value = this.m_config.ReadBool(name);
        SetBooleanOptionFunc func;
        if (setMap.TryGetValue(name, out func))
        {
            func(this, value);
        }

    }

    private static bool GetUseKJSDKBooleanOption(SystemConfig config)
    {
        return config.UseKJSDK;
    }

    private static void SetUseKJSDKBooleanOption(SystemConfig config, bool value)
    {
        config.UseKJSDK = value;
    }
    
        private static bool GetUseUCSDKBooleanOption(SystemConfig config)
    {
        return config.UseUCSDK;
    }

    private static void SetUseUCSDKBooleanOption(SystemConfig config, bool value)
    {
        config.UseUCSDK = value;
    }

    private class Nested
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1409:RemoveUnnecessaryCode", Justification = "ForSingleton")]
        static Nested()
        {                   
        }

        internal static readonly SystemConfig Instance = new SystemConfig();
    }
}
