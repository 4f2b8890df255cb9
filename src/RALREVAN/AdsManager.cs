using System;

namespace RALREVAN
{
	/// <summary>
	/// Manages an interface to service ads.
	/// 
	/// keep an eye out for new info: https://unity3d.com/ads-engagement-guidelines
	/// </summary>
	public class AdsManager : GameComponent
	{
		//Event raised after the user has decided to play (or not play) an ad
		public delegate void AdComplete(bool bAdWasWatched);
		/// <summary>
		/// Raised after a preload attempt with whether an ad can now be played.
		/// </summary>
		public delegate void PreloadComplete(bool bAdIsAvailable);

		/**********************************************/
		/**                GameObject               **/
		/********************************************/
		public AdsManager()
		{
			// The newest instance replaces the static one used by Get.
			s_instance = this;
		}

		~AdsManager()
		{
			if (ReferenceEquals(s_instance, this))
			{
				s_instance = null;
			}
		}

		public static AdsManager Get
		{
			get { return s_instance; }
		}

		/**********************************************/
		/**                PUBLIC MEMBERS            **/
		/********************************************/
		public bool AdIsAvailable
		{
			// This is false until a service has been registered.
			get { return m_pAdService != null && m_pAdService.AdIsAvailable; }
		}

		/// <summary>
		/// This method registers a service to handle calls to play an ad on the manager side.
		/// </summary>
		public void RegisterManager<T>() where T : IAdService
		{
			// A second registration replaces the earlier service. The earlier one is not
			// unregistered here.
			m_pAdService = Activator.CreateInstance<T>();
			m_pAdService.Register();
		}

		/// <summary>
		/// Play an ad
		/// </summary>
		public void PlayAd(AdComplete callback)
		{
			if (m_pAdService != null)
			{
				// With no service registered, nothing happens and the callback is never called.
				m_pAdService.PlayAd(callback);
			}
		}

		/// <summary>
		/// Preload an available ad.
		/// This might only be supported by specific backends.
		/// </summary>
		public void PreloadAd(PreloadComplete callback = null)
		{
			if (m_pAdService != null)
			{
				// With no service registered the callback is never invoked, so callers must not
				// wait on it.
				m_pAdService.PreloadAd(callback);
			}
		}

		/**********************************************/
		/**                PRIVATE MEMBERS           **/
		/********************************************/
		private static AdsManager s_instance;
		private IAdService m_pAdService;
	}
}
