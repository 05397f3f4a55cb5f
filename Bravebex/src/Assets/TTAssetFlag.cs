/*
 * Component that records which bundle file and which asset names an object came from, along with
 * the loader that produced it. Awake disables the component when no ITTLoader is attached.
 */
using UnityEngine;

namespace Assets
{
    public class TTAssetFlag : MonoBehaviour
    {
        public MonoBehaviour loaderMono = null;
        private ITTLoader loader = null;
        public string abFile;
        public string[] assets;

        private void Awake()
        {
            // The Unity truth test treats destroyed objects as null; a MonoBehaviour that does not
            // implement ITTLoader also yields null through the cast.
            loader = loaderMono ? loaderMono as ITTLoader : null;
            if (loader == null)
            {
                ATrace.LogError("[Loader] this TTAssetFlag loader is Null.");
                this.enabled = false;
                return;
            }
        }

        private void OnDestroy()
        {
            if (loader == null)
                return;
        }

        /// <summary>
        /// The constraint guarantees the stored MonoBehaviour also implements ITTLoader, so Awake's
        /// cast succeeds.
        /// </summary>
        public void Init<T>(T mo, string keyFile, string[] dependencies) where T : MonoBehaviour, ITTLoader
        {
            this.loaderMono = mo;
            this.abFile = keyFile;
            this.assets = dependencies;
        }
    }
}
