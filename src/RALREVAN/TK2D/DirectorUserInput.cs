/*
 * Places an invisible full-screen button that catches touches while a director script has control,
 * and forwards each click to DirectorScriptRunner.Notify_UserInput together with its input type.
 * The type picks the button's sprite depth, and Blocking also disregards touches already active on
 * every view. The button is created on the render layer given to the constructor, and Destroy
 * removes it.
 */
namespace RALREVAN.TK2D
{
    using UnityEngine;

    /// <summary>
    /// Used by the DirectorScriptRunner to provide two different user input behaviors.
    /// 
    /// Blocking:
    ///     Intercepts all user input to allow the Director Script to take over user interaction.
    /// 
    /// Waiting:
    ///     Intercepts all user input, but allows the DirectorScriptRunner to call its "Next()" when the user
    ///     either clicks or presses an action.
    /// </summary>
    public class DirectorUserInput : IDestroyable
    {
        public enum InputType
        {
            Blocking,
            Waiting,
            Hurrying
        }
        
        private Button  m_pButton_TouchInterceptor;        
        /// <summary>
        /// This is passed to the runner on every click so that it can tell which kind of
        /// interceptor was tapped.
        /// </summary>
        private InputType m_eInputType;
        
        public DirectorUserInput(InputType eInputType, int iRenderLayer)
        {
            m_eInputType = eInputType;
            
            int iDepth                              = 0;
            // Each of the three types takes its own depth from SpriteDepths, so interceptors of
            // different types can sit at different depths.
            switch (eInputType)
            {
                case InputType.Blocking:
                    iDepth = SpriteDepths.Get.Director_UserInput_Blocking;
                    // Only Blocking cancels touches that are already in progress on all views at
                    // the moment the interceptor appears.
                    TouchableView.DisregardAllActiveTouchesForAllViews();
                    break;
                case InputType.Waiting:
                    iDepth = SpriteDepths.Get.Director_UserInput_Waiting;
                    break;
                case InputType.Hurrying:
                    iDepth = SpriteDepths.Get.Director_UserInput_Hurrying;
                    break;
            }                               
            
            // The push and the matching pop around creation put the button on iRenderLayer and
            // then restore the previous layer for later widgets.
            MTLTK2D.Get.PushRenderLayer(iRenderLayer);
            
            // Add the blocker button
            m_pButton_TouchInterceptor = StandardWidgets.Get.CreateSlicedButton(string.Empty,
                                                                                iDepth,
                                                                                OnDown,
                                                                                OnClick,
                                                                                MTLTK2D.Get.ParentObject.transform,
                                                                                tk2dBaseSprite.Anchor.UpperLeft,
                                                                                Vector2.zero,
                                                                                JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen_Square.V2,
                                                                                true, 
                                                                                true);
            
            MTLTK2D.Get.PopRenderLayer();
            
            // Alpha zero keeps the interceptor invisible while it still receives clicks, and the
            // click sound is turned off so that taps stay silent.
            m_pButton_TouchInterceptor.SetAlpha(0.0f);            
            m_pButton_TouchInterceptor.DisableAudioClip_OnClick();
            
            // Putting the type in the name tells interceptors apart in the scene hierarchy.
            m_pButton_TouchInterceptor.name = "Director User Input " + m_eInputType;
        }                               
        
        public void Destroy()
        {            
            MTLTK2D.SafeDestroy(ref m_pButton_TouchInterceptor);
        }               
        
        private void OnDown(tk2dUIItem pItem)
        {
        }               
        
        private void OnClick(tk2dUIItem pItem)
        {
            DirectorScriptRunner.Get.Notify_UserInput(m_eInputType);
        }
    }    
}
