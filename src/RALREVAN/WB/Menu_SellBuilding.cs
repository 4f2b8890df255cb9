/*
 * Shows a confirmation dialog for selling a building and carries out the sale on confirm. Create
 * computes the sell price, builds the menu from the SellBuilding JSON config, and wires Confirm
 * and Cancel buttons. Confirm spawns refund resource pickups at the building, removes the building
 * from the world, then closes the menu. Destroy tears down the sprites this class owns before the
 * base menu teardown, and Create calls it first so it can run again on a live instance.
 */
using RALREVAN.TK2D;
using System;
using UnityEngine;

namespace RALREVAN.WB
{
    public class Menu_SellBuilding : Menu_Base
    {
        #region --- LocalSpriteDepth ---

        /// <summary>
        /// Sprite depths local to this menu. The title background, the price icon and the sell icon
        /// use these values by direct cast; other elements get them through
        /// ResolveLocalSpriteDepth.
        /// </summary>
        public enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,

            Scroller_Min = 0,
            Scroller_Max = 12,

            ResourceDisplay_Min = 13,
            ResourceDisplay_Max = 16,

            Icon = 17,
            Text = 18,
            Text_Outline = 19,

            ButtonDecal = 20,
            Button = 21,

            Rectangle_Front = 22,
            Rectangle_Mid = 23,
            Rectangle_Back = 24,
            Background_Title = 25,
            Background = 26,

            COUNT,
            LAST = Background,
        }

        #endregion // LocalSpriteDepth

        #region private members

        /// <summary>
        /// Building being offered for sale. Set by Create and used later by the confirm handler and
        /// the description text.
        /// </summary>
        private BuildingObject m_pBuilding;

        // Info
        private ResourceCollection m_pSellPrice;

        // Assets
        private tk2dSprite m_pSprite_Cost;
        private tk2dSprite m_pSprite_Sell; // "This Will Get You"

        private tk2dSlicedSprite m_pSprite_Title;

        #endregion 

        #region singleton

        /// <summary>
        /// Each construction makes the new object the instance returned by Get.
        /// </summary>
        public Menu_SellBuilding()
        {
            s_instance = this;
        }
        static Menu_SellBuilding()
        {
        }
        public static Menu_SellBuilding Get
        {
            get { return s_instance; }
        }

        private static Menu_SellBuilding s_instance;

        /// <summary>
        /// Clears the singleton only if it still points at this object, so collecting an older
        /// instance never wipes a newer one.
        /// </summary>
        ~Menu_SellBuilding()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        #endregion

        /// <summary>
        /// Maps the shared base-menu depth slots onto this menu's local values, for example Button
        /// to 21 and Background to 26.
        /// </summary>
        public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            switch (eLocalSpriteDepth)
            {
                case Menu_Base.LocalSpriteDepth.Scroller_Min: return 0;
                case Menu_Base.LocalSpriteDepth.Scroller_Max: return 12;

                case Menu_Base.LocalSpriteDepth.ButtonDecal: return 20;
                case Menu_Base.LocalSpriteDepth.Button: return 21;

                case Menu_Base.LocalSpriteDepth.Text: return 18;
                case Menu_Base.LocalSpriteDepth.Text_Outline: return 19;

                case Menu_Base.LocalSpriteDepth.Rectangle_Front: return 22;
                case Menu_Base.LocalSpriteDepth.Rectangle_Mid: return 23;
                case Menu_Base.LocalSpriteDepth.Rectangle_Back: return 24;
                case Menu_Base.LocalSpriteDepth.Background: return 26;
            }

            // Slots with no case here, such as Icon, fall back to 0, the bottom of the scroller
            // range.
            return (int)LocalSpriteDepth.Scroller_Min;
        }

        protected BuildingObject Building
        {
            get { return m_pBuilding; }
        }

        #region creation-related

        /// <summary>
        /// Builds the whole menu for the given building. Must run before the confirm handler, which
        /// relies on the building and price stored here.
        /// </summary>
        public void Create(BuildingObject pBuilding)
        {
            m_pBuilding = pBuilding;

            // The price depends on the building's spec, the transaction it was bought with and its
            // current level.
            m_pSellPrice = m_pBuilding.Spec.GetSellPrice(pBuilding.PurchaseTransaction, m_pBuilding.Level);

            // Runs after the building and price are stored. Destroy releases only sprites and
            // base-menu elements and leaves those two fields in place.
            Destroy();

            JSON_Menus_WB.JSON_SellBuilding pConfig = JSONData.Get.Menus_WB.SellBuilding;

            // Everything created up to the matching PopRenderLayer at the end goes under render
            // layer 9. The push and pop must stay paired.
            MTLTK2D.Get.PushRenderLayer(9);

            Create("Menu Sell Building", 
                SpriteDepths.Get.Menu_SellBuilding_MinDepth, 
                SpriteDepths.Get.Menu_SellBuilding_TouchInterceptor, 
                pConfig.MenuConfig
                );

            // BG {
            m_pSprite_Title = TK2DFactory.Get.CreateSlicedSprite(null, pConfig.Asset_TitleBackground, null, (float)LocalSpriteDepth.Background_Title, PositionParent.transform);
            m_pSprite_Title.SetPositionXY(pConfig.Pos_TitleBackground.V2);
            m_pSprite_Title.SetDimensions(pConfig.Size_TitleBackground.V2);
            m_pSprite_Title.anchor = pConfig.Anchor_TitleBackground;
            // }

            string strDescription;
            RALREVANText.JSON_TextConfig pDescriptionConfig;
            GetDescriptionConfigAndText(out pDescriptionConfig, out strDescription);

            // Text
            SetText("Text_Title", pConfig.TextConfig_Title, pConfig.TextKey_Title.LocalizeKey());

            SetText("Text_Description", pDescriptionConfig, strDescription);

            SetText("Text_Confirm", pConfig.TextConfig_Confirm, pConfig.TextKey_Confirm.LocalizeKey());
            SetText("Text_Cancel", pConfig.TextConfig_Cancel, pConfig.TextKey_Cancel.LocalizeKey());

            // Money Building Costs
            SetText("Amount",
                pConfig.TextConfig_SC,
                m_pSellPrice.GetResourceCountOfOnlyResource().ToString()
                );

            // Buttons {
            CreateButton("Button_Confirm", pConfig.ButtonConfig_Confirm, OnClick_Confirm);
            CreateButton("Button_Cancel", pConfig.ButtonConfig_Cancel, OnClick_Cancel);
            // }

            RALREVANText pAmountText = this.GetText("Amount");

            m_pSprite_Cost = TK2DFactory.Get.CreateSprite(null, ResourceSpecManager.Get.GetAsset(m_pSellPrice.GetOnlyResource(), "Sell Building Price Icon"), (float)LocalSpriteDepth.Icon, PositionParent.transform);

            // Places the resource icon relative to the price text: x moves left by half the text
            // width, then the config offset is added. For example, text at x=100 with width 40
            // gives 80 before the offset.
            Vector2 v2Pos = new Vector2(pAmountText.GetPositionXY().x - (pAmountText.GetWidth() * 0.5F), pAmountText.GetPositionXY().y);
            v2Pos += pConfig.Offset_SC.V2;

            m_pSprite_Cost.SetPositionXY(v2Pos);

            m_pSprite_Sell = TK2DFactory.Get.CreateSprite(null, pConfig.Asset_Sell, (float)LocalSpriteDepth.Icon, PositionParent.transform);
            m_pSprite_Sell.SetPositionXY(pConfig.Pos_SellIcon.V2);

            // Links each label's transform to its button's "Default" animation, so the text
            // animates along with the button.
            GetButton("Button_Confirm").RegisterAnimation("Default", GetText("Text_Confirm").transform);
            GetButton("Button_Cancel").RegisterAnimation("Default", GetText("Text_Cancel").transform);

            // Matches the PushRenderLayer(9) at the start of Create.
            MTLTK2D.Get.PopRenderLayer();
        }

        /// <summary>
        /// Stops tracked coroutines first, then releases this class's three sprites by reference
        /// before the base class frees the shared menu elements.
        /// </summary>
        public override void Destroy()
        {
            StopAllTrackedCoroutines();

            // Assets
            MTLTK2D.SafeDestroy(ref m_pSprite_Cost);
            MTLTK2D.SafeDestroy(ref m_pSprite_Sell);

            MTLTK2D.SafeDestroy(ref m_pSprite_Title);

            base.Destroy();
        }

        #endregion

        #region per-class functionality

        /// <summary>
        /// Clicks on the world do not dismiss this dialog; it closes only through Confirm or
        /// Cancel.
        /// </summary>
        public override bool ShouldCloseWhenWorldClicked()
        {
            return false;
        }

        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);
        }

        #endregion

        #region event handlers

        /// <summary>
        /// Completes the sale.
        /// </summary>
        protected virtual void OnClick_Confirm(tk2dUIItem pItem)
        {
            // Refund pickups are spawned at the building before it is destroyed, because that call
            // takes the building as its location.
            ResourceDooberManager.Get.CreateResourceDoobersAtWorldObject(m_pBuilding, m_pSellPrice, "SellBuildingRefund", true);
            WorldObjectManager.Get.DestroyWorldObject(m_pBuilding);

            Close();
        }

        protected virtual void GetDescriptionConfigAndText(out RALREVANText.JSON_TextConfig pDescriptionConfig, out string strDescription)
        {
            JSON_Menus_WB.JSON_SellBuilding pConfig = JSONData.Get.Menus_WB.SellBuilding;

            pDescriptionConfig = pConfig.TextConfig_Description_Building;
            // Fills the localized template's tokens. For example, a level 3 building turns
            // "<LEVEL>" into "3", and "<NAME>" becomes the spec's display name. Subclasses can
            // override this to supply different text.
            strDescription = pConfig.TextKey_Description_Building.LocalizeKey().Replace("<LEVEL>", m_pBuilding.Level.ToString()).Replace("<NAME>", m_pBuilding.Spec.GetDisplayName());
        }

        private void OnClick_Cancel(tk2dUIItem pItem)
        {
            Close();
        }

        #endregion
    }
}
