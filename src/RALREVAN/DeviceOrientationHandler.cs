/*
 * Holds the screen orientation and a landscape flag as static state behind a handle to the
 * last-constructed instance. Subclasses write that state through the protected field and the
 * protected IsLandscape setter, and any caller reads it through the static properties.
 */
using UnityEngine;

namespace RALREVAN
{
	public class DeviceOrientationHandler : GameComponent
	{
		// Fields.
		private static DeviceOrientationHandler s_instance;
		
		protected static ScreenOrientation m_eOrientation;
		private static bool m_bIsLandscape;


		// Constructors.
		#region

		public DeviceOrientationHandler()
		{
			s_instance = this;
		}
		
		static DeviceOrientationHandler ()
		{
		}


		#endregion
		// Properties.
		public static DeviceOrientationHandler Get
		{
			get
			{
				return s_instance;
			}
		}
		public static bool IsLandscape
		{
			get
			{
				return m_bIsLandscape;
			}
			protected set
			{
				m_bIsLandscape = value;
			}
		}
		public static ScreenOrientation Orientation
		{
			get
			{
				return m_eOrientation;
			}
		}


		// Finalizers.
		~DeviceOrientationHandler ()
		{
			// Clears the handle only while it still names this object.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
	}
}
