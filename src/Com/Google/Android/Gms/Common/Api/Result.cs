namespace Com.Google.Android.Gms.Common.Api {
	/// <summary>
	/// <para>Base interface for an object holding the result of an API call. Specific APIs may extend this interface to provide additional methods for accessing more information about the result of an API call. </para>
	/// </summary>
	public interface Result {

		/// <summary>
		/// <para>Returns a Status indicating if the corresponding API call succeeded or not. </para>
		/// </summary>
		/// <java-name>
		/// getStatus
		/// </java-name>
		global::Com.Google.Android.Gms.Common.Api.Status getStatus();
	}
}
