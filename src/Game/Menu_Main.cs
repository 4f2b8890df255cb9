/*
 * Runs the main menu with its social, world editor and settings buttons. Create clears earlier
 * state, builds the buttons and starts an opening animation that slides them from a shared start
 * point to their configured positions. Close plays the reverse slide and calls the base Close only
 * when it ends. Update adds a tutorial pulse and arrow when the tutorial managers ask for one. It
 * records them under a fixed indicator context that Destroy removes.
 */
using System.Collections;

using UnityEngine;

using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;

namespace Game
{
    public class Menu_Main:RALREVAN.TK2D.Menu_Base
    {
        /// <summary>
        /// Shared key for adding and removing the tutorial indicator; both calls must use the same
        /// value.
        /// </summary>
        private const string                                c_strIndicatorMessageContext = "MainMenuIndicator";

        static private Menu_Main                            s_instance = null;

        private RALREVAN.TK2D.Button                             m_pButton_Social = null;
        private RALREVAN.TK2D.Button                             m_pButton_WorldEditor = null;
        private RALREVAN.TK2D.Button                             m_pButton_Settings = null;

        private JSON_Menus_Game.JSON_Main                   m_pConfig = null;

        /// <summary>
        /// Set once a tutorial cue is shown. It stops Update from adding more cues and tells
        /// Destroy to remove the indicator.
        /// </summary>
        private bool                                        m_bShowingTutorialPresentation = false;

        public Menu_Main()
        {
            s_instance = this;
        }

        public static Menu_Main Get
        {
            get
            {
                return s_instance;
            }
        }

        ~Menu_Main()
        {
            // Clears the static only if it still refers to this instance, so a newer menu stays
            // reachable through Get.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }


        //_____
        //
        //      Creation
        //_____

        public void Create()
        {
            // Calling Destroy first tears down earlier buttons, coroutines and any tutorial
            // indicator, so a second Create does not stack them.
            Destroy();

            m_pConfig                                       = JSONData.Get.Menus_Game.Main;

            Create( "Main Menu", (int)SpriteDepth.Menu_Main_MinDepth, (int)SpriteDepth.Menu_Main_TouchInterceptor, m_pConfig.MenuConfig );

            AudioManager.Get.PlayAudio( AudioClipContext.MainMenu_Open );

            // Only the click handler is supplied; the other callback slots are null.
            m_pButton_Social                   = CreateButton( "Button_Social", m_pConfig.ButtonConfig_Social,
                                                           new System.Action< tk2dUIItem >( OnClick_Social ), null, null, null, null, null, null );

            m_pButton_WorldEditor              = CreateButton( "Button_WorldEditor", m_pConfig.ButtonConfig_WorldEditor,
                                                           new System.Action< tk2dUIItem >( OnClick_WorldEditor ), null, null, null, null, null, null );

            m_pButton_Settings                 = CreateButton( "Button_Settings", m_pConfig.ButtonConfig_Settings,
                                                           new System.Action< tk2dUIItem >( OnClick_Settings ), null, null, null, null, null, null );

            // Opening slide: every button starts at the shared start position.
            RALREVANEngine.Get.StartCoroutine( TrackCoroutine( Handle_Transition( true ), string.Empty ) );
        }

        public override void Update( float fDeltaTime )
        {
            base.Update( fDeltaTime );

            // Checked every frame, but once a cue is shown the flag skips the whole block until
            // Destroy resets it.
            if( Showing == true && m_bShowingTutorialPresentation == false )
            {
                //WorldEditor tutorial

                bool bShowTutorial_WorldEditor                          = TutorialManager.Get.ShouldPulseWorldEditAndShowArrow() == true;
                bool bShowSomeTutorial_WorldEdit                        = bShowTutorial_WorldEditor == true;

                // The cue is added only when both the tutorial manager and the message manager
                // agree.
                if( bShowSomeTutorial_WorldEdit && TutorialMessageManager.Get.ShouldShowTutorialIndicator( c_strIndicatorMessageContext ) == true )
                {
                    TutorialMessageManager.Get.AddTutorialIndicator( c_strIndicatorMessageContext );

                    StartAnimateView( m_pButton_WorldEditor.transform, JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["HUD_Main_Pulse"].AnimationConfig, null );

                    //Arrow
                    CreateAnimatedSprite(
                                                                                JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["Array_WorldEditor_Arrow"].SpriteConfig,
                                                                                JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["Array_WorldEditor_Arrow"].AnimationConfig,
                                                                                17f
                                                                                );

                    m_bShowingTutorialPresentation                      = true;
                }

                //Social tutorial

                bool bShowTutorial_Social                               = TutorialManager.Get.ShouldPulseSocialAndShowArrow() == true;
                bool bShowSomeTutorial_Social                           = bShowTutorial_Social == true;

                // This check runs in the same frame even if the world editor cue was just added.
                // Whether both cues appear depends on the message manager's answer.
                if( bShowSomeTutorial_Social == true && TutorialMessageManager.Get.ShouldShowTutorialIndicator( c_strIndicatorMessageContext ) == true )
                {
                    TutorialMessageManager.Get.AddTutorialIndicator( c_strIndicatorMessageContext );

                    //  Social button.
                    StartAnimateView( m_pButton_Social.transform, JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["HUD_Main_Pulse"].AnimationConfig, null );

                    //Arrow
                    CreateAnimatedSprite(
                                                                            JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["Array_Social_Arrow"].SpriteConfig,
                                                                            JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["Array_Social_Arrow"].AnimationConfig,
                                                                            17f
                                                                            );
                    m_bShowingTutorialPresentation                      = true;
                }
            }
        }

        public override void Destroy()
        {
            // The indicator is removed only if this menu added it.
            if( m_bShowingTutorialPresentation == true )
            {
                m_bShowingTutorialPresentation                      = false;

                TutorialMessageManager.Get.RemoveTutorialIndicator( c_strIndicatorMessageContext );
            }

            // Tracked transitions stop before the base teardown so they no longer move buttons
            // that are being destroyed.
            StopAllTrackedCoroutines();
            base.Destroy();
        }

        public override bool ShouldCloseWhenWorldClicked()
        {
            // Clicking the world closes this menu only when the tutorial manager allows it.
            return TutorialManager.Get.CanCloseArrayMenu();
        }

        public override void Close()
        {
            // The menu does not close at once; the closing slide calls the base Close when it
            // finishes.
            AudioManager.Get.PlayAudio( AudioClipContext.MainMenu_Close );

            RALREVANEngine.Get.StartCoroutine( TrackCoroutine( Handle_Transition( false ), string.Empty ) );
        }


        //_____
        //
        //      Button Callbacks
        //_____
        
        private void OnClick_Social( tk2dUIItem pItem )
        {
            TutorialManager.Get.Notify_ButtonPressed("Social");

            // Starts the closing slide, then opens the social menu in visiting mode while the
            // slide runs.
            Close();
            Menu_Social.Get.Create( Menu_Social.Context.Visiting, null, false );
        }

        private void OnClick_WorldEditor( tk2dUIItem pItem )
        {
            // The menu stays open. The coroutine is tracked by the click handler, so this menu's
            // StopAllTrackedCoroutines leaves it running.
            RALREVANEngine.Get.StartCoroutine( MenuClickHandler.Get.TrackCoroutine( MenuClickHandler.Get.Handle_Click_Main_WorldEditor(), string.Empty ) );
        }

        private void OnClick_Settings( tk2dUIItem pItem )
        {
            Close();
            // Unlike the world editor click, this coroutine is tracked by this menu.
            RALREVANEngine.Get.StartCoroutine( TrackCoroutine( MenuClickHandler.Get.Handle_Click_Settings(), string.Empty ) );
        }
        

        //_____
        //
        //      Transition
        //_____

        private IEnumerator Handle_Transition( bool bOpenAnimation )
        {
            //  Start pos
            Vector2 vStart_Social								= bOpenAnimation == false ? m_pConfig.ButtonConfig_Social.Pos.V2 : m_pConfig.Pos_Button_Start.V2;
            // Opening goes from the shared start to each configured position; closing swaps start
            // and end.
            Vector2 vStart_WorldEditor							= bOpenAnimation == false ? m_pConfig.ButtonConfig_WorldEditor.Pos.V2 : m_pConfig.Pos_Button_Start.V2;
            Vector2 vStart_Settings								= bOpenAnimation == false ? m_pConfig.ButtonConfig_Settings.Pos.V2 : m_pConfig.Pos_Button_Start.V2;

            //  End pos
            Vector2 vEnd_Social								    = bOpenAnimation == false ? m_pConfig.Pos_Button_Start.V2 : m_pConfig.ButtonConfig_Social.Pos.V2;
            Vector2 vEnd_WorldEditor							= bOpenAnimation == false ? m_pConfig.Pos_Button_Start.V2 : m_pConfig.ButtonConfig_WorldEditor.Pos.V2;
            Vector2 vEnd_Settings								= bOpenAnimation == false ? m_pConfig.Pos_Button_Start.V2 : m_pConfig.ButtonConfig_Settings.Pos.V2;

            // Progress runs from 0 to 1 over the configured transition time, advanced by the
            // engine's delta time.
            Progressor_0to1 pProg = new Progressor_0to1(m_pConfig.Time_Transition);

            // The do-while places the buttons at least once, even when the transition time is
            // zero.
            do
            {
                pProg.Update(RALREVANEngine.Get.DeltaTime);

                m_pButton_Social.SetPositionXY(RALREVAN.Util.Math.GetInterpolatedVectorPosition(vStart_Social, vEnd_Social, pProg.Progress, true));
                m_pButton_WorldEditor.SetPositionXY(RALREVAN.Util.Math.GetInterpolatedVectorPosition(vStart_WorldEditor, vEnd_WorldEditor, pProg.Progress, true));
                m_pButton_Settings.SetPositionXY(RALREVAN.Util.Math.GetInterpolatedVectorPosition(vStart_Settings, vEnd_Settings, pProg.Progress, true));

                yield return CoroutineCaches.NextFrame;
            }
            while (!pProg.Finished);

            if (bOpenAnimation == false)
            {
                // Reached only after the buttons have slid back to the start position.
                base.Close(); //only if this is a closing animation
            }
        }
    }
}
