using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using UnityEngine;

namespace RALREVAN.TK2D
{
    /// <summary>
    /// Loads assets asynchronously and hands out numeric handles. A handle refers either to a
    /// Resources request or to an asset bundle load, never both.
    /// </summary>
    public class ResourceLoadingManager : GameComponent
    {
        /// <summary>
        /// Singleton.
        /// </summary>
        private static ResourceLoadingManager s_instance;

        /// <summary>
        /// Dictionary from handle to ResourceRequest for assets loaded from the resources folder.
        /// </summary>
        private Dictionary<long, ResourceRequest> m_dct_lHandle_to_pResourceRequest = new Dictionary<long, ResourceRequest>();

        /// <summary>
        /// Dictionary from handle to the asset bundle load operation for bundles loaded from a known Streaming Assets folder.
        /// </summary>
        private Dictionary<long, AssetBundleLoadOperation> m_dct_lHandle_to_pAssetBundleLoadOperation = new Dictionary<long, AssetBundleLoadOperation>();

        /// <summary>
        /// Next asset handle to use when storing a new asset.
        /// </summary>
        private long m_lNextAssetHandle;

        /// <summary>
        /// The name of the Runtime asset bundle, if any.
        /// </summary>
        private string m_strRuntimeBundle;

        public ResourceLoadingManager()
        {
            s_instance = this;
        }

        /// <summary>
        /// Singleton instance.
        /// </summary>
        public static ResourceLoadingManager Get
        {
            get { return s_instance; }
        }

        ~ResourceLoadingManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public virtual void InitializeRuntimeBundles(string strBundle)
        {
            m_strRuntimeBundle = strBundle;
        }

        /// <summary>
        /// Begins loading an asset via UnityEngine.Resource loader.
        /// </summary>
        /// <param name="strPath">String path.</param>
        /// <param name="lAssetHandle">L asset handle.</param>
        public void BeginLoadingAssetFromResources(string strPath, out long lAssetHandle)
        {
            ResourceRequest pRequest = Resources.LoadAsync(strPath);
            // Handles start at 0 and increase by one, shared across both dictionaries, and they
            // are never reused within this instance.
            m_dct_lHandle_to_pResourceRequest.Add(m_lNextAssetHandle, pRequest);
            lAssetHandle = m_lNextAssetHandle;
            ++m_lNextAssetHandle;
        }

        /// <summary>
        /// Begins loading a Texture2D via the Runtime asset bundle.
        /// </summary>
        /// <param name="strAsset">String path.</param>
        /// <param name="lAssetHandle">L asset handle.</param>
        public void BeginLoadingTextureFromRuntimeBundle(string strAsset, out long lAssetHandle, string strBundleOverride = "")
        {
            // An empty or null override falls back to the bundle set by InitializeRuntimeBundles.
            string strBundle = string.IsNullOrEmpty(strBundleOverride) ? m_strRuntimeBundle : strBundleOverride;

            AssetBundleLoadOperation pLoadOp = AssetBundleManager.LoadAssetAsync<Texture2D>(strBundle, strAsset);
            m_dct_lHandle_to_pAssetBundleLoadOperation.Add(m_lNextAssetHandle, pLoadOp);
            lAssetHandle = m_lNextAssetHandle;
            ++m_lNextAssetHandle;
        }

        /// <summary>
        /// Waits for the asset to load.
        /// </summary>
        /// <returns>The for asset to load.</returns>
        /// <param name="lAssetHandle">L asset handle.</param>
        public IEnumerator WaitForAssetToLoad(long lAssetHandle)
        {
            //check the resources folder...
            ResourceRequest pRequest;
            if (m_dct_lHandle_to_pResourceRequest.TryGetValue(lAssetHandle, out pRequest) == true)
            {
                while (pRequest.isDone == false)
                {
                    yield return CoroutineCaches.NextFrame;
                }
            }
            //get the texture from the runtime asset bundle
            else
            {
                // Any handle that is not a Resources request is assumed to be a bundle load. An
                // unknown or already-unloaded handle gets the default value, and reading Done on
                // it then throws.
                AssetBundleLoadOperation pLoadOp = m_dct_lHandle_to_pAssetBundleLoadOperation.TryGetValueOrReturnDefault(lAssetHandle);
                while (pLoadOp.Done == false)
                {
                    yield return CoroutineCaches.NextFrame;
                }
            }
        }

        /// <summary>
        /// Gets the asset, assuming it has been loaded.
        /// </summary>
        /// <returns>The asset if loaded.</returns>
        /// <param name="lAssetHandle">L asset handle.</param>
        public object GetAssetIfLoaded(long lAssetHandle)
        {
            //check the resources folder...
            ResourceRequest pRequest;
            if (m_dct_lHandle_to_pResourceRequest.TryGetValue(lAssetHandle, out pRequest) == true)
            {
                if (pRequest.isDone == true)
                {
                    return pRequest.asset;
                }

                return null;
            }
            //get the texture from the runtime asset bundle
            else
            {
                AssetBundleLoadOperation pLoadOp = m_dct_lHandle_to_pAssetBundleLoadOperation.TryGetValueOrReturnDefault(lAssetHandle);
                // Bundle loads are always cast to Texture2D, so they only support textures.
                if (pLoadOp.Done == true)
                {
                    return (Texture2D)pLoadOp.Asset;
                }

                return null;
            }
        }

        /// <summary>
        /// Unloads this asset. This will wait for the resource to complete
        /// loading if the asset is still in flight when this is called.
        /// </summary>
        /// <param name="lAssetHandle">L asset handle.</param>
        public void UnloadAsset(long lAssetHandle)
        {
            // Unloading runs as a coroutine, so the handle stays valid until the load finishes and
            // the asset is released.
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_UnloadAsset(lAssetHandle), string.Empty));
        }

        /// <summary>
        /// Handles unloading an asset.
        /// </summary>
        /// <param name="lAssetHandle">L asset handle.</param>
        private IEnumerator Handle_UnloadAsset(long lAssetHandle)
        {
            //check the resources folder...
            ResourceRequest pRequest;
            if (m_dct_lHandle_to_pResourceRequest.TryGetValue(lAssetHandle, out pRequest) == true)
            {
                // Waits for the load to finish so that a real asset exists to unload.
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(WaitForAssetToLoad(lAssetHandle), string.Empty));
                Resources.UnloadAsset(pRequest.asset);
            }
            //get the texture from the runtime asset bundle
            else
            {
                AssetBundleLoadOperation pLoadOp = m_dct_lHandle_to_pAssetBundleLoadOperation.TryGetValueOrReturnDefault(lAssetHandle);

                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(WaitForAssetToLoad(lAssetHandle), string.Empty));

                Resources.UnloadAsset(pLoadOp.Asset);
            }

            // Removes the handle from both dictionaries, because the handle lives in only one of
            // them and removing a missing key does nothing.
            m_dct_lHandle_to_pResourceRequest.Remove(lAssetHandle);
            m_dct_lHandle_to_pAssetBundleLoadOperation.Remove(lAssetHandle);
        }
    }
}
