/*
 * Runs asset bundle downloads, scene loads and asset loads as coroutines that a caller can yield
 * on or poll. CoroutineWrapper wraps an operation's work in an EnumeratorWrapper and starts it on
 * the engine's coroutine host. As an IEnumerator itself, it keeps returning true until that work
 * ends, so a caller's coroutine waits on it. Each static factory on AssetBundleLoadOperation
 * creates an operation, passes one of its Impl coroutines to SetCoroutine and returns the
 * operation at once. Each Impl first runs DownloadBundle, then loads a scene or asset from the
 * bundle, and stops early once Error is set. The manifest variant fetches without the cache and,
 * on success, stores the manifest that the default CreateDownload later reads for bundle hashes.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;

using RALREVAN;

namespace AssetBundles {
	public abstract class CoroutineWrapper : IEnumerator {

		/// <summary>
		/// Forwards each step to the inner enumerator. On the first step where the inner enumerator
		/// has nothing left, it sets Done and calls the completion callback, so OnComplete runs in
		/// the frame the work ends.
		/// </summary>
		private class EnumeratorWrapper : IEnumerator {

			public EnumeratorWrapper(IEnumerator pFunc, System.Action pOnComplete) {
				m_pEnumerator = pFunc;
				m_pOnComplete = pOnComplete;
			}

			public bool Done { get; private set; }
			public object Current { get { return m_pEnumerator.Current; } }

			public bool MoveNext() {
				if(m_pEnumerator.MoveNext()) {
					return true;
				} else {
					this.Done = true;
					m_pOnComplete();
					return false;
				}
			}

			public void Reset() { m_pEnumerator.Reset(); }

			private IEnumerator m_pEnumerator;
			private System.Action m_pOnComplete;
		}

		/// <summary>
		/// Set only by SetCoroutine, which must run before Done or MoveNext are used, since both
		/// read it.
		/// </summary>
		private EnumeratorWrapper m_pEnumerator;

		protected CoroutineWrapper() {
		}

		public bool Done { get { return m_pEnumerator.Done; } }
		/// <summary>
		/// Always null, so a coroutine that yields this operation just waits one frame per step.
		/// </summary>
		public object Current { get { return null; } }

		/// <summary>
		/// True while the wrapped work is still running; the engine then steps this again next
		/// frame, without ever stepping the inner work itself.
		/// </summary>
		public bool MoveNext() {
			return !this.Done;
		}

		public void Reset() {
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// The wrapper calls this instance's OnComplete, so a subclass override runs when the work
		/// started here finishes.
		/// </summary>
		protected void SetCoroutine(IEnumerator pEnumerator) {
			m_pEnumerator = new EnumeratorWrapper(pEnumerator, this.OnComplete);
			RALREVANEngine.Get.StartCoroutine(m_pEnumerator);
		}

		/// <summary>
		/// Does nothing by default; the manifest operation overrides it to publish the loaded
		/// manifest.
		/// </summary>
		protected virtual void OnComplete() { }
	}


	/// <summary>
	/// Handles downloads of new asset bundles.
	/// </summary>
	public class AssetBundleLoadOperation : CoroutineWrapper {

		/// <summary>
		/// Used only by LoadAssetManifest.
		/// </summary>
		private class AssetBundleLoadManifestOperation : AssetBundleLoadOperation {

			public AssetBundleLoadManifestOperation () : base() {}


			protected override void OnComplete() {
				// Stores the manifest only when no download or load error was recorded.
				if(m_strError == null) {
					Debug.Log("Finished downloading manifest");
					AssetBundleManager.AssetBundleManifestObject = (AssetBundleManifest)Asset;
				}
			}

			/// <summary>
			/// Downloads the URL directly instead of using the default CreateDownload, which reads
			/// the manifest hash from AssetBundleManifestObject, the very value this operation
			/// sets.
			/// </summary>
			protected override WWW CreateDownload(string strAssetBundleName) {
				string finalURL = CreateURL(strAssetBundleName);
				return new WWW(finalURL);
			}
		}

		private UnityEngine.Object m_pAsset;
		private AssetBundle        m_pBundle;
		private WWW                m_pDownload;
		private bool               m_bWasCached;
		private string             m_strError;

		/// <summary>
		/// Private, so operations come only from the static factories and the nested manifest
		/// subclass.
		/// </summary>
		private AssetBundleLoadOperation() {}

		public UnityEngine.Object Asset          { get { return m_pAsset; } }
		public AssetBundle        AssetBundle    { get { return m_pBundle; } }
		/// <summary>
		/// True only while this operation owns a WWW for a bundle that wasn't already in the cache;
		/// an operation sharing another's bundle never sets m_pDownload and reports false.
		/// </summary>
		public bool               Downloading    { get { return !m_bWasCached && m_pDownload != null; } }
		public float              DownloadProgress {
			get {
				// Reports 1.0 whenever there is no WWW: before the download starts, after it is
				// disposed, and for an operation that shares another's bundle.
				return m_pDownload != null ? m_pDownload.progress : 1.0f;
			}
		}
		public string             Error          { get { return m_strError; } }

		/// <summary>
		/// Either downloads the bundle itself or, when pExistingOperation is given, waits on that
		/// operation. In both cases it ends with m_pBundle set or m_strError set.
		/// </summary>
		private IEnumerator DownloadBundle(string strBundleName, AssetBundleLoadOperation pExistingOperation) {

			if(pExistingOperation == null) {
				// We create a new download object, let us wait until this operation is complete
				m_pDownload = CreateDownload(strBundleName);

				// Polls once per frame until the WWW finishes or reports an error.
				while(!m_pDownload.isDone && m_pDownload.error == null) {
					yield return null;
				}

				// On failure, it copies the message, releases the WWW and stops, leaving m_pBundle
				// null.
				if(m_pDownload.error != null) {
					m_strError = m_pDownload.error;
					m_pDownload.Dispose();
					m_pDownload = null;
					yield break;
				}
				// The bundle is read before Dispose, and m_pDownload is cleared so Downloading and
				// DownloadProgress report the finished state.
				m_pBundle = m_pDownload.assetBundle;
				m_pDownload.Dispose();
				m_pDownload = null;
			} else {
				// Shares the bundle already being fetched by another operation instead of starting
				// a second download, and waits until that operation has set it or failed.
				while(pExistingOperation.m_pBundle == null && pExistingOperation.m_strError == null) {
					yield return null;
				}
				// A failure in the shared operation becomes this operation's failure as well.
				if(pExistingOperation.m_strError != null) {
					m_strError = pExistingOperation.m_strError;
					yield break;
				}
				// Both operations now refer to the same AssetBundle object.
				m_pBundle = pExistingOperation.m_pBundle;
			}
		}

		//--------------------------------------------------
		public static AssetBundleLoadOperation LoadLevel(string strBundleName, string strLevelName, bool bIsAdditive, AssetBundleLoadOperation pExistingOperation) {
			AssetBundleLoadOperation op = new AssetBundleLoadOperation();
			// The coroutine starts here; the caller gets the operation back right away and can
			// yield it or poll Done and Error.
			op.SetCoroutine(op.LoadLevelImpl(strBundleName, strLevelName, bIsAdditive, pExistingOperation));
			return op;
		}

		private IEnumerator LoadLevelImpl(string strBundleName, string strLevelName, bool bIsAdditive, AssetBundleLoadOperation pExistingOperation) {

			// Runs the download as a nested coroutine and resumes once it has finished, whether or
			// not it succeeded.
			yield return RALREVANEngine.Get.StartCoroutine(DownloadBundle(strBundleName, pExistingOperation));

			if(m_strError != null) {
				yield break;
			}

			// Additive loading keeps the scenes already open; otherwise Unity's default single
			// mode replaces them.
			if(bIsAdditive) {
				yield return SceneManager.LoadSceneAsync(strLevelName, LoadSceneMode.Additive);
			} else {
				yield return SceneManager.LoadSceneAsync(strLevelName);
			}

		}

		//--------------------------------------------------
		public static AssetBundleLoadOperation LoadAsset<T>(string strBundleName, string strAssetName, AssetBundleLoadOperation pExistingOperation) where T : Object {
			AssetBundleLoadOperation op = new AssetBundleLoadOperation();
			op.SetCoroutine(op.LoadAssetImpl<T>(strBundleName, strAssetName, pExistingOperation));
			return op;
		}

		//--------------------------------------------------
		public static AssetBundleLoadOperation LoadAssetManifest(string bundleName, string assetName) {
			// Created as the manifest subclass, so its OnComplete stores the result, and its
			// CreateDownload skips the manifest hash lookup.
			AssetBundleLoadOperation op = new AssetBundleLoadManifestOperation();
			op.SetCoroutine(op.LoadAssetImpl<AssetBundleManifest>(bundleName, assetName, null));
			return op;
		}

		private IEnumerator LoadAssetImpl<T>(string strBundleName, string strAssetName, AssetBundleLoadOperation pExistingOperation) where T : Object {

			// Waits for the bundle the same way LoadLevelImpl does.
			yield return RALREVANEngine.Get.StartCoroutine(DownloadBundle(strBundleName, pExistingOperation));

			if(m_strError != null) {
				yield break;
			}

			if(!string.IsNullOrEmpty(strAssetName)) {	// Added so that we don't need a dummy asset if we want all assets
				// With a null or empty name, only the bundle is fetched; AssetBundle is set and
				// Asset stays null.
				AssetBundleRequest request = m_pBundle.LoadAssetAsync<T>(strAssetName);
				yield return request;
				m_pAsset = request.asset;
			}
		}

		/// <summary>
		/// Escapes the bundle name only when no server override is configured. For example, a name
		/// containing a space or '/' gets percent-encoded before being appended to
		/// BaseDownloadingURL.
		/// </summary>
		private static string CreateURL(string strAssetBundleName) {

			if(string.IsNullOrEmpty(DebugOptions.Get.AssetBundleServerOverride)) {
				strAssetBundleName = WWW.EscapeURL(strAssetBundleName);
			}
			return AssetBundleManager.BaseDownloadingURL + strAssetBundleName;
		}

		/// <summary>
		/// Determines how to create a WWW object to load the asset bundle.
		/// Subclasses can override this to, for example, change how a bundle URL is determined.
		/// </summary>
		protected virtual WWW CreateDownload(string strAssetBundleName) {
			// Requires the manifest to have been loaded first, since its hash selects the cached
			// version to use.
			AssetBundleManifest abm = AssetBundleManager.AssetBundleManifestObject;
			string finalURL = CreateURL(strAssetBundleName);
			Hash128 hash = abm.GetAssetBundleHash(strAssetBundleName);
			// Checked before the download starts, so Downloading stays false for a bundle served
			// from the cache.
			m_bWasCached = Caching.IsVersionCached(finalURL, hash);
			return WWW.LoadFromCacheOrDownload(finalURL, hash);
		}
	}
}
