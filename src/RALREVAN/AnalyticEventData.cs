/*
 * Gathers analytic event fields as string key/value pairs. Derived classes override ToEventData to
 * push their fields through AddToEventData into the shared eventData dictionary, then return it.
 */
using System.Collections.Generic;

namespace RALREVAN
{
	/// <summary>
	/// To be derived concretely per-game
	/// </summary>
	public abstract class AnalyticEventData
	{
		#region OBJECT
		/**********************************************/
		/**                  OBJECT                  **/
		/********************************************/
		protected AnalyticEventData()
		{
		}

		#endregion

		#region METHODS_PUBLIC 

		public void AddToEventData( string keyName, object valueData )
		{
			// Dictionary.Add throws on a key already present, and ToString throws when valueData
			// is null, so each key can go in only once and every value must be set.
			eventData.Add(keyName, valueData.ToString());
		}

		#endregion

		#region METHODS_PRIVATE 

		public abstract Dictionary<string, string> ToEventData();

		protected Dictionary<string, string> eventData = new Dictionary<string, string>();

		#endregion
	}

	public class AnalyticEventData_DeviceInfo : AnalyticEventData
	{
		public string DeviceModel;
		public string DeviceType;
		public string OS;
		public string OS_Version;
		public string GraphicsDeviceVersion;
		public string BundleID;
        public string APIHost;

		#region METHODS_OVERRIDE
		public override Dictionary<string, string> ToEventData()
		{
			AddToEventData("DEVICE_MODEL", this.DeviceModel);
			AddToEventData("DEVICE_TYPE", this.DeviceType);
			AddToEventData("OS", this.OS);
			AddToEventData("OS_VERSION", this.OS_Version);
			AddToEventData("GRAPHICS_DEVICE_VERSION", this.GraphicsDeviceVersion);
			AddToEventData("BUNDLE_ID", this.BundleID);
			AddToEventData("API_HOST", this.APIHost);
			// The returned dictionary is this instance's own field, so a second ToEventData call
			// on the same object adds the same keys again and Add throws.
			return eventData;
		}
		#endregion
	}
}
