/*
 * Downloads the split-bundle archive, then LZMA-decompresses it into the split-bundle path.
 * Pressing Download asks ChannelSDKManage for free device space. The answer comes back to
 * GetAvailableSize, registered in Awake, which starts the DoDownload coroutine if there is room.
 * DoDownload reads WWW progress, writes the data to a temp file, decompresses it and deletes the
 * temp file. m_Downloading and m_DownloadComplete choose the visible buttons in ResetButtons and
 * whether Cancel asks first.
 */
using UnityEngine;
using System.Collections;
using SevenZip;
using System.IO;
using IxvaZo;

public class DownloadSplitBundlesPage : BasePage
{
    public static DownloadSplitBundlesPage Ins;

    public UILabel m_LabelSize;
    public UILabel m_LabelProgressInfo;
    public GameObject m_ButtonDownload;
    public GameObject m_ButtonCancel;
    public GameObject m_ButtonComplete;
    public string m_DecompressingTips;

    /// <summary>
    /// Set true when a download starts; cleared by an error, by the end of decompression, or by
    /// DoCancel, which also ends the progress loop.
    /// </summary>
    private bool m_Downloading;
    private bool m_DownloadComplete;
    /// <summary>
    /// Expected size in bytes, read from the info file, used to turn WWW progress into MB.
    /// </summary>
    private int m_DownloadSize;
    private Coroutine m_DownloadCoroutine;
    private WWW m_WWW;

    public override void Awake ()
    {
        base.Awake();

        Ins = this;

        // Registered once, so every GetDevAvailableSize result arrives at GetAvailableSize.
        ChannelSDKManage.Instance.SetDevAvailableSizeCallback(GetAvailableSize);
    }

    public override void OnEnter(PageEvent p)
    {
        base.OnEnter(p);
        
        m_DownloadSize = GetDownloadSize();
        // Bytes to MB with one decimal: 52,428,800 shows "50.0MB".
        m_LabelSize.text = string.Format("{0:N1}MB", m_DownloadSize / (1024 * 1024f));
        
        ResetButtons();
    }

    public void GetAvailableSize(long availableSize)
    {
        // Closes the waiting block that OnButtonDownload opened.
        m_PageManager.HideWaitingBlock();

        // Integer division truncates to whole MB.
        long downloadSize = GetDownloadSize() / (1024 * 1024);

        // availableSize is divided by 1024 and compared with MB, so it is read as KB. The rule
        // needs six times the download plus 100 MB. For a 50 MB download it needs 400 MB, and
        // availableSize 409,600 gives 400, which passes.
        long availSize = availableSize / 1024;

        if(availSize < downloadSize * 6 + 100){
            MessageboxManage.Instance.ShowOK("Download failed. Insufficient Memory.", null, MessageBox.TitleMode.Notice);
        }
        else{
            m_Downloading = true;
            m_DownloadComplete = false;
            m_DownloadCoroutine = StartCoroutine(DoDownload());
        }
    }

    public void OnButtonDownload()
    {
        // Presses during a running download are ignored.
        if (!m_Downloading)
        {
            m_PageManager.ShowWaitingBlock();

            ChannelSDKManage.Instance.GetDevAvailableSize();
        }
    }

    public void OnButtonCancel()
    {
        // With nothing running, or a finished download, the page closes directly. A download in
        // progress is confirmed first, and Yes calls DoCancel.
        if (!m_Downloading || m_DownloadComplete)
        {
            DoCancel();
        }
        else
        {
            MessageboxManage.Instance.ShowYesNo("Are you sure to cancel the download?",
                                              "Yes",
                                              "No",
                                              new EventDelegate(DoCancel),
                                              MessageBox.TitleMode.Notice);
        }
    }

    /// <summary>
    /// Returns true when there is no info file. When the info file exists, it returns true only if
    /// the bundles file exists too.
    /// </summary>
    public static bool CheckSplitBundlesFileExists()
    {
        Debug.Log("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~path: " + IndirectReference.GetSplitBundlesFileInfoPath());
        if (File.Exists(IndirectReference.GetSplitBundlesFileInfoPath()))
        {
            Debug.Log("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~22: " + IndirectReference.GetSplitBundlesFileInfoPath());
            return File.Exists(IndirectReference.GetSplitBundlesFilePath());
        }
        Debug.Log("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~33");
        return true;
    }

    /// <summary>
    /// The info file is tab-separated, and its second field is the size in bytes; a second field of
    /// 52428800 returns 52428800. A missing file or fewer than two fields gives 0, and a
    /// non-numeric field makes int.Parse throw.
    /// </summary>
    public static int GetDownloadSize()
    {
        string path = IndirectReference.GetSplitBundlesFileInfoPath();
        if (File.Exists(path))
        {
            var texts = File.ReadAllText(path).Split(new char[]{'\t'}, System.StringSplitOptions.RemoveEmptyEntries);
            if (texts.Length >= 2)
            {
                return int.Parse(texts[1]);
            }       
        }
        return 0;
    }

    IEnumerator DoDownload()
    {
        ResetButtons();

        // The path holds server, platform name, channel id and the MD5 folder, so a new MD5
        // fetches from a new location.
        var url = GameMeta.SplitBundleServer + "/" + Utilities.GetRuntimePlatformName() + "/" + ChannelInfo.Ins.ChannelID + "/SplitBundles/" + GameMeta.SplitBundleMD5 + "/SplitBundles.data";
        Debuger.Log("Download split bundles " + url);
        m_WWW = new WWW(url);

        // Polls every 0.2 s until WWW finishes or DoCancel clears m_Downloading.
        while (!m_WWW.isDone && m_Downloading)
        {
            float progress = m_WWW.progress;
            // An estimate from the progress fraction: 0.5 of 52,428,800 bytes shows
            // "50.0%(25.0MB)".
            float bytesDownloaded = progress * m_DownloadSize;
            m_LabelProgressInfo.text = string.Format("Downloading...{0:N1}%({1:N1}MB)", 100 * progress, bytesDownloaded / (1024 * 1024f));

            yield return new WaitForSeconds(0.2f);
        }

        // Checked before m_Downloading, so a failed request resets the page and shows a retry
        // message.
        if (!string.IsNullOrEmpty(m_WWW.error))
        {
            m_LabelProgressInfo.text = m_WWW.error;
            Debuger.Log("Download split bundles error " + m_WWW.error);
            m_Downloading = false;
            m_WWW.Dispose();
            ResetButtons();
            MessageboxManage.Instance.ShowOK("Download Failed, Try again please.", new EventDelegate(), MessageBox.TitleMode.Notice);
            yield break;
        }

        if (m_Downloading)
        {
            m_LabelProgressInfo.text = m_DecompressingTips;
            m_ButtonCancel.gameObject.SetActive(false);//To prevent downloading interruptions
            // Yields a frame so the decompressing label appears before the blocking file work.
            yield return null;

            string tmpPath = Application.temporaryCachePath + "/SplitBundles.data";
            // The WWW is disposed and the GC run right after writing, to free the downloaded bytes
            // before decompression.
            File.WriteAllBytes(tmpPath, m_WWW.bytes);
            m_WWW.Dispose();

            System.GC.Collect();
            yield return null;

            // Decompress Lzma
            var outFilePath = IndirectReference.GetSplitBundlesFilePath();
            // Both streams are opened before the try and closed in either branch.
            var infs = new FileStream(tmpPath, FileMode.Open);
            var outfs = new FileStream(outFilePath, FileMode.Create);
            try
            {
                Helper.DecompressFileLZMA(infs, outfs);

                m_LabelProgressInfo.text = "Done!";
                m_DownloadComplete = true;
                infs.Close();
                outfs.Close();
            }
            catch (System.Exception ex)
            {
                m_DownloadComplete = false;
                infs.Close();
                outfs.Close();
                // Partial output is deleted so CheckSplitBundlesFileExists will not find it.
                Utilities.DeleteFile(outFilePath);
                MessageboxManage.Instance.ShowOK("Extracting Failed.Insufficient Memory.", null, MessageBox.TitleMode.Notice);
                Debug.Log(ex.Message);
            }

            // The temp file is removed on success and on failure. Clearing m_Downloading lets
            // ResetButtons show Complete or Download again.
            Utilities.DeleteFile(tmpPath);
            m_Downloading = false;
            ResetButtons();
        }
    }

    /// <summary>
    /// Also the Yes callback of the cancel prompt. It stops the coroutine and disposes the WWW
    /// before leaving the page.
    /// </summary>
    private void DoCancel()
    {
        m_Downloading = false;
        if (m_DownloadCoroutine != null)
        {
            StopCoroutine(m_DownloadCoroutine);
        }
        if (m_WWW != null)
        {
            m_WWW.Dispose();
        }

        PageManager.GoBack(null);
    }

    private void ResetButtons()
    {
        // Complete is checked first, so it wins over the downloading state.
        if (m_DownloadComplete)
        {
            m_ButtonComplete.SetActive(true);
            m_ButtonCancel.SetActive(false);
            m_ButtonDownload.SetActive(false);
            m_LabelProgressInfo.gameObject.SetActive(true);
        }
        else if (m_Downloading)
        {
            m_ButtonComplete.SetActive(false);
            m_ButtonCancel.SetActive(true);
            m_ButtonDownload.SetActive(false);
            m_LabelProgressInfo.gameObject.SetActive(true);
        }
        else
        {
            m_ButtonComplete.SetActive(false);
            m_ButtonCancel.SetActive(false);
            m_ButtonDownload.SetActive(true);
            m_LabelProgressInfo.gameObject.SetActive(false);
        }
    }
}
