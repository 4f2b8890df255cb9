/*
 * Builds a popup of hire choices, one entry per configured position. Every entry except the last
 * shows a service duration, a Hire button and a cost grid for service index i, and the last entry
 * is a "do not hire" choice. Hiring starts a payment coroutine tracked by PennysParcelsManager,
 * which is told about the hire only if the transaction succeeds, and the menu closes at once. Each
 * entry's objects hang under a root GameObject kept in m_lst_pEntryRoots and destroyed after
 * base.Destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Dalvatia;
using RALREVAN;
using RALREVAN.Util;
using RALREVAN.TK2D;
using RALREVAN.WB;

namespace Game
{
    public class Menu_Penny_HireServices : RALREVAN.TK2D.Menu_Base
    {
        public class JSON_Config : JSON_Base
        {
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
            public JSON_Config.JSON_EntryConfig EntryConfig;
            public RALREVAN.ScreenVector2[] EntryPositions;
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Close;

            public class JSON_EntryConfig : JSON_Base
            {
                public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SlicedSpriteConfig_Background;
                public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_ServiceTime;
                public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Hire;
                public RALREVAN.TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGridConfig_Cost_HireButton;
                public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_DoNotHire;
                public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_DoNotHire;
            }
        }
        
        /// <summary>
        /// Compared with the other Penny menus, this layout adds slots 13 to 16 for the cost grid,
        /// which pushes every later depth up by four.
        /// </summary>
        public enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,

            Scroller_Min = 0,
            Scroller_Max = 12,
            ResourceGrid_Min = 13,
            ResourceGrid_Max = 16,
            Text = 17,
            Text_Outline = 18,
            ButtonDecal = 19,
            Button = 20,
            Rectangle_Front = 21,
            Rectangle_Mid = 22,
            Rectangle_Back = 23,
            Background = 24,
            
            COUNT = 25,
            LAST = Background,
        }

        /// <summary>
        /// Any base depth not listed, including Scroller_Min, resolves to 0.
        /// </summary>
        public override int ResolveLocalSpriteDepth(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            switch (eLocalSpriteDepth)
            {
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Scroller_Max: return (int)LocalSpriteDepth.Scroller_Max;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.ButtonDecal: return (int)LocalSpriteDepth.ButtonDecal;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Button: return (int)LocalSpriteDepth.Button;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Text: return (int)LocalSpriteDepth.Text;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Text_Outline: return (int)LocalSpriteDepth.Text_Outline;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Front: return (int)LocalSpriteDepth.Rectangle_Front;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Mid: return (int)LocalSpriteDepth.Rectangle_Mid;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Back: return (int)LocalSpriteDepth.Rectangle_Back;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Background: return (int)LocalSpriteDepth.Background;
            }
            
            return (int)LocalSpriteDepth.Scroller_Min;
        }
        
        /// <summary>
        /// Single live instance. The finalizer clears it only if it still refers to this object.
        /// </summary>
        public static Menu_Penny_HireServices Get { get { return s_instance; } }
        
        public Menu_Penny_HireServices() : base() { s_instance = this; }
        ~Menu_Penny_HireServices() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
        
        public void Create()
        {
            m_jConfig = JSONData.Get.Menus_Game.Penny_HireServices;

            MTLTK2D.Get.PushRenderLayer((int)MTLTK2D.RenderLayer.UI_Overlay);
            Create("Menu Penny Hire Services", (int)SpriteDepth.Menu_Penny_HireServices_MinDepth, (int)SpriteDepth.Menu_Penny_HireServices_TouchInterceptor, m_jConfig.MenuConfig);

            // N positions give N - 1 hire services, indexed 0 to N - 2, plus the do-not-hire entry
            // last. Four positions give Hire_0, Hire_1, Hire_2 and DoNotHire.
            int iCount = m_jConfig.EntryPositions.Length;
            for (int i = 0; i < iCount; i++)
            {
                // Each entry gets its own root so the entry can be placed at EntryPositions[i].
                // Its background, text and button are reparented under this root before being
                // placed at their own config Pos.
                GameObject pParent = MTLTK2D.Get.CreateEmptyGameObject("Entry", PositionParent);
                m_lst_pEntryRoots.Add(pParent);
                pParent.transform.SetLocalDepth(0);
                pParent.transform.SetPositionXY(m_jConfig.EntryPositions[i].V2);
                
                tk2dSlicedSprite pBackground = CreateSlicedSprite(m_jConfig.EntryConfig.SlicedSpriteConfig_Background);
                pBackground.transform.SetParent(pParent.transform);
                pBackground.SetPositionXY(m_jConfig.EntryConfig.SlicedSpriteConfig_Background.Pos.V2);
                
                if (i < iCount - 1)
                {
                    // Service i's total duration is formatted in days, hours, minutes and seconds.
                    string strServiceTime = Text.GetTimeText(PennysParcelsManager.Get.GetTotalDurationOfService(i), Text.TimeFormat.Days_Hours_Minutes_Seconds);
                    RALREVANText pText = SetText("ServiceTime_" + i.ToString(), m_jConfig.EntryConfig.TextConfig_ServiceTime, strServiceTime);
                    pText.transform.SetParent(pParent.transform);
                    pText.SetPositionXY(m_jConfig.EntryConfig.TextConfig_ServiceTime.Pos.V2);
                    
                    Button pButton = CreateButton("Hire_" + i.ToString(), m_jConfig.EntryConfig.ButtonConfig_Hire, OnClick_Hire);
                    pButton.transform.SetParent(pParent.transform);
                    pButton.SetPositionXY(m_jConfig.EntryConfig.ButtonConfig_Hire.Pos.V2);
                    // The service index is stored on the button and read back by OnClick_Hire.
                    pButton.ButtonInfo = i;
                    
                    // Price grid for service i, parented to the entry root at ResourceGrid_Min.
                    // Registering it with the button's animation makes it move with the button.
                    UIResourceCostList pCostGrid = new UIResourceCostList(PennysParcelsManager.Get.GetPriceOfService(i), m_jConfig.EntryConfig.ResourceGridConfig_Cost_HireButton, (int)LocalSpriteDepth.ResourceGrid_Min, "Penny's Parcels Hire Cost Icon", pParent.transform);
                    pButton.RegisterAnimation("Default", pCostGrid.ParentObject.transform, true, false);
                }
                else
                {
                    // The last entry always takes this branch, giving a single DoNotHire button
                    // with its label animated alongside it.
                    Button pButton = CreateButton("DoNotHire", m_jConfig.EntryConfig.ButtonConfig_DoNotHire, OnClick_DoNotHire);
                    pButton.transform.SetParent(pParent.transform);
                    pButton.SetPositionXY(m_jConfig.EntryConfig.ButtonConfig_DoNotHire.Pos.V2);
                    
                    RALREVANText pText = SetText("DoNotHireText", m_jConfig.EntryConfig.TextConfig_DoNotHire);
                    pText.transform.SetParent(pParent.transform);
                    pText.SetPositionXY(m_jConfig.EntryConfig.TextConfig_DoNotHire.Pos.V2);
                    
                    pButton.RegisterAnimation("Default", pText.transform, false, false);
                }
            }
            
            CreateButton("Close", m_jConfig.ButtonConfig_Close, OnClick_Close);
            
            MTLTK2D.Get.PopRenderLayer();
        }

        /// <summary>
        /// Runs the base teardown first, then destroys the entry roots and empties the list.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            
            RALREVANEngine.SafeDestroyAndClear(m_lst_pEntryRoots);
        }
        
        private void OnClick_Hire(tk2dUIItem pItem)
        {
            // The service index placed on the button in Create.
            int iEntry = (int)pItem.GetComponent<Button>().ButtonInfo;
            // The manager tracks the charge, since this menu closes before the player may pay.
            RALREVANEngine.Get.StartCoroutine(PennysParcelsManager.Get.TrackCoroutine(Handle_Hire(iEntry)));
            DisableButtonsAndClose();
        }
        /// <summary>
        /// Runs after the menu has closed. It waits for the transaction coroutine to finish, which
        /// may include an alternate offer, and notifies the manager only on Success. Any other
        /// outcome leaves the hire unrecorded.
        /// </summary>
        private IEnumerator Handle_Hire(int iEntry)
        {
            // The price shows as positive; hiring removes it from the player.
            ResourceCollection pCost = PennysParcelsManager.Get.GetPriceOfService(iEntry);
            pCost.Negate();
            // The transaction coroutine fills this object in, so it is read only after the yield
            // returns.
            ResourceTransactionManager.ResourceTransactionResult pResult = new ResourceTransactionManager.ResourceTransactionResult();
            // A price of 100 of one resource is passed in as -100.
            yield return RALREVANEngine.Get.StartCoroutine(PennysParcelsManager.Get.TrackCoroutine(ResourceTransactionManager.Get.AttemptResourceTransactionOrOfferAlternateTransaction(pCost, "Default", pResult, "PennysParcels")));
            if (pResult.State == ResourceTransactionManager.TransactionResults.Success)
            {
                PennysParcelsManager.Get.Notify_PennyHired(iEntry);
            }
        }
        private void OnClick_DoNotHire(tk2dUIItem pItem) { DisableButtonsAndClose(); }
        private void OnClick_Close (tk2dUIItem pItem) { DisableButtonsAndClose(); }
        
        /// <summary>
        /// The fixed names assume Create made Hire_0 to Hire_2, which corresponds to exactly four
        /// EntryPositions.
        /// </summary>
        private void DisableButtonsAndClose ()
        {
            GetButton("Hire_0").DisableCollider();
            GetButton("Hire_1").DisableCollider();
            GetButton("Hire_2").DisableCollider();
            GetButton("DoNotHire").DisableCollider();
            GetButton("Close").DisableCollider();
            Close();
        }
        
        // private
        private JSON_Config m_jConfig = null;

        private static Menu_Penny_HireServices s_instance = null;
        
        /// <summary>
        /// Entry roots created in Create, destroyed in Destroy.
        /// </summary>
        private List<GameObject> m_lst_pEntryRoots = new List<GameObject>();
    }
}
