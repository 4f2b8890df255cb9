/*
 * Runs a tk2d-drawn startup splash sequence configured by the SplashScreensConfig JSON.
 * ExecuteFirstStep builds a root object, a black backdrop and the first splash image. Each
 * ExecuteNextStep then advances a timer and flags when the next screen may cross-fade in, and
 * ExecuteQueuedUninterruptibleWork runs that cross-fade through IncrementSplashIndex. A
 * LaggedFloat, fed either by loading milestones or by asset bundle download progress, drives an
 * optional progress bar and an animated caption. ExecuteFinalStep finishes the remaining screens
 * and removes the bar, then sets the flag that Handle_WaitToContinue waits on before it shows an
 * optional pulsing tap prompt and fades out to the game. Most coroutines run through
 * TrackCoroutine, so Destroy can stop them before it tears down objects and unloads textures.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using RALREVAN.Util;
using TMPro;
using Math = RALREVAN.Util.Math;
using Screen = UnityEngine.Screen;


namespace RALREVAN.TK2D
{
	public class SplashIntro : global::RALREVAN.SplashIntro
	{
		/// <summary>
		/// Last constructed instance, exposed through Get. The constructor overwrites it, and the
		/// finalizer clears it only if it still points at the object being finalized.
		/// </summary>
		private static SplashIntro s_instance = null;


		// MEMBER VARIABLES
		private List<string>		m_lst_strSplashScreens = new List<string>();
		/// <summary>
		/// Seconds to show each splash screen, indexed in step with m_lst_strSplashScreens.
		/// ExecuteNextStep reads the entry for the current index, so the config needs one duration
		/// for every screen that can be reached.
		/// </summary>
		private List<float>			m_lst_fSplashDurations = new List<float>();
		
		/// <summary>
		/// Parent of all splash visuals except the black background. ExecuteFirstStep scales and
		/// offsets it, and IsShowing reports whether it is non-null.
		/// </summary>
		private GameObject			m_pGO_Root = null;
		private GameObject			m_pGO_BlackBackground = null;
		private tk2dSpriteFromTexture	m_pBlackBackgroundSprite = null;
			
		private GameObject			m_pGO_SplashImage = null;
		private tk2dSpriteFromTexture	m_pSplashImageSprite = null;
	
		private GameObject				m_pTitleImage = null;
		private tk2dSpriteFromTexture	m_pTitleSprite = null;

		private GameObject			m_pGO_LoadingText = null;
		private RALREVANText				m_pText_Loading = null;
	
		private GameObject			m_pGO_ProgressBar = null;
		private ProgressBar			m_pProgressBar = null;
	
		private GameObject			m_pGO_TapToContinue = null;
		private RALREVANText				m_pText_TapToContinue = null;
	
		private GameObject			m_pParentObject_LegalInfo = null;
		private Button				m_pButton_LegalInfoBackground = null;
		private Button				m_pButton_PrivacyPolicy = null;
		private Button				m_pButton_TermsOfService = null;
		private Button				m_pButton_LegalInfoTab = null;
		private RALREVANText				m_pText_PrivacyPolicy = null;
		private RALREVANText				m_pText_TermsOfService = null;
		private RALREVANText				m_pText_Copyright = null;
		private RALREVANText				m_pText_LegalInfoTab = null;
	
		/// <summary>
		/// Loading progress is reached divided by total. The total starts at 1 so the division is
		/// defined before SetNumberOfLoadingMilestones is called.
		/// </summary>
		private int					m_iNumberOfLoadingMilestonesTotal = 1;
		private int					m_iNumberOfLoadingMilestonesReached = 0;
	
		private int					m_iSplashIndex = 0;
		/// <summary>
		/// Set when the current screen's time is up and the next screen's requirements are met, and
		/// consumed by ExecuteQueuedUninterruptibleWork. m_bIsIncrementingSplashIndex stays true
		/// for the whole cross-fade, so a second increment can't start meanwhile.
		/// </summary>
		private bool				m_bIncrementSplashIndex = false;
		private bool				m_bIsIncrementingSplashIndex = false;
		private float				m_fCurrentSplashTime = 0.0f; 
	
		/// <summary>
		/// Smoothed 0..1 progress. TrueValue is the target, and LaggedValue moves toward it over
		/// CatchupTime; LaggedValue is what the bar shows.
		/// </summary>
		private LaggedFloat			m_lf0to1Progress = new LaggedFloat(0.0f);
		/// <summary>
		/// Progress already reached when the bar appeared. UpdateProgressBar rescales the range
		/// above it to fill the whole bar.
		/// </summary>
		private float				m_f0to1Progress_Offset = 0.0f;
		
		private TouchBlocker		m_pTouchBlocker = new TouchBlocker();
		
		private JSONNode			m_jRoot = null;
		
		private string				m_strAtlasName = null;
		private float				m_fProgressBarMinimumRatio = 0.0f;
		private float				m_fProgressCatchUpTime = 0.0f;
		private float				m_fProgressFinishUpTime = 0.0f;
		
		private bool				m_bWaitForTap = false;
		private bool				m_bFinalStepExecuted = false;
		
		private bool				m_bLegalInfoUp = false;
		private bool				m_bSlidingLegalInfo = false;
		/// <summary>
		/// Distance the legal panel moves between its up and down positions, computed in
		/// CreateLegalInfo.
		/// </summary>
		private float				m_fOffset_LegalInfoSlide = 1.0f;
		private float				m_fTime_LegalInfoSlide = 0.0f;
		/// <summary>
		/// Alphas the legal text and backgrounds had when created. TransitionSplashIntro multiplies
		/// its fade by them, so those items never exceed their configured opacity.
		/// </summary>
		private float				m_fAlpha_LegalInfoText = 1.0f;
		private float				m_fAlpha_LegalInfoBackground = 1.0f;
		private static string		s_strCoroutineContext_LegalInfoSlide = "LegalInfoSlide";
		
		/// <summary>
		/// m_bShowingDownloading pauses splash timing and selects the downloading caption.
		/// m_bUpdateDownloadingProgress feeds asset bundle progress into the bar on each step and
		/// is cleared first when switching to loading.
		/// </summary>
		private bool				m_bShowingDownloading = false;
		private bool				m_bUpdateDownloadingProgress = false;
		
		private ProgressBar.ConfigData	m_pProgressBarConfigData = null;
		
		private bool				m_bShouldShowTapToContinue = false;
		/// <summary>
		/// m_bOnTapToContinueScreen gates clicks on the legal tab. m_bShowingTapToContinue decides
		/// whether WaitForTapToContinue pulses the prompt.
		/// </summary>
		private bool				m_bOnTapToContinueScreen = false;
		private bool				m_bShowingTapToContinue = false;
		
		private int					m_iEllipseIndex = 0;
		/// <summary>
		/// Starts negative, so the first UpdateProgressBar call advances the caption at once.
		/// m_iEllipseIndex cycles 0 to 3, so each caption array needs at least four entries.
		/// </summary>
		private float				m_fEllipseTimer = -1.0f;
		private string[]			m_strLoadingText = null;
		private string[]			m_strDownloadingText = null;
		
		/// <summary>
		/// Splash index whose display needs localized text. It stays -1 until the config is read.
		/// </summary>
		private int					m_iLowestSplashIndexRequiringLocalizedText = -1;
		/// <summary>
		/// Atlases that have to be loaded from resources before moving to a given splash index.
		/// IsSafeToIncrementSplashIndex checks them.
		/// </summary>
		private Dictionary<int, string[]> m_dct_iSplashIndex_to_ary_strAtlasesRequired = null;
		
		/// <summary>
		/// When non-empty, the first image is this texture path instead of the indexed screen.
		/// Orientation changes leave the visuals alone until Notify_DownloadFinishedOrSkipped
		/// clears it.
		/// </summary>
		private string				m_strPreDownloadSplashScreen = null;
		
		/// <summary>
		/// Optional bundle name. When set, indexed splash screens and the title load from this
		/// bundle instead of Resources.
		/// </summary>
		private string				m_strSplashAssetBundle = null;
		
		/// <summary>
		/// While true, no tap prompt is created and WaitForTapToContinue ignores clicks. Destroy
		/// resets it.
		/// </summary>
		private bool				m_bDisallowTapToContinue = false;



		public SplashIntro ()
		{
			s_instance = this;
		}

		public static SplashIntro Get { get { return s_instance; } }
		/// <summary>
		/// Clears the static reference only when it still names this instance, so a newer splash's
		/// Get is not wiped.
		/// </summary>
		~SplashIntro()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
	
	
		/// <summary>
		/// Language key that selects the progress bar atlas and the loading captions. It has to be
		/// set before ExecuteFirstStep; a language with no entry falls back to English.
		/// </summary>
		public string	Language { get; set; }




#region State Execution
		/// <summary>
		/// Builds the first visible frame and reads the config. This has to run before any other
		/// step, because every later method reads m_jRoot and parents objects under m_pGO_Root.
		/// </summary>
		public override void ExecuteFirstStep()
		{
			// Root Node
			m_pGO_Root = new GameObject();
			// Root scale is the per-axis product of the tk2d manager's scale and its parent's
			// scale, so art laid out at target size matches the rest of the scene.
			m_pGO_Root.transform.SetScaleXY(MTLTK2D.Get.transform.GetScaleX() * MTLTK2D.Get.ParentObject.transform.GetScaleX(),
											MTLTK2D.Get.transform.GetScaleY() * MTLTK2D.Get.ParentObject.transform.GetScaleY());
			// Moves the root past the left and bottom letterbox bars, converted by the manager's
			// scale. For example, a 40-unit left bar at scale 0.5 gives x = 20.
			m_pGO_Root.transform.position = new Vector3(LetterBoxManager.Get.GetLeftBarWidth() * MTLTK2D.Get.transform.GetScaleX(),
													    LetterBoxManager.Get.GetBottomBarHeight() * MTLTK2D.Get.transform.GetScaleY(),
													    0.0f);
		
			// Create the black background.
			this.CreateBlackBackground();
			
		
			// Splash Screen Config JSON
			TextAsset	pSplashScreenConfig = Resources.Load("SplashScreens/SplashScreensConfig") as TextAsset;
			// Every later config read goes through this parsed root.
			this.m_jRoot = SimpleJSON.JSON.Parse(pSplashScreenConfig.text);
		
			// Dynamic Splash Breakdown Screens and Timings
			this.m_lst_strSplashScreens = this.m_jRoot.GetStringList("SplashScreens");
			this.m_lst_fSplashDurations = this.m_jRoot.GetFloatList("SplashScreenDurations");				
		
			// Catch-up time applies to ordinary progress moves; finish-up time applies when the
			// bar is filled to 1 at the end of a phase.
			m_fProgressCatchUpTime = m_jRoot.GetFloat("ProgressBarLaggedCatchUpTime");
			m_fProgressFinishUpTime = m_jRoot.GetFloat("ProgressBarLaggedFinishUpTime");
			m_fProgressBarMinimumRatio = m_jRoot.GetFloat("ProgressBarMinimumRatio");
			
			JSONClass jAtlas = m_jRoot["ProgressBarAtlas"].AsObject;
			// Picks the atlas entry for the current Language, or the English entry when that key
			// is missing.
			JSONNode jByLanguage = jAtlas[this.Language];
			if (jByLanguage == null)
				jByLanguage = jAtlas["English"];
			
			string	strAtlasDataPath = jByLanguage.GetObject<ScreenString>("Data").String;
			string	strAtlasTexturePath = jByLanguage.GetObject<ScreenString>("Texture").String;
		
			// The returned collection name is kept so Destroy can unload it.
			m_strAtlasName = MTLTK2D.Get.LoadSpriteCollectionManually(strAtlasDataPath, strAtlasTexturePath, false);
			
			// Progress Bar Config
			m_pProgressBarConfigData = m_jRoot.GetObject<ProgressBar.ConfigData>("ProgressBarConfig");
					
			// Register relevant loading screens
			m_strPreDownloadSplashScreen = m_jRoot.GetString("PreDownloadSplashScreen");
			
			// A pre-download image replaces splash screen 0 while a download may still run. The
			// title sprite is added only with the regular first screen.
			if (!System.String.IsNullOrEmpty(m_strPreDownloadSplashScreen))
			{
				m_pGO_SplashImage = this.CreateSplashImage(m_iSplashIndex, SpriteDepths.Get.SplashScreen_MinDepth + 17, 1.0f, m_strPreDownloadSplashScreen);
			}
			else
			{
				// regular splash screen
				m_pGO_SplashImage = this.CreateSplashImage(m_iSplashIndex, SpriteDepths.Get.SplashScreen_MinDepth + 17, 1.0f);
				if (m_jRoot.GetBool("ShowTitleSprite"))
					this.CreateTitleSprite();
			}
					
			// Load Loading Screens
			ScreenString pSplashAssetBundle = m_jRoot.GetObject_Optional<ScreenString>("SplashAssetBundle");
			if (pSplashAssetBundle != null)
				m_strSplashAssetBundle = pSplashAssetBundle.String;

			
			
			// That's it	
			m_fCurrentSplashTime = 0.0f;
			
			// Read by OnClick_LegalInfoTab. Handle_WaitToContinue and Destroy clear it.
			m_bWaitForTap = true;
		
			
			// Tap to Continue
			this.m_bShouldShowTapToContinue = m_jRoot.GetBool("ShowTapToContinue");
			
			
			// Localization
			this.m_iLowestSplashIndexRequiringLocalizedText = m_jRoot.GetInt("LowestSplashIndexRequiringLocalizedText");
				
				
			// Needed Atlases
			m_dct_iSplashIndex_to_ary_strAtlasesRequired = new Dictionary<int, string[]>(ValueComparers.s_IntCompare);
			
			// Keys are splash indices written as strings, so {"2": ["A", "B"]} becomes 2 mapped to
			// {"A", "B"}. A non-numeric key makes int.Parse throw, and a missing section leaves
			// the dictionary empty.
			var jAtlasForSplashIndex = m_jRoot["AtlasesNeededForSplashIndex"].AsObject;
			if (jAtlasForSplashIndex != null)
			{
				foreach(var pair in jAtlasForSplashIndex)
				{
					int iSplashIndex = int.Parse(pair.Key);
					var jAry = pair.Value.AsArray;
					var strAry = new string[jAry.Count];
					for (int i = 0; i < jAry.Count; ++i)
						strAry[i] = (string)jAry[i];
						
					m_dct_iSplashIndex_to_ary_strAtlasesRequired.Add(iSplashIndex, strAry);
				}
			}
		}
	
	
		/// <summary>
		/// Per-frame step. It updates progress and then, unless a download is showing, advances the
		/// splash timer and may queue the next screen.
		/// </summary>
		public override IEnumerator ExecuteNextStep ()
		{
			if (m_bUpdateDownloadingProgress)
			{
				// During a download, the bar's target follows asset bundle progress directly
				// instead of milestones.
				m_lf0to1Progress.TrueValue = AssetBundleHelper.Get.AssetBundleDownloadProgress;
				m_lf0to1Progress.CatchupTime = m_fProgressCatchUpTime;
			}
		
			// The bar advances by Time.deltaTime, while the splash timer below uses the engine's
			// DeltaTime.
			this.UpdateProgressBar(Time.deltaTime);
		
			// While downloading, splash timing is frozen, so screens don't advance behind the
			// download bar.
			if (m_bShowingDownloading)
				yield break;
			
			// Update splash screen
			m_fCurrentSplashTime += RALREVANEngine.Get.DeltaTime;
		
			// Queues an increment only when the current duration has elapsed, the current screen
			// isn't the last one, and no cross-fade is running. The safety check may keep the flag
			// false; this test then repeats each step until the next screen is ready. For example,
			// with durations {2, 3} at index 0, the flag is set once the timer passes 2 s and
			// index 1 is ready.
			if (m_pGO_SplashImage != null && m_pGO_SplashImage.gameObject != null &&
				(m_fCurrentSplashTime > m_lst_fSplashDurations[m_iSplashIndex]) &&
				m_iSplashIndex < m_lst_strSplashScreens.Count - 1 && !m_bIsIncrementingSplashIndex)
			{
				m_bIncrementSplashIndex = this.IsSafeToIncrementSplashIndex();
			}
		}
	
	
		/// <summary>
		/// Ends loading: finishes every remaining screen, fills the bar, then removes it.
		/// Handle_WaitToContinue waits for m_bFinalStepExecuted, which is set at the very end.
		/// </summary>
		public override IEnumerator ExecuteFinalStep ()
		{
			while (!this.IsSafeToIncrementSplashIndex())
				yield return CoroutineCaches.NextFrame;
		
			// Runs each remaining cross-fade back to back, ignoring durations. After
			// SetSplashIndexToLast this loop does nothing.
			while(m_iSplashIndex < m_lst_strSplashScreens.Count - 1)
			{
				yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.IncrementSplashIndex(), string.Empty));
			}
			
	
			// Fills to 1 over the fixed finish-up time, however many milestones were reached.
			m_lf0to1Progress.SetTrueValueAndFixedCatchupTime(1.0f, m_fProgressFinishUpTime);
			while(!m_lf0to1Progress.IsCaughtUp())
			{
				this.UpdateProgressBar(Time.deltaTime);
				yield return CoroutineCaches.NextFrame;
			}
			
			
			LetterBoxManager.Get.CreateColliders();
		
			
			// Fades the bar and caption out and destroys them. The references are cleared
			// afterward, so later code sees no bar.
			yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.Handle_TransitionLoadingBar(false), string.Empty));
			GameObject.DestroyObject(m_pGO_ProgressBar);
			m_pGO_ProgressBar = null;
			m_pProgressBar = null;
		
			GameObject.DestroyObject(m_pGO_LoadingText);
			m_pGO_LoadingText = null;
			
			m_bFinalStepExecuted = true;
		}
	
	
		public override bool IsShowing()
		{
			return m_pGO_Root != null;
		}


		public override void DisallowTapToContinue()
		{
			m_bDisallowTapToContinue = true;
		}
#endregion


		
#region IDestroyable
		/// <summary>
		/// Stops tracked coroutines first, so no fade or slide touches the objects destroyed below.
		/// Textures are unloaded while their sprite references are still valid, before the sprites
		/// go.
		/// </summary>
		public override void Destroy ()
		{
			this.StopAllTrackedCoroutines();
			
			if (m_dct_iSplashIndex_to_ary_strAtlasesRequired != null)
			{
				m_dct_iSplashIndex_to_ary_strAtlasesRequired.Clear();
				m_dct_iSplashIndex_to_ary_strAtlasesRequired = null;
			}
			
			if (m_pSplashImageSprite != null)
			{
				Resources.UnloadAsset(m_pSplashImageSprite.texture);
				MTLTK2D.SafeDestroy(ref m_pSplashImageSprite);
			}
			
			if (m_pGO_SplashImage != null)
			{
				GameObject.DestroyObject(m_pGO_SplashImage.gameObject);
				m_pGO_SplashImage = null;
			}
		
			if (m_pGO_LoadingText != null)
			{
				GameObject.DestroyObject(m_pGO_LoadingText.gameObject);
				m_pGO_LoadingText = null;
			}
	
			RALREVANEngine.SafeDestroy(ref m_pText_TapToContinue);
			if (m_pGO_TapToContinue != null)
			{
				GameObject.DestroyObject(m_pGO_TapToContinue.gameObject);
				m_pGO_TapToContinue = null;
			}
		
			
			if (m_pGO_BlackBackground != null)
			{
				GameObject.DestroyObject(m_pGO_BlackBackground.gameObject);
				m_pGO_BlackBackground = null;
			}		
			
			if (m_pTitleSprite != null)
			{
				Resources.UnloadAsset(m_pTitleSprite.texture);
				MTLTK2D.SafeDestroy(ref m_pTitleSprite);
			}
			
			if (m_pTitleImage != null)
			{
				GameObject.DestroyObject(m_pTitleImage.gameObject);
				m_pTitleImage = null;
			}
			
		
			RALREVANEngine.SafeDestroy(ref m_pProgressBar);
			
			
			// Releases any touch block left by Handle_WaitToContinue or BlockTouch.
			if (m_pTouchBlocker != null)
				m_pTouchBlocker.UnblockTouch();
			
			if (m_strAtlasName != null)
			{
				MTLTK2D.Get.UnloadSpriteCollectionFromResources(m_strAtlasName);
				m_strAtlasName = null;
			}
			
			this.DestroyLegalInfo();			
		
			m_bWaitForTap = false;
			m_bOnTapToContinueScreen = false;
			m_bIncrementSplashIndex = false;
			m_bIsIncrementingSplashIndex = false;
		
			// The root is destroyed after the children tracked above have been removed one by one.
			GameObject.DestroyObject(m_pGO_Root);
			m_pGO_Root = null;
			
			m_bDisallowTapToContinue = false;
			
			base.Destroy();
		}
	
	
		public override void Update (float fDeltaTime)
		{
			base.Update (fDeltaTime);
		}
#endregion IDestroyable




#region Milestones
		/// <summary>
		/// Each call counts one milestone and moves the target to reached over total. For example,
		/// with a total of 4, the third call gives 0.75.
		/// </summary>
		public override void StartingLoadingMilestone(string strMilestoneDescription)
		{
			m_iNumberOfLoadingMilestonesReached++;
			m_lf0to1Progress.TrueValue = ((float)m_iNumberOfLoadingMilestonesReached) / ((float)m_iNumberOfLoadingMilestonesTotal);
			m_lf0to1Progress.CatchupTime = m_fProgressCatchUpTime;
		}
		
		/// <summary>
		/// Resets both the lagged and the true value, so the bar restarts from empty without
		/// animating down.
		/// </summary>
		public override void SetNumberOfLoadingMilestones(int iNumberOfLoadingMilestones)
		{
			m_iNumberOfLoadingMilestonesTotal = iNumberOfLoadingMilestones;
			m_iNumberOfLoadingMilestonesReached = 0;
			m_lf0to1Progress.LaggedValue = 0.0f;
			m_lf0to1Progress.TrueValue = 0.0f;
		}
#endregion
		
		
		
#region Device Orientation
		public override void Notify_DeviceOrientationChanged()
		{
			base.Notify_DeviceOrientationChanged();
			
			// A non-empty pre-download path skips rebuilding on rotation.
			if (!System.String.IsNullOrEmpty(this.m_strPreDownloadSplashScreen))//were showing pre download media. this is so small it doesnt need to be reloaded
				return;
			
			// Repositions the root for the new letterbox bars, as in ExecuteFirstStep.
			if (m_pGO_Root != null)
				m_pGO_Root.transform.position = new Vector3(LetterBoxManager.Get.GetLeftBarWidth() * MTLTK2D.Get.transform.GetScaleX(),
														    LetterBoxManager.Get.GetBottomBarHeight() * MTLTK2D.Get.transform.GetScaleY(),
														    0.0f);
		
			
			// Rebuilds the current screen at full alpha, so the texture name picks up the new
			// target size.
			if (m_pGO_SplashImage != null)
			{
				GameObject.DestroyObject(m_pGO_SplashImage);
				m_pGO_SplashImage = this.CreateSplashImage(m_iSplashIndex, SpriteDepths.Get.SplashScreen_MinDepth + 17, 1.0f);
			}
			
			if(m_pTitleImage != null)
			{
				GameObject.DestroyObject(m_pTitleImage);
				this.CreateTitleSprite();
			}
		
			// Rebuilds caption and bar together, keeping download or loading mode. The zero-delta
			// update redraws the current progress without advancing the lag.
			if (m_pProgressBar != null)
			{
				GameObject.DestroyObject(m_pGO_LoadingText);
				RALREVANEngine.SafeDestroy(ref m_pProgressBar);
				
				this.CreateProgressBar(m_bShowingDownloading);				
				this.UpdateProgressBar(0.0f);
			}
			
			if (m_pGO_TapToContinue != null)
			{
				GameObject.DestroyObject(m_pGO_TapToContinue.gameObject);
				this.CreateTapToContinueText();
				
				// Keeps a hidden prompt hidden after the rebuild.
				if (!m_bShowingTapToContinue)
					m_pText_TapToContinue.SetAlpha(0.0f);
			}
		
			
			if (m_pParentObject_LegalInfo != null)
			{
				// CreateLegalInfo always builds the panel in its up position and sets the flag
				// true. The earlier state is saved first, and a panel that was down is moved back
				// by the normal offset.
				bool	bLegalInfoUp = m_bLegalInfoUp;
				
				this.DestroyLegalInfo();
				this.CreateLegalInfo();
				
				if (!bLegalInfoUp)
				{
					float	fStartY = m_pParentObject_LegalInfo.transform.GetPositionY();
					this.SetLegalInfoSlidePosition(false, 1.0f, fStartY, this.GetNormalSlideOffset(false));
					m_bLegalInfoUp = false;
				}
			}
		}
#endregion


		
#region Coroutines
		/// <summary>
		/// Runs a queued increment. The inner flag check keeps a second cross-fade from starting.
		/// </summary>
		public override IEnumerator ExecuteQueuedUninterruptibleWork()
		{
			if (m_bIncrementSplashIndex && !m_bIsIncrementingSplashIndex)
				yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.IncrementSplashIndex(), string.Empty));
		}




		/// <summary>
		/// Cross-fades from the current screen to the next. The index changes first, then four
		/// frames pass. The new image fades in while the old one fades out over
		/// TransitionTimeBetweenSplashScreens, and the old texture is then unloaded.
		/// </summary>
		public IEnumerator IncrementSplashIndex()
		{
			m_bIncrementSplashIndex = false;
			m_bIsIncrementingSplashIndex = true;
			m_iSplashIndex++;
		
			// Wait a couple of frames so that loading functions can get loaded 
			// before we collapse the frame of time.
			yield return CoroutineCaches.NextFrame;
			yield return CoroutineCaches.NextFrame;
			yield return CoroutineCaches.NextFrame;
			yield return CoroutineCaches.NextFrame;
			
			
			float fTransitionTimeBetweenSplashScreens = m_jRoot.GetFloat("TransitionTimeBetweenSplashScreens");
			float fTransitionTime = 0.0f;
			
			
			// Reaching the second screen starts the legal panel slide-in under its own context, so
			// DestroyLegalInfo can stop it.
			if (m_iSplashIndex == 1)
			{
				RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.Handle_TransitionInLegalInfo(), s_strCoroutineContext_LegalInfoSlide));
			}
		
		
			// CreateSplashImage overwrites m_pSplashImageSprite, so the outgoing sprite and object
			// are saved first.
			tk2dSpriteFromTexture	pPreviousSplashImage = m_pSplashImageSprite;
			GameObject	pPreviousGO_SplashImage = m_pGO_SplashImage;
			
			m_pGO_SplashImage = this.CreateSplashImage(m_iSplashIndex, SpriteDepths.Get.SplashScreen_MinDepth + 17, 0.0f);
	
			m_pSplashImageSprite.SetAlpha(0.0f);
			// The ratio climbs from above 0 to just over 1. A 0.5 s transition with 0.1 s frames
			// gives 0.2, 0.4, up to 1.0, then 1.2 on the last pass; both alphas are pinned to
			// exact values afterward.
			while(fTransitionTime <= fTransitionTimeBetweenSplashScreens)
			{
				fTransitionTime += Time.deltaTime;
				float fRatio = (fTransitionTime / fTransitionTimeBetweenSplashScreens);
				
				pPreviousSplashImage.SetAlpha(Math.GetInterpolatedValue(1.0f, 0.0f, fRatio));
				m_pSplashImageSprite.SetAlpha(Math.GetInterpolatedValue(0.0f, 1.0f, fRatio));
				yield return CoroutineCaches.NextFrame;
			}
		
			pPreviousSplashImage.SetAlpha(0.0f);
			m_pSplashImageSprite.SetAlpha(1.0f);
		
			GameObject.DestroyObject(pPreviousGO_SplashImage);
			
			if (pPreviousSplashImage != null)
			{
				Resources.UnloadAsset(pPreviousSplashImage.texture);
				MTLTK2D.SafeDestroy(ref pPreviousSplashImage);
			}
		
			yield return CoroutineCaches.NextFrame;
		
			// Restores bar and caption alpha after each screen change.
			if (m_pProgressBar != null)
				m_pProgressBar.SetAlpha(1.0f);
				
			if (m_pText_Loading != null)
				m_pText_Loading.SetAlpha(1.0f);
		
			yield return CoroutineCaches.NextFrame;
		
			// The timer resets after the fade, so each screen's duration counts from when it is
			// fully shown.
			m_fCurrentSplashTime = 0.0f;
		
			yield return CoroutineCaches.NextFrame;
			
			// Cleared last, so ExecuteNextStep can't queue another increment until the whole
			// sequence has finished.
			m_bIsIncrementingSplashIndex = false;
		}
	
	
		/// <summary>
		/// Yields until Handle_SwitchFromDownloadingToLoading clears the downloading flag.
		/// </summary>
		public override IEnumerator Handle_WaitForDownloadingFinished()
		{
			while (m_bShowingDownloading)
			{
				yield return CoroutineCaches.NextFrame;
			}
		}
		
	
		/// <summary>
		/// Final handoff. It blocks touch, waits for ExecuteFinalStep, lowers the legal panel, runs
		/// the loading-finished hook and optionally waits for a tap. It then fades out, unblocks
		/// touch and invokes the callback.
		/// </summary>
		public IEnumerator Handle_WaitToContinue(bool bNewGame, Action actionWhenFinished = null)
		{
			m_pTouchBlocker.BlockTouch(true, SpriteDepths.Get.StartupTouchBlocker);
			
			while(!m_bFinalStepExecuted)
				yield return CoroutineCaches.NextFrame;
			
			// A panel is slid down here only when it is up and not already sliding.
			if (m_pParentObject_LegalInfo != null &&
				!m_bSlidingLegalInfo && m_bLegalInfoUp)
			{
				yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.Handle_SlideLegalInfo(false, this.GetNormalSlideOffset(false)), s_strCoroutineContext_LegalInfoSlide));
			}
		
			
			// Hide the loading text and bar, if any was being shown
			yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.Handle_LoadingFinished(bNewGame), string.Empty));
			
			
			// When tap prompts are disallowed, no text is created but the wait still runs, and
			// WaitForTapToContinue keeps looping while that flag holds.
			if (m_bShouldShowTapToContinue && !DebugOptions.Get.SkipTapToContinue)
			{
				if (!m_bDisallowTapToContinue)
				{
					this.CreateTapToContinueText();
					yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.Handle_TransitionInTapToContinue(), string.Empty));
				}
				
				m_bOnTapToContinueScreen = true;
				m_bShowingTapToContinue = true;
				// Clears clicks recorded during loading, so only a tap made from now on continues.
				m_pTouchBlocker.ResetClickFlag();
				
				yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.WaitForTapToContinue(), string.Empty));
			}
			
			// Close the splash screen.
			yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.Handle_TransitionOut(), string.Empty));
		
			m_pTouchBlocker.UnblockTouch();
			m_bWaitForTap = false;
			
			if (actionWhenFinished != null)
				actionWhenFinished();
		}
		
		
		/// <summary>
		/// Swaps the pre-download image for splash screen 0 at full alpha and adds the title if
		/// configured. Clearing the path lets later orientation changes rebuild the visuals.
		/// </summary>
		public void Notify_DownloadFinishedOrSkipped()
		{
			// Cleanup Predownload Logo/Stuff
			GameObject.DestroyObject(m_pGO_SplashImage);
			m_strPreDownloadSplashScreen = null;
			
			// Reset regular sprite
			m_pGO_SplashImage = this.CreateSplashImage(0, SpriteDepths.Get.SplashScreen_MinDepth + 17, 1.0f);
		
			if (m_jRoot.GetBool("ShowTitleSprite"))
				this.CreateTitleSprite();
		}
		
		
		/// <summary>
		/// Creates the bar and fades it in. The offset makes the bar start near its minimum fill
		/// instead of showing progress made earlier. With lagged 0.6 and minimum 0.1 the offset is
		/// 0.5, so the bar shows max(0.1, (0.6 - 0.5) / 0.5) = 0.2 now and reaches 1 as progress
		/// reaches 1.
		/// </summary>
		public void BeginShowingProgressBar(bool bDownloading)
		{
			m_bShowingDownloading = bDownloading;
			m_bUpdateDownloadingProgress = bDownloading;
			
			this.CreateProgressBar(bDownloading);
			
			m_f0to1Progress_Offset = Mathf.Max(0.0f, m_lf0to1Progress.LaggedValue - m_fProgressBarMinimumRatio);
			
			RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.Handle_TransitionLoadingBar(true), string.Empty));
			
			JSONNode jLoadingText = m_jRoot.GetNode("LoadingText");
			ScreenVector2	svLoadingTextOffset = jLoadingText.GetObject<ScreenVector2>("OffsetFromBar");
			// Centres the caption horizontally on the configured point relative to the bar
			// background by subtracting half its width. The same step is repeated whenever the
			// text changes, because the width changes with it.
			Vector2			vHalfPos = new Vector2(m_pText_Loading.GetWidth() * 0.5f, 0.0f);
			
			m_pText_Loading.SetPositionXY(svLoadingTextOffset.V2 + m_pProgressBarConfigData.Pos_Background.V2 - vHalfPos);
		}	
	
	
		/// <summary>
		/// Finishes the download bar at 1, then resets to an empty loading bar with the loading
		/// caption. m_bShowingDownloading is cleared last, so splash timing resumes only once the
		/// bar has been reset.
		/// </summary>
		public IEnumerator Handle_SwitchFromDownloadingToLoading()
		{
			// Stops overriding the target with download progress, so the fill to 1 below isn't
			// overwritten.
			m_bUpdateDownloadingProgress = false;
		
			m_lf0to1Progress.SetTrueValueAndFixedCatchupTime(1.0f,
															 m_fProgressFinishUpTime);
			while(!m_lf0to1Progress.IsCaughtUp())
			{
				this.UpdateProgressBar(Time.deltaTime);
				yield return CoroutineCaches.NextFrame;
			}

			yield return CoroutineCaches.NextFrame;
			yield return CoroutineCaches.NextFrame;
			
			if (m_pText_Loading != null)
			{
				m_iEllipseIndex = 0;
				
				m_pText_Loading.SetText(m_strLoadingText[m_iEllipseIndex]);
				
				JSONNode jLoadingText = m_jRoot.GetNode("LoadingText");
				ScreenVector2	svLoadingTextOffset = jLoadingText.GetObject<ScreenVector2>("OffsetFromBar");
				Vector2			vHalfPos = new Vector2(m_pText_Loading.GetWidth() * 0.5f, 0.0f);
				
				m_pText_Loading.SetPositionXY(svLoadingTextOffset.V2 + m_pProgressBarConfigData.Pos_Background.V2 - vHalfPos);
			}
		
			// A fresh LaggedFloat drops any lag left from the download phase.
			// m_f0to1Progress_Offset keeps the value set in BeginShowingProgressBar.
			m_lf0to1Progress = new LaggedFloat(0.0f);
			m_lf0to1Progress.LaggedValue = 0.0f;
			m_lf0to1Progress.TrueValue = 0.0f;
			m_lf0to1Progress.CatchupTime = m_fProgressCatchUpTime;
			
			this.UpdateProgressBar(0.0f);
			
			
			m_bShowingDownloading = false;
		}
		
		
		/// <summary>
		/// Thin wrappers that run TransitionSplashIntro as a tracked coroutine in the out or in
		/// direction.
		/// </summary>
		public IEnumerator Handle_TransitionOut()
		{
			yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.TransitionSplashIntro(true), string.Empty));
		}
		
		
		public IEnumerator Handle_TransitionIn()
		{
			yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.TransitionSplashIntro(false), string.Empty));
		}
#endregion
		
		
		
		
		
		

#region Touch Blocker
		/// <summary>
		/// Blocks input at the startup touch-blocker depth. UnblockTouch and Destroy release it.
		/// </summary>
		public void BlockTouch()
		{
			m_pTouchBlocker.BlockTouch(true, SpriteDepths.Get.StartupTouchBlocker);
		}
		public void UnblockTouch()
		{
			m_pTouchBlocker.UnblockTouch();
		}
#endregion



		
#region for loading bypass
		/// <summary>
		/// Jumps straight to the last index without a cross-fade, so ExecuteNextStep and
		/// ExecuteFinalStep schedule no further increments. The displayed image is not changed
		/// here.
		/// </summary>
		public void SetSplashIndexToLast()
		{
			m_iSplashIndex = m_lst_strSplashScreens.Count - 1;
		}
#endregion
	
	
	
	
#region Private
		/// <summary>
		/// Hook that Handle_WaitToContinue awaits between lowering the legal panel and showing the
		/// tap prompt. Here it finishes at once; subclasses can override it.
		/// </summary>
		protected virtual IEnumerator Handle_LoadingFinished(bool bNewGame)
		{
			yield break;
		}


		/// <summary>
		/// Fades the bar and caption in or out over TapToContinueTransitionTime and destroys them
		/// at the end of a fade-out. The null checks let it run when either one is absent.
		/// </summary>
		private IEnumerator Handle_TransitionLoadingBar(bool bIn)
		{
			float	fStartAlpha = bIn ? 0.0f : 1.0f;
			float	fEndAlpha = bIn ? 1.0f : 0.0f;
			
			if (m_pProgressBar != null)
				m_pProgressBar.SetAlpha(fStartAlpha);
			
			if (m_pText_Loading != null)
				m_pText_Loading.SetAlpha(fStartAlpha);
		
			yield return CoroutineCaches.NextFrame;
			
			
			
			float fTapToContinueTransitionTime = m_jRoot.GetFloat("TapToContinueTransitionTime");
			float fTransitionTime = 0.0f;
			while(fTransitionTime <= fTapToContinueTransitionTime)
			{
				fTransitionTime += Time.deltaTime;
				float fRatio = (fTransitionTime / fTapToContinueTransitionTime);

				if (m_pProgressBar != null)
					m_pProgressBar.SetAlpha(Math.GetInterpolatedValue(fStartAlpha, fEndAlpha, fRatio));
				
				if (m_pText_Loading != null)
					m_pText_Loading.SetAlpha(Math.GetInterpolatedValue(fStartAlpha, fEndAlpha, fRatio));

				yield return CoroutineCaches.NextFrame;
			}
			
			if (!bIn)
			{
				if (m_pProgressBar != null)
					RALREVANEngine.SafeDestroy(ref m_pProgressBar);
				
				if (m_pText_Loading != null)
					GameObject.DestroyObject(m_pGO_LoadingText);
			}
			
			yield return CoroutineCaches.NextFrame;
		}


		/// <summary>
		/// Fades the prompt from 0 to 1 and pins it at 1 before WaitForTapToContinue starts pulsing
		/// it.
		/// </summary>
		private IEnumerator Handle_TransitionInTapToContinue()
		{
			if (m_pText_TapToContinue != null)
				m_pText_TapToContinue.SetAlpha(0.0f);
			
			yield return CoroutineCaches.NextFrame;
			
			float fTapToContinueTransitionTime = m_jRoot.GetFloat("TapToContinueTransitionTime");
			float fTransitionTime = 0.0f;
			while(fTransitionTime <= fTapToContinueTransitionTime)
			{
				fTransitionTime += Time.deltaTime;
				float fRatio = (fTransitionTime / fTapToContinueTransitionTime);
				
				if (m_pText_TapToContinue != null)
					m_pText_TapToContinue.SetAlpha(Math.GetInterpolatedValue(0.0f, 1.0f, fRatio));
				
				yield return CoroutineCaches.NextFrame;
			}
		
			if (m_pText_TapToContinue != null)
				m_pText_TapToContinue.SetAlpha(1.0f);
			
			yield return CoroutineCaches.NextFrame;
		}
	

		/// <summary>
		/// Pulses the prompt between 1 and TapToContinueMinAlpha until a tap arrives, reversing
		/// direction each fade period. With a 1 s period and a minimum of 0.3, at 0.4 s the alpha
		/// is 40% of the way from 1 to 0.3. At 1.1 s it is 10% of the way from 0.3 back to 1.
		/// </summary>
		private IEnumerator WaitForTapToContinue()
		{
			bool	bIsFadingOut = true;
			
			// Tap To Continue Config
			float	fTapToContinueFadeTime = m_jRoot.GetFloat("TapToContinueFadeTime");
			float	fTapToContinueMinAlpha = m_jRoot.GetFloat("TapToContinueMinAlpha");
			
			float	fFadeTime = 0.0f;
			// Keeps looping while taps are disallowed, even if a click was recorded.
			while (m_bDisallowTapToContinue || !m_pTouchBlocker.WasClicked())
			{
				if (m_bShowingTapToContinue)
				{
					fFadeTime += Time.deltaTime;
					if (fFadeTime > fTapToContinueFadeTime)
					{
						fFadeTime -= fTapToContinueFadeTime;
						bIsFadingOut = !bIsFadingOut;
					}

					float fRatio = fFadeTime / fTapToContinueFadeTime;
					if (m_pText_TapToContinue != null)
					{
						if (bIsFadingOut) 
							m_pText_TapToContinue.SetAlpha(Math.GetInterpolatedValue(1.0f, fTapToContinueMinAlpha, fRatio));
						else 
							m_pText_TapToContinue.SetAlpha(Math.GetInterpolatedValue(fTapToContinueMinAlpha, 1.0f, fRatio));
					}
				}
				else
				{
					// While the prompt is hidden for the legal panel, the pulse state resets, so
					// it restarts from full alpha fading out.
					bIsFadingOut = true;
					fFadeTime = 0.0f;
				}
			
				yield return CoroutineCaches.NextFrame;
			}
		}
	

		/// <summary>
		/// Fades the prompt in over 0.5 s and re-enables pulsing. The flag is set only at the end
		/// because the pulse loop writes the alpha only while the flag is true.
		/// </summary>
		private IEnumerator Handle_ShowTapToContinue()
		{
			Progressor_0to1 pProg = new Progressor_0to1(0.5f);
			do {
				pProg.Update(RALREVANEngine.Get.DeltaTime);
				m_pText_TapToContinue.SetAlpha(Math.GetInterpolatedValue(0.0f, 1.0f, pProg.Progress));
				
				yield return CoroutineCaches.NextFrame;
			}
			while(!pProg.Finished);
			
			m_bShowingTapToContinue = true;
		}
	
		/// <summary>
		/// Stops pulsing first, then fades from the current alpha to 0 over 0.5 s, starting
		/// wherever the pulse left it.
		/// </summary>
		private IEnumerator Handle_HideTapToContinue()
		{
			m_bShowingTapToContinue = false;
			
			Progressor_0to1 pProg = new Progressor_0to1(0.5f);
			
			float	fStartAlpha = m_pText_TapToContinue.GetAlpha();
			do {
				pProg.Update(RALREVANEngine.Get.DeltaTime);
				m_pText_TapToContinue.SetAlpha(Math.GetInterpolatedValue(fStartAlpha, 0.0f, pProg.Progress));
				
				yield return CoroutineCaches.NextFrame;
			}
			while(!pProg.Finished);
		}
	
		/// <summary>
		/// Shared fade for entering and leaving. On the way out, the legal buttons lose their
		/// colliders, the splash, title, prompt and legal items fade to 0, and then the black
		/// background fades and is destroyed. On the way in, the colliders return and the black
		/// background fades up before everything else.
		/// </summary>
		private IEnumerator TransitionSplashIntro(bool bTransitionOut)
		{
			if (bTransitionOut)
			{
				if (m_pButton_PrivacyPolicy != null)
					m_pButton_PrivacyPolicy.DisableCollider();
				if (m_pButton_TermsOfService != null)
					m_pButton_TermsOfService.DisableCollider();
				if (m_pButton_LegalInfoTab != null)
					m_pButton_LegalInfoTab.DisableCollider();
				if (m_pButton_LegalInfoBackground != null)
					m_pButton_LegalInfoBackground.DisableCollider();
			}
			else
			{
				if (m_pButton_PrivacyPolicy != null)
					m_pButton_PrivacyPolicy.EnableCollider();
				if (m_pButton_TermsOfService != null)
					m_pButton_TermsOfService.EnableCollider();
				if (m_pButton_LegalInfoTab != null)
					m_pButton_LegalInfoTab.EnableCollider();
				if (m_pButton_LegalInfoBackground != null)
					m_pButton_LegalInfoBackground.EnableCollider();
			}
		
			
			float	fDefaultStartingAlpha = bTransitionOut ? 1.0f : 0.0f;
			float	fDefaultEndingAlpha = bTransitionOut ? 0.0f : 1.0f;
			
			// Snaps the splash and black background to the start alpha before the first frame.
			m_pSplashImageSprite.SetAlpha(fDefaultStartingAlpha);
			m_pBlackBackgroundSprite.SetAlpha(fDefaultStartingAlpha);
			
			// The prompt fades from wherever its pulse left it, not from 1.
			float	fTextStartingAlpha = fDefaultStartingAlpha;
			if (m_pText_TapToContinue != null)
				fTextStartingAlpha = m_pText_TapToContinue.GetAlpha();
			
			yield return CoroutineCaches.NextFrame;
		
			if (!bTransitionOut)
				yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.TransitionToAndFromGame(bTransitionOut), string.Empty));
			
			
			float fFadeOutTransitionTime = m_jRoot.GetFloat("FadeOutTransitionTime");
			float fTransitionTime = 0.0f;
			while(fTransitionTime <= fFadeOutTransitionTime)
			{
				fTransitionTime += Time.deltaTime;
				float fRatio = (fTransitionTime / fFadeOutTransitionTime);
				
				float	fSplashAlpha = Math.GetInterpolatedValue(fDefaultStartingAlpha, fDefaultEndingAlpha, fRatio);
				
				m_pSplashImageSprite.SetAlpha(fSplashAlpha);
				if (m_pTitleSprite != null)
					m_pTitleSprite.SetAlpha(fSplashAlpha);
				
				if (m_pText_TapToContinue != null)
					m_pText_TapToContinue.SetAlpha(Math.GetInterpolatedValue(fTextStartingAlpha, fDefaultEndingAlpha, fRatio));
				
				
				// Legal items use a straight ramp, 1 - ratio out or 0 + ratio in, multiplied by
				// their alpha at creation. Text created at 0.8 gets 0.6 at ratio 0.25 on the way
				// out.
				float fAlphaRatio;
				if (bTransitionOut) fAlphaRatio = fDefaultStartingAlpha - fRatio;
				else				fAlphaRatio = fDefaultStartingAlpha + fRatio;
				
				
				if (m_pText_PrivacyPolicy != null)
					m_pText_PrivacyPolicy.SetAlpha(fAlphaRatio * m_fAlpha_LegalInfoText);
				if (m_pText_TermsOfService != null)
					m_pText_TermsOfService.SetAlpha(fAlphaRatio * m_fAlpha_LegalInfoText);
				if (m_pText_Copyright != null)
					m_pText_Copyright.SetAlpha(fAlphaRatio * m_fAlpha_LegalInfoText);
				if (m_pText_LegalInfoTab != null)
					m_pText_LegalInfoTab.SetAlpha(fAlphaRatio * m_fAlpha_LegalInfoText);
				
				if (m_pButton_LegalInfoTab != null)
					m_pButton_LegalInfoTab.SetAlpha(fAlphaRatio * m_fAlpha_LegalInfoBackground);
				if (m_pButton_LegalInfoBackground != null)
					m_pButton_LegalInfoBackground.SetAlpha(fAlphaRatio * m_fAlpha_LegalInfoBackground);
				
				
				yield return CoroutineCaches.NextFrame;
			}
			
			// The ratio overshoots 1 on the last pass, so the end values are set explicitly.
			m_pSplashImageSprite.SetAlpha(fDefaultEndingAlpha);
			if (m_pText_TapToContinue != null)
				m_pText_TapToContinue.SetAlpha(fDefaultEndingAlpha);
			
			yield return CoroutineCaches.NextFrame;
			
			if (bTransitionOut)
			{
				yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.TransitionToAndFromGame(bTransitionOut), string.Empty));
				
				// Destroy the black background
				if (m_pGO_BlackBackground != null)
				{
					GameObject.DestroyObject(m_pGO_BlackBackground.gameObject);
					m_pGO_BlackBackground = null;
				}
			}
		}
		
		
		/// <summary>
		/// Fades only the black background between its start and end alpha over
		/// FadeToGameTransitionTime, then pins the end value.
		/// </summary>
		private IEnumerator TransitionToAndFromGame(bool bTransitionOut)
		{
			float	fDefaultStartingAlpha = bTransitionOut ? 1.0f : 0.0f;
			float	fDefaultEndingAlpha = bTransitionOut ? 0.0f : 1.0f;
			
			yield return CoroutineCaches.NextFrame;
			
			// Now fade the background back to reality
			float fFadeToGameTransitionTime = m_jRoot.GetFloat("FadeToGameTransitionTime");
			float fTransitionTime = 0.0f;
			while(fTransitionTime <= fFadeToGameTransitionTime)
			{
				fTransitionTime += Time.deltaTime;
				float fRatio = (fTransitionTime / fFadeToGameTransitionTime);
				
				m_pBlackBackgroundSprite.SetAlpha(Math.GetInterpolatedValue(fDefaultStartingAlpha, fDefaultEndingAlpha, fRatio));
				
				yield return CoroutineCaches.NextFrame;
			}
			
			m_pBlackBackgroundSprite.SetAlpha(fDefaultEndingAlpha);
			
			yield return CoroutineCaches.NextFrame;
		}
		
		/// <summary>
		/// Advances the lag by fDeltaTime and maps progress above the offset onto the bar, with the
		/// minimum ratio as a floor. It also cycles the caption; passing 0 redraws without
		/// advancing anything.
		/// </summary>
		private void UpdateProgressBar(float fDeltaTime)
		{
			m_lf0to1Progress.Update(fDeltaTime);
			
			if (m_pProgressBar != null)
			{
				float	fLaggedProgress = m_lf0to1Progress.LaggedValue - m_f0to1Progress_Offset;
				float	fMaxLaggedProgress = 1.0f - m_f0to1Progress_Offset;
				m_pProgressBar.SetProgress(Mathf.Max(m_fProgressBarMinimumRatio, fLaggedProgress / fMaxLaggedProgress));
			}
			
			if (m_pText_Loading != null)
			{
				// Advances at most one caption step per call and adds one cycle period, so a long
				// frame can leave the timer negative. For example, with the timer at -1 and a 0.5
				// s period, the first call steps to index 1 and leaves about -0.5, so the next
				// call steps again.
				m_fEllipseTimer -= fDeltaTime;
			
				if (m_fEllipseTimer < 0.0f)
				{
					m_iEllipseIndex++;
					if (m_iEllipseIndex > 3) m_iEllipseIndex = 0;
					
					m_fEllipseTimer += m_jRoot["EllipseCycleDuration"].AsFloat;
				}
				
				m_pText_Loading.SetText(!m_bShowingDownloading ? m_strLoadingText[m_iEllipseIndex] :
															     m_strDownloadingText[m_iEllipseIndex]);
			}
		}
#endregion
		
		
#region Factories	
		/// <summary>
		/// Builds one full-screen splash sprite under the root and, as a side effect, makes it
		/// m_pSplashImageSprite. The texture name is the base path plus the target size, so base
		/// "Intro" at 1024x768 loads "Intro_1024x768". An index past the end of the list uses the
		/// last screen.
		/// </summary>
		private GameObject CreateSplashImage(int iSplashIndex, float fPosZ, float fAlpha, string strOverrideTexturePath = null)
		{
			GameObject	pImage = new GameObject();
			pImage.transform.parent = m_pGO_Root.transform;
			pImage.transform.position = new Vector3(0.0f, 0.0f, fPosZ);
			pImage.layer = 10;
			pImage.name = "Splash Image";
			
			m_pSplashImageSprite = pImage.AddComponent<tk2dSpriteFromTexture>();
			// One pixel per unit, so one texture pixel spans one world unit.
			m_pSplashImageSprite.spriteCollectionSize.pixelsPerMeter = 1;
			
			StringBuilder pSharedStr = RALREVAN.Util.Text.GetSharedStringBuilder();
			
			if (strOverrideTexturePath != null)
			{
				pSharedStr.Append(strOverrideTexturePath);
			}
			else
			{
				if (iSplashIndex < m_lst_strSplashScreens.Count)
					pSharedStr.Append(m_lst_strSplashScreens[iSplashIndex]);
				else
					pSharedStr.Append(m_lst_strSplashScreens[m_lst_strSplashScreens.Count - 1]);
			}
		
			pSharedStr.AppendFormat("_{0}x{1}", GetTargetWidth(), GetTargetHeight());
		
			string	strSplashScreenIndex = pSharedStr.ToString();
			
			Texture2D	pTexture = null;
			// Only indexed screens come from the bundle; an override path always loads from
			// Resources.
			if (strOverrideTexturePath == null && m_strSplashAssetBundle != null)
				pTexture = (Texture2D)AssetBundles.AssetBundleManager.LoadAsset(m_strSplashAssetBundle, strSplashScreenIndex);
			else
				pTexture = (Texture2D)Resources.Load(strSplashScreenIndex);
			
			m_pSplashImageSprite.Create(m_pSplashImageSprite.spriteCollectionSize, pTexture, tk2dBaseSprite.Anchor.LowerLeft);
			m_pSplashImageSprite.GetSprite().color = new Color(1.0f, 1.0f, 1.0f, fAlpha);
			m_pSplashImageSprite.SetScaleXY(1.0f, 1.0f);
			m_pSplashImageSprite.SetPositionXY(0, 0);
			return pImage;
		}
		
		
		/// <summary>
		/// Tints a white pixel black and scales it to the larger screen dimension on both axes, so
		/// 1920 by 1080 yields a 1920-unit square that covers the screen in either orientation. It
		/// isn't parented to the root, so root offsets don't move it.
		/// </summary>
		private void CreateBlackBackground()
		{
			m_pGO_BlackBackground = new GameObject();
			m_pGO_BlackBackground.transform.position = new Vector3(0, 0, SpriteDepths.Get.SplashScreen_MinDepth + 18);
			m_pGO_BlackBackground.layer = 10;
			m_pGO_BlackBackground.name = "Black Background";
			
			m_pBlackBackgroundSprite = m_pGO_BlackBackground.AddComponent<tk2dSpriteFromTexture>();
			m_pBlackBackgroundSprite.spriteCollectionSize.pixelsPerMeter = 1;
			m_pBlackBackgroundSprite.Create(m_pBlackBackgroundSprite.spriteCollectionSize, Resources.Load("SplashScreens/WhitePixel") as Texture, tk2dBaseSprite.Anchor.LowerLeft);
			m_pBlackBackgroundSprite.GetSprite().color = new Color(0, 0, 0, 1.0f);
			
			float	fMaxScale = Mathf.Max(GetDeviceWidth(), GetDeviceHeight());
			m_pBlackBackgroundSprite.SetScaleXY(fMaxScale, fMaxScale);
			
		}
		
	
		/// <summary>
		/// Creates the caption and the bar under the root on render layer 10, at y = -TargetHeight
		/// like the other bottom-anchored pieces. The push and pop of the render layer have to stay
		/// paired.
		/// </summary>
		private void CreateProgressBar(bool bDownloading)
		{
			MTLTK2D.Get.PushRenderLayer(10);
			
			JSONNode jLoadingText = m_jRoot.GetNode("LoadingText");
			ScreenVector2	svLoadingTextOffset = jLoadingText.GetObject<ScreenVector2>("OffsetFromBar");
			RALREVANText.JSON_TextConfig	jTextConfig = jLoadingText.GetObject<RALREVANText.JSON_TextConfig>("TextConfig");
			RALREVANText.JSON_FontConfig	jFontConfig = jLoadingText.GetObject<RALREVANText.JSON_FontConfig>("FontConfig");
			
			m_pGO_LoadingText = new GameObject();
			m_pGO_LoadingText.transform.parent = m_pGO_Root.transform;
			m_pGO_LoadingText.transform.SetPositionXY(0.0f, -1.0f * GetTargetHeight());
			m_pGO_LoadingText.transform.SetScaleXY(1.0f, 1.0f);
			
			
			// Per-language caption arrays with an English fallback. Both are loaded, so the mode
			// can switch without a rebuild.
			JSONNode jByLanguage = jLoadingText["LoadingText_ByLanguage"];
			m_strLoadingText = jByLanguage.GetStringArray_Optional(this.Language);
			if (m_strLoadingText == null)
				m_strLoadingText = jByLanguage.GetStringArray("English");
			
			jByLanguage = jLoadingText["DownloadingText_ByLanguage"];
			m_strDownloadingText = jByLanguage.GetStringArray_Optional(this.Language);
			if (m_strDownloadingText == null)
				m_strDownloadingText = jByLanguage.GetStringArray("English");
			
			string	strText = null;
			m_iEllipseIndex = 0;
			// Download mode also starts at entry 0, and m_iEllipseIndex is reset in both cases.
			if (bDownloading)
				strText = m_strDownloadingText[0];
			else
				strText = m_strLoadingText[m_iEllipseIndex];
			
			m_pText_Loading = new RALREVANText(jTextConfig, SpriteDepths.Get.SplashScreen_MinDepth + 4, m_pGO_LoadingText.transform,
										  MTLTK2D.Get.CurrentRenderLayer, strText, false, jFontConfig);
			m_pText_Loading.SetPositionXY(svLoadingTextOffset.V2 + m_pProgressBarConfigData.Pos_Background.V2 - new Vector2(m_pText_Loading.GetWidth() * 0.5f, 0.0f));
		
			m_pGO_ProgressBar = new GameObject();
			m_pGO_ProgressBar.transform.parent = m_pGO_Root.transform;
			m_pGO_ProgressBar.transform.SetPositionXY(0.0f, -1.0f * GetTargetHeight());
			m_pGO_ProgressBar.transform.SetScaleXY(1.0f, 1.0f);
			
			m_pProgressBar = new ProgressBar(m_pGO_ProgressBar, m_pProgressBarConfigData, SpriteDepths.Get.SplashScreen_MinDepth + 6, ProgressBar.Orientation.Right, 0.0f);
			
			// The bar's position is the configured background position minus half the background
			// size.
			Vector2 pBackgroundHalfSize = m_pProgressBarConfigData.Size_Background.V2 * 0.5f;
			Vector2 pBackgroundPos = m_pProgressBarConfigData.Pos_Background.V2 - pBackgroundHalfSize;
			
			m_pProgressBar.SetPositionXY(pBackgroundPos);
		
			MTLTK2D.Get.PopRenderLayer();
		}
		
		/// <summary>
		/// Creates the localized prompt on layer 10 at the configured position, using the same y =
		/// -TargetHeight origin as the bar.
		/// </summary>
		private void CreateTapToContinueText()
		{
			JSONNode jTapToContinueText = m_jRoot.GetNode("TapToContinueText");
			ScreenVector2		svScreenPos = jTapToContinueText.GetObject<ScreenVector2>("ScreenPosition");
			RALREVANText.JSON_TextConfig	jTextConfig = jTapToContinueText.GetObject<RALREVANText.JSON_TextConfig>("TextConfig");
			RALREVANText.JSON_FontConfig	jFontConfig = jTapToContinueText.GetObject<RALREVANText.JSON_FontConfig>("FontConfig");
			
			
			MTLTK2D.Get.PushRenderLayer(10);
			
			m_pGO_TapToContinue = new GameObject();
			m_pGO_TapToContinue.transform.parent = m_pGO_Root.transform;
			m_pGO_TapToContinue.transform.SetPositionXY(0.0f, -1.0f * GetTargetHeight());
			m_pGO_TapToContinue.transform.SetScaleXY(1, 1);
			
			m_pText_TapToContinue = new RALREVANText(jTextConfig, SpriteDepths.Get.SplashScreen_MinDepth + 4, m_pGO_TapToContinue.transform,
												MTLTK2D.Get.CurrentRenderLayer, Extensions_String.LocalizeKey("Splash_TapToContinue"), false, jFontConfig);
			m_pText_TapToContinue.SetPositionXY(svScreenPos.V2);
		
			MTLTK2D.Get.PopRenderLayer();
		}
		
		/// <summary>
		/// The title's y is the config y plus the sprite height, then shifted by -TargetHeight,
		/// with a lower-left anchor. For example, y 100, height 50 and target height 768 give -618.
		/// </summary>
		private void CreateTitleSprite()
		{
			JSONNode	jTitleSpriteConfig = m_jRoot.GetNode("TitleSprite");

			m_pTitleImage = new GameObject();
			m_pTitleImage.transform.parent = m_pGO_Root.transform;
			m_pTitleImage.transform.position = new Vector3(0, 0, SpriteDepths.Get.SplashScreen_MinDepth);
			m_pTitleImage.layer = 10;
			m_pTitleImage.name = "Title Image";

			m_pTitleSprite = m_pTitleImage.AddComponent<tk2dSpriteFromTexture>();
			m_pTitleSprite.spriteCollectionSize.pixelsPerMeter = 1;


			string rootAssetName = jTitleSpriteConfig.GetString("Asset");
			string	strSplashScreenIndex = rootAssetName + string.Format("_{0}x{1}", GetTargetWidth(), GetTargetHeight());

			Texture2D	pTexture = null;
			// Unlike a pre-download splash image, the title always uses the bundle when one is
			// configured.
			if (m_strSplashAssetBundle != null)
				pTexture = (Texture2D)AssetBundles.AssetBundleManager.LoadAsset(m_strSplashAssetBundle, strSplashScreenIndex);
			else
				pTexture = (Texture2D)Resources.Load(strSplashScreenIndex);

			m_pTitleSprite.Create(m_pTitleSprite.spriteCollectionSize, pTexture, tk2dBaseSprite.Anchor.LowerLeft);
			m_pTitleSprite.GetSprite().color = new Color(1.0f, 1.0f, 1.0f, 1);
			m_pTitleSprite.SetScaleXY(1.0f, 1.0f);

			Vector2 pos = jTitleSpriteConfig.GetObject<ScreenVector2>("ScreenPosition").V2;
			pos.y += m_pTitleSprite.GetHeight();
			pos.y = -GetTargetHeight() + pos.y;

			m_pTitleSprite.SetPositionXY(pos);
		}
#endregion

#region push to a screen dimensions thing
		/// <summary>
		/// Target sizes come from the tk2d manager's layout; the device sizes below are raw screen
		/// pixels.
		/// </summary>
		private int GetTargetWidth()
		{
			return MTLTK2D.Get.TargetWidth;
		}
		private int GetTargetHeight()
		{
			return MTLTK2D.Get.TargetHeight;
		}
	
		private int GetDeviceWidth()
		{
			return Screen.width;
		}
		private int GetDeviceHeight()
		{
			return Screen.height;
		}
#endregion
		
#region Legal Info
		/// <summary>
		/// Builds the panel, pushes it past its down position by the tab height and slides it back
		/// by the tab height. It waits half a second, then slides fully up. With start S, the
		/// positions go S + offset + tab, then S + offset, then back to S.
		/// </summary>
		private IEnumerator Handle_TransitionInLegalInfo()
		{
			this.CreateLegalInfo();
			
			float	fStartY = m_pParentObject_LegalInfo.transform.GetPositionY();
			float	fOffset = this.GetNormalSlideOffset(false) + this.GetInitialSlideOffset(false);
			this.SetLegalInfoSlidePosition(false, 1.0f, fStartY, fOffset);
			m_bLegalInfoUp = false;
			
			yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.Handle_SlideLegalInfo(true, this.GetInitialSlideOffset(true)), s_strCoroutineContext_LegalInfoSlide));
			
			yield return new WaitForSeconds(0.5f);

			yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.Handle_SlideLegalInfo(true, this.GetNormalSlideOffset(true)), s_strCoroutineContext_LegalInfoSlide));
		}
		
		private void CreateLegalInfo()
		{
			MTLTK2D.Get.PushRenderLayer(10);
				m_pParentObject_LegalInfo = new GameObject();
				m_pParentObject_LegalInfo.transform.parent = m_pGO_Root.transform;
				m_pParentObject_LegalInfo.transform.SetPositionXY(0.0f, -1.0f * GetTargetHeight());
				m_pParentObject_LegalInfo.transform.SetScaleXY(1.0f, 1.0f);
				
				
				//Privacy Policy
				ScreenNineGridBorders	pButtonBorders = m_jRoot.GetObject<ScreenNineGridBorders>("Borders_Buttons");
				ScreenVector2			pButtonExtraSize = m_jRoot.GetObject<ScreenVector2>("ExtraSize_Buttons");
				
				RALREVANText.JSON_TextConfig	pTextConfig = m_jRoot.GetObject<RALREVANText.JSON_TextConfig>("TextConfig_Privacy");
				m_pText_PrivacyPolicy = new RALREVANText(pTextConfig, SpriteDepths.Get.SplashScreen_MinDepth + 1, m_pParentObject_LegalInfo.transform, MTLTK2D.Get.CurrentRenderLayer,
													Extensions_String.LocalizeKey("Splash_PrivacyPolicy"));
				m_pButton_PrivacyPolicy = TK2DFactory.Get.CreateSlicedButton(null, "WhiteSquare_BlackBorder_MiddleCenter", "BlackSquare_WhiteBorder_MiddleCenter", 
																		     pButtonBorders, tk2dBaseSprite.Anchor.MiddleLeft, 
																		     null, null, SpriteDepths.Get.SplashScreen_MinDepth + 2, null, null, null, null, this.OnClick_PrivacyPolicy, 
																		     m_pParentObject_LegalInfo.transform);
				
				// Each button is its text size plus padding. Privacy is left-anchored and shifted
				// left by half the padding; terms is right-anchored and shifted right.
				m_pButton_PrivacyPolicy.SetDimensions(m_pText_PrivacyPolicy.GetSize() + pButtonExtraSize.V2);
				m_pButton_PrivacyPolicy.SetPositionXY(pTextConfig.Pos.V2 - new Vector2(0.5f * pButtonExtraSize.V2.x, 0.0f));
				
				
				//Terms of Service
				pTextConfig = m_jRoot.GetObject<RALREVANText.JSON_TextConfig>("TextConfig_TermsOfService");
				m_pText_TermsOfService = new RALREVANText(pTextConfig, SpriteDepths.Get.SplashScreen_MinDepth + 1, m_pParentObject_LegalInfo.transform, MTLTK2D.Get.CurrentRenderLayer,
													 Extensions_String.LocalizeKey("Splash_TermsOfService"));
				m_pButton_TermsOfService = TK2DFactory.Get.CreateSlicedButton(null, "WhiteSquare_BlackBorder_MiddleCenter", "BlackSquare_WhiteBorder_MiddleCenter", 
																		      pButtonBorders, tk2dBaseSprite.Anchor.MiddleRight, 
																		      null, null, SpriteDepths.Get.SplashScreen_MinDepth + 2, null, null, null, null, this.OnClick_TermsOfService, 
																		      m_pParentObject_LegalInfo.transform);
				
				m_pButton_TermsOfService.SetDimensions(m_pText_TermsOfService.GetSize() + pButtonExtraSize.V2);
				m_pButton_TermsOfService.SetPositionXY(pTextConfig.Pos.V2 + new Vector2(0.5f * pButtonExtraSize.V2.x, 0.0f));
				
				
				//Copyright
				pTextConfig = m_jRoot.GetObject<RALREVANText.JSON_TextConfig>("TextConfig_Copyright");
				m_pText_Copyright = new RALREVANText(pTextConfig, SpriteDepths.Get.SplashScreen_MinDepth + 1, m_pParentObject_LegalInfo.transform, MTLTK2D.Get.CurrentRenderLayer,
												Extensions_String.LocalizeKey("Splash_Copyright"));
				
				
				//Info background
				List<int>	pColor = m_jRoot.GetIntList("Color_LegalInfoBackground");
				ScreenVector2	 pSize = m_jRoot.GetObject<ScreenVector2>("ExtraSize_LegalInfoBackground");
				m_pButton_LegalInfoBackground = TK2DFactory.Get.CreateSlicedButton(null, "WhiteSquare_MiddleCenter", "WhiteSquare_MiddleCenter", 
																		           pButtonBorders, tk2dBaseSprite.Anchor.UpperCenter, 
																		           null, null, SpriteDepths.Get.SplashScreen_MinDepth + 3, null, null, null, null, null, 
																		           m_pParentObject_LegalInfo.transform);
				
				m_pButton_LegalInfoBackground.SetColor(pColor.ToColor());

				Vector2 vLowerLeft = new Vector2(GetTargetWidth() / 2, m_pText_Copyright.GetPositionY() + m_pText_Copyright.GetPositionOfLine_First(TextAlignmentOptions.Top).y) + pSize.V2;
				Vector2	vDims = new Vector2(GetTargetWidth(), 0);
				vDims.y = GetTargetHeight();
				vLowerLeft = vLowerLeft.GetRoundedVector();
				vDims = vDims.GetRoundedVector();
				
				// The background spans the full target width and height from that anchor.
				m_pButton_LegalInfoBackground.SetDimensions(vDims);
				m_pButton_LegalInfoBackground.SetPositionXY(vLowerLeft);

				//Privacy Policy / Terms of Service Tab
				pTextConfig = m_jRoot.GetObject<RALREVANText.JSON_TextConfig>("TextConfig_LegalInfoTab");
				m_pText_LegalInfoTab = new RALREVANText(pTextConfig, SpriteDepths.Get.SplashScreen_MinDepth + 1, m_pParentObject_LegalInfo.transform, MTLTK2D.Get.CurrentRenderLayer,
												Extensions_String.LocalizeKey("Splash_LegalInfoTab"));
				m_pText_LegalInfoTab.SetPositionXY(m_pText_Copyright.GetPositionXY() + m_pText_Copyright.GetPositionOfLine_First(TextAlignmentOptions.Top) + pTextConfig.Pos.V2);
				
				string			strAsset = m_jRoot.GetString("Asset_LegalInfoTab");
				ScreenNineGridBorders pBorders = m_jRoot.GetObject<ScreenNineGridBorders>("Borders_LegalInfoTab");
				
				ScreenFloat		pHeight = m_jRoot.GetObject<ScreenFloat>("Height_LegalInfoTab");
				ScreenVector2	 pExtraSize = m_jRoot.GetObject<ScreenVector2>("ExtraSize_LegalInfoTab");
				
				m_pButton_LegalInfoTab = TK2DFactory.Get.CreateSlicedButton(null, strAsset, strAsset, 
																		    pBorders, tk2dBaseSprite.Anchor.LowerCenter, 
																		    null, null, SpriteDepths.Get.SplashScreen_MinDepth + 2, null, null, null, null, OnClick_LegalInfoTab, 
																		    m_pParentObject_LegalInfo.transform);
				
				m_pButton_LegalInfoTab.SetColor(pColor.ToColor());
		
				vDims = new Vector2(m_pText_LegalInfoTab.GetSize().x, pHeight.Float) + pExtraSize.V2;
				m_pButton_LegalInfoTab.SetDimensions(vDims.GetRoundedVector());
				// The tab shares the same point with a lower-centre anchor, so its bottom edge
				// meets the background's top edge.
				m_pButton_LegalInfoTab.SetPositionXY(vLowerLeft);
				
				
				m_fTime_LegalInfoSlide = m_jRoot.GetFloat("Time_LegalInfoSlide");
				m_bLegalInfoUp = true;
				
				// These alphas are captured here to scale TransitionSplashIntro's fades.
				m_fAlpha_LegalInfoText = m_pText_Copyright.GetAlpha();
				m_fAlpha_LegalInfoBackground = m_pButton_LegalInfoBackground.GetAlpha();
				
				// The slide distance runs from that top edge to the target height, so a height of
				// 768 with the top at 200 gives 568.
				m_fOffset_LegalInfoSlide = MTLTK2D.Get.TargetHeight - vLowerLeft.y;
				
				
				MTLTK2D.Get.PopRenderLayer();
				
				
				// The button sprites become invisible after the alphas are captured; their text
				// stays visible.
				m_pButton_PrivacyPolicy.SetAlpha(0.0f);
				m_pButton_TermsOfService.SetAlpha(0.0f);
		}
		
		private void DestroyLegalInfo()
		{
			// Stops slide coroutines before destroying, so none moves a destroyed parent, and
			// clears the sliding flag they would otherwise have cleared.
			this.StopAllTrackedCoroutinesForContext(s_strCoroutineContext_LegalInfoSlide);
			m_bSlidingLegalInfo = false;
		
			MTLTK2D.SafeDestroy(ref m_pButton_PrivacyPolicy);
			MTLTK2D.SafeDestroy(ref m_pButton_TermsOfService);
			MTLTK2D.SafeDestroy(ref m_pButton_LegalInfoTab);
			
			RALREVANEngine.SafeDestroy(ref m_pText_PrivacyPolicy);
			RALREVANEngine.SafeDestroy(ref m_pText_TermsOfService);
			RALREVANEngine.SafeDestroy(ref m_pText_Copyright);
			RALREVANEngine.SafeDestroy(ref m_pText_LegalInfoTab);
			
			MTLTK2D.SafeDestroy(ref m_pButton_LegalInfoBackground);
			
			MTLTK2D.SafeDestroy(ref m_pParentObject_LegalInfo);
		}


		//URL Launch stuff
		private void OnClick_PrivacyPolicy(tk2dUIItem pItem)
		{						
			// Reads the link from the config at click time.
			Application.OpenURL((string)m_jRoot["PrivacyPolicy_URL"]);
		}

		private void OnClick_TermsOfService(tk2dUIItem pItem)
		{
			Application.OpenURL((string)m_jRoot["TermsOfService_URL"]);			
		}

		private void OnClick_LegalInfoTab(tk2dUIItem pItem)
		{
			// Toggles the panel only while waiting on the tap screen and not mid-slide. Lowering
			// the panel brings the prompt back, and raising it hides the prompt.
			if (!m_bSlidingLegalInfo && m_bWaitForTap && m_bOnTapToContinueScreen)
			{
				if (m_bLegalInfoUp)
					RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.Handle_ShowTapToContinue(), string.Empty));
				else 
					RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.Handle_HideTapToContinue(), string.Empty));
					
				RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.Handle_SlideLegalInfo(!m_bLegalInfoUp, this.GetNormalSlideOffset(!m_bLegalInfoUp)), s_strCoroutineContext_LegalInfoSlide));
			}
		}
		

		/// <summary>
		/// Checks the screen after the current one. With lowest index 3 and current index 2,
		/// localized text has to be ready, and every atlas listed for index 3 has to be loaded.
		/// Indices with no entry pass.
		/// </summary>
		private bool IsSafeToIncrementSplashIndex()
		{
			if (m_iLowestSplashIndexRequiringLocalizedText == m_iSplashIndex + 1 &&
			    !LocalizedTextManager.Get.IsInitialized())
				return false;
			
			string[]	aryAtlasesNeeded = m_dct_iSplashIndex_to_ary_strAtlasesRequired.TryGetValueOrReturnDefault(m_iSplashIndex + 1);
			if (aryAtlasesNeeded != null)
			{
				foreach(var strAtlas in aryAtlasesNeeded)
				{
					if (!MTLTK2D.Get.IsSpriteCollectionLoadedFromResources(strAtlas))
					{
						return false;
					}
				}
				
				return true;
			}
			else
			{
				return true;
			}
		}
		

		/// <summary>
		/// Up moves by the negated slide distance and down by the positive one.
		/// GetInitialSlideOffset does the same with the tab height.
		/// </summary>
		private float	GetNormalSlideOffset(bool bSlideUp)
		{
			return bSlideUp ? -m_fOffset_LegalInfoSlide : m_fOffset_LegalInfoSlide;
		}
		
		private float	GetInitialSlideOffset(bool bSlideUp)
		{
			return bSlideUp ? -m_pButton_LegalInfoTab.GetHeight() : m_pButton_LegalInfoTab.GetHeight();
		}
		
		/// <summary>
		/// Slides from the current Y by fOffset over the configured time. The up flag changes at
		/// the start, so state checks see the target state while m_bSlidingLegalInfo blocks further
		/// clicks.
		/// </summary>
		private IEnumerator Handle_SlideLegalInfo(bool bSlideUp, float fOffset)
		{
			m_bSlidingLegalInfo = true;
			m_bLegalInfoUp = bSlideUp;
		
			float	fStartY = m_pParentObject_LegalInfo.transform.GetPositionY();
			
			Progressor_0to1	pProg = new Progressor_0to1(m_fTime_LegalInfoSlide);
			do {
				pProg.Update(RALREVANEngine.Get.DeltaTime);
				this.SetLegalInfoSlidePosition(bSlideUp, pProg.Progress, fStartY, fOffset);		
				yield return CoroutineCaches.NextFrame;
			}
			while (!pProg.Finished);
			
			m_bSlidingLegalInfo = false;
		}
		
		/// <summary>
		/// Places the panel at the interpolated point between fStartY and fStartY + fOffset. The
		/// direction comes from the sign of fOffset, not from bSlideUp.
		/// </summary>
		private void SetLegalInfoSlidePosition(bool bSlideUp, float fProgress, float fStartY, float fOffset)
		{					
			float	fEndY = fStartY + fOffset;
		
			float	fY = Math.GetInterpolatedValue(fStartY, fEndY, fProgress);
			m_pParentObject_LegalInfo.transform.SetPositionY(fY);
		}
#endregion
	}
}
