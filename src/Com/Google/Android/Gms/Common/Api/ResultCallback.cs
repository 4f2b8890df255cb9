namespace Com.Google.Android.Gms.Common.Api {
	/// <summary>
	/// <para>General callback interface that receives <code>Result</code> objects. </para>
	/// </summary>
	public interface ResultCallback<R>
		where R : global::Com.Google.Android.Gms.Common.Api.Result {

		/// <java-name>
		/// onResult
		/// </java-name>
		void onResult(R arg0);
	}
}
