/*
 * Downloads the listed update files one at a time on a background thread. After each success the
 * file is added to the local version, which is saved at once, so an interrupted run keeps the
 * files already fetched recorded. Once all succeed, the server version overwrites the local file,
 * its number is stored, and the process state is set to End.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class GHDownloader : MonoBehaviour
{
	private List<GHDownload.UrlInfo> t_update_url_list;
	public string bundleVersionFilePath = string.Empty;
	public int updateFinishAmount;
	private VersionBuilder localVersion;
	private VersionBuilder serverVersion;
	public int updateFilesTotalAmount
	{
		get
		{
			return this.t_update_url_list.Count;
		}
	}
	public void RunStep5(List<GHDownload.UrlInfo> lst, VersionBuilder localVersion, string localversionpath, VersionBuilder serverVersion)
	{
		this.bundleVersionFilePath = localversionpath;
		this.t_update_url_list = lst;
		this.localVersion = localVersion;
		this.serverVersion = serverVersion;
		ThreadStart start = new ThreadStart(this.ThreadRunningDownloadNewFiles);
		Thread thread = new Thread(start);
		// RunStep5 returns at once; callers follow progress through updateFinishAmount against
		// updateFilesTotalAmount.
		thread.Start();
	}
	private void ThreadRunningDownloadNewFiles()
	{
		GHVersionUpdate.process = GHVersionUpdate.Process.Updating;
		this.updateFinishAmount = 0;
		GHDownload.mStaTotalBytes = GHDownload.CalculateTotalSize(ref this.t_update_url_list);
		foreach (GHDownload.UrlInfo current in this.t_update_url_list)
		{
			if (GHVersionUpdate.m_ForceToQuit)
			{
				// Leaving early on a quit request or a failed download skips the final save, so
				// the local version file lists only the files finished so far and the process
				// never reaches End.
				return;
			}
			if (!GHDownload.DownLoadHTTPFile(current, false))
			{
				return;
			}
			this.updateFinishAmount++;
			// others holds the package first and the file version second, the order
			// CreateURLFromFileInfo puts them in.
			VersionBuilder.Package package = (VersionBuilder.Package)current.others[0];
			VersionBuilder.FileVersion fileVersion = (VersionBuilder.FileVersion)current.others[1];
			Debuger.LogWarning("UPDATE : " + fileVersion.oriFile + "  crc:" + fileVersion.crc);
			this.localVersion.AddPackageFile(package, fileVersion);
			bool flag = VersionBuilder.SavePackageVersion(this.bundleVersionFilePath, ref this.localVersion, true);
			if (!flag)
			{
				Debuger.LogError("save local version file error.");
			}
		}
		VersionBuilder.SavePackageVersion(this.bundleVersionFilePath, ref this.serverVersion, true);
		GHVersionFile.localVersionFileNumber = this.serverVersion.version;
		GHVersionUpdate.process = GHVersionUpdate.Process.End;
	}
}
