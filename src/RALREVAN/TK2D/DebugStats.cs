/*
 * Shows an on-screen frames-per-second readout that can be toggled on and off. ShowFPS creates a
 * shared parent object the first time, then a text item at the configured depth, alignment and
 * position. HideFPS destroys only the text. While the text exists, each Update re-reads FPSTracker
 * and sets the text's color and value. Initialize should run before ShowFPS so the text gets the
 * intended depth.
 */
using System;

#region MTLTK2D
using UnityEngine;
using TMPro;
#endregion //MTLTK2D

namespace RALREVAN.TK2D
{
    public sealed class DebugStats : GameComponent
    {
        #region Public_Member_Functions - STANDARD HEADER

        public DebugStats()
        {
            s_instance = this;
        }
        ~DebugStats()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion //Public_Member_Functions


        #region Public_Member_Properties - STANDARD HEADER

        public static DebugStats Get
        {
            get { return s_instance; }
        }
        #endregion //Public_Member_Properties


        #region Public_Methods
        public void Initialize(Int32 iStatDepth)
        {
            m_iStatDepth = iStatDepth;
        }
        public void ShowFPS()
        {
            // The parent is created once and kept, since HideFPS destroys only the text and a
            // later ShowFPS reuses it.
            if (m_pGameObject_Parent == null)
                m_pGameObject_Parent = MTLTK2D.Get.CreateEmptyGameObject("Debugging");

            // ToggleFPS only calls this when no text exists.
            m_pText_FPS = new RALREVANText(JSONData.Get.AssetMap_TK2D.TextConfig_DebugText,
                                 m_iStatDepth,
                                 m_pGameObject_Parent.transform,
                                 MTLTK2D.Get.CurrentRenderLayer);

            m_pText_FPS.SetAlignment(TextAlignmentOptions.TopLeft);
            m_pText_FPS.SetPositionXY(JSONData.Get.ScreenPositions_TK2D.Debugging.Pos_FPS_Text.V2);
        }
        public void HideFPS()
        {
            RALREVANEngine.SafeDestroy(ref m_pText_FPS);
        }
        public void ToggleFPS()
        {
            if (m_pText_FPS != null)
                HideFPS();
            else
                ShowFPS();
        }
        #endregion //Public_Methods


        #region GameComponent
        public override void Update(float fDeltaTime)
        {
            RefreshFPS();
        }
        #endregion //GameComponent

        #region Private_Methods
        private void RefreshFPS()
        {
            if (m_pText_FPS != null)
            {
                // Below 10 FPS is red, 10 up to but not including 30 is yellow, and 30 or more is
                // green. For example, 29.9 shows yellow and 30.0 shows green.
                if (FPSTracker.Get.CurrentFPS < 10)
                    m_pText_FPS.SetColor(Color.red);
                else if (FPSTracker.Get.CurrentFPS < 30)
                    m_pText_FPS.SetColor(Color.yellow);
                else
                    m_pText_FPS.SetColor(Color.green);

                // Two decimal places, for example "59.94 FPS".
                m_pText_FPS.SetText(string.Format("{0:F2} FPS", FPSTracker.Get.CurrentFPS));
            }
        }
        #endregion //Private_Methods

        private static DebugStats s_instance;
        private RALREVANText m_pText_FPS;
        private GameObject m_pGameObject_Parent;
        private Int32 m_iStatDepth;
    }
}
