/*
 * Builds a popup in which the player picks one resource for a search. It makes one radio tab per
 * inventory in the config, a clipped scrolling list of that inventory's resources, an icon for the
 * chosen resource, a storage summary line, and Search and Close buttons. Create must run first: it
 * loads m_jConfig, fills the tab dictionary, and selects the first tab and its first resource. A
 * tab click rebuilds the "Resources" scroller, refreshes the storage text and reselects the first
 * entry, while an entry click only swaps the icon. Search passes the current resource code to
 * PennysParcelsManager and closes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using RALREVAN;
using RALREVAN.Util;
using RALREVAN.TK2D;
using RALREVAN.WB;
using ResourceDooberManager = RALREVAN.WB.ResourceDooberManager;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;

namespace Game
{
    public class Menu_Penny_ChooseSearchItem : RALREVAN.TK2D.Menu_Base
    {
        public class JSON_Config : JSON_Base
        {
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
            
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Close;
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Search;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_SearchButton;
            public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Storage;
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_ScrollableBackground;
            public RALREVAN.TK2D.JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig ScrollableMenuConfig;
            public RALREVAN.TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid Entry_ResourceGrid;

            public Dictionary<string, RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig> InventoryTabs;
            
            public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_SelectedBackground;
            public RALREVAN.ScreenVector2 Pos_SelectedResource_Icon;
        }
        /// <summary>
        /// Depths local to this menu. Scroller entries use 0 to 12 and lie below text, buttons and
        /// rectangles. Tab_Deselected is one step past Background, so a tab that is not current is
        /// pushed to a depth beyond the menu background, while the current tab keeps Button.
        /// </summary>
        public enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,

            Scroller_Min = 0,
            Scroller_Max = 12,
            
            Text = 13,
            Text_Outline = 14,
            ButtonDecal = 15,
            Button = 16,
            Rectangle_Front = 17,
            Rectangle_Mid = 18,
            Rectangle_Back = 19,
            Background = 20,
            
            Tab_Deselected = 21,

            COUNT = 22,
            LAST = Tab_Deselected,
        }

        /// <summary>
        /// Maps the base menu's generic depth slots onto this menu's values. Any base value not
        /// listed, including Scroller_Min, falls through to 0.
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
        /// Single live instance. The constructor registers the object, and the finalizer clears the
        /// field only if it still points to this object, so a newer menu's registration is not
        /// wiped out.
        /// </summary>
        public static Menu_Penny_ChooseSearchItem Get { get { return s_instance; } }
        
        public Menu_Penny_ChooseSearchItem() : base() { s_instance = this; }
        ~Menu_Penny_ChooseSearchItem() { if (object.ReferenceEquals(s_instance, this)) s_instance = null; }
        
        public void Create()
        {
            // Loaded first because every step below reads from the config.
            m_jConfig = JSONData.Get.Menus_Game.Penny_ChooseSearchItem;

            MTLTK2D.Get.PushRenderLayer((int)MTLTK2D.RenderLayer.UI_Overlay);
            Create("Menu Penny Choose Search Item", (int)SpriteDepth.Menu_Penny_ChooseSearchItem_MinDepth, (int)SpriteDepth.Menu_Penny_ChooseSearchItem_TouchInterceptor, m_jConfig.MenuConfig);
            
            // -1 means no tab chosen yet, so the loop below adopts the first tab it sees.
            m_iCurrentInventoryID = -1;
            // Starting from null makes the first ChooseResource call below pass its change check
            // and create the icon.
            m_strCurrentlySelectedResourceCode = null;
            
            List<Button> lst_pTabs = new List<Button>();
            foreach (KeyValuePair<string, JSON_AssetMap_TK2D.JSON_ButtonConfig> pair in m_jConfig.InventoryTabs)
            {
                // Tab keys must be integer strings, because int.Parse throws on anything else. Two
                // keys that parse to the same number, such as "1" and "01", make the dictionary
                // Add throw.
                Button pTab = CreateButton("Button_Tab_" + pair.Key, pair.Value, OnClick_InventoryTab);
                int iInventoryID = int.Parse(pair.Key);
                // The inventory ID rides on the button so that OnClick_InventoryTab can read it
                // back.
                pTab.ButtonInfo = iInventoryID;
                m_dct_iInventoryID_to_pButton.Add(iInventoryID, pTab);
                
                lst_pTabs.Add(pTab);
                
                // The first pair the enumeration yields becomes the current tab, and every later
                // tab is drawn at Tab_Deselected.
                if (m_iCurrentInventoryID == -1)
                    m_iCurrentInventoryID = iInventoryID;
                else
                    pTab.SetLocalDepth((int)LocalSpriteDepth.Tab_Deselected);
            }
            
            // lst_pTabs[0] is the same tab adopted at the first loop pass, so the pressed radio
            // state matches m_iCurrentInventoryID. At least one tab is required, because with none
            // this index throws.
            Button.MakeRadioButtons(lst_pTabs);
            lst_pTabs[0].SetRadioToggleStateToPressed();
            // The order matters: ShowResourcesForInventoryID fills m_lst_strResourceCodes before
            // index 0 is read. An inventory with no resources makes that index throw.
            ShowResourcesForInventoryID(m_iCurrentInventoryID);
            ChooseResource(m_lst_strResourceCodes[0]);
            
            CreateButton("Button_Close", m_jConfig.ButtonConfig_Close, OnClick_Close);
            
            // Both framing rectangles sit at Rectangle_Back, behind the selected icon at
            // Rectangle_Front.
            m_pSprite_Background_SelectedItem = TK2DFactory.Get.CreateSlicedSprite(null, m_jConfig.SpriteConfig_SelectedBackground.Asset, m_jConfig.SpriteConfig_SelectedBackground.Borders, (int)LocalSpriteDepth.Rectangle_Back, PositionParent.transform);
            m_pSprite_Background_SelectedItem.SetDimensions(m_jConfig.SpriteConfig_SelectedBackground.Size.V2);
            m_pSprite_Background_SelectedItem.anchor = m_jConfig.SpriteConfig_SelectedBackground.Anchor;
            m_pSprite_Background_SelectedItem.SetPositionXY(m_jConfig.SpriteConfig_SelectedBackground.Pos.V2); 
            
            m_pSprite_ScrollerBackground = TK2DFactory.Get.CreateSlicedSprite(null, m_jConfig.SpriteConfig_ScrollableBackground.Asset, m_jConfig.SpriteConfig_ScrollableBackground.Borders, (int)LocalSpriteDepth.Rectangle_Back, PositionParent.transform);
            m_pSprite_ScrollerBackground.SetDimensions(m_jConfig.SpriteConfig_ScrollableBackground.Size.V2);
            m_pSprite_ScrollerBackground.anchor = m_jConfig.SpriteConfig_ScrollableBackground.Anchor;
            m_pSprite_ScrollerBackground.SetPositionXY(m_jConfig.SpriteConfig_ScrollableBackground.Pos.V2); 

            Button pButton = CreateButton("Button_Search", m_jConfig.ButtonConfig_Search, OnClick_Search);
            RALREVANText pText = SetText("Text_Search", m_jConfig.TextConfig_SearchButton);
            // The search label is registered to animate with the button, so it moves when the
            // button is pressed.
            pButton.RegisterAnimation("Default", pText.transform, false, false);
                                   
            // Closes the UI_Overlay layer opened before the base Create call.
            MTLTK2D.Get.PopRenderLayer();
        }

        /// <summary>
        /// Clearing the tab map lets a later Create on the same object Add the same inventory IDs
        /// without a duplicate-key exception.
        /// </summary>
        public override void Destroy()
        {
            m_strCurrentlySelectedResourceCode = null;
            m_dct_iInventoryID_to_pButton.Clear();
            m_lst_strResourceCodes = null;
            
            base.Destroy();
        }

        /// <summary>
        /// Sends whatever resource is selected at the moment of the tap, then shuts the menu.
        /// </summary>
        private void OnClick_Search(tk2dUIItem pItem) { PennysParcelsManager.Get.Notify_ItemChosenForSearching(m_strCurrentlySelectedResourceCode); DisableButtonsAndClose(); }
        private void OnClick_Close (tk2dUIItem pItem) { DisableButtonsAndClose(); }

        private void DisableButtonsAndClose ()
        {
            // Only Search's collider is disabled, so a second tap cannot notify the manager again
            // while the menu closes.
            GetButton("Button_Search").DisableCollider();
            Close();
        }
        
        /// <summary>
        /// A click on the tab that is already current does nothing. Otherwise the old tab drops to
        /// Tab_Deselected, the new one rises to Button depth, the list is rebuilt, and its first
        /// resource is selected.
        /// </summary>
        private void OnClick_InventoryTab(tk2dUIItem pItem)
        {
            int iInventoryID = (int)pItem.GetComponent<Button>().ButtonInfo;
            if (m_iCurrentInventoryID != iInventoryID)
            {
                m_dct_iInventoryID_to_pButton[m_iCurrentInventoryID].SetLocalDepth((int)LocalSpriteDepth.Tab_Deselected);
                m_iCurrentInventoryID = iInventoryID;
                m_dct_iInventoryID_to_pButton[m_iCurrentInventoryID].SetLocalDepth((int)LocalSpriteDepth.Button);

                ShowResourcesForInventoryID(iInventoryID);
                
                ChooseResource(m_lst_strResourceCodes[0]);
            }
        }

        /// <summary>
        /// The body runs when the code changes, or when it is null, so a null always clears the
        /// icon. Choosing "X" twice in a row rebuilds nothing the second time.
        /// </summary>
        private void ChooseResource(string strResourceCode)
        {
            if ((m_strCurrentlySelectedResourceCode != strResourceCode) ||
                (strResourceCode == null))
            {
                m_strCurrentlySelectedResourceCode = strResourceCode;
                
                MTLTK2D.Get.PushRenderLayer((int)MTLTK2D.RenderLayer.UI_Overlay);

                // The previous icon is destroyed before any new one is made, so at most one
                // selected-resource sprite exists.
                MTLTK2D.SafeDestroy(ref m_pSprite_SelectedResource);
                
                if (m_strCurrentlySelectedResourceCode != null)
                {
                    // The icon asset is looked up by resource code and drawn at Rectangle_Front
                    // under the menu's position parent.
                    m_pSprite_SelectedResource = TK2DFactory.Get.CreateSprite(null, ResourceSpecManager.Get.GetAsset(m_strCurrentlySelectedResourceCode, "Penny's Parcels Choose Search Item"), (int)LocalSpriteDepth.Rectangle_Front, PositionParent.transform);
                    m_pSprite_SelectedResource.SetPositionXY(m_jConfig.Pos_SelectedResource_Icon.V2);
                }
                
                MTLTK2D.Get.PopRenderLayer();
            }
        }
        
        /// <summary>
        /// Replaces the scroller wholesale: destroy the old "Resources" menu, fetch the new code
        /// list, build an empty scroller, then hand it CreateEntry and the entry count so entries
        /// are built through the callback by index.
        /// </summary>
        private void ShowResourcesForInventoryID(int iInventoryID)
        {
            DestroyScrollableMenu("Resources");
            
            // The list is replaced before the scroller exists, so CreateEntry and OnClick_Resource
            // index into the new inventory's codes.
            m_lst_strResourceCodes = GameUtility.GetResourcesForPennysParcels(iInventoryID);

            MTLTK2D.Get.PushRenderLayer((int)MTLTK2D.RenderLayer.UI_Overlay);
            ScrollableMenu pScroller = CreateScrollableMenu("Resources", m_jConfig.ScrollableMenuConfig, OnClick_Resource);
            MTLTK2D.Get.PopRenderLayer();

            pScroller.EnableContentClipping(CreateEntry, m_lst_strResourceCodes.Count);
            
            RefreshStorage(iInventoryID);
        }

        /// <summary>
        /// The scroller reports an entry index, which maps directly to a position in
        /// m_lst_strResourceCodes.
        /// </summary>
        private void OnClick_Resource(int iEntryIndex) { ChooseResource(m_lst_strResourceCodes[iEntryIndex]); }

        /// <summary>
        /// Called by the scroller for each index it needs. The entry is built with the player's
        /// current count of that resource.
        /// </summary>
        private void CreateEntry(ScrollableMenu pScrollableMenu, int iEntryIndex)
        {
            MTLTK2D.Get.PushRenderLayer((int)MTLTK2D.RenderLayer.UI_Overlay);

            string strResourceCode = m_lst_strResourceCodes[iEntryIndex];
            new MenuEntry_CreateSaleInventory(pScrollableMenu, strResourceCode, ResourceManager.Get.GetResourceCount(strResourceCode));

            MTLTK2D.Get.PopRenderLayer();
        }
        
        /// <summary>
        /// Counts what is stored for one inventory. It sums every held resource whose spec has that
        /// inventory ID, minus the amounts sitting in award-on-spawn doobers. For example, A held
        /// 50 with 5 in doobers plus B held 20 gives 50 - 5 + 20 = 65. It then fills the
        /// &lt;STORAGE&gt;, &lt;COUNT&gt; and &lt;MAX&gt; placeholders, so
        /// "&lt;COUNT&gt;/&lt;MAX&gt;" with a capacity of 100 becomes "65/100".
        /// </summary>
        private void RefreshStorage(int iInventoryID)
        {
            long lResourcesDelivered = 0L;
            ResourceCollection pResourceCollection = ResourceManager.Get.GetFullResourceCollection(true);
            ResourceCollection pCostsDoobers = ResourceDooberManager.Get.GetTotalResourcesOfAllAwardOnSpawnDoobers();
            
            foreach (string strResourceCode in pResourceCollection.GetResourceCodes())
            {
                ResourceSpec pSpec = ResourceSpecManager.Get.GetResourceSpec(strResourceCode);
                
                if (pSpec.InventoryID == iInventoryID)
                {
                    lResourcesDelivered += pResourceCollection.GetResourceCount(strResourceCode);
                    // Each resource contributes its held count minus its doober count, so the
                    // running total can drop for a resource mostly held in doobers.
                    lResourcesDelivered -= pCostsDoobers.GetResourceCount(strResourceCode);
                }
            }
                
            int iMax = StorageCapacityManager.Get.GetMaxCapacity(iInventoryID);
            // The inventory's display name comes from the popup-indicator config, keyed by the ID
            // as a string.
            string strInventoryName = JSONData.Get.AssetMap_WB.InventoryPopupIndicators[iInventoryID.ToString()].TextConfig_Name.TextKey.LocalizeKey();
            
            StringBuilder sbText = new StringBuilder(m_jConfig.TextConfig_Storage.TextKey.LocalizeKey());
            sbText = sbText.Replace("<STORAGE>", strInventoryName);
            sbText = sbText.Replace("<COUNT>", lResourcesDelivered.ToString());
            sbText = sbText.Replace("<MAX>", iMax.ToString());
            
            SetText("Text_Storage", m_jConfig.TextConfig_Storage, sbText.ToString());
        }
        
        // private
        private JSON_Config m_jConfig = null;

        private static Menu_Penny_ChooseSearchItem s_instance = null;

        /// <summary>
        /// Maps each inventory ID to its tab button. It is filled in Create and used to move tabs
        /// between Button and Tab_Deselected depths.
        /// </summary>
        private Dictionary<int, Button> m_dct_iInventoryID_to_pButton = new Dictionary<int, Button>(ValueComparers.s_IntCompare);
        
        /// <summary>
        /// Resource codes of the current inventory in scroller order. Entry indices refer to
        /// positions in this list.
        /// </summary>
        private List<string> m_lst_strResourceCodes = null;
        
        private tk2dSlicedSprite m_pSprite_ScrollerBackground = null;
        
        private tk2dSlicedSprite m_pSprite_Background_SelectedItem = null;
        private tk2dSprite m_pSprite_SelectedResource = null;

        /// <summary>
        /// Inventory ID of the current tab. It is -1 until Create adopts the first tab.
        /// </summary>
        private int m_iCurrentInventoryID;
        private string m_strCurrentlySelectedResourceCode;
    }
}
