using RALREVAN.WB;
using Prime31;
using RALREVAN.Social;
using RALREVAN;
using System.Collections;
using AudioClipContexts = RALREVAN.WB.AudioClipContexts;

namespace Game
{
    /// <summary>
    /// Game splash screen that on a new game shows the purchase warning in a native Android alert,
    /// with the splash music faded out around it.
    /// </summary>
    public class SplashIntro : RALREVAN.TK2D.SplashIntro
    {
    	//Statics
        private static SplashIntro s_instance = null;
    
    	//Members
    	private bool m_bWaitingToStartAudioFadeIn = false;	//Only applies on Android for now. Used to stop showing intro while we wait for the user to confirm the SDK splash intro being canceled
    	
    	//Constructor
        public SplashIntro() : base()
        {
        	s_instance = this;
		}
        

	    //***********************************
	    //Helper Functions
	    //***********************************
	    //Called once we've finished loading all of our data
	    protected override IEnumerator Handle_LoadingFinished(bool bNewGame) 
	    {
			//This will handle the basic loading completed logic in the base class
			yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(base.Handle_LoadingFinished(bNewGame), string.Empty));
		
			//Check and show IAP warning prompt on new game only
			if(bNewGame && RALREVAN.FeaturesManager.Get.IsFeatureEnabled("IAP") && RALREVAN.JSONData.Get.Tuning_Base.InAppPurchaseWarningPrompt != null)
			{
				//Fade out the audio, then play OS dialog
				yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.FadeSplashAudioOut(), string.Empty));

				// Set before the alert is shown so a click arriving right away is not lost.
				this.m_bWaitingToStartAudioFadeIn = true;
				JSON_Tuning_Base.JSON_InAppPurchaseWarningPrompt pJsonKeys = RALREVAN.JSONData.Get.Tuning_Base.InAppPurchaseWarningPrompt;
				EtceteraAndroid.showAlert(pJsonKeys.TextKey_Title.LocalizeKey(), pJsonKeys.TextKey_Message.LocalizeKey(), pJsonKeys.TextKey_ButtonAgree.LocalizeKey());
				// The handler removes itself after one click, so each alert receives exactly one
				// response.
				EtceteraAndroidManager.alertButtonClickedEvent += this.OnClick_Android;

				//Wait here until we confirm or cancel
				while(this.m_bWaitingToStartAudioFadeIn)
				{
					yield return CoroutineCaches.EndOfFrame;
				}

				//Fade splash audio back in since we got here after canceling the IAP confirmation prompt and went straight to menu
				yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.FadeSplashAudioIn(), string.Empty));
			}

			//Now that we've completely loaded, tell the game it can be prompted to check for version updates if it gets to the menu, etc
			GameLogic.Get.CanShowPromptForUpdate = true;
		}
		
		
		private void OnClick_Android(string strButton)
	    {
	   	    this.m_bWaitingToStartAudioFadeIn = false;
	   	    
	   	    EtceteraAndroidManager.alertButtonClickedEvent -= this.OnClick_Android;
		}
		
		
		
	    //***********************************
	    //Audio Fading
	    //***********************************
	    //We do an audio fade whenever we take over control of the app from the Splash screen, so that we can
	    //  fade in the game audio afterwards. This is needed on Android when the IAP confirmation popup can't be showed on top of the splash audio
	    private IEnumerator FadeSplashAudioOut()
	    {
	    	//Stop the splash music
    		if(AudioManager.Get.IsLoopedAudioPlaying(AudioClipContexts.Get.SplashIntro) == true)
    		{
				AudioManager.Get.StopLoopedAudio_FadeOut(AudioClipContexts.Get.SplashIntro, JSONData.Get.Tuning_WB.Audio.FadeOutTime_SplashIntroMusic);
    			// Waits for the fade to finish so the alert does not open over the music.
    			while(AudioManager.Get.IsLoopedAudioPlaying(AudioClipContexts.Get.SplashIntro) == true)
    			{
    				yield return CoroutineCaches.EndOfFrame;
    			}
			}
		}
		
		
		private IEnumerator FadeSplashAudioIn()
		{
			//Fade the splash music back in if it's not playing
    		if(AudioManager.Get.IsLoopedAudioPlaying(AudioClipContexts.Get.SplashIntro) == false)
    		{
    			// The fade-out time is reused as the fade-in time.
    			AudioManager.Get.PlayLoopedAudio_FadeIn(AudioClipContexts.Get.SplashIntro, JSONData.Get.Tuning_WB.Audio.FadeOutTime_SplashIntroMusic);
    		}

   		    yield break;
		}
        
        
        //***********
        //Properties
        //***********
        public static SplashIntro Get
        {
            get
            {
                return s_instance;
            }
        }
        
        
        //***********
        //Destructor
        //***********
        ~SplashIntro()
        {
            if(object.ReferenceEquals(s_instance, this))
            {
                s_instance = null;
            }
        }
    }
}
