/*
 * Describes in-app purchase configuration: text keys and messages for the disabled state, plus
 * product arrays grouped under string keys.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace RALREVAN {
	public class JSON_IAP_Base : RALREVAN.Util.JSON_Base {

		public string IAPDisabled_FloatTextKey;
		public string IAPDisabled_ResourceDetail_FloatTextKey;
		public string IAPDisabled_NoResourceMessage;
		public string IAPDisabled_ResourceDetailMessage;
		public Dictionary<string, JSON_Product[]> IAP_Resources;

		public class JSON_Product {
			public Dictionary<string, string> ProductIds;
			public string EconomyContext_Product;
			public string EconomyContext_Cost;
			/// <summary>
			/// Separate iOS and Android cost strings sit alongside the general cost.
			/// </summary>
			public string EconomyContext_Cost_PostCut_iOS;
			public string EconomyContext_Cost_PostCut_Android;
		}
	}
}
