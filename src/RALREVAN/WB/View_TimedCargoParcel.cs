/*
 * Draws one parcel slot of a timed cargo shipment port as a clickable button. The slot shows
 * either a resource icon, the required quantity and an optional help label, or a single Filled
 * label. The constructor stores its inputs, places the button on a grid from GetPosition, and
 * calls Refresh to build the widgets that depend on state. Refresh can run again whenever the
 * parcel changes, and Destroy tears down whatever exists. Widgets are built between a push and a
 * pop of render layer 9, and a click reports the parcel index to the caller's callback.
 */
using RALREVAN.TK2D;
using System;
using UnityEngine;
using RALREVAN.WB;

namespace RALREVAN.WB
{
    public class View_TimedCargoParcel : IDestroyable
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public View_TimedCargoParcel(TimedCargoParcel pParcel, Transform pParentTransform, int iMinDepth, int iParcelIndex, string strPositioningContext, Action<int> OnClick)
        {
            // Pushed before any widget is built, so the button and everything Refresh creates land
            // on this layer. Refresh pushes the layer too, because it is also called on its own.
            MTLTK2D.Get.PushRenderLayer(MENU_UI_RENDER_LAYER);

            m_pParcel = pParcel;
            m_strPositioningContext = strPositioningContext;
            m_iMinDepth = iMinDepth;
            m_pParentTransform = pParentTransform;
            m_iParcelIndex = iParcelIndex;
            m_OnClick = OnClick;

            // All positions, sizes and text styles come from the config entry for the positioning
            // context.
            JSON_Menus_WB.JSON_TimedCargoShipmentPort.JSON_Config pConfig = JSONData.Get.Menus_WB.TimedCargoShipmentPort.Contexts[m_strPositioningContext];

            Vector2 vPos = GetPosition(pConfig, m_iParcelIndex);
            // The button gets no art or text here. It sits at Button depth, above the icon and
            // text, centred on the parcel position.
            m_pButton = StandardWidgets.Get.CreateSlicedButton(null, m_iMinDepth + (int)LocalSpriteDepth.Button, null, this.OnClick, m_pParentTransform, tk2dBaseSprite.Anchor.MiddleCenter, vPos, pConfig.AvailableShipment.ParcelView.Size_Button.V2, true);

            Refresh();
            MTLTK2D.Get.PopRenderLayer();
        }
        #endregion

        #region Properties, Inspector
        /// <summary>
        /// Offsets added to m_iMinDepth: Text is 0, ResourceIcon 1 and Button 2. COUNT is 3, the
        /// number of depth slots this view uses, and LAST names the highest.
        /// </summary>
        public enum LocalSpriteDepth
        {
            Text = 0,
            ResourceIcon,
            Button,

            COUNT,
            LAST = Button
        }

        private const int                   MENU_UI_RENDER_LAYER = 9;

        private Transform                   m_pParentTransform;

        private Button                      m_pButton;
        private tk2dSprite                  m_pSprite_ResourceIcon;
        // This is the amount of a resource that the port needs.
        private RALREVANText                     m_pText_Quantity;
        // This is the label when a port has finished collecting resources for a certain parcel.
        private RALREVANText                     m_pText_Filled;
        private RALREVANText                     m_pText_HelpRequested;

        /// <summary>
        /// Index of this parcel in the port. It fixes the grid slot and is the value handed to
        /// m_OnClick.
        /// </summary>
        private int                         m_iParcelIndex;
        private Action<int>                m_OnClick;

        private TimedCargoParcel            m_pParcel;
        private string                      m_strPositioningContext;
        private int                         m_iMinDepth;
        #endregion

        #region Public
        public void Refresh()
        {
            MTLTK2D.Get.PushRenderLayer(MENU_UI_RENDER_LAYER);
            JSON_Menus_WB.JSON_TimedCargoShipmentPort.JSON_Config pConfig = JSONData.Get.Menus_WB.TimedCargoShipmentPort.Contexts[m_strPositioningContext];

            Vector2 vPos = GetPosition(pConfig, m_iParcelIndex);

            ////// Switch behaviors based on parcel filledness.
            if (m_pParcel.Filled)
            {
                // A filled parcel shows only the Filled label, so the icon, quantity and help
                // label are removed.
                MTLTK2D.SafeDestroy(ref m_pSprite_ResourceIcon);
                RALREVANEngine.SafeDestroy(ref m_pText_Quantity);
                RALREVANEngine.SafeDestroy(ref m_pText_HelpRequested);

                // Created once, so repeated Refresh calls on a filled parcel keep the existing
                // label.
                if (m_pText_Filled == null)
                {
                    m_pText_Filled = new RALREVANText(pConfig.AvailableShipment.ParcelView.TextConfig_FilledText, m_iMinDepth + (int)LocalSpriteDepth.Text, m_pParentTransform, MTLTK2D.Get.CurrentRenderLayer, "Filled");
                    m_pText_Filled.SetPositionXY(vPos + pConfig.AvailableShipment.ParcelView.Offset_FilledText.V2);
                }

                // Gray colour and a disabled collider leave the filled slot visible but
                // unclickable.
                m_pButton.SetColor(Color.gray);
                m_pButton.DisableCollider();
            }
            else
            {
                // The icon and quantity text are created only when missing, so the quantity shown
                // is the value read when the text was made.
                if (m_pSprite_ResourceIcon == null)
                {
                    // The asset key is built by putting the positioning context into the
                    // placeholder, so each context can have its own icon.
                    m_pSprite_ResourceIcon = TK2DFactory.Get.CreateSprite(null, ResourceSpecManager.Get.GetAsset(m_pParcel.ResourceCode, "Timed Cargo Shipment Parcel Icon (<PORT_POSITIONING_CONTEXT>)".Replace("<PORT_POSITIONING_CONTEXT>", m_strPositioningContext)), (float)(m_iMinDepth + (int)LocalSpriteDepth.ResourceIcon), m_pParentTransform);
                    m_pSprite_ResourceIcon.SetPositionXY(vPos);
                }

                if (m_pText_Quantity == null)
                {
                    m_pText_Quantity = new RALREVANText(pConfig.AvailableShipment.ParcelView.TextConfig_QuantityText, m_iMinDepth + (int)LocalSpriteDepth.Text, m_pParentTransform, MTLTK2D.Get.CurrentRenderLayer, m_pParcel.Quantity.ToString());
                    m_pText_Quantity.SetPositionXY(vPos + pConfig.AvailableShipment.ParcelView.Offset_QuantityText.V2);
                }

                // The help label follows HelpTaskID: it is shown while the ID is set and removed
                // once it is null.
                if (m_pParcel.HelpTaskID != null)
                {
                    if (m_pText_HelpRequested == null)
                    {
                        m_pText_HelpRequested = new RALREVANText(pConfig.AvailableShipment.ParcelView.TextConfig_HelpRequestedText, m_iMinDepth + (int)LocalSpriteDepth.Text, m_pParentTransform, MTLTK2D.Get.CurrentRenderLayer, "Help!");
                        m_pText_HelpRequested.SetPositionXY(vPos + pConfig.AvailableShipment.ParcelView.Offset_HelpRequestedText.V2);
                    }
                }
                else
                {
                    RALREVANEngine.SafeDestroy(ref m_pText_HelpRequested);
                }

            }
            MTLTK2D.Get.PopRenderLayer();
        }

        public void Destroy()
        {
            // Destroy releases every widget field, including any that Refresh has already removed.
            MTLTK2D.SafeDestroy(ref m_pButton);
            MTLTK2D.SafeDestroy(ref m_pSprite_ResourceIcon);
            RALREVANEngine.SafeDestroy(ref m_pText_Quantity);
            RALREVANEngine.SafeDestroy(ref m_pText_Filled);
            RALREVANEngine.SafeDestroy(ref m_pText_HelpRequested);
        }
        #endregion

        #region Static
        /// <summary>
        /// Gets the position of the parcel at <paramref name="iParcelIndex"/>.
        /// </summary>
        /// <returns>The position.</returns>
        public static Vector2 GetPosition(JSON_Menus_WB.JSON_TimedCargoShipmentPort.JSON_Config pConfig, int iParcelIndex)
        {
            // Slots fill row by row: column = index % MaxInRow and row = index / MaxInRow. Example
            // with MaxInRow 3 and integer division: index 4 gives column 1, row 1, so the position
            // is the first parcel plus one x step and one y step.
            Vector2 vPos = pConfig.AvailableShipment.ParcelView.Pos_First_Parcel.V2;
            vPos.x += (pConfig.AvailableShipment.ParcelView.Step_Parcels.V2.x) * (iParcelIndex % pConfig.AvailableShipment.ParcelView.MaxInRow);
            vPos.y += (pConfig.AvailableShipment.ParcelView.Step_Parcels.V2.y) * (iParcelIndex / pConfig.AvailableShipment.ParcelView.MaxInRow);
            
            return vPos;
        }
        #endregion

        #region Events
        private void OnClick(tk2dUIItem pItem)
        {
            // A null callback makes the click do nothing.
            if (m_OnClick != null)
                m_OnClick(m_iParcelIndex);
        }
        #endregion
    }
}
