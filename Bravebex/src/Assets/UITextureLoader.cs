/*
 * Queues UI texture requests and loads them one at a time from texture asset bundles. LoadAsync
 * hands a request to LoadTextureMgr, which serves it at once from the shared texture dictionary or
 * adds it to a waiting list. TryLoadTexture starts the IELoading coroutine for the head of that
 * list when no load is running. When the coroutine finishes, every waiting request for that name
 * is completed and the next load is started. Textures reach callers only through
 * UITexture.mainTexture; every LoadAsync overload returns null.
 */
using System.Collections;
using UnityEngine;

namespace Assets
{
    internal class SysLoadTexture
    {
        public UITexture uiTexture;
        public float left;
        public float right;
        public float top;
        public float bottom;
        public int eventId;
        public string fileName = string.Empty;

        public SysLoadTexture(string fileName, UITexture uiTexture, int eventId)
        {
            this.fileName = fileName;
            this.uiTexture = uiTexture;
            this.eventId = eventId;
        }

        /// <summary>
        /// Leaves uiTexture null, so LoadFinish for such a request assigns nothing and only logs
        /// when the texture is null.
        /// </summary>
        public SysLoadTexture(string fileName, float left, float right, float top, float bottom, int eventId)
        {
            this.fileName = fileName;
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
            this.eventId = eventId;
        }

        public void LoadFinish(Texture2D texture2D)
        {
            if (texture2D != null)
            {
                if (uiTexture != null)
                {
                    uiTexture.mainTexture = texture2D;
                }
            }
            else
            {
                ATrace.Log("Can not find Texture2D by name=" + fileName);
            }
        }
    }

    internal class LoadTextureMgr
    {
        private System.Collections.Generic.List<SysLoadTexture> waitingList;
        public LoadTextureMgr()
        {
            waitingList = new System.Collections.Generic.List<SysLoadTexture>();
            textureLoaded = new System.Collections.Generic.Dictionary<string, Texture2D>();
        }

        /// <summary>
        /// Static, yet each LoadTextureMgr constructor replaces it with a new empty dictionary,
        /// dropping any textures already recorded.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, Texture2D> textureLoaded = null;
        public void AddNote(SysLoadTexture loadTexture)
        {
            if (textureLoaded.ContainsKey(loadTexture.fileName))
            {
                loadTexture.LoadFinish(textureLoaded[loadTexture.fileName]);
            }
            else
            {
                waitingList.Add(loadTexture);
            }
        }

        /// <summary>
        /// Returns the head without removing it; LoadFinish removes it once its texture arrives.
        /// </summary>
        public SysLoadTexture GetNextLoad()
        {
            if(waitingList.Count > 0) { return waitingList[0]; }
            return null;
        }

        public void LoadFinish(Texture2D newLoaded, string fileName)
        {
            // Add throws if the name is already present. A failed load stores null, so later
            // requests for that name get null at once until ReleaseTexture removes it.
            textureLoaded.Add(fileName, newLoaded);
            // Iterates backwards so RemoveAt does not skip entries, and completes every request
            // waiting on the same name.
            for(int i = waitingList.Count - 1; i >= 0; i --)
            {
                if(waitingList[i].fileName == fileName)
                {
                    waitingList[i].LoadFinish(newLoaded);
                    waitingList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Only forgets the cached reference; it neither destroys the texture nor unloads a bundle.
        /// </summary>
        public void ReleaseTexture(string fileName)
        {
            if (textureLoaded.ContainsKey(fileName))
            {
                textureLoaded.Remove(fileName);
            }
        }
    }

    public class UITextureLoader : TTLoaderBaseAsync<UITextureLoader>
    {
        LoadTextureMgr loadTextureMgr = new LoadTextureMgr();

        UITextureLoader()
        {
            ATrace.Log("Init UITextureLoader.", "Assets");
            // 4 is the texture category, so paths begin "4_android".
            this.assetTypeIndex = 4;
            this.assetTypeName = "texture";
        }

        public Texture2D LoadAsync(string fileName)
        {
            return LoadAsync(fileName, null, 0);
        }

        public Texture2D LoadAsync(string fileName, UITexture uiTexture, int eventId)
        {
            loadTextureMgr.AddNote(new SysLoadTexture(fileName, uiTexture, eventId));
            TryLoadTexture();
            return null;
        }

        public Texture2D LoadAsync(string fileName, float left, float right, float top, float bottom, int eventId)
        {
            loadTextureMgr.AddNote(new SysLoadTexture(fileName, left, right, top, bottom, eventId));
            TryLoadTexture();
            return null;
        }

        public void ReleaseTexture(string fileName)
        {
            loadTextureMgr.ReleaseTexture(fileName);
        }

        private void TryLoadTexture()
        {
            SysLoadTexture slt = loadTextureMgr.GetNextLoad();
            // isLoading keeps a single IELoading coroutine running at a time; later requests wait
            // in the queue until the chain reaches them.
            if (slt != null && !isLoading)
            {
                isLoading = true;
                StartCoroutine(IELoading(slt.fileName));
            }
        }

        private IEnumerator IELoading(string fileName)
        {
            // Bundle key "Texture_" plus the name, unchanged by MD5Encrypt; "bg" gives
            // "Texture_bg.assetbundle".
            string key = AssetHelper.MD5Encrypt("Texture_" + fileName);
            AssetBundle ab = m_LoadedAssetbundles.GetFromCached(key);
            if (ab == null)
            {
                string filePath = AssetHelper.GetAssetPathForWWW(key + ".assetbundle", assetTypeIndex);
                // The callback stores the bundle in the captured local, which the loop below waits
                // for.
                StartAsyncLoadFile(filePath, (AssetBundle temp)=>
                {
                    ab = temp;
                });

                while (isAsyncLoading)
                {
                    yield return null;
                }
                if (ab != null)
                {
                    // Cached so a later request for the same name skips the download, unless the
                    // Unload call below drops it.
                    m_LoadedAssetbundles.Add(key, ab);
                }
            }

            if (ab != null)
            {
                if (ab.Contains(fileName))
                {
                    AssetBundleRequest assetRequest = ab.LoadAsync(fileName, typeof(Object));
                    while (!assetRequest.isDone)
                    {
                        yield return null;
                    }
                    result = assetRequest.asset;
                    // Unload(false) releases every unprotected cached bundle and destroys cached
                    // assets, but the texture just loaded survives because it is held only in
                    // result.
                    m_LoadedAssetbundles.Unload(false);
                }
                else
                {
                    ATrace.LogError("this prefab not in this assetbundle.");
                }
            }

            // result was cleared when isLoading was set, so any failure above leaves it null here.
            if (result == null)
            {
                ATrace.LogError("Load Asset " + fileName + ", is NULL.");
            }

            // Waits one frame before completing waiting requests.
            yield return null;

            isLoading = false;
            // An asset that is not a Texture2D becomes null through the cast and is stored as
            // null.
            loadTextureMgr.LoadFinish(result as Texture2D, fileName);
            // Chains into the next queued request, because finishing one load starts no other.
            TryLoadTexture();
        }
    }
}
