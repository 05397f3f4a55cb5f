/*
 * Writes error, network and raw socket logs to files under the persistent data path, and sends
 * each error entry that gets written to the server when a player is logged in. Initialized must
 * run before Log, because it caches the path and creates the repeat table. Log keys each entry by
 * the first 256 stack-trace characters plus the description, and writes at most three copies per
 * key. The net and socket logs are written only in dev mode. All file writes happen under a lock
 * on the instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System;

public class ErrorLogger
{
	static readonly ErrorLogger m_Inst = new ErrorLogger ();

	public static ErrorLogger Instance 
	{
		get { return m_Inst; }
	}

	public void Initialized()
	{
		// The null check makes later calls do nothing, so stale files are purged only once per
		// run, at first initialization.
		if (m_History == null) 
		{
			persistentDataPath = Application.persistentDataPath;

			m_History = new Dictionary<string, Counter>();

			string[] fileNames = {FileNameSocketLog,FileNameErrorLog,FileNameNetLog}; 

			for (int i = 0; i < fileNames.Length; ++i) {
				string file = persistentDataPath + "/" + fileNames[i];
				// Each of the three log files is removed only if it exists and was created over a
				// day ago. Otherwise new entries keep appending to it.
				if (File.Exists (file) && CheckFileOutDated (file)) {
					File.Delete (file);
				}
			}
		}
	}

	// 检查文件，至少(1天)
	bool CheckFileOutDated(string file)
	{
		var creationTime = File.GetCreationTimeUtc(file);
		var intervalHours = (DateTime.UtcNow - creationTime).TotalHours;

		// Example: a file created 25 hours ago gives 25.0 > 24.0 and is deleted, while one created
		// exactly 24 hours ago is kept.
		if (intervalHours > 24.0)
			return true;

		return false;
	}

	/// <summary>
	/// Puts the device's local time and the server time from QsTimeUtil side by side, so log lines
	/// can be matched against server records.
	/// </summary>
	public static string GetTimeString()
	{
		string timestring = "LocalTime: ";
		timestring += System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToLongTimeString ();
		// 可以与Server对比
		System.DateTime st = QsTimeUtil.StampToServerDate (QsTimeUtil.ServerTimeStamp);
		timestring += " ServerTime: " + st.ToShortDateString() + " " + st.ToLongTimeString ();

		return timestring;
	}

	public enum LogNetType
	{
		Send,
		Recv
	}

	public void Log(LogType type, string stacktrace, string desc)
	{
		// The lock serializes access to the history table and file appends from several threads; the
		// upload goes after it, since the socket thread logs while it holds the socket's lock.
		string logged = null;
		lock (this) {
			// Truncating the stack trace to 256 characters means two traces that differ only after
			// that point, with the same description, share one counter.
			string key = stacktrace.Substring (0, Mathf.Min (256, stacktrace.Length)) + desc;
			if (m_History.ContainsKey (key)) {
				Counter ct = m_History [key];
				// After the third write the count stays at 3, so every later repeat of the same
				// key is dropped from both the file and the upload.
				if (ct.count < 3) {
					ct.count++;
					logged = DoLog(type,stacktrace,desc);
				}
			} else {
				Counter ct = new Counter ();
				ct.count = 1;
				m_History.Add (key, ct);
				logged = DoLog(type,stacktrace,desc);
			}
		}
		if (logged != null) Upload(logged);
	}


	#region 带有内部Net的方法

	public void LogNet(string msg)
	{
		if (!RuntimeGlobalVariables.IsDevModeEnable) {
			return;
		}

		lock (this) 
		{
			string file = persistentDataPath + "/" + FileNameNetLog;
			string ts = GetTimeString ();
			// Each net entry is a single tab-separated line: the time string, then the message,
			// ended with CRLF.
			string logmsg = ts +"\t"+  msg +"\r\n";
			File.AppendAllText(file,logmsg);
		}
	}

	public void LogSocket(LogNetType type, byte[] data,int length)
	{
		if (!RuntimeGlobalVariables.IsDevModeEnable) {
			return;
		}

		lock (this) 
		{
			string file = persistentDataPath + "/" + FileNameSocketLog;

			// FileMode.Append creates the file if it is missing. Each record is a CRLF, the
			// direction and the time as UTF-8 text, then the first length bytes of data written
			// raw.
			FileStream f = new FileStream (file, FileMode.Append);

			string ts = GetTimeString ();
			string logmsg = "\r\n" + type.ToString() +"\t"+  ts +"\t";
			var msg = Encoding.UTF8.GetBytes (logmsg);
			f.Seek (0, SeekOrigin.End);
			f.Write (msg, 0, msg.Length);
			f.Write (data, 0, length);
			f.Close ();
		}
	}



	/// <summary>
	/// Holds the number of times one key has been written; a class, so the dictionary entry can be
	/// changed in place.
	/// </summary>
	private class Counter
	{
		public int count;
	
	
	}

	private string DoLog(LogType type, string stacktrace, string desc)
	{

		string file = persistentDataPath + "/" + FileNameErrorLog;
		string ts = GetTimeString ();
		string s = type.ToString () + "\t" + ts;
		// Each error line records type, times, Unity frame number, description and stack trace,
		// separated by tabs.
		s += "\t" + Time.frameCount.ToString ();
		s += "\t" + desc + "\t" + stacktrace + "\r\n";
		File.AppendAllText(file, s);
		return s;
	}

	private void Upload(string s)
	{
		// When no player is logged in the entry stays only in the local file; nothing is queued
		// for later.
		if (IxvaZo.Player.Ins.IsLoggedIn) {
			var req = new ReqRolePack.ReqUploadErrorLog ();
			req.playerID = IxvaZo.Player.Ins.PlayerID;
			req.deviceID = IxvaZo.Player.Ins.DeviceID;
			req.version = GameMeta.Version;
			req.errLog = s;
			NetManager.Instance ().SendPack (req);
		}
	}

	private Dictionary<string, Counter> m_History;

	private string persistentDataPath;

	private string FileNameNetLog="net.log";

	private string FileNameSocketLog="socket.log";

	private string FileNameErrorLog ="error.log";

	#endregion



}
