/*
 * Brings downloadable asset bundles up to date before the game continues, in a coroutine that
 * StartDownload launches. It first compares the split-bundle info from the split-bundle server
 * with the local copy. It deletes the local split-bundle file when the info differs or the file's
 * MD5 no longer matches. It then fetches the bundles.txt list and loads each bundle from the cache
 * or the network, keyed by its CRC, passing two named bundles to their initializers. After a
 * minimum display time it instantiates m_Configs, hides the labels and fires m_OnSyncComplete; a
 * network error shows a message box that reloads the level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class SyncBundles : MonoBehaviour
{
    /// <summary>
    /// Parsed from one tab-separated line of bundles.txt in the order name, size, crc, md5.
    /// </summary>
    struct FileInfo
    {
        public string name;
        public int size;
        public uint crc;
        public string md5;
    }
    public string m_LoadingMessage = "正在同步配置...";
    public string m_NetworkText = "网络连接未打开，请检查网络设置！";
    public EventDelegate m_OnSyncComplete;
    public AccountLobbyPage m_AccountLobbyPage;
    public UILabel m_ProgressLabel;
    public UILabel m_SubProgressLabel;
    public GameObject m_Configs;
    /// <summary>
    /// Minimum seconds of unscaled time, counted from StartDownload, before the configs are
    /// created.
    /// </summary>
    public float m_MinShowTime = 0.5f;
    float m_ShowTime;

    public void StartDownload()
    {
        m_SubProgressLabel.gameObject.SetActive(false);
        m_ProgressLabel.text = m_LoadingMessage;
        m_ShowTime = Time.unscaledTime;
        StartCoroutine(DownloadBundles());
    }

    IEnumerator DownloadBundles()
    {
        // Checked only once at the start; later failures come through each request's error text.
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            MessageboxManage.Instance.ShowOK(m_NetworkText, new EventDelegate(OnReload), MessageBox.TitleMode.Notice);
            yield break;
        }

        // The path includes GameMeta.SplitBundleMD5, so a different expected MD5 requests a
        // different info file.
        string url = GameMeta.SplitBundleServer + "/" + Utilities.GetRuntimePlatformName() + "/" + IxvaZo.ChannelInfo.Ins.ChannelID + "/SplitBundles/" + GameMeta.SplitBundleMD5 + "/SplitBundles.txt";
        using (WWW www = new WWW(url))
        {
            yield return www;

            // 若SplitBundle服务器上的文件不完整则继续使用本地的
            if (string.IsNullOrEmpty(www.error))
            {
                var localInfo = Utilities.ReadAllText(IndirectReference.GetSplitBundlesFileInfoPath());
                var serverInfo = www.text;
                if (!serverInfo.Equals(localInfo))
                {
                    // 若服务器和本地文件信息不同，删除本地文件
                    Utilities.DeleteFile(IndirectReference.GetSplitBundlesFilePath());
                    // Saving the server text means the next run matches and takes the MD5 check
                    // below instead.
                    Utilities.WriteAllText(IndirectReference.GetSplitBundlesFileInfoPath(), serverInfo);
                }
                else if(File.Exists(IndirectReference.GetSplitBundlesFilePath()))
                {
                    // The first tab-separated field is taken as the MD5. With fewer than two
                    // fields, the local file is kept without a check.
                    string[] split = serverInfo.Split(new char[] { '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                    if(split.Length >= 2)
                    {
                        string serverMd5 = split[0];
                        string md5 = Utilities.ComputeMD5(IndirectReference.GetSplitBundlesFilePath());
                        // 若服务器和本地文件md5不同，删除本地文件
                        if(!serverMd5.Equals(md5))
                        {
                            Utilities.DeleteFile(IndirectReference.GetSplitBundlesFilePath());
                        }
                    }
                }
            }
        }

        List<FileInfo> files = new List<FileInfo>();

        url = GameMeta.BundleServer + "/" + Utilities.GetRuntimePlatformName() + "/" + IxvaZo.ChannelInfo.Ins.ChannelID + "/Bundles/bundles.txt";
        using (WWW bundles = new WWW(url))
        {
            yield return bundles;

            if(!string.IsNullOrEmpty(bundles.error))
            {
                MessageboxManage.Instance.ShowOK(m_NetworkText + "\n" + bundles.error, new EventDelegate(OnReload), MessageBox.TitleMode.Notice);
                yield break;
            }

            // A failed download of the list has already returned above, so files is filled only
            // from a successful response.
            String2FileInfoList(bundles.text, files);
        }

        foreach (FileInfo info in files)
        {
            url = GameMeta.BundleServer + "/" + Utilities.GetRuntimePlatformName() + "/" + IxvaZo.ChannelInfo.Ins.ChannelID + "/Bundles/" + info.name;
            // The CRC also serves as the cache version. Masking the top bit keeps that int
            // non-negative, so a CRC of 0x80000005 gives version 5.
            using (WWW www = WWW.LoadFromCacheOrDownload(url, (int)(info.crc & 0x7FFFFFFF), info.crc))
            {
                while (!www.isDone)
                {
                    // The sub-label appears once progress is above zero and shows the bundle name
                    // without its extension plus the percentage; progress 0.456 shows 45.6%.
                    if(www.progress > 0)
                    {
                        if(!m_SubProgressLabel.gameObject.activeSelf)
                        {
                            m_SubProgressLabel.gameObject.SetActive(true);
                        }
                        m_SubProgressLabel.text = string.Format(Path.GetFileNameWithoutExtension(info.name) + "({0:N1}%)", www.progress * 100.0f);
                    }
                    yield return null;
                }

                // Check error
                if(!string.IsNullOrEmpty(www.error))
                {
                    MessageboxManage.Instance.ShowOK(m_NetworkText + "\n" + www.error, new EventDelegate(OnReload), MessageBox.TitleMode.Notice);
                    yield break;
                }

                // Only these two names are passed to initializers; other bundles are only
                // downloaded or loaded from the cache.
                if(info.name.Equals("DynamicTextAsset.unity3d"))
                {
                    DynamicTextAsset.Initialize(www.assetBundle);
                    Debuger.Log("数值已是最新版本");
                }
                else if(info.name.Equals("UIHotUpdate.unity3d"))
                {
                    UIHotUpdateProxyPage.Initialize(www.assetBundle);
                    Debuger.Log("活动已是最新版本");
                }
            }
        }

        // Waits frame by frame until m_MinShowTime has passed since StartDownload.
        while (Time.unscaledTime - m_ShowTime < m_MinShowTime)
            yield return null;
        // Reached only after every listed bundle has loaded without an error.
        Instantiate(m_Configs);

        m_SubProgressLabel.gameObject.SetActive(false);
        m_ProgressLabel.gameObject.SetActive(false);

        if(m_OnSyncComplete != null)
        {
            m_OnSyncComplete.Execute();
        }
    }

    /// <summary>
    /// Splits on any line ending, trims each line and keeps only lines with exactly four
    /// tab-separated fields. int.Parse and uint.Parse throw when the size or CRC is not numeric.
    /// </summary>
    void String2FileInfoList(string str, List<FileInfo> list)
    {
        string[] lines = str.Split(new string[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (var line in lines)
        {
            string[] pair = line.Trim().Split('\t');
            if (pair != null && pair.Length == 4)
            {
                FileInfo info = new FileInfo();
                info.name = pair[0];
                info.size = int.Parse(pair[1]);
                info.crc = uint.Parse(pair[2]);
                info.md5 = pair[3];

                list.Add(info);
            }
        }
    }

    void OnReload()
    {
        // Reloading the current level runs the whole start-up flow again, including a new sync.
        Application.LoadLevel(Application.loadedLevelName);
    }
}
