using RALREVAN.TK2D;
using System;
using UnityEngine;
using RALREVAN.WB;

namespace RALREVAN.WB
{
    /// <summary>
    /// This is the display for all of the actual stuff that
    /// a user can interact with when viewing or using the timed cargo shipment.
    /// </summary>
    public class View_TimedCargoParcelDetails : IDestroyable
    {
        #region Constructors
        /// <summary>
        /// Builds the detail panel for one parcel: a fill button, an optional ask-for-help button,
        /// the required-resource box and the reward box.
        /// </summary>
        public View_TimedCargoParcelDetails(TimedCargoParcel pParcel, Transform pParentTransform, int iMinDepth, int iParcelIndex, int iNumHelpsRemaining, int iNumHelpsTotal, string strPortContext, string strPositioningContext, int iUserQuantity, Action<int> OnClick_FillParcel, Action<int> OnClick_AskForHelp)
        {
            m_OnClick_FillParcel = OnClick_FillParcel;
            m_OnClick_AskForHelp = OnClick_AskForHelp;
            m_iParcelIndex = iParcelIndex;
            m_strPortContext = strPortContext;

            pConfig = JSONData.Get.Menus_WB.TimedCargoShipmentPort.Contexts[strPositioningContext];

            // All widgets are made on the menu UI layer, and this push is matched by the pop at
            // the end of the constructor.
            MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);
            m_pButton_FillParcel    = TK2DFactory.Get.CreateButton(null, pConfig.AvailableShipment.ParcelDetailsView.Asset_Button_FillParcel_Normal, pConfig.AvailableShipment.ParcelDetailsView.Asset_Button_FillParcel_Pressed, null, null, iMinDepth + (int)LocalSpriteDepth.Buttons, null, null, null, null, this.OnClick_FillParcel, pParentTransform, false);
            m_pButton_FillParcel.SetPositionXY(pConfig.AvailableShipment.ParcelDetailsView.Pos_Button_FillParcel.V2);
            // The ask-for-help button exists only in the home world. Elsewhere it stays null, so
            // DisableHelpButton, EnableHelpButton and RefreshHelpButtonText would then throw.
            if (GameLogic.Get.IsInHomeWorld())
            {
                m_pButton_AskForHelp    = TK2DFactory.Get.CreateButton(null, pConfig.AvailableShipment.ParcelDetailsView.Asset_Button_AskForHelp_Normal, pConfig.AvailableShipment.ParcelDetailsView.Asset_Button_AskForHelp_Pressed, pConfig.AvailableShipment.ParcelDetailsView.TextConfig_Button_AskForHelp, string.Empty, iMinDepth + (int)LocalSpriteDepth.Buttons, null, null, null, null, this.OnClick_AskForHelp, pParentTransform);
                m_pButton_AskForHelp.SetPositionXY(pConfig.AvailableShipment.ParcelDetailsView.Pos_Button_AskForHelp.V2);
                m_pButton_AskForHelp.SetNormalTextColor(Color.black);
                m_pButton_AskForHelp.SetPressedTextColor(Color.black);

                // Once help is requested or no helps remain, the button starts grayed out and
                // cannot be clicked, but its text is still filled in below.
                if (pParcel.HelpTaskID != null || iNumHelpsRemaining == 0)
                {
                    // If already requested or have no more left, then gray out the button.
                    DisableHelpButton();
                }
                // Shows helps used out of the total. For example, 3 remaining of 5 total gives 2
                // used of 5.
                RefreshHelpButtonText(iNumHelpsRemaining, iNumHelpsTotal);
            }

            // Resource Required Parcel Box
            m_pResourceRequiredList = new UIResourceCostList(  new ResourceCollection(pParcel.ResourceCode, pParcel.Quantity),                                                                   // 1st param is the resources to show.
                                                               pConfig.AvailableShipment.ParcelDetailsView.ResourceGrid_RequiredResource,                                                           // 2nd param is the position/size of the grid cell.
                                                               iMinDepth + (int)LocalSpriteDepth.ResourceIcon,                                                                                      // 3rd param is the depth of these sprites.
                                                               ResourceAssetContext.Icon_TimedCargoShipment_ParcelDetails.Replace("<PORT_POSITIONING_CONTEXT>", strPositioningContext),  // 4th param is the dictionary key for this asset.
                                                               pParentTransform,                                                                                                                    // 5th param is the transform that will be the parent of these sprites.
                                                               false,                                                                                                                               // 6th param is whether the value cost text is on top or bottom.
                                                               false,                                                                                                                               // 7th param is whether the callout text is on top or bottom.
                                                               new ResourceCollection(pParcel.ResourceCode, iUserQuantity),                                                                         // 8th param is how many you have of that resource itself, for display in the value cost text panel.
                                                               Color.red);                                                                                                                          // 9th param is the color to make the value cost text if you don't have the resources.

            // Reward Parcel Box
            m_pRewardList = new UIResourceCostList(pParcel.Reward,                                                                                                                              // 1st param is the resources to show.
                                                   pConfig.AvailableShipment.ParcelDetailsView.ResourceGrid_Reward,                                                                             // 2nd param is the position/size of the grid cell.
                                                   iMinDepth + (int)LocalSpriteDepth.Reward,                                                                                                    // 3rd param is the depth of these sprites.
                                                   ResourceAssetContext.Icon_TimedCargoShipment_ParcelRewards.Replace("<PORT_POSITIONING_CONTEXT>", strPositioningContext), // 4th param is the dictionary key for this asset.
                                                   pParentTransform);                                                                                                                           // 5th param is the transform that will be the parent of these sprites.

            MTLTK2D.Get.PopRenderLayer();
        }

        /// <summary>
        /// Depth offsets from the minimum depth: the count text at zero, then resource icons, the
        /// reward, and the buttons on top.
        /// </summary>
        public enum LocalSpriteDepth
        {
            CountText = 0,
            ResourceIcon,
            Reward,
            Buttons,

            COUNT,
            LAST = Buttons
        }
        #endregion

        #region Properties, Inspector
        public int              ParcelIndex         { get { return m_iParcelIndex; } }
        public Button           FillButton          { get { return m_pButton_FillParcel; } }
        private Button                  m_pButton_FillParcel;
        private Button                  m_pButton_AskForHelp;

        private int                     m_iParcelIndex;
        private string                  m_strPortContext;

        private UIResourceCostList      m_pRewardList;
        private UIResourceCostList      m_pResourceRequiredList;

        private JSON_Menus_WB.JSON_TimedCargoShipmentPort.JSON_Config pConfig;

        private Action<int>             m_OnClick_FillParcel;
        private Action<int>             m_OnClick_AskForHelp;
        #endregion

        #region Methods
        /// <summary>
        /// Callers must only call this when the panel was built in the home world, because the help
        /// button is null otherwise.
        /// </summary>
        public void DisableHelpButton()
        {
            // If already requested or have no more left, then gray out the button.
            MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);
            m_pButton_AskForHelp.GetNormalSprite().SwitchToAlternateMaterial();
            m_pButton_AskForHelp.DisableCollider();
            MTLTK2D.Get.PopRenderLayer();
        }

        /// <summary>
        /// This reverses DisableHelpButton by restoring the base material and turning click
        /// handling back on.
        /// </summary>
        public void EnableHelpButton()
        {
            MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);
            m_pButton_AskForHelp.GetNormalSprite().SwitchToBaseMaterial();
            m_pButton_AskForHelp.EnableCollider();
            MTLTK2D.Get.PopRenderLayer();
        }

        /// <summary>
        /// SafeDestroy takes each field by reference, so the ask-for-help button is handled even
        /// when it was never created.
        /// </summary>
        public void Destroy()
        {
            MTLTK2D.SafeDestroy(ref m_pButton_FillParcel);
            MTLTK2D.SafeDestroy(ref m_pButton_AskForHelp);
            RALREVANEngine.SafeDestroy(ref m_pRewardList);
            RALREVANEngine.SafeDestroy(ref m_pResourceRequiredList);
        }

        public void RefreshHelpButtonText(int iNumHelpsRemaining, int iNumHelpsTotal)
        {
            MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);

            // The text key is looked up by port context, and that context must exist in
            // TextKeysByContext. The used count is derived as total minus remaining.
            m_pButton_AskForHelp.SetText(JSONData.Get.Menus_WB.TimedCargoShipmentPort.TextKeysByContext[m_strPortContext].AskForHelp.LocalizeKey().Replace("<NUM_USED>", (iNumHelpsTotal - iNumHelpsRemaining).ToString()).Replace("<NUM_TOTAL>", iNumHelpsTotal.ToString()));

            MTLTK2D.Get.PopRenderLayer();
        }
        #endregion

        #region Events
        /// <summary>
        /// Reports the parcel index to the owner, which decides whether the parcel can actually be
        /// filled.
        /// </summary>
        private void OnClick_FillParcel(tk2dUIItem pItem)
        {
            if (m_OnClick_FillParcel != null)
                m_OnClick_FillParcel(m_iParcelIndex);
        }

        private void OnClick_AskForHelp(tk2dUIItem pItem)
        {
            if (m_OnClick_AskForHelp != null)
                m_OnClick_AskForHelp(m_iParcelIndex);
        }
        #endregion
    }
}
