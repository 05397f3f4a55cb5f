/*
 * Runs the startup resource check as a state machine held in the static process field, which the
 * loading screen reads every frame. Start loads the channel config, then asks the version server
 * over HTTP. On a usable reply it reads the encrypted version file bundled in streaming assets and
 * compares it with the copy in persistent data. If the bundled file is newer or the local one is
 * missing, each bundled zip is copied out on a worker thread and a CopyDefaultAsset thread is
 * started; otherwise the downloader components are added at once. Update moves on from
 * CopyingLocal to the file check and reports End through onFinish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using Newtonsoft.Json;
using System.Threading;
using System.Text;

public class GHVersionUpdate : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDisable, so Self is null before this component wakes and after
    /// it is disabled.
    /// </summary>
    private static GHVersionUpdate m_self = null;
    private VersionBuilder bundleVersion;
    internal string streamingAssetsPath = string.Empty;
    internal string directoryPath = string.Empty;
    internal string bundleVersionFilePath = string.Empty;
    internal string dataPath = string.Empty;

    private static Process m_process;

    public static float percent = 0f;
    /// <summary>
    /// 是否强制退出Check流程
    /// </summary>
    public static bool m_ForceToQuit = false;
    /// <summary>
    /// Holds new_ver from the last server reply that reached ReadVersionFileFromApk; it stays 0
    /// until then.
    /// </summary>
    public static int currentValidateVersionNumber = 0;

    public static GHVersionUpdate Self
    {
        get
        {
            return m_self;
        }
    }

    public delegate void Finish(bool isPass);

    public Finish onFinish;
    /// <summary>
    /// 检查内容流程状态
    /// </summary>
    public enum Process
    {
        /// <summary>
        /// Each value indexes GHVersionUpdateCtrl.tips, which has nine entries, so adding or
        /// reordering a member needs the same change there.
        /// </summary>
        None,
        Error,
        CheckLocalVersionExist,
        CopyingLocal,
        CompareServerVersion,
        Updating
        , Unziping
        , End
        , Network_Error       
    }

    public static Process process
    {
        get { return GHVersionUpdate.m_process; }
        set { GHVersionUpdate.m_process = value; }
    }

    void Awake()
    {
        m_self = this;
        this.directoryPath = AssetHelper.persistentDataPath + AssetHelper.DirectorySeparatorChar;
        this.streamingAssetsPath = Application.streamingAssetsPath + AssetHelper.DirectorySeparatorChar;
        // Local version file under persistent data, made from version plus the build-target prefix
        // plus .txt; it is compared with the bundled copy to decide whether to re-extract.
        bundleVersionFilePath = this.directoryPath + "version" + AssetHelper.GetBuildTargetPathPrefix() + ".txt";
        dataPath = Application.dataPath;
    }


    void OnDestroy()
    {
        // Tells running coroutines to give up once their pending WWW load completes, because the
        // loaders check this flag right after their request.
        m_ForceToQuit = true;
    }

    // Use this for initialization
    void Start()
    {
        vp_Timer.SetupTheMainObject();
    
        // The server check starts only after the channel config has loaded, because the request
        // sends its version number and channel type.
        StartCoroutine( SystemConfig.Instance.LoadChannel(OnReadVersionNumberOK));
    }
    void OnReadVersionNumberOK()
    {
        CheckIfNeedUpdate( OnGetVersionResult);
    }
    // Update is called once per frame
    void Update()
    {
        // End fires onFinish(true), and disabling the component stops later Update calls from
        // firing it again.
        if ( process == Process.End)
        {
            if (this.onFinish != null)
            {
                this.onFinish(true);
            }
            this.enabled = false;
        }
        // CopyingLocal is taken as the signal that extraction finished; switching to
        // CompareServerVersion first makes StartCheckFiles run once.
        if ( process == Process.CopyingLocal)
        {
            process = Process.CompareServerVersion;
            StartCheckFiles( );
        }
        
    }
    void OnDisable()
    {
        m_ForceToQuit = true;
        m_self = null;
    }

    IEnumerator IELoadStreammingAssetsVersionFile(string verFilePath)
    {
        WWW data = new WWW(verFilePath);
        yield return data;
        // A forced quit also lands in the error branch, so the state becomes Error even when the
        // network did not fail.
        if (string.IsNullOrEmpty(data.error) && !m_ForceToQuit)
        {
            string content = data.text;
            // The bundled file is RC2-encrypted JSON, so it must be decrypted before it is
            // deserialised.
            content = EncryptHelper.DecryptRC2(content);
            bundleVersion = JsonConvert.DeserializeObject<VersionBuilder>(content);
            //替换了apk新版version2.txt后，利用这两个文件进行比较，如果apk version2.txt高则先进行文件拷贝
            if (File.Exists(this.bundleVersionFilePath))
            {
                VersionBuilder curV  = VersionBuilder.LoadPackageVersion(this.bundleVersionFilePath, true);
                // Re-extraction runs when the local file fails to load or holds a lower version,
                // e.g. local 27 against bundled 28; an equal or higher version goes straight to
                // file checking.
                if (curV == null || curV.version < this.bundleVersion.version)
                {
                    StartCoroutine(IEUnzipDefaultFiles(this.bundleVersion));
                }
                else
                {
                    StartCheckFiles();
                }
            }
            else
            {
                StartCoroutine(IEUnzipDefaultFiles(this.bundleVersion));
            }
        }
        else
        {
            ATrace.Log("www error:" + data.error + "\nforceQuit = ");
            process = Process.Error;
        }
    }


    // read version.txt from /assets/version.txt
    private void ReadVersionFileFromApk()
    {
        process = Process.CheckLocalVersionExist;
        // Loaded through WWW because on Android the streaming assets folder lives inside the
        // package, where File cannot read it.
        string localPath = Application.streamingAssetsPath + "/version" + AssetHelper.GetBuildTargetPathPrefix() + ".txt";
        ATrace.Log("------Running Checking LocalFiles in APK------\n" + localPath);
        StartCoroutine(this.IELoadStreammingAssetsVersionFile(localPath));
    }

    private void StartCheckFiles()
    {
        // These components take over the downloader and file-version checks; calling this twice
        // would add duplicate components.
        gameObject.AddComponent<GHDownloader>();
        gameObject.AddComponent<GHVersionFile>();
    }
	
    //检查写到手机里的version2.txt存不存在，更新的时候会替换
    private VersionBuilder CheckLocalVersionFileExistOrNeedReplaceFromAPK()
	{
		// Returns the loaded local version, or null when the file is missing or fails to load.
		if( File.Exists( this.bundleVersionFilePath ))
		{
			VersionBuilder curV  = VersionBuilder.LoadPackageVersion( this.bundleVersionFilePath, true );
			if( curV == null )
			{
                return null;
			}
            else
            {
                return curV;
            }
        }
        else
        {
            return null;
        }
    }

     IEnumerator IEUnzipDefaultFiles( VersionBuilder vb )
     {

         ATrace.Log("IEUnzipDefaultFiles.");
        bool t_can_continue = true;
        foreach (VersionBuilder.Package p in vb.allPackages)
        {
            // Packages flagged isWWW are skipped; only the others are read from streaming assets.
            if (p.isWWW) { continue; }
            // The zip name is type followed by platform, e.g. type ui and platform android give
            // uiandroid.zip.
            string t_path = streamingAssetsPath + p.type + p.platform + ".zip";
            WWW zip = new WWW( t_path );
            yield return zip;
            if (string.IsNullOrEmpty(zip.error) && !m_ForceToQuit)
            {
                CopyFileFromByte cff = CopyFileFromByte.create( zip.bytes , directoryPath + "temp" ,p.type+p.platform+".zip" );
                // Writing the bytes runs on a worker thread so frames keep rendering; the
                // coroutine polls isEnd each frame instead of joining the thread.
                ThreadStart ts = new ThreadStart( cff.Running );
                Thread th = new Thread( ts );
                th.Start();
                while( !cff.isEnd )
                {
                    yield return null;
                }
                if( !string.IsNullOrEmpty( cff.exception ) )
                {
                    ATrace.LogError( "CopyFileFromByte error:" + cff.exception );
                    process = Process.Error;
                    t_can_continue = false;
                    break;
                }
                // Releasing the WWW and unloading unused assets between packages keeps several zip
                // buffers from being held at once.
                zip.Dispose();
                zip = null;
                Resources.UnloadUnusedAssets();
            }
            else
            {
                ATrace.LogError("www error:" + zip.error + "\nforceQuit = ");
                process = Process.Error;
                t_can_continue = false;
                break;
            }
        }

        // The CopyDefaultAsset thread starts only if every zip was copied without error; on
        // failure the state is left at Error.
        if (t_can_continue)
        {
            yield return null;
            
            process = Process.CheckLocalVersionExist;
            CopyDefaultAsset asset = CopyDefaultAsset.create( vb , this.streamingAssetsPath ,
               this.directoryPath , this.bundleVersionFilePath,this.dataPath);

            ThreadStart threadStart = new ThreadStart(asset.Running);
            Thread thread = new Thread(threadStart);
            thread.Start();
        }
        System.GC.Collect( );
        yield return 0;
    }

    IEnumerator DelayRetryLoadServerFile()
    {
        // Waits one second, then resends; process is reset to None only after the new request is
        // issued, so the error tip stays visible during the wait.
        yield return new WaitForSeconds(1);
        OnReadVersionNumberOK();
        process = Process.None;
    }

    void OnGetVersionResult(ServerVersionResult ret )
    {
        if( ret.force_upgrade != 0 )
        {
        }
        else
        {
            // Each -1 reply schedules another attempt one second later, and this code sets no
            // limit on attempts.
            if (ret.ret == -1)
            {
                process = Process.Error;
                StartCoroutine( DelayRetryLoadServerFile() );
            }
            else
            {
                currentValidateVersionNumber = ret.new_ver;
                ReadVersionFileFromApk();
            }
        }
    }


    public static void CheckIfNeedUpdate( Action<ServerVersionResult> callback )
    {
        vp_Timer.Handle handle = new vp_Timer.Handle();

        // Fallback timer: if no reply arrives within 15 seconds, the request is stopped and the
        // callback gets a default-constructed result. A reply cancels this timer first.
        vp_Timer.In(15, () =>
        {
            ATrace.LogError("CheckIfNeedUpdate Require error.");
            GHNetwork.httpStop(Constants._SERVER_VERSION_CHECK_URL);
            callback(new ServerVersionResult());
        }, handle);
        
        // The id is cast to uint for the query, so a negative stored value such as -1 is sent as
        // 4294967295.
        uint id = (uint)SystemConfig.GetGUID();
        int channelType = SystemConfig.Instance.channelType;
        GHNetwork.HttpRequest(Constants._SERVER_VERSION_CHECK_URL,
            string.Format("platform={0}&ver={1}&guid={2}&channel={3}", 
                Constants._SERVER_VERSION_PLATFORM, 
                SystemConfig.Instance.VersionNumber, 
                id, channelType),
            delegate(byte[] content, Http.HttpState state)
            {
                handle.Cancel();
                // Any state other than download-finished counts as failure and passes a
                // default-constructed result.
                if (state != Http.HttpState.E_HTTP_STATE_DOWNLOAD_FINISHED)
                {
                    callback(new ServerVersionResult());
                    return;
                }
                string vesInfo = System.Text.Encoding.UTF8.GetString(content);
                Debuger.Log("check server version return content = " + 
                    content.Length + "\n" + vesInfo);
                ServerVersionResult ret = JsonConvert.DeserializeObject<ServerVersionResult>(vesInfo);
                callback(ret);
            });
        
    }
}
