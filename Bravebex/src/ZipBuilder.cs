using UnityEngine;
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Collections.Generic;

/// <summary>
/// 解压缩文件
/// </summary>
public class ZipBuilder
{
#if UNITY_EDITOR

    public delegate void DelegateDebug(string msg);

    public enum State
    {
        E_IDLE,
        E_DOWNLOADING,
        E_DOWNLOAD_FINISHED,
        E_DOWNLOAD_ERROR,
        E_UNZIP_NOW,
        E_UNZIP_FAILED,
        E_MAX,
    }

    public static DelegateDebug delegateDebug;
    public static State mStaStatus = State.E_IDLE;
    public static bool mStaForceToQuit = false;
    public static int mStaUnzipPercent = 0;
    public static long mCurrentDecompressedSize = 0;
    
    static Dictionary<string, ZipFile> zipFileDict = new Dictionary<string, ZipFile>();

    // 得到解压缩文件的大小
    public static long GetDecompressedFileSize(string zipPath)
    {
        long size = 0;
        try
        {
            if (!String.IsNullOrEmpty(zipPath))
            {
                ZipInputStream zipfIn;
                zipfIn = new ZipInputStream(File.OpenRead(zipPath));
                zipfIn.Password = TTSecret.GetKey();
                ZipEntry entry;
                if (zipfIn == null)
                {
                    return 0;
                }
                else
                {
                    while ((entry = zipfIn.GetNextEntry()) != null)
                    {
                        string fileName = System.IO.Path.GetFileName(entry.Name);
                        if (entry.IsFile)
                            size += entry.Size;
                    }
                    zipfIn.Close();
                }
               
            }
        }
        catch (Exception e)
        {
        }
        return size;
    }

    public static int Unzip(string zipPath, string directoryPath)
    {
        int res = 0;
        mStaUnzipPercent = 0;
        mCurrentDecompressedSize = 0;
        mStaStatus = State.E_UNZIP_NOW;

        if (!String.IsNullOrEmpty(zipPath))
        {
            long decompressedFileSize = GetDecompressedFileSize(zipPath);	  // 得到解压缩后文件的总大小
            mCurrentDecompressedSize = decompressedFileSize;
            ZipInputStream zipfIn = null;
            try
            {
                zipfIn = new ZipInputStream(File.OpenRead(zipPath));        // 读取压缩包
                zipfIn.Password = TTSecret.GetKey();
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
                if (zipfIn == null || decompressedFileSize == 0)
                {
                    res = -2;
                    return res;
                }
            }
            catch (Exception e)
            {
                res = -2;
                return res;
            }
            ZipEntry entry;
            int size = 2048;
            byte[] data = new byte[2048];
            long currentDecompressedSize = 0;
            try
            {
                while ((entry = zipfIn.GetNextEntry()) != null)
                {
                    string fileName = System.IO.Path.GetFileName(entry.Name);
                    if (!IsInsideDirectory(directoryPath, directoryPath + entry.Name))
                    {
                        continue;
                    }
                    if (!String.IsNullOrEmpty(fileName))
                    {

                        FileStream streamWriter = File.Create(directoryPath + entry.Name);  // 创建每个文件
                        while (true)
                        {
                            if (mStaForceToQuit)
                                break;

                            size = zipfIn.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                currentDecompressedSize += size;
                                mStaUnzipPercent = (int)(((double)currentDecompressedSize / (double)decompressedFileSize) * 100);       // 得到解压缩百分比
                                streamWriter.Write(data, 0, size);      // 写入文件流，防止文件过大时，内存溢出
                            }
                            else
                                break;
                        }
                        streamWriter.Close();
                    }
                    else
                    {
                        string subDir = directoryPath + entry.Name;
                        if (!Directory.Exists(subDir))
                        {
                            Directory.CreateDirectory(subDir);
                        }
                    }
                }
                if (mStaForceToQuit)
                    res = -1;
                else
                    res = 1;
            }
            catch (Exception e)    // 出错
            {
                mCurrentDecompressedSize = 0;
                res = -1;
                mStaStatus = State.E_UNZIP_FAILED;
                File.Delete(zipPath);   // 删除压缩文件
            }
            zipfIn.Close();
        }
        
        return res;
    }

    private static bool IsInsideDirectory(string directoryPath, string target)
    {
        string basePath = String.IsNullOrEmpty(directoryPath)
            ? Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar
            : Path.GetFullPath(directoryPath);
        return Path.GetFullPath(target).StartsWith(basePath, StringComparison.Ordinal);
    }
#endif
}
