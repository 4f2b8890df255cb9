/*
 * Builds a popup offering three purchase quantities plus Decline and Close. Each purchase button
 * stores a zero-based index that selects the price from PennysParcelsManager. The purchase runs as
 * a manager-tracked coroutine that reports the item only when the transaction succeeds. Decline
 * notifies the manager and Close does not, but every choice disables all five buttons and closes
 * the menu.
 */
using UnityEngine;
using System.Collections;
using Dalvatia;
using RALREVAN;
using RALREVAN.Util;
using RALREVAN.TK2D;
using RALREVAN.WB;

namespace Game
{
    public class Menu_Penny_PurchaseItem : RALREVAN.TK2D.Menu_Base
    {
        public class JSON_Config : JSON_Base
        {
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
            
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_PurchaseQuantity_1;
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_PurchaseQuantity_2;
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_PurchaseQuantity_3;
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Decline;
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Close;
        }
        
        /// <summary>
        /// Single live instance. The finalizer clears it only if it still refers to this object.
        /// </summary>
        public static Menu_Penny_PurchaseItem Get { get { return s_instance; } }
        
        public Menu_Penny_PurchaseItem() : base() { s_instance = this; }
        ~Menu_Penny_PurchaseItem() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
        
        public void Create()
        {
            m_jConfig = JSONData.Get.Menus_Game.Penny_PurchaseItem;

            MTLTK2D.Get.PushRenderLayer((int)MTLTK2D.RenderLayer.UI_Overlay);
            Create("Menu Penny Purchase Item", (int)SpriteDepth.Menu_Penny_PurchaseItem_MinDepth, (int)SpriteDepth.Menu_Penny_PurchaseItem_TouchInterceptor, m_jConfig.MenuConfig);
            
            Button pButton = CreateButton("Purchase_1", m_jConfig.ButtonConfig_PurchaseQuantity_1, OnClick_Purchase);
            // Indices are zero-based, so Purchase_1 maps to 0 and Purchase_3 maps to 2. These are
            // the values GetPriceOfItems and Notify_ItemPurchased receive.
            pButton.ButtonInfo = 0;
            
            pButton = CreateButton("Purchase_2", m_jConfig.ButtonConfig_PurchaseQuantity_2, OnClick_Purchase);
            pButton.ButtonInfo = 1;
            
            pButton = CreateButton("Purchase_3", m_jConfig.ButtonConfig_PurchaseQuantity_3, OnClick_Purchase);
            pButton.ButtonInfo = 2;

            CreateButton("Decline", m_jConfig.ButtonConfig_Decline, OnClick_Decline);
            CreateButton("Close", m_jConfig.ButtonConfig_Close, OnClick_Close);
            
            MTLTK2D.Get.PopRenderLayer();
        }

        public override void Destroy() { base.Destroy(); }
        
        private void OnClick_Purchase(tk2dUIItem pItem)
        {
            int iIndex = (int)pItem.GetComponent<Button>().ButtonInfo;
            // The manager tracks the charge, since this menu closes before the player may pay.
            RALREVANEngine.Get.StartCoroutine(PennysParcelsManager.Get.TrackCoroutine(Handle_Purchase(iIndex)));
            DisableButtonsAndClose();
        }
        /// <summary>
        /// Waits for the transaction, including any alternate offer, and calls Notify_ItemPurchased
        /// only on Success. Other outcomes report nothing.
        /// </summary>
        private IEnumerator Handle_Purchase(int iIndex)
        {
            ResourceTransactionManager.ResourceTransactionResult pResult = new ResourceTransactionManager.ResourceTransactionResult();
            // pResult is filled in by the transaction coroutine and is read only after this yield
            // returns.
            yield return RALREVANEngine.Get.StartCoroutine(PennysParcelsManager.Get.TrackCoroutine(ResourceTransactionManager.Get.AttemptResourceTransactionOrOfferAlternateTransaction(PennysParcelsManager.Get.GetPriceOfItems(iIndex), "Default", pResult, "PennysParcels")));
            if (pResult.State == ResourceTransactionManager.TransactionResults.Success)
            {
                PennysParcelsManager.Get.Notify_ItemPurchased(iIndex);
            }
        }
        /// <summary>
        /// Unlike Close, Decline tells the manager that the item was refused before the menu shuts.
        /// </summary>
        private void OnClick_Decline(tk2dUIItem pItem)
        {
            PennysParcelsManager.Get.Notify_ItemDeclined();
            DisableButtonsAndClose();
        }
        private void OnClick_Close(tk2dUIItem pItem) { DisableButtonsAndClose(); }
        
        /// <summary>
        /// Disabling every collider before Close keeps further taps from starting a second purchase
        /// or notification during closing.
        /// </summary>
        private void DisableButtonsAndClose ()
        {
            GetButton("Purchase_1").DisableCollider();
            GetButton("Purchase_2").DisableCollider();
            GetButton("Purchase_3").DisableCollider();
            GetButton("Decline").DisableCollider();
            GetButton("Close").DisableCollider();
            Close();
        }
        
        // private
        private JSON_Config m_jConfig = null;

        private static Menu_Penny_PurchaseItem s_instance = null;
    }
}
