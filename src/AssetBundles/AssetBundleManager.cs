using System.Collections.Generic;

using UnityEngine;

namespace AssetBundles {
	/// <summary>
	/// Downloads asset bundles from the source URL through AssetBundleLoadOperation, one download
	/// per bundle shared by every request for it, and hands out their assets.
	/// </summary>
	public static class AssetBundleManager {

		private static Dictionary<string, AssetBundleLoadOperation> s_dct_strBundle_to_pLoadOperation = new Dictionary<string, AssetBundleLoadOperation>();

		public static AssetBundleManifest AssetBundleManifestObject { get; set; }

		public static string BaseDownloadingURL { get; private set; }

		/// <summary>
		/// Bundles are fetched from strURL, followed by strManifestPath when bAppendManifestPath is
		/// set.
		/// </summary>
		public static void SetSourceAssetBundleURL(string strURL, bool bAppendManifestPath, string strManifestPath) {
			if(!strURL.EndsWith("/")) {
				strURL += "/";
			}
			BaseDownloadingURL = bAppendManifestPath ? strURL + strManifestPath : strURL;
		}

		/// <summary>
		/// Loads the manifest bundle; when it succeeds the manifest object is set and the other
		/// bundles can be downloaded.
		/// </summary>
		public static AssetBundleLoadOperation Initialize(string strManifestBundleName) {
			return AssetBundleLoadOperation.LoadAssetManifest(strManifestBundleName, "AssetBundleManifest");
		}

		private static AssetBundleLoadOperation Track(string strBundleName, System.Func<AssetBundleLoadOperation, AssetBundleLoadOperation> delStart) {
			AssetBundleLoadOperation pExisting;
			s_dct_strBundle_to_pLoadOperation.TryGetValue(strBundleName, out pExisting);
			AssetBundleLoadOperation pOperation = delStart(pExisting);
			if(pExisting == null) {
				s_dct_strBundle_to_pLoadOperation[strBundleName] = pOperation;
			}
			return pOperation;
		}

		public static AssetBundleLoadOperation LoadAssetAsync<T>(string strBundleName, string strAssetName) where T : Object {
			return Track(strBundleName, pExisting => AssetBundleLoadOperation.LoadAsset<T>(strBundleName, strAssetName, pExisting));
		}

		public static AssetBundleLoadOperation LoadLevelAsync(string strBundleName, string strLevelName, bool bIsAdditive) {
			return Track(strBundleName, pExisting => AssetBundleLoadOperation.LoadLevel(strBundleName, strLevelName, bIsAdditive, pExisting));
		}

		/// <summary>
		/// An asset of a bundle already downloaded; null while the bundle is not there.
		/// </summary>
		public static Object LoadAsset(string strBundleName, string strAssetName) {
			AssetBundleLoadOperation pOperation;
			if(!s_dct_strBundle_to_pLoadOperation.TryGetValue(strBundleName, out pOperation) || pOperation.AssetBundle == null) {
				return null;
			}
			return pOperation.AssetBundle.LoadAsset<Object>(strAssetName);
		}

		/// <summary>
		/// Releases the bundle; the assets already taken from it stay.
		/// </summary>
		public static void UnloadAssetBundle(string strBundleName) {
			AssetBundleLoadOperation pOperation;
			if(s_dct_strBundle_to_pLoadOperation.TryGetValue(strBundleName, out pOperation)) {
				if(pOperation.AssetBundle != null) {
					pOperation.AssetBundle.Unload(false);
				}
				s_dct_strBundle_to_pLoadOperation.Remove(strBundleName);
			}
		}
	}
}
