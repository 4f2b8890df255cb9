/*
 * Builds the button menu that floats around an object while it is being placed, and routes its
 * clicks to the owning Tool_PlaceObject. The constructor always makes the Confirm and Cancel
 * buttons. Flip, CycleArt, Sell and Store are made only when their flags allow, and CycleArt also
 * brings an art-config purchase cluster; any button not made stays null. Button offsets are
 * blended between two tuned layouts according to the current world scale. They are recomputed at
 * construction and on Notify_WorldViewChanged. The owning view calls UpdateConfirmButtonStatus
 * after every move, flip or art change to switch between the normal, blocked and "must buy this
 * art" states. Confirm work runs in tracked coroutines, which Destroy stops before tearing down
 * the sprites.
 */
using System;
using RALREVAN.TK2D;
using RALREVAN.WB;
using UnityEngine;

namespace RALREVAN.WB2D
{
    public class ToolContextMenu_PlaceObject : Menu_ScriptedPresentation
    {
        #region enums
        /// <summary>
        /// Local depth slots for this menu's sprites, resolved by ResolveLocalSpriteDepth and
        /// GetDepth. ButtonWithCost takes the range 16 to 24 for its own layers. COUNT is one past
        /// LAST (32 against 31).
        /// </summary>
        public enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,

            Scroller_Min = 0,
            Scroller_Max = 12,

            Text = 13,
            Text_Outline = 14,

            FreeCrossOut = 15,

            ButtonWithCost_Min = 16,
            ButtonWithCost_Max = 24,

            ButtonDecal = 25,
            Button = 26,

            PurchaseArtIcon = 27,

            Rectangle_Front = 28,
            Rectangle_Mid = 29,
            Rectangle_Back = 30,

            Background = 31,

            COUNT = 32,
            
            LAST = 31
        }
        #endregion

        #region Fields, Properties, and Indexers
        /// <summary>
        /// The menu's PositionParent; every button and the art-cost parent hang under it, so moving
        /// this one transform moves the whole menu.
        /// </summary>
        private GameObject m_pRootObject;

        // Flip...
        private Button m_pButton_Flip;
        private tk2dSprite m_pSprite_Decal_Flip;

        // Confirm...
        private Button m_pButton_Confirm;
        private tk2dSprite m_pSprite_Decal_Confirm;

        // Cancel...
        private Button m_pButton_Cancel;
        private tk2dSprite m_pSprite_Decal_Cancel;

        // CycleArt...
        private Button m_pButton_CycleArt;
        private tk2dSprite m_pSprite_Decal_CycleArt;

        // Sell...
        private Button m_pButton_Sell;
        private tk2dSprite m_pSprite_Decal_Sell;

        // Buy Art Config...
        private GameObject m_pParentObject_ArtConfigCost;
        /// <summary>
        /// Non-null only when cycling art is allowed. Its null check in UpdateConfirmButtonStatus
        /// also guards the cross-out sprite, the buy-available sprite and the "FreeToBuy" text,
        /// which are created together with it.
        /// </summary>
        private UIButtonWithCost m_pButtonWithCost_PurchaseArtConfig;
        private tk2dSprite m_pSprite_FreeCrossOut;
        private tk2dSprite m_pSprite_BuyAvailable;

        private Tool_PlaceObject m_pTool;

        // Store...
        private Button m_pButton_Store;
        private tk2dSprite m_pSprite_Store;
        #endregion

        #region Creation and Destruction
        /// <summary>
        /// Confirm and Cancel are always built; each optional button is built only when its flag is
        /// true. bDisableCycleArt keeps the CycleArt button visible but greyed and unresponsive.
        /// </summary>
        public ToolContextMenu_PlaceObject(Tool_PlaceObject pTool, bool bAllowFlip, bool bAllowCycleArt, bool bDisableCycleArt, bool bAllowSell, bool bAllowStore)
        {
            m_pTool = pTool;

            // Create must run first: it supplies PositionParent, and CreateButton parents every
            // button under m_pRootObject.
            Create("Place Object Tool Menu", SpriteDepths.Get.Menu_ToolContextMenu_PlaceObject_MinDepth);
            m_pRootObject = this.PositionParent;
            WB.JSON_Menus_WB.JSON_Context_PlaceObject pContext = JSONData.Get.Menus_WB.Context_PlaceObject;

            if (bAllowFlip)
            {
                CreateButton(out m_pButton_Flip, out m_pSprite_Decal_Flip, OnClick_Flip, pContext.Asset_Button_Decal_Flip);
            }

            CreateButton(out m_pButton_Confirm, out m_pSprite_Decal_Confirm, OnClick_Confirm, pContext.Asset_Button_Decal_Confirm);
            CreateButton(out m_pButton_Cancel, out m_pSprite_Decal_Cancel, OnClick_Cancel, pContext.Asset_Button_Decal_Cancel);

            // ShouldEnableCancelButton is a subclass hook. When it returns false, Cancel is greyed
            // through its alternate material and stops responding.
            if (!ShouldEnableCancelButton())
            {
                m_pButton_Cancel.GetNormalSprite().SwitchToAlternateMaterial();
                m_pButton_Cancel.DisableResponse();
                m_pSprite_Decal_Cancel.SwitchToAlternateMaterial();
            }

            if (bAllowCycleArt)
            {
                CreateButton(out m_pButton_CycleArt, out m_pSprite_Decal_CycleArt, OnClick_CycleArt, pContext.Asset_Button_Decal_CycleArt, pContext.Size_PaintIcon.V2);

                if (bDisableCycleArt)
                {
                    m_pButton_CycleArt.GetNormalSprite().SwitchToAlternateMaterial();
                    m_pButton_CycleArt.DisableResponse();
                    m_pSprite_Decal_CycleArt.SwitchToAlternateMaterial();
                }

                // Art Config Cost...
                m_pParentObject_ArtConfigCost = MTLTK2D.Get.CreateEmptyGameObject("Art Config Cost", m_pRootObject);
                
                // Called only after the art-cost parent exists, because the method does nothing
                // while that parent is null.
                UpdateFlippedStatusAndGridAreaSize();

                m_pSprite_FreeCrossOut = TK2DFactory.Get.CreateSprite(null, pContext.SpriteConfig_FreeCrossOut.Asset, (int) LocalSpriteDepth.FreeCrossOut, m_pParentObject_ArtConfigCost.transform);
                m_pSprite_FreeCrossOut.SetPositionXY(pContext.SpriteConfig_FreeCrossOut.Pos.V2);
                m_pSprite_FreeCrossOut.Hide();

                // "FreeToBuy" is the key UpdateConfirmButtonStatus later uses to show or hide this
                // text; it starts hidden, like the rest of the cluster.
                SetText("FreeToBuy", pContext.TextConfig_Free, pContext.TextKey_Free.LocalizeKey());
                GetText("FreeToBuy").SetRotation_Degrees(pContext.Free_Rotation_Degrees);
                GetText("FreeToBuy").Hide();

                // Starts with an empty ResourceCollection; UpdateConfirmButtonStatus sets the real
                // cost through UpdateCost each time the cluster is shown.
                m_pButtonWithCost_PurchaseArtConfig = new UIButtonWithCost(m_pParentObject_ArtConfigCost, (int)LocalSpriteDepth.ButtonWithCost_Min, 
                                                                           pContext.ButtonWithCostConfig, new ResourceCollection(), 
                                                                           "Art Config Cost Icon", OnClick_PurchaseArtConfig, this);
                m_pButtonWithCost_PurchaseArtConfig.Hide();

                m_pSprite_BuyAvailable = TK2DFactory.Get.CreateSprite(null, pContext.Asset_BuyAvailable, (int)LocalSpriteDepth.PurchaseArtIcon, m_pParentObject_ArtConfigCost.transform);
                m_pSprite_BuyAvailable.SetPositionXY(pContext.Pos_BuyAvailable.V2);
                m_pSprite_BuyAvailable.Hide();
            }

            if (bAllowSell)
            {
                CreateButton(out m_pButton_Sell, out m_pSprite_Decal_Sell, OnClick_Sell, JSONData.Get.Menus_WB.Context_PlaceObject.Asset_Button_Decal_Sell, JSONData.Get.Menus_WB.Context_PlaceObject.Scale_SellIcon);
            }

            if (bAllowStore)
            {
                CreateButton(out m_pButton_Store, out m_pSprite_Store, OnClick_Store, pContext.Asset_Button_Decal_Stash);
            }

            // Runs after all buttons exist; SetButtonPositions skips the ones that were not
            // created.
            SetButtonPositions();
        }

        /// <summary>
        /// Maps the base menu's depth names to this menu's local slots. Any value not listed falls
        /// through to 0, which is also the local Scroller_Min slot.
        /// </summary>
        public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            switch (eLocalSpriteDepth)
            {
                case Menu_Base.LocalSpriteDepth.Scroller_Max: return (int)LocalSpriteDepth.Scroller_Max;

                case Menu_Base.LocalSpriteDepth.ButtonDecal: return (int)LocalSpriteDepth.ButtonDecal;
                case Menu_Base.LocalSpriteDepth.Button: return (int)LocalSpriteDepth.Button;

                case Menu_Base.LocalSpriteDepth.Text: return (int)LocalSpriteDepth.Text;
                case Menu_Base.LocalSpriteDepth.Text_Outline: return (int)LocalSpriteDepth.Text_Outline;

                case Menu_Base.LocalSpriteDepth.Rectangle_Front: return (int)LocalSpriteDepth.Rectangle_Front;
                case Menu_Base.LocalSpriteDepth.Rectangle_Mid: return (int)LocalSpriteDepth.Rectangle_Mid;
                case Menu_Base.LocalSpriteDepth.Rectangle_Back: return (int)LocalSpriteDepth.Rectangle_Back;
                case Menu_Base.LocalSpriteDepth.Background: return (int)LocalSpriteDepth.Background;
            }

            return 0;
        }
        #endregion

        #region Properties and Indexers
        protected Tool_PlaceObject Tool { get { return m_pTool; } }

        public UIButtonWithCost BuyArtConfigButton { get { return m_pButtonWithCost_PurchaseArtConfig; } }
        #endregion

        #region Methods
        /// <summary>
        /// Converts the grid location to a screen position and moves only the root, so every child
        /// button follows.
        /// </summary>
        public void SetPosition(Vector2 vGridLocation)
        {
            m_pRootObject.transform.SetPositionXY(WorldView.Get.GetScreenPositionFromGridLocation(vGridLocation));
        }

        /// <summary>
        /// Places the art-cost cluster at half the tool's current grid area, converted to screen
        /// pixels. For example, a 4x2 footprint gives a grid offset of (2, 1). Callers rerun it
        /// after a flip or art change, because the footprint may change.
        /// </summary>
        public void UpdateFlippedStatusAndGridAreaSize()
        {
            if (m_pParentObject_ArtConfigCost != null)
            {
                Vector2 vJustTheRoot = WorldView.Get.GetScreenPixelOffsetFromGridOffset(m_pTool.CurrentGridAreaSize.ToV2() / 2f);
                m_pParentObject_ArtConfigCost.transform.SetPositionXY(vJustTheRoot);
            }
        }

        /// <summary>
        /// Picks one of three states. If the object cannot be placed here, Confirm is greyed and
        /// the purchase cluster is hidden. If it can be placed and the current art is available,
        /// Confirm gets its base material and response, and the cluster is hidden. If it can be
        /// placed but the art is not owned, Confirm is greyed and the cluster shows its cost.
        /// Confirm's response is turned off in that last state only when the cluster exists.
        /// </summary>
        public void UpdateConfirmButtonStatus(bool bCanPlaceHere)
        {
            if (!bCanPlaceHere)
            {
                m_pButton_Confirm.Show();
                m_pSprite_Decal_Confirm.Show();

                m_pButton_Confirm.GetNormalSprite().SwitchToAlternateMaterial();
                m_pSprite_Decal_Confirm.SwitchToAlternateMaterial();

                if (m_pButtonWithCost_PurchaseArtConfig != null)
                {
                    m_pButtonWithCost_PurchaseArtConfig.Hide();
                    m_pSprite_BuyAvailable.Hide();
                    m_pSprite_FreeCrossOut.Hide();
                    GetText("FreeToBuy").Hide();
                }
            }
            else
            {
                if (m_pTool.IsCurrentArtConfigAvailable())
                {
                    m_pButton_Confirm.Show();
                    m_pSprite_Decal_Confirm.Show();

                    m_pButton_Confirm.GetNormalSprite().SwitchToBaseMaterial();
                    m_pSprite_Decal_Confirm.SwitchToBaseMaterial();

                    if (m_pButtonWithCost_PurchaseArtConfig != null)
                    {
                        m_pButtonWithCost_PurchaseArtConfig.Hide();
                        m_pSprite_BuyAvailable.Hide();
                        m_pSprite_FreeCrossOut.Hide();
                        GetText("FreeToBuy").Hide();
                    }

                    // Re-enabling is needed here because the "art not owned" branch may have
                    // disabled Confirm on an earlier call.
                    m_pButton_Confirm.EnableResponse();
                }
                else
                {
                    m_pButton_Confirm.Show();
                    m_pSprite_Decal_Confirm.Show();

                    m_pButton_Confirm.GetNormalSprite().SwitchToAlternateMaterial();
                    m_pSprite_Decal_Confirm.SwitchToAlternateMaterial();

                    if (m_pButtonWithCost_PurchaseArtConfig != null)
                    {
                        m_pButtonWithCost_PurchaseArtConfig.Show();
                        // The cost is fetched on every call, because cycling the art changes which
                        // config is current.
                        m_pButtonWithCost_PurchaseArtConfig.UpdateCost(m_pTool.GetCurrentArtConfigCost());
                        m_pSprite_BuyAvailable.Show();

                        // A free config shows the cross-out sprite and the "FreeToBuy" text over
                        // the cost.
                        if (m_pTool.IsCurrentArtConfigFree())
                        {
                            m_pSprite_FreeCrossOut.Show();
                            GetText("FreeToBuy").Show();
                        }
                        else
                        {
                            m_pSprite_FreeCrossOut.Hide();
                            GetText("FreeToBuy").Hide();
                        }

                        m_pButton_Confirm.DisableResponse();
                    }
                }
            }
        }

        /// <summary>
        /// Teardown order matters: coroutines are stopped first, then floating texts are removed by
        /// key, then children are destroyed before the root, and finally the base menu.
        /// </summary>
        public override void Destroy()
        {
            // Stops any pending confirm coroutine started by the click handlers before the buttons
            // it might touch are destroyed.
            StopAllTrackedCoroutines();

            FloatingTextPresentationManager.Get.DestroyText(RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);
            FloatingTextPresentationManager.Get.DestroyText(RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey);
            FloatingTextPresentationManager.Get.DestroyText(JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext);
            
            MTLTK2D.SafeDestroy(ref m_pSprite_FreeCrossOut);
            MTLTK2D.SafeDestroy(ref m_pButton_Store);
            MTLTK2D.SafeDestroy(ref m_pSprite_Store);

            MTLTK2D.SafeDestroy(ref m_pButton_Flip);
            MTLTK2D.SafeDestroy(ref m_pButton_Confirm);
            MTLTK2D.SafeDestroy(ref m_pButton_Cancel);
            MTLTK2D.SafeDestroy(ref m_pButton_CycleArt);
            MTLTK2D.SafeDestroy(ref m_pButton_Sell);
            MTLTK2D.SafeDestroy(ref m_pSprite_Decal_Flip);
            MTLTK2D.SafeDestroy(ref m_pSprite_Decal_Confirm);
            MTLTK2D.SafeDestroy(ref m_pSprite_Decal_Cancel);
            MTLTK2D.SafeDestroy(ref m_pSprite_Decal_CycleArt);
            MTLTK2D.SafeDestroy(ref m_pSprite_Decal_Sell);
            MTLTK2D.SafeDestroy(ref m_pParentObject_ArtConfigCost);

            // Destroyed after its children, which were all parented under it.
            MTLTK2D.SafeDestroy(ref m_pRootObject);

            FloatingTextManager.Get.DestroyText(RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);

            base.Destroy();
        }

        /// <summary>
        /// After a zoom the interpolant in SetButtonPositions changes, and so does the pixel size
        /// of a grid cell. Both the button offsets and the art-cost offset are therefore
        /// recomputed, the latter in the same way as UpdateFlippedStatusAndGridAreaSize.
        /// </summary>
        public void Notify_WorldViewChanged()
        {
            SetButtonPositions();

            if (m_pParentObject_ArtConfigCost != null)
            {
                Vector2 vJustTheRoot = WorldView.Get.GetScreenPixelOffsetFromGridOffset(m_pTool.CurrentGridAreaSize.ToV2() / 2f);
                m_pParentObject_ArtConfigCost.transform.SetPositionXY(vJustTheRoot);
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Resolves a depth given by name, such as "Text", to the local enum value (13).
        /// </summary>
        protected override int GetDepth(string strDepth)
        {
            return (int) strDepth.ToEnum<LocalSpriteDepth>();
        }

        /// <summary>
        /// Hook read once in the constructor; a subclass returns false to build Cancel greyed and
        /// unresponsive.
        /// </summary>
        protected virtual bool ShouldEnableCancelButton()
        {
            return true;
        }

        /// <summary>
        /// After the tool cancels, every tool except the world editor is deactivated, which
        /// includes the tool that owns this menu.
        /// </summary>
        protected virtual void OnClick_Cancel(tk2dUIItem pItem)
        {
            this.Tool.CancelPlacement();
            ToolManager.Get.DeactivateAllToolsExcept<Tool_WorldEditor>();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Creates a button at Button depth under the root, with a decal child at depth -1 (the
        /// UNSPECIFIED value), centred and scaled uniformly by fScale_Sprite. The decal is
        /// registered under the "Default" animation. A null or empty asset name makes no decal and
        /// returns a null sprite.
        /// </summary>
        private void CreateButton(out Button pButton, out tk2dSprite pSprite, Action<tk2dUIItem> pEvent, string strDecalAsset, float fScale_Sprite = 1f)
        {
            pButton = TK2DFactory.Get.CreateButton(null, JSONData.Get.Menus_WB.Context_PlaceObject.Asset_Button_Normal, JSONData.Get.Menus_WB.Context_PlaceObject.Asset_Button_Pressed, null, null, (int)LocalSpriteDepth.Button, OnDown, null, null, null, pEvent, m_pRootObject.transform);

            if (!string.IsNullOrEmpty(strDecalAsset))
            {
                pSprite = TK2DFactory.Get.CreateSprite(null, strDecalAsset, -1, pButton.transform);
                pSprite.SetPositionXY(0f, 0f);
                pSprite.SetScaleXY(fScale_Sprite);

                pButton.RegisterAnimation("Default", pSprite.transform);
            }
            else
            {
                pSprite = null;
            }
        }

        /// <summary>
        /// Same as the overload above, except that the decal is sized to vDecalSize instead of
        /// scaled, and RegisterAnimation gets an extra true argument. The constructor uses it only
        /// for CycleArt.
        /// </summary>
        private void CreateButton(out Button pButton, out tk2dSprite pSprite, Action<tk2dUIItem> pEvent, string strDecalAsset, Vector2 vDecalSize)
        {
            pButton = TK2DFactory.Get.CreateButton(null, JSONData.Get.Menus_WB.Context_PlaceObject.Asset_Button_Normal, JSONData.Get.Menus_WB.Context_PlaceObject.Asset_Button_Pressed, null, null, (int)LocalSpriteDepth.Button, OnDown, null, null, null, pEvent, m_pRootObject.transform);

            if (!string.IsNullOrEmpty(strDecalAsset))
            {
                pSprite = TK2DFactory.Get.CreateSprite(null, strDecalAsset, -1, pButton.transform);
                pSprite.SetPositionXY(0f, 0f);
                pSprite.SetScaleForSize(vDecalSize);

                pButton.RegisterAnimation("Default", pSprite.transform, true);
            }
            else
            {
                pSprite = null;
            }
        }

        /// <summary>
        /// Each optional button is checked for null because only the buttons the constructor made
        /// are positioned.
        /// </summary>
        private void SetButtonPositions()
        {
            // Scale...
            float fInterpolant = RALREVAN.Util.Math.GetInterpolatedValue(0f, 1f, JSONData.Get.Tuning_WB.WorldView.MinWorldScale.Float, JSONData.Get.Tuning_WB.WorldView.MaxWorldScale.Float, 
                                                                                    WorldView.Get.GetWorldScale());

            if (m_pButton_Flip != null)
                SetButtonPosition(m_pButton_Flip, JSONData.Get.Menus_WB.Context_PlaceObject.ButtonPositions_MinWorldScale.Offset_FlipButton.V2, 
                                  JSONData.Get.Menus_WB.Context_PlaceObject.ButtonPositions_MaxWorldScale.Offset_FlipButton.V2, fInterpolant);

            if (m_pButton_Confirm != null)
                SetButtonPosition(m_pButton_Confirm, JSONData.Get.Menus_WB.Context_PlaceObject.ButtonPositions_MinWorldScale.Offset_ConfirmButton.V2, 
                                  JSONData.Get.Menus_WB.Context_PlaceObject.ButtonPositions_MaxWorldScale.Offset_ConfirmButton.V2, fInterpolant);

            if (m_pButton_Cancel != null)
                SetButtonPosition(m_pButton_Cancel, JSONData.Get.Menus_WB.Context_PlaceObject.ButtonPositions_MinWorldScale.Offset_CancelButton.V2, 
                                  JSONData.Get.Menus_WB.Context_PlaceObject.ButtonPositions_MaxWorldScale.Offset_CancelButton.V2, fInterpolant);

            if (m_pButton_CycleArt != null)
                SetButtonPosition(m_pButton_CycleArt, JSONData.Get.Menus_WB.Context_PlaceObject.ButtonPositions_MinWorldScale.Offset_CycleArtButton.V2, 
                                  JSONData.Get.Menus_WB.Context_PlaceObject.ButtonPositions_MaxWorldScale.Offset_CycleArtButton.V2, fInterpolant);

            if (m_pButton_Sell != null)
                SetButtonPosition(m_pButton_Sell, JSONData.Get.Menus_WB.Context_PlaceObject.ButtonPositions_MinWorldScale.Offset_Sell.V2, 
                                  JSONData.Get.Menus_WB.Context_PlaceObject.ButtonPositions_MaxWorldScale.Offset_Sell.V2, fInterpolant);

            if (m_pButton_Store != null)
                SetButtonPosition(m_pButton_Store, JSONData.Get.Menus_WB.Context_PlaceObject.ButtonPositions_MinWorldScale.Offset_StoreButton.V2, 
                                  JSONData.Get.Menus_WB.Context_PlaceObject.ButtonPositions_MaxWorldScale.Offset_StoreButton.V2, fInterpolant);
        }

        /// <summary>
        /// Blends the two offsets by fRatio and sets the result as the button's local position
        /// under the root.
        /// </summary>
        private void SetButtonPosition(Button pButton, Vector2 vMinPosition, Vector2 vMaxPosition, float fRatio)
        {
            Vector2 vPosition = RALREVAN.Util.Math.GetInterpolatedVectorPosition(vMinPosition, vMaxPosition, fRatio);
            pButton.SetPositionXY(vPosition);
        }

        // Events...
        private void OnDown(tk2dUIItem pItem)
        {
        }

        /// <summary>
        /// In auto-place mode, a flip that leaves the object on a valid spot confirms at once.
        /// Unlike a real Confirm tap, it passes a null button to the handler.
        /// </summary>
        private void OnClick_Flip(tk2dUIItem pItem)
        {
            m_pTool.FlipObject();

            if (m_pTool.AutoPlace && m_pTool.CanObjectBePlacedAtCurrentLocation())
            {
                // Tracked so that Destroy can stop it with StopAllTrackedCoroutines.
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(MenuClickHandler.Get.Handle_Click_PlaceObjectTool_Confirm(null)));
            }
        }

        /// <summary>
        /// Passes the pressed Button to the shared confirm handler; the auto-place paths pass null
        /// instead.
        /// </summary>
        private void OnClick_Confirm(tk2dUIItem pItem)
        {
            Button pButton = pItem.GetComponent<Button>();
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(MenuClickHandler.Get.Handle_Click_PlaceObjectTool_Confirm(pButton)));
        }

        /// <summary>
        /// Cycles the art, then resets the purchase button's click count so clicks counted for the
        /// previous config do not carry over. It then auto-confirms under the same rule as
        /// OnClick_Flip.
        /// </summary>
        private void OnClick_CycleArt(tk2dUIItem pItem)
        {
            m_pTool.CycleArtConfig();

            if (m_pButtonWithCost_PurchaseArtConfig != null)
                m_pButtonWithCost_PurchaseArtConfig.ButtonObject.ResetClickCount();

            if (m_pTool.AutoPlace && m_pTool.CanObjectBePlacedAtCurrentLocation())
            {
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(MenuClickHandler.Get.Handle_Click_PlaceObjectTool_Confirm(null)));
            }
        }

        /// <summary>
        /// Every tool except the world editor is deactivated whatever TrySellObject does.
        /// </summary>
        private void OnClick_Sell(tk2dUIItem pItem)
        {
            m_pTool.TrySellObject();
            ToolManager.Get.DeactivateAllToolsExcept<Tool_WorldEditor>();
        }

        /// <summary>
        /// Hands the pressed Button to the tool's purchase call.
        /// </summary>
        private void OnClick_PurchaseArtConfig(tk2dUIItem pItem)
        {
            Button pButton = pItem.GetComponent<Button>();
            m_pTool.PurchaseArtConfig(pButton);
        }

        /// <summary>
        /// When storage has no space left, the click does nothing.
        /// </summary>
        private void OnClick_Store(tk2dUIItem pItem)
        {
            if (BuildingStorageManager.Get.SpaceStillAvailable())
            {
                m_pTool.TryStoreObject();
            }
        }
        #endregion
    }
}
