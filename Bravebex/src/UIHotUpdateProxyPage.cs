/*
 * Loads each named page prefab on Awake, instantiates it under m_Parent and registers the instance
 * by name for GetPage. Prefabs come from the static bundle passed to Initialize when that bundle
 * has them, otherwise from Resources. Initialize must be called before Awake for the bundle to be
 * used.
 */
using UnityEngine;
using System.Collections.Generic;

// 运行时从bundle中动态加载UI功能页面 - 替代应用热更新
public class UIHotUpdateProxyPage : BasePage 
{
    public GameObject m_Parent;
    public List<string> m_PageNames;    // 功能页面名称
    Dictionary<string, BasePage> m_RuntimePageTable;
    static AssetBundle RuntimeBundle;

    public override void Awake()
    {
        base.Awake();

        m_RuntimePageTable = new Dictionary<string, BasePage>();
        for (int i = 0; i < m_PageNames.Count; ++i)
        {
            BasePage page = LoadPage(m_PageNames[i]);
            if (page != null)
            {
                GameObject go = NGUITools.AddChild(m_Parent, page.gameObject);
                go.name = page.name;                // glitch1: 实例化后prefab的名称会后附钩Clone
                // Turning the page on once runs its own Awake-time setup, and it is then left
                // hidden until shown.
                go.SetActive(true);
                go.SetActive(false);
                // Dictionary.Add throws if m_PageNames lists the same name twice.
                m_RuntimePageTable.Add(m_PageNames[i], go.GetComponent<BasePage>());
            }
        } 
    }

    public BasePage GetPage(string name)
    {
        // Throws KeyNotFoundException for a name that failed to load or was never listed.
        return m_RuntimePageTable[name];
    }

    private BasePage LoadPage(string name)
    {
        if (RuntimeBundle != null)
        {
            // The asset path is built from the page name, so "Shop" is looked up as
            // "Assets/Resources/Shop.prefab".
            BasePage page = RuntimeBundle.Load("Assets/Resources/" + name + ".prefab", typeof(BasePage)) as BasePage;
            if(page != null)
            {
                return page;
            }
        }
        return Resources.Load<BasePage>(name);
    }

    // 设置外部资源包
    public static void Initialize(AssetBundle bundle)
    {
        if (RuntimeBundle != null)
        {
            // Unload(false) frees the old bundle but keeps objects already loaded from it.
            RuntimeBundle.Unload(false);
            RuntimeBundle = null;
        }
        RuntimeBundle = bundle;
    }
}
