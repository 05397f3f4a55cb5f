/*
 * Brings the local asset bundles up to the server's version. Start builds the paths and calls
 * RunStep1, which loads the encrypted local version file. If that version already reaches
 * GHVersionUpdate.currentValidateVersionNumber, the process ends. Otherwise the server's version
 * file is fetched, decrypted and compared. When the local version is lower, a per-file download
 * list is built and handed to the GHDownloader on the same object. Any load failure sets an error
 * state and restarts from RunStep1 after three seconds.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GHVersionFile : MonoBehaviour
{
	internal const string _platformfolder = "android/";
	internal string versionfile = string.Empty;
	public string _SERVER_VERSION_URL = "http://updates.example/android/";
	public string directoryPath = string.Empty;
	private VersionBuilder localbundleVersion;
	private VersionBuilder serverbundleVersion;
	private List<GHDownload.UrlInfo> t_update_url_list;
	public static int localVersionFileNumber = 0;
	private void Start()
	{
		// The server address gains a folder named after the required version number, so the
		// version file and the bundles are fetched from that version's folder.
		this._SERVER_VERSION_URL = "http://updates.example/android//" + GHVersionUpdate.currentValidateVersionNumber + "/";
		this.versionfile = "version" + AssetHelper.GetBuildTargetPathPrefix() + ".txt";
		this.directoryPath = AssetHelper.persistentDataPath + AssetHelper.DirectorySeparatorChar;
		this.RunStep1();
	}
	private IEnumerator IELoadStreammingVersionFile(string verFilePath)
	{
		WWW data = new WWW(verFilePath);
		yield return data;
		if (string.IsNullOrEmpty(data.error))
		{
			string s = EncryptHelper.DecryptRC2(data.text);
			this.localbundleVersion = JsonConvert.DeserializeObject<VersionBuilder>(s);
            // Checking the required number first means no network request is made when the local
            // version is already new enough.
            if (this.localbundleVersion.version >= GHVersionUpdate.currentValidateVersionNumber)
            {
                GHVersionFile.localVersionFileNumber = this.localbundleVersion.version;
                GHVersionUpdate.process = GHVersionUpdate.Process.End;
            }
            else
            {
                string url = this._SERVER_VERSION_URL + this.versionfile;
                base.StartCoroutine(this.IELoadStreammingRemoteVersionFile(url));
            }
		}
		else
		{
			Debuger.Log("www error:" + data.error + "\nforceQuit = ");
			this.OnError(1);
		}
	}
	private IEnumerator IELoadStreammingRemoteVersionFile(string url)
	{
		WWW data = new WWW(url);
		yield return data;
		if (string.IsNullOrEmpty(data.error))
		{
			string s = EncryptHelper.DecryptRC2(data.text);
			this.serverbundleVersion = JsonConvert.DeserializeObject<VersionBuilder>(s);
			string ServerBundleVersionFilePath = Application.persistentDataPath + "/Version_decrypt.txt";
			// A copy of the server version is written to persistentDataPath before comparing; the
			// last argument is false here, while the other saves pass true.
			VersionBuilder.SavePackageVersion(ServerBundleVersionFilePath, ref this.serverbundleVersion, false);
			this.CompareServer2Local();
		}
		else
		{
			Debuger.LogError("www error:" + data.error + "\nforceQuit = ");
			this.OnError(2);
		}
	}
	private void RunStep1()
	{
		string verFilePath = "file:///" + Utils.IO.GHStreamPath.GetFilePath(this.versionfile);
		Debuger.Log("------Running Checking LocalFiles------\n" + verFilePath);
		base.StartCoroutine(this.IELoadStreammingVersionFile(verFilePath));
	}
	private GHDownload.UrlInfo CreateURLFromFileInfo(VersionBuilder.FileVersion fileVersion, VersionBuilder.Package vp)
	{
		// Bundles live at directoryPath/type+platform/hash.assetbundle. others carries the package
		// and then the file version, which GHDownloader casts back in that order.
		return GHDownload.UrlInfo.create(fileVersion.hashFile + ".assetbundle", this._SERVER_VERSION_URL, this.directoryPath + vp.type + vp.platform + AssetHelper.DirectorySeparatorChar, vp.type + vp.platform, long.Parse(fileVersion.size), new object[]
		{
			vp,
			fileVersion
		});
	}
	/// <summary>
	/// Builds the download list and deletes stale local bundles as it goes. For a server package
	/// with a local package of the same type, server files that are missing locally or have another
	/// crc are queued and the old file deleted. Local files the server no longer lists are deleted.
	/// Listed local files that are absent on disk in non-isWWW packages, or whose disk CRC32
	/// differs, are queued again. A server package with no local match has all its files queued.
	/// </summary>
	private List<GHDownload.UrlInfo> CompareLocalAndServerVersions(VersionBuilder serverBP, VersionBuilder localBP)
	{
		List<GHDownload.UrlInfo> mDownloadList = new List<GHDownload.UrlInfo>();
		Action<VersionBuilder.Package, VersionBuilder.FileVersion> deleteOldVersionFile = delegate(VersionBuilder.Package localP, VersionBuilder.FileVersion localFV)
		{
			// Paths that resolve outside directoryPath are logged and skipped, so nothing outside
			// it is deleted.
			string text = this.directoryPath + localP.type + localP.platform + AssetHelper.DirectorySeparatorChar + localFV.hashFile + ".assetbundle";
			if (!this.IsInsideDirectoryPath(text))
			{
				Debuger.LogError("invalid local file path:" + text);
				return;
			}
			if (File.Exists(text))
			{
				File.Delete(text);
			}
		};
		System.Action<VersionBuilder.FileVersion, VersionBuilder.Package> addToUpdate = delegate(VersionBuilder.FileVersion fv, VersionBuilder.Package vp)
		{
			string target = this.directoryPath + vp.type + vp.platform + AssetHelper.DirectorySeparatorChar + fv.hashFile + ".assetbundle";
			if (!this.IsInsideDirectoryPath(target))
			{
				Debuger.LogError("invalid server file path:" + target);
				return;
			}
			// An entry whose mFileName matches is treated as a duplicate. For example, a file
			// queued for a crc change has its old copy deleted, so the disk check in the second
			// loop would queue it again, and this check skips it.
			for (int i = 0; i < mDownloadList.Count; i++)
			{
				if (mDownloadList[i].mFileName == fv.hashFile + ".assetbundle")
				{
					return;
				}
			}
			mDownloadList.Add(this.CreateURLFromFileInfo(fv, vp));
		};
		foreach (VersionBuilder.Package serverPackage in serverBP.allPackages)
		{
			bool flag = false;
			foreach (VersionBuilder.Package localPackage in localBP.allPackages)
			{
				// Packages are matched on type only; platform is not compared.
				if (localPackage.type == serverPackage.type)
				{
					flag = true;
					foreach (VersionBuilder.FileVersion serverFile in serverPackage.allFiles)
					{
						// Files are matched by oriFile, and crc is compared as a string.
						VersionBuilder.FileVersion localMatch = localPackage.GetFromAllFiles(serverFile.oriFile);
						if (localMatch == null || localMatch.crc != serverFile.crc)
						{
							addToUpdate.Invoke(serverFile, serverPackage);
							if (localMatch != null)
							{
								deleteOldVersionFile.Invoke(localPackage, localMatch);
							}
							else
							{
								Debuger.Log("Cnat Found Local File In Local version:" + serverFile.oriFile);
							}
						}
					}
					foreach (VersionBuilder.FileVersion localFile in localPackage.allFiles)
					{
						VersionBuilder.FileVersion serverMatch = serverPackage.GetFromAllFiles(localFile.oriFile);
						if (serverMatch == null)
						{
							deleteOldVersionFile.Invoke(localPackage, localFile);
						}
						else
						{
							string text = this.directoryPath + localPackage.type + localPackage.platform + AssetHelper.DirectorySeparatorChar + localFile.hashFile + ".assetbundle";
							if (!this.IsInsideDirectoryPath(text))
							{
								Debuger.LogError("invalid local file path:" + text);
							}
							else if (!File.Exists(text))
							{
								// Missing files of isWWW packages are not queued again.
								if (!localPackage.isWWW)
								{
										Debug.Log("some files missing , file = " + text);
										addToUpdate.Invoke(serverMatch, serverPackage);
								}
							}
							else
							{
								// The CRC32 of the file on disk is checked against the recorded
								// crc, which is parsed from its decimal string.
								uint fileCRC = CRC32.Crc32.GetFileCRC32(text);
								if (fileCRC != uint.Parse(localFile.crc))
								{
									Debuger.Log(string.Concat(new object[]
									{
										"the local crc is not right,need update.",
										localFile.oriFile,
										"\ncrc=",
										fileCRC,
										",old:",
										localFile.crc
									}));
									deleteOldVersionFile.Invoke(localPackage, localFile);
									addToUpdate.Invoke(serverMatch, serverPackage);
								}
							}
						}
					}
				}
			}
			if (!flag)
			{
				for (int i = 0; i < serverPackage.allFiles.Count; i++)
				{
					VersionBuilder.FileVersion fileVersion = serverPackage.allFiles[i];
					addToUpdate.Invoke(fileVersion, serverPackage);
				}
			}
		}
		return mDownloadList;
	}
	private void CompareServer2Local()
	{
		if (this.localbundleVersion != null && this.serverbundleVersion != null)
		{
			// An equal version also ends here, without any file comparison.
			if (this.localbundleVersion.version >= this.serverbundleVersion.version)
			{
				GHVersionFile.localVersionFileNumber = this.localbundleVersion.version;
				GHVersionUpdate.process = GHVersionUpdate.Process.End;
			}
			else
			{
				this.t_update_url_list = this.CompareLocalAndServerVersions(this.serverbundleVersion, this.localbundleVersion);
				this.BeginDownloadFiles();
			}
		}
		else
		{
			// A missing local or server version is step 3, which maps to the generic Error state.
			this.OnError(3);
		}
	}
	private bool IsInsideDirectoryPath(string path)
	{
		// A separator is appended so that a sibling folder sharing the prefix is rejected, for
		// example base "/data/a/" against "/data/ab/x".
		string basePath = Path.GetFullPath(this.directoryPath);
		if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
		{
			basePath += Path.DirectorySeparatorChar;
		}
		string fullPath = Path.GetFullPath(path);
		return fullPath.StartsWith(basePath, StringComparison.Ordinal);
	}
	private void BeginDownloadFiles()
	{
		GHDownloader component = base.GetComponent<GHDownloader>();
		// The version path given here is in persistent data, not the streaming path read by
		// RunStep1.
		component.RunStep5(this.t_update_url_list, this.localbundleVersion, this.directoryPath + this.versionfile, this.serverbundleVersion);
	}
	private void OnError(int step)
	{
		Debug.LogError("GHVersionFiles: OnError() step = " + step);
		switch (step)
		{
		// Steps 1 and 2 are the two version file loads, so their failures count as network errors.
		case 1:
		case 2:
			GHVersionUpdate.process = GHVersionUpdate.Process.Network_Error;
			break;
		default:
			GHVersionUpdate.process = GHVersionUpdate.Process.Error;
			break;
		}
		base.StartCoroutine(this.RetryDownloadAgain());
	}
	private IEnumerator RetryDownloadAgain()
	{
		// Retries are not counted; each one reloads both version files from RunStep1.
		yield return new WaitForSeconds(3f);
		this.RunStep1();
	}
}
