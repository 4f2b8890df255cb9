/*
 * Builds a modal menu that lets the player pick one of a building's next selectable decals during
 * an upgrade. Create reads config, builds the menu on render layer 9 and calls
 * CreateSelectDisplay. CreateSelectDisplay creates one button, a rotating background sprite and an
 * optional persistent VFX per decal, then starts a coroutine per decal that waits for its icon
 * texture and attaches the icon. Clicking a decal applies its visual ID to the building, hands
 * finalization to BuildingUpgradePresentation and closes the menu. The visual-ID dictionaries are
 * filled across these steps and read by Update, RefreshAlpha and Destroy.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using RALREVAN.TK2D;
using RALREVAN.WB;
using static RALREVAN.WB.JSON_Menus_WB;

namespace RALREVAN.WB2D
{
    public class Menu_DecalSelection : Menu_Base
    {
        /// <summary>
        /// Attached to each decal button so OnClick_Decal can map the click back to the decal's
        /// visual ID and its index in NextSelectableDecals.
        /// </summary>
        public class ButtonInfo_Decal
        {
            public string VisualID;
            public int DecalIndex;
        }
        /// <summary>
        /// Last-constructed instance. The finalizer clears it unless a newer menu has taken it
        /// over since.
        /// </summary>
        private static Menu_DecalSelection s_instance;

        /// <summary>
        /// Each construction replaces the static instance that Get returns.
        /// </summary>
        public Menu_DecalSelection()
        {
            s_instance = this;
        }

        static Menu_DecalSelection()
        {
        }

        public static Menu_DecalSelection Get
        {
            get
            {
                return s_instance;
            }
        }

        ~Menu_DecalSelection()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        /// <summary>
        /// Numeric values: Scroller 0 to 12, Text 13, Text_Outline 14, CategoryIcon 15,
        /// DecalAsset_Min 16, DecalAsset_Max 26 (it is derived from CategoryIcon, not
        /// DecalAsset_Min), DecalBackground 27, ButtonDecal 28, Button 29, the rectangles 30 to 32
        /// and Background 33.
        /// </summary>
        public enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,
            Scroller_Min,
            Scroller_Max = Scroller_Min + 12,
            Text,
            Text_Outline,
            CategoryIcon,
            DecalAsset_Min,
            DecalAsset_Max = CategoryIcon + 11,
            DecalBackground,
            ButtonDecal,
            Button,
            Rectangle_Front,
            Rectangle_Mid,
            Rectangle_Back,
            Background,
            LAST = Background,
            COUNT,
        }
        /// <summary>
        /// Maps the shared enum to this menu's values by casting on numeric value. CategoryIcon,
        /// the DecalAsset range, DecalBackground, UNSPECIFIED and scroller values 1 to 11 have no
        /// case and return 0.
        /// </summary>
        public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            switch ((LocalSpriteDepth)eLocalSpriteDepth)
            {
                case LocalSpriteDepth.Scroller_Min:
                    return (int)LocalSpriteDepth.Scroller_Min;

                case LocalSpriteDepth.Scroller_Max:
                    return (int)LocalSpriteDepth.Scroller_Max;
                
                case LocalSpriteDepth.ButtonDecal:
                    return (int)LocalSpriteDepth.ButtonDecal;

                case LocalSpriteDepth.Button:
                    return (int)LocalSpriteDepth.Button;

                case LocalSpriteDepth.Text:
                    return (int)LocalSpriteDepth.Text;

                case LocalSpriteDepth.Text_Outline:
                    return (int)LocalSpriteDepth.Text_Outline;

                case LocalSpriteDepth.Rectangle_Front:
                    return (int)LocalSpriteDepth.Rectangle_Front;

                case LocalSpriteDepth.Rectangle_Mid:
                    return (int)LocalSpriteDepth.Rectangle_Mid;

                case LocalSpriteDepth.Rectangle_Back:
                    return (int)LocalSpriteDepth.Rectangle_Back;

                case LocalSpriteDepth.Background:
                    return (int)LocalSpriteDepth.Background;
            }
            return 0;
        }

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////

        protected JSON_Menus_WB.JSON_DecalSelection Config { get { return m_pConfig; } }
        protected BuildingObject Building { get { return m_pBuilding; } }
        protected List<Button> DecalButtons { get { return m_lst_pButtons; } }

        private JSON_Menus_WB.JSON_DecalSelection m_pConfig;
        /// <summary>
        /// Keyed by decal visual ID. Entries appear only once a decal's icon texture has loaded and
        /// the menu is still showing, so the dictionary may lack decals the buttons already show.
        /// </summary>
        private Dictionary<string, tk2dSpriteFromTexture> m_dct_strVisualID_to_pDecalIconAsset = new Dictionary<string, tk2dSpriteFromTexture>();
        /// <summary>
        /// Keyed by decal visual ID and filled synchronously in CreateSelectDisplay. Each icon key
        /// therefore has a background entry, which RefreshAlpha relies on.
        /// </summary>
        private Dictionary<string, tk2dSprite> m_dct_strVisualID_to_pDecalBackground = new Dictionary<string, tk2dSprite>();

        private tk2dSprite m_pSprite_TitleImage;
        private tk2dSprite m_pSprite_BackgroundExtra;

        private BuildingObject m_pBuilding;
        private ResourceCollection m_pTransactionCost;

        private List<RALREVAN.VFXManager.DelayedParticleSystem> m_lst_pPersistentParticles = new List<RALREVAN.VFXManager.DelayedParticleSystem>();

        private List<Button> m_lst_pButtons = new List<Button>();

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////

        public virtual void Create(BuildingObject pBuilding, int iNewLevel, ResourceCollection pTransactionCost)
        {
            m_pConfig = JSONData.Get.Menus_WB.DecalSelection;

            m_pBuilding = pBuilding;
            m_pTransactionCost = pTransactionCost;

            // Render layer 9 is pushed around menu creation and popped at the end, so every sprite
            // built here lands on that layer.
            MTLTK2D.Get.PushRenderLayer(9);

            Create("Menu Decal Selection", SpriteDepths.Get.Menu_DecalSelection_MinDepth, SpriteDepths.Get.Menu_DecalSelection_TouchInterceptor, m_pConfig.MenuConfig);

            if (ToolManager.Get.IsToolActive<Tool_InteractWithObject>())
            {
                // While the interact tool is active, scaling starts from the level icon of the
                // upgrade context menu. PostOpenPresentation later replaces this with the
                // configured origin.
                SetScaleOrigin(ToolManager.Get.GetTool<Tool_InteractWithObject>().ContextMenu.BaseMenu.GetLocalPosition() + JSONData.Get.Menus_WB.Context_Building_Upgrade.Pos_LevelIcon.V2);
            }

            CreateSelectDisplay();
            
            MTLTK2D.Get.PopRenderLayer();
        }

        public override void Destroy()
        {
            // Clears the building before anything else. Tracked coroutines are then stopped so no
            // icon coroutine adds into the dictionaries after they are cleared.
            m_pBuilding = null;

            StopAllTrackedCoroutines();
            DestroyPersistentVFX();
            MTLTK2D.SafeDestroyAndClear(m_dct_strVisualID_to_pDecalIconAsset);
            MTLTK2D.SafeDestroyAndClear(m_dct_strVisualID_to_pDecalBackground);
            MTLTK2D.SafeDestroy(ref m_pSprite_BackgroundExtra);
            MTLTK2D.SafeDestroy(ref m_pSprite_TitleImage);

            base.Destroy();

            // The button list is cleared only after base.Destroy, which runs while the list still
            // holds the buttons.
            m_lst_pButtons.Clear();
        }

        public override bool ShouldCloseWhenWorldClicked()
        {
            return false;
        }

        public override void Close()
        {
            // The persistent decal VFX are stopped as soon as closing starts, not left to Destroy.
            // Calling this again from Destroy finds an empty list and does nothing.
            DestroyPersistentVFX();

            ClosePresentation();

            ToolManager.Get.DeactivateActiveTools();
        }

        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);

            if (Showing)
            {
                foreach (var pSprite in m_dct_strVisualID_to_pDecalBackground.Values)
                {
                    // Spins each decal background by speed times frame time. Example: a speed of
                    // 90 degrees per second at 0.02 s per frame turns it 1.8 degrees.
                    pSprite.Rotate_Degrees(m_pConfig.View_SelectableDecal.RotationSpeed_InDeg * fDeltaTime);
                }

                RefreshEnableStateOfDecalButtons();
            }
        }

        public override void OnClick_Close(tk2dUIItem pItem)
        {
            Close();
        }

        /// <summary>
        /// Empty hook called each shown frame and after the display is built, so subclasses can
        /// enable or disable decal buttons.
        /// </summary>
        virtual protected void RefreshEnableStateOfDecalButtons()
        {
        }

        virtual protected void CreateSelectDisplay()
        {
            MTLTK2D.Get.PushRenderLayer(9);

            CreateTitleImage();

            if (m_pConfig.ShowBackgroundExtra.Bool)
            {
                m_pSprite_BackgroundExtra = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_BackgroundExtra, (int)LocalSpriteDepth.Rectangle_Back, PositionParent.transform);
                m_pSprite_BackgroundExtra.SetPositionXY(m_pConfig.Pos_BackgroundExtra.V2);
            }

            SetText("Text_Title", m_pConfig.TextConfig_Title, m_pBuilding.Spec.GetDisplayName());

            // Iterates over the loaded icon handles and indexes NextSelectableDecals with the same
            // index, so the building must have at least that many selectable decals.
            for (int i = 0; i < RALREVAN.WB.ResourceLoadingManager.Get.Handles_SelectableDecalIcons.Count; ++i)
            {
                BuildingObject.SelectableDecal pSelectableDecal = m_pBuilding.NextSelectableDecals[i];

                // Decals are laid out in a line from the first position. Example: Pos_FirstDecal
                // (100, 0) with offset (150, 0) puts decal 2 at (400, 0).
                Vector2 vOffset = m_pConfig.Pos_FirstDecal.V2 + (m_pConfig.Offset_SelectableDecals.V2 * (float)i);

                string strVisualID = pSelectableDecal.BaseDecalSpec.VisualID;

                long lHandle = RALREVAN.WB.ResourceLoadingManager.Get.Handles_SelectableDecalIcons[i];

                // Buttons are named by index; ButtonInfo stores the index so the click can find
                // the same decal.
                Button pButton = base.CreateButton("Button_Decal_" + i, m_pConfig.View_SelectableDecal.ButtonConfig, OnClick_Decal);
                m_lst_pButtons.Add(pButton);
                pButton.TranslateXY(vOffset);
                pButton.ButtonInfo = new ButtonInfo_Decal() { VisualID = strVisualID, DecalIndex = i };

                // Icon textures may still be loading, so each icon is attached later by its own
                // tracked coroutine.
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_CreateDecalIcons(pButton, strVisualID, vOffset, lHandle)));

                // When the config maps the decal's category to a sprite, that sprite replaces both
                // the normal and pressed looks of the button.
                string strBackgroundVFXID = m_pConfig.View_SelectableDecal.Assets_SelectionBackground_ByCategory.TryGetValueOrReturnDefault(pSelectableDecal.BaseDecalSpec.DecalCategory);
                if (false == string.IsNullOrEmpty(strBackgroundVFXID))
                {
                    pButton.SetNormalSprite(strBackgroundVFXID);
                    pButton.SetPressedSprite(strBackgroundVFXID);
                }

                tk2dSprite pSprite_DecalBackground = TK2DFactory.Get.CreateSprite(null, m_pConfig.View_SelectableDecal.Asset_DecalIcon_Background, (int)LocalSpriteDepth.DecalBackground, PositionParent.transform);
                pSprite_DecalBackground.SetPositionXY((vOffset + m_pConfig.View_SelectableDecal.Pos_DecalIcon_Background.V2));
                // Dictionary.Add throws on a repeated key, so visual IDs must be unique among the
                // selectable decals.
                m_dct_strVisualID_to_pDecalBackground.Add(strVisualID, pSprite_DecalBackground);

                VFXManager.DelayedParticleSystem pPersistentDecalVFX = VFXManager.Get.CreateDelayedVFX(m_pConfig.VFXContext_SelectableDecal, PositionParent.transform, vOffset, 0, null, 9);
                // VFX creation may return null, in which case nothing is stored or registered for
                // that decal.
                if (null != pPersistentDecalVFX)
                {
                    m_lst_pPersistentParticles.Add(pPersistentDecalVFX);
                    VFXManager.Get.RegisterVFX(pPersistentDecalVFX);
                }
            }

            MTLTK2D.Get.PopRenderLayer();

            RefreshEnableStateOfDecalButtons();
        }

        /// <summary>
        /// Applies the menu's fade alpha to the extra sprites this menu owns besides the base
        /// menu's. A background is faded here only after its icon has loaded, because the loop
        /// walks the icon dictionary.
        /// </summary>
        protected override void RefreshAlpha()
        {
            base.RefreshAlpha();

            foreach (var kvp in m_dct_strVisualID_to_pDecalIconAsset)
            {
                kvp.Value.SetAlpha(Alpha);
                m_dct_strVisualID_to_pDecalBackground[kvp.Key].SetAlpha(Alpha);
            }

            if (null != m_pSprite_TitleImage)
            {
                m_pSprite_TitleImage.SetAlpha(Alpha);
            }
            if (null != m_pSprite_BackgroundExtra)
            {
                m_pSprite_BackgroundExtra.SetAlpha(Alpha);
            }
        }

        protected override void PostOpenPresentation()
        {
            base.PostOpenPresentation();

            SetScaleOrigin(m_pConfig.MenuConfig.Pos_ScaleOrigin.V2);
        }

        virtual protected void CreateTitleImage()
        {
            m_pSprite_TitleImage = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_TitleImage, (int)LocalSpriteDepth.Rectangle_Front, PositionParent.transform);
            m_pSprite_TitleImage.SetPositionXY(m_pConfig.Pos_TitleImage.V2);
        }

        /// <summary>
        /// Clicks that arrive while the menu is closing are ignored, so a decal cannot be applied
        /// twice.
        /// </summary>
        void OnClick_Decal(tk2dUIItem pItem)
        {
            if (false == IsClosing)
            {
                WB.TutorialManager.Get.SetLastUpgradedBuilding(Building);

                ButtonInfo_Decal pInfo = pItem.GetComponent<Button>().ButtonInfo as ButtonInfo_Decal;

                var pBase_Decal = m_pBuilding.NextSelectableDecals[pInfo.DecalIndex].BaseDecalSpec;
                // The chosen decal's visual ID is added at the locations its base spec lists
                // before the upgrade is finalized.
                m_pBuilding.AddVisualId(pInfo.VisualID, pBase_Decal.LocationIDs);

                // The finalize coroutine is tracked by the upgrade presentation, not by this menu,
                // so the StopAllTrackedCoroutines call in this menu's Destroy does not stop it.
                RALREVANEngine.Get.StartCoroutine(BuildingUpgradePresentation.Get.TrackCoroutine(BuildingUpgradePresentation.Get.Handle_FinalizeUpgrade(pInfo.DecalIndex, m_pBuilding, true, m_pTransactionCost)));

                // The icon may not have loaded yet, so it is hidden only if it exists.
                if (m_dct_strVisualID_to_pDecalIconAsset.ContainsKey(pBase_Decal.VisualID))
                {
                    m_dct_strVisualID_to_pDecalIconAsset[pBase_Decal.VisualID].Hide();
                }

                Close();
            }
        }

        private void DestroyPersistentVFX()
        {
            foreach (var pDelayedParticleSystem in m_lst_pPersistentParticles)
            {
                pDelayedParticleSystem.ForceStop();
            }

            m_lst_pPersistentParticles.Clear();
        }

        IEnumerator Handle_CreateDecalIcons(Button pButton, string strVisualID, Vector2 vOffset, long lHandle)
        {
            // Waits for the texture handle to load before building the icon.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RALREVAN.TK2D.ResourceLoadingManager.Get.WaitForAssetToLoad(lHandle)));

            // If the menu stopped showing during the wait, no icon is created or stored.
            if (Showing)
            {
                MTLTK2D.Get.PushRenderLayer(9);

                Texture2D pTexture = RALREVAN.TK2D.ResourceLoadingManager.Get.GetAssetIfLoaded(lHandle) as Texture2D;
                tk2dSpriteFromTexture pSprite_DecalIcon = TK2DFactory.Get.CreateSpriteFromTexture(pTexture, (int)LocalSpriteDepth.DecalAsset_Min, PositionParent.transform);
                pSprite_DecalIcon.SetPositionXY(vOffset + m_pConfig.View_SelectableDecal.Pos_DecalAsset.V2);

                // The size comes from the decal's own entry, falling back to the "Default" entry
                // when the visual ID has none.
                ScreenVector2 vSize = JSONData.Get.AssetMap_WB.SelectableDecalSizes.TryGetValueOrReturnDefault(strVisualID) ?? JSONData.Get.AssetMap_WB.SelectableDecalSizes.TryGetValueOrReturnDefault("Default");

                pSprite_DecalIcon.SetScaleForSize(vSize.V2);

                m_dct_strVisualID_to_pDecalIconAsset.Add(strVisualID, pSprite_DecalIcon);
                tk2dSprite pSprite_DecalBackground = m_dct_strVisualID_to_pDecalBackground.TryGetValueOrReturnDefault(strVisualID);
                if (null != pSprite_DecalBackground)
                {
                    // Parents the already created background under the icon, so it follows the
                    // icon's transform from then on.
                    pSprite_DecalBackground.transform.SetParent(pSprite_DecalIcon.transform);
                }

                // Registers the icon's transform as the button's "Default" animation target, so it
                // is animated together with the button.
                pButton.RegisterAnimation("Default", pSprite_DecalIcon.transform);

                MTLTK2D.Get.PopRenderLayer();
            }
        }
    }
}
