/*
 * Resolves a stored asset path to a GameObject through an implicit conversion. It loads from
 * Resources with the extension removed, and if nothing is found, from one shared asset bundle
 * under the persistent data path. The bundle is cached in a static field once loaded; the object
 * itself is not cached, so each conversion loads again.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class IndirectReference
{
    public string m_Name;

    public GameObject gameObject { get { return this; } }

    private GameObject LoadFromResources()
    {
        var ext = Path.GetExtension(m_Name);
        // "Fx/Hit.prefab" becomes "Fx/Hit" for Resources, while the bundle lookup keeps the full
        // name.
        var pathWithoutExt = m_Name.Substring(0, m_Name.Length - ext.Length);
        var obj = Resources.Load<GameObject>(pathWithoutExt);

        if (obj == null)
        {
            obj = LoadFromBundle(m_Name) as GameObject;
            return obj;
        }

        return obj;
    }

    static AssetBundle RuntimeBundle;

    public static Object LoadFromBundle(string path)
    {
        InitializeBundle();

        if (RuntimeBundle != null)
        {
            return RuntimeBundle.Load("Assets/SplitBundles/" + path);
        }

        return null;
    }

    public static string GetSplitBundlesFilePath()
    {
        return Application.persistentDataPath + @"/SplitBundles/SplitBundles.unity3d";
    }

    public static string GetSplitBundlesFileInfoPath()
    {
        return Application.persistentDataPath + @"/SplitBundles/SplitBundles.txt";
    }

    public static void InitializeBundle()
    {
        if (RuntimeBundle == null)
        {
            RuntimeBundle = LoadBundle();
        }
    }

    static AssetBundle LoadBundle()
    {
        // The info text file gates loading; if it is missing, the result is null and later calls
        // check again.
        if (File.Exists(GetSplitBundlesFileInfoPath()))
        {
            string fullPath = GetSplitBundlesFilePath();
            var bundle = AssetBundle.CreateFromFile(fullPath);
            if (bundle == null)
            {
                MessageboxManage.Instance.ShowOK("Can't load " + fullPath, null, MessageBox.TitleMode.Notice);
            }

            return bundle;
        }

        return null;
    }

	public static implicit operator GameObject( IndirectReference ir )
	{
		return ir.LoadFromResources();
	}
}
