/*
 * Drives the client's network work each frame and keeps the server list.
 * QsNetOperationUpdater.Update pumps the network manager, operation manager and HTTP logger. Once
 * the player is logged in, it also runs a fixed set of refresh operations over and over: it fires
 * each one while it is unfired, and resets it when it is done, refreshing the page after a
 * success. QsServerListData is a singleton that loads the server list from JSON, caches the raw
 * text in a file, and remembers the chosen server id in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;

#region engine_entry
public class QsNetOperationUpdater : MonoBehaviour
{
    /// <summary>
    /// Optional; when null, a successful refresh simply skips the page refresh.
    /// </summary>
    public PageManager m_Pagemanager;

    /// <summary>
    /// Built once, on the first logged-in frame after the player's assets are initialized, and
    /// never cleared, so its lottery entries are the ones present at that moment.
    /// </summary>
    System.Collections.Generic.List<IxvaZo.IOperation> RefreshOps = new System.Collections.Generic.List<IxvaZo.IOperation>();
    void Update()
    {
        // These three run every frame, before the login check, so they keep working while logged
        // out.
        NetManager.Instance().Running();
        IxvaZo.QsNetOpManager.Ins.Update();
        HttpLogger.Ins.Run();

        if (!IxvaZo.Player.Ins.IsLoggedIn)
            return;

        IxvaZo.QueryDiamondUpdater.Ins.Update();

        if (RefreshOps.Count == 0 && IxvaZo.Player.Ins.Asset.Initialized)
        {
            RefreshOps.Add(new IxvaZo.KeyData.RequireKey(IxvaZo.Player.Ins.Asset.Key));
            foreach (var lot in IxvaZo.LotteryHub.Ins.AllLottery)
                RefreshOps.Add(new IxvaZo.LotteryData.RequireFreeTicket(lot));

            RefreshOps.Add(new IxvaZo.GiftDataHub.SyncData(false));
            RefreshOps.Add(new IxvaZo.QsNetOpHelper.SyncDailyData());
        }

        // Each frame handles every op in one of three ways: unfired ones are executed, done ones
        // are handled and reset, and the rest are left to finish. An op executed this frame is not
        // checked for done until a later frame.
        for (int i = 0; i < RefreshOps.Count; ++i)
        {
            var op = RefreshOps[i];
            if (op.State == IxvaZo.OpState.UnFired)
            {
                op.Execute();
            }
            else if (op.IsDone())
            {
                // Only a successful op triggers a page refresh; failed or timed-out ops are reset
                // the same way without one.
                if (op.State == IxvaZo.OpState.Success && null != m_Pagemanager)
                    m_Pagemanager.Refresh();

                op.Reset();
            }
        }
    }
    void OnApplicationQuit()
    {
        // Shuts the network manager down when the application quits.
        NetManager.Instance().Shutdown();
    }
}
#endregion

namespace IxvaZo
{
	#region ServerListConfig

    public class QsServerListData
    {
        public class ServerEntity
        {
            /// <summary>
            /// TinyJSON's Make fills these fields from the JSON keys of the same names, so renaming
            /// a field breaks the match.
            /// </summary>
            public int id;
            public int show_order;
            public string name;
            public string host;
            public int port;
            public int rolelistport;
            public int state;
            public int flag;

            //是否推荐
            public int commend;
        }

        private class HttpSeverListData
        {
            /// <summary>
            /// A ret of 0 is the only value for which the list is taken.
            /// </summary>
            public int ret;
            public string msg;
            public List<ServerEntity> list;
        }

        public ServerEntity defaultServer;
        public List<ServerEntity> serverListEntity = new List<ServerEntity>();

        /// <summary>
        /// PlayerPrefs key under which the chosen server id is stored.
        /// </summary>
        const string defaultKey = "QsServerListData.defaultKey";

        static readonly QsServerListData instance = new QsServerListData();
        public static QsServerListData Ins
        {
            get { return instance; }
        }

        /// <summary>
        /// Writes the raw text to the cache file before conversion, so even a reply with a non-zero
        /// ret is saved, while a non-zero ret keeps the previous list. The default server is the
        /// entry whose id matches the stored id, or 1 if none was stored; with no match,
        /// defaultServer keeps its previous value.
        /// </summary>
        public void InitServerList(string svrFileContent)
        {
            TinyJSON.Variant v = TinyJSON.JSON.Load(svrFileContent);
            SaveToLocal(svrFileContent);
            HttpSeverListData hsd = v.Make<HttpSeverListData>();
            if (null != hsd)
            {
                // A ret of 0 with no list sets the list to null, which the loops below and in
                // ChangeServer check for.
                if (0 == hsd.ret) serverListEntity = hsd.list;
            }

            int l = PlayerPrefs.GetInt(defaultKey, 1);
            for (int i = 0; null != serverListEntity && i < serverListEntity.Count; i++)
            {
                if (serverListEntity[i].id == l)
                {
                    defaultServer = serverListEntity[i];
                    break;
                }
            }
        }

        /// <summary>
        /// Returns true, and stores the id, only when the id is in the current list; an unknown id
        /// leaves both the stored id and defaultServer unchanged.
        /// </summary>
        public bool ChangeServer(int id)
        {
            bool b = false;

            for (int i = 0; null != serverListEntity && i < serverListEntity.Count; i++)
            {
                if (serverListEntity[i].id == id)
                {
                    PlayerPrefs.SetInt(defaultKey, id);
                    defaultServer = serverListEntity[i];
                    b = true;
                    break;
                }
            }

            return b;
        }

        void SaveToLocal(string text)
        {
            string path = Application.temporaryCachePath + "/cached_svrlist.xml";
            System.IO.File.WriteAllText(path, text);
        }

        /// <summary>
        /// Returns the cached text, or null after logging when reading fails, for example when no
        /// file has been written yet.
        /// </summary>
        string LoadFromCached()
        {
            // 读取Cached文件
            string path = Application.temporaryCachePath + "/cached_svrlist.xml";
            try
            {
                return System.IO.File.ReadAllText(path);
            }
            catch (Exception e)
            {
                Debuger.LogError(e);
                return null;
            }
        }
    }
    #endregion
}
