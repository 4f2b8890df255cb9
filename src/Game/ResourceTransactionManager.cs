/*
 * Replaces parts of the base resource transaction flow. Whether missing resources count as free is
 * decided by the tutorial manager. When a cost check finds missing resources, one of two menus is
 * shown. If any missing resource maps to a production good spec whose Category is "Utilities", a
 * dedicated menu for that good opens and the coroutine waits until it closes. Otherwise the base
 * not-enough-resources menu flow runs. The constructor stores the instance in a static field so
 * other code can reach it through Get.
 */
using RALREVAN;
using RALREVAN.WB;
using System.Collections;

namespace Game
{
    public class ResourceTransactionManager : global::RALREVAN.WB.ResourceTransactionManager
    {
        // *** Singleton ***
        private static ResourceTransactionManager s_instance;

        public ResourceTransactionManager()
        {
            // Each construction overwrites the shared instance, so Get returns the most recently
            // constructed manager.
            s_instance = this;
        }

        /// <summary>
        /// An explicit static constructor, even an empty one, makes the runtime run static
        /// initialization at first use of the type rather than at an earlier, unspecified time.
        /// </summary>
        static ResourceTransactionManager() { }

        public static ResourceTransactionManager Get
        {
            get { return s_instance; }
        }

        ~ResourceTransactionManager()
        {
            // Clears the shared reference only while it still points at this object, so a newer
            // instance set by a later constructor stays reachable through Get.
            if (ReferenceEquals(s_instance, this))
                s_instance = null;
        }

        protected override bool AreMissingResourcesFree(string strContext)
        {
            // Delegates the whole decision to the tutorial manager, passing the context string
            // through unchanged; no base logic is consulted.
            return TutorialManager.Get.IsMissingResourcesFree(strContext);
        }

        // missing utilities show their own menu instead of the not enough resources menu
        protected override IEnumerator CheckCost_DisplayMenu(ResourceCollection pResources_Required, string strHCDescriptionContext,
            ResourceTransactionResult pResult, bool bChargeTransaction, string strSecondaryContext,
            bool bResourceStoreAlwaysOnTop, ResourceCollection pResources_Missing, ResourceCollection pResources_AlternateCost)
        {
            bool bDisplayNotEnoughResources = true;
            ProductionGoodSpec pSpec = null;
            // Codes with no production good spec are skipped. The loop stops at the first utility,
            // and pSpec then holds that spec for the menu. If the missing collection is empty, the
            // flag stays true and the base menu is used.
            foreach (var strResourceCode in pResources_Missing.GetResourceCodes())
            {
                pSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(strResourceCode);
                if (pSpec != null)
                {
                    if (pSpec.Category == "Utilities")
                    {
                        bDisplayNotEnoughResources = false;
                        break;
                    }
                }
            }
            if (bDisplayNotEnoughResources)
            {
                // Yielding the base coroutine lets the Unity coroutine runner finish the base menu
                // flow before this coroutine completes.
                yield return base.CheckCost_DisplayMenu(pResources_Required, strHCDescriptionContext,
                    pResult, bChargeTransaction, strSecondaryContext, bResourceStoreAlwaysOnTop, pResources_Missing, pResources_AlternateCost);            
            }
            else
            {
                // pSpec is the utility spec the loop stopped on. It is passed together with the
                // full missing collection, so the menu receives every missing resource, not only
                // the utility.
                Menu_NoPresources pMenu = Menu_NoPresources.Get;
                pMenu.Create(pSpec, pResources_Missing);
                // block until closed
                while (pMenu.Showing)
                {
                    yield return CoroutineCaches.NextFrame;
                }
            }
        }
    }
}
