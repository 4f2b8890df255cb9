/*
 * Shows the player's cards in a vault menu with a row of inventory tabs, a set of filter buttons
 * for the current tab, and a scrollable "Cards" list. Create tears everything down and rebuilds
 * it: backgrounds, tabs, then filters. The filter builder calls ChangeFilter, which rebuilds the
 * list from sorted card specs, updates the new-card icons as a side effect, and scrolls to a
 * chosen card. Dragging an entry up past the menu hands the card to a placement tool and fakes a
 * world touch. Tapping an entry flies an enlarged card out until the next touch. Open and close
 * slide the menu and the HUD button in coroutines guarded by flags, and a finished close sets a
 * flag that Update turns into Destroy.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.WB2D;
using WorldObjectSpecManager = RALREVAN.WB2D.WorldObjectSpecManager;

namespace Game
{
    public class Menu_Inventory : RALREVAN.TK2D.Menu_Base
    {
        /// <summary>
        /// Holds the most recently constructed instance; Get returns it and is null before any
        /// construction.
        /// </summary>
        private static Menu_Inventory s_instance;

        public static Menu_Inventory Get { get { return s_instance; } }

        #region Unity Calls

        /// <summary>
        /// Every construction overwrites the shared instance, so a second Menu_Inventory replaces
        /// the first as Get.
        /// </summary>
        public Menu_Inventory() { s_instance = this; }

        /// <summary>
        /// Clears the shared reference only when it still points at this object, so finalizing a
        /// replaced instance leaves the newer one in place.
        /// </summary>
        ~Menu_Inventory() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

        #endregion Unity Calls

        #region MTLTK2DMenu

        /// <summary>
        /// Values 0 to 27 are kept for the scroller, matching the nested vault enum's COUNT of 28.
        /// TabNewIcon is 28, and the implicit members follow as TabDecal 29, TabButton 30,
        /// TabHighlight 31, EndBar 32, FilterNewIcon 33, FilterButton 34, FilterHighlight 35.
        /// ButtonDecal then continues at 36.
        /// </summary>
        public enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,

            Scroller_Min = 0,
            Scroller_Max = 27,

            TabNewIcon = LocalSpriteDepth.Scroller_Max + 1,

            TabDecal,
            TabButton,
            TabHighlight,

            EndBar,

            FilterNewIcon,
            FilterButton,
            FilterHighlight,

            /// <summary>
            /// Explicit 36 continues directly after FilterHighlight (35), so no value is shared
            /// between the two runs.
            /// </summary>
            ButtonDecal = 36,
            Button = 37,
            Text = 38,
            Text_Outline = 39,
            Rectangle_Front = 40,
            Rectangle_Mid = 41,
            Rectangle_Back = 42,
            Background = 43,

            /// <summary>
            /// COUNT evaluates to 44 (Background 43 plus one), and LAST to 43.
            /// </summary>
            COUNT,
            LAST = COUNT - 1
        }

        /// <summary>
        /// The "Cards" list is created with typeof this class, so its sprites take depths from the
        /// resolver below instead of the base scroller's.
        /// </summary>
        public class ScrollableMenu_Vault : RALREVAN.TK2D.ScrollableMenu
        {
            /// <summary>
            /// Occupies exactly 0 to 27, the same span as the outer Scroller_Min..Scroller_Max, so
            /// scroller sprites never overlap tab, filter or button depths.
            /// </summary>
            public enum LocalSpriteDepth
            {
                Scroller_Border = 0,
                Scroller_Mask_Start = 1,

                Entry_MinDepth = 2,
                Entry_MaxDepth = 25,

                Scroller_Background = 26,
                Scroller_Mask_End = 27,

                COUNT = 28,
                LAST = 27,
            };

            /// <summary>
            /// Maps each base scroller depth to the same number as the nested enum. Any value not
            /// listed resolves to 0, the border depth.
            /// </summary>
            public override int ResolveLocalSpriteDepth(ScrollableMenu.LocalSpriteDepth eLocalSpriteDepth)
            {
                switch (eLocalSpriteDepth)
                {
                    case ScrollableMenu.LocalSpriteDepth.Scroller_Border: return 0;
                    case ScrollableMenu.LocalSpriteDepth.Scroller_Mask_Start: return 1;

                    case ScrollableMenu.LocalSpriteDepth.Entry_MinDepth: return 2;
                    case ScrollableMenu.LocalSpriteDepth.Entry_MaxDepth: return 25;

                    case ScrollableMenu.LocalSpriteDepth.Scroller_Background: return 26;
                    case ScrollableMenu.LocalSpriteDepth.Scroller_Mask_End: return 27;
                }

                return 0;
            }
        }

        /// <summary>
        /// Maps base menu depths to the numbers of the outer enum. Any value not listed resolves to
        /// 0.
        /// </summary>
        public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            switch (eLocalSpriteDepth)
            {
                case Menu_Base.LocalSpriteDepth.Scroller_Min: return 0;
                case Menu_Base.LocalSpriteDepth.Scroller_Max: return 27;

                case Menu_Base.LocalSpriteDepth.ButtonDecal: return 36;
                case Menu_Base.LocalSpriteDepth.Button: return 37;
                case Menu_Base.LocalSpriteDepth.Text: return 38;
                case Menu_Base.LocalSpriteDepth.Text_Outline: return 39;
                case Menu_Base.LocalSpriteDepth.Rectangle_Front: return 40;
                case Menu_Base.LocalSpriteDepth.Rectangle_Mid: return 41;
                case Menu_Base.LocalSpriteDepth.Rectangle_Back: return 42;
                case Menu_Base.LocalSpriteDepth.Background: return 43;
            }

            return 0;
        }

        #endregion MTLTK2DMenu

        /// <summary>
        /// True only while OpenImpl runs. Tab clicks and Close are ignored, and Handle_PresentCard
        /// waits, while it is set.
        /// </summary>
        public bool IsOpening { get { return m_bOpening; } }
        public bool IsClosing { get { return m_bClosing; } }

        public CardInventoryType InventoryType
        {
            get { return m_eCardInventoryType; }
        }

        /// <summary>
        /// Remembers the filter index per tab. Initialize must run first, because Create writes
        /// into this dictionary and the filter builders and RefreshFilter read it back by key.
        /// </summary>
        private Dictionary<CardInventoryType, int> m_dct_eCardInventoryType_to_iLastSelectedCardFilterType;

        /// <summary>
        /// Index of the entry being dragged vertically, or -1 when no drag is active. It is latched
        /// on the first user-driven OnScroll and reset by OnScrollUp, CloseImpl and
        /// Handle_PresentCard.
        /// </summary>
        private int m_iScrollIndex = -1;

        private bool m_bOpening = false;
        private bool m_bClosing = false;

        /// <summary>
        /// Resting Y of entry 0's parent transform after a list rebuild. Dragged entries are offset
        /// from it and put back onto it.
        /// </summary>
        private float m_fDefaultCardPositionY;

        private CardInventoryType m_eCardInventoryType;

        /// <summary>
        /// Reloaded on every Create, so config changes apply on the next rebuild.
        /// </summary>
        private JSON_Menus_Game.JSON_Vault m_pConfig;

        private RALREVAN.TK2D.Button m_pButton_MenuBackground;
        private RALREVAN.TK2D.Button m_pButton_FilterBackground;
        private tk2dSlicedSprite m_pSprite_EndBar;

        private List<RALREVAN.TK2D.Button> m_lst_pButtons_Tabs = new List<RALREVAN.TK2D.Button>();
        private List<tk2dSprite> m_lst_pSprites_TabDecals = new List<tk2dSprite>();

        private List<RALREVAN.TK2D.Button> m_lst_pButtons_Filters = new List<RALREVAN.TK2D.Button>();

        /// <summary>
        /// Bouncing "new" markers keyed by tab. HandleCard adds one only for a tab other than the
        /// shown one that holds a new card.
        /// </summary>
        private Dictionary<CardInventoryType, tk2dSprite> m_dct_eInventoryTab_to_NewIcon = new Dictionary<CardInventoryType, tk2dSprite>();
        /// <summary>
        /// Bouncing "new" markers keyed by filter index for the shown tab, placed at the filter
        /// button with the same index.
        /// </summary>
        private Dictionary<int, tk2dSprite> m_dct_iFilter_to_NewIcon = new Dictionary<int, tk2dSprite>();
        /// <summary>
        /// Indices of list entries built while their card was new. Update removes each one once the
        /// entry is fully visible.
        /// </summary>
        private List<int> m_lst_iNewEntryIndices = new List<int>();

        /// <summary>
        /// New cards the player has scrolled fully into view. CreateScrollableMenu and CloseImpl
        /// clear their new flag and then empty this set.
        /// </summary>
        private HashSet<CardSpec> m_set_pSeenNewCards = new HashSet<CardSpec>();

        /// <summary>
        /// Seeds every tab's remembered filter with 0 and starts on Rent. Must be called before
        /// Create, since the dictionary it creates is used there.
        /// </summary>
        public void Initialize()
        {
            m_dct_eCardInventoryType_to_iLastSelectedCardFilterType = new Dictionary<CardInventoryType, int>();
            m_dct_eCardInventoryType_to_iLastSelectedCardFilterType.Add(CardInventoryType.Rent, 0);
            m_dct_eCardInventoryType_to_iLastSelectedCardFilterType.Add(CardInventoryType.Decorations, 0);
            m_dct_eCardInventoryType_to_iLastSelectedCardFilterType.Add(CardInventoryType.Production, 0);

            m_eCardInventoryType = CardInventoryType.Rent;
        }

        private int m_iNumEntries;

        /// <summary>
        /// Cards in display order. Entry index i in the "Cards" list always shows
        /// m_lst_pCardSpecs[i], and the click, scroll and present handlers index this list with
        /// entry indices.
        /// </summary>
        private List<CardSpec> m_lst_pCardSpecs;

        /// <summary>
        /// Gates OnClick_CardEntry. Create sets it, and DisableOnClickEntry lets outside code turn
        /// taps off until the next Create.
        /// </summary>
        private bool m_bPresentCard = false;

        /// <summary>
        /// Enlarged card view of a present animation in progress. It is nulled when the card
        /// returns, and Destroy disposes of it if the animation was cut short.
        /// </summary>
        private View_Card m_pCardView;

        /// <summary>
        /// Ensures that the Menu_Inventory and it's touch colliders ignore touches from the MenuManager_Base
        /// </summary>
        private RALREVAN.TK2D.TouchBlocker m_pTouchBlocker = new RALREVAN.TK2D.TouchBlocker();

        /// <summary>
        /// Create the TrackedMenu. The menu will be cleared out upon creation in the event that
        /// it is already being shown. This method is used to allow for a fresh menu upon pressing
        /// of the card inventory button on the HUD.
        /// </summary>
        public void Create(CardInventoryType eCardInventoryType, int iCardFilterType = -1, bool bOpenAnimation = true, CardSpec pSelectedCardSpec = null)
        {
            // Starting with Destroy lets Create run while the menu is already shown, as
            // OnClick_Tab does. It stops running coroutines, resets the open and close flags, and
            // frees every sprite before the rebuild.
            Destroy();

            // Close later disables the same "Vault" context.
            HUDEventManager.Get.EnableHideContext("Vault");

            m_pConfig = JSONData.Get.Menus_Game.Vault;
            // Used once by FindEarliestNewCard during the first list build, then cleared in
            // CreateScrollableMenu.
            m_pSelectedCardSpec = pSelectedCardSpec;

            // Passing NONE keeps the previously shown tab, so the menu reopens on the tab used
            // last.
            if (eCardInventoryType != CardInventoryType.NONE)
            {
                m_eCardInventoryType = eCardInventoryType;
            }

            Create(
                "Menu CardInventory",
                4012,
                4056,
                m_pConfig.MenuConfig
            );

            // The base menu's own background is hidden; the sliced button below serves as the
            // backdrop.
            Background.Hide();

            m_pButton_MenuBackground = TK2DFactory.Get.CreateSlicedButton(
                null,
                m_pConfig.Asset_MenuBackground, m_pConfig.Asset_MenuBackground,
                null,
                m_pConfig.Anchor_MenuBackground,
                null,
                null,
                (float)LocalSpriteDepth.Background,
                null,
                null,
                null,
                null,
                null,
                PositionParent.transform
            );
            m_pButton_MenuBackground.SetPositionXY(Vector2.zero);
            m_pButton_MenuBackground.SetDimensions(m_pConfig.Size_MenuBackground.V2);
            m_pButton_MenuBackground.SetColor(m_pConfig.Color_Background.ToColor());

            m_pButton_FilterBackground = TK2DFactory.Get.CreateSlicedButton(
                null,
                m_pConfig.Asset_FilterBackground, m_pConfig.Asset_FilterBackground,
                null,
                m_pConfig.Anchor_FilterBackground,
                null,
                null,
                (float)LocalSpriteDepth.Background,
                null,
                null,
                null,
                null,
                null,
                PositionParent.transform
            );
            // The filter background size is read by the tab's integer value, so the config needs
            // one size per tab in enum order.
            m_pButton_FilterBackground.SetDimensions(m_pConfig.Size_FilterBackgrounds[(int)m_eCardInventoryType].V2);
            m_pButton_FilterBackground.SetPositionXY(m_pConfig.Pos_FilterBackground.V2);
            m_pButton_FilterBackground.SetColor(m_pConfig.Color_Background.ToColor());

            m_pSprite_EndBar = TK2DFactory.Get.CreateSlicedSprite(null, m_pConfig.Asset_EndBar, null, (float)LocalSpriteDepth.EndBar, PositionParent.transform);
            m_pSprite_EndBar.anchor = m_pConfig.Anchor_EndBar;
            m_pSprite_EndBar.SetDimensions(m_pConfig.Size_EndBar.V2);
            m_pSprite_EndBar.SetPositionXY(m_pConfig.Pos_EndBar.V2);
            m_pSprite_EndBar.SetColor(m_pConfig.Color_EndBar.ToColor());

            // Tabs must exist before the filters are built, because HandleCard positions tab "new"
            // icons from m_lst_pButtons_Tabs during the list build.
            CreateTabButtons();

            // An explicit filter is stored for the current tab. Otherwise the tab resets to filter
            // 0, which HandleCard treats as accepting every visible card of the tab.
            if (iCardFilterType != -1)
            {
                m_dct_eCardInventoryType_to_iLastSelectedCardFilterType[m_eCardInventoryType] = iCardFilterType;
            }
            else
            {
                m_dct_eCardInventoryType_to_iLastSelectedCardFilterType[m_eCardInventoryType] = 0;
            }

            // Each builder ends in ChangeFilter with the value stored above, which builds and
            // fills the card list.
            switch (m_eCardInventoryType)
            {
                case CardInventoryType.Rent: CreateRentFilters(); break;
                case CardInventoryType.Decorations: CreateDecorationFilters(); break;
                case CardInventoryType.Production: CreateProductionFilters(); break;
            }

            // Without the open animation, no sound plays and no slide runs, so the list's input is
            // never disabled by OpenImpl.
            if (bOpenAnimation)
            {
                AudioManager.Get.PlayAudio(AudioClipContext.Inventory_Open);
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(OpenImpl(), ""));
            }

            // Tap-to-present is turned back on by every Create, undoing an earlier
            // DisableOnClickEntry.
            EnableOnClickEntry();
        }

        private tk2dSprite m_pSprite_TabHighlight;
        private tk2dSprite m_pSprite_FilterHighlight;

        public override void Destroy()
        {
            // Stopped first so no open, close or present coroutine keeps working on the sprites
            // and views destroyed below.
            StopAllTrackedCoroutines();

            m_bOpening = false;
            m_bClosing = false;

            m_lst_pButtons_Tabs.Clear();
            m_lst_iNewEntryIndices.Clear();

            // Releases the block a cut-short present animation may have left on.
            m_pTouchBlocker.UnblockTouch();

            MTLTK2D.SafeDestroyAndClear(m_dct_eInventoryTab_to_NewIcon);
            MTLTK2D.SafeDestroyAndClear(m_dct_iFilter_to_NewIcon);

            RALREVANEngine.SafeDestroy(ref m_pCardView);

            // The filter highlight is parented to a filter button's sprite, so its reference is
            // cleared before those buttons are destroyed.
            MTLTK2D.SafeDestroy(ref m_pSprite_FilterHighlight);
            MTLTK2D.SafeDestroyAndClear(m_lst_pButtons_Filters);
            MTLTK2D.SafeDestroy(ref m_pSprite_TabHighlight);
            MTLTK2D.SafeDestroyAndClear(m_lst_pSprites_TabDecals);

            MTLTK2D.SafeDestroy<tk2dSlicedSprite>(ref m_pSprite_EndBar);
            MTLTK2D.SafeDestroy(ref m_pButton_FilterBackground);
            MTLTK2D.SafeDestroy(ref m_pButton_MenuBackground);

            base.Destroy();
        }

        /// <summary>
        /// With animation this goes through the Close override (guards, sound, slide, hide-context
        /// release, deferred destroy). Without it, base.Close runs directly and skips all of those.
        /// </summary>
        public void AnimatedClose(bool bCloseAnimation = true) { if (bCloseAnimation) { Close(); } else { base.Close(); } }

        public override void Close()
        {
            // Ignored while opening, closing, waiting for the deferred destroy, or when not shown,
            // so a close can never start twice.
            if (m_bOpening || m_bClosing || m_bDestroy || !Showing) { return; }

            AudioManager.Get.PlayAudio(AudioClipContext.Inventory_Close);

            // CloseImpl runs over several frames and ends by setting m_bDestroy, which Update acts
            // on.
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(CloseImpl(), ""));

            HUDEventManager.Get.DisableHideContext("Vault");
        }

        public override bool ShouldCloseWhenWorldClicked() { return true; }

        /// <summary>
        /// Set when the close slide finishes. Update resets it and calls Destroy, but only while
        /// Showing is still true.
        /// </summary>
        private bool m_bDestroy = false;

        public void DisableOnClickEntry() { m_bPresentCard = false; }
        public void EnableOnClickEntry() { m_bPresentCard = true; }

        private CardSpec m_pSelectedCardSpec;

        /// <summary>
        /// Finds the list entry whose card ID equals the given ID, casting every entry to
        /// MenuEntry_Card. Returns null when no entry matches.
        /// </summary>
        public MenuEntry_Base GetCard(string strSpecID)
        {
            return GetScrollableMenu("Cards").Entries.Find(item =>
            {
                return ((MenuEntry_Card)item).Spec.CardID == strSpecID;
            });
        }

        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);

            if (Showing)
            {
                ScrollableMenu pScrollableMenu = GetScrollableMenu("Cards");

                // Iterates over a copy because matching indices are removed from the live list
                // inside the loop.
                List<int> lst_iNewEntryIndices_copy = new List<int>(m_lst_iNewEntryIndices);
                for (int i = 0; i < lst_iNewEntryIndices_copy.Count; ++i)
                {
                    // A new entry counts as seen only once it is fully visible. Its spec is queued
                    // in the seen set, and the new flag itself is cleared on the next rebuild or
                    // close.
                    if (pScrollableMenu.IsEntryFullyVisible(lst_iNewEntryIndices_copy[i]))
                    {
                        m_lst_iNewEntryIndices.Remove(lst_iNewEntryIndices_copy[i]);
                        MenuEntry_Card pCardEntry = (MenuEntry_Card)pScrollableMenu.Entries[lst_iNewEntryIndices_copy[i]];
                        m_set_pSeenNewCards.Add(pCardEntry.Spec);
                    }
                }

                // Takes the phase of the shared HUD timer within one bounce, so these icons pulse
                // in step with the HUD. For example, timer 2.5 with duration 1.0 gives 0.5.
                float fNormalTimer = HUD.Get.NewIconBounceTimer % JSONData.Get.Tuning_Game.Menus.NewIcon_BounceDuration;

                foreach (KeyValuePair<CardInventoryType, tk2dSprite> tInventoryType_to_NewIcon in m_dct_eInventoryTab_to_NewIcon)
                {
                    // The configured base scale is multiplied per axis by the tuning curves
                    // evaluated at that phase.
                    Vector2 vSprite_BounceScale = m_pConfig.Scale_Tab_NewIcon.V2;
                    vSprite_BounceScale.x *= InspectorTuning.Get.GetCurve(m_pConfig.Curve_ScaleX_Tab_NewIcon).Evaluate(fNormalTimer);
                    vSprite_BounceScale.y *= InspectorTuning.Get.GetCurve(m_pConfig.Curve_ScaleY_Tab_NewIcon).Evaluate(fNormalTimer);

                    tInventoryType_to_NewIcon.Value.SetScaleXY(vSprite_BounceScale);
                }

                foreach (KeyValuePair<int, tk2dSprite> tFilterType_to_NewIcon in m_dct_iFilter_to_NewIcon)
                {
                    Vector2 vSprite_BounceScale = m_pConfig.Scale_Filter_NewIcon.V2;
                    vSprite_BounceScale.x *= InspectorTuning.Get.GetCurve(m_pConfig.Curve_ScaleX_Filter_NewIcon).Evaluate(fNormalTimer);
                    vSprite_BounceScale.y *= InspectorTuning.Get.GetCurve(m_pConfig.Curve_ScaleY_Filter_NewIcon).Evaluate(fNormalTimer);

                    tFilterType_to_NewIcon.Value.SetScaleXY(vSprite_BounceScale);
                }

                // Runs the destroy deferred by CloseImpl once the slide has finished.
                if (m_bDestroy)
                {
                    m_bDestroy = false;
                    Destroy();
                }
            }
        }

        /// <summary>
        /// Rebuilds the list for the current tab with its remembered filter, picking up inventory
        /// changes.
        /// </summary>
        public void RefreshFilter()
        {
            ChangeFilter(m_dct_eCardInventoryType_to_iLastSelectedCardFilterType[m_eCardInventoryType]);
        }

        /// <summary>
        /// Returns 0 when the "Cards" list does not exist.
        /// </summary>
        public float GetScrollOffset()
        {
            ScrollableMenu pScrollableMenu = GetScrollableMenu("Cards");
            if (pScrollableMenu != null)
            {
                return pScrollableMenu.GetScrollOffset();
            }
            return 0.0f;
        }

        /// <summary>
        /// This animation moves the card forward in the menu and then back into it's entry position.
        /// </summary>
        public void PresentCard(CardSpec pCardSpec)
        {
            // If the spec is not in the current list the index is -1, and the card is not
            // presented.
            int iIndex = m_lst_pCardSpecs.FindIndex(x => x == pCardSpec);

            // Only unlocked cards present. A spec not in the current list gives index -1 and is
            // skipped.
            if (iIndex != -1 && CardInventory.Get.IsCardUnlocked(pCardSpec))
            {
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_PresentCard(iIndex), ""));
            }
        }

        /// <summary>
        /// Scroller callback with the entry index and whether the movement comes from the player's
        /// finger. It drives the drag-out-to-place gesture.
        /// </summary>
        private void OnScroll(int iIndex, bool bUserControlled)
        {
            CardSpec pCardSpec = m_lst_pCardSpecs[iIndex];

            string strObjectIDInStorage = null;
            // Finds the card's first object ID that has an auto-stored building or person; for
            // each ID the building store is checked before the person store.
            for (int i = 0; i < pCardSpec.ObjectIDs.Length; ++i)
            {
                string strObjectID = pCardSpec.ObjectIDs[i];

                if (BuildingStorageManager.Get.HasAutoStoredBuilding(strObjectID))
                {
                    strObjectIDInStorage = strObjectID;
                    break;
                }

                if (PersonStorageManager.Get.HasAutoStoredPerson(strObjectID))
                {
                    strObjectIDInStorage = strObjectID;
                    break;
                }
            }

            // A card can be dragged out only if something is waiting in storage or CanPlaceCard
            // allows a new placement. Otherwise the entry never leaves its row.
            if (!string.IsNullOrEmpty(strObjectIDInStorage) || CanPlaceCard(pCardSpec))
            {
                ScrollableMenu sm = GetScrollableMenu("Cards");

                if (bUserControlled)
                {
                    // Latches the first entry touched. Later callbacks keep moving that entry even
                    // if the reported index changes during the drag.
                    if (m_iScrollIndex == -1)
                    {
                        m_iScrollIndex = iIndex;
                    }

                    // do this first so we don't snap back 
                    // (changing the scroll drag module means we can only check the
                    // current drag distance, not the one when the menus started dragging)
                    float dist = sm.GetOrthogonalRelativeDragOffset();

                    // Moves the latched entry off its resting Y by the drag distance across the
                    // scroll axis, so it follows the finger out of the row.
                    MenuEntry_Base pDraggedEntry = GetScrollableMenu("Cards").Entries[m_iScrollIndex];
                    pDraggedEntry.ParentTransform.SetPositionY(m_fDefaultCardPositionY + dist);

                    Vector2 touch = sm.GetTouchScreenPosition();

                    // above the menu
                    if (touch.y > GetWorldPosition().y)
                    {
                        if (pDraggedEntry is MenuEntry_Card)
                        {
                            UseCard(pDraggedEntry as MenuEntry_Card, touch, strObjectIDInStorage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when the finger lifts. It snaps the dragged entry back to its resting Y and ends
        /// the latch.
        /// </summary>
        private void OnScrollUp(int iIndex)
        {
            if (m_iScrollIndex != -1)
            {
                MenuEntry_Base pDraggedEntry = GetScrollableMenu("Cards").Entries[m_iScrollIndex];
                pDraggedEntry.ParentTransform.SetPositionY(m_fDefaultCardPositionY);
                m_iScrollIndex = -1;
            }
        }

        /// <summary>
        /// Turns a card entry into a world placement: picks the object ID, closes the menu,
        /// configures and activates the matching tool, then starts a world drag at the touch point.
        /// </summary>
        private void UseCard(MenuEntry_Card pEntry, Vector2? vTouchPos = null, string strObjectIDInStorage = null)
        {
            // Disabled entries do nothing.
            if (pEntry.Enabled)
            {
                bool bAutoStored = !string.IsNullOrEmpty(strObjectIDInStorage);
                // An object in auto-storage takes priority over drawing the card's next object ID.
                string strObjectID = bAutoStored
                    ? strObjectIDInStorage
                    : CardInventory.Get.GetNextObjectID(pEntry.Spec);


                // Both an object ID and a touch point are needed. OnScroll always passes a touch
                // point, so only a missing ID stops it there.
                if (!string.IsNullOrEmpty(strObjectID) && vTouchPos.HasValue)
                {
                    // The menu closes before a tool takes over input.
                    Get.Close();

                    // Both lookups run on the same ID. A building match wins over a person match.
                    WorldObjectSpec pBuildingSpec = WorldObjectSpecManager.Get.GetBuildingSpec(strObjectID);
                    PersonSpec pPersonSpec = PersonSpecManager.Get.GetPersonSpec(strObjectID);

                    if (pBuildingSpec != null)
                    {
                        // Half the art size is subtracted from the touched grid cell so the touch
                        // lands near the building's middle. For example, a 4x4 building shifts the
                        // placement by (2,2).
                        Vector2i vDesiredLocalBuildingCenter = new Vector2i(pBuildingSpec.DefaultArtSpec.Size / 2.0f);

                        Vector2i vDesiredGridLocation = WorldView.Get.GetGridLocationFromScreenPosition(vTouchPos.Value) - vDesiredLocalBuildingCenter;

                        if (bAutoStored)
                        {
                            // Restores the stored building and lets the restore tool place it at
                            // the touch location, without spending a card.
                            BuildingObject pBuildingObject = BuildingStorageManager.Get.CreateBuildingFromAutoStorage(pBuildingSpec.UniqueWorldObjectID, 0);

                            ToolManager.Get.DeactivateActiveTools();
                            ToolManager.Get.GetTool<Tool_RestoreBuilding>().Configure(pBuildingObject, vDesiredGridLocation, 0, true);
                            ToolManager.Get.ActivateTool<Tool_RestoreBuilding>();
                        }
                        else if (HouseHotelProgressionManager.Get.IsHotelUpgradeID(pBuildingSpec.UniqueWorldObjectID))
                        {
                            // For IDs marked as hotel upgrades, only the card ID is passed to the
                            // card placement tool, and no location is given.
                            ToolManager.Get.DeactivateActiveTools();
                            
                            ToolManager.Get.GetTool<Tool_PlaceCard>().Configure(pEntry.Spec.CardID);
                            ToolManager.Get.ActivateTool<Tool_PlaceCard>();
                        }
                        else
                        {
                            // The cost check is skipped when the tutorial makes this card free
                            // whenever the player cannot afford it.
                            bool bShouldCashCheck = true;
                            ResourceCollection pCollection = pBuildingSpec.GetNextPurchaseTransaction();
                            if (TutorialManager.Get.IsCardFreeIfCannotAfford(pEntry.Spec) && !ResourceManager.Get.CanAffordTransaction(pCollection))
                            {
                                bShouldCashCheck = false;
                            }

                            ToolManager.Get.DeactivateActiveTools();

                            ToolManager.Get.GetTool<Tool_PlaceObject>().Configure(pBuildingSpec, vDesiredGridLocation, bShouldCashCheck, false);
                            ToolManager.Get.ActivateTool<Tool_PlaceObject>();

                            // The card is activated after its tool is configured and active.
                            CardInventory.Get.ActivateCard(pEntry.Spec);
                        }
                    }
                    else if (pPersonSpec != null)
                    {
                        ToolManager.Get.DeactivateActiveTools();
                        ToolManager.Get.GetTool<Tool_PlacePerson>().Configure(pPersonSpec, bAutoStored);
                        ToolManager.Get.ActivateTool<Tool_PlacePerson>();

                        // A person from auto-storage is placed without activating a card.
                        if (!bAutoStored)
                        {
                            CardInventory.Get.ActivateCard(pEntry.Spec);
                        }
                    }

                    // start the new drag to drop the object (integrates P31MenuScroller
                    // with the game input system, need for visual continuity)
                    WorldInput.Get.SimulateTouchDown(vTouchPos.Value, GetScrollableMenu("Cards").GetTouchFingerID());

                    // Told with the ID actually used, either the stored one or the newly drawn
                    // one.
                    TutorialManager.Get.Notify_ObjectDraggedOutOfVault(strObjectID);
                }
            }
        }

        /// <summary>
        /// Tap handler for list entries. Taps do nothing while tap-to-present is disabled or the
        /// card is locked.
        /// </summary>
        private void OnClick_CardEntry(int iIndex)
        {
            if (m_bPresentCard)
            {
                CardSpec pCardSpec = m_lst_pCardSpecs[iIndex];

                if (CardInventory.Get.IsCardUnlocked(pCardSpec))
                {
                    RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_PresentCard(iIndex), ""));
                }
            }
        }

        /// <summary>
        /// Hides the entry, flies an enlarged copy out, shows house or hotel progression for such
        /// cards, waits for any touch, flies the copy back, restores the entry, and then forwards
        /// the touch if it hit another entry.
        /// </summary>
        private IEnumerator Handle_PresentCard(int iIndex)
        {
            // Waits for the open slide to finish so positions are read from the menu at rest.
            while (m_bOpening) { yield return CoroutineCaches.NextFrame; }

            // Blocks further touches to the menu and its colliders until the card is dismissed.
            m_pTouchBlocker.BlockTouch();

            CardSpec pCardSpec = m_lst_pCardSpecs[iIndex];

            View_Card pCardView = View_Card.CreateCard(pCardSpec, 0, View_Card.AppearanceContext.PopupFromInventory);
            m_pCardView = pCardView;

            ScrollableMenu pScrollableMenu = GetScrollableMenu("Cards");

            // The entry's global position is read before it is hidden. The copy flies from it and
            // back to it.
            Vector2 vGlobalCardPos = MTLTK2D.Get.GetGlobalPosition(pScrollableMenu.Entries[iIndex].RootTransform);

            // Scrolling is turned off so the entry stays under the returning card.
            pScrollableMenu.DisableInput();
            pScrollableMenu.Entries[iIndex].Hide();

            pCardView.Show();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pCardView.MoveCardFromInventory(vGlobalCardPos)));

            // The progression display depends on whether the card's next object is a house or a
            // hotel; other cards show only the enlarged card.
            string strObjectID = CardInventory.Get.GetNextObjectID(pCardSpec);
            if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(strObjectID))
            {
                HouseHotelProgressionDisplay.Get.InitForDisplay(HouseHotelProgressionDisplay.Context.HouseDeedTapped, HouseHotelProgressionManager.Get.GetProgressionIDForHouseID(strObjectID));
                HouseHotelProgressionDisplay.Get.GatherPreInfo();
                HouseHotelProgressionDisplay.Get.CreateDisplayForPreState();
            }
            else if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHotel(strObjectID))
            {
                HouseHotelProgressionDisplay.Get.InitForDisplay(HouseHotelProgressionDisplay.Context.HotelDeedTapped, HouseHotelProgressionManager.Get.GetProgressionIDForHotelID(strObjectID));
                HouseHotelProgressionDisplay.Get.GatherPreInfo();
                HouseHotelProgressionDisplay.Get.CreateDisplayForPreState();
            }
            // The dismissing touch point is kept and checked against the list after the card
            // returns.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(m_pTouchBlocker.WaitForTouch()));
            Vector2 vTouchLocation = m_pTouchBlocker.TouchDownLocation;

            HouseHotelProgressionDisplay.Get.DestroyDisplay();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pCardView.MoveCardToInventoryAndDestroy(vGlobalCardPos)));

            // The view was destroyed by the return animation, so the reference is dropped to keep
            // Destroy from touching it.
            m_pCardView = null;

            // Clears any drag latch and puts the entry back on its resting Y, because a drag may
            // have moved it before the tap.
            m_iScrollIndex = -1;
            pScrollableMenu.Entries[iIndex].ParentTransform.SetPositionY(m_fDefaultCardPositionY);
            pScrollableMenu.Entries[iIndex].Show();
            pScrollableMenu.EnableInput();

            m_pTouchBlocker.UnblockTouch();

            // If the dismissing touch landed on a different entry, that card is presented next.
            // The same entry or empty space ends the sequence.
            int iNewTouchIndex = pScrollableMenu.GetEntryIndexFromScreenPosition(vTouchLocation);
            if (iNewTouchIndex != -1 && iIndex != iNewTouchIndex) { OnClick_CardEntry(iNewTouchIndex); }
        }

        /// <summary>
        /// Builds one tab button per CardInventoryType below COUNT, with ButtonInfo holding its
        /// index, plus a decal sprite that animates along with the button.
        /// </summary>
        private void CreateTabButtons()
        {
            for (int i = 0; i < (int)CardInventoryType.COUNT; ++i)
            {
                RALREVAN.TK2D.Button pButton = CreateButton("Button_Tab_" + i, m_pConfig.Tabs[i].ButtonConfig, OnClick_Tab);
                pButton.ButtonInfo = i;
                m_lst_pButtons_Tabs.Add(pButton);

                tk2dSprite pSprite_TabDecal = TK2DFactory.Get.CreateSprite(null, m_pConfig.Tabs[i].Asset_Overlay, (float)LocalSpriteDepth.TabDecal, PositionParent.transform);
                pSprite_TabDecal.SetPositionXY(pButton.GetPositionXY());

                pButton.RegisterAnimation("Default", pSprite_TabDecal.transform, false);
                m_lst_pSprites_TabDecals.Add(pSprite_TabDecal);
            }

            if (TutorialManager.Get.ShouldDisableProductionTab())
            {
                // The tab at position 1 is switched to its alternate material and its collider is
                // turned off, so it shows dimmed and cannot be tapped.
                int iIndex = 1;

                m_lst_pButtons_Tabs[iIndex].GetNormalSprite().SwitchToAlternateMaterial();
                m_lst_pButtons_Tabs[iIndex].DisableCollider();
                m_lst_pSprites_TabDecals[iIndex].SwitchToAlternateMaterial();
            }

            SetTabHighlight();
        }

        /// <summary>
        /// Places the highlight over the tab of the current type. It is created once and re-skinned
        /// on later calls, and Destroy removes it, so each Create starts fresh.
        /// </summary>
        private void SetTabHighlight()
        {
            int iIndex = (int)m_eCardInventoryType;

            if (m_pSprite_TabHighlight == null)
            {
                m_pSprite_TabHighlight = TK2DFactory.Get.CreateSprite(null, m_pConfig.Tabs[iIndex].Asset_Highlight, (float)LocalSpriteDepth.TabHighlight, PositionParent.transform);
            }
            else
            {
                m_pSprite_TabHighlight.SafeSetSprite(m_pConfig.Tabs[iIndex].Asset_Highlight);
            }

            m_pSprite_TabHighlight.SetPositionXY(m_lst_pButtons_Tabs[iIndex].GetPositionXY());
        }

        /// <summary>
        /// Ignored during open and close slides. Otherwise the whole menu is rebuilt on the tapped
        /// tab without the slide, and its filter resets to 0 because the default -1 is passed.
        /// </summary>
        private void OnClick_Tab(tk2dUIItem pItem)
        {
            if (IsOpening || IsClosing) { return; }

            CardInventoryType eCardInventoryType = (CardInventoryType)(int)pItem.GetComponent<RALREVAN.TK2D.Button>().ButtonInfo;

            Create(eCardInventoryType, bOpenAnimation: false);
        }

        /// <summary>
        /// Rent builds ten filter buttons, indices 0 to 9. Existing ones are destroyed first so
        /// list positions start at 0.
        /// </summary>
        private void CreateRentFilters()
        {
            MTLTK2D.SafeDestroyAndClear(m_lst_pButtons_Filters);

            int iInventoryIndex = (int)m_eCardInventoryType;

            CreateFilterEntry(0, iInventoryIndex);
            CreateFilterEntry(1, iInventoryIndex);
            CreateFilterEntry(2, iInventoryIndex);
            CreateFilterEntry(3, iInventoryIndex);
            CreateFilterEntry(4, iInventoryIndex);
            CreateFilterEntry(5, iInventoryIndex);
            CreateFilterEntry(6, iInventoryIndex);
            CreateFilterEntry(7, iInventoryIndex);
            CreateFilterEntry(8, iInventoryIndex);
            CreateFilterEntry(9, iInventoryIndex);

            ChangeFilter(m_dct_eCardInventoryType_to_iLastSelectedCardFilterType[m_eCardInventoryType]);
        }

        /// <summary>
        /// Decorations builds seven filter buttons, indices 0 to 6.
        /// </summary>
        private void CreateDecorationFilters()
        {
            MTLTK2D.SafeDestroyAndClear(m_lst_pButtons_Filters);

            int iInventoryIndex = (int)m_eCardInventoryType;

            CreateFilterEntry(0, iInventoryIndex);
            CreateFilterEntry(1, iInventoryIndex);
            CreateFilterEntry(2, iInventoryIndex);
            CreateFilterEntry(3, iInventoryIndex);
            CreateFilterEntry(4, iInventoryIndex);
            CreateFilterEntry(5, iInventoryIndex);
            CreateFilterEntry(6, iInventoryIndex);
            
            ChangeFilter(m_dct_eCardInventoryType_to_iLastSelectedCardFilterType[m_eCardInventoryType]);
        }

        /// <summary>
        /// Production has no filter buttons, so ChangeFilter adds no highlight and HandleCard adds
        /// no filter icons.
        /// </summary>
        private void CreateProductionFilters()
        {
            MTLTK2D.SafeDestroyAndClear(m_lst_pButtons_Filters);
            
            ChangeFilter(m_dct_eCardInventoryType_to_iLastSelectedCardFilterType[m_eCardInventoryType]);
        }

        /// <summary>
        /// Builds filter button iIndex of the given tab from the config table [tab][index]. Because
        /// buttons are added in order, a button's list position equals its filter index, which
        /// ChangeFilter and HandleCard rely on.
        /// </summary>
        private void CreateFilterEntry(int iIndex, int iInventoryType)
        {
            RALREVAN.TK2D.Button pFilterButton = TK2DFactory.Get.CreateButton(
                null,
                m_pConfig.CardFilters[iInventoryType][iIndex].Asset_Button.Normal, m_pConfig.CardFilters[iInventoryType][iIndex].Asset_Button.Pressed,
                null,
                null,
                (float)LocalSpriteDepth.FilterButton,
                null,
                null,
                null,
                null,
                OnClick_Filter,
                PositionParent.transform
            );
            pFilterButton.SetPositionXY(m_pConfig.CardFilters[iInventoryType][iIndex].Pos_Button.V2);
            pFilterButton.ButtonInfo = iIndex;
            m_lst_pButtons_Filters.Add(pFilterButton);

            pFilterButton.RegisterAnimation("Default", null);

            // Filter 1 of tab 0 is created but hidden, so the button list stays aligned with
            // filter indices.
            if (iInventoryType == 0 && iIndex == 1) { pFilterButton.Hide(); }
        }

        /// <summary>
        /// Rebuilds the list for the filter, remembers the filter for the current tab, and moves
        /// the highlight to that filter's button when buttons exist.
        /// </summary>
        private void ChangeFilter(int iFilterIndex)
        {
            CreateScrollableMenu(iFilterIndex);

            m_dct_eCardInventoryType_to_iLastSelectedCardFilterType[m_eCardInventoryType] = iFilterIndex;

            if (m_lst_pButtons_Filters.Count > 0)
            {
                MTLTK2D.SafeDestroy(ref m_pSprite_FilterHighlight);
                // The highlight is parented to the selected button's normal sprite at local (0,0),
                // so it sits on and moves with that button.
                m_pSprite_FilterHighlight = TK2DFactory.Get.CreateSprite(null, m_pConfig.CardFilters[(int)m_eCardInventoryType][iFilterIndex].Asset_Highlight, 1.0f, m_lst_pButtons_Filters[iFilterIndex].Normal.transform);
                m_pSprite_FilterHighlight.SetPositionXY(0.0f, 0.0f);
            }
        }

        /// <summary>
        /// The button's ButtonInfo holds its filter index, set in CreateFilterEntry.
        /// </summary>
        private void OnClick_Filter(tk2dUIItem pItem)
        {
            int iFilterIndex = (int)pItem.GetComponent<RALREVAN.TK2D.Button>().ButtonInfo;

            ChangeFilter(iFilterIndex);
        }

        /// <summary>
        /// Rebuilds the "Cards" list for a filter of the current tab, then scrolls to a selected
        /// card and records the entries' resting Y.
        /// </summary>
        private void CreateScrollableMenu(int iFilterType)
        {
            // Seen new cards lose their new flag unless the tutorial suppresses indicators. The
            // set is emptied either way, so suppressed cards stay new.
            if (!TutorialManager.Get.ShouldSuppressNewCardIndicators())
            {
                foreach (CardSpec pCardSpec in m_set_pSeenNewCards)
                {
                    CardInventory.Get.SetCardIsNew(pCardSpec, false);
                } 
            }
            m_set_pSeenNewCards.Clear();

            JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig pScrollableMenuConfig = m_pConfig.ScrollableMenuConfig;

            // Any previous list is destroyed before a fresh one with the vault depth resolver and
            // this menu's handlers is created.
            DestroyScrollableMenu("Cards");
            ScrollableMenu pScrollableMenu = CreateScrollableMenu(
                "Cards", pScrollableMenuConfig,
                OnClick_CardEntry, OnScroll, OnScrollUp,
                null, null, null,
                typeof(ScrollableMenu_Vault));

            pScrollableMenu.HideBorder();

            // While the tutorial forces a new indicator on a card, scrolling is locked to the main
            // axis.
            if (TutorialManager.Get.GetCardSpecIDForForcedNewIndicator() != null) { pScrollableMenu.LockScrollMovementInMainAxisOnly(); }

            // Sorting goes through HandleCard for every owned card, which also adds and removes
            // the tab and filter "new" icons.
            m_lst_pCardSpecs = GetSortedCards(m_eCardInventoryType, iFilterType);
            m_iNumEntries = m_lst_pCardSpecs.Count;

            // Cleared here because CreateEntry refills it as entries are built.
            m_lst_iNewEntryIndices.Clear();

            pScrollableMenu.EnableContentClipping(CreateEntry, m_iNumEntries);

			int iSelectedCardIndex = -1;
			
            // When new cards take priority, the earliest new card is chosen and the earliest
            // unfinished card is the fallback. Otherwise the order is reversed.
            if (JSONData.Get.Tuning_Game.InventoryPopupIndicatorData.NewCard_IsPriority)
            {
                iSelectedCardIndex = FindEarliestNewCard();
                if (iSelectedCardIndex == -1)
                {
                    // hide the exclamation for the selected filter
                    // if we're out of new cards before finding an entry of the current filter 
                    if (m_dct_iFilter_to_NewIcon.ContainsKey(iFilterType))
                    {
                        // No new card was found in this list, so this filter's "new" icon is
                        // hidden.
                        m_dct_iFilter_to_NewIcon[iFilterType].Hide();
                    }
                    // pop down to the unfinished card state
                    iSelectedCardIndex = FindEarliestUnfinishedCard();
                }
            }
            else
            {
                iSelectedCardIndex = FindEarliestUnfinishedCard();
                if (iSelectedCardIndex == -1)
                {
                    iSelectedCardIndex = FindEarliestNewCard();
                }
            }

            // The requested card is used only for the first list build after Create. Later filter
            // changes choose by new or unfinished cards.
            m_pSelectedCardSpec = null;
            if (iSelectedCardIndex != -1)
            {
                float fMinEntry;
                float fEntrySize;

                // Gets the chosen entry's start and size along the scroll axis, relative to the
                // current scroll, so the scroller can centre it.
                GetScrollableEntryOffsetData(pScrollableMenu, iSelectedCardIndex, out fMinEntry, out fEntrySize);

                pScrollableMenu.SetScrollIndex_Centered(iSelectedCardIndex, fMinEntry, fEntrySize);
            }

            // Entry 0 gives the resting Y used by drags and present. An empty list keeps the
            // previous value.
            if (m_iNumEntries > 0) { m_fDefaultCardPositionY = GetScrollableMenu("Cards").Entries[0].ParentTransform.GetPositionY(); }
        }

        /// <summary>
        /// Returns where entry iIndex starts along the scroll axis and its size, minus the current
        /// scroll offset.
        /// </summary>
        private void GetScrollableEntryOffsetData(ScrollableMenu pScrollableMenu, int iIndex, out float fMinEntry, out float fEntrySize)
        {
            List<MenuEntry_Base> lst_pMenuEntries = pScrollableMenu.Entries;
            if (lst_pMenuEntries.Count > iIndex)
            {
                MenuEntry_Base pEntry = lst_pMenuEntries[iIndex];

                if (pScrollableMenu.Scroller.scrollAxes == ScrollableArea.Axes.XAxis)
                {
                    fMinEntry = pEntry.RootTransform.GetPositionX();
                    fEntrySize = pScrollableMenu.ScrollableMenuConfig.GetAdjustedEntryBackgroundSize(pScrollableMenu.GetSize_EntryBackground(iIndex)).x;
                }
                else
                {
                    fMinEntry = pEntry.RootTransform.GetPositionY();
                    fEntrySize = pScrollableMenu.ScrollableMenuConfig.GetAdjustedEntryBackgroundSize(pScrollableMenu.GetSize_EntryBackground(iIndex)).y;
                }
            }
            else
            {
                // When the entry is not in the list, its start is estimated from the spacing
                // between entries 0 and 1 times the index. For example, entries at 0 and 120 with
                // index 5 give 600. This branch reads entries 0 and 1, so it relies on at least
                // two entries having been built.
                MenuEntry_Base pEntry0 = lst_pMenuEntries[0];
                MenuEntry_Base pEntry1 = lst_pMenuEntries[1];

                if (pScrollableMenu.Scroller.scrollAxes == ScrollableArea.Axes.XAxis)
                {
                    fMinEntry = (pEntry1.RootTransform.GetPositionX() - pEntry0.RootTransform.GetPositionX()) * iIndex;
                    fEntrySize = pScrollableMenu.ScrollableMenuConfig.GetAdjustedEntryBackgroundSize(pScrollableMenu.GetSize_EntryBackground(iIndex)).x;
                }
                else
                {
                    fMinEntry = (pEntry1.RootTransform.GetPositionY() - pEntry0.RootTransform.GetPositionY()) * iIndex;
                    fEntrySize = pScrollableMenu.ScrollableMenuConfig.GetAdjustedEntryBackgroundSize(pScrollableMenu.GetSize_EntryBackground(iIndex)).y;
                }
            }

            fMinEntry -= pScrollableMenu.GetScrollOffset();
        }

        /// <summary>
        /// The VaultDeedDetail setting chooses grouped sorting; otherwise cards are ordered by sort
        /// rating alone.
        /// </summary>
        private List<CardSpec> GetSortedCards(CardInventoryType eCardInventoryType, int iFilterType)
        {
            if (SettingsManager.Get.VaultDeedDetail)
            {
                return GetSortedCards_Advanced(eCardInventoryType, iFilterType);
            }
            return GetSortedCards_Standard(eCardInventoryType, iFilterType);
        }

        /// <summary>
        /// Buckets accepted cards by sort rating in an ascending SortedDictionary. For example,
        /// ratings 3, 1, 3 give the rating-1 card first and then both rating-3 cards, which keep
        /// their AllCards order.
        /// </summary>
        private List<CardSpec> GetSortedCards_Standard(CardInventoryType eCardInventoryType, int iFilterType)
        {
            List<CardSpec> lst_pSortedCardSpecs = new List<CardSpec>();
            SortedDictionary<float, List<CardSpec>> dct_fSortRating_to_lstCardSpecs = new SortedDictionary<float, List<CardSpec>>();

            foreach (KeyValuePair<string, CardInfo> tSpec in CardInventory.Get.AllCards)
            {
                CardSpec pCardSpec = CardSpecManager.Get.GetCardSpec(tSpec.Key);

                bool bCardHandled = HandleCard(pCardSpec, eCardInventoryType, iFilterType);

                if (bCardHandled)
                {
                    float fCardSortRating = CardInventory.Get.GetSortRating(pCardSpec);

                    dct_fSortRating_to_lstCardSpecs.TryGetValueOrInsertAndReturnNew(fCardSortRating).Add(pCardSpec);
                }
            }

            foreach (KeyValuePair<float, List<CardSpec>> tSortRating_to_CardSpecs in dct_fSortRating_to_lstCardSpecs)
            {
                lst_pSortedCardSpecs.AddRange(tSortRating_to_CardSpecs.Value);
            }
            return lst_pSortedCardSpecs;
        }

        /// <summary>
        /// Groups accepted cards into three tiers: unlocked with copies in inventory (0), unlocked
        /// with none (2000000), and locked (3000000). Each tier is then sorted by sort rating
        /// ascending.
        /// </summary>
        private List<CardSpec> GetSortedCards_Advanced(CardInventoryType eCardInventoryType, int iFilterType)
        {
            List<CardSpec> lst_pSortedCardSpecs = new List<CardSpec>();
            SortedDictionary<float, List<CardSpec>> dct_fSortRating_to_lstCardSpecs = new SortedDictionary<float, List<CardSpec>>();

            foreach (KeyValuePair<string, CardInfo> tSpec in CardInventory.Get.AllCards)
            {
                CardSpec pCardSpec = CardSpecManager.Get.GetCardSpec(tSpec.Key);

                bool bCardHandled = HandleCard(pCardSpec, eCardInventoryType, iFilterType);

                if (bCardHandled)
                {
                    float fBasicSort = 0.0f;

                    if (CardInventory.Get.IsCardUnlocked(pCardSpec))
                    {
                        int iInventoryCount = CardInventory.Get.GetNumCardsInInventory(pCardSpec);
                        if (iInventoryCount > 0)
                        {
                            fBasicSort = 0.0f;
                        }
                        else
                        {
                            fBasicSort = 2000000.0f;
                        }
                    }
                    else
                    {
                        fBasicSort = 3000000.0f;
                    }

                    dct_fSortRating_to_lstCardSpecs.TryGetValueOrInsertAndReturnNew(fBasicSort).Add(pCardSpec);
                }
            }

            foreach (KeyValuePair<float, List<CardSpec>> tSortRating_to_CardSpecs in dct_fSortRating_to_lstCardSpecs)
            {
                List<CardSpec> lst_pCardSpecs = tSortRating_to_CardSpecs.Value;
                // List.Sort is not stable, so cards with equal ratings within a tier may come out
                // in any order.
                lst_pCardSpecs.Sort((a, b) => {
                    float fSortRating_A = CardInventory.Get.GetSortRating(a);
                    float fSortRating_B = CardInventory.Get.GetSortRating(b);
                    if (fSortRating_A < fSortRating_B) { return -1; }
                    if (fSortRating_B < fSortRating_A) { return 1; }
                    return 0;
                });
                lst_pSortedCardSpecs.AddRange(tSortRating_to_CardSpecs.Value);
            }
            return lst_pSortedCardSpecs;
        }

        /// <summary>
        /// Keeps the "new" icons in step with the cards scanned and returns whether the card
        /// belongs in the list for this tab and filter.
        /// </summary>
        private bool HandleCard(CardSpec pCardSpec, CardInventoryType eCardInventoryType, int iFilterType)
        {
            // Logic for updating the new card notification sprites.
            if (CardInventory.Get.IsCardNew(pCardSpec) && !TutorialManager.Get.ShouldSuppressNewCardIndicators())
            {
                // A tab icon is created once for another tab holding a new card. If one exists for
                // the tab now shown, it is removed.
                if (!m_dct_eInventoryTab_to_NewIcon.ContainsKey(pCardSpec.InventoryType))
                {
                    if (pCardSpec.InventoryType != eCardInventoryType)
                    {
                        // No icon is made for the Production tab while the tutorial disables that
                        // tab.
                        if (pCardSpec.InventoryType != CardInventoryType.Production || !TutorialManager.Get.ShouldDisableProductionTab())
                        {
                            tk2dSprite pNewIcon_Sprite_Tab = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Tab_NewIcon, (float)LocalSpriteDepth.TabNewIcon, PositionParent.transform);
                            // Tab buttons are indexed by the inventory type's integer value,
                            // matching their creation order.
                            pNewIcon_Sprite_Tab.SetPositionXY(m_lst_pButtons_Tabs[(int)pCardSpec.InventoryType].GetPositionXY());
                            pNewIcon_Sprite_Tab.TranslateXY(m_pConfig.Offset_Tab_NewIcon.V2);
                            pNewIcon_Sprite_Tab.SetScaleXY(m_pConfig.Scale_Tab_NewIcon.V2);
                            
                            m_dct_eInventoryTab_to_NewIcon.Add(pCardSpec.InventoryType, pNewIcon_Sprite_Tab);
                        }
                    }
                }
                else
                {
                    if (pCardSpec.InventoryType == eCardInventoryType)
                    {
                        tk2dSprite pNewIcon_Sprite_Tab = m_dct_eInventoryTab_to_NewIcon[pCardSpec.InventoryType];
                        MTLTK2D.SafeDestroy(ref pNewIcon_Sprite_Tab);
                        m_dct_eInventoryTab_to_NewIcon.Remove(pCardSpec.InventoryType);
                    }
                }

                // Filter icons apply only to cards of the shown tab, and only when that tab has
                // filter buttons.
                if (eCardInventoryType == pCardSpec.InventoryType && m_lst_pButtons_Filters.Count > 0)
                {
                    for (int i = 0; i < pCardSpec.CardFilterTypes.Count; ++i)
                    {
                        int iCardFilterType = pCardSpec.CardFilterTypes[i];
                        if (!m_dct_iFilter_to_NewIcon.ContainsKey(iCardFilterType))
                        {
                            if (iCardFilterType != iFilterType)
                            {
                                tk2dSprite pNewIcon_Sprite_Filter = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Filter_NewIcon, (float)LocalSpriteDepth.FilterNewIcon, PositionParent.transform);
                                // The button is looked up by filter value, which works because
                                // list position equals filter index.
                                pNewIcon_Sprite_Filter.SetPositionXY(m_lst_pButtons_Filters[iCardFilterType].GetPositionXY());
                                pNewIcon_Sprite_Filter.TranslateXY(m_pConfig.Offset_Filter_NewIcon.V2);
                                pNewIcon_Sprite_Filter.SetScaleXY(m_pConfig.Scale_Filter_NewIcon.V2);
                                m_dct_iFilter_to_NewIcon.Add(iCardFilterType, pNewIcon_Sprite_Filter);
                            }
                        }
                        else
                        {
                            // An existing icon on the filter now selected is removed, since its
                            // new cards are in the list being shown.
                            if (iCardFilterType == iFilterType)
                            {
                                tk2dSprite pNewIcon_Sprite_Filter = m_dct_iFilter_to_NewIcon[iCardFilterType];
                                MTLTK2D.SafeDestroy(ref pNewIcon_Sprite_Filter);
                                m_dct_iFilter_to_NewIcon.Remove(iCardFilterType);
                            }
                        }
                    }
                }
            }

            // A card belongs when it is visible and of the shown tab. Filter 0 accepts it
            // outright; any other filter must appear in the card's filter list. Every other tab
            // value returns false.
            if (CardInventory.Get.IsCardVisible(pCardSpec) && eCardInventoryType == pCardSpec.InventoryType)
            {
                switch (eCardInventoryType)
                {
                    case CardInventoryType.Rent:
                        {
                            if (iFilterType == 0 || pCardSpec.CardFilterTypes.Contains(iFilterType)) { return true; }
                        }
                        break;

                    case CardInventoryType.Decorations:
                        {
                            if (iFilterType == 0 || pCardSpec.CardFilterTypes.Contains(iFilterType)) { return true; }
                        }
                        break;

                    case CardInventoryType.Production:
                        {
                            if (iFilterType == 0 || pCardSpec.CardFilterTypes.Contains(iFilterType)) { return true; }
                        }
                        break;
                } 
            }

            return false;
        }

        #region Open/Close

        /// <summary>
        /// Slides the menu down from above by the background height plus the filter background
        /// height. The HUD inventory button moves by the same amount, eased with the configured
        /// exponent. For example, rest Y 0 with sizes 400 and 100 starts at Y 500.
        /// </summary>
        private IEnumerator OpenImpl()
        {
            m_bOpening = true;

            // The list takes no input until the slide ends.
            GetScrollableMenu("Cards").DisableInput();

            Vector2 vStartPos = new Vector2(PositionParent.transform.GetPositionX(), PositionParent.transform.GetPositionY() + MenuConfig.Size_Background.V2.y + m_pButton_FilterBackground.GetSize().y);
            Vector2 vEndPos = new Vector2(PositionParent.transform.GetPositionX(), PositionParent.transform.GetPositionY());

            Vector2 vStartButtonPos = HUD.Get.Button_CardInventory.GetPositionXY();
            Vector2 vEndButtonPos = vStartButtonPos;

            vEndButtonPos.y += (vEndPos.y - vStartPos.y);

            Progressor_0to1 pProg = new Progressor_0to1(m_pConfig.CardInventoryMovementTime);
            // Runs at least one step, so a zero movement time still places the menu at its end
            // position.
            do
            {
                pProg.Update(RALREVANEngine.Get.DeltaTime);

                float fProgress = RALREVAN.Util.Math.MapToSinusoid(pProg.Progress, m_pConfig.CardInventoryMovementExponent, RALREVAN.Util.Math.SinusoidShape.NONE);
                Vector2 vCurrentPos = Vector2.Lerp(vStartPos, vEndPos, fProgress);

                PositionParent.transform.SetPositionXY(vCurrentPos);

                HUD.Get.SetCardInventoryPos(Vector2.Lerp(vStartButtonPos, vEndButtonPos, fProgress));

                yield return CoroutineCaches.NextFrame;
            } while (!pProg.Finished);

            m_bOpening = false;

            GetScrollableMenu("Cards").EnableInput();
        }

        /// <summary>
        /// Reverses the open slide with exponent 1.0. Before moving, it clears the new flag of seen
        /// cards and snaps back any dragged entry. When done, it flags the deferred destroy.
        /// </summary>
        private IEnumerator CloseImpl()
        {
            m_bClosing = true;
            GetScrollableMenu("Cards").DisableInput();

            if (!TutorialManager.Get.ShouldSuppressNewCardIndicators())
            {
                foreach (CardSpec pCardSpec in m_set_pSeenNewCards)
                {
                    CardInventory.Get.SetCardIsNew(pCardSpec, false);
                }
            }
            m_set_pSeenNewCards.Clear();

            if (m_iScrollIndex != -1)
            {
                MenuEntry_Base pDraggedEntry = GetScrollableMenu("Cards").Entries[m_iScrollIndex];
                pDraggedEntry.ParentTransform.SetPositionY(m_fDefaultCardPositionY);
                m_iScrollIndex = -1;
            }

            Vector2 vStartPos = new Vector2(PositionParent.transform.GetPositionX(), PositionParent.transform.GetPositionY());
            Vector2 vEndPos = new Vector2(PositionParent.transform.GetPositionX(), PositionParent.transform.GetPositionY() + MenuConfig.Size_Background.V2.y + m_pButton_FilterBackground.GetSize().y);

            Vector2 vStartButtonPos = HUD.Get.Button_CardInventory.GetPositionXY();
            Vector2 vEndButtonPos = vStartButtonPos;
            vEndButtonPos.y += (vEndPos.y - vStartPos.y);

            Progressor_0to1 pProg = new Progressor_0to1(m_pConfig.CardInventoryMovementTime);
            do
            {
                pProg.Update(RALREVANEngine.Get.DeltaTime);

                float fProgress = RALREVAN.Util.Math.MapToSinusoid(pProg.Progress, 1.0f, RALREVAN.Util.Math.SinusoidShape.NONE);
                Vector2 vCurrentPos = Vector2.Lerp(vStartPos, vEndPos, fProgress);

                PositionParent.transform.SetPositionXY(vCurrentPos);

                HUD.Get.SetCardInventoryPos(Vector2.Lerp(vStartButtonPos, vEndButtonPos, fProgress));

                yield return CoroutineCaches.NextFrame;
            } while (!pProg.Finished);

            GetScrollableMenu("Cards").EnableInput();
            m_bClosing = false;

            m_bDestroy = true;
        }

        #endregion Open/Close

        /// <summary>
        /// Builds the entry for list index iEntryIndex from the spec at the same index, and records
        /// the index when that card is new so Update can watch for it.
        /// </summary>
        private void CreateEntry(ScrollableMenu pScrollableMenu, int iEntryIndex)
        {
            pScrollableMenu.AddEntry(new MenuEntry_Card(pScrollableMenu, m_lst_pCardSpecs[iEntryIndex]));

            if (CardInventory.Get.IsCardNew(m_lst_pCardSpecs[iEntryIndex])) { m_lst_iNewEntryIndices.Add(iEntryIndex); }
        }

        /// <summary>
        /// A card can be placed only when the tutorial does not lock it, it is unlocked, and at
        /// least one copy is in inventory.
        /// </summary>
        private bool CanPlaceCard(CardSpec pCardSpec)
        {
            return !TutorialManager.Get.IsCardTutorialLocked(pCardSpec) && CardInventory.Get.IsCardUnlocked(pCardSpec) && CardInventory.Get.GetNumCardsInInventory(pCardSpec) > 0;
        }

        /// <summary>
        /// With a requested card, searches only for that card and ignores new flags. Otherwise
        /// returns the first new card. Returns -1 when nothing matches.
        /// </summary>
        private int FindEarliestNewCard()
        {
            int iSelectedCardIndex = -1;

            for (int i = 0; i < m_lst_pCardSpecs.Count; ++i)
            {
                if (m_pSelectedCardSpec != null)
                {
                    if (m_lst_pCardSpecs[i] == m_pSelectedCardSpec)
                    {
                        iSelectedCardIndex = i;
                        break;
                    }
                }
                else if (CardInventory.Get.IsCardNew(m_lst_pCardSpecs[i]))
                {
                    iSelectedCardIndex = i;
                    break;
                }
            }

            return iSelectedCardIndex;
        }

        /// <summary>
        /// Returns the first card with fewer placed than unlocked, or -1 if there is none. For
        /// house or hotel cards, unlocked counts placed plus inventory; for example, 2 placed and 1
        /// in inventory gives 3, which is above 2, so that card is chosen.
        /// </summary>
        private int FindEarliestUnfinishedCard()
        {
            int iSelectedCardIndex = -1;

            for (int i = 0; i < m_lst_pCardSpecs.Count; ++i)
            {
                CardSpec pCardSpec = m_lst_pCardSpecs[i];

                int i_NumCardsPlaced = CardInventory.Get.GetNumCardsPlaced(pCardSpec);

                int i_NumCardsUnlocked;

                if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouseOrHotel(CardInventory.Get.GetNextObjectID(pCardSpec)))
                {
                    i_NumCardsUnlocked = CardInventory.Get.GetNumCardsPlaced(pCardSpec) + CardInventory.Get.GetNumCardsInInventory(pCardSpec);
                }
                else
                {
                    i_NumCardsUnlocked = CardInventory.Get.GetNumCardsUnlocked(pCardSpec);
                }

                if (i_NumCardsPlaced < i_NumCardsUnlocked)
                {
                    iSelectedCardIndex = i;
                    break;
                }
            }

            return iSelectedCardIndex;
        }
    }
}
