/*
 * Finds where game files are read from, preferring the writable persistent-data folder over the
 * packaged streaming assets. GetFilePath tries the persistent path first, then the packaged path.
 * IsFileExists is true exactly when GetFilePath returns a non-null path.
 */
using UnityEngine;
using System.IO;

namespace Utils.IO
{
    public class GHStreamPath
    {
        //获取资源包路径
        static public string GetStreamPackagePath()
        {
            RuntimePlatform platform = Application.platform;

            if (platform == RuntimePlatform.Android)
            {
                // On Android the streaming assets sit inside the application package, so the path
                // is a jar:file URL into its assets folder rather than a plain directory.
                string path = "jar:file://" + Application.dataPath + "!/assets";
                return path;
            }
            else
            {
                return Application.streamingAssetsPath;
            }
        }

        //获取document路径，当资源在document路径下存在时候，从document获取资源
        static public string GetDocumentPath()
        {
            return Application.persistentDataPath;
        }


        //获取Tmp路径
        static public string GetTmpPath()
        {
            return Application.temporaryCachePath;
        }


        // 查找文件的路径,先从persistentDataPath下查找，再从资源路径下查找
        static public string GetFilePath(string relativefile)
        {
            string path = GHStreamPath.GetDocumentPath() + "/" + relativefile;
            if (File.Exists(path))
                return path;

            path = GHStreamPath.GetStreamPackagePath() + "/" + relativefile;

            RuntimePlatform platform = Application.platform;

            // A jar URL cannot be checked with File.Exists, so on Android the packaged path is
            // returned unchecked, and IsFileExists is always true there.
            if (platform == RuntimePlatform.Android)
            {
                return path;
            }
            else
            {
                if (File.Exists(path))
                    return path;
            }
            // Reached only on other platforms, when neither location has the file.
            return null;
        }


        /// <summary>
        /// 查询游戏文件是否存在（首先从可读写区域读取，再从资源包内容读取）
        /// </summary>
        /// <param name="relativefile"></param>
        /// <returns></returns>
        static public bool IsFileExists(string relativefile)
        {
            string path = GetFilePath(relativefile);
            if (path != null)
                return true;

            return false;
        }
    }

}
