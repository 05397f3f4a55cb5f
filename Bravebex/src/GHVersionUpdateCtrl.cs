/*
 * Drives the update screen each frame from GHVersionUpdate's static state. The tip label shows the
 * text for the current process plus animated dots, and the bar shows percent. During the unzip and
 * download phases, the bar and detail label are taken instead from ZipBuilder and GHDownloader
 * counters. It also hooks onFinish and keeps the screen in landscape.
 */
using UnityEngine;
using System.Collections;

public class GHVersionUpdateCtrl : MonoBehaviour
{
    private string dotStr = string.Empty;

    public UILabel lb_tip;
    public UILabel lb_process;
    public UIProgressBar pb_process;

    /// <summary>
    /// 0:等待更新
    /// 1:更新出错
    /// 2:检查文件
    /// 3:文件处理
    /// 4:检查文件版本
    /// 5:下载文件
    /// 6:解压文件
    /// 7:完成
    /// 8:无法连接服务器
    /// </summary>
    private string[] tips = new string[] { "等待更新", "更新出错，请检查网络", "检查本地文件", "处理本地文件" ,
                                            "对比文件版本号","下载最新文件","解压缩（解压缩不消耗流量）","更新完成",
												"无法连接服务器，请检查网络"};



    void Start()
    {
        // Subscribes only if GHVersionUpdate has already woken; otherwise this screen never hooks
        // onFinish.
        if (GHVersionUpdate.Self != null)
        {
            GHVersionUpdate.Self.onFinish += OnFinish;
        }
        StartCoroutine(DotString());

        // AutoRotation with both portrait options off lets the device turn only between the two
        // landscape orientations.
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
    }

    void OnDisable()
    {
        if (GHVersionUpdate.Self != null)
        {
            GHVersionUpdate.Self.onFinish -= OnFinish;
        }
    }

    void Update()
    {
        OnGUIInuput();

        // Indexes tips by the process enum value, so Network_Error (8) maps to the last entry; the
        // array must stay in enum order.
        lb_tip.text = tips[(int)GHVersionUpdate.process] + dotStr;
        pb_process.value = GHVersionUpdate.percent;
        if (GHVersionUpdate.process == GHVersionUpdate.Process.Unziping)
        {
            // The detail label stays blank until some bytes have been decompressed; the early
            // return skips the download branch below.
            if( ZipBuilder.mCurrentDecompressedSize != 0 )
            {
                lb_process.text = ZipBuilder.mStaUnzipPercent +"%";
                pb_process.value = ZipBuilder.mStaUnzipPercent/100f;
            }
            else
            {
                lb_process.text = string.Empty;
            }
            return;
        }
        else
        {
            lb_process.text = string.Empty;
        }
        
        if (GHVersionUpdate.process == GHVersionUpdate.Process.Updating)
        {
            GHDownloader checker = GameObject.Find("logic").GetComponent<GHDownloader>();
            lb_tip.text = tips[(int)GHVersionUpdate.process] + "[" + checker.updateFinishAmount + "/" + checker.updateFilesTotalAmount + "]" + dotStr;
            // The bar shows files done over the total, e.g. 3 of 12 gives 0.25.
            pb_process.value = (float)checker.updateFinishAmount / (float)checker.updateFilesTotalAmount;
            string text = string.Empty;
            text += AssetHelper.CaculateMB(GHDownload.mStaAlreadyRecvedLen) + "mb/" + AssetHelper.CaculateMB(GHDownload.mStaTotalBytes) + "mb";
            // Swaps a comma decimal separator for a dot, so 1,5mb displays as 1.5mb.
            text = text.Replace(',', '.');
            lb_process.text = text;
        }
        else
        {
            lb_process.text = string.Empty;
        }
    }

    void OnFinish(bool isPass)
    {
            if (isPass)
            {
                
            }
    }

    /// <summary>
    /// Cycles the suffix through no dot, one, two and three dots, each held for half a second; the
    /// dots are built before the wait and cleared after it.
    /// </summary>
    IEnumerator DotString()
    {
        int count = 0;
        while (this.enabled)
        {
            for (int i = 0; i < count; i++)
            {
                dotStr += ".";
            }
            count++;
            yield return new WaitForSeconds(0.5f);
            if (count > 3)
            {
                count = 0;
            }
            dotStr = string.Empty;
        }
    }

    void OnGUIInuput()
    {


        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
            }
            else if (Input.GetKeyDown(KeyCode.Home))
            {

            }
        }
    }
}
