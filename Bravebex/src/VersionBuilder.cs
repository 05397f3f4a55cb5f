/*
 * Models a version manifest: a version number, a game version and packages of files, each file
 * with its original name, hashed name, CRC and size. LoadPackageVersion reads a manifest from
 * disk, decrypting it with EncryptHelper first when asked, and SavePackageVersion writes one back,
 * encrypting it when asked. Both catch errors and signal them through null or false.
 * AddPackageFile merges a file into the package of the same type, creating that package entry when
 * needed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using Newtonsoft.Json;

/// <summary>
/// MemberSerialization.Fields makes Json.NET write and read every field, private ones included, and
/// ignore properties, so allPackages is not written separately.
/// </summary>
[JsonObject(MemberSerialization.Fields)]
public class VersionBuilder
{
    public int version;
	string gameVersion;
    List<Package> packages;
	/// <summary>
	/// Returns the live list, so changes made through it change what gets saved; packages must be
	/// non-null before AddPackageFile runs.
	/// </summary>
	public List<Package> allPackages {
		get { return packages; }
    }

    /// <summary>
    /// Finds the package whose type matches and adds the file to it. When none matches, the given
    /// package is appended and the recursive call then finds it; e.g. with types 1 and 2 present,
    /// adding type 3 appends it and the second pass matches index 2, so there is at most one
    /// recursion.
    /// </summary>
    public void AddPackageFile(Package package, FileVersion fv)
    {
        if (package == null || fv == null)
            return;
        for (int i = 0; i < allPackages.Count; i++)
        {
            if (allPackages[i].type == package.type)
            {
                allPackages[i].AddFile(fv);
                return;
            }
        }
        allPackages.Add(package);
        AddPackageFile(package, fv);
    }

	[JsonObject(MemberSerialization.Fields)]
	public class Package
	{
		int mType;
		bool mIsWWW;
		string mPlatform;
		List<FileVersion> files;
        public int type { get { return mType; } }
        public bool isWWW { get { return mIsWWW; } }
        public string platform { get { return mPlatform; } }
        public List<FileVersion> allFiles
        {
            get { return files; }
            set { files = value; }
        }

        /// <summary>
        /// Linear lookup by original file name; returns null when the list is missing, empty or has
        /// no match.
        /// </summary>
        public FileVersion GetFromAllFiles(string oriFile)
        {
            if (allFiles == null || allFiles.Count <=0)
                return null;
            for (int i = 0; i < allFiles.Count; i++)
            {
                if (allFiles[i].oriFile == oriFile)
                    return allFiles[i];
            }
            return null;
        }

        /// <summary>
        /// Upserts by oriFile: a match has its crc, hashFile and size overwritten in place and
        /// keeps its object identity, otherwise fv itself is appended.
        /// </summary>
        public void AddFile(FileVersion fv)
        {
            if (allFiles == null)
                allFiles = new List<FileVersion>();
            for (int i = 0; i < allFiles.Count; ++i)
            {
                if (allFiles[i].oriFile == fv.oriFile)
                {
                    allFiles[i].crc = fv.crc;
                    allFiles[i].hashFile = fv.hashFile;
                    allFiles[i].oriFile = fv.oriFile;
                    allFiles[i].size = fv.size;
                    Debuger.LogWarning("refresh package file");
                    return;
                }
            }
            allFiles.Add(fv);
        }

	}

    /// <summary>
    /// Without a JsonObject attribute, Json.NET uses the public read-write properties here, each of
    /// which wraps one private field.
    /// </summary>
    public class FileVersion
    {
		string mOriFile;
		string mHashFile;
		string mCrc;
		string mSize;

        public string oriFile {
            get { return mOriFile; }
            set { mOriFile = value; }
        }
		public string hashFile {
            get { return mHashFile; }
            set { mHashFile = value; }
        }
		public string crc {
            get { return mCrc; }
            set { mCrc = value; }
        }
		public string size {
            get { return mSize; }
            set { mSize = value; }
        }
		 
    }

    /// <summary>
    /// 加载本地版本文件　使用时需判空
    /// </summary>
    /// <param name="path"></param>
    /// <param name="isEncrypt"></param>
    /// <returns></returns>
    public static VersionBuilder LoadPackageVersion(string path, bool isEncrypt = false)
    {
        // A missing file and a failed read, decrypt or parse all end in null; a null from
        // DecryptRC2 makes DeserializeObject throw, and that is caught here.
        try
        {
            if (File.Exists(path))
            {
                string json = File.ReadAllText(path);
                if (isEncrypt)
                {
                    json = EncryptHelper.DecryptRC2(json);
                }
                return JsonConvert.DeserializeObject<VersionBuilder>(json);
            }
        }
        catch (Exception e)
        {
        }

        return null;
    }
    /// <summary>
    /// 存储本地版本文件
    /// </summary>
    /// <param name="path"></param>
    /// <param name="version"></param>
    /// <param name="isEncrypt"></param>
    /// <returns></returns>
    public static Boolean SavePackageVersion(String path, ref VersionBuilder package, bool isEncrypt = false)
    {
        try
        {
            // 序列化
            string json = JsonConvert.SerializeObject(package);
            if (isEncrypt)  // 加密
            {
                json = EncryptHelper.EncryptRC2(json);
            }
            // Overwrites any existing file at path; a missing directory or an IO error is caught,
            // logged and reported as false.
            File.WriteAllText(path, json);
        }
        catch (Exception e)
        {
            Debuger.LogError("SavePackageVersion Error:" + e.Message);
            return false;
        }
        return true;
    }

}
