using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

namespace Assets
{
    /// <summary>
    /// 资源读取基类.
    /// 用于基础资源文件读取.与具体资源类型无关.
    /// </summary>
    public class TTLoaderBase<T> : Singleton<T>, ITTLoader where T : MonoBehaviour, ITTLoader
    {
        /// <summary>
        /// Bundle of StringHolder objects that list dependencies; it is loaded once and reused by
        /// both the sync and async lookups.
        /// </summary>
        internal AssetBundle m_dependenices_holders;
        /// <summary>
        /// Bundle from the most recent WWW load; UnLoad frees it unless the cache also holds it.
        /// </summary>
        protected AssetBundle currentAB;
        public UnityEngine.Object result;
        /// <summary>
        /// Defaults stand until a subclass sets them; -1 would produce a "-1_android" path prefix.
        /// </summary>
        internal string assetTypeName = "empty_not_setting";
        internal int assetTypeIndex = -1;
        /// <summary>
        /// Bundle keys protected from Unload(false); Awake passes them to the cache, so they must
        /// be set before Awake runs.
        /// </summary>
        internal string[] assetDontUnload = new string[] { };
        internal CachedAssetBundle m_LoadedAssetbundles = Assets.CachedAssetBundle.create();

        #region Load
        /// <summary>
        /// The interface members are implemented as no-ops here; the working entry points are the
        /// subclass methods.
        /// </summary>
        void ITTLoader.LoadAsync(string fileName)
        {
        }

        UnityEngine.Object ITTLoader.Load(string fileName)
        {
            return null;
        }
        #endregion

        #region Unity
        private void Awake()
        {
            m_LoadedAssetbundles.AddDontUnloadList(this.assetDontUnload);
        }
        #endregion

        public void UnloadDependenceFile()
        {
            if (m_dependenices_holders != null)
            {
                m_dependenices_holders.Unload(true);
            }
        }

        public void UnLoad(bool isDeep=false)
        {
            if (m_LoadedAssetbundles != null) { m_LoadedAssetbundles.Unload(isDeep); }
            // Skips bundles the cache still holds, because Unload(false) above keeps protected
            // bundles cached.
            if (currentAB != null && !m_LoadedAssetbundles.IsBundleExist(currentAB))
            {
                currentAB.Unload(true);
                currentAB = null;
            }
            result = null;
        }

        /// <summary>
        /// 基本加载.
        /// </summary>
        /// <param name="fileName">资源在依赖文件中的命名.</param>
        /// <returns>基本加载资源.</returns>
        protected UnityEngine.Object LoadObjectImmediate(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            // Because MD5Encrypt returns its input, type "texture" with file "foo" gives the
            // bundle name "texturefoo.assetbundle".
            string key = AssetHelper.MD5Encrypt(assetTypeName + fileName);
            // The asset cache is keyed by the bare file name, not by the bundle key.
            UnityEngine.Object targetAsset = m_LoadedAssetbundles.GetAssetBy(fileName);
            if (targetAsset == null)
            {
                string path = AssetHelper.GetAssetPathForFile(key + ".assetbundle", assetTypeIndex);
                AssetBundle ab = AssetBundle.CreateFromFile(path);
                if (ab == null)
                {
                    ATrace.LogError("[Loader]" + assetTypeName + " file:" + fileName + " not exist!\n" + path);
                    return null;
                }
                // Only a GameObject named fileName is requested; an asset of another type yields
                // null.
                targetAsset = ab.Load(fileName, typeof(GameObject));
                // The bundle is released with false right after the load, so the loaded object
                // survives while the bundle's memory is freed.
                ab.Unload(false);
                if (targetAsset != null)
                {
                    // A failed load is not cached, so the next call reads the bundle again.
                    m_LoadedAssetbundles.AddAsset(fileName, targetAsset);
                }
            }
            return targetAsset;
        }

        protected string[] LoadDependencies(string denFile, string fileName)
        {
            string[] dependencies = null;
            // The holder bundle is read from disk only on the first call; later calls reuse it
            // whatever denFile they pass.
            if (m_dependenices_holders == null)
            {
                string localpath = AssetHelper.GetAssetPathForFile(AssetHelper.MD5Encrypt(denFile) + ".assetbundle", assetTypeIndex);
                m_dependenices_holders = AssetBundle.CreateFromFile(localpath);
            }

            if (m_dependenices_holders == null)
            {
                ATrace.LogError("cant load dependencies.");
                return null;
            }

            // A missing entry or a non-StringHolder object leaves the result null.
            UnityEngine.Object refObjSource = m_dependenices_holders.Load(fileName, typeof(StringHolder));
            StringHolder refObj = refObjSource ? (StringHolder)refObjSource : null;
            if(refObj != null)
            {
                dependencies = refObj.content;
            }

            return dependencies;
        }
    }

    /// <summary>
    /// 资源读取 异步下载 基类.
    /// 用于从服务器端下载文件至本地并读取内容 适合较大型或者不确定因素较多的加载.
    /// </summary>
    public class TTLoaderBaseAsync<T> : TTLoaderBase<T> where T : MonoBehaviour, ITTLoader
    {
      
        /// <summary>
        /// True from StartAsyncLoadFile until that load's callback has run; a single flag, so
        /// loaders that wait on it see any async file load as busy.
        /// </summary>
        internal bool isAsyncLoading = false;
        #region async files 
        protected System.Collections.IEnumerator IELoadingFile(string filePath, Action<AssetBundle> callback)
        {
            // Cleared first, so a failed request hands null to the callback instead of the
            // previous bundle.
            this.currentAB = null;
            WWW www = new WWW(filePath);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                currentAB = www.assetBundle;
            }
            else
            {
                ATrace.LogError("IELoad Error:" + filePath + www.error);
            }
            if (callback != null) { callback(currentAB); }
        }

        protected void StartAsyncLoadFile(string filePath, Action<AssetBundle> callback)
        {
            this.isAsyncLoading = true;

            // The flag is cleared after the caller's callback runs, so a coroutine polling
            // isAsyncLoading sees the callback's results already applied.
            StartCoroutine(IELoadingFile(filePath, (AssetBundle temp) => {
                if (callback != null) { callback(temp); }
                this.isAsyncLoading = false;
            }));
        }
        #endregion

        private bool m_isLoading;
        /// <summary>
        /// Setting it to true also clears result, so a failed load never reports the previous
        /// load's asset.
        /// </summary>
        public bool isLoading
        {
            get { return m_isLoading; }
            set
            {
                m_isLoading = value;
                if (m_isLoading)
                {
                    this.result = null;
                }
            }
        }

        private bool m_isDependenciesLoading;

        /// <summary>
        /// Results arrive only through the callback, possibly frames later; null means the holder
        /// or the entry was missing.
        /// </summary>
        protected void LoadDependencies(string denFile,string fileName,Action<string[]> callback)
        {
            StartCoroutine(IELoadDependencies(denFile, fileName, callback));
        }

        protected System.Collections.IEnumerator IELoadDependencies(string denFile, string fileName, Action<string[]> callback)
        {
            // Lets only one coroutine fetch the holder bundle; others wait, then take the cached
            // branch.
            while (m_isDependenciesLoading)
            {
                yield return null;
            }
            if (m_dependenices_holders == null)
            {
                m_isDependenciesLoading = true;
                string path = AssetHelper.GetAssetPathForWWW(AssetHelper.MD5Encrypt(denFile) + ".assetbundle", assetTypeIndex);
                StartAsyncLoadFile(path, (AssetBundle temp)=>
                {
                    m_dependenices_holders = temp;
                    m_isDependenciesLoading = false;
                    // A failed fetch leaves the holder null, so the next request tries the
                    // download again.
                    if (m_dependenices_holders == null)
                    {
                        ATrace.LogError("cant load dependencies.");
                        if (callback != null) { callback(null); }
                    }
                    else
                    {
                        UnityEngine.Object refObjSource = m_dependenices_holders.Load(fileName, typeof(StringHolder));
                        StringHolder refObj = refObjSource ? (StringHolder)refObjSource : null;
                        if (callback != null) { callback(refObj != null ? refObj.content : null); }
                    }
                });

                // Keeps this coroutine running until the download and its callback have finished.
                while (isAsyncLoading)
                {
                    yield return null;
                }
            }
            else
            {
                UnityEngine.Object refObjSource = m_dependenices_holders.Load(fileName, typeof(StringHolder));
                StringHolder refObj = refObjSource ? (StringHolder)refObjSource : null;
                if (callback != null) { callback(refObj != null ? refObj.content : null); }
            }
        }

    }
}
