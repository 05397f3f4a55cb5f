/*
 * Builds the file paths, URLs and package names used to locate asset bundles on disk. A path is
 * formed from a numeric asset type, a build-target suffix and a file name, then resolved through
 * Utils.IO.GHStreamPath. GetAssetPathForWWW adds a URL scheme for WWW loading, and
 * GetAssetPathForFile returns the bare path for synchronous loading. Version-file names and bundle
 * file keys go through MD5Encrypt, which returns its input unchanged, so every key is the plain
 * name. The separator, the persistent data folder and the version-file path vary by runtime
 * platform.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

public static class AssetHelper
{
    /// <summary>
    /// Numeric asset categories; the values double as folder-prefix indices, so loaders store them
    /// as plain ints such as 4 for texture.
    /// </summary>
    public enum VersionType
    {
        map = 1,
        monster = 2,
        effect = 3,
        texture = 4,
        ui = 5,
        character = 8,
        rawdata = 10
    }

    public static string GetAssetPathForWWW(string fileName, int assetTypeIndex)
    {
        // For index 4 and "x.assetbundle" this gives "4_android/x.assetbundle" on platforms that
        // use '/'.
        string persistent = assetTypeIndex + GetBuildTargetPathPrefix() + DirectorySeparatorChar + fileName;
        persistent = Utils.IO.GHStreamPath.GetFilePath(persistent);
        // A null resolution is passed straight back to the caller, with no scheme added.
        if (persistent != null)
        {
            string head = "file://";
            if (Application.platform == RuntimePlatform.Android && persistent.Contains("jar:"))
                head = string.Empty;
            return head + persistent;
        }
        return persistent;
    }

    public static string GetAssetPathForFile(string fileName, int assetTypeIndex)
    {
        string persistent = assetTypeIndex + GetBuildTargetPathPrefix() + DirectorySeparatorChar + fileName;
        persistent = Utils.IO.GHStreamPath.GetFilePath(persistent);
        return persistent;
    }

    /// <summary>
    /// 根据类型获取文件包名
    /// </summary>
    /// <param name="type">[2:monster][3:effects][4:texture]</param>
    /// <returns></returns>
    public static string GetPackageNameByType(int type)
    {
        // Some names differ from the VersionType names: 2 gives "monsters", 3 gives "effects" and
        // 8 gives the capitalised "Character".
        switch (type)
        {
            case 1: return "map";
            case 2: return "monsters";
            case 3: return "effects";
            case 4: return "texture";
            case 5: return "ui";
            case 8: return "Character";
            case 10: return "rawdata";
        }
        // Any unlisted type, including 6, 7 and 9, yields this marker string rather than null.
        return "GetPackageNameByType_Is_NULL";
    }

    public static bool IsWWWPackage(int type)
    {
        // Texture (4) and ui (5) are the only types that return false; every other value returns
        // true, including values outside the enum.
        if(type == (int)VersionType.texture || type == (int)VersionType.ui)
        {
            return false;
        }
        return true;
    }

    public static char DirectorySeparatorChar
    {
        get
        {
            // Windows players, the Windows editor and OSX players always get '/'; other platforms
            // use the runtime's own separator.
            if (Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.WindowsEditor)
                return '/';
            else
                return Path.DirectorySeparatorChar;
        }
    }

    public static string GetBuildTargetPathPrefix()
    {
        // The suffix is the same on every platform, so every asset path carries "_android".
        string result = "_android";
        return result;
    }

    /// <summary>
    /// 获取资源版本文件夹目录
    /// </summary>
    /// <returns></returns>
    public static string GetVersionBuilderFolder()
    {
        return Application.dataPath + DirectorySeparatorChar + "StreamingAssets_Version" + DirectorySeparatorChar;
    }

    public static string MD5Encrypt(string strText)
    {
        return strText;
    }

    /// <summary>
    /// Converts bytes to megabytes by multiplying by roughly 1/1024 twice and rounding to two
    /// decimals; for example, 1048576 bytes gives about 0.99999 and formats as "1.00", which parses
    /// to 1.0.
    /// </summary>
    public static float CaculateMB(long size)
    {
        string curMB = (size * 0.00097656 * 0.00097656).ToString("F2");
        float resMB = 0.0f;
        if(float.TryParse(curMB,out resMB))
        {
            return resMB;
        }
        // If the formatted string cannot be parsed back, the result is 0.01 rather than zero.
        return 0.01f;
    }

    public static string mapVersionFile { get { return MD5Encrypt("mapVersionFile"); } }
    public static string monsterVersionFile { get { return MD5Encrypt("monsterVersionFile"); } }
    public static string effectVersionFile { get { return MD5Encrypt("effectVersionFile"); } }
    public static string uiVersionFile { get { return MD5Encrypt("uiVersionFile"); } }
    public static string characterVersionFile { get { return MD5Encrypt("characterVersionFile"); } }
    public static string textureVersionFile { get { return MD5Encrypt("textureVersionFile"); } }
    public static string rawdataVersionFile { get { return MD5Encrypt("rawdataVersionFile"); } }

    public static string persistentDataPath
    {
        get
        {
            // editorEnable is always false, so the Windows-player branch depends only on the
            // platform.
            bool editorEnable = false;
            if (!editorEnable && Application.platform == RuntimePlatform.WindowsPlayer)
            {
                // Cuts Application.dataPath at its last '/', giving the folder that contains the
                // data folder, and appends "/rawData".
                return Application.dataPath.Substring(0, Application.dataPath.LastIndexOf('/')) + "/rawData";
            }
            else
            {
                return Application.persistentDataPath;
            }
        }
    }

    public static string BundleVersionFilePath
    {
        get
        {
            // Uses the EditorHelpers members rather than this class's own, giving
            // "<persistent>/version<suffix>.txt".
            string bundleVersionPath = EditorHelpers.persistentDataPath + EditorHelpers.DirectorySeparatorChar + "version" + EditorHelpers.GetBuildTargetPathPrefix() + ".txt";
            return bundleVersionPath;
        }
    }
}
