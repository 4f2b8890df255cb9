/*
 * Builds and runs a paged strip of 2D touch buttons ("entries"), where enabled entries can be
 * dragged and disabled entries only report press and release. Create stores the config and
 * callbacks, builds a root object, an optional background and an optional page button, then calls
 * RefreshDisplay, which destroys the current page's entries and rebuilds them through
 * CreateEntries and RefreshPageIndicators. Subclasses override the protected virtual hooks to
 * supply assets, text, enabled state and spine names per slot. Touch handlers share two
 * pressed-index fields (-1 meaning none) so only one entry is handled at a time. During a drag the
 * entry's arrow, text, decal or spine are reparented onto the button's dragging sprite, and on
 * release they go back under the entry root.
 */
using UnityEngine;
using System.Collections.Generic;
using RALREVAN.TK2D;
using static RALREVAN.WB.JSON_Menus_WB;
using System;

namespace RALREVAN.WB2D
{
    /// <summary>
    /// Paged, draggable entries that are 2D
    /// </summary>
    public class View_Paged_DraggableEntries_Base : View
    {
        /// <summary>
        /// Depth slots used inside the view's root object. Every _Dragging value is below every
        /// stationary value, and the dragging slots are added to the parent's global depth plus the
        /// root's local depth, not used as local depths under an entry.
        /// </summary>
        public enum LocalSpriteDepth
        {
            TextForeground_Dragging = 0,
            TextBackground_Dragging = 1,
            ButtonDecal_Dragging = 2,
            Arrow_Dragging = 3,
            Button_Dragging = 4,

            Text = 5,
            Text_Background = 6,
            TextForeground_Stationary = 7,
            TextBackground_Stationary = 8,
            ButtonDecal = 9,
            Decal_Background = 10,
            Arrow_Stationary = 11,
            Button = 12,
            PageIndicators = 13,
            Background = 14,

            /// <summary>
            /// Equals 15, one past Background, which LAST also names.
            /// </summary>
            COUNT,
            LAST = Background,
        }

        /// <summary>
        /// Holds the objects built for one visible entry slot, so the whole slot can be shown,
        /// hidden or destroyed together.
        /// </summary>
        public class EntryStruct : IDestroyable
        {
            public GameObject EntryRoot;
            public RALREVAN.TK2D.Button Button;
            public tk2dSprite Sprite_Arrow;
            public tk2dSprite Sprite_Decal;
            public RALREVAN.TK2D.RALREVANText Text;
            public tk2dSlicedSprite Ingredient_Background;
            public tk2dSprite Sprite_Disabled;

            /// <summary>
            /// Set by the drag handler and cleared on release, and while it is set Hide keeps the
            /// button collider enabled.
            /// </summary>
            public bool BeingDragged;
            /// <summary>
            /// Starts true and records the last Show or Hide call, so the release handler can hide
            /// the entry again once a drag ends.
            /// </summary>
            public bool Showing;

            public Spine.RALREVANSkeleton2D Skeleton2D;
            /// <summary>
            /// Taken from the per-count config, and only set when that config has a SpineAsset, the
            /// same case in which Skeleton2D is created.
            /// </summary>
            public JSON_View_Paged_DraggableEntries.JSON_ConfigByCount.JSON_SpineAsset Spine_Data;

            public EntryStruct()
            {
                Showing = true;
            }

            /// <summary>
            /// Each SafeDestroy takes the field by ref, and EntryRoot is destroyed last, after the
            /// children built under it.
            /// </summary>
            public void Destroy()
            {
                RALREVANEngine.SafeDestroy(ref Skeleton2D);
                TK2D.MTLTK2D.SafeDestroy(ref Sprite_Decal);
                TK2D.MTLTK2D.SafeDestroy(ref Sprite_Arrow);
                TK2D.MTLTK2D.SafeDestroy(ref Button);
                RALREVANEngine.SafeDestroy(ref Text);
                TK2D.MTLTK2D.SafeDestroy(ref Ingredient_Background);
                TK2D.MTLTK2D.SafeDestroy(ref Sprite_Disabled);
                TK2D.MTLTK2D.SafeDestroy(ref EntryRoot);
                BeingDragged = false;
            }

            /// <summary>
            /// Each part is optional and null-checked, because disabled entries have no arrow, text
            /// or decal, and enabled ones have no Sprite_Disabled.
            /// </summary>
            public void Show()
            {
                Showing = true;

                if (Button != null)
                {
                    // The button's collider is turned back on here, undoing the DisableCollider
                    // call made in Hide.
                    Button.ShowAllButDraggable();
                    Button.EnableCollider();
                }

                if (Sprite_Arrow != null)
                {
                    Sprite_Arrow.Show();
                }

                if (Text != null)
                {
                    Text.Show();
                }

                if (Sprite_Decal != null)
                {
                    Sprite_Decal.Show();
                }

                if (Ingredient_Background != null)
                {
                    Ingredient_Background.Show();
                }

                if (Sprite_Disabled != null)
                {
                    Sprite_Disabled.Show();
                }
            }

            /// <summary>
            /// Hides the visible parts and marks the entry as not showing.
            /// </summary>
            public void Hide()
            {
                Showing = false;

                if (Button != null)
                {
                    Button.HideAllButDraggable();

                    // A collider being dragged is left on. Once the drag is released,
                    // OnTouchRelease_DraggableEntry calls Hide again, and with BeingDragged
                    // cleared the collider is then disabled.
                    if (BeingDragged == false) { Button.DisableCollider(); }
                }

                if (Sprite_Arrow != null)
                {
                    Sprite_Arrow.Hide();
                }

                if (Text != null)
                {
                    Text.Hide();
                }

                if (Sprite_Decal != null)
                {
                    Sprite_Decal.Hide();
                }

                if (Ingredient_Background != null)
                {
                    Ingredient_Background.Hide();
                }

                if (Sprite_Disabled != null)
                {
                    Sprite_Disabled.Hide();
                }
            }
        }

        GameObject m_pParentObject;
        GameObject m_pRootObject;
        RALREVAN.TK2D.Button m_pButton_Page;
        tk2dSprite m_pSprite_Decal_Page;
        tk2dSprite m_pSprite_Background;
        /// <summary>
        /// Zero-based page number. OnTouchClick_Page wraps it to 0 after the last page.
        /// </summary>
        int m_iCurrentPageIndex;
        /// <summary>
        /// Button index of the entry currently pressed for dragging, or -1. It is set on touch-down
        /// and cleared on release.
        /// </summary>
        int m_iIndexOfPressedDraggableEntry = -1;
        /// <summary>
        /// Index of the disabled entry currently held down, or -1. Hide clears it after invoking
        /// the up callback.
        /// </summary>
        int m_iIndexOfPressedNonDraggableEntry = -1;
        /// <summary>
        /// Total entry count over all pages. A single page shows at most MaxButtonsPerPage of them.
        /// </summary>
        int m_iNumEntriesToShow;
        /// <summary>
        /// Index of the entry whose trigger animation was started last, read by EndAnimation when
        /// that animation completes.
        /// </summary>
        int m_iAnimatingEntry = -1;
        JSON_View_Paged_DraggableEntries m_pViewConfig;
        JSON_View_Paged_DraggableEntries.JSON_ConfigByCount m_pConfigByCount;
        /// <summary>
        /// The smaller of the total entry count and MaxButtonsPerPage, used as the string key into
        /// ConfigByCount. For example, 2 entries with 4 per page select the key "2".
        /// </summary>
        int m_iConfigCount;

        System.Action<int> m_OnDown_NonDraggable;
        System.Action<int> m_OnUp_NonDraggable;
        System.Action<int> m_OnDown_Draggable;
        System.Action<int> m_OnRelease_Draggable;

        /// <summary>
        /// Rebuilt on each RefreshDisplay, and left empty when everything fits on one page.
        /// </summary>
        List<tk2dSprite> m_lst_pSprite_PageIndicators = new List<tk2dSprite>();
        /// <summary>
        /// Holds only the current page's entries. Each entry's list position equals its ButtonInfo
        /// index.
        /// </summary>
        protected List<EntryStruct> m_lst_pEntries = new List<EntryStruct>();

        #region Public Methods
        public List<EntryStruct> Entries { get { return m_lst_pEntries; } }
        public int CurrentPageIndex { get { return m_iCurrentPageIndex; } }
        public int IndexOfPressedDraggableEntry { get { return m_iIndexOfPressedDraggableEntry; } }
        public int IndexOfPressedNonDraggableEntry { get { return m_iIndexOfPressedNonDraggableEntry; } }
        public int NumEntriesToShow { get { return m_iNumEntriesToShow; } }
        public JSON_View_Paged_DraggableEntries ViewConfig { get { return m_pViewConfig; } }
        protected GameObject ParentObject { get { return m_pParentObject; } }
        public GameObject RootObject { get { return m_pRootObject; } }
        protected tk2dSprite Background { get { return m_pSprite_Background; } }

        public override void Destroy()
        {
            // Clears the flag set on draggable touch-down, so destroying the view in the middle of
            // a drag does not leave it set.
            DirectorScriptRunner.Get.HandlingNonInterruptibleDrag = false;

            // Stops the tracked presentation and pop-in coroutines before the transforms they
            // animate are destroyed.
            StopAllTrackedCoroutines();
            
            TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_Background);
            TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_Decal_Page);
            TK2D.MTLTK2D.SafeDestroy(ref m_pButton_Page);
            TK2D.MTLTK2D.SafeDestroyAndClear(m_lst_pSprite_PageIndicators);
            // Entries are destroyed before the root object, which is their parent.
            RALREVANEngine.SafeDestroyAndClear(m_lst_pEntries);
            TK2D.MTLTK2D.SafeDestroy(ref m_pRootObject);

            base.Destroy();
        }

        /// <summary>
        /// Refreshes the arrows.
        /// </summary>
        public void RefreshArrows()
        {
            for (int i = 0; i < m_lst_pEntries.Count; i++)
            {
                if (m_lst_pEntries[i].Sprite_Arrow != null)
                {
                    // Resets every arrow that exists to the enabled arrow asset. Disabled entries
                    // have no arrow and are skipped.
                    m_lst_pEntries[i].Sprite_Arrow.SafeSetSprite(m_pViewConfig.Arrow_Enabled);
                }
            }
        }

        /// <summary>
        /// Refreshes the display.
        /// </summary>
        public void RefreshDisplay()
        {
            // Tracked coroutines may still reference transforms of entries that are destroyed on
            // the next line, so they are stopped first.
            StopAllTrackedCoroutines();

            RALREVANEngine.SafeDestroyAndClear(m_lst_pEntries);

            // Builds the page chosen by m_iCurrentPageIndex. The indicators are rebuilt afterwards
            // so the current-page marker matches it.
            CreateEntries();

            RefreshPageIndicators();
        }

        /// <summary>
        /// Refreshes the entry text.
        /// </summary>
        /// <param name="iEntryIndex">The entry index.</param>
        public void RefreshEntryText(int iEntryIndex)
        {
            // iEntryIndex indexes the current page's entries, not the full set.
            EntryStruct entry = m_lst_pEntries[iEntryIndex];

            string sText = GetText(iEntryIndex);

            // Null or empty text from GetText leaves the existing text untouched. An entry created
            // without text never gains a text object here.
            if (!string.IsNullOrEmpty(sText))
            {
                // The localized template has its "<VALUE>" placeholder replaced by the subclass
                // text, the same way CreateEntries builds it.
                string sTextKeyString = m_pViewConfig.TextConfig.TextKey.LocalizeKey().Replace("<VALUE>", sText);

                if (entry.Text != null)
                {
                    entry.Text.SetText(sTextKeyString);
                }
            }
        }

        /// <summary>
        /// Shows all entries in this view.
        /// </summary>
        public void Show()
        {
            if (m_pButton_Page != null)
            {
                m_pButton_Page.Show();
            }

            if (m_pSprite_Decal_Page != null)
            {
                m_pSprite_Decal_Page.Show();
            }

            if (m_pSprite_Background != null)
            {
                m_pSprite_Background.Show();
            }

            // Page indicators exist only when there is more than one page, so this loop may do
            // nothing.
            for(int i = 0; i < m_lst_pSprite_PageIndicators.Count; i++)
            {
                m_lst_pSprite_PageIndicators[i].Show();
            }

            for (int i = 0; i < m_lst_pEntries.Count; i++)
            {
                EntryStruct entry = m_lst_pEntries[i];
                entry.Show();
            }
        }

        /// <summary>
        /// Hides all entries in this view.
        /// </summary>
        public void Hide()
        {
            if (m_pButton_Page != null)
            {
                m_pButton_Page.Hide();
            }

            if (m_pSprite_Decal_Page != null)
            {
                m_pSprite_Decal_Page.Hide();
            }

            if (m_pSprite_Background != null)
            {
                m_pSprite_Background.Hide();
            }

            for(int i = 0; i < m_lst_pSprite_PageIndicators.Count; i++)
            {
                m_lst_pSprite_PageIndicators[i].Hide();
            }

            // A disabled entry still held down is released through the up callback, so its owner
            // gets the same notice as a real touch-up before the view disappears.
            if(m_iIndexOfPressedNonDraggableEntry != -1)
            {
                if (m_OnUp_NonDraggable != null)
                {
                    m_OnUp_NonDraggable.Invoke(m_iIndexOfPressedNonDraggableEntry); // Forces system to resume normal position
                }
                m_iIndexOfPressedNonDraggableEntry = -1;
            }

            for (int i = 0; i < m_lst_pEntries.Count; i++)
            {
                EntryStruct entry = m_lst_pEntries[i];
                // Dragged entries are hidden too, but they keep their collider until the release
                // (see EntryStruct.Hide).
                entry.Hide();
            }
        }

        /// <summary>
        /// Triggers the spine animation for an entry
        /// </summary>
        /// <param name="iEntryIndex">Index of the entry.</param>
        public void TriggerSpineAnimation(int iEntryIndex)
        {
            EntryStruct entry = m_lst_pEntries[iEntryIndex];

            // Entries without a skeleton, meaning disabled ones or configs without SpineAsset,
            // ignore the trigger.
            if (entry.Skeleton2D == null) { return; }

            // Only the latest index is kept, so EndAnimation acts on whichever entry was triggered
            // last.
            m_iAnimatingEntry = iEntryIndex;
            // When the trigger animation completes, the callback goes through EndAnimation, which
            // switches the skeleton back to its idle animation.
            entry.Skeleton2D.PlayAnimation(entry.Spine_Data.TriggerAnimation, true, false, () => EndAnimation());
        }

        /// <summary>
        /// Determines whether [the draggable entry] [is currently in the background world (looking in a keyhole)]
        /// </summary>
        /// <returns></returns>
        public bool IsCurrentlyActiveEntryInBackground()
        {
            // With no draggable entry pressed, this passes -1, and the base override answers false
            // for every index.
            return IsDraggableEntryInBackground(m_iIndexOfPressedDraggableEntry);
        }

        /// <summary>
        /// Determines whether [the draggable entry at the specified index] [is in the background world (looking in a keyhole)]
        /// </summary>
        /// <param name="iIndex">The index.</param>
        /// <returns></returns>
        public virtual bool IsDraggableEntryInBackground(int iIndex)
        {
            return false;
        }

        #endregion

        #region Protected Methods
        /// <summary>
        /// The fields must be assigned before RefreshDisplay runs, since CreateEntries reads the
        /// config, callbacks, counts and root object set here. The four callbacks may be null, and
        /// every call site checks them.
        /// </summary>
        protected void Create(int iNumEntriesToShow, int iDepth_Min, GameObject pParentObject, JSON_View_Paged_DraggableEntries pViewConfig,
            System.Action<int> OnDown_NonDraggable = null, System.Action<int> OnUp_NonDraggable = null,
            System.Action<int> OnDown_Draggable = null, System.Action<int> OnRelease_Draggable = null)
        {
            m_iNumEntriesToShow = iNumEntriesToShow;
            m_pParentObject = pParentObject;
            m_pViewConfig = pViewConfig;
            m_OnDown_NonDraggable = OnDown_NonDraggable;
            m_OnUp_NonDraggable = OnUp_NonDraggable;
            m_OnDown_Draggable = OnDown_Draggable;
            m_OnRelease_Draggable = OnRelease_Draggable;

            // For example, 7 entries with 3 per page give a config count of 3, while 2 entries
            // give 2.
            m_iConfigCount = Math.Min(m_iNumEntriesToShow, m_pViewConfig.MaxButtonsPerPage);
            // Indexing by string key, so ConfigByCount must contain an entry for this count.
            m_pConfigByCount = m_pViewConfig.ConfigByCount[m_iConfigCount + ""];

            m_pRootObject = RALREVAN.TK2D.MTLTK2D.Get.CreateEmptyGameObject("View Draggable Entries", m_pParentObject);
            m_pRootObject.transform.SetLocalDepth(iDepth_Min);
            // A per-count root position overrides the view-wide one when present.
            m_pRootObject.transform.SetPositionXY(m_pConfigByCount.Pos_Root == null ? m_pViewConfig.Pos_Root.V2 : m_pConfigByCount.Pos_Root.V2);

            if (m_pConfigByCount.Asset_Background != null)
            {
                // The background is optional and only exists when the per-count config names an
                // asset.
                m_pSprite_Background = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, m_pConfigByCount.Asset_Background, (int)LocalSpriteDepth.Background, m_pRootObject.transform);
                m_pSprite_Background.SetPositionXY(m_pConfigByCount.Pos_Background.V2);
            }

            // The page button is only built when the entries do not fit on one page. Its click
            // callback steps to the next page.
            if (m_iNumEntriesToShow > m_pViewConfig.MaxButtonsPerPage)
            {
                m_pButton_Page = RALREVAN.TK2D.TK2DFactory.Get.CreateButton(null, m_pViewConfig.Button_Page_Normal, m_pViewConfig.Button_Page_Pressed, null, null, (int)LocalSpriteDepth.Button, null, null, null, null, OnTouchClick_Page, m_pRootObject.transform, false);
                m_pButton_Page.SetPositionXY(m_pConfigByCount.Pos_PageButton == null ? m_pViewConfig.Pos_PageButton.V2 : m_pConfigByCount.Pos_PageButton.V2);

                if (string.IsNullOrEmpty(m_pViewConfig.Decal_Page) == false)
                {
                    m_pSprite_Decal_Page = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, m_pViewConfig.Decal_Page, (int)LocalSpriteDepth.ButtonDecal, m_pRootObject.transform);
                    m_pSprite_Decal_Page.SetPositionXY(m_pButton_Page.GetPositionXY());
                }

                if (m_pSprite_Decal_Page != null)
                {
                    // The decal is registered on the button's "Default" animation, so it follows
                    // the button's own animation.
                    m_pButton_Page.RegisterAnimation("Default", m_pSprite_Decal_Page.transform, false, false);
                }
            }

            // Builds page 0's entries and indicators, since m_iCurrentPageIndex starts at 0.
            RefreshDisplay();

            // The open presentation runs only for a positive duration, and only enabled entries
            // are collected for it.
            if (m_pViewConfig.Time_Entry_OpenPresentation > 0.0f)
            {
                List<Transform> lst_xForms = new List<Transform>();

                for(int i = 0; i < Entries.Count; i++)
                {
                    if (IsEnabled(i))
                    {
                        lst_xForms.Add(Entries[i].EntryRoot.transform);
                    }
                }

                // Wrapped in TrackCoroutine so StopAllTrackedCoroutines in RefreshDisplay or
                // Destroy can stop it.
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RALREVAN.TK2D.Utility.RunScalingAnimationCurve(m_pViewConfig.Time_Entry_OpenPresentation, 
                    InspectorTuning.Get.GetCurve("DraggableEntries_OpenPresentation_Scale"), lst_xForms.ToArray()), string.Empty));

                // The translate curve is optional and reuses the same duration and transforms as
                // the scaling curve.
                if (m_pViewConfig.Offset_Entry_OpenPresentation != null)
                {
                    RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RALREVAN.TK2D.Utility.RunTranslatingAnimationCurve(m_pViewConfig.Time_Entry_OpenPresentation, m_pViewConfig.Offset_Entry_OpenPresentation.V2,
                        InspectorTuning.Get.GetCurve("DraggableEntries_OpenPresentation_Translate"), lst_xForms.ToArray()), string.Empty));
                }
            }
        }

        /// <summary>
        /// Determines whether [the button at button index] [is enabled].
        /// </summary>
        /// <param name="iButtonIndex">Index of the button.</param>
        protected virtual bool IsEnabled(int iButtonIndex)
        {
            return true;
        }

        /// <summary>
        /// Determines whether [the button at button index] [is draggable].
        /// </summary>
        /// <param name="iButtonIndex">Index of the button.</param>
        protected virtual bool IsDraggable(int iButtonIndex)
        {
            return true;
        }

        protected virtual string GetEnabledButtonAsset(int iButtonIndex)
        {
            return string.Empty;
        }

        protected virtual string GetDisabledButtonAsset(int iButtonIndex)
        {
            return string.Empty;
        }

        protected virtual bool ShouldSwitchMaterialsForDisableAsset(int iButtonIndex)
        {
            return true;
        }

        /// <summary>
        /// Returning null or empty means the slot gets no text object.
        /// </summary>
        protected virtual string GetText(int nButtonIndex)
        {
            return null;
        }

        /// <summary>
        /// Returning null or empty means the slot gets no decal sprite.
        /// </summary>
        protected virtual string GetDecalAsset(int iButtonIndex)
        {
            return null;
        }

        /// <summary>
        /// Only consulted when the per-count config has a SpineAsset. The result has "_" and the
        /// current spine set appended to form the skeleton name.
        /// </summary>
        protected virtual string GetSpineAsset(int iButtonIndex)
        {
            return null;
        }

        /// <summary>
        /// Creates the entries to be shown on the current page.
        /// </summary>
        protected virtual void CreateEntries()
        {
            int iMaxButtonsPerPage = m_pViewConfig.MaxButtonsPerPage;
            // Entries left for this page, capped at one page. With 7 entries, 3 per page and page
            // 2, this is Min(7 - 6, 3) = 1.
            int iNumButtons = Math.Min(m_iNumEntriesToShow - iMaxButtonsPerPage * m_iCurrentPageIndex, iMaxButtonsPerPage);

            // Same key as in Create, so this matches m_pConfigByCount.
            JSON_View_Paged_DraggableEntries.JSON_ConfigByCount configByCount = m_pViewConfig.ConfigByCount[m_iConfigCount + ""];

            // The loop index i counts from 0 on every page, so the virtual hooks, Pos_Buttons and
            // Scale_Buttons all receive the slot's position on the page, not its place in the full
            // set.
            for (int i = 0; i < iNumButtons; i++)
            {
                EntryStruct entry = new EntryStruct();

                entry.EntryRoot = MTLTK2D.Get.CreateEmptyGameObject("Entry Root", m_pRootObject);
                entry.EntryRoot.transform.SetPositionXY(configByCount.Pos_Buttons[i].V2);

                if (IsEnabled(i))
                {
                    string sEnabledButtonAsset = GetEnabledButtonAsset(i);

                    // The dragging-sprite depth is absolute: the parent's global depth plus the
                    // root's local depth plus Button_Dragging. This places the dragging copy in
                    // front of the stationary sprites, which use the higher local slots.
                    entry.Button = TK2DFactory.Get.CreateButtonWithDynamicDraggableSprite(null, sEnabledButtonAsset, sEnabledButtonAsset, sEnabledButtonAsset, sEnabledButtonAsset,
                        null, null, (int)LocalSpriteDepth.Button, (int)m_pParentObject.transform.GetGlobalDepth() + (int)m_pRootObject.transform.GetLocalDepth() + (int)LocalSpriteDepth.Button_Dragging,
                        Vector2.zero, 0, OnTouchDown_DraggableEntry, null, null, OnTouchDrag_DraggableEntry, null, OnTouchRelease_DraggableEntry, null, entry.EntryRoot.transform, true);
                    
                    // The dragging copy starts invisible. The drag handler sets it again when a
                    // skeleton stands in for it.
                    entry.Button.GetDraggingSprite().SetAlpha(0.0f);

                    // The arrow is created at depth 0 and then moved to its stationary slot. The
                    // drag and release handlers move it between this slot and a dragging depth.
                    entry.Sprite_Arrow = TK2DFactory.Get.CreateSprite(null, m_pViewConfig.Arrow_Enabled, 0.0f, entry.EntryRoot.transform);
                    entry.Sprite_Arrow.SetLocalDepth((int)LocalSpriteDepth.Arrow_Stationary);

                    string sText = GetText(i);

                    if(string.IsNullOrEmpty(sText) == false)
                    {
                        string sTextKeyString = m_pViewConfig.TextConfig.TextKey.LocalizeKey().Replace("<VALUE>", sText);
                        RALREVAN.TK2D.RALREVANText pText = new RALREVAN.TK2D.RALREVANText(m_pViewConfig.TextConfig, (int)LocalSpriteDepth.Text,
                            entry.EntryRoot.transform, RALREVAN.TK2D.MTLTK2D.Get.CurrentRenderLayer, sTextKeyString, false, null);
                        entry.Text = pText;
                    }

                    string sDecalAsset = GetDecalAsset(i);

                    if (string.IsNullOrEmpty(sDecalAsset) == false)
                    {
                        entry.Sprite_Decal = TK2DFactory.Get.CreateSprite(null, sDecalAsset, 0, entry.EntryRoot.transform);
                        entry.Sprite_Decal.SetLocalDepth((int)LocalSpriteDepth.ButtonDecal);
                    }

                    if(configByCount.Ingredient_BackgroundConfig != null)
                    {
                        RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig pBackgroundConfig = configByCount.Ingredient_BackgroundConfig;
                        entry.Ingredient_Background = TK2DFactory.Get.CreateSlicedSprite(null, pBackgroundConfig.Asset, pBackgroundConfig.Borders, (int)LocalSpriteDepth.Decal_Background, entry.EntryRoot.transform);
                        entry.Ingredient_Background.anchor = pBackgroundConfig.Anchor;
                        entry.Ingredient_Background.SetColor(pBackgroundConfig.Color.ToColor());
                        entry.Ingredient_Background.SetDimensions(pBackgroundConfig.Size.V2);
                    }

                    // With a skeleton, the entry is hidden until touch-down shows it.
                    // RenderNormalDuringDrag keeps the normal button drawn while the skeleton is
                    // the dragged visual.
                    if(configByCount.SpineAsset != null)
                    {
                        entry.Spine_Data = configByCount.SpineAsset;
                        entry.Skeleton2D = new Spine.RALREVANSkeleton2D(GetSpineAsset(i) + "_" + WorldObjectSpecManager.Get.SpineSet, (int)LocalSpriteDepth.Button,
                            entry.EntryRoot.transform, "World", 8);
                        entry.Skeleton2D.SetShow(false, false);
                        entry.Button.RenderNormalDuringDrag = true;
                    }
                }
                else
                {
                    string sDisabledButtonAsset = GetDisabledButtonAsset(i);

                    // Disabled slots get a plain button that reports down and up but cannot be
                    // dragged.
                    entry.Button = TK2DFactory.Get.CreateButton(null, sDisabledButtonAsset, sDisabledButtonAsset, null, null, (int)LocalSpriteDepth.Button, 
                        OnTouchDown_NonDraggableEntry, null, null, OnTouchUp_NonDraggableEntry, null, entry.EntryRoot.transform, false);
                    // The button itself is made invisible. The visible art is Sprite_Disabled,
                    // parented to the button so it follows the button's transform.
                    entry.Button.SetAlpha(0.0f);

                    entry.Sprite_Disabled = TK2DFactory.Get.CreateSprite(null, sDisabledButtonAsset, 0, entry.Button.transform);

                    // The base hook says yes, so disabled art uses the sprite's alternate material
                    // unless a subclass opts out.
                    if (ShouldSwitchMaterialsForDisableAsset(i))
                    {
                        entry.Sprite_Disabled.SwitchToAlternateMaterial();
                    }
                }

                if (configByCount.Scale_Buttons != null)
                {
                    // Scale_Buttons is indexed by slot, so when present it needs at least as many
                    // items as there are slots.
                    entry.Button.SetScaleXY(configByCount.Scale_Buttons[i].V2);
                }

                if(configByCount.TouchExtents_Buttons != null)
                {
                    // The same x and y extents are passed for both sides, so the touch area grows
                    // symmetrically.
                    entry.Button.SetTouchExtents(configByCount.TouchExtents_Buttons.V2.x, configByCount.TouchExtents_Buttons.V2.y, configByCount.TouchExtents_Buttons.V2.x, configByCount.TouchExtents_Buttons.V2.y);
                }

                // The button sits at the entry root's origin, since the slot position was already
                // applied to EntryRoot.
                entry.Button.SetPositionXY(0.0f, 0.0f);
                // Stores the page-local slot index, which GetButtonIndex reads back and which
                // matches this entry's position in m_lst_pEntries.
                entry.Button.ButtonInfo = i;

                if (entry.Ingredient_Background != null)
                {
                    entry.Ingredient_Background.SetPositionXY(configByCount.Ingredient_BackgroundConfig.Pos.V2);
                }

                if (entry.Sprite_Arrow != null)
                {
                    Vector2 v2Arrow_Offset = configByCount.Arrow_Offset == null ? m_pViewConfig.Offset_Arrow.V2 : configByCount.Arrow_Offset.V2;
                    entry.Sprite_Arrow.SetPositionXY(v2Arrow_Offset);
                }

                if (entry.Text != null)
                {
                    entry.Text.SetPositionXY(m_pViewConfig.TextConfig.Pos.V2);
                }

                if (entry.Sprite_Decal != null)
                {
                    Vector2 v2_Offset;
                    Vector2 v2_Scale = Vector2.one;

                    // A per-count Ingredient_Pos replaces the view-wide decal offset and also
                    // brings in Ingredient_Scale. Otherwise the scale stays at one.
                    if(configByCount.Ingredient_Pos != null)
                    {
                        v2_Offset = configByCount.Ingredient_Pos.V2;
                        v2_Scale = configByCount.Ingredient_Scale.V2;
                    }
                    else
                    {
                        v2_Offset = m_pViewConfig.Offset_Decal.V2;
                    }

                    entry.Sprite_Decal.SetPositionXY(v2_Offset);
                    entry.Sprite_Decal.SetScaleXY(v2_Scale);
                }

                m_lst_pEntries.Add(entry);
            }
        }
        #endregion

        #region Private Methods
        int GetButtonIndex(RALREVAN.TK2D.Button pButton)
        {
            // Returns the slot index stored in ButtonInfo during CreateEntries.
            return (int)pButton.ButtonInfo;
        }

        void OnTouchDown_NonDraggableEntry(tk2dUIItem pItem)
        {
            // A new press is accepted only when neither kind of entry is already pressed, so a
            // second finger on another entry is ignored.
            if (m_iIndexOfPressedNonDraggableEntry == -1 && m_iIndexOfPressedDraggableEntry == -1)
            {
                RALREVAN.TK2D.Button pButton = pItem.GetComponent<RALREVAN.TK2D.Button>();

                m_iIndexOfPressedNonDraggableEntry = GetButtonIndex(pButton);

                if(m_OnDown_NonDraggable != null)
                {
                    m_OnDown_NonDraggable(m_iIndexOfPressedNonDraggableEntry);
                }
            }
        }

        void OnTouchUp_NonDraggableEntry(tk2dUIItem pItem)
        {
            // Clears the pressed index without checking which button was released, then reports
            // the released button's own index.
            m_iIndexOfPressedNonDraggableEntry = -1;

            if (m_OnUp_NonDraggable != null)
            {
                m_OnUp_NonDraggable(GetButtonIndex(pItem.GetComponent<RALREVAN.TK2D.Button>()));
            }
        }

        void OnTouchDown_DraggableEntry(tk2dUIItem pItem)
        {
            RALREVAN.TK2D.Button pButton = pItem.GetComponent<RALREVAN.TK2D.Button>();

            // This check matches the one for disabled entries. If a press is already active, the
            // second button is released right away and does not start its own drag.
            if (m_iIndexOfPressedNonDraggableEntry == -1 && m_iIndexOfPressedDraggableEntry == -1)
            {
                m_iIndexOfPressedDraggableEntry = GetButtonIndex(pButton);
                // Marks a drag in progress. It is cleared on release and in Destroy.
                DirectorScriptRunner.Get.HandlingNonInterruptibleDrag = true;

                if(m_OnDown_Draggable != null)
                {
                    m_OnDown_Draggable(m_iIndexOfPressedDraggableEntry);
                }

                var entry = m_lst_pEntries[m_iIndexOfPressedDraggableEntry];

                if(entry.Skeleton2D != null)
                {
                    // The skeleton is shown on idle loop and scaled in with the pop-in curve, and
                    // the coroutine is tracked so a refresh stops it.
                    Transform[] xForms = { entry.Skeleton2D.GetTransform() };
                    entry.Skeleton2D.SetShow(true, false);
                    entry.Skeleton2D.PlayAnimation(entry.Spine_Data.IdleAnimation, true, true, null);
                    RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RALREVAN.TK2D.Utility.RunScalingAnimationCurve(entry.Spine_Data.CurveDuration, InspectorTuning.Get.GetCurve("PopIn_PresourceIngredient"), xForms, true), string.Empty));
                }
            }
            else
            {
                pButton.OnRelease();
            }
        }

        void OnTouchDrag_DraggableEntry(tk2dUIItem pItem)
        {
            RALREVAN.TK2D.Button pButton = pItem.GetComponent<RALREVAN.TK2D.Button>();

            // Drag events from any button other than the pressed one are ignored.
            if (m_iIndexOfPressedDraggableEntry == GetButtonIndex(pButton))
            {
                JSON_View_Paged_DraggableEntries.JSON_ConfigByCount configByCount = m_pViewConfig.ConfigByCount[m_iConfigCount + ""];
                EntryStruct entry = m_lst_pEntries[m_iIndexOfPressedDraggableEntry];
                var pDraggingSprite = pButton.GetDynamicDraggableSprite();

                // When the entry has a skeleton, the skeleton becomes the dragged visual: the
                // dragging sprite is made transparent and the skeleton is reparented to it at the
                // configured offset.
                if (entry.Skeleton2D != null)
                {
                    pDraggingSprite.SetAlpha(0.0f);

                    var pSpine = entry.Skeleton2D;
                    pSpine.GetTransform().parent = pDraggingSprite.transform;
                    pSpine.SetPositionXY(entry.Spine_Data.Offset.V2);
                    pSpine.SetShow(true, false);
                    pSpine.SetLocalDepth(0);
                    // The depth is set globally from the parent and root depths, so the dragged
                    // visual draws at a dragging slot regardless of its new parent.
                    pSpine.SetGlobalDepth((int)m_pParentObject.transform.GetGlobalDepth() + (int)m_pRootObject.transform.GetLocalDepth() + (int)LocalSpriteDepth.ButtonDecal_Dragging);
                }
                else
                {
                    // Without a skeleton, the arrow, text and decal are reparented to the dragging
                    // sprite so they move with it. This runs on each drag event and sets the same
                    // values again every time.
                    tk2dSprite pSprite_Arrow = entry.Sprite_Arrow;
                    pSprite_Arrow.transform.SetParent(pDraggingSprite.transform);
                    Vector2 v2Arrow_Offset = configByCount.Arrow_Offset == null ? m_pViewConfig.Offset_Arrow.V2 : configByCount.Arrow_Offset.V2;
                    pSprite_Arrow.SetPositionXY(v2Arrow_Offset);
                    pSprite_Arrow.SetLocalDepth(0);
                    pSprite_Arrow.SetGlobalDepth((int)m_pParentObject.transform.GetGlobalDepth() + (int)m_pRootObject.transform.GetLocalDepth() + (int)LocalSpriteDepth.Arrow_Dragging);

                    if (entry.Text != null)
                    {
                        entry.Text.transform.SetParent(pDraggingSprite.transform);
                        entry.Text.SetPositionXY(m_pViewConfig.TextConfig.Pos.V2);
                        entry.Text.SetLocalDepth((int)LocalSpriteDepth.TextForeground_Dragging);
                        // The text's global depth omits any LocalSpriteDepth offset, and its own
                        // local depth is TextForeground_Dragging.
                        entry.Text.SetGlobalDepth((int)m_pParentObject.transform.GetGlobalDepth() + (int)m_pRootObject.transform.GetLocalDepth());
                    }

                    tk2dSprite pSprite_Decal = entry.Sprite_Decal;

                    if (pSprite_Decal != null)
                    {
                        pSprite_Decal.transform.SetParent(pDraggingSprite.transform);
                        // Here the decal always uses the view-wide Offset_Decal, even when a
                        // per-count Ingredient_Pos exists.
                        pSprite_Decal.SetPositionXY(m_pViewConfig.Offset_Decal.V2);
                        pSprite_Decal.SetLocalDepth(0);
                        pSprite_Decal.SetGlobalDepth((int)m_pParentObject.transform.GetGlobalDepth() + (int)m_pRootObject.transform.GetLocalDepth() + (int)LocalSpriteDepth.ButtonDecal_Dragging);
                    }
                }

                // The flag tells the release handler that parts must be moved back, and tells Hide
                // to keep the collider enabled.
                entry.BeingDragged = true;
            }
        }

        void OnTouchRelease_DraggableEntry(tk2dUIItem pItem)
        {
            RALREVAN.TK2D.Button pButton = pItem.GetComponent<RALREVAN.TK2D.Button>();
            int iIndex = GetButtonIndex(pButton);

            // Releases from a button other than the pressed one are ignored, as are indexes past
            // the end of the current entry list.
            if (m_iIndexOfPressedDraggableEntry != iIndex) { return; }
            if (m_lst_pEntries.Count <= iIndex) { return; }

            // If no drag event arrived between press and release, nothing was reparented, and only
            // the callback and cleanup below run.
            if (m_lst_pEntries[iIndex].BeingDragged)
            {
                var configByCount = m_pViewConfig.ConfigByCount[m_iConfigCount + ""];
                EntryStruct entry = m_lst_pEntries[m_iIndexOfPressedDraggableEntry];
                var pArrow = entry.Sprite_Arrow;
                pArrow.transform.SetParent(entry.EntryRoot.transform);
                var spArrow_Offset = configByCount.Arrow_Offset == null ? m_pViewConfig.Offset_Arrow.V2 : configByCount.Arrow_Offset.V2;
                pArrow.SetPositionXY(spArrow_Offset);
                // The global depth is reset to 0 before the local depth is set, bringing the arrow
                // back to its stationary slot under EntryRoot.
                pArrow.SetGlobalDepth(0);
                pArrow.SetLocalDepth((int)LocalSpriteDepth.Arrow_Stationary);

                if (entry.Text != null)
                {
                    entry.Text.transform.SetParent(entry.EntryRoot.transform);
                    entry.Text.SetPositionXY(m_pViewConfig.TextConfig.Pos.V2);
                    entry.Text.SetGlobalDepth(0);
                    entry.Text.SetLocalDepth((int)LocalSpriteDepth.TextForeground_Stationary);
                    // The TextMeshPro components are turned back on when the text returns under
                    // its entry root.
                    entry.Text.transform.GetComponent<TMPro.TMP_Text>().enabled = true;
                    entry.Text.transform.GetComponent<TMPro.TextContainer>().enabled = true;
                }

                if (entry.Skeleton2D != null)
                {
                    // The skeleton is hidden again and stays under the dragging sprite until the
                    // next drag reparents it.
                    entry.Skeleton2D.SetShow(false);
                }

                var pDecal = m_lst_pEntries[m_iIndexOfPressedDraggableEntry].Sprite_Decal;

                if (pDecal != null)
                {
                    pDecal.transform.SetParent(entry.EntryRoot.transform);
                    // Uses the same choice between Ingredient_Pos and Offset_Decal as
                    // CreateEntries, so the decal returns to where it was built.
                    pDecal.SetPositionXY(configByCount.Ingredient_Pos == null ? m_pViewConfig.Offset_Decal.V2 : configByCount.Ingredient_Pos.V2);
                    pDecal.SetGlobalDepth(0);
                    pDecal.SetLocalDepth((int)LocalSpriteDepth.ButtonDecal);
                }

                m_lst_pEntries[iIndex].BeingDragged = false;
            }

            EntryStruct pSelectedEntry = m_lst_pEntries[iIndex];

            if(m_OnRelease_Draggable != null)
            {
                // The owner is told about the release before the entry is hidden again and before
                // the pressed state is cleared.
                m_OnRelease_Draggable(iIndex);
            }

            // An entry hidden during its drag is hidden again now that BeingDragged is false,
            // which also disables its collider.
            if (pSelectedEntry.Showing == false)
            {
                pSelectedEntry.Hide();
            }

            // The drag flag and pressed index are cleared last, so new presses stay blocked until
            // the release is fully handled.
            DirectorScriptRunner.Get.HandlingNonInterruptibleDrag = false;
            m_iIndexOfPressedDraggableEntry = -1;
        }

        void OnTouchClick_Page(tk2dUIItem pItem)
        {
            // Moves to the next page and wraps to 0 after the last one. With 7 entries and 3 per
            // page, pages 0, 1 and 2 are shown, and index 3 is at least 7 / 3 ≈ 2.33, so it resets
            // to 0.
            ++m_iCurrentPageIndex;

            int iMaxButtonsPerPage = m_pViewConfig.MaxButtonsPerPage;

            if (m_iCurrentPageIndex >= m_iNumEntriesToShow / (float)iMaxButtonsPerPage)
            {
                m_iCurrentPageIndex = 0;
            }

            // Rebuilds the entries and indicators for the new page.
            RefreshDisplay();
        }

        void RefreshPageIndicators()
        {
            TK2D.MTLTK2D.SafeDestroyAndClear(m_lst_pSprite_PageIndicators);

            // Rounds up so a partly filled last page counts: 7 entries at 3 per page give 3 pages.
            int iNumPages = Mathf.CeilToInt(m_iNumEntriesToShow / (float)m_pViewConfig.MaxButtonsPerPage);

            // A single page gets no indicators, and the list stays empty after the clear.
            if (iNumPages > 1)
            {
                for (int i = 0; i < iNumPages; i++)
                {
                    string sAsset = i == m_iCurrentPageIndex ? m_pViewConfig.Asset_PageIndicator_Current : m_pViewConfig.Asset_PageIndicator_NotCurrent;
                    Vector2 v2Pos = m_pConfigByCount.Pos_FirstPageIndicator == null ? m_pViewConfig.Pos_FirstPageIndicator.V2 : m_pConfigByCount.Pos_FirstPageIndicator.V2;
                    var pSprite = TK2DFactory.Get.CreateSprite(null, sAsset, (int)LocalSpriteDepth.PageIndicators, m_pRootObject.transform);
                    // Indicators are laid out from the first position in fixed steps, so indicator
                    // i sits at start + step × i. The current page uses the "current" asset.
                    pSprite.SetPositionXY(v2Pos + m_pViewConfig.Step_PageIndicators.V2 * i);
                    m_lst_pSprite_PageIndicators.Add(pSprite);
                }
            }
        }

        /// <summary>
        /// Called either when the animation is stopped after the spine course is complete or animation is stopped in idle
        /// </summary>
        void EndAnimation()
        {
            // Uses the index stored by TriggerSpineAnimation and returns that entry's skeleton to
            // its looping idle animation.
            EntryStruct entry = m_lst_pEntries[m_iAnimatingEntry];
            if (entry.Skeleton2D != null)
            {
                entry.Skeleton2D.PlayAnimation(entry.Spine_Data.IdleAnimation, true, true, null);
            }
        }
        #endregion
    }
}
