/*
 * Builds and runs the loading screen. Create reads the splash config from Resources, then sets up
 * a black full-screen backdrop, a splash image and title loaded from an asset bundle, a
 * "Connecting" text and a progress bar, and starts the loading music. Update advances a lagged
 * 0-to-1 value each frame and draws it on the bar. Handle_TransitionOut fades out the splash
 * layer, then the black backdrop, then waits on HandleClose. HandleClose lets the bar finish
 * filling before Destroy frees sprites, textures and the manually loaded atlas. The static Get
 * returns the most recently constructed instance.
 */
using System;
using System.Collections;

using UnityEngine;

using SimpleJSON;

using AssetBundles;

using RALREVAN;
using RALREVAN.Util;
using RALREVAN.TK2D;

using RALREVAN.WB;
using AudioClipContexts = RALREVAN.WB.AudioClipContexts;
using JSON = SimpleJSON.JSON;
using Screen = UnityEngine.Screen;

namespace Game
{
    public class Menu_Loading:RALREVAN.TK2D.Menu_Base
    {
        /// <summary>
        /// Set by every constructor. The finalizer clears it with an atomic compare, only if it
        /// still points at that instance, so a newer instance is never cleared.
        /// </summary>
        static private Menu_Loading s_instance = null;

        private GameObject 			        m_pGO_BlackBackground = null;
        private tk2dSpriteFromTexture 		m_pBlackBackgroundSprite = null;

        private GameObject 			        m_pGO_SplashImage = null;
        private tk2dSpriteFromTexture 		m_pSplashImageSprite = null;

        private GameObject 			        m_pTitleImage = null;
        private tk2dSpriteFromTexture 		m_pTitleSprite = null;

        private GameObject                  m_pGO_ProgressBar = null;
        private ProgressBar                 m_pProgressBar = null;

        /// <summary>
        /// Parsed splash config. It is kept after Create because the transition reads its fade
        /// times later.
        /// </summary>
        private JSONNode                    m_jsonConfigNode = null;

        private RALREVANText                     m_pConnectingText = null;

        /// <summary>
        /// Name returned by the manual atlas load. A non-null value means Destroy must unload that
        /// atlas.
        /// </summary>
        private string                      m_strAtlasName = null;

        /// <summary>
        /// Lower bound for the drawn fill, so the bar shows some fill even while the lagged value
        /// is still near 0.
        /// </summary>
        private float                       m_fProgressBarMinimumRatio = 0f;

        /// <summary>
        /// Animated fill that runs from 0 to 1. It is created in CreateProgressBar and dropped in
        /// Destroy.
        /// </summary>
        private LaggedFloat                 m_lf0to1Progress = null;
        /// <summary>
        /// Used for the initial fill, while the finish-up time below is used by HandleClose.
        /// </summary>
        private float                       m_fProgressCatchUpTime = 0f;
        private float                       m_fProgressFinishUpTime = 0f;

        public Menu_Loading()
        {
            s_instance = this;
        }

        public static Menu_Loading Get
        {
            get
            {
                return s_instance;
            }
        }

        ~Menu_Loading()
        {
            System.Threading.Interlocked.CompareExchange( ref s_instance, null, this );
        }


        //_____
        //
        //      Creation
        //_____

        public void Create()
        {
            // The guard stops a repeat call made while the screen is showing from building a
            // second set of objects.
            if ( !Showing )
            {
                Create( "Menu Loading", 1226, 1247,  JSONData.Get.Menus_Game.Connecting.MenuConfig );

                // The backdrop is built before the config is parsed because it needs only the
                // WhitePixel resource.
                CreateBlackBackground();

                TextAsset pConfigSplash = Resources.Load( "SplashScreens/SplashScreensConfig" ) as TextAsset;

                m_jsonConfigNode = JSON.Parse( pConfigSplash.text );

                JSONArray jsonArray = m_jsonConfigNode[ "SplashScreens" ].AsArray;
                // Only the last entry of SplashScreens is shown, so the array must not be empty.
                string strTexture = ( string )jsonArray[ jsonArray.Count - 1 ];

                string strSplashAssetBundle                 = m_jsonConfigNode.GetObject<ScreenString>( "SplashAssetBundle" ).String;

                m_pGO_SplashImage = CreateSplashImage( strTexture, 1324f, 1.0f, strSplashAssetBundle );

                m_pTitleImage = new GameObject();
                    m_pTitleImage.transform.position = new Vector3( 0.0f, 0.0f, 1307f );
                    m_pTitleImage.transform.parent = PositionParent.transform;
                    m_pTitleImage.transform.SetPositionXY( 0, 0 );
                    m_pTitleImage.transform.SetScaleXY( 1, 1 );

                JSONNode jsonNode_Title_Texture = m_jsonConfigNode[ "TitleSprite" ];

                m_pTitleImage.layer = 10;
                m_pTitleImage.name = "Title Image";

                m_pTitleSprite = m_pTitleImage.AddComponent< tk2dSpriteFromTexture >();
                m_pTitleSprite.spriteCollectionSize.pixelsPerMeter = 1.0f;
                // Texture names get the target resolution appended. For example, asset "Title"
                // with a 1024x768 target loads "Title_1024x768" from the splash bundle.
                string strTitleTextureName = ( string )jsonNode_Title_Texture[ "Asset" ] + string.Format( "_{0}x{1}", MTLTK2D.Get.TargetWidth, MTLTK2D.Get.TargetHeight );
                Texture2D pTitleTexture = AssetBundleManager.LoadAsset( strSplashAssetBundle, strTitleTextureName ) as Texture2D;
                m_pTitleSprite.Create( m_pTitleSprite.spriteCollectionSize, pTitleTexture, tk2dBaseSprite.Anchor.LowerLeft );
                m_pTitleSprite.GetSprite().color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );

                ScreenVector2 pVectorPosition           = new ScreenVector2(false);
                pVectorPosition.Deserialize( jsonNode_Title_Texture["ScreenPosition"] );
                Vector2 vAdjustedScreen                 = pVectorPosition.V2;
                // The title is anchored LowerLeft, so its height is added to the configured y. For
                // example, y 600 with a 120-high sprite places the anchor at 720.
                vAdjustedScreen.y                      += m_pTitleSprite.GetHeight();    //uses top left as prefernce, adjusted here
                m_pTitleSprite.SetPositionXY( vAdjustedScreen );

                // All three values must be read before CreateProgressBar, which starts the fill
                // with the catch-up time; later updates also clamp by the minimum ratio.
                m_fProgressCatchUpTime                  = m_jsonConfigNode[ "ProgressBarLaggedCatchUpTime" ].AsFloat;
                m_fProgressFinishUpTime                 = m_jsonConfigNode[ "ProgressBarLaggedFinishUpTime" ].AsFloat;
                m_fProgressBarMinimumRatio              = m_jsonConfigNode[ "ProgressBarMinimumRatio" ].AsFloat;

                CreateProgressBar();

                AudioManager.Get.PlayLoopedAudio_FadeIn( AudioClipContext.LoadingScreen, JSONData.Get.Tuning_WB.Audio.FadeInTime_LoadingMusic );

                // If world music is still playing it fades out while the loading music fades in.
                if (AudioManager.Get.IsLoopedAudioPlaying(AudioClipContexts.Get.WorldMusic))
                {
                    AudioManager.Get.StopLoopedAudio_FadeOut( AudioClipContexts.Get.WorldMusic, JSONData.Get.Tuning_WB.Audio.FadeOutTime_WorldMusic_Loading );
                }
            }
        }


        //_____
        //
        //      Overrides
        //_____

        public override void Destroy()
        {
            // Coroutines are stopped first so a running transition cannot touch sprites after they
            // are destroyed below.
            StopAllTrackedCoroutines();

            base.Destroy();

            if ( m_pSplashImageSprite != null )
            {
                // Each texture is unloaded before SafeDestroy, while the sprite reference can
                // still reach it.
                Resources.UnloadAsset( m_pSplashImageSprite.texture );
                MTLTK2D.SafeDestroy( ref m_pSplashImageSprite );
            }

            if ( m_pTitleSprite != null )
            {
                Resources.UnloadAsset( m_pTitleSprite.texture );
                MTLTK2D.SafeDestroy( ref m_pTitleSprite );
            }
            
            RALREVANEngine.SafeDestroy( ref m_pGO_SplashImage );
            RALREVANEngine.SafeDestroy( ref m_pGO_BlackBackground );
            RALREVANEngine.SafeDestroy( ref m_pTitleImage );
            RALREVANEngine.SafeDestroy( ref m_pGO_ProgressBar );
            RALREVANEngine.SafeDestroy( ref m_pProgressBar );

            // Dropping the lagged value stops UpdateProgressBar from advancing it any further.
            m_lf0to1Progress = null;

            if ( m_strAtlasName != null )
            {
                MTLTK2D.Get.UnloadSpriteCollectionFromResources( m_strAtlasName );
                m_strAtlasName = null;
            }
        }

        public override void Update( float fDeltaTime )
        {
            base.Update( fDeltaTime );

            UpdateProgressBar();
        }


        //_____
        //
        //      Transition
        //_____

        public IEnumerator Handle_TransitionOut()
        {
            GameLogic.Get.CanShowPromptForUpdate = true;

            m_pSplashImageSprite.SetAlpha( 1.0f );

            yield return CoroutineCaches.NextFrame;

            float fFadeOutTransitionTime = m_jsonConfigNode.GetFloat( "FadeOutTransitionTime" );

            float fTransitionTime = 0.0f;
            // The loop runs while elapsed time is within the fade time, so the last step can push
            // the ratio past 1; the explicit alpha of 0 after the loop settles the final value. A
            // 0.5 s fade at 60 fps takes about 30 frames.
            while ( fTransitionTime <= fFadeOutTransitionTime )
            {
                fTransitionTime += Time.deltaTime;
                float fRatio = fTransitionTime / fFadeOutTransitionTime;

                // Splash, title, progress bar and connecting text share one alpha so they fade
                // together.
                float fSplashAlpha = RALREVAN.Util.Math.GetInterpolatedValue( 1.0f, 0.0f, fRatio, true );
                m_pSplashImageSprite.SetAlpha( fSplashAlpha );
                if ( m_pTitleSprite != null )
                {
                    m_pTitleSprite.SetAlpha( fSplashAlpha );
                }

                if ( m_pProgressBar != null )
                {
                    m_pProgressBar.SetAlpha( fSplashAlpha );
                }

                if ( m_pConnectingText != null )
                {
                    m_pConnectingText.SetAlpha( fSplashAlpha );
                }

                yield return CoroutineCaches.NextFrame;
            }

            m_pSplashImageSprite.SetAlpha( 0.0f );

            yield return CoroutineCaches.NextFrame;

            // The backdrop is set to full alpha once the splash is gone, then faded out by the
            // second loop.
            m_pBlackBackgroundSprite.SetAlpha( 1.0f );

            yield return CoroutineCaches.NextFrame;

            float fFadeToGameTransitionTime = m_jsonConfigNode.GetFloat( "FadeToGameTransitionTime" );

            fTransitionTime = 0.0f;
            while ( fTransitionTime <= fFadeToGameTransitionTime )
            {
                fTransitionTime += Time.deltaTime;
                float fRatio = fTransitionTime / fFadeToGameTransitionTime;

                m_pBlackBackgroundSprite.SetAlpha( RALREVAN.Util.Math.GetInterpolatedValue( 1.0f, 0.0f, fRatio, true ) );

                yield return CoroutineCaches.NextFrame;
            }

            m_pBlackBackgroundSprite.SetAlpha( 0.0f );

            yield return CoroutineCaches.NextFrame;

            // The backdrop object is destroyed and its field cleared here, so the later
            // SafeDestroy in Destroy finds nothing left to free.
            if( m_pGO_BlackBackground != null )
            {
                UnityEngine.Object.DestroyObject( m_pGO_BlackBackground.gameObject );
                m_pGO_BlackBackground = null;
            }

            // Waits for HandleClose, so the audio switch below runs only after the bar has filled
            // and Destroy has run.
            yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( HandleClose(), string.Empty ) );

            AudioManager.Get.StopLoopedAudio_FadeOut( AudioClipContext.LoadingScreen, JSONData.Get.Tuning_WB.Audio.FadeOutTime_LoadingMusic );

            AudioManager.Get.PlayLoopedAudio_FadeIn( AudioClipContexts.Get.WorldMusic, JSONData.Get.Tuning_WB.Audio.FadeInTime_WorldMusic_Loading );
        }

        private IEnumerator HandleClose()
        {
            if( m_lf0to1Progress != null )
            {
                // Re-targets 1 using the finish-up time instead of the catch-up time, then polls
                // once per frame until the lagged value has caught up.
                m_lf0to1Progress.SetTrueValueAndFixedCatchupTime( 1, m_fProgressFinishUpTime, 0, RALREVAN.Util.Math.SinusoidShape.NONE, 1, 1, 1 );
                while( !m_lf0to1Progress.IsCaughtUp() )
                {
                    yield return CoroutineCaches.NextFrame;
                }
            }

            // Runs once the bar has caught up, or at once if no lagged value exists.
            Destroy();
        }


        //_____
        //
        //      Helpers - Object Creation
        //_____

        private GameObject CreateSplashImage( string strTexture, float fPosZ, float fAlpha, string strSplashAssetBundle )
        {
            //main image

            GameObject pGO_SplashImage = new GameObject();

            // The z depth comes from fPosZ; x and y are reset to 0 after the object is parented
            // under PositionParent.
            pGO_SplashImage.transform.position = new Vector3( 0.0f, 0.0f, fPosZ );

            pGO_SplashImage.transform.parent = PositionParent.transform;
            pGO_SplashImage.transform.SetPositionXY( 0, 0 );
            pGO_SplashImage.transform.SetScaleXY( 1, 1 );

            pGO_SplashImage.layer = 10;
            pGO_SplashImage.name = "Splash Image";

            // Also stores the sprite in a field, which the transition and Destroy rely on.
            m_pSplashImageSprite = pGO_SplashImage.AddComponent< tk2dSpriteFromTexture >();
            m_pSplashImageSprite.spriteCollectionSize.pixelsPerMeter = 1.0f;
            // Uses the same resolution suffix as the title texture.
            strTexture += string.Format( "_{0}x{1}", MTLTK2D.Get.TargetWidth, MTLTK2D.Get.TargetHeight );
            Texture2D pSplashTexture = AssetBundleManager.LoadAsset( strSplashAssetBundle, strTexture ) as Texture2D;
            // Anchored UpperLeft, unlike the title and the backdrop, which use LowerLeft.
            m_pSplashImageSprite.Create( m_pSplashImageSprite.spriteCollectionSize, pSplashTexture, tk2dBaseSprite.Anchor.UpperLeft );
            m_pSplashImageSprite.GetSprite().color = new Color( 1.0f, 1.0f, 1.0f, fAlpha );

            return pGO_SplashImage;
        }

        private void CreateBlackBackground()
        {
            //background
            m_pGO_BlackBackground = new GameObject();
            // No parent is set here, unlike the splash and title objects.
            m_pGO_BlackBackground.transform.position = new Vector3( 0.0f, 0.0f, SpriteDepths.Get.SplashScreen_MinDepth + 18 );
            m_pGO_BlackBackground.layer = 10;
            m_pGO_BlackBackground.name = "Black Background";

            m_pBlackBackgroundSprite = m_pGO_BlackBackground.AddComponent< tk2dSpriteFromTexture >();
            m_pBlackBackgroundSprite.spriteCollectionSize.pixelsPerMeter = 1.0f;
            // A single white pixel is tinted black and scaled to the screen size. At one pixel per
            // unit, a 1920x1080 screen gives a sprite 1920 by 1080 units.
            m_pBlackBackgroundSprite.Create( m_pBlackBackgroundSprite.spriteCollectionSize, ( Texture )Resources.Load( "SplashScreens/WhitePixel" ), tk2dBaseSprite.Anchor.LowerLeft );
            m_pBlackBackgroundSprite.GetSprite().color = new Color( 0.0f, 0.0f, 0.0f, 1.0f );
            m_pBlackBackgroundSprite.SetScaleXY( Screen.width, Screen.height );
        }

		private void CreateProgressBar()
		{
            JSONClass jsonAtlas = m_jsonConfigNode[ "ProgressBarAtlas" ].AsObject;

            // Atlas entries are keyed by language, and a missing language falls back to the
            // English entry.
            JSONNode jsonNodeLanguage = jsonAtlas[ SplashIntro.Get.Language ];

            if ( jsonNodeLanguage == null )
            {
                jsonNodeLanguage = jsonAtlas[ "English" ];
            }

            string strAtlasData                     = jsonNodeLanguage.GetObject<ScreenString>( "Data" ).String;
            string strAtlasTexture                  = jsonNodeLanguage.GetObject<ScreenString>( "Texture" ).String;

            m_strAtlasName                          = MTLTK2D.Get.LoadSpriteCollectionManually( strAtlasData, strAtlasTexture, false );

	        // The text and bar are built on render layer 10, the layer the splash objects use.
	        // This push must be matched by the pop below.
	        MTLTK2D.Get.PushRenderLayer(10);

						SetText("Connecting", JSONData.Get.Menus_Game.Connecting.TextConfig_Connecting, JSONData.Get.Menus_Game.Connecting.TextKey_Connecting.LocalizeKey() );
						m_pConnectingText = GetText("Connecting");

            ProgressBar.ConfigData pConfigProgressBar   = new ProgressBar.ConfigData();
            pConfigProgressBar.Deserialize( m_jsonConfigNode[ "ProgressBarConfig" ] );

            m_pGO_ProgressBar = new GameObject();
            m_pGO_ProgressBar.transform.parent          = PositionParent.transform;
            m_pGO_ProgressBar.transform.SetPositionXY( 0, 0 );
            m_pGO_ProgressBar.transform.SetScaleXY( 1, 1 );

            m_pProgressBar = new ProgressBar( m_pGO_ProgressBar,
                                                            pConfigProgressBar,
                                                            SpriteDepths.Get.SplashScreen_MinDepth + 6,
                                                            RALREVAN.TK2D.ProgressBar.Orientation.Right, 0 );

            // The config gives the background's centre, so half its size is subtracted to reach
            // the corner. A centre of (512, 100) with size (400, 40) gives (312, 80).
            Vector2 vPosition                           = pConfigProgressBar.Pos_Background.V2 - pConfigProgressBar.Size_Background.V2 * 0.5f;
            m_pProgressBar.SetPositionXY( vPosition );

            MTLTK2D.Get.PopRenderLayer();

            m_lf0to1Progress                            = new LaggedFloat( 0 );

            // Starts the fill at 0, heading to 1 over the catch-up time.
            m_lf0to1Progress.SetTrueValueAndFixedCatchupTime( 1, m_fProgressCatchUpTime, 0, RALREVAN.Util.Math.SinusoidShape.NONE, 1, 1, 1 );

		}

        private void UpdateProgressBar()
        {
            if ( m_lf0to1Progress != null )
            {
                m_lf0to1Progress.Update( Time.deltaTime );
            }
            
            if ( m_pProgressBar != null )
            {
                // The drawn fill is the larger of the minimum ratio and the lagged value. A
                // minimum of 0.1 with a lagged value of 0.04 shows 0.1.
                m_pProgressBar.SetProgress( Mathf.Max( m_fProgressBarMinimumRatio, m_lf0to1Progress.LaggedValue ) );
            }
        }
    }
}
