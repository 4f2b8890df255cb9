namespace RALREVAN.TK2D
{
	/// <summary>
	/// Receives the asset bundle loading events of MTLTK2D and keeps the download progress for the
	/// splash screen. The events do nothing here; a game layer derives from this to show them.
	/// </summary>
	public class AssetBundleHelper : GameComponent
	{
		private static AssetBundleHelper s_instance;

		/// <summary>
		/// Progress of the current download, from 0 to 1.
		/// </summary>
		private float m_fAssetBundleDownloadProgress = 0f;

		public AssetBundleHelper()
		{
			s_instance = this;
		}

		~AssetBundleHelper()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public static AssetBundleHelper Get
		{
			get { return s_instance; }
		}

		public float AssetBundleDownloadProgress
		{
			get { return m_fAssetBundleDownloadProgress; }
		}

		public void UpdateAssetBundleDownloadProgress(float f0to1_Progress)
		{
			m_fAssetBundleDownloadProgress = f0to1_Progress;
		}

		public virtual void HandleStartedLoadingFromCache()
		{
		}

		public virtual void HandleFinishedLoadingFromCache()
		{
		}

		public virtual void HandleStartedDownloading()
		{
		}

		public virtual void HandleFinishedDownloading()
		{
		}
	}
}
