/*
 * Runs the startup check before login. If no announcement has been shown yet, it hides the lobby
 * buttons and fetches a version file from the bundle server. It applies feature flags from that
 * file, then either asks the player to open an update link or stores the main server address and
 * downloads announcements. Prepare waits until the progress label has been up for at least
 * m_MinShowTime before running m_OnSyncComplete. Any network failure shows a message box whose OK
 * reloads the current scene, which starts the whole sequence again. Separately, Update listens for
 * a double tap or F9 to run serverListPage.
 */
using UnityEngine;
using System.Collections;

public class PrepareGame : MonoBehaviour
{
    public string m_ConnectText = "正在准备游戏";
    public string m_NetworkText = "网络连接未打开，请检查网络设置！";
    public string m_VersionNotMatchText = "版本不匹配";
    public string m_CheckVersionText = "正在检查版本";
    /// <summary>
    /// Seconds of unscaled time, counted from Start, that the progress label stays up before
    /// m_OnSyncComplete may run; e.g. if announcements arrive after 0.2 s, Prepare still waits
    /// about 0.3 s more.
    /// </summary>
    public float m_MinShowTime = 0.5f;

    public EventDelegate m_OnSyncComplete;
    public AccountLobbyPage m_AccountLobbyPage;

    public UILabel m_ProgressLabel;

    /// <summary>
    /// Unscaled time when the check began; Prepare measures the minimum display time from it.
    /// </summary>
    private float m_ShowTime;
    /// <summary>
    /// Update link read from the version file, kept until OnOpenURL runs.
    /// </summary>
    private string m_OpenURL;

    void Start()
    {
        // Once announcements are displayed, the check is skipped and the lobby is told to log in
        // automatically.
        if ( !AccountLobbyPage.IsAnnouncementDisplayed )
        {
            m_AccountLobbyPage.ShowButtons( false );
            m_ProgressLabel.gameObject.SetActive( true );
            m_ProgressLabel.text = m_CheckVersionText;
            m_ShowTime = Time.unscaledTime;

            StartCoroutine( VersionCheck() );
        }
        else
        {
            m_ProgressLabel.gameObject.SetActive( false );
            m_AccountLobbyPage.SetAutoLoginFromOutside();
        }

        Debuger.Log( "Bundle Server:" + GameMeta.BundleServer );
    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// Both addresses are the bundle server, then the platform name, then the channel id, then the
    /// file path, joined by slashes.
    /// </summary>
    private string VersionCheckURI { get { return GameMeta.BundleServer + '/' + Utilities.GetRuntimePlatformName() + '/' + IxvaZo.ChannelInfo.Ins.ChannelID + "/version.txt"; } }
    private string AnnounceURI { get { return GameMeta.BundleServer + '/' + Utilities.GetRuntimePlatformName() + '/' + IxvaZo.ChannelInfo.Ins.ChannelID + "/Announcements/Root.txt"; } }

    IEnumerator VersionCheck()
    {
        // Checked before any request so an offline device gets the message box at once; its OK
        // reloads the scene.
        if ( Application.internetReachability == NetworkReachability.NotReachable )
        {
            MessageboxManage.Instance.ShowOK( m_NetworkText, new EventDelegate( OnReload ), MessageBox.TitleMode.Notice );
            yield break;
        }

        Debuger.Log( "Check versions " + VersionCheckURI );

        using ( var www = new WWW( VersionCheckURI ) )
        {
            yield return www;

            if ( !string.IsNullOrEmpty( www.error ) )
            {
                MessageboxManage.Instance.ShowOK( m_NetworkText + '\n' + www.error, new EventDelegate( OnReload ), MessageBox.TitleMode.Notice );
                yield break;
            }

            var versions = ParseContent( www.text );
            var serverVersion = versions[0];
            var localVersion = GameMeta.Version;

            // Flags apply only when there are exactly four lines; EnableLog is the one word that
            // also switches its setting off when absent, while the other words only set their
            // value and leave it untouched when absent.
            if ( versions.Length == 4 )
            {
                var tag = versions[3];
                Debuger.Log( "Check versions tag " + tag );
                if ( tag.Contains( "EnableDevMode" ) )
                {
                    RuntimeGlobalVariables.IsDevModeEnable = true;
                }

                if ( tag.Contains( "EnableExchange" ) )
                {
                    RuntimeGlobalVariables.IsExchangeEnable = true;
                }

                if (tag.Contains("EnableLog"))
                {
                    Debuger.EnableLog = true;
                }
                else
                {
                    Debuger.EnableLog = false;
                }

                if (tag.Contains("DisableFacebookShare"))
                {
                    RuntimeGlobalVariables.IsRechargeOpen = false;
                }

                if (tag.Contains("DisableRecharge"))
                {
                    RuntimeGlobalVariables.IsRechargeOpen = false;
                }
            }

            // Ordinal comparison, character by character: local "1.2" against server "1.3" gives a
            // negative result and the update prompt; an equal or greater local version goes on to
            // connect.
            var retV = string.CompareOrdinal( localVersion, serverVersion );
            if ( retV < 0 )
            {
                if ( Application.platform == RuntimePlatform.Android )
                {
                    // Confirming the prompt opens this link and then reloads the scene, so the
                    // check runs again.
                    m_OpenURL = versions[1];
                    MessageboxManage.Instance.ShowOK( m_VersionNotMatchText, new EventDelegate( OnOpenURL ), MessageBox.TitleMode.Notice );
                }
                else
                {
                    m_OpenURL = versions[1];
                    MessageboxManage.Instance.ShowOK( m_VersionNotMatchText, new EventDelegate( OnOpenURL ), MessageBox.TitleMode.Notice );
                }
            }
            else
            {
                var ipport = versions[2].Split( new char[] { ':' }, System.StringSplitOptions.RemoveEmptyEntries );
                RuntimeGlobalVariables.MainServerIP = ipport[0];
                RuntimeGlobalVariables.MainServerPort = int.Parse( ipport[1] );

                m_ProgressLabel.text = m_ConnectText;
                // Prepare runs as its own coroutine once the address is stored.
                StartCoroutine( Prepare() );
            }
        }
    }

    IEnumerator Prepare()
    {
        if ( Application.internetReachability == NetworkReachability.NotReachable )
        {
            MessageboxManage.Instance.ShowOK( m_NetworkText, new EventDelegate( OnReload ), MessageBox.TitleMode.Notice );
            yield break;
        }

        // Cleared before filling so that running the sequence again after a reload does not append
        // announcements twice.
        SysAnnouncementPage.s_Contents.Clear();

        using ( var www = new WWW( AnnounceURI ) )
        {
            yield return www;

            if ( !string.IsNullOrEmpty( www.error ) )
            {
                MessageboxManage.Instance.ShowOK( m_NetworkText + '\n' + www.error, new EventDelegate( OnReload ), MessageBox.TitleMode.Notice );
                yield break;
            }

            // Root.txt lists one announcement URL per line; each is fetched in turn, and when a
            // fetch fails its error text is stored in its place, so the list keeps one entry per
            // line.
            var announcements = ParseContent( www.text );
            foreach ( var announce in announcements )
            {
                using ( var content = new WWW( announce ) )
                {
                    yield return content;
                    SysAnnouncementPage.s_Contents.Add( string.IsNullOrEmpty( content.error ) ? content.text : content.error );
                }
            }
        }

        while ( Time.unscaledTime - m_ShowTime < m_MinShowTime )
        {
            yield return null;
        }

        if ( m_OnSyncComplete != null )
        {
            m_OnSyncComplete.Execute();
        }
    }

    public EventDelegate serverListPage;

    /// <summary>
    /// Hands a successful response's text to the server list data; an error is only logged.
    /// </summary>
    void OnHttpResult( WWW www )
    {
        if ( string.IsNullOrEmpty( www.error ) )
        {
            IxvaZo.QsServerListData.Ins.InitServerList( www.text );
        }
        else
        {
            Debuger.LogWarning( "ServerListPage: OnHttpResult() error = " + www.error );
        }
    }

    /// <summary>
    /// Tap counter and time of the last counted tap, used for double-tap detection.
    /// </summary>
    private int _touchCount = 0;
    private float lastTouchTime = 0f;

    void Update()
    {
        bool isNotify = false;
        if ( RuntimeGlobalVariables.IsShowServerListPage && Input.touchCount > 0 )
        {
            // A tap counts when touch 0 ends; more than 0.3 s since the previous tap restarts the
            // count, so two taps 0.2 s apart trigger, while taps 0.5 s apart do not.
            if ( Input.GetTouch( 0 ).phase == TouchPhase.Ended )
            {
                if ( ( Time.time - lastTouchTime ) > 0.3f )
                {
                    _touchCount = 0;
                }

                _touchCount += 1;
                lastTouchTime = Time.time;

                if ( _touchCount >= 2 )
                {
                    isNotify = true;
                    _touchCount = 0;
                }
            }
        }

        // F9 opens the server list even when IsShowServerListPage is false, since only the touch
        // path checks that flag.
        if ( isNotify || Input.GetKeyDown( KeyCode.F9 ) )
        {
            if ( serverListPage != null )
            {
                serverListPage.Execute();
            }
        }
    }

    private string[] ParseContent( string rootContent )
    {
        // Splits on CRLF or LF and drops empty lines, so a trailing newline adds no entry.
        return rootContent.Split( new string[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries );
    }

    private void OnReload()
    {
        // Reloads the current scene, which runs Start again and with it the whole check.
        Application.LoadLevel( Application.loadedLevelName );
    }

    private void OnOpenURL()
    {
        Application.OpenURL( m_OpenURL );
        OnReload();
    }
}
