/*
 * Caches asset bundles and loaded assets for one loader, keyed by file name. Resident bundles sit
 * in a separate dictionary, and only UnloadResident releases them. Loaded bundles and assets are
 * freed by Remove, UnloadBundle or Unload. GetFromCached checks resident bundles before loaded
 * ones. Every add method keeps the first value stored for a key and ignores later duplicates. The
 * don't-unload list protects listed bundle keys from Unload(false) only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets
{
    public sealed class CachedAssetBundle
    {
        /// <summary>
        /// Bundles that survive Unload; only UnloadResident removes them, and it unloads them with
        /// true.
        /// </summary>
        internal Dictionary<string, AssetBundle> m_ResidentAssetbundleList = new Dictionary<string, AssetBundle>();
        internal Dictionary<string, AssetBundle> m_LoadedAssetbundleList = new Dictionary<string, AssetBundle>();
        internal Dictionary<string, UnityEngine.Object> m_LoadedAssetList = new Dictionary<string, UnityEngine.Object>();
        /// <summary>
        /// Bundle keys that Unload skips when called with false; Unload(true) ignores this list.
        /// </summary>
        internal List<string> m_dontUnloadAssetbundleList = new List<string>();
        /// <summary>
        /// Reused scratch list in Unload that holds the bundle keys to drop after the loop.
        /// </summary>
        private List<string> remKey = new List<string>();
        internal ITTLoader loader = null;

        public CachedAssetBundle()
        {
        }

        public static CachedAssetBundle create()
        {
            CachedAssetBundle ab = new CachedAssetBundle();
            return ab;
        }

        public void AddDontUnloadList(string[] arrayKey)
        {
            // A null array adds nothing; duplicate keys are added only once.
            for (int i = 0; arrayKey != null && i < arrayKey.Length; i++)
            {
                if (!m_dontUnloadAssetbundleList.Contains(arrayKey[i]))
                {
                    m_dontUnloadAssetbundleList.Add(arrayKey[i]);
                }
            }
        }

        public AssetBundle GetFromCached(string fileName)
        {
            // When a key is in both dictionaries, the resident bundle wins.
            if (!string.IsNullOrEmpty(fileName) && m_ResidentAssetbundleList.ContainsKey(fileName))
            {
                return m_ResidentAssetbundleList[fileName];
            }
            if (!string.IsNullOrEmpty(fileName) && m_LoadedAssetbundleList.ContainsKey(fileName))
            {
                return m_LoadedAssetbundleList[fileName];
            }
            return null;
        }

        /// <summary>
        /// Compares by reference and searches only the loaded bundles, so a bundle held only as
        /// resident reports false.
        /// </summary>
        public bool IsBundleExist(AssetBundle bundle)
        {
            foreach(var kv in m_LoadedAssetbundleList)
            {
                if(kv.Value == bundle)
                {
                    return true;
                }
            }
            return false;
        }

        public UnityEngine.Object GetAssetBy(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName) && m_LoadedAssetList.ContainsKey(fileName))
            {
                return m_LoadedAssetList[fileName];
            }
            return null;
        }

        /// <summary>
        /// If the key is already present, the new bundle is not stored, and the caller still owns
        /// it.
        /// </summary>
        public void Add(string fileName, AssetBundle ab)
        {
            if (!m_LoadedAssetbundleList.ContainsKey(fileName))
            {
                m_LoadedAssetbundleList.Add(fileName, ab);
            }
        }

        public void Remove(string fileName)
        {
            if (m_LoadedAssetbundleList.ContainsKey(fileName))
            {
                // Unloads with false, so objects already loaded from the bundle remain alive.
                m_LoadedAssetbundleList[fileName].Unload(false);
                m_LoadedAssetbundleList.Remove(fileName);
            }
        }

        public void AddAsset(string fileName, UnityEngine.Object asset)
        {
            if (!m_LoadedAssetList.ContainsKey(fileName))
            {
                m_LoadedAssetList.Add(fileName, asset);
            }
        }

        /// <summary>
        /// The same key is looked up in both the bundle and the asset dictionaries, so one call can
        /// free a bundle and a cached asset with that name.
        /// </summary>
        public void UnloadBundle(string key, bool isDeep = true)
        {
            if (m_LoadedAssetbundleList.ContainsKey(key))
            {
                m_LoadedAssetbundleList[key].Unload(isDeep);
                m_LoadedAssetbundleList.Remove(key);
            }
            if (m_LoadedAssetList.ContainsKey(key))
            {
                // The true argument permits destroying actual assets rather than only scene
                // instances.
                GameObject.DestroyImmediate(m_LoadedAssetList[key], true);
                m_LoadedAssetList.Remove(key);
            }
        }

        /// <summary>
        /// Unloads loaded bundles and destroys every cached asset, whatever the flag. With true,
        /// every loaded bundle is unloaded, including protected ones, and both dictionaries are
        /// cleared. With false, protected bundles stay cached and the others are unloaded without
        /// destroying their loaded objects. Resident bundles are never touched.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            remKey.Clear();
            List<string> keys = new List<string>(m_LoadedAssetbundleList.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                string key = keys[i];
                if (!unloadAllLoadedObjects && m_dontUnloadAssetbundleList.Contains(key))
                {
                    continue;
                }

                AssetBundle ab = m_LoadedAssetbundleList[key];
                if (ab != null)
                    ab.Unload(unloadAllLoadedObjects);
                // Keys are collected here and removed after the loop, so only unprotected entries
                // leave the dictionary.
                remKey.Add(key);
            }

            keys = new List<string>(m_LoadedAssetList.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                string key = keys[i];
                UnityEngine.Object obj = m_LoadedAssetList[key];
                if (obj != null)
                {
                    GameObject.DestroyImmediate(obj, true);
                    // Clears only the local variable; the dictionary entry is cleared further
                    // down.
                    obj = null;
                }
            }

            if (unloadAllLoadedObjects)
            {
                this.m_LoadedAssetbundleList.Clear();
                this.m_LoadedAssetList.Clear();
            }
            else
            {
                for (int i = 0; i < remKey.Count; i++)
                {
                    string key = remKey[i];
                    m_LoadedAssetbundleList.Remove(key);
                }
                // Cached assets were all destroyed above, so the asset dictionary is emptied in
                // both branches.
                this.m_LoadedAssetList.Clear();
            }
        }

        public void AddResident(string fileName, AssetBundle ab)
        {
            if (!m_ResidentAssetbundleList.ContainsKey(fileName))
            {
                m_ResidentAssetbundleList.Add(fileName, ab);
            }
        }

        /// <summary>
        /// Unloads with true, which also destroys objects loaded from the resident bundle.
        /// </summary>
        public void UnloadResident(string key)
        {
            if (m_ResidentAssetbundleList.ContainsKey(key))
            {
                m_ResidentAssetbundleList[key].Unload(true);
                m_ResidentAssetbundleList.Remove(key);
            }
        }
    }
}
