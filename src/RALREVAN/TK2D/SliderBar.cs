/*
 * Combines a ProgressBar with a visible slider sprite and an invisible draggable button over the
 * bar, turning horizontal drags into a progress value from 0 to 1. The owner must call Update each
 * frame: while the button is dragged, it maps the drag's x between cached screen-space bounds,
 * updates the bar, moves the slider to the bar's end and reports the value through the callback.
 * Press and release events only swap the slider between its normal and pressed assets.
 */
using System;
using RALREVAN.Util;
using UnityEngine;

namespace RALREVAN.TK2D
{
    public class SliderBar : IDestroyable
    {
        #region Inits
        /// <summary>
        /// vParentScreenPosition must be the parent's screen position, because it is added to local
        /// offsets to form bounds that are compared with drag positions; those bounds are fixed
        /// here. The slider sprite's depth is a literal 1, not derived from iDepth_Min.
        /// </summary>
        public SliderBar(float f0to1_Progress, del_HandleSliderMove func_HandleSliderMove, ConfigData pConfig,
            ProgressBar.Orientation eOrientation, int iDepth_Min, GameObject pParent, Vector2 vParentScreenPosition)
        {
            // set collback and data 
            m_func_HandleSliderMove = func_HandleSliderMove;
            m_pConfig = pConfig;
            m_eOrientation = eOrientation;

            // create root
            m_pParent = MTLTK2D.Get.CreateEmptyGameObject("Slider Bar", pParent);
            m_pParent.transform.SetPositionXY(0f, 0f);

            // create the progress bar
            m_pProgressBar = new ProgressBar(m_pParent, pConfig.ProgressBarConfig, iDepth_Min + (int) LocalSpriteDepth.ProgressBar_Min, m_eOrientation, f0to1_Progress);

            // slider
            m_pSlider = TK2DFactory.Get.CreateSprite(null, pConfig.Asset_Slider_Normal, 1f, m_pParent.transform);

            // touch slider - draggable
            Vector2 vTouchSlider_CenterOfVBarRelativeToParentOfVBar = (m_pProgressBar.GetPositionXY() + m_pConfig.ProgressBarConfig.Offset_Bar.V2 + m_pConfig.Offset_TouchSlider.V2);
            // The touch area is placed from the combined bar and touch offsets and sized as the
            // bar plus ExtraSize_TouchSlider, so it can cover more than the visible bar.
            Vector2 vTouchSlider_Size = m_pConfig.ProgressBarConfig.Size_Bar.V2 + m_pConfig.ExtraSize_TouchSlider.V2;

            m_pTouch_Slider = TK2DFactory.Get.CreateSlicedButtonWithDynamicDraggableSlicedSprite(null,
                JSONData.Get.AssetMap_TK2D.Shared.SlicedButton_Normal, JSONData.Get.AssetMap_TK2D.Shared.SlicedButton_Pressed, JSONData.Get.AssetMap_TK2D.Shared.SlicedButton_Normal, JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons,
                m_pConfig.ProgressBarConfig.Anchor_Bar, 0f, 
                JSONData.Get.AssetMap_TK2D.Shared.SlicedButton_Normal, JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons,
                m_pConfig.ProgressBarConfig.Anchor_Bar, vTouchSlider_Size, m_pParent.transform.GetGlobalDepth(), Vector2.zero, null, null, 0f, 
                OnDown_Slider, null, null, OnDrag_Slider, null, OnUp_Slider, null, m_pParent.transform, true);
            m_pTouch_Slider.SetPositionXY(vTouchSlider_CenterOfVBarRelativeToParentOfVBar);
            m_pTouch_Slider.SetDimensions(vTouchSlider_Size);
            m_pTouch_Slider.SetAlpha(0f);       // cant be seen, but still works

            // Bounds are cached only for Right; e.g. parent at x 100, progress bar at 0, bar
            // offset 20 and bar width 200 give min 120 and max 320.
            if (m_eOrientation == ProgressBar.Orientation.Right)
            {
                // need the pixel position for moving it
                m_fSlider_Min = vParentScreenPosition.x + m_pProgressBar.GetBarPositionXY().x + m_pProgressBar.GetPositionXY().x;
                m_fSlider_Max = m_fSlider_Min + m_pConfig.ProgressBarConfig.Size_Bar.V2.x;
            }

            // position it properly
            SetSliderPosition();
        }
        #endregion // Inits

        #region IDestroyable
        public void Destroy()
        {
            RALREVANEngine.SafeDestroy(ref m_pProgressBar);
            MTLTK2D.SafeDestroy(ref m_pSlider);
            MTLTK2D.SafeDestroy(ref m_pTouch_Slider);
        }
        #endregion // IDestroyable

        #region Interface
        public void Update(float fDeltaTime)
        {
            if (m_pTouch_Slider != null && m_pTouch_Slider.IsDragging)
            {
                // get drag position
                Vector2 vDragPosition = m_pTouch_Slider.DragPosition;

                float fProgress = 0f;

                // grab x position from there - now we refer to this pos as currentX
                if (m_eOrientation == ProgressBar.Orientation.Right)
                {
                    if (vDragPosition.x < m_fSlider_Min)
                        fProgress = 0f;
                    else if (vDragPosition.x > m_fSlider_Max)
                        fProgress = 1f;
                    else
                    {
                        // Linear map: with bounds 120 and 320, a drag at x 270 gives (270-120)/200
                        // = 0.75, while positions outside the bounds pin to 0 or 1.
                        fProgress = (vDragPosition.x - m_fSlider_Min) / (m_fSlider_Max - m_fSlider_Min);    
                    }
                }

                // do the calc vs. mix n max its center
                fProgress = Mathf.Clamp(fProgress, 0f, 1f);

                // set
                if (!Mathf.Approximately(m_pProgressBar.Progress, fProgress))
                {
                    // Values within float tolerance of the current progress are ignored, so the
                    // slider moves and the callback fires only on a real change; the delegate is
                    // called without a null check, so it must be set.
                    m_pProgressBar.SetProgress(fProgress);

                    // move slider too
                    SetSliderPosition();

                    // dont forget the callback
                    m_func_HandleSliderMove(fProgress);
                }
            }
        }
        #endregion // Interface

        #region Events
        private void OnDown_Slider(tk2dUIItem pItem)
        {
            m_pSlider.SafeSetSprite(m_pConfig.Asset_Slider_Pressed);
        }

        private void OnUp_Slider(tk2dUIItem pItem)
        {
            m_pSlider.SafeSetSprite(m_pConfig.Asset_Slider_Normal);
        }

        private void OnDrag_Slider(tk2dUIItem pItem)
        {
            // Hides the button's drag sprite on every drag event, leaving only the slider sprite
            // visible.
            m_pTouch_Slider.GetDynamicDraggableSprite().SetAlpha(0f);
        }
        #endregion // Events

        #region Private
        private void SetSliderPosition()
        {
            // For Right the slider sits at the bar's start plus its current filled width, so at
            // 0.5 on a 200-wide bar it is 100 past the start; other orientations leave it at the
            // start.
            Vector2 vPos = m_pProgressBar.GetPositionXY();
            vPos += m_pProgressBar.GetBarPositionXY();

            if (m_eOrientation == ProgressBar.Orientation.Right)
            {
                vPos += new Vector2(m_pProgressBar.GetCurrentBarSize().x, 0f);
            }

            m_pSlider.SetPositionXY(vPos);
        }
        #endregion // Private

        #region Enums
        public delegate void del_HandleSliderMove(float f0to1_Progress);
        /// <summary>
        /// TouchSlider 0, Slider 1, ProgressBar_Min 2 up to ProgressBar_Max 7, COUNT 8; only
        /// ProgressBar_Min is added to iDepth_Min, giving the progress bar its base depth.
        /// </summary>
        public enum LocalSpriteDepth { TouchSlider, Slider, ProgressBar_Min, ProgressBar_Max = 7, COUNT = ProgressBar_Max + 1, LAST = ProgressBar_Max };
        #endregion // Enums

        #region Structures
        public class ConfigData : JSON_BaseSimple
        {
            public ConfigData() 
            { }
            public ConfigData(bool callBasePost) : base (callBasePost) 
            { }

            #region JSON_BaseSimple - impl
            /// <summary>
            /// Each field is read from the JSON key of the same name; the nested bar config gets
            /// the inherited post-read flag, while both vectors are built with false.
            /// </summary>
            public override void Deserialize(SimpleJSON.JSONNode pNode)
            {
                ProgressBarConfig = new ProgressBar.ConfigData(m_callBasePostReadOrganize);
                ProgressBarConfig.Deserialize(pNode["ProgressBarConfig"]);
                Offset_TouchSlider = new ScreenVector2(false);
                Offset_TouchSlider.Deserialize(pNode["Offset_TouchSlider"]);
                ExtraSize_TouchSlider = new ScreenVector2(false);
                ExtraSize_TouchSlider.Deserialize(pNode["ExtraSize_TouchSlider"]);
                Asset_Slider_Normal = (string) pNode["Asset_Slider_Normal"];
                Asset_Slider_Pressed = (string) pNode["Asset_Slider_Pressed"];
            }
            #endregion // JSON_BaseSimple - impl

            // data
            public ProgressBar.ConfigData ProgressBarConfig;
            public ScreenVector2 Offset_TouchSlider;
            public ScreenVector2 ExtraSize_TouchSlider;
            public string Asset_Slider_Normal;
            public string Asset_Slider_Pressed;
        }
        #endregion // Structures

        #region Datamembers
        // config
        private ConfigData m_pConfig;
        private ProgressBar.Orientation m_eOrientation;

        // callback
        del_HandleSliderMove m_func_HandleSliderMove;

        // objects
        private GameObject m_pParent;
        private ProgressBar m_pProgressBar;
        private tk2dSprite m_pSlider;
        private Button m_pTouch_Slider;

        // cached min and max
        private float m_fSlider_Min;
        private float m_fSlider_Max;
        #endregion // Datamembers
    }
}
