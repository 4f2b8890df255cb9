/*
 * Builds one row of the market create-sale list showing a single resource code and its count. The
 * whole row is built on the AlwaysOnTop render layer.
 */
using UnityEngine;
using RALREVAN.TK2D;

namespace RALREVAN.WB {
    public class MenuEntry_CreateSaleInventory : MenuEntry_Base {
        #region Constructor
        public MenuEntry_CreateSaleInventory(ScrollableMenu pScrollableMenu, string strResourceCode, long iCount) {
            // Everything built here goes on the AlwaysOnTop render layer; the Pop at the end must
            // match this Push.
            MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AlwaysOnTop);

            Create(pScrollableMenu, pScrollableMenu.ScrollableMenuConfig, pScrollableMenu.ContentObject, pScrollableMenu.Entries.Count);

            this.SetBackgroundAsset((string)null);

            // Wraps the single code and count in a new collection so the shared grid widget can
            // display it.
            ResourceCollection pCost = new ResourceCollection();
            pCost.AddResourceCount(strResourceCode, iCount);

            UIResourceCostList pResourceGrid = new UIResourceCostList(
                pResourceCollection: pCost,
                pConfig            : JSONData.Get.Menus_WB.PlayerMarket_CreateSale.Entry_ResourceGrid,
                iDepth_Local       : 3,
                strIconContext     : "Inventory Icon",
                pParentTransform   : this.ParentTransform);

            // The grid is handed to the base class, which is why this class keeps no field for it
            // and Destroy only calls the base.
            SetResourceDisplay(pResourceGrid);

            // Register
            pScrollableMenu.AddEntry(this);

            MTLTK2D.Get.PopRenderLayer();
        } // end MenuEntry_CreateSaleInventory()
        #endregion // Constructor
        
        #region Finalize/Cleanup
        public override void Destroy()
        {
            base.Destroy();
        } // end Destroy()
        #endregion
    } // end MenuEntry_CreateSaleInventory
} // end namespace
