/*
 * Answers store questions for each resource. It reports whether the resource has an in-app
 * purchase entry in JSONData. For non-IAP items it gives the gain, the cost and the cost resource,
 * each looked up in EconomyManager with RESOURCE and INDEX contexts. The number of non-IAP items
 * is found by probing indexes from 0 until the gain collection comes back zeroed.
 */
using System.Collections.Generic;

namespace RALREVAN
{
    public class ResourceStoreManager : GameComponent
    {
		// Private Static Variables

		private static ResourceStoreManager s_instance;

		// Constructors

        public ResourceStoreManager()
		{
			s_instance = this;
		}

		// Static Constructors

        static ResourceStoreManager()
		{

		}

		// GameComponent Implementation

		public static ResourceStoreManager Get
		{
			get { return s_instance; }
		}

        ~ResourceStoreManager()
		{
			if (s_instance == this)
			{
				s_instance = null;
			}
		}

		// Public Methods

        public bool HasIAP(string strResourceCode)
        {
            return JSONData.Get.IAP_Base.IAP_Resources.ContainsKey(strResourceCode);
        }

        public long NonIAP_GetStoreItemValue(string strResourceCode, int iStoreIndex)
        {
            Dictionary<string, object> dct_pExtraContexts = new Dictionary<string, object>();
            dct_pExtraContexts.Add("RESOURCE", strResourceCode);
            dct_pExtraContexts.Add("INDEX", iStoreIndex);

            return EconomyManager.Get.GetResourceCollection("ResourceStore_Gain", dct_pExtraContexts, false, false).GetResourceCount(strResourceCode);
        }

        public int NonIAP_GetNumStoreItems(string strResourceCode)
        {
            int iIndex = 0;

            Dictionary<string, object> dct_pExtraContexts = new Dictionary<string, object>();
            dct_pExtraContexts.Add("RESOURCE", strResourceCode);

            while (true)
            {
                // Uses the indexer, not Add, because the same dictionary is reused for every probe
                // and Add would throw on the second INDEX.
                dct_pExtraContexts["INDEX"] = iIndex;

                // Gains at indexes 0, 1 and 2 and a zeroed one at 3 give 3 items; the loop ends
                // only when a zeroed collection comes back.
                if (EconomyManager.Get.GetResourceCollection("ResourceStore_Gain", dct_pExtraContexts, false, false).IsZeroed())
                {
                    break;
                }

                iIndex++;
            }

            return iIndex;
        }
    
        public long NonIAP_GetStoreItemCost(string strResourceCode, int iStoreIndex)
        {
            Dictionary<string, object> dct_pExtraContexts = new Dictionary<string, object>();
            dct_pExtraContexts.Add("RESOURCE", strResourceCode);
            dct_pExtraContexts.Add("INDEX", iStoreIndex);

            // The cost collection is expected to hold a single resource. Its count here and its
            // code from NonIAP_GetStoreItemResourceForCost together describe one price.
            return EconomyManager.Get.GetResourceCollection("ResourceStore_Cost", dct_pExtraContexts, false, false).GetResourceCountOfOnlyResource();
        }

        public string NonIAP_GetStoreItemResourceForCost(string strResourceCode, int iStoreIndex)
        {
            Dictionary<string, object> dct_pExtraContexts = new Dictionary<string, object>();
            dct_pExtraContexts.Add("RESOURCE", strResourceCode);
            dct_pExtraContexts.Add("INDEX", iStoreIndex);

            return EconomyManager.Get.GetResourceCollection("ResourceStore_Cost", dct_pExtraContexts, false, false).GetOnlyResource();
        }
    }
}
