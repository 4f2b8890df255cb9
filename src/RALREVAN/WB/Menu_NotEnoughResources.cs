/*
 * Shows a menu listing the resources the player lacks, with a buy button priced in an alternate
 * cost. Create tears down any earlier build, then pushes a render layer and builds the title,
 * description and buy button. It adds either a free-offer cross-out or a close button, then lays
 * out a centred row of icon and count pairs for the missing resources, and pops the layer. A buy
 * tap only sets a flag, which callers poll through WasPurchaseTapped. Destroy releases each
 * created element before the base teardown, and a static accessor exposes the most recently
 * constructed instance.
 */
using System.Collections.Generic;

using RALREVAN.TK2D;

using UnityEngine;

namespace RALREVAN.WB {
    public class Menu_NotEnoughResources : Menu_ScriptedPresentation {
        /// <summary>
        /// Written by the constructor and read through Get.
        /// </summary>
        private static Menu_NotEnoughResources s_instance;

        /// <summary>
        /// The newest instance always replaces the static one, and the finalizer clears it only
        /// when it is still that instance.
        /// </summary>
        public Menu_NotEnoughResources() {
            s_instance = this;
        }
        /// <summary>
        /// Maps the base menu's depth slots to this menu's local depths, matching the numbers in
        /// this class's LocalSpriteDepth enum, except that UNSPECIFIED gives 0 instead of -1. Any
        /// slot not listed also falls through to 0.
        /// </summary>
        public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth) {
            switch (eLocalSpriteDepth) {
                case Menu_Base.LocalSpriteDepth.UNSPECIFIED: return 0;

                case Menu_Base.LocalSpriteDepth.Scroller_Max: return 12;

                case Menu_Base.LocalSpriteDepth.ButtonDecal: return 24;
                case Menu_Base.LocalSpriteDepth.Button: return 25;

                case Menu_Base.LocalSpriteDepth.Text: return 13;
                case Menu_Base.LocalSpriteDepth.Text_Outline: return 14;

                case Menu_Base.LocalSpriteDepth.Rectangle_Front: return 26;
                case Menu_Base.LocalSpriteDepth.Rectangle_Mid: return 27;
                case Menu_Base.LocalSpriteDepth.Rectangle_Back: return 28;
                case Menu_Base.LocalSpriteDepth.Background: return 29;
            }

            return 0;
        }
        public static Menu_NotEnoughResources Get { get { return s_instance; } }
        ~Menu_NotEnoughResources() {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public virtual void Create(string strDescriptionContext, ResourceCollection pResources_Missing, ResourceCollection pResources_AlternateCost, string strSecondaryContext) {
            // Cleared before rebuilding so a tap from an earlier showing is not reported again.
            m_bPurchaseTapped = false;

            // Create can be called on a live menu, so the previous sprites, texts and buttons are
            // released first instead of being left behind.
            Destroy();

            m_pMissingResources = pResources_Missing;
            m_pCost = pResources_AlternateCost;

            m_strSecondaryContext = strSecondaryContext;

            m_pConfig = JSONData.Get.Menus_WB.NotEnoughResources;

            m_iScriptedPresentationRenderLayer = 9;

            MTLTK2D _2D = MTLTK2D.Get;

            // Everything created until PopRenderLayer at the end goes into this layer; the count
            // texts read it back through CurrentRenderLayer.
            _2D.PushRenderLayer(m_iScriptedPresentationRenderLayer);
            Create("Menu Not Enough Resources", SpriteDepths.Get.Menu_NotEnoughResources_MinDepth, SpriteDepths.Get.Menu_NotEnoughResources_TouchInterceptor, m_pConfig.MenuConfig);

            this.SetText("Title", m_pConfig.TextConfig_Title, "Not Enough Resources!");
            // The description text key is looked up by the caller's context string.
            this.SetText("Description", m_pConfig.TextConfig_Description, m_pConfig.TextKeys_Description[strDescriptionContext].LocalizeKey());

            m_pButton_Buy = new UIButtonWithCost(this.PositionParent, (int)LocalSpriteDepth.ButtonWithCost_Min, m_pConfig.ButtonWithCostConfig, pResources_AlternateCost, "Alternate Cost Resource Icon", OnClick_Buy, this);

            // IsNotEnoughFree is a virtual hook, and the base class always answers false.
            m_bIsFree = IsNotEnoughFree(strDescriptionContext);
            if (m_bIsFree) {
                // The cross-out depth is ButtonWithCost_Min plus the buy button's own cost depth,
                // so it shares the layer of the cost display it covers.
                m_pSprite_CrossOut = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Free_CrossOut, (int)LocalSpriteDepth.ButtonWithCost_Min + m_pButton_Buy.GetCostDepth(), this.PositionParent.transform);
                m_pSprite_CrossOut.SetPositionXY(m_pConfig.Pos_Free_Asset.V2);

                this.SetText("Free_To_Buy", m_pConfig.TextConfig_Free, m_pConfig.Free_To_Buy.LocalizeKey());
                this.GetText("Free_To_Buy").SetRotation_Degrees(m_pConfig.Free_Text_Rotation);
            }

            // Free menus get no close button, and they also ignore world clicks and
            // touch-interceptor taps.
            if (!m_bIsFree) {
                m_pButton_Close = TK2DFactory.Get.CreateButton(null, m_pConfig.Asset_Button_Close_Normal, m_pConfig.Asset_Button_Close_Pressed, null, null, (int)LocalSpriteDepth.Button, null, null, null, null, OnClick_Close, this.PositionParent.transform);
                m_pButton_Close.SetPositionXY(m_pConfig.Pos_Button_Close.V2);
                m_pSprite_Close_Overlay = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Close_Overlay, (int)LocalSpriteDepth.ButtonDecal, this.PositionParent.transform);
                m_pSprite_Close_Overlay.SetPositionXY(m_pConfig.Pos_Button_Close.V2);
                // The overlay is tied to the button's "Default" animation so the two move
                // together.
                m_pButton_Close.RegisterAnimation("Default", m_pSprite_Close_Overlay.transform);
            }

            int iNumTypesOfResourcesMissing = pResources_Missing.GetResourceCodes().Count;
            // Centres the row on Pos_MissingResources by starting half of (n-1) spacings back. For
            // example, with 3 resources, centre (0,50) and spacing (100,0), the start is (-100,50)
            // and the icons sit at x = -100, 0 and 100.
            Vector2 v2_PosIcon = m_pConfig.Pos_MissingResources.V2 - ((iNumTypesOfResourcesMissing - 1) * (m_pConfig.Spacing_MissingResources.V2 / 2.0f));

            m_lst_pMissingResourceSprites = new System.Collections.Generic.List<tk2dSprite>();
            m_lst_pMissingResourcesTexts = new System.Collections.Generic.List<RALREVANText>();

            foreach (string strResourceCode in pResources_Missing.GetResourceCodes()) {
                // Each icon's sprite is resolved from its resource code through
                // ResourceSpecManager.
                tk2dSprite pSprite = TK2DFactory.Get.CreateSprite(null, ResourceSpecManager.Get.GetAsset(strResourceCode, "Missing Resource Icon"), (int)LocalSpriteDepth.Text, this.PositionParent.transform);
                pSprite.SetPositionXY(v2_PosIcon + m_pConfig.Offset_MissingResources_Icon.V2);
                pSprite.SetScaleXY(m_pConfig.Scale_MissingResource_Icon.Float);

                // The number shown is how much of that resource is missing, as passed in by the
                // caller.
                long lCount = pResources_Missing.GetResourceCount(strResourceCode);

                RALREVANText pText_Resource = new RALREVANText(m_pConfig.TextConfig_Count, (int)LocalSpriteDepth.Text, this.PositionParent.transform, MTLTK2D.Get.CurrentRenderLayer, lCount.ToString());
                pText_Resource.SetPositionXY(v2_PosIcon + m_pConfig.Offset_MissingResources_Text.V2);

                m_lst_pMissingResourceSprites.Add(pSprite);
                m_lst_pMissingResourcesTexts.Add(pText_Resource);

                // Steps one spacing to the next slot.
                v2_PosIcon += m_pConfig.Spacing_MissingResources.V2;
            }

            _2D.PopRenderLayer();
        }
        /// <summary>
        /// Releases in the order the pieces were built, and base.Destroy runs last.
        /// </summary>
        public override void Destroy() {
            StopAllTrackedCoroutines();

            this.ClearText("Free_To_Buy");

            // Removes any pending "tap again to confirm" text so it does not outlive the menu.
            FloatingTextPresentationManager.Get.DestroyText(JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext);

            MTLTK2D.SafeDestroy<tk2dSprite>(ref m_pSprite_CrossOut);

            MTLTK2D.SafeDestroy(ref m_pButton_Close);
            MTLTK2D.SafeDestroy<tk2dSprite>(ref m_pSprite_Close_Overlay);

            RALREVANEngine.SafeDestroy<UIButtonWithCost>(ref m_pButton_Buy);

            MTLTK2D.SafeDestroyAndClear<tk2dSprite>(m_lst_pMissingResourceSprites);
            RALREVANEngine.SafeDestroyAndClear<RALREVANText>(m_lst_pMissingResourcesTexts);

            base.Destroy();
        }
        /// <summary>
        /// A free menu stays open when the world is clicked.
        /// </summary>
        public override bool ShouldCloseWhenWorldClicked() {
            return !m_bIsFree;
        }

        /// <summary>
        /// Set only by OnClick_Buy after any required confirmation tap; Create resets it.
        /// </summary>
        public bool WasPurchaseTapped() {
            return m_bPurchaseTapped;
        }
        public Vector2 GetDooberTransactionPosition() {
            return m_pConfig.Pos_DooberTransaction.V2;
        }

        /// <summary>
        /// Subclasses override this to make the menu a free offer for given contexts.
        /// </summary>
        public virtual bool IsNotEnoughFree(string strDescriptionContext) {
            return false;
        }
        /// <summary>
        /// Empty in the base class.
        /// </summary>
        public virtual void LogEvent_PurchasedMissingResources() {
            // Override this.
        }

        public override void OnClick_Close(tk2dUIItem pItem) {
            Close();
        }
        /// <summary>
        /// Null checks are needed because the lists and buttons are null before the first Create.
        /// </summary>
        protected override void RefreshAlpha() {
            if (m_pButton_Buy != null) m_pButton_Buy.SetAlpha(Alpha);

            if (m_pButton_Close != null) m_pButton_Close.SetAlpha(this.Alpha);
            if (m_pSprite_Close_Overlay != null) m_pSprite_Close_Overlay.SetAlpha(this.Alpha);

            if (m_lst_pMissingResourceSprites != null) foreach (tk2dSprite pTmp in m_lst_pMissingResourceSprites) pTmp.SetAlpha(this.Alpha);
            if (m_lst_pMissingResourcesTexts != null) foreach (RALREVANText pTmp in m_lst_pMissingResourcesTexts) pTmp.SetAlpha(this.Alpha);

            base.RefreshAlpha();
        }

        /// <summary>
        /// With hard-currency confirmation on, the first tap only shows floating text above the
        /// button and returns, and a later tap sets the purchase flag. With confirmation off, a
        /// single tap sets it.
        /// </summary>
        protected virtual void OnClick_Buy(tk2dUIItem pItem) {
            Button pButton = pItem.GetComponent<Button>();

            if (SettingsManager.Get.HardCurrencyConfirmation && pButton.IsFirstClick()) {
                FloatingTextPresentationManager.Get.PresentText(JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext, JSONData.Get.Tuning_WB.TapAgainToConfirm.TextKey.LocalizeKey(), JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext, pButton.transform.gameObject);
                return;
            }

            m_bPurchaseTapped = true;
        }

        /// <summary>
        /// A free menu swallows taps on the touch interceptor instead of passing them to the base
        /// handling.
        /// </summary>
        protected override void OnClick_TouchInterceptor(tk2dUIItem pItem) {
            if (m_bIsFree) return;

            base.OnClick_TouchInterceptor(pItem);
        }

        private bool m_bPurchaseTapped;

        private System.Collections.Generic.List<tk2dSprite> m_lst_pMissingResourceSprites;
        private System.Collections.Generic.List<RALREVANText> m_lst_pMissingResourcesTexts;

        protected UIButtonWithCost m_pButton_Buy;

        private RALREVAN.TK2D.Button m_pButton_Close;
        private tk2dSprite m_pSprite_Close_Overlay;

        /// <summary>
        /// Exists only while the menu is in its free state.
        /// </summary>
        private tk2dSprite m_pSprite_CrossOut;

        private bool m_bIsFree;

        /// <summary>
        /// Kept for subclasses, which see the missing set and the alternate cost that Create
        /// received.
        /// </summary>
        protected ResourceCollection m_pMissingResources;
        protected ResourceCollection m_pCost;

        protected string m_strSecondaryContext;

        private JSON_Menus_WB.JSON_NotEnoughResources m_pConfig;

        /// <summary>
        /// Layer slots inside this menu. Slots 15 to 23 are reserved for the buy button and its
        /// cost sprites, and COUNT (30) is LAST + 1.
        /// </summary>
        public enum LocalSpriteDepth : int {
            UNSPECIFIED = -1,
            Scroller_Min = 0,
            Scroller_Max = 12,
            Text = 13,
            Text_Outline = 14,
            ButtonWithCost_Min = 15,
            ButtonWithCost_Max = 23,
            ButtonDecal = 24,
            Button = 25,
            Rectangle_Front = 26,
            Rectangle_Mid = 27,
            Rectangle_Back = 28,
            Background = 29,
            COUNT = 30,
            LAST = 29,
        }
    }
}
