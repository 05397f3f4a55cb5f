/*
 * On an application pause it stores the server timestamp. On resume it measures the seconds spent
 * in the background and, past m_MaxDurationInHome, shows a message whose button runs
 * PageManager.ReLogin. Every pause and resume is logged both locally and to the network error log.
 */
using UnityEngine;
using IxvaZo;

public class PageReloadCheck : MonoBehaviour {
    
    #region
    public string m_showText;
    public string m_AccountChangeText;
    /// <summary>
    /// 进入后台最大时间（秒）
    /// 超过这个时间则认为是超时
    /// </summary>
    public int m_MaxDurationInHome = 30;
    /// <summary>
    /// -1 means no pause has been recorded; only positive values are measured on resume.
    /// </summary>
    int _homeKeyStartTime = -1;
    void OnApplicationPause(bool pause)
    {
        appDidEnterBackGround(pause);
        string log = "###PageReloadCheck OnApplicationPause " + pause;
        Debuger.Log(log);
        ErrorLogger.Instance.LogNet(log);
    }
    void Update()
    {

    }
    /// <summary>
    /// 游戏进/退入后台时处理方法
    /// </summary>
    public void appDidEnterBackGround(bool isEnter)
    {
        if (isEnter)// 进
        {
            _homeKeyStartTime = QsTimeUtil.ServerTimeStamp;
        }
        else
        {
            int endTime = QsTimeUtil.ServerTimeStamp;
            if (_homeKeyStartTime > 0)
            {
                // Example: paused at 1000 and resumed at 1045 gives 45 seconds, over the default
                // 30, so the relogin message shows.
                int during = endTime - _homeKeyStartTime;
                if (during > m_MaxDurationInHome)
                {
					MessageboxManage.Instance.ShowOK(m_showText, new EventDelegate(ReLogin), MessageBox.TitleMode.Notice);
                }
                string log = "###PageReloadCheck in background time = " + during + "  Max=" + m_MaxDurationInHome + "   startTime = " + _homeKeyStartTime + "  endTime = " + endTime;
                Debuger.Log(log);
                ErrorLogger.Instance.LogNet(log);
            }
            // Cleared so a later resume with no matching pause is not measured.
            _homeKeyStartTime = -1;
        }
    }
    #endregion
    #region
    public void ReLogin()
    {
        PageManager.ReLogin();
    }
    #endregion
}
