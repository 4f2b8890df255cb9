/*
 * Shows a scrollable storefront of player-market sale slots and lets the user create, edit,
 * collect or buy sales, depending on the slot's state and on whether they are in their home world.
 * It also offers previous/next buttons for visiting other users' stores. Create clears any earlier
 * build, then, inside the AboveBlur render layer, builds the base menu, the "StoreSlots" scroller,
 * the frame and the scroller backgrounds, and starts a coroutine that adds the user-change buttons
 * once the cycle manager has reacquired users. HandleSaleUpdate refills slot entries from
 * PlayerMarketManager and rebuilds the scroller when the sale count crosses the configured size
 * limits. The entry touch handlers share m_iEntryIndex_Down, so a click only acts on the entry
 * that was pressed, and purchases run as coroutines that end in HandlePostPurchase applying the
 * cost and item transactions.
 */
using System.Collections;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using static RALREVAN.ServerCommunication;
using System.Collections.Generic;
using RALREVAN;
using System;
using UnityEngine;
using RALREVAN.Social;
using RALREVAN.TK2D;
using RALREVAN.WB;

namespace RALREVAN.WB
{
    //*************************************************************************
    //
    // Menu for allowing the user to browse the Storefront.
    //
    //*************************************************************************
    public class Menu_PlayerMarket_Storefront : TK2D.Menu_Base
    {
        //
        // defines
        //
        public enum LocalSpriteDepth
        {
            /// <summary>
            /// Values follow declaration order from -1: Text is 0, Button 6, Frame 7, Scroller_Min
            /// 8, Scroller_Max 32, Scroller_Top 33, Scroller_Bottom 34 and Background 35.
            /// ResolveLocalSpriteDepth returns these same numbers for the matching base-menu
            /// members. Frame and the two scroller tops are used only by direct cast in Create.
            /// </summary>
            UNSPECIFIED = -1,          // Unspecified invalid depth.
    
            // dynamic element depths
            Text,                       // Text.
            Text_Outline,               // Text_Outline.
            Rectangle_Front,            // Rectangle_Front
            Rectangle_Mid,              // Rectangle_Mid
            Rectangle_Back,             // Rectangle_Back
            ButtonDecal,                // ButtonDecal.
            Button,                     // Button.
            Frame,                      // Frame

            // Scroller
            Scroller_Min,           // Scroller_Min.
            /// <summary>
            /// Reserves a span of 24 depth values for the scroller: Scroller_Min 8 plus 24 gives
            /// 32. The nested ScrollableMenu_Storefront depths run from 0 to 24, which is the same
            /// span.
            /// </summary>
            Scroller_Max = Scroller_Min + 24,           // Scroller_Max.
            Scroller_Top,                            // Scroller_Background_Top.
            Scroller_Bottom,                          // Scroller_Background_Bottom.

            // background elements
            Background,                 // Background.
            /// <summary>
            /// COUNT comes out as 36 and LAST as 35, the Background depth.
            /// </summary>
            COUNT,
            LAST                        = COUNT - 1,
        }

        /// <summary>
        /// Scrollable menu type that every size branch of CreateScrollableMenu passes as cType. It
        /// changes nothing but the depth table below.
        /// </summary>
        public class ScrollableMenu_Storefront : TK2D.ScrollableMenu
        {
            public enum LocalSpriteDepth
            {
                // base depths for scrollable menu
                Scroller_Border = 0,

                /// <summary>
                /// Entry depths sit between the mask start (1) and the scroller background (23).
                /// Entry_MinDepth is 2 and Entry_MaxDepth is 22, which leaves 20 steps for entry
                /// sprites.
                /// </summary>
                Scroller_Mask_Start,

                Entry_MinDepth,
                Entry_MaxDepth = Entry_MinDepth + 20,

                Scroller_Background,
                Scroller_Mask_End,

                COUNT,
                LAST = COUNT - 1,
            }

            /// <summary>
            /// Maps the base scrollable-menu depth names to the same numbers as the nested enum
            /// above, so the cast-free lookups and the enum agree.
            /// </summary>
            public override int ResolveLocalSpriteDepth(TK2D.ScrollableMenu.LocalSpriteDepth eLocalSpriteDepth)
            {
                switch (eLocalSpriteDepth)
                {
                    case TK2D.ScrollableMenu.LocalSpriteDepth.Scroller_Border: return 0;
                    case TK2D.ScrollableMenu.LocalSpriteDepth.Scroller_Mask_Start: return 1;
                    case TK2D.ScrollableMenu.LocalSpriteDepth.Entry_MinDepth: return 2;
                    case TK2D.ScrollableMenu.LocalSpriteDepth.Entry_MaxDepth: return 22;
                    case TK2D.ScrollableMenu.LocalSpriteDepth.Scroller_Background: return 23;
                    case TK2D.ScrollableMenu.LocalSpriteDepth.Scroller_Mask_End: return 24;
                    default: break;
                }

                // Any base member not listed above resolves to 0, sharing the Scroller_Border
                // depth.
                return 0;
            }
        }

        //
        // fields
        //
        private static Menu_PlayerMarket_Storefront     s_instance;

        /// <summary>
        /// Storefront layout taken from JSONData in Create. The builders and the purchase and
        /// collect doober code read it, so they need Create to have run first.
        /// </summary>
        private JSON_Menus_WB.JSON_PlayerMarket_Storefront
                                                        m_pConfig                           = null;
        /// <summary>
        /// Slot index of the empty slot last tapped at home in OnClick_Entry. It is read back
        /// through GetSelectedSlotIndex.
        /// </summary>
        private int                                     m_iSelectedSlotIndex                = 0;

        /// <summary>
        /// Filled by CreateUserChangeDisplay so Destroy can free every user-change sprite. A
        /// placeholder icon is removed from this list when ReplaceProfilePicture swaps it for a
        /// texture sprite, and that texture sprite goes into m_lst_pProfileTextureSprites instead.
        /// </summary>
        private List<tk2dSprite>                        m_lst_pSprites_UserIcons            = new List<tk2dSprite>();
        private List<tk2dSpriteFromTexture>             m_lst_pProfileTextureSprites        = new List<tk2dSpriteFromTexture>();
        private List<tk2dSlicedSprite>                  m_lst_pSprites_UserLevelBackground  = new List<tk2dSlicedSprite>();
        private List<tk2dSlicedSprite>                  m_lst_pSprites_UserLevelBackgroundHighlight  = new List<tk2dSlicedSprite>();
        private List<tk2dSprite>                        m_lst_pSprites_UserXPIcons          = new List<tk2dSprite>();
        /// <summary>
        /// Handled by name in RefreshAlpha and in Destroy.
        /// </summary>
        private tk2dSprite                              m_pSprite_Frame                     = null;
        private tk2dSlicedSprite                        m_pSprite_ScrollerBackground_Top    = null;
        private tk2dSlicedSprite                        m_pSprite_ScrollerBackground_Bottom = null;
        /// <summary>
        /// Handle of the coroutine started by CreateButtons. It is kept so that a second
        /// CreateButtons call, or Destroy, can stop it before it adds buttons.
        /// </summary>
        private IEnumerator                             m_corAcquireFriendsAndCreateButtons = null;

        /// <summary>
        /// Index of the entry under the current press, or -1 when the press fell outside the entry
        /// range. OnMove_Entry, OnUp_Entry and OnClick_Entry all key off it, and only OnDown_Entry
        /// changes it.
        /// </summary>
        private int                                     m_iEntryIndex_Down                  = -1;

        /// <summary>
        /// Passed on to PlayerMarketCycleManager.ReacquireUsers when the user-change buttons are
        /// built.
        /// </summary>
        private bool                                    m_bOpenedByTap                      = false;

        //
        // delegates / events
        //
        public delegate void    del_PostPurchase        ( MenuEntry_Storefront_StoreSlot pEntry, 
                                                          PlayerMarketSaleInfo pSaleInfo, 
                                                          int iSaleSlot, 
                                                          bool bSuccess,
                                                          ResourceCollection pCost );

        //
        // accessors
        //
        public static Menu_PlayerMarket_Storefront      Get                                 { get { return s_instance; } }

        //
        // member functions
        //
        public Menu_PlayerMarket_Storefront()
        {
            // Each construction takes over the static instance that Get returns, so the most
            // recently constructed menu is the one reached through Get.
            s_instance = this;
        }

        ~Menu_PlayerMarket_Storefront()
        {
            // Clears the static only if it still points at this object, so finalizing an older
            // instance leaves a newer one reachable.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        /// <summary>
        /// Converts base-menu depth names into this menu's numbers, matching the local enum: Text 0
        /// through Button 6, Scroller_Min 8, Scroller_Max 32 and Background 35. Members not listed
        /// return 0, the same depth as Text.
        /// </summary>
        public override int ResolveLocalSpriteDepth(TK2D.Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            switch (eLocalSpriteDepth)
            {
                case TK2D.Menu_Base.LocalSpriteDepth.Scroller_Min: return 8;
                case TK2D.Menu_Base.LocalSpriteDepth.Scroller_Max: return 32;
                case TK2D.Menu_Base.LocalSpriteDepth.ButtonDecal: return 5;
                case TK2D.Menu_Base.LocalSpriteDepth.Button: return 6;
                case TK2D.Menu_Base.LocalSpriteDepth.Text: return 0;
                case TK2D.Menu_Base.LocalSpriteDepth.Text_Outline: return 1;
                case TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Front: return 2;
                case TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Mid: return 3;
                case TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Back: return 4;
                case TK2D.Menu_Base.LocalSpriteDepth.Background: return 35;

                default: break;
            }

            return 0;
        }

        /// <summary>
        /// Creates all the display elements for the storefront menu
        /// </summary>
        public virtual void Create( bool bCreatedFromTap )
        	{
            // Tears down any earlier build first, so calling Create twice leaves no duplicate
            // sprites, buttons or second button coroutine.
            Destroy();
            // Remembered for CreateButtonsImpl, which runs later as a coroutine.
            m_bOpenedByTap = bCreatedFromTap;
            m_pConfig = JSONData.Get.Menus_WB.PlayerMarket_Storefront;

            // Everything created until the matching PopRenderLayer goes on the AboveBlur layer, so
            // the push and the pop must stay paired.
            MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);
            {
                // Base menu setup, with this menu's depth range, touch interceptor and config,
                // runs before any storefront element is added.
                Create(    "Menu PlayerMarket Storefront", 
                           SpriteDepths.Get.Menu_PlayerMarket_Storefront_MinDepth, 
                           SpriteDepths.Get.Menu_PlayerMarket_Storefront_TouchInterceptor,
                           m_pConfig.MenuConfig);

                // Builds the "StoreSlots" scroller sized for the current slot count, and
                // HandleSaleUpdate then fills its entries. An argument of -1 matches no entry
                // index, so no slot animates.
                CreateScrollableMenu();
                HandleSaleUpdate(-1);

                // close
                base.CreateButton("Button_Close", 
                                  m_pConfig.ButtonConfig_Close, 
                                  OnClick_Close);
                                              
                // Frame
                m_pSprite_Frame = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Frame, (int)LocalSpriteDepth.Frame, PositionParent.transform);
                m_pSprite_Frame.SetPositionXY(m_pConfig.Pos_Frame.V2);

                // ScrollerBackground_Top
                m_pSprite_ScrollerBackground_Top = TK2DFactory.Get.CreateSlicedSprite(  null, 
                                                                                        m_pConfig.SpriteConfig_ScrollerBackground_Top.Asset, 
                                                                                        m_pConfig.SpriteConfig_ScrollerBackground_Top.Borders, 
                                                                                        (int)LocalSpriteDepth.Scroller_Top, 
                                                                                        PositionParent.transform);

                m_pSprite_ScrollerBackground_Top.SetDimensions( m_pConfig.SpriteConfig_ScrollerBackground_Top.Size.V2 );
                m_pSprite_ScrollerBackground_Top.anchor = m_pConfig.SpriteConfig_ScrollerBackground_Top.Anchor;
                m_pSprite_ScrollerBackground_Top.SetPositionXY( m_pConfig.SpriteConfig_ScrollerBackground_Top.Pos.V2 );

                // ScrollerBackground_Bottom
                m_pSprite_ScrollerBackground_Bottom = TK2DFactory.Get.CreateSlicedSprite(null, 
                                                                                        m_pConfig.SpriteConfig_ScrollerBackground_Bottom.Asset, 
                                                                                        m_pConfig.SpriteConfig_ScrollerBackground_Bottom.Borders, 
                                                                                        (int)LocalSpriteDepth.Scroller_Bottom, 
                                                                                        PositionParent.transform);

                m_pSprite_ScrollerBackground_Bottom.SetDimensions( m_pConfig.SpriteConfig_ScrollerBackground_Bottom.Size.V2 );
                m_pSprite_ScrollerBackground_Bottom.anchor = m_pConfig.SpriteConfig_ScrollerBackground_Bottom.Anchor;
                m_pSprite_ScrollerBackground_Bottom.SetPositionXY( m_pConfig.SpriteConfig_ScrollerBackground_Bottom.Pos.V2 );
                
                // store info
                SetText("StoreOwner", m_pConfig.TextConfig_StoreOwner, GameLogic.Get.CurrentWorldName);

                // Starts the coroutine that adds the previous and next user buttons. They appear
                // later, after the cycle manager has reacquired users, not during this call.
                CreateButtons();
            }
            MTLTK2D.Get.PopRenderLayer();
        }

        /// <summary>
        /// Clean up all resources and destroys all elements
        /// </summary>
        public override void Destroy()
        {
            // The coroutines this menu started through TrackCoroutine, such as purchases, collects
            // and profile-picture loads, are stopped along with the button coroutine before any
            // sprite is freed. This keeps them from running on against destroyed objects.
            StopAllTrackedCoroutines();
            RALREVANEngine.Get.SafeStopCoroutine( ref m_corAcquireFriendsAndCreateButtons );
            MTLTK2D.SafeDestroyAndClear<tk2dSprite>              (m_lst_pSprites_UserIcons);
            MTLTK2D.SafeDestroyAndClear<tk2dSpriteFromTexture>   (m_lst_pProfileTextureSprites);
            MTLTK2D.SafeDestroyAndClear<tk2dSlicedSprite>        (m_lst_pSprites_UserLevelBackground);
            MTLTK2D.SafeDestroyAndClear<tk2dSlicedSprite>        (m_lst_pSprites_UserLevelBackgroundHighlight);
            MTLTK2D.SafeDestroyAndClear<tk2dSprite>              (m_lst_pSprites_UserXPIcons);
            MTLTK2D.SafeDestroy<tk2dSprite>                      (ref m_pSprite_Frame);

            // Removes the IAP-disabled messages that BuyOffering may have shown over an entry.
            FloatingTextManager.Get.DestroyText(JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);
            FloatingTextManager.Get.DestroyText(JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey);

            // Base teardown runs last, after this menu's own coroutines and sprites are gone.
            base.Destroy();
        }

        /// <summary>
        /// Any click on the world closes the storefront.
        /// </summary>
        public override bool ShouldCloseWhenWorldClicked()
        {
            return true;
        }

        /// <summary>
        /// Handles the change in sales
        /// </summary>
        public void HandleSaleUpdate(int iSlotToAnimate)
        {
            // Does nothing while the menu is hidden, so a sale change that arrives then leaves the
            // entries untouched.
            if (Showing == true)
            {
                float fScrollOffset = 0;

                // A missing scroller is built fresh and keeps a scroll offset of 0. An existing
                // scroller has its offset saved so it can be restored after the refill.
                TK2D.ScrollableMenu pSlotMenu = GetScrollableMenu("StoreSlots");
                if (pSlotMenu == null)
                {   // any 'GetScrollableMenu' call returning null means the menu hasn't been created.  return an empty menu.
                    pSlotMenu = CreateScrollableMenu();
                }
                else
                {
                    fScrollOffset = pSlotMenu.GetScrollOffset();
                }

                List<PlayerMarketSaleInfo> lstSales = PlayerMarketManager.Get.GetSaleInfos_Storefront();
                if (lstSales != null)
                {
                    MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);
                    {
                        int iNumEntries = pSlotMenu.Entries.Count;
                        // Refills only when there are at least as many sales as entries. With
                        // fewer sales, the existing entries are left as they are.
                        if (iNumEntries <= lstSales.Count)
                        {
                            // row count is changing...about to get refreshed.
                            if( lstSales.Count == m_pConfig.Scrollable_MediumLimit &&
                                lstSales.Count != iNumEntries)
                            {
                                // The sale count has just reached the medium limit, so the
                                // scroller is rebuilt and CreateScrollableMenu picks a size config
                                // that counts one extra slot.
                                DestroyScrollableMenu("StoreSlots");
                                // Passing true makes CreateScrollableMenu add one to
                                // NumStorefrontSlots when choosing the size.
                                CreateScrollableMenu(true);
                                // Looked up again because the earlier reference points at the
                                // destroyed scroller.
                                pSlotMenu = GetScrollableMenu("StoreSlots");
                            }
                            else if (   lstSales.Count           >  m_pConfig.Scrollable_SmallLimit &&
                                        iNumEntries              <  m_pConfig.Scrollable_MediumLimit && 
                                        lstSales.Count != iNumEntries)
                            {
                                // Example with SmallLimit 3 and MediumLimit 6. With 3 entries and
                                // 4 sales, 4 > 3, 3 < 6 and 4 != 3 all hold, so the scroller is
                                // rebuilt. With 6 entries and 7 sales, 6 < 6 fails, so the
                                // existing scroller simply gains one entry in the loop below.
                                DestroyScrollableMenu("StoreSlots");
                                CreateScrollableMenu(true);
                                pSlotMenu = GetScrollableMenu("StoreSlots");
                            }

                            // fill slots with the correct info
                            for (int i = 0; i < lstSales.Count; i++)
                            {
                                MenuEntry_Storefront_StoreSlot pEntry;

                                // Entries are reused by index. Only indices at or past the current
                                // entry count get a new entry from CreateEntry.
                                if (pSlotMenu.Entries.Count <= i)
                                {
                                    pEntry = CreateEntry(pSlotMenu);
                                }
                                else
                                {
                                    // Entries added in this loop come from CreateEntry, whose
                                    // return type makes this cast hold for them.
                                    pEntry = (MenuEntry_Storefront_StoreSlot)pSlotMenu.Entries[i];
                                }

                                pEntry.SetSaleInfo(lstSales[i]);

                                // Only the entry whose index equals iSlotToAnimate plays the
                                // change animation. The value -1, used by Create, animates none.
                                if( iSlotToAnimate == i )
                                {
                                    pEntry.AnimateForChange();
                                }
                            }
                        }
                    }
                    MTLTK2D.Get.PopRenderLayer();
                    
                    // Restores the saved offset, which matters most after a rebuild, where the new
                    // scroller would otherwise start at the top.
                    pSlotMenu.Scroller.SetScrollOffset(fScrollOffset);
                    // Lets the edit-sale menu react to the same change.
                    Menu_PlayerMarket_EditSale.Get.Notify_SaleUpdate();
                }
            }
        }

        /// <summary>
        /// Animates the slot whose sale was just created. iSaleSlot indexes the StoreSlots entries
        /// directly.
        /// </summary>
        public void Notify_SaleCreated(int iSaleSlot)
        {
            TK2D.ScrollableMenu pSlotMenu = GetScrollableMenu("StoreSlots");
            MenuEntry_Storefront_StoreSlot pEntry = pSlotMenu.Entries[iSaleSlot] as MenuEntry_Storefront_StoreSlot;
            pEntry.AnimateForChange();
        }

        /// <summary>
        /// Empty by default; an override receives the cost of a purchased slot.
        /// </summary>
        public virtual void LogEvent_PurchasedSlot(ResourceCollection pCost)
        {
        }

        public int GetSelectedSlotIndex()
        {
            return m_iSelectedSlotIndex;
        }

        public void ScrollMenuToEnd()
        {
            // Acts only while the menu is showing.
            if (Showing == true)
            {
                TK2D.ScrollableMenu pSlotMenu = GetScrollableMenu("StoreSlots");
                pSlotMenu.ScrollToEnd();
            }
        }

        /// <summary>
        /// Applies the menu's Alpha to the frame sprite, then lets the base class refresh
        /// everything else.
        /// </summary>
        protected override void RefreshAlpha()
        {
            if (m_pSprite_Frame != null)
            {
                m_pSprite_Frame.SetAlpha(Alpha);
            }

            base.RefreshAlpha();
        }

        public override void OnClick_Close(tk2dUIItem pItem)
        {
            Close();
        }

        /// <summary>
        /// The default secondary context passed to the not-enough-resources menu is null. An
        /// override can supply one per offering.
        /// </summary>
        protected virtual string GetSecondaryContext(ResourceSpec pOffering)
        {
            return null;
        }

        /// <summary>
        /// Called once at the end of a successful purchase in HandlePostPurchase, with the final
        /// cost. It is empty here.
        /// </summary>
        protected virtual void LogEvent_PurchasedOffering(ResourceCollection pCost, PlayerMarketSaleInfo pSaleInfo)
        {

        }

        /// <summary>
        /// Called right after LogEvent_PurchasedOffering on a successful purchase. It is empty
        /// here.
        /// </summary>
        protected virtual void PushNotification_PurchasedOffering()
        {
          
        }

        /// <summary>
        /// Factory for slot entries, used by HandleSaleUpdate. An override may return a subclass,
        /// since HandleSaleUpdate casts entries back to this type.
        /// </summary>
        protected virtual MenuEntry_Storefront_StoreSlot CreateEntry(TK2D.ScrollableMenu pScrollableMenu)
        {
            return new MenuEntry_Storefront_StoreSlot(pScrollableMenu);
        }

        /// <summary>
        /// The default ignores iXP and tints the level background with the configured color.
        /// CreateUserChangeDisplay passes the user's XP so an override can vary the tint.
        /// </summary>
        protected virtual void ModifyBackgroundDisplay( long iXP, tk2dSlicedSprite pSprite, JSON_Menus_WB.JSON_PlayerMarket_Storefront.JSON_UserChangeConfig pConfig )
        {
            pSprite.SetColor( pConfig.SpriteConfig_LevelBackground.Color.ToColor() );
        }

        /// <summary>
        /// Picks one of three size configs from the slot count, all registered under the name
        /// "StoreSlots" that every other lookup uses. Example with SmallLimit 4 and MediumLimit 8:
        /// 4 slots use Small, 5 to 8 use Medium, and 9 or more use Large.
        /// </summary>
        private TK2D.ScrollableMenu CreateScrollableMenu(bool bNewEntry = false)
        {
            MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);

            // add one if there is a new entry
            int iNumSlots = PlayerMarketManager.Get.NumStorefrontSlots;
            // With bNewEntry set, a store holding exactly SmallLimit slots is counted one higher
            // and so gets the medium config.
            if (bNewEntry) { iNumSlots++; }

            TK2D.ScrollableMenu pSlotMenu = null; 

            // All three branches pass the same type; only the config differs.
            Type cType;
            if (iNumSlots <= m_pConfig.Scrollable_SmallLimit)
            {
                cType       = typeof(ScrollableMenu_Storefront);

                pSlotMenu   = CreateScrollableMenu("StoreSlots",        m_pConfig.ScrollableMenuConfig_Small, OnClick_Entry, OnMove_Entry, OnUp_Entry, OnDown_Entry, null, null, cType, true);
            }
            else if (iNumSlots <= m_pConfig.Scrollable_MediumLimit)
            {
                cType       = typeof(ScrollableMenu_Storefront);

                pSlotMenu   = CreateScrollableMenu("StoreSlots",        m_pConfig.ScrollableMenuConfig_Medium, OnClick_Entry, OnMove_Entry, OnUp_Entry, OnDown_Entry, null, null, cType, true);
            }
            else
            {           
                cType       = typeof(ScrollableMenu_Storefront);

                pSlotMenu   = CreateScrollableMenu("StoreSlots",        m_pConfig.ScrollableMenuConfig_Large, OnClick_Entry, OnMove_Entry, OnUp_Entry, OnDown_Entry, null, null, cType, true);
            }

            MTLTK2D.Get.PopRenderLayer();

            return pSlotMenu;
        }
      
        /// <summary>
        /// Records which entry was pressed and plays its down animation. A press outside the entry
        /// range sets -1, which blocks the later click.
        /// </summary>
        private void OnDown_Entry( int iEntryIndex )
        {
            TK2D.ScrollableMenu pSlotMenu = GetScrollableMenu("StoreSlots");

            if( 0 <= iEntryIndex && iEntryIndex < pSlotMenu.Entries.Count )
            {
                MenuEntry_Storefront_StoreSlot pEntry = pSlotMenu.Entries[iEntryIndex] as MenuEntry_Storefront_StoreSlot;
                pEntry.AnimateDown();
                            
                m_iEntryIndex_Down = iEntryIndex;
            }
            else
            {
                m_iEntryIndex_Down = -1;
            }
        }

        private void OnMove_Entry( int iEntryIndex, bool bUserControlled )
        {
            TK2D.ScrollableMenu pSlotMenu = GetScrollableMenu("StoreSlots");

            // Once a drag passes the scroller's click threshold, the pressed entry springs back
            // up. m_iEntryIndex_Down keeps its value.
            if( m_iEntryIndex_Down >= 0 && pSlotMenu.HasDraggedTooFarToAllowClick() )
            {
                MenuEntry_Storefront_StoreSlot pEntry = pSlotMenu.Entries[m_iEntryIndex_Down] as MenuEntry_Storefront_StoreSlot;
                pEntry.AnimateUp();
            }            
        }

        private void OnUp_Entry( int iEntryIndex )
        {
            TK2D.ScrollableMenu pSlotMenu = GetScrollableMenu("StoreSlots");
     
            // Plays the up animation for the pressed entry. The index is not cleared here; the
            // next OnDown_Entry resets it.
            if( m_iEntryIndex_Down >= 0 )
            {
                MenuEntry_Storefront_StoreSlot pEntry = pSlotMenu.Entries[m_iEntryIndex_Down] as MenuEntry_Storefront_StoreSlot;
                pEntry.AnimateUp();
            }      
        }

        private void OnClick_Entry( int iEntryIndex )
        {
            // A click counts only on the entry that received the press. A click on a different
            // index, or after an out-of-range press that left -1, returns without effect.
            if( iEntryIndex != m_iEntryIndex_Down )
            {
                return;
            }

            MenuEntry_Storefront_StoreSlot pEntry = null;
            TK2D.ScrollableMenu pSlotMenu = GetScrollableMenu("StoreSlots");
            
            if( m_iEntryIndex_Down >= 0 )
            {             
                pEntry = pSlotMenu.Entries[iEntryIndex] as MenuEntry_Storefront_StoreSlot;   
                pEntry.AnimateClick();
            }         
            else
            {
                return;
            }
         
            // An empty slot can become a new sale, but only in the home world and only for a slot
            // that needs no purchase. Any other purchase type leaves the tap without effect,
            // though m_iSelectedSlotIndex has already been updated.
            if( pEntry.SaleInfo == null )
            {
                // can only create sales if in home world
                if( GameLogic.Get.IsInHomeWorld() )
                {
                    // Recorded for GetSelectedSlotIndex before the create-sale menu is opened.
                    m_iSelectedSlotIndex = iEntryIndex;

                    // only create sale if the slot is owned, not one still to unlock
                    PlayerMarketManager.PurchaseSlotType eOption = PlayerMarketManager.Get.IsStorefrontSlotPurchasable(m_iSelectedSlotIndex);
                    if(eOption == PlayerMarketManager.PurchaseSlotType.NONE)
                    {
                        Menu_PlayerMarket_CreateSale.Get.Create();
                    }
                }
            }
            else if(pEntry.SaleInfo.Sold)
            {
                // Collecting a sold slot is only allowed at home. The coroutine is tracked, so
                // Destroy stops it.
                if( GameLogic.Get.IsInHomeWorld() )
                {
                    RALREVANEngine.Get.StartCoroutine( TrackCoroutine( CollectSale(pEntry), string.Empty ) );
                }
            }
            else
            {
                // Both levels are fetched before the home-world check, though only the visiting
                // branch compares them. Example: an item of level 12 with a user of level 12
                // passes, while level 13 does not.
                long iLevelUser = LevelManager.Get.GetLevel("xp", true);
                int iLevelItem = ResourceSpecManager.Get.GetResourceSpecFromMarketID(pEntry.SaleInfo.MarketID).ItemLevel;

                if( GameLogic.Get.IsInHomeWorld() )
                {    
                    // At home, an unsold sale opens in the edit menu instead of being bought.
                    Menu_PlayerMarket_EditSale.Get.Create(pEntry);
                }
                else if(iLevelItem <= iLevelUser && 
                        PlayerMarketManager.Get.GetPendingAction(pEntry.Index) == PlayerMarketManager.PlayerMarketAction.NONE )
                {
                    // When visiting, a purchase starts only if the user's level reaches the item
                    // level and PlayerMarketManager reports no pending action for this slot.
                    RALREVANEngine.Get.StartCoroutine( TrackCoroutine(BuyOffering(pEntry), string.Empty ) );
                }
            }       
        }

        /// <summary>
        /// Peeks at the previous user, commits that choice in the cycle manager using the index the
        /// peek returned, and then visits. A user with an empty Id is visited with a null UserId.
        /// </summary>
        private void OnClick_UserPrev(tk2dUIItem pItem)
        {
            PlayerMarketCycleManager pManager = PlayerMarketCycleManager.Get;

            UserInfo pPreviousUser;
            int iPredIndex = pManager.PeekPreviousUser(out pPreviousUser);

            pManager.CommitPreviousUser(iPredIndex);

            UserId? oId = null;

            if(!pPreviousUser.Id.IsEmpty) { oId = new UserId(pPreviousUser.Id); }
            
            // The visit flags are set before OnClick_Visit, so the arrival opens the storefront
            // rather than the social menu and isn't marked as coming through the market listings.
            VisitManager.Get.SetVisitOccurredThroughPlayerMarketListings(false);
            VisitManager.Get.SetShouldOpenStorefrontOnArrival(true);
            VisitManager.Get.SetShouldOpenSocialMenuOnArrival(false);
            
            MenuClickHandler.Get.OnClick_Visit(oId);
        }

        /// <summary>
        /// Same as OnClick_UserPrev, but for the next user in the cycle.
        /// </summary>
        private void OnClick_UserNext(tk2dUIItem pItem)
        {
            PlayerMarketCycleManager pManager = PlayerMarketCycleManager.Get;

            UserInfo pNextUser;
            int iPredIndex = pManager.PeekNextUser(out pNextUser);
            
            pManager.CommitNextUser(iPredIndex);

            UserId? oId = null;

            if(!pNextUser.Id.IsEmpty) { oId = new UserId(pNextUser.Id); }

            VisitManager.Get.SetVisitOccurredThroughPlayerMarketListings(false);
            VisitManager.Get.SetShouldOpenStorefrontOnArrival(true);
            VisitManager.Get.SetShouldOpenSocialMenuOnArrival(false);

            MenuClickHandler.Get.OnClick_Visit(oId);
        }

        /// <summary>
        /// Builds one side of the user-change area. strContext ("Prev" or "Next") is appended to
        /// the button and text names, so both sides can exist side by side.
        /// </summary>
        private void CreateUserChangeDisplay(   string strContext,
                                                JSON_Menus_WB.JSON_PlayerMarket_Storefront.JSON_UserChangeConfig pConfig, 
                                                System.Action<tk2dUIItem> onClick,
                                                UserInfo pUserInfo )
        {
            // BG
            base.CreateButton(  "Button_UserChange_" + strContext, 
                                pConfig.ButtonConfig_Background, 
                                onClick);

            // Icon
            bool bEmpty = pUserInfo.Id.IsEmpty;

            // A user with an Id gets the default user icon, which may later be swapped for a
            // profile picture. An empty Id gets the NPC profile icon and no picture load.
            tk2dSprite pSprite = TK2DFactory.Get.CreateSprite(  null,
                                                                !bEmpty ? 
                                                                    pConfig.Asset_DefaultUserIcon :
                                                                    JSONData.Get.Menus_WB.Social.Icon_NPCProfile, 
                                                                (int)LocalSpriteDepth.Rectangle_Mid, 
                                                                PositionParent.transform);
            
            
            pSprite.SetPositionXY(pConfig.Pos_UserIcon.V2);
            pSprite.SetScaleXY(pConfig.Scale_UserIcon.Float);

            // Kept in the list so Destroy frees it, unless ReplaceProfilePicture removes it first.
            m_lst_pSprites_UserIcons.Add(pSprite);

            if(!bEmpty){ TryAndLoadSocialProfilePicture(pUserInfo, pSprite); }
           
            // Level Background
            tk2dSlicedSprite pLevelColorSprite = TK2DFactory.Get.CreateSlicedSprite(null, 
                                                                                    pConfig.SpriteConfig_LevelBackground.Asset, 
                                                                                    pConfig.SpriteConfig_LevelBackground.Borders, 
                                                                                    (int)LocalSpriteDepth.Rectangle_Back, 
                                                                                    PositionParent.transform);

            // Sized, anchored and positioned from config before ModifyBackgroundDisplay tints it.
            pLevelColorSprite.SetDimensions( pConfig.SpriteConfig_LevelBackground.Size.V2 );
            pLevelColorSprite.anchor = pConfig.SpriteConfig_LevelBackground.Anchor;
            pLevelColorSprite.SetPositionXY( pConfig.SpriteConfig_LevelBackground.Pos.V2 );

            // Passes the user's XP to the tint hook.
            ModifyBackgroundDisplay( pUserInfo.Xp.Value, pLevelColorSprite, pConfig );

            m_lst_pSprites_UserLevelBackground.Add(pLevelColorSprite);
            
            // Highlight
            tk2dSlicedSprite pHighlight = TK2DFactory.Get.CreateSlicedSprite(null, 
                                                                              pConfig.SpriteConfig_LevelHighlight.Asset, 
                                                                              pConfig.SpriteConfig_LevelHighlight.Borders, 
                                                                              (int)LocalSpriteDepth.Rectangle_Front, 
                                                                              PositionParent.transform);

            // The highlight uses Rectangle_Front (2), the icon Rectangle_Mid (3) and the level
            // background Rectangle_Back (4).
            pHighlight.SetDimensions( pConfig.SpriteConfig_LevelHighlight.Size.V2 );
            pHighlight.anchor = pConfig.SpriteConfig_LevelHighlight.Anchor;
            pHighlight.SetPositionXY( pConfig.SpriteConfig_LevelHighlight.Pos.V2 );

            m_lst_pSprites_UserLevelBackgroundHighlight.Add(pHighlight);

            // Level Label
            if( LevelManager.Get.ShouldDisplayFullExperience() )
            {
                // The XP icon and the abbreviated XP text appear only when full experience is
                // displayed. Otherwise only the username is written.
                tk2dSprite pXPSprite = TK2DFactory.Get.CreateSprite(null,
                                                                    ResourceSpecManager.Get.GetAsset("xp", "Storefront User Icon"), 
                                                                    (int)LocalSpriteDepth.Rectangle_Front, 
                                                                    PositionParent.transform);

                pXPSprite.SetPositionXY(pConfig.Pos_XPIcon.V2);

                m_lst_pSprites_UserXPIcons.Add(pXPSprite);

                // Shortens the XP value for the small label.
                string strXP = Util.Text.GetAbbreviatedNumber(pUserInfo.Xp.Value); 

                SetText("Text_Level_" + strContext,             pConfig.TextConfig_Level,        strXP);
            }
            

            // text
            SetText("Text_Username_" + strContext,          pConfig.TextConfig_Username,     pUserInfo.Name ?? String.Empty);
        }

        /// <summary>
        /// Coroutine that checks whether the user can afford the sale, may detour through the
        /// not-enough-resources menu, and checks inventory room. It then completes the purchase
        /// locally in an NPC world, or through PlayerMarketManager elsewhere.
        /// </summary>
        private IEnumerator BuyOffering(MenuEntry_Storefront_StoreSlot pEntry)
        {
            // The cost is a negative amount of "sc": a price of 150 becomes -150 in the
            // collection.
            ResourceCollection pCost = new ResourceCollection("sc", -((int)pEntry.SaleInfo.Price));
            bool bCanAffordCost = false;
            
            if( ResourceManager.Get.CanAffordTransaction( pCost, true ) )
            {
                bCanAffordCost = true;
            }
            else
            {
                // check to see if the user has any alternate resources they could buy with
                ResourceCollection pRequiredResources = new ResourceCollection( "sc", -((int)pEntry.SaleInfo.Price) );
                // Works out what the user lacks for the same "sc" cost, and what alternate
                // resources could cover that gap, to drive the not-enough-resources menu.
                ResourceCollection pResources_Missing = ResourceManager.Get.GetResourcesNeededToCompleteTransaction( pRequiredResources, true );
                ResourceCollection pResources_AlternateCost = GameUtility.GetAlternateCost(pResources_Missing);

                Menu_NotEnoughResources.Get.Create("Default", pResources_Missing, pResources_AlternateCost, GetSecondaryContext( ResourceSpecManager.Get.GetResourceSpecFromMarketID( pEntry.SaleInfo.MarketID ) ) );

                // Polls once per frame until the menu closes or its purchase button is tapped.
                // Closing without a tap leaves bCanAffordCost false, and the coroutine ends
                // without buying.
                while( Menu_NotEnoughResources.Get.Showing && !Menu_NotEnoughResources.Get.WasPurchaseTapped() )
                {
                    yield return CoroutineCaches.NextFrame;
                }

                if( Menu_NotEnoughResources.Get.WasPurchaseTapped() )
                {
                    Menu_NotEnoughResources.Get.LogEvent_PurchasedMissingResources();

                    Menu_NotEnoughResources.Get.Close();

                    // test to see if they can afford the alternate cost
                    if( ResourceManager.Get.CanAffordTransaction( pResources_AlternateCost, true ) )
                    {
                        // The combined cost is the original requirement plus the missing resources
                        // plus their alternate cost. It is built as one collection so
                        // HandlePostPurchase applies it in a single transaction.
                        pCost = new ResourceCollection( pRequiredResources );
                        pCost.AddResourceCollection( pResources_Missing );
                        pCost.AddResourceCollection( pResources_AlternateCost );

                        bCanAffordCost = true;
                    }
                    else
                    {
                        // Even the alternate cost is unaffordable, so nothing is bought. With IAP
                        // enabled, the resource store opens on the first resource code of the
                        // alternate cost; otherwise two floating messages appear over the entry.
                        if(FeaturesManager.Get.IsFeatureEnabled("IAP"))
                        {
                            // send them to the store so they can buy the primary cost using an IAP 
                            Menu_ResourceStore.Get.Create(  new List<string>(pResources_AlternateCost.GetResourceCodes())[0],
                                                            "MissingResources",
                                                            "PurchaseOffering");   
                        }
                        else
                        {
                            JSON_IAP_Base pJsonData = JSONData.Get.IAP_Base;
                            
                            // Both messages use keys that Destroy removes, so they go away with
                            // the menu.
                            FloatingTextPresentationManager.Get.PresentText(pJsonData.IAPDisabled_FloatTextKey,
                                                                            pJsonData.IAPDisabled_NoResourceMessage.LocalizeKey(),
                                                                            pJsonData.IAPDisabled_FloatTextKey,
                                                                            pEntry.BackgroundObject,
                                                                            10,
                                                                            null,
                                                                            null,
                                                                            null,
                                                                            null, 
                                                                            null, 
                                                                            null);
                            
                            FloatingTextPresentationManager.Get.PresentText( pJsonData.IAPDisabled_ResourceDetail_FloatTextKey,
                                                                             pJsonData.IAPDisabled_ResourceDetailMessage.LocalizeKey(),
                                                                             pJsonData.IAPDisabled_ResourceDetail_FloatTextKey,
                                                                             pEntry.BackgroundObject,
                                                                             0,
                                                                             "hc",
                                                                             null,
                                                                             null,
                                                                             null, 
                                                                             null, 
                                                                             null);
                        }                      
                    }
                }
            }

            // Reached only when the original cost was affordable, or when the alternate-cost path
            // succeeded.
            if( bCanAffordCost )
            {
                // check to see if there is room
                ResourceSpec pResourceSpec = ResourceSpecManager.Get.GetResourceSpecFromMarketID(pEntry.SaleInfo.MarketID);
                int iInventoryID = pResourceSpec.InventoryID;

                // Needs free room for the whole quantity. Example: with max 100 and 90 used, a
                // quantity of 10 passes (100 >= 100) but 11 fails.
                if( StorageCapacityManager.Get.GetMaxCapacity(iInventoryID, true) >= StorageCapacityManager.Get.GetCurrentUsedSpace(iInventoryID, true) + (int)pEntry.SaleInfo.Quantity )
                {
                    // play audio
                    AudioManager.Get.PlayAudio( AudioClipContexts.Get.PlayerMarket_SuccessfulItemPurchase, 1.0f );

                    // Notify NPCWorld the sale to update inventory
                    if(GameLogic.Get.IsInNPCWorld())
                    {
                        // In an NPC world there is no PlayerMarketManager round trip. The NPC
                        // world is notified, SoldToName is set, and HandlePostPurchase runs at
                        // once with success true.
                        NPCWorldManager.Get.Notify_SalePurchased();
                        pEntry.SaleInfo.SoldToName = "x";
                        HandlePostPurchase(pEntry, pEntry.SaleInfo, pEntry.Index, true, pCost);
                    }
                    else
                    {
                        // Elsewhere the purchase goes through PlayerMarketManager, which is handed
                        // HandlePostPurchase as its callback; this coroutine waits until that
                        // handling finishes.
                        yield return RALREVANEngine.Get.StartCoroutine(PlayerMarketManager.Get.TrackCoroutine(PlayerMarketManager.Get.Handle_PurchaseItem(pEntry, pCost, HandlePostPurchase), string.Empty));
                    }
                }
                else
                {
                    // Not enough room: the inventory ID is recorded for the tutorial's
                    // inventory-full message, and a floating message chosen by that ID is shown
                    // instead of buying.
                    TutorialManager.Get.SetInventoryIDForInventoryFullMessage(iInventoryID);

                    FloatingText pText = FloatingTextPresentationManager.Get.PresentText( "InventoryFull", 
                                                                                    JSONData.Get.Tuning_WB.InventoryFullMessages[iInventoryID.ToString()].LocalizeKey(),
                                                                                    "InventoryFull",
                                                                                    null,
                                                                                    SpriteDepths.Get.InGame_FloatingTextMinDepth,
                                                                                    null,
                                                                                    null,
                                                                                    null,
                                                                                    null, 
                                                                                    null, 
                                                                                    null);
                    
                    // The message is placed at (0,0) after creation.
                    pText.SetPositionXY(Vector2.zero);
                }
            }
        }

        /// <summary>
        /// Callback with the del_PostPurchase signature. The sale is marked and the storefront
        /// change handler notified whatever bSuccess is; resources move only on success.
        /// </summary>
        private void HandlePostPurchase( MenuEntry_Storefront_StoreSlot pEntry, 
                                         PlayerMarketSaleInfo pSaleInfo, 
                                         int iSaleSlot, 
                                         bool bSuccess,
                                         ResourceCollection pCost )
        {
            // Mark the sale as sold
            pSaleInfo.SoldToName = "x";
            PlayerMarketManager.Get.StorefrontChangeHandler(-1);

            if( Showing == true )
            {
                // Redraws the entry only while the menu is visible.
                pEntry.Refresh();
            }
            
            ResourceSpec pResourceSpec = ResourceSpecManager.Get.GetResourceSpecFromMarketID(pSaleInfo.MarketID);

            // Give the user the resource
            if (bSuccess == true)
            {
                // Separate confirmation contexts for the cost and the item, keyed by slot, let
                // each transaction be applied now and confirmed at the end.
                string strResourceTransactionContext_Cost = ResourceManager.Get.GetTransactionConfirmationContext_PlayerMarket_BuyItem_Cost(iSaleSlot);
                string strResourceTransactionContext_Item = ResourceManager.Get.GetTransactionConfirmationContext_PlayerMarket_BuyItem_Item(iSaleSlot);

                if( Showing == true )
                {
                    // The spend doober plays only when the menu is visible. The cost transaction
                    // below is applied either way.
                    DooberTransactionManager.DooberTransactionCreationSpec pDooberSpec = new DooberTransactionManager.DooberTransactionCreationSpec(pCost, 
                                                                                                                                                    m_pConfig.Pos_DooberTransaction.V2, 
                                                                                                                                                    0.3f, 
                                                                                                                                                    "Upgrade Doober End",
                                                                                                                                                    "Upgrade Doober Shadow", 
                                                                                                                                                    "SpentSC_Screen",
                                                                                                                                                    DooberTransaction.DooberPositionType.Screen);
                    DooberTransactionManager.Get.CreateDooberTransaction(pDooberSpec);
                }
                
                // The cost is applied immediately under its context, with the transaction type
                // marking it to be reversed if it can't be confirmed.
                ResourceManager.Get.ApplyTransaction_WithConfirmationContext(pCost, strResourceTransactionContext_Cost, ResourceManager.ConfirmableTransactionType.ApplyTransactionImmediately_ReverseIfUnableToConfirm, true);

                if( Showing == true )
                {
                    // While the menu is showing, the item arrives through a resource doober that
                    // starts at the entry's global position plus the configured offset and carries
                    // the item context. When hidden, the same quantity is applied directly as a
                    // transaction under that context.
                    ResourceDooberManager.Get.CreateResourceDooberAtScreenLocation(MTLTK2D.Get.GetGlobalPosition(pEntry.ParentTransform) + 
                                                                                   m_pConfig.EntryConfig.Pos_DooberStart_PurchasedItem.V2, 
                                                                                   pResourceSpec.UniqueResourceCode, 
                                                                                   (int)pSaleInfo.Quantity, 
                                                                                   "PlayerMarket_PurchasedItem",
                                                                                    -1.0f,
                                                                                    strResourceTransactionContext_Item);
                }
                else
                {
                    ResourceCollection pReward = new ResourceCollection(pResourceSpec.UniqueResourceCode, (long)pSaleInfo.Quantity);
                    ResourceManager.Get.ApplyTransaction_WithConfirmationContext(pReward, strResourceTransactionContext_Item, ResourceManager.ConfirmableTransactionType.ApplyTransactionImmediately_ReverseIfUnableToConfirm, true);
                }

                // Both contexts are confirmed only after the cost and the item have been applied.
                ResourceManager.Get.ConfirmTransaction(strResourceTransactionContext_Cost);
                ResourceManager.Get.ConfirmTransaction(strResourceTransactionContext_Item);

                // Logging and the push-notification hook follow confirmation, and only on success.
                LogEvent_PurchasedOffering(pCost, pSaleInfo);

                PushNotification_PurchasedOffering();
            }

        }
        
        /// <summary>
        /// The sale info is captured before the entry is cleared, because Handle_CollectSale still
        /// needs it after SetSaleInfo(null).
        /// </summary>
        private IEnumerator CollectSale(MenuEntry_Storefront_StoreSlot pEntry)
        {
            PlayerMarketSaleInfo pSaleInfo = pEntry.SaleInfo;

            AudioManager.Get.PlayAudio(AudioClipContexts.Get.PlayerMarket_ItemSold, 1.0f);
            
            // Local state changes first: the manager collects the slot and the entry is emptied
            // and redrawn. The coroutine then waits on the manager's collect handling, whose
            // doober starts at the entry position plus Pos_DooberStart_PriceReward.
            PlayerMarketManager.Get.CollectSale(pEntry.Index);
            pEntry.SetSaleInfo(null);
            pEntry.Refresh();
            
            yield return RALREVANEngine.Get.StartCoroutine( PlayerMarketManager.Get.TrackCoroutine( PlayerMarketManager.Get.Handle_CollectSale( pEntry, 
                                                                                                                                              pSaleInfo, 
                                                                                                                                              MTLTK2D.Get.GetGlobalPosition(pEntry.ParentTransform) + 
                                                                                                                                              m_pConfig.EntryConfig.Pos_DooberStart_PriceReward.V2 ), 
                                                                                               string.Empty ) );
        }
           
        private void CreateButtons()
        {
            // Stops any earlier run, so only one button coroutine exists at a time, and stores the
            // new one for Destroy.
            RALREVANEngine.Get.SafeStopCoroutine( ref m_corAcquireFriendsAndCreateButtons );
            m_corAcquireFriendsAndCreateButtons =   TrackCoroutine( CreateButtonsImpl(), 
                                                                             string.Empty );
            RALREVANEngine.Get.StartCoroutine( m_corAcquireFriendsAndCreateButtons );
        }

        private IEnumerator CreateButtonsImpl()
        {   
            // Make sure PlayerCycleManager creates users ahead of performing the jump. 
            yield return PlayerMarketCycleManager.Get.ReacquireUsers( m_bOpenedByTap );

            // Only peeks at the neighbours; the choice is committed later, in OnClick_UserPrev or
            // OnClick_UserNext.
            MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);
            {   
                UserInfo pPreviousUser;
                PlayerMarketCycleManager.Get.PeekPreviousUser(out pPreviousUser);

                UserInfo pNextUser;
                PlayerMarketCycleManager.Get.PeekNextUser(out pNextUser);
              
                // A null neighbour means no button is built on that side.
                if( pPreviousUser != null )
                {
                    CreateUserChangeDisplay("Prev", m_pConfig.UserChangeConfig_Prev, OnClick_UserPrev, pPreviousUser);
                }
            
                if( pNextUser != null )
                {
                    CreateUserChangeDisplay("Next", m_pConfig.UserChangeConfig_Next, OnClick_UserNext, pNextUser);
                }
            }
            MTLTK2D.Get.PopRenderLayer();
        }

        /// <summary>
        /// Tries Facebook first and GooglePlay second. Each needs a non-empty service ID and a
        /// logged-in service. If neither applies, the default icon stays.
        /// </summary>
        private void TryAndLoadSocialProfilePicture(UserInfo pUserInfo, tk2dSprite pSprite)
        {
            SocialServiceManager pSocial = SocialServiceManager.Get;

            // The callback closes over the placeholder sprite, so the fetched texture replaces the
            // right icon.
            ProfileTextureCallback pProfileCallback = delegate(string strServiceId, Texture2D pTexture, SocialServiceError pError)
                                                      {
                                                            SwitchToSocialProfileFriend( strServiceId,
                                                                                         pTexture, 
                                                                                         pError,
                                                                                         pSprite);
                                                      };

            if(    !string.IsNullOrEmpty( pUserInfo.FacebookId ) 
                && pSocial.IsServiceLoggedIn( SocialServiceType.Facebook ) )
            {
                string strServiceId = pUserInfo.FacebookId;

                // A cached texture replaces the icon at once, with no fetch.
                if( UserInfoCache.Get.TryToGetTextureFromCache(strServiceId, out Texture2D pTextureCached) )
                {
                    ReplaceProfilePicture(pTextureCached, pSprite);
                }
                else
                {
                    // On a cache miss, the picture is fetched in a tracked coroutine, so Destroy
                    // can stop it.
                    RALREVANEngine.Get.StartCoroutine( TrackCoroutine( pSocial.GetProfilePicture( SocialServiceType.Facebook, pUserInfo.FacebookId, pProfileCallback), string.Empty) );                  
                }
            }
            else if(   !string.IsNullOrEmpty( pUserInfo.GooglePlayId ) 
                    && pSocial.IsServiceLoggedIn( SocialServiceType.GooglePlay ) )
            {
                string strServiceId = pUserInfo.GooglePlayId;

                if( UserInfoCache.Get.TryToGetTextureFromCache(strServiceId, out Texture2D pTextureCached) )
                {
                    ReplaceProfilePicture(pTextureCached, pSprite);
                }
                else
                {
                    RALREVANEngine.Get.StartCoroutine( TrackCoroutine( pSocial.GetProfilePicture( SocialServiceType.GooglePlay, pUserInfo.GooglePlayId, pProfileCallback), string.Empty) );
                }
            }
        }

        /// <summary>
        /// Acts only when there is no error and the texture is non-null; any other result leaves
        /// the default icon.
        /// </summary>
        private void SwitchToSocialProfileFriend(string strServiceId, Texture2D pTexture, SocialServiceError pError, tk2dSprite pSprite)
        {
            if (pError == null)
            {
                if (pTexture != null)
                {
                    // Caches the texture under its service ID, so the next
                    // TryAndLoadSocialProfilePicture for that ID hits the cache.
                    UserInfoCache.Get.RegisterProfileTexture(strServiceId, pTexture);

                    if( pSprite != null )
                    {
                        ReplaceProfilePicture(pTexture, pSprite);
                    }
                }
            }
        }

        /// <summary>
        /// Swaps a placeholder icon for a texture sprite with the same depth, parent and position,
        /// inside the AboveBlur layer.
        /// </summary>
        private void ReplaceProfilePicture(Texture2D pTexture, tk2dSprite pSprite)
        {
            MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);
            {
                // The placeholder leaves the icon list before it is destroyed, so Destroy never
                // sees it twice.
                m_lst_pSprites_UserIcons.Remove(pSprite);

                tk2dSpriteFromTexture pTextureSprite = TK2DFactory.Get.CreateSpriteFromTexture(pTexture, pSprite.GetLocalDepth(), pSprite.transform.parent);
                pTextureSprite.SetPositionXY(pSprite.GetPositionXY());
                // The target size is the placeholder's X scale times its size: for example, a
                // scale of 0.5 with a size of 64 gives 32.
                pTextureSprite.SetScaleForSize(pSprite.GetScaleX() * pSprite.GetSize());
                UserInfoCache.Get.RegisterTextureSprite(pTexture, pTextureSprite);

                m_lst_pProfileTextureSprites.Add(pTextureSprite);

                // The placeholder is destroyed only after its position, depth and size have been
                // copied to the new sprite.
                MTLTK2D.SafeDestroy<tk2dSprite>(ref pSprite);
            }
            MTLTK2D.Get.PopRenderLayer();
        }
    } 
}
