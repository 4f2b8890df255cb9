namespace Game
{

using RALREVAN;
using RALREVAN.TK2D;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;




public class CinematicSystem : GameComponent
{
  /// <summary>
  /// The most recently constructed instance becomes the one returned by Get.
  /// </summary>
  public CinematicSystem() { s_instance = this; }
  ~CinematicSystem() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
  static CinematicSystem() { }
  private static CinematicSystem s_instance;
  public static CinematicSystem Get { get { return s_instance; } }

  //--------------------------------
  ///Startup
  public void Load()
  {
    m_pConfig = JSONData.Get.Tuning_Game.Cinematic;

    foreach (var pAtlasToLoad in m_pConfig.AtlasesToLoad)
    {
      if (pAtlasToLoad.AssetBundleName != null)
      {
        var strAtlasID = MTLTK2D.Get.LoadSpriteCollectionManually(
                                        pAtlasToLoad.AssetBundleName.String,
                                        pAtlasToLoad.DataFilePath.String,
                                        pAtlasToLoad.TextureFilePath.String, true);
      // Loaded atlas IDs are kept so Shutdown can unload each one.
      m_lst_strLoadedAtlases.Add(strAtlasID);
      }
      else
      {
        var strAtlasID = MTLTK2D.Get.LoadSpriteCollectionManually(
                                        pAtlasToLoad.DataFilePath.String,
                                        pAtlasToLoad.TextureFilePath.String, true);
      m_lst_strLoadedAtlases.Add(strAtlasID);
      }
    }
  }

  //--------------------------------
  ///Startup
  public void Initialize()
  {
    GatherAllTutorialSteps();

    // Both black plates are created in render layer 10. The backplate is given depth 10 and the
    // skip plate depth 0.
    MTLTK2D.Get.PushRenderLayer(10);
    m_pSprite_BlackBackplate = TK2DFactory.Get.CreateSprite(null, "WhiteSquare_UpperLeft", 10, MTLTK2D.Get.ParentObject.transform);
    m_pSprite_BlackBackplate.SetColor(Color.black);
    m_pSprite_BlackBackplate.SetScaleForSize(MTLTK2D.Get.ScreenWidth, MTLTK2D.Get.ScreenHeight);

    m_pSprite_BlackSkipFrontPlate = TK2DFactory.Get.CreateSprite(null, "WhiteSquare_UpperLeft", 0, MTLTK2D.Get.ParentObject.transform);
    m_pSprite_BlackSkipFrontPlate.SetColor(Color.black);
    m_pSprite_BlackSkipFrontPlate.SetScaleForSize(MTLTK2D.Get.ScreenWidth, MTLTK2D.Get.ScreenHeight);
    // The skip plate starts transparent and is raised only by Handle_Skip.
    m_pSprite_BlackSkipFrontPlate.SetAlpha(0);
    MTLTK2D.Get.PopRenderLayer();

    m_pCamera_Blur_Persp = Prefabs.Get.CinematicCamera_Blur_Persp.InstantiateFromPrefab();
    m_pCamera_NeverBlur_Persp = Prefabs.Get.CinematicCamera_NeverBlur_Persp.InstantiateFromPrefab();
    m_pCamera_Blur_Ortho = Prefabs.Get.CinematicCamera_Blur_Ortho.InstantiateFromPrefab();
    m_pCamera_NeverBlur_Ortho = Prefabs.Get.CinematicCamera_NeverBlur_Ortho.InstantiateFromPrefab();

    m_pBlurEffect_Ortho = m_pCamera_Blur_Ortho.GetComponent<BlurOptimized>();
    m_pBlurEffect_Persp = m_pCamera_Blur_Persp.GetComponent<BlurOptimized>();

    m_pRootObject_Perspective = new GameObject("Cinematic Perspective");
    // Places the perspective root at the distance where the full-screen landscape height fills the
    // camera's vertical field of view, d = h / (2·tan(fov/2)). With h = 768 and fov = 60°, d = 768
    // / (2·0.577) ≈ 665, so one world unit maps to one screen unit at that plane.
    float fDepth = RALREVAN.TK2D.JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen_Landscape.V2.y / (2.0f * Mathf.Tan(0.5f * m_pCamera_Blur_Persp.GetComponent<Camera>().fieldOfView * Mathf.Deg2Rad));
    m_pRootObject_Perspective.transform.Translate(0, 0, fDepth);

    m_pRootObject_Orthographic = MTLTK2D.Get.CreateEmptyGameObject("Cinematic Orthographic", null);

    m_pButton_TouchInterceptor = StandardWidgets.Get.CreateSlicedButton(null, 0, null, null, m_pRootObject_Orthographic.transform,
      tk2dBaseSprite.Anchor.UpperLeft, new Vector2(0, 0), m_pConfig.Size_TouchInterceptor.V2, true, true);
    m_pButton_TouchInterceptor.SetColor(Color.black);
    m_pButton_TouchInterceptor.SetAlpha(0);
    // Touch input stays off until Handle_WaitForCinematicFinish starts the cinematic.
    m_pButton_TouchInterceptor.DisableCollider();

    // The first scene is set up immediately, but it only advances once m_bIsRunning is set.
    InitializeScene(0);
  }

  //--------------------------------
  ///Gameloop
  public override void Update(float fDeltaTime)
  {
    base.Update(fDeltaTime);

    if (m_bIsRunning)
    {
      UpdateScene(fDeltaTime);

      var pSkipConfig = m_pConfig.SkipSettings;
      if (m_iSceneIndex == pSkipConfig.Button_FadeIn_SceneIndex &&
          m_fPresentationTimer >= pSkipConfig.Button_FadeIn_Delay)
      {
        // The skip button is requested only once per cinematic.
        if (!m_bCreatedSkipButton)
        {
          RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SkipButtonManager.Get.ShowSkipButton(SkipButtonManager.Context.Cinematic), string.Empty));
          m_bCreatedSkipButton = true;
        }
      }
        //this else if clause makes it so the skip button doesnt fade out too early.
        //the transition could start too early because the skipbuttonmanager takes longer to transition out the skip button.
      else if(m_iSceneIndex == pSkipConfig.Button_FadeOut_SceneIndex &&  
              m_fPresentationTimer >= pSkipConfig.Button_FadeOut_Delay &&
              SkipButtonManager.Get.DoesSkipButtonExist() &&
              !SkipButtonManager.Get.IsSkipButtonTransitioningOut())
      {
        RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SkipButtonManager.Get.HideSkipButton(), string.Empty));
      }
    }
  }

  //--------------------------------
  ///Shutdown
  public void Shutdown()
  {
    StopAllTrackedCoroutines();

    foreach (var strAtlasID in m_lst_strLoadedAtlases)
    {
      MTLTK2D.Get.UnloadSpriteCollectionFromResources(strAtlasID);
    }
    m_lst_strLoadedAtlases.Clear();

    // Setting this to null makes later step logs and skip reports leave the list alone.
    m_lst_strAllTutorialSteps = null;

    /// General Variables
    m_iSceneIndex = -1;
    SetTextIndex(-1);
    m_dct_strImageID_to_pImages.Clear();
    m_dct_pSprite_to_vStartScreenPos.Clear();
    m_dct_pSprite_to_vStartWorldPos.Clear();
    m_dct_pSprite_to_vStartWorldRot.Clear();
    m_pConfig = null;

    /// Destroy sprites
    RALREVANEngine.SafeDestroyAndClear(m_lst_pSprites);

    /// Destroy cameras
    MTLTK2D.SafeDestroy(ref m_pRootObject_Orthographic);
    MTLTK2D.SafeDestroy(ref m_pRootObject_Perspective);
    RALREVANEngine.SafeDestroy(ref m_pCamera_Blur_Persp);
    RALREVANEngine.SafeDestroy(ref m_pCamera_NeverBlur_Persp);
    RALREVANEngine.SafeDestroy(ref m_pCamera_Blur_Ortho);
    RALREVANEngine.SafeDestroy(ref m_pCamera_NeverBlur_Ortho);
    MTLTK2D.SafeDestroy(ref m_pSprite_BlackBackplate);
    MTLTK2D.SafeDestroy(ref m_pSprite_BlackSkipFrontPlate);
    MTLTK2D.SafeDestroy(ref m_pButton_TouchInterceptor);

    m_bIsRunning = false;
  }

  public IEnumerator Handle_WaitForCinematicFinish()
  {
    m_bIsRunning = true;
    // Enabling the collider lets the interceptor take touches only while the cinematic runs.
    m_pButton_TouchInterceptor.EnableCollider();

    do
    {
      yield return CoroutineCaches.NextFrame;
    } while (m_iSceneIndex != -1 || (m_bSkipPressed && !(m_bSkipComplete)));
  }

  public void Notify_SkipButtonClicked()
  {
    RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_Skip(), string.Empty));
  }

  private void InitializeScene(int iSceneIndex)
  {
    m_iSceneIndex = iSceneIndex;

    var pScenePresentation = m_pConfig.ScenePresentations[m_iSceneIndex];
    var pSceneImages = m_pConfig.SceneImages[m_iSceneIndex];

    LogTutorialStep(pScenePresentation.AnalyticEvent, false);

    // The scene timer counts down to the next scene, while the presentation timer counts up and
    // drives every timed effect.
    m_fSceneTimer = pScenePresentation.Duration;
    m_fPresentationTimer = 0;

    if (pSceneImages.Images_Blur != null)
    {
      InitializeImages(pSceneImages.Images_Blur,
                      UnityEngine.LayerMask.NameToLayer("Cinematic_Blur_Ortho"),
                      UnityEngine.LayerMask.NameToLayer("Cinematic_Blur_Persp"));
    }

    if (pSceneImages.Images_NeverBlur != null)
    {
      InitializeImages(pSceneImages.Images_NeverBlur,
                      UnityEngine.LayerMask.NameToLayer("Cinematic_NeverBlur_Ortho"),
                      UnityEngine.LayerMask.NameToLayer("Cinematic_NeverBlur_Persp"));
    }

    if (pScenePresentation.TextPresentations != null)
    {
      InitializeText(0, pScenePresentation.TextPresentations);
    }

    // Blur is switched off at scene start unless the scene blurs toward a nonzero size.
    if (pScenePresentation.CameraBlur == null || Mathf.Approximately(pScenePresentation.CameraBlur.EndBlurSize, 0))
    {
      SetCameraBlur(false, 0);
    }

    // Once a skip has faded to black, the backplate stays transparent for any scene that is still
    // set up.
    if (!m_bSkipFadeToBlackComplete)
    {
      // A scene with a fade-in starts behind an opaque backplate, which the fade-in then reveals.
      m_pSprite_BlackBackplate.SetAlpha(pScenePresentation.FadeInProperty == null ? 0 : 1);
    }

    // Image presentation, scene fades and blur hold until this delay has run out. Captions and the
    // scene timer keep running during it.
    m_fImageDelayTimer = pScenePresentation.ImageUpdateDelay;
  }

  private void ShutdownScene()
  {
    SetCameraBlur(false, 0);
    SetTextIndex(-1);
    m_dct_strImageID_to_pImages.Clear();
    RALREVANEngine.SafeDestroyAndClear(m_lst_pSprites);
    m_bFinishedFadingIn = false;
    m_fFadeTimer = 0.0f;
  }

  private void UpdateScene(float fDeltaTime)
  {
    if (m_iSceneIndex == -1)
    {
      return;
    }

    m_fSceneTimer -= fDeltaTime;
    if (m_fSceneTimer <= 0)
    {
      ShutdownScene();

      // After the last scene ends, an index of -1 is the finish signal that
      // Handle_WaitForCinematicFinish waits for.
      if (m_pConfig.SceneImages.Length == (m_iSceneIndex + 1))
      {
        m_iSceneIndex = -1;
        return;
      }

      // The next scene starts in the same frame, so the text and presentation updates below
      // already run against the new scene.
      InitializeScene(m_iSceneIndex + 1);
    }

    if (m_iTextIndex != -1)
    {
      UpdateText(fDeltaTime);
    }

    m_fImageDelayTimer -= fDeltaTime;
    if (m_fImageDelayTimer <= 0)
    {
      UpdatePresentation(fDeltaTime);
    }
  }

  private void InitializeImages(JSON_Tuning_Game.JSON_Cinematic.JSON_Cinematic_SceneImages.JSON_CinematicImages[] ary_pImagesConfig,
                                int iRenderLayer_Ortho, int iRenderLayer_Persp)
  {
    float fDepth = 0.0f;
    for (int i = 0; i < ary_pImagesConfig.Length; ++i)
    {
      var pImagesConfig = ary_pImagesConfig[i];
      RALREVANBaseSprite pSprite = null;

      if (pImagesConfig.ScreenPosition != null)
      {
        MTLTK2D.Get.PushRenderLayer(iRenderLayer_Ortho);
        pSprite = CreateSprite(pImagesConfig.Asset, fDepth, m_pRootObject_Orthographic.transform);
        pSprite.SetPositionXY(pImagesConfig.ScreenPosition.V2);
        // Each screen-positioned image in the array gets its own depth, one lower than the image
        // before it.
        fDepth -= 1;
        MTLTK2D.Get.PopRenderLayer();

        pSprite.SetScaleXY(pImagesConfig.Scale.V2);
        // Pan reads these start positions, so any ImageID that is panned must be
        // screen-positioned, or the lookup throws.
        m_dct_pSprite_to_vStartScreenPos.Add(pSprite, pSprite.GetPositionXY());
      }
      else if (pImagesConfig.WorldPosition != null)
      {
        MTLTK2D.Get.PushRenderLayer(iRenderLayer_Persp);
        pSprite = CreateSprite(pImagesConfig.Asset, 0, m_pRootObject_Perspective.transform);
        pSprite.GetTransform().localPosition = pImagesConfig.WorldPosition.V3;

        if (pImagesConfig.WorldRotation != null)
        {
          var quat = new Quaternion();
          quat.eulerAngles = pImagesConfig.WorldRotation.V3;
          pSprite.GetTransform().localRotation = quat;
        }

        MTLTK2D.Get.PopRenderLayer();

        // Move reads these start transforms, so any ImageID that is moved must be
        // world-positioned.
        m_dct_pSprite_to_vStartWorldPos.Add(pSprite, pSprite.GetTransform().localPosition);
        m_dct_pSprite_to_vStartWorldRot.Add(pSprite, pSprite.GetTransform().localRotation.eulerAngles);
      }

      if (pImagesConfig.Size != null)
      {
        // Size overrides the Scale applied above for screen images.
        pSprite.SetScaleForSize(pImagesConfig.Size.V2);
      }

      if(pImagesConfig.Color != null)
      {
        pSprite.SetColor(pImagesConfig.Color.ToColor());
      }

      m_lst_pSprites.Add(pSprite);

      if (!(string.IsNullOrEmpty(pImagesConfig.ImageID)))
      {
        // Images sharing an ImageID are grouped, so one presentation entry drives all of them.
        var lstSprites = m_dct_strImageID_to_pImages.TryGetValueOrInsertAndReturnNew(pImagesConfig.ImageID);
        lstSprites.Add(pSprite);
      }
    }
  }

  private void InitializeText(int iTextIndex, JSON_Tuning_Game.JSON_Cinematic.JSON_Cinematic_TextPresentation[] ary_pTextConfigs)
  {
    SetTextIndex(iTextIndex);
    m_fTextTimer = ary_pTextConfigs[iTextIndex].Delay;
    if(iTextIndex > 0)
    {
      // From the second caption on, the delay counts from when the previous caption was shown, not
      // from scene start. With Delay 0.5 and a previous Duration of 3, the caption appears 3.5 s
      // after the previous one.
      m_fTextTimer += ary_pTextConfigs[m_iTextIndex - 1].Duration;
    }
  }

  private void SetTextIndex(int iIndex)
  {
    m_iTextIndex = iIndex;
  }

  private void CreatePresentationText(int iTextIndex, JSON_Tuning_Game.JSON_Cinematic.JSON_Cinematic_TextPresentation[] ary_pTextConfigs)
  {
    var pTextConfig = ary_pTextConfigs[m_iTextIndex];
    var pPresentationConfig = new FloatingTextPresentationManager.PresentationConfig(
                                pTextConfig.Duration, 
                                pTextConfig.FadeOutTime, 
                                pTextConfig.Duration - pTextConfig.FadeOutTime, 
                                pTextConfig.FadeInTime);

    m_strUniqueTextID = "CinematicText_" + m_iTextIndex.ToString() + "_Scene" + m_iSceneIndex.ToString();
    var strText = pTextConfig.TextKey.LocalizeKey();
    LogTutorialStep(pTextConfig.AnalyticEvent, false);
    FloatingTextPresentationManager.Get.PresentText(m_strUniqueTextID, strText, pTextConfig.TextContext, pPresentationConfig);
  }

  private void LogTutorialStep(string strEvent, bool bSkipped)
  {
    if (strEvent != null)
    {
      // Enum.Parse throws if the configured event name is not a TutorialStep member, so every
      // AnalyticEvent in the config must match a member name exactly.
      var cEvent = (TutorialStep)(System.Enum.Parse(typeof(TutorialStep), strEvent));
      TutorialManager.Get.LogTutorialStep(cEvent, bSkipped);

      if (m_lst_strAllTutorialSteps != null)
      {
        // Removing logged steps leaves only the unplayed ones for the skip report. Remove drops
        // one occurrence at a time, so a step listed twice must be logged twice before it leaves
        // the list.
        m_lst_strAllTutorialSteps.Remove(strEvent);
      }
    }
  }

  private void GatherAllTutorialSteps()
  {
    m_lst_strAllTutorialSteps = new List<string>();

    foreach (var pScenePresentation in m_pConfig.ScenePresentations)
    {
      if (pScenePresentation.AnalyticEvent != null)
      {
        m_lst_strAllTutorialSteps.Add(pScenePresentation.AnalyticEvent);
      }

      if (pScenePresentation.TextPresentations != null)
      {
        foreach (var pTextPresentation in pScenePresentation.TextPresentations)
        {
          if (pTextPresentation.AnalyticEvent != null)
          {
            m_lst_strAllTutorialSteps.Add(pTextPresentation.AnalyticEvent);
          }
        }
      }
    }

    // Sorting sets the order in which remaining steps are reported on skip.
    m_lst_strAllTutorialSteps.Sort();
  }

  private void SendAllRemainingTutorialStepsAsSkipped()
  {
    if(m_lst_strAllTutorialSteps != null)
    {
      // Iterates over a copy because LogTutorialStep removes entries from the list being walked.
      foreach (var strAnalyticEvent in new List<string>(m_lst_strAllTutorialSteps))
      {
        LogTutorialStep(strAnalyticEvent, true);
      }
      // After the skip report the list is null, so a later log or a second skip reports nothing
      // more as skipped.
      m_lst_strAllTutorialSteps = null;
    }
  }

  private void UpdateText(float fDeltaTime)
  {
    m_fTextTimer -= fDeltaTime;
    if (m_fTextTimer <= 0)
    {
      var ary_pTextConfigs = m_pConfig.ScenePresentations[m_iSceneIndex].TextPresentations;
      CreatePresentationText(m_iTextIndex, ary_pTextConfigs);

      if (ary_pTextConfigs.Length == (m_iTextIndex + 1))
      {
        SetTextIndex(-1);
        return;
      }

      InitializeText(m_iTextIndex + 1, ary_pTextConfigs);
    }
  }

  private void UpdatePresentation(float fDeltaTime)
  {
    m_fPresentationTimer += fDeltaTime;

    var pScenePresentation = m_pConfig.ScenePresentations[m_iSceneIndex];
    
    if (pScenePresentation.FadeInProperty != null && !m_bFinishedFadingIn)
    {
      UpdateSceneFadeIn(fDeltaTime);
    }

    if (pScenePresentation.ImagePresentations != null)
    {
      foreach (var pImagePresentation in pScenePresentation.ImagePresentations)
      {
        if (pImagePresentation.PanConfig != null)
        {
          UpdatePanPresentation(m_fPresentationTimer, pImagePresentation.ImageID, pImagePresentation.PanConfig);
        }

        if (pImagePresentation.MoveConfig != null)
        {
          UpdateMovePresentation(m_fPresentationTimer, pImagePresentation.ImageID, pImagePresentation.MoveConfig);
        }

        if (pImagePresentation.ZoomConfig != null)
        {
          UpdateZoomPresentation(m_fPresentationTimer, pImagePresentation.ImageID, pImagePresentation.ZoomConfig);
        }

        if (pImagePresentation.FadeConfig != null)
        {
          UpdateFadePresentation(m_fPresentationTimer, pImagePresentation.ImageID, pImagePresentation.FadeConfig);
        }
      }
    }

    if (pScenePresentation.CameraBlur != null)
    {
      UpdateCameraBlur(m_fPresentationTimer, pScenePresentation);
    }

    // Scene fade-out begins once the remaining scene time is no more than the fade duration. A 1 s
    // fade in a 5 s scene starts at 4 s.
    if (pScenePresentation.FadeOutProperty != null && pScenePresentation.FadeOutProperty.FadeDuration >= m_fSceneTimer)
    {
      UpdateSceneFadeOut(fDeltaTime);
    }
  }

  private void UpdatePanPresentation(float fTime, string strImageID,
                                      JSON_Tuning_Game.JSON_Cinematic.JSON_ImagePresentation_PanConfig pPanConfig)
  {
    var lstSprites = m_dct_strImageID_to_pImages.TryGetValueOrReturnDefault(strImageID); 
    var fTotalDuration = pPanConfig.Duration + pPanConfig.Delay;
    if (fTime >= pPanConfig.Delay &&
        fTime <= fTotalDuration)
    {
      var fTimer = fTime - pPanConfig.Delay;

      foreach (var pSprite in lstSprites)
      {
        //Start from Vector2.zero to make everything relative to the initial start position instead of setting
        //the end offset arbitrarily.
        var vOffset = RALREVAN.Util.Math.GetInterpolatedVectorPosition(Vector2.zero, pPanConfig.EndOffset.V2, fTimer / pPanConfig.Duration, true);

        //This is now equal to "offset to update" + "offset to start the offset at"
        if (pPanConfig.StartingOffset != null)
        {
          vOffset += pPanConfig.StartingOffset.V2;
        }
        pSprite.SetPositionXY(m_dct_pSprite_to_vStartScreenPos[pSprite] + vOffset);
      }
    }
    else if (fTime > fTotalDuration)
    {
      foreach(var pSprite in lstSprites)
      {
        // After the pan ends, the sprite rests at start plus EndOffset plus any StartingOffset.
        var vEndOffset = pPanConfig.EndOffset.V2;
        if (pPanConfig.StartingOffset != null)
        {
          vEndOffset += pPanConfig.StartingOffset.V2;
        }
        pSprite.SetPositionXY(m_dct_pSprite_to_vStartScreenPos[pSprite] + vEndOffset);
      }
    }
  }

  private void UpdateMovePresentation(float fTime, string strImageID,
                                      JSON_Tuning_Game.JSON_Cinematic.JSON_ImagePresentation_MoveConfig pMoveConfig)
  {
    var lstSprites = m_dct_strImageID_to_pImages.TryGetValueOrReturnDefault(strImageID);

    foreach (var pSprite in lstSprites)
    {
      var fTotalTranslateDuration = pMoveConfig.TranslateDuration + pMoveConfig.TranslateDelay;
      if (fTime >= pMoveConfig.TranslateDelay && fTime <= fTotalTranslateDuration)
      {
        var fTimer = fTime - pMoveConfig.TranslateDelay;

        var fTimerPercent = fTimer / pMoveConfig.TranslateDuration;
        var fPercent = RALREVAN.Util.Math.MapToSinusoid(fTimerPercent, 1.0f, RALREVAN.Util.Math.SinusoidShape.AccelAndDecel);

        var vOffset = RALREVAN.Util.Math.GetInterpolatedVectorPosition(Vector3.zero, pMoveConfig.PositionOffset.V3, fPercent, true);
        pSprite.GetTransform().localPosition = m_dct_pSprite_to_vStartWorldPos[pSprite] + vOffset;
      }
      else if (fTime > fTotalTranslateDuration)
      {
        // FinalPositionOffset, when set, is used as an absolute local position rather than an
        // offset from the start.
        var vEndPosition = (pMoveConfig.FinalPositionOffset != null) ? ( pMoveConfig.FinalPositionOffset.V3) : 
                                                                       (m_dct_pSprite_to_vStartWorldPos[pSprite] + pMoveConfig.PositionOffset.V3);
        pSprite.GetTransform().localPosition = vEndPosition;
      }

      var fTotalRotateDuration = pMoveConfig.RotationDuration + pMoveConfig.RotateDelay;
      if (fTime >= pMoveConfig.RotateDelay && fTime <= fTotalRotateDuration)
      { 
        var fTimer = fTime - pMoveConfig.RotateDelay;

        var fTimerPercent = fTimer / pMoveConfig.RotationDuration;
        var fPercent = RALREVAN.Util.Math.MapToSinusoid(fTimerPercent, 1.0f, RALREVAN.Util.Math.SinusoidShape.AccelAndDecel);

        var vOffset = RALREVAN.Util.Math.GetInterpolatedVectorPosition(Vector3.zero, pMoveConfig.RotationOffset.V3, fPercent, true);

        var quat = new Quaternion();
        quat.eulerAngles = m_dct_pSprite_to_vStartWorldRot[pSprite] + vOffset;

        pSprite.GetTransform().localRotation = quat;
      }
      else if (fTime > fTotalRotateDuration)
      {
        var quat = new Quaternion();
        quat.eulerAngles = m_dct_pSprite_to_vStartWorldRot[pSprite] + pMoveConfig.RotationOffset.V3;
        pSprite.GetTransform().localRotation = quat;
      }
    }
  }

  private void UpdateZoomPresentation(float fTime, string strImageID,
                                      JSON_Tuning_Game.JSON_Cinematic.JSON_ImagePresentation_ZoomConfig pZoomConfig)
  {
    var lstSprites = m_dct_strImageID_to_pImages.TryGetValueOrReturnDefault(strImageID);
    var fTotalDuration = pZoomConfig.Duration + pZoomConfig.Delay;
    if (fTime >= pZoomConfig.Delay &&
        fTime <= fTotalDuration)
    {
      var fTimer = fTime - pZoomConfig.Delay;

      foreach (var pSprite in lstSprites)
      {
        var fTimerPercent = fTimer / pZoomConfig.Duration;
        var fPercent = RALREVAN.Util.Math.MapToSinusoid(fTimerPercent, 1.0f, RALREVAN.Util.Math.SinusoidShape.AccelAndDecel);

        // ZoomOffset is relative growth: 0.25 scales from 1 to 1.25 times the per-image scale, 1
        // being used when no per-image scale is listed. This replaces any scale set at creation.
        var fAdditionalScale = (1.0f + (pZoomConfig.ZoomOffset));
        var fLerpedOffset = RALREVAN.Util.Math.GetInterpolatedValue(1.0f, fAdditionalScale, fPercent, true);

        var vOffset = Vector2.one;
        if(pZoomConfig.m_dct_strImageID_to_svScale.ContainsKey(strImageID))
        {
          vOffset = pZoomConfig.m_dct_strImageID_to_svScale[strImageID].V2;
        }
        pSprite.SetScaleXY(fLerpedOffset * vOffset.x, (fLerpedOffset * vOffset.y));
      }
    }
    else if (fTime > fTotalDuration)
    {
      foreach (var pSprite in lstSprites)
      {
        var fAdditionalScale = (1.0f + (pZoomConfig.ZoomOffset));
        var vOffset = Vector2.one;
        if (pZoomConfig.m_dct_strImageID_to_svScale.ContainsKey(strImageID))
        {
          vOffset = pZoomConfig.m_dct_strImageID_to_svScale[strImageID].V2;
        }
        pSprite.SetScaleXY(fAdditionalScale * vOffset.x, (fAdditionalScale * vOffset.y));
      }
    }
  }

  private void UpdateFadePresentation(float fTime, string strImageID,
                                      JSON_Tuning_Game.JSON_Cinematic.JSON_ImagePresentation_FadeConfig pFadeConfig)
  {
    var lstSprites = m_dct_strImageID_to_pImages.TryGetValueOrReturnDefault(strImageID);
    var fTotalDuration = pFadeConfig.Duration + pFadeConfig.Delay;
    if (fTime >= pFadeConfig.Delay &&
        fTime <= fTotalDuration)
    {
      var fTimer = fTime - pFadeConfig.Delay;

      foreach (var pSprite in lstSprites)
      {
        var fPercent  = fTimer / pFadeConfig.Duration;

        var fAlpha = RALREVAN.Util.Math.GetInterpolatedValue(pFadeConfig.StartAlpha, pFadeConfig.EndAlpha, fPercent, true);
        pSprite.SetAlpha(fAlpha);
      }
    }
    else if (fTime > fTotalDuration)
    {
      foreach (var pSprite in lstSprites)
      {
        pSprite.SetAlpha(pFadeConfig.EndAlpha);
      }
    }
  }

  private void UpdateSceneFadeOut(float fDeltaTime)
  {
    m_fFadeTimer += fDeltaTime;

    var pScenePresentation = m_pConfig.ScenePresentations[m_iSceneIndex];
    var fPercent = m_fFadeTimer / pScenePresentation.FadeOutProperty.FadeDuration;

    float fAmount = 0;
    fAmount = RALREVAN.Util.Math.GetInterpolatedValue(1.0f, 0.0f, fPercent, true);

    // The fade timer restarts from zero once the fade-out reaches zero, so a fade that is still
    // running repeats.
    if (Mathf.Approximately(fAmount, 0.0f))
    {
      m_fFadeTimer = 0;
    }

    if (pScenePresentation.FadeOutProperty.FadeProperty == JSON_Tuning_Game.JSON_Cinematic.JSON_Cinematic_ScenePresentationFadeOutConfig.FadeType.FadeOut)
    {
      if (pScenePresentation.ImagePresentations != null)
      {
        foreach (var pImagePresentation in pScenePresentation.ImagePresentations)
        {
          var lstSprites = m_dct_strImageID_to_pImages.TryGetValueOrReturnDefault(pImagePresentation.ImageID);

          foreach (var pSprite in lstSprites)
          {
            pSprite.SetAlpha(fAmount);
          }
        }
      }

      if (!m_bSkipFadeToBlackComplete)
      {
        // The backplate alpha mirrors the image alpha, so the screen darkens as the images fade
        // out.
        m_pSprite_BlackBackplate.SetAlpha((1.0f - (float)System.Convert.ToDouble(fAmount)));
      }
    }
  }

  private void UpdateSceneFadeIn(float fDeltaTime)
  {
    m_fFadeTimer += fDeltaTime;

    var pScenePresentation = m_pConfig.ScenePresentations[m_iSceneIndex];
    var fPercent = m_fFadeTimer / pScenePresentation.FadeInProperty.FadeDuration;

    float fAmount = 0;
    fAmount = RALREVAN.Util.Math.GetInterpolatedValue(0.0f, 1.0f, fPercent, true);

    // The fade-in is marked finished only when alpha reaches 1. The shared fade timer is then
    // reset for a later fade-out.
    if (Mathf.Approximately(fAmount, 1.0f))
    {
      m_fFadeTimer = 0;
      m_bFinishedFadingIn = true;
    }

    if (pScenePresentation.FadeInProperty.FadeProperty == JSON_Tuning_Game.JSON_Cinematic.JSON_Cinematic_ScenePresentationFadeInConfig.FadeType.FadeIn)
    {
      if (pScenePresentation.ImagePresentations != null)
      {
        foreach (var pImagePresentation in pScenePresentation.ImagePresentations)
        {
          var lstSprites = m_dct_strImageID_to_pImages.TryGetValueOrReturnDefault(pImagePresentation.ImageID);

          foreach (var pSprite in lstSprites)
          {
            pSprite.SetAlpha(fAmount);
          }
        }
      }

      if (!m_bSkipFadeToBlackComplete)
      {
        m_pSprite_BlackBackplate.SetAlpha((1.0f - (float)System.Convert.ToDouble(fAmount)));
      }
    }
  }

  private void UpdateCameraBlur(float fTime, JSON_Tuning_Game.JSON_Cinematic.JSON_Cinematic_ScenePresentation pScenePresentationConfig)
  {
    var pBlurConfig = pScenePresentationConfig.CameraBlur;
    var fTotalDuration = pBlurConfig.Duration + pBlurConfig.Delay;
    if (fTime >= pBlurConfig.Delay &&
        fTime <= fTotalDuration)
    {
      var fTimer = fTime - pBlurConfig.Delay;

      var fPercent = fTimer / pBlurConfig.Duration;

      var fBlurSize = RALREVAN.Util.Math.GetInterpolatedValue(pBlurConfig.StartBlurSize, pBlurConfig.EndBlurSize, fPercent, true);

      SetCameraBlur(true, fBlurSize);
    }
    else if (fTime > fTotalDuration)
    {
      SetCameraBlur(true, pBlurConfig.EndBlurSize);
    }
  }

  private void SetCameraBlur(bool bEnabled, float fBlurSize)
  {
    if (bEnabled)
    {
      m_pBlurEffect_Ortho.enabled = true;
      m_pBlurEffect_Persp.enabled = true;

      m_pBlurEffect_Ortho.blurSize = fBlurSize;
      m_pBlurEffect_Persp.blurSize = fBlurSize;
    }
    else
    {
      m_pBlurEffect_Ortho.enabled = false;
      m_pBlurEffect_Persp.enabled = false;
    }
  }

  private RALREVANBaseSprite CreateSprite(string strAsset, float fDepth, Transform pParentTransform)
  {
    return new RALREVANSprite(TK2DFactory.Get.CreateSprite(null, strAsset, fDepth, pParentTransform));
  }

  private IEnumerator Handle_Skip()
  {
    SendAllRemainingTutorialStepsAsSkipped();
    m_bSkipPressed = true;
    // Alpha change per second: a 0.5 s duration gives 2 per second. A zero duration gives an
    // infinite speed and a one-frame fade.
    var fFadeOutSpeed = 1.0f / m_pConfig.SkipSettings.Presentation_FadeOut_Duration;

    while (true)
    {
      var fAlpha = UnityEngine.Mathf.Clamp01(m_pSprite_BlackSkipFrontPlate.GetAlpha() + UnityEngine.Time.deltaTime * fFadeOutSpeed);
      m_pSprite_BlackSkipFrontPlate.SetAlpha(fAlpha);
      // Clamp01 makes the exact comparison reachable.
      if (fAlpha == 1.0f)
      {
        break;
      }
      yield return CoroutineCaches.NextFrame;
    }

    // The scene is torn down only while the front plate is fully black, so the cut is hidden.
    ShutdownScene();
    m_iSceneIndex = -1;

    SkipButtonManager.Get.HideSkipButtonImmediately();
    if(m_strUniqueTextID != null)
    {
      FloatingTextPresentationManager.Get.DestroyText(m_strUniqueTextID);
    }

    if (m_pSprite_BlackBackplate != null)
    {
      m_pSprite_BlackBackplate.SetAlpha(0);
    }

    // From here on, scene fades no longer touch the backplate.
    m_bSkipFadeToBlackComplete = true;

    // The front plate stays fully black for two more frames before fading back.
    yield return CoroutineCaches.NextFrame;
    yield return CoroutineCaches.NextFrame;

    while (true)
    {
      var fAlpha = UnityEngine.Mathf.Clamp01(m_pSprite_BlackSkipFrontPlate.GetAlpha() - UnityEngine.Time.deltaTime * fFadeOutSpeed);
      m_pSprite_BlackSkipFrontPlate.SetAlpha(fAlpha);
      if (fAlpha == 0.0f)
      {
        break;
      }
      yield return CoroutineCaches.NextFrame;
    }

    m_bSkipComplete = true;
  }

  /// General Variables
  private int m_iSceneIndex = -1;
  private int m_iTextIndex = -1;
  private float m_fSceneTimer;
  private bool m_bSkipPressed;
  private bool m_bSkipFadeToBlackComplete;
  private bool m_bSkipComplete;
  private bool m_bCreatedSkipButton,
               m_bIsRunning;
  private float m_fTextTimer, m_fPresentationTimer;
  private bool m_bFinishedFadingIn;
  private float m_fFadeTimer;
  private float m_fImageDelayTimer;
  private List<string> m_lst_strAllTutorialSteps;

  /// Preloaded Objects
  private List<RALREVANBaseSprite> m_lst_pSprites = new List<RALREVANBaseSprite>();
  private Dictionary<string, List<RALREVANBaseSprite>> m_dct_strImageID_to_pImages = new Dictionary<string, List<RALREVANBaseSprite>>();
  private List<string> m_lst_strLoadedAtlases = new List<string>();

  /// Cameras
  private GameObject m_pCamera_Blur_Persp, m_pCamera_NeverBlur_Persp;
  private GameObject m_pCamera_Blur_Ortho, m_pCamera_NeverBlur_Ortho;
  private BlurOptimized m_pBlurEffect_Ortho, m_pBlurEffect_Persp;
  private GameObject m_pRootObject_Perspective, m_pRootObject_Orthographic;

  /// Configs
  private JSON_Tuning_Game.JSON_Cinematic m_pConfig;

  /// Black Plates
  tk2dSprite m_pSprite_BlackBackplate, m_pSprite_BlackSkipFrontPlate;
  private Dictionary<RALREVANBaseSprite, Vector2> m_dct_pSprite_to_vStartScreenPos = new Dictionary<RALREVANBaseSprite, Vector2>();
  private Dictionary<RALREVANBaseSprite, Vector3> m_dct_pSprite_to_vStartWorldPos = new Dictionary<RALREVANBaseSprite, Vector3>();
  private Dictionary<RALREVANBaseSprite, Vector3> m_dct_pSprite_to_vStartWorldRot = new Dictionary<RALREVANBaseSprite, Vector3>();

  /// Touch Interceptor
  private Button m_pButton_TouchInterceptor; //care: misnomer-ish
  private string m_strUniqueTextID;
}

}
