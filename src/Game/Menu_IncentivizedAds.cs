/*
 * Runs a rewarded-video menu: it shows a fixed reward and a random reward, plays an advert when
 * asked, and then hands out one reward. Create builds every sprite inside render layer 9, asks
 * IncentivizedAdsManager whether an advert is ready, and either shows the play button or preloads
 * an advert with PreloadCallback as the callback. OnClick_PlayAd starts playback and passes
 * ActivateReward as the callback. A watched advert goes through ShowRewardMenu and sets a
 * pending-reward flag, which ClaimReward consumes on a background tap, a touch-interceptor tap or
 * Destroy. ResetTheaterMenu then returns the menu to its offer state. All scale animations are
 * tracked coroutines grouped by context names, so each group can be stopped before a conflicting
 * animation starts.
 */
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.TK2D;
using UnityEngine;
using JSON_AssetMap_TK2D = RALREVAN.TK2D.JSON_AssetMap_TK2D;
using JSON_TextConfig = RALREVAN.TK2D.RALREVANText.JSON_TextConfig;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;

namespace Game
{
  /// <summary>
  /// A single menu screen built on Menu_Base; the static Get accessor returns the instance built
  /// most recently, and the menu must be built with Create before any handler or Update can touch
  /// its sprites.
  /// </summary>
  public class Menu_IncentivizedAds : Menu_Base
  {
    /// <summary>
    /// Set by the constructor; the finalizer clears it only while it still refers to that
    /// instance, so Get returns the most recently constructed menu.
    /// </summary>
    private static Menu_IncentivizedAds s_instance;
    private Button                      m_pButton_Close;
    private Button                      m_pButton_PlayAd;
    /// <summary>
    /// Localized title text last chosen by SetAdDetailText; Destroy sets it back to null.
    /// </summary>
    private string                      m_strTheaterTitle;

    /// <summary>
    /// True from the play tap until the advert callback arrives; while it is set,
    /// ShouldCloseWhenWorldClicked refuses to close the menu.
    /// </summary>
    private bool                        m_bAdIsPlaying;
    /// <summary>
    /// Set once a watched advert has produced m_pRewardedResource; each claim path checks it so the
    /// reward is paid at most once per advert.
    /// </summary>
    private bool                        m_bHasUnclaimedReward;
    /// <summary>
    /// Turns the ray rotation in Update on and off; DisplayReward sets it and HideReward clears it.
    /// </summary>
    private bool                        m_bRaysShowing;

    private tk2dSprite                  m_pSprite_Background_Right;
    private tk2dSprite                  m_pSprite_Close;
    private tk2dSprite                  m_pSprite_PlayAd;
    private tk2dSprite                  m_pSprite_FirstReward;
    private tk2dSprite                  m_pSprite_SecondReward;
    private tk2dSprite                  m_pSprite_RandomReward;
    private tk2dSprite                  m_pSprite_Reward;
    private tk2dSprite                  m_pSprite_Ticket_Left;
    private tk2dSprite                  m_pSprite_Ticket_Right;
    private tk2dSprite                  m_pSprite_Intercom;

    private JSON_Menus_Game.JSON_IncentivizedAds   m_pConfig;

    /// <summary>
    /// Reward offered on the left, from GenerateFixedReward; it is also passed to GetReward in both
    /// branches of ShowRewardMenu.
    /// </summary>
    private ResourceCollection          m_pFirstReward;
    /// <summary>
    /// Randomly generated reward; ResetTheaterMenu replaces it after each advert, together with its
    /// icon sprite.
    /// </summary>
    private ResourceCollection          m_pSecondReward;
    /// <summary>
    /// The reward actually granted, chosen in ShowRewardMenu and paid out by ClaimReward as a
    /// doober transaction.
    /// </summary>
    private ResourceCollection          m_pRewardedResource;

    /// <summary>
    /// One entry per configured ray, kept in the same order as m_pConfig.ComplexRays, because
    /// DisplayReward reads both lists with the same index.
    /// </summary>
    private List<ComplexRayData>        m_lst_pComplexRays = new List<ComplexRayData>();
    private List<RALREVAN.WB2D.AnimatedViewHelper> m_lst_pAnimatedViewHelpers = new List<RALREVAN.WB2D.AnimatedViewHelper>();
    /// <summary>
    /// Pairs a ray sprite with its spin rate; Update multiplies Rotation_Degrees by frame time, so
    /// the value is a rate in degrees per second.
    /// </summary>
    private struct ComplexRayData
    {
      public tk2dSprite   Ray;
      public float        Rotation_Degrees;
    }

    #region Local Sprite Depths
    /// <summary>
    /// Depth slots local to this menu, passed as the depth of each sprite and button it creates;
    /// LAST is an alias of Background, so COUNT is one past the final slot.
    /// </summary>
    public enum LocalSpriteDepth
    {
      UNSPECIFIED     = -1,
      Scroller_Min    = 0
    , Scroller_Max    = 12

      //Text
    , Text            = 13
    , Text_Outline    = 14

      // Sprites that need to be above everything else
    , Reward          = 15 // Reward is inside a box
    , ButtonDecal     = 16
    , Button          = 17
    , Rectangle_Front = 18
    , Rectangle_Mid   = 19
    , Rectangle_Back  = 20
    , Intercom        = 21 

      // Rays, front to back
    , Icon_Rays_Min   = 22
      /*
       * There are 5 rays that move around the screen for the
       * complex ray background: rays 0-4
       */
    , Icon_Rays_Max   = 26
    , Ticket          = 27
    , Background      = 28
    , COUNT           = 29

    , LAST            = Background
    };
    #endregion

    public Menu_IncentivizedAds()
    {
      s_instance                  = this;
    }

    static Menu_IncentivizedAds() { }

    /// <summary>
    /// Converts a shared Menu_Base depth name to this menu's number, so shared code places its text
    /// and buttons in this layout. For example, Button maps to 17. Any value not listed, including
    /// this menu's own Reward or Intercom slots, falls through to 0.
    /// </summary>
    public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
    {
      switch (eLocalSpriteDepth)
      {
        case Menu_Base.LocalSpriteDepth.Scroller_Min:
          return (int)LocalSpriteDepth.Scroller_Min;
        case Menu_Base.LocalSpriteDepth.Scroller_Max:
          return (int)LocalSpriteDepth.Scroller_Max;
        case Menu_Base.LocalSpriteDepth.ButtonDecal:
          return (int)LocalSpriteDepth.ButtonDecal;
        case Menu_Base.LocalSpriteDepth.Button:
          return (int)LocalSpriteDepth.Button;
        case Menu_Base.LocalSpriteDepth.Text:
          return (int)LocalSpriteDepth.Text;
        case Menu_Base.LocalSpriteDepth.Text_Outline:
          return (int)LocalSpriteDepth.Text_Outline;
        case Menu_Base.LocalSpriteDepth.Rectangle_Front:
          return (int)LocalSpriteDepth.Rectangle_Front;
        case Menu_Base.LocalSpriteDepth.Rectangle_Mid:
          return (int)LocalSpriteDepth.Rectangle_Mid;
        case Menu_Base.LocalSpriteDepth.Rectangle_Back:
          return (int)LocalSpriteDepth.Rectangle_Back;
        case Menu_Base.LocalSpriteDepth.Background:
          return (int)LocalSpriteDepth.Background;
      }

      return 0;
    }

    public static Menu_IncentivizedAds Get
    {
      get { return s_instance; }
    }
    ~Menu_IncentivizedAds() { System.Threading.Interlocked.CompareExchange(ref s_instance, null, this); }

    public bool AdIsPlaying
    {
      get { return m_bAdIsPlaying; }
    }

    /// <summary>
    /// Create this ad screen.
    /// </summary>
    public void Create()
    {
      // Tearing down first makes Create callable again: old sprites are released and any pending
      // reward is claimed before new rewards are generated.
      Destroy();
      HUD.Get.SetResourceDisplayRenderLayer(10);
      // Every sprite created before the matching PopRenderLayer at the end of Create goes into
      // layer 9, one below the HUD resource display set just above.
      MTLTK2D.Get.PushRenderLayer(9);

      m_pConfig = JSONData.Get.Menus_Game.IncentivizedAds;

      // Base menu setup must come before the UI region, because the sprites below are parented to
      // PositionParent and the text slots such as Title and Detail belong to the base menu.
      Create("Menu Incentived Ads"
      , SpriteDepths.Get.Menu_IncentivizedAds_MinDepth
      , SpriteDepths.Get.Menu_IncentivizedAds_TouchInterceptor
      , m_pConfig.MenuConfig
      );

      #region UI
      m_pButton_Close = TK2DFactory.Get.CreateButton(null
            ,m_pConfig.Asset_CloseButton_Normal, m_pConfig.Asset_CloseButton_Pressed
            ,null
            ,null, (int)LocalSpriteDepth.Button, null, null
            ,null
            ,null
            ,OnClick_Close, PositionParent.transform, false);
      m_pButton_Close.SetPositionXY(m_pConfig.Pos_CloseButton.V2);

      m_pSprite_Background_Right = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Background_Right, (int)LocalSpriteDepth.Background, PositionParent.transform);
      m_pSprite_Background_Right.SetPositionXY(m_pConfig.Pos_Background_Right.V2);
      m_pSprite_Background_Right.SetScaleX(m_pConfig.ScaleX_Background_Right);

      // Depth -1 and the button transform as parent make the icon part of the close button, so
      // RegisterAnimation can animate the icon along with the button press.
      m_pSprite_Close = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_CloseIcon, -1, m_pButton_Close.transform);
      m_pSprite_Close.SetPositionXY(m_pConfig.Offset_CloseIcon.V2);
      m_pSprite_Close.SetScaleForSize(m_pConfig.Size_CloseIcon.V2);
      m_pButton_Close.RegisterAnimation("Default", m_pSprite_Close.transform, false, false);

      m_pSprite_Ticket_Left = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Ticket_Left, (int)LocalSpriteDepth.Ticket, PositionParent.transform);
      m_pSprite_Ticket_Left.SetPositionXY(m_pConfig.Pos_Ticket_Left.V2);

      m_pSprite_Ticket_Right = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Ticket_Right, (int)LocalSpriteDepth.Ticket, PositionParent.transform);
      m_pSprite_Ticket_Right.SetPositionXY(m_pConfig.Pos_Ticket_Right.V2);
      m_pSprite_Ticket_Right.SetScaleX(m_pConfig.ScaleX_Ticket_Right);

      m_pSprite_Intercom = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Intercom, (int)LocalSpriteDepth.Intercom, PositionParent.transform);
      m_pSprite_Intercom.SetPositionXY(m_pConfig.Pos_Intercom.V2);

      SetText("Detail", m_pConfig.TextConfig_Rewards, m_pConfig.TextKey_Rewards.LocalizeKey());
      #endregion

      #region Rewards
      // Both rewards are rolled each time Create runs; the icons use the single resource in each
      // collection, so each reward is expected to hold exactly one resource type.
      m_pFirstReward  = IncentivizedAdsManager.Get.GenerateFixedReward();
      m_pSecondReward = IncentivizedAdsManager.Get.GenerateRandomReward();
      m_pSprite_FirstReward = TK2DFactory.Get.CreateSprite(null, ResourceSpecManager.Get.GetAsset(m_pFirstReward.GetOnlyResource(), "Incentivized Ads Rewards Icon"), (int)LocalSpriteDepth.Reward, PositionParent.transform);
      m_pSprite_FirstReward.SetPositionXY(m_pConfig.Pos_FirstRewardIcon.V2);
      m_pSprite_SecondReward = TK2DFactory.Get.CreateSprite(null, ResourceSpecManager.Get.GetAsset(m_pSecondReward.GetOnlyResource(), "Incentivized Ads Rewards Icon"), (int)LocalSpriteDepth.Reward, PositionParent.transform);
      m_pSprite_SecondReward.SetPositionXY(m_pConfig.Pos_SecondRewardIcon.V2);
      m_pSprite_RandomReward = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_RandomRewardIcon, (int)LocalSpriteDepth.Reward, PositionParent.transform);
      m_pSprite_RandomReward.SetPositionXY(m_pConfig.Pos_RandomRewardIcon.V2);
      #endregion

      // Three states matter below: NoAdsRemaining means no adverts are left, AdIsNotLoaded means
      // one must be preloaded first, and only AdIsReady lets the play button show at once.
      IncentivizedAdsManager.AdAvailabilityState eAdAvailabilityState = IncentivizedAdsManager.Get.AdIsAvailable();
      if (eAdAvailabilityState != IncentivizedAdsManager.AdAvailabilityState.NoAdsRemaining)
      {
        SetText("Title", m_pConfig.TextConfig_Title_NewMenu, m_pConfig.TextKey_Title_NewMenu.LocalizeKey());
        DisplayOrText(false);
      }
      else
      {
        SetText("Title", m_pConfig.TextConfig_Title_NewMenu, m_pConfig.TextKey_Title_NoMoreAds.LocalizeKey());
        m_pSprite_FirstReward.Hide();
        m_pSprite_SecondReward.Hide();
        m_pSprite_RandomReward.Hide();
        // With no adverts left, the "or" labels are created and then shrunk to scale 0, and the
        // detail text is replaced with the no-more-ads message.
        DisplayOrText(false);
        GetText("Or1").SetScaleXY(0);
        GetText("Or2").SetScaleXY(0);
        ClearText("Detail");
        SetText("Detail", m_pConfig.TextConfig_NoMoreAds, m_pConfig.TextKey_NoMoreAds.LocalizeKey());
      }

      #region PlayAd
      m_pButton_PlayAd = TK2DFactory.Get.CreateButton(null
            ,m_pConfig.Asset_PlayAdNormal, m_pConfig.Asset_PlayAdPressed
            ,null
            ,null, (int)LocalSpriteDepth.Button, null, null
            ,null
            ,null
            ,OnClick_PlayAd, PositionParent.transform, false);
      m_pButton_PlayAd.SetPositionXY(m_pConfig.Pos_PlayAdButton.V2);
      m_pSprite_PlayAd = TK2DFactory.Get.CreateSprite
              ( null
               ,m_pConfig.Asset_PlayAdIcon
               , -1
               , m_pButton_PlayAd.transform
              );
      m_pSprite_PlayAd.SetPositionXY(m_pConfig.Offset_PlayAdIcon.V2); 
      m_pButton_PlayAd.RegisterAnimation("Default", m_pSprite_PlayAd.transform, false, false);
      // The play button is always created, but it stays hidden and unclickable unless an advert is
      // ready now; only the not-loaded state starts a preload, whose callback may reveal the
      // button later.
      if (eAdAvailabilityState != IncentivizedAdsManager.AdAvailabilityState.AdIsReady)
      {
        m_pButton_PlayAd.DisableCollider();
        m_pButton_PlayAd.Hide();
        if (eAdAvailabilityState == IncentivizedAdsManager.AdAvailabilityState.AdIsNotLoaded)
        {
          IncentivizedAdsManager.Get.PreloadAd(PreloadCallback);
        }
      }
      #endregion

      #region ComplexRays
      for (int i = 0; i < m_pConfig.ComplexRays.Count; ++i)
      {
        int                  nRenderDepth = (int)LocalSpriteDepth.Icon_Rays_Min + i;
        JSON_AssetMap_TK2D.JSON_ComplexRays  pData        = m_pConfig.ComplexRays[i];
        tk2dSprite           pRay         = TK2DFactory.Get.CreateSprite(null, pData.Asset, nRenderDepth, PositionParent.transform);
        pRay.SetPositionXY(pData.Pos.V2);
        // Size and Color are optional per ray; when Size is missing the sprite keeps its own
        // scale, and DisplayReward uses 1 in that case.
        if (pData.Size != null)
        {
          pRay.SetScaleForSize(pData.Size.V2);
        }
        if (pData.Color != null)
        {
          pRay.SetColor(pData.Color.ToColor());
        }
        // Rays start hidden and only appear once a reward is shown; their spin rate is copied into
        // ComplexRayData for Update.
        pRay.Hide();
        m_lst_pComplexRays.Add(new ComplexRayData { Ray = pRay, Rotation_Degrees = pData.Rotation_Degrees });
      }
      #endregion

      // Clears m_bRaysShowing so the hidden rays do not spin until DisplayReward runs.
      HideReward();
      MTLTK2D.Get.PopRenderLayer();
    }

    public override bool ShouldCloseWhenWorldClicked()
    {
      return !m_bAdIsPlaying;
    }

    /// <summary>
    /// Destroy this ad screen.
    /// </summary>
    public override void Destroy()
    {
      // Pays out a watched-but-unclaimed reward before teardown, so closing the menu does not lose
      // it.
      if (m_bHasUnclaimedReward)
      {
        ClaimReward();
        m_bHasUnclaimedReward = false;
      }

      // Stops the scale animations first so that no running coroutine keeps driving the transforms
      // destroyed below.
      StopAllTrackedCoroutines();
      HUD.Get.ResetResourceDisplayRenderLayer();

      #region UI
      MTLTK2D.SafeDestroy(ref m_pButton_PlayAd);
      MTLTK2D.SafeDestroy(ref m_pSprite_Close);
      MTLTK2D.SafeDestroy(ref m_pSprite_Background_Right);
      MTLTK2D.SafeDestroy(ref m_pSprite_Ticket_Left);
      MTLTK2D.SafeDestroy(ref m_pSprite_Ticket_Right);
      MTLTK2D.SafeDestroy(ref m_pSprite_PlayAd);
      MTLTK2D.SafeDestroy(ref m_pSprite_FirstReward);
      MTLTK2D.SafeDestroy(ref m_pSprite_SecondReward);
      MTLTK2D.SafeDestroy(ref m_pSprite_Reward);
      #endregion

      #region Animated View Helpers
      RALREVANEngine.SafeDestroyAndClear(m_lst_pAnimatedViewHelpers);
      #endregion

      // ComplexRayData is a struct, so pData is a copy and SafeDestroy gets a reference to the
      // copy's field; clearing the list afterwards drops all the entries.
      for (int i = 0; i < m_lst_pComplexRays.Count; ++i)
      {
        ComplexRayData pData = m_lst_pComplexRays[i];
        MTLTK2D.SafeDestroy(ref pData.Ray);
      }
      m_lst_pComplexRays.Clear();

      ClearText("Title");
      ClearText("Detail");
      m_strTheaterTitle = null;

      // Base teardown runs last, after this menu's own sprites and text slots are cleared.
      base.Destroy();
    }

    /// <summary>
    /// If this window is active, it updates its animations and state based on the game loop.
    /// </summary>
    /// <param name="fDeltaTime">F delta time.</param>
    public override void Update(float fDeltaTime)
    {
      // Do whatever base behavior is.
      base.Update(fDeltaTime);

      // If the view is up...
      if (Showing && m_bRaysShowing)
      {
        for (int i = 0; i < m_lst_pComplexRays.Count; ++i)
        {
          ComplexRayData pData = m_lst_pComplexRays[i];
          pData.Ray.Rotate_Degrees(m_lst_pComplexRays[i].Rotation_Degrees * fDeltaTime);
        }
      }
    }

    #region Controls
    /// <summary>
    /// Handles the on click close event.
    /// </summary>
    /// <param name="pItem">UI Item.</param>
    public override void OnClick_Close(tk2dUIItem pItem)
    {
      Close();
    }

    protected override void OnClick_Background(tk2dUIItem pItem)
    {
      // After the base tap handling, a pending reward is paid out, so tapping outside the panel
      // both dismisses the reward view and collects it.
      base.OnClick_Background(pItem);

      if (m_bHasUnclaimedReward)
      {
        ClaimReward();
        m_bHasUnclaimedReward = false;
      }
    }

    protected override void OnClick_TouchInterceptor(tk2dUIItem pItem)
    {
      base.OnClick_TouchInterceptor(pItem);

      if (m_bHasUnclaimedReward)
      {
        ClaimReward();
        m_bHasUnclaimedReward = false;
      }
    }
    #endregion


    protected override void RefreshAlpha()
    {
      // The null checks let alpha refresh run even when the buttons have not been created.
      if(m_pButton_Close != null) m_pButton_Close.SetAlpha(Alpha);
      if(m_pButton_PlayAd != null) m_pButton_PlayAd.SetAlpha(Alpha);

      base.RefreshAlpha();
    }
    /// <summary>
    /// Will update menu based on if the ad was loaded or not.
    /// </summary>
    /// <param name="bAdLoaded"></param>
    void PreloadCallback(bool bAdLoaded)
    {
      // The result is ignored if the menu has closed while loading, or if the daily supply ran out
      // in the meantime.
      if (Showing == false || IncentivizedAdsManager.Get.AdIsAvailable() == IncentivizedAdsManager.AdAvailabilityState.NoAdsRemaining)
      {
        return;
      }

      if (bAdLoaded)
      {
        // Scale is forced back to 1 because the button may have been shrunk to 0 by an earlier
        // animation; the collider is enabled only now so the button cannot be tapped before an
        // advert exists.
        m_pButton_PlayAd.SetScaleXY(1);
        m_pButton_PlayAd.EnableCollider();
        m_pButton_PlayAd.Show();
      }
      else
      {
        // A failed preload is shown like the no-adverts case: the text changes, the three reward
        // icons and the "or" labels shrink away, and the rays stop.
        SetAdDetailText(true);
        SetText("Title", m_pConfig.TextConfig_Title_NewMenu, m_pConfig.TextKey_Title_NoMoreAds.LocalizeKey());
        RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ScaleDownObject(m_pSprite_FirstReward.transform, m_pConfig.ScaleSpeed_Rewards), "ScaleRewardsOptions"));
        RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ScaleDownObject(m_pSprite_SecondReward.transform, m_pConfig.ScaleSpeed_Rewards), "ScaleRewardsOptions"));
        RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ScaleDownObject(m_pSprite_RandomReward.transform, m_pConfig.ScaleSpeed_Rewards), "ScaleRewardsOptions"));
        HideOrText();
        HideReward();
      }
    }

    /// <summary>
    /// Chooses title and detail text from three cases: a failed preload, adverts remaining (with a
    /// different title for the day's first advert), or none left. The failed-preload case and the
    /// none-left case use the same keys. The choice is written inside render layer 9.
    /// </summary>
    void SetAdDetailText(bool adFailedPreload = false)
    {
      MTLTK2D.Get.PushRenderLayer(9);
      JSON_TextConfig pTitleConfig;
      JSON_TextConfig pDetailConfig;
      string          strDetailKey = null;

      if (adFailedPreload)
      {
        pTitleConfig = m_pConfig.TextConfig_Title_NewMenu;
        m_strTheaterTitle = m_pConfig.TextKey_Title_NoMoreAds.LocalizeKey();

        pDetailConfig = m_pConfig.TextConfig_NoMoreAds;
        strDetailKey = m_pConfig.TextKey_NoMoreAds.LocalizeKey();
      }
      else if (IncentivizedAdsManager.Get.AdIsAvailable() != IncentivizedAdsManager.AdAvailabilityState.NoAdsRemaining)
      {
        if (IncentivizedAdsManager.Get.FirstAdOfDay)
        {
          pTitleConfig = m_pConfig.TextConfig_Title_NewMenu;
          m_strTheaterTitle = m_pConfig.TextKey_Title_NewMenu.LocalizeKey();
        }
        else
        {
          pTitleConfig = m_pConfig.TextConfig_Title_AnotherAd;
          m_strTheaterTitle = m_pConfig.TextKey_Title_AnotherAd.LocalizeKey();
        }

        pDetailConfig = m_pConfig.TextConfig_Rewards;
        strDetailKey = m_pConfig.TextKey_Rewards.LocalizeKey();
      }
      else
      {
        pTitleConfig = m_pConfig.TextConfig_Title_NewMenu;
        m_strTheaterTitle = m_pConfig.TextKey_Title_NoMoreAds.LocalizeKey();

        pDetailConfig = m_pConfig.TextConfig_NoMoreAds;
        strDetailKey = m_pConfig.TextKey_NoMoreAds.LocalizeKey();
      }

      // The null-coalescing keeps SetText from receiving null if a key did not resolve.
      SetText("Title",pTitleConfig, m_strTheaterTitle ?? string.Empty);
      ClearText("Detail");
      SetText("Detail", pDetailConfig, strDetailKey ?? string.Empty);
      MTLTK2D.Get.PopRenderLayer();
    }

    /// <summary>
    /// Handles the ad button click event.
    /// </summary>
    /// <param name="pItem">UI Item.</param>
    void OnClick_PlayAd(tk2dUIItem pItem)
    {
      // Availability is checked again at tap time, because it may have changed since the button
      // was shown.
      if (IncentivizedAdsManager.Get.AdIsAvailable() == IncentivizedAdsManager.AdAvailabilityState.NoAdsRemaining)
      {
        return;
      }

      // Game audio fades out for the advert, and ActivateReward fades it back in over the same
      // time.
      AudioManager.Get.FadeOutAllAudio(JSONData.Get.Tuning_Game.Audio.FadeTime_PlayingAd);
      // Both buttons lose their colliders so the player can neither start a second advert nor
      // close the menu during playback.
      m_pButton_PlayAd.DisableCollider();
      m_pButton_Close.DisableCollider();
      m_bAdIsPlaying = true;
      // The ad system reports back through ActivateReward, with a flag saying whether the advert
      // was watched.
      AdsManager.Get.PlayAd(ActivateReward);
    }

    /// <summary>
    /// Precondition: ShowRewardMenu has already run, since it sets m_pRewardedResource and
    /// m_pSprite_Reward; callers only reach here when m_bHasUnclaimedReward is set, which happens
    /// after ShowRewardMenu.
    /// </summary>
    void ClaimReward()
    {
      DooberTransactionManager.DooberTransactionCreationSpec pSpec = new DooberTransactionManager.DooberTransactionCreationSpec(
        m_pRewardedResource
      , m_pConfig.Pos_DooberStart.V2
      , 0
      , null
      , null
      , "IncentivizedAdReward"
      , DooberTransaction.DooberPositionType.Screen
      );
      // The reward is granted through a doober transaction that starts at Pos_DooberStart in
      // screen coordinates, with no completion callbacks attached.
      DooberTransactionManager.Get.CreateDooberTransaction(pSpec, null, null, null, null);

      // Any ray animation still running is stopped so the shrink below is the only one acting on
      // the rays.
      StopAllTrackedCoroutinesForContext("Rays");
      for (int i = 0; i < m_lst_pComplexRays.Count; ++i)
      {
        RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ScaleDownObject(m_lst_pComplexRays[i].Ray.transform, m_pConfig.ScaleSpeed_Rays), "Rays"));
      }
      m_pSprite_Reward.Hide();
      // Claiming the reward also returns the menu to the offer state, which rolls a new random
      // reward.
      ResetTheaterMenu();
    }

    /// <summary>
    /// Will update the UI and then give the player the reward if they didn't skip the ad.
    /// </summary>
    /// <param name="bAdWasWatched"></param>
    void ActivateReward(bool bAdWasWatched)
    {
      // Audio comes back whatever the outcome, because OnClick_PlayAd faded it out.
      AudioManager.Get.FadeInAllAudio(JSONData.Get.Tuning_Game.Audio.FadeTime_PlayingAd);
      m_bAdIsPlaying = false;

      if (bAdWasWatched)
      {
        ShowRewardMenu();
        // The flag is set after ShowRewardMenu, which is where m_pRewardedResource gets assigned,
        // so a claim always finds a reward.
        m_bHasUnclaimedReward = true;
        // The counter is incremented before the analytics event, so the Total_Viewed reported in
        // LogEvent_AdSeen includes this view.
        AdTracker.Get.IncrementAdType(AdTracker.SupportedAdTrackingTypes.Video);
        LogEvent_AdSeen();
        // Preloads the next advert with no callback; ResetTheaterMenu checks readiness again once
        // this reward is claimed.
        IncentivizedAdsManager.Get.PreloadAd(null);
      }
      else
      {
        // A skipped advert gives nothing and only restores the offer view.
        ResetTheaterMenu();
      }
    }

    void ShowRewardMenu()
    {
      MTLTK2D.Get.PushRenderLayer(9);
      // Stops any scale-up still running from ResetTheaterMenu, because a scale-up and the
      // scale-down below would otherwise drive the same transforms.
      StopAllTrackedCoroutinesForContext("ScaleRewardsOptions");
      RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ScaleDownObject(m_pSprite_FirstReward.transform, m_pConfig.ScaleSpeed_Rewards), "ScaleRewardsOptions"));
      RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ScaleDownObject(m_pSprite_SecondReward.transform, m_pConfig.ScaleSpeed_Rewards), "ScaleRewardsOptions"));
      RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ScaleDownObject(m_pSprite_RandomReward.transform, m_pConfig.ScaleSpeed_Rewards), "ScaleRewardsOptions"));
      RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ScaleDownObject(m_pButton_PlayAd.transform, m_pConfig.ScaleSpeed_Rewards), "ScaleRewardsOptions"));

      m_pButton_PlayAd.DisableCollider();
      // Only the close button stays clickable while the reward is on display.
      m_pButton_Close.EnableCollider();

      HideOrText();
      DisplayReward();
      SetText("Title", m_pConfig.TextConfig_Title_AdFinished, m_pConfig.TextKey_Title_AdFinished.LocalizeKey() ?? string.Empty);
      SetText("Detail", m_pConfig.TextConfig_ThankYou, m_pConfig.TextKey_ThankYou.LocalizeKey());

      // The first advert of the day calls GetReward with index 0 and only the fixed reward; later
      // adverts use index 1 and pass both offered rewards.
      if (IncentivizedAdsManager.Get.FirstAdOfDay)
      {
        m_pRewardedResource = IncentivizedAdsManager.Get.GetReward(0, m_pFirstReward);
      }
      else
      {
        m_pRewardedResource = IncentivizedAdsManager.Get.GetReward(1, m_pFirstReward, m_pSecondReward);
      }

      // The reward icon is rebuilt each time to match the resource just granted, placed at
      // Pos_Reward in layer 9.
      MTLTK2D.SafeDestroy(ref m_pSprite_Reward);
      m_pSprite_Reward = TK2DFactory.Get.CreateSprite(null, ResourceSpecManager.Get.GetAsset(m_pRewardedResource.GetOnlyResource(), "Incentivized Ads Rewards Icon"), (int)LocalSpriteDepth.Reward, PositionParent.transform);
      m_pSprite_Reward.SetPositionXY(m_pConfig.Pos_Reward.V2);
      MTLTK2D.Get.PopRenderLayer();
    }

    /// <summary>
    /// Returns the menu to its offer state after a claim or a skipped advert. While adverts remain,
    /// it rolls a new random reward and grows the options back. The play button is either re-armed
    /// or left locked while a preload runs. The title and detail text are refreshed either way.
    /// </summary>
    void ResetTheaterMenu()
    {
      m_pButton_Close.EnableCollider();

      IncentivizedAdsManager.AdAvailabilityState eAdAvailabilityState = IncentivizedAdsManager.Get.AdIsAvailable();
      if (eAdAvailabilityState != IncentivizedAdsManager.AdAvailabilityState.NoAdsRemaining)
      {
        StopAllTrackedCoroutinesForContext("ScaleRewardsOptions");
        m_pSecondReward = IncentivizedAdsManager.Get.GenerateRandomReward();
        // The old icon's current scale, often 0 after the shrink, is copied to the new icon, so
        // the scale-up below grows it smoothly from the same size.
        float fScale = m_pSprite_SecondReward.GetScaleX();
        MTLTK2D.SafeDestroy(ref m_pSprite_SecondReward);
        MTLTK2D.Get.PushRenderLayer(9);
        m_pSprite_SecondReward = TK2DFactory.Get.CreateSprite(null, ResourceSpecManager.Get.GetAsset(m_pSecondReward.GetOnlyResource(), "Incentivized Ads Rewards Icon"), (int)LocalSpriteDepth.Reward, PositionParent.transform);
        m_pSprite_SecondReward.SetPositionXY(m_pConfig.Pos_SecondRewardIcon.V2);
        m_pSprite_SecondReward.SetScaleXY(fScale);
        MTLTK2D.Get.PopRenderLayer();

        RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ScaleUpObject(m_pSprite_FirstReward.transform, m_pConfig.ScaleSpeed_Rewards, 1f), "ScaleRewardsOptions"));
        RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ScaleUpObject(m_pSprite_SecondReward.transform, m_pConfig.ScaleSpeed_Rewards, 1f), "ScaleRewardsOptions"));
        RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ScaleUpObject(m_pSprite_RandomReward.transform, m_pConfig.ScaleSpeed_Rewards, 1f), "ScaleRewardsOptions"));
        DisplayOrText(true);
        HideReward();
        // When no advert is loaded, the button keeps its collider off until PreloadCallback
        // enables it; otherwise it becomes clickable and grows back to scale 1.
        if (eAdAvailabilityState == IncentivizedAdsManager.AdAvailabilityState.AdIsNotLoaded)
        {
          m_pButton_PlayAd.DisableCollider();
          IncentivizedAdsManager.Get.PreloadAd(PreloadCallback);
        }
        else
        {
          m_pButton_PlayAd.EnableCollider();
          RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ScaleUpObject(m_pButton_PlayAd.transform, m_pConfig.ScaleSpeed_Rewards, 1f), "ScaleRewardsOptions"));
        }
      }

      m_pButton_PlayAd.Show();
      m_bHasUnclaimedReward = false;
      SetAdDetailText(false);
    }

    void LogEvent_AdSeen()
    {
      AnalyticDataManager.Get.AssignLastActionData("ViewedAd", "Video");
      AnalyticsManager.AdSeen pAnalicData = new AnalyticsManager.AdSeen();
      // The advert type is sent as the enum member's name.
      pAnalicData.Ad_Type       = AdTracker.SupportedAdTrackingTypes.Video.ToString();
      pAnalicData.Total_Viewed  = AdTracker.Get.GetNumTimesViewed(AdTracker.SupportedAdTrackingTypes.Video);

      AnalyticsManager.Get.LogEvent_AdSeen(pAnalicData);
    }

    #region Doober Callbacks
    void OnDooberCompletion(object[] pParams)
    {
      // Resets only while the menu is visible, so a doober that finishes after closing has no
      // effect on the menu.
      if (Showing)
      {
        ResetTheaterMenu();
      }
    }
    #endregion

    #region Or Text
    /// <summary>
    /// Sets both "or" labels to the same localized word; Create passes false so the labels keep
    /// their current scale, and ResetTheaterMenu passes true so they grow back to 1.
    /// </summary>
    void DisplayOrText(bool bRunCoroutines)
    {
      SetOrText(m_pConfig.TextKey_Or.LocalizeKey());
      if (bRunCoroutines)
      {
        RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ScaleUpObject(GetText("Or1").transform, m_pConfig.ScaleSpeed_Rewards, 1f), "ScaleRewardsOptions"));
        RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ScaleUpObject(GetText("Or2").transform, m_pConfig.ScaleSpeed_Rewards, 1f), "ScaleRewardsOptions"));
      }
    }

    void HideOrText()
    {
      RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ScaleDownObject(GetText("Or1").transform, m_pConfig.ScaleSpeed_Rewards), "ScaleRewardsOptions"));
      RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ScaleDownObject(GetText("Or2").transform, m_pConfig.ScaleSpeed_Rewards), "ScaleRewardsOptions"));
    }

    void SetOrText(string strText)
    {
      SetText("Or1", m_pConfig.TextConfig_Or_01, strText);
      SetText("Or2", m_pConfig.TextConfig_Or_02, strText);
    }
    #endregion

    #region Rewards
    /// <summary>
    /// Shows the reward effect: restores each ray's configured size (or scale 1 when no size is
    /// set), makes it visible, and turns rotation on. The scale has to be reset because ClaimReward
    /// shrinks the rays to 0.
    /// </summary>
    void DisplayReward()
    {
      StopAllTrackedCoroutinesForContext("Rays");
      m_bRaysShowing = true;
      for (int i = 0; i < m_lst_pComplexRays.Count; ++i)
      {
        // Indexing m_pConfig.ComplexRays with the ray list's index relies on Create having built
        // the rays in config order, one per entry.
        if (m_pConfig.ComplexRays[i].Size != null)
        {
          m_lst_pComplexRays[i].Ray.SetScaleForSize(m_pConfig.ComplexRays[i].Size.V2);
        }
        else
        {
          m_lst_pComplexRays[i].Ray.SetScaleXY(1f);
        }
        m_lst_pComplexRays[i].Ray.Show();
      }

      if (m_pSprite_Reward != null)
      {
        m_pSprite_Reward.Show();
      }
    }

    /// <summary>
    /// Stops ray rotation and hides the reward icon; the rays' visibility and scale are left as
    /// they are.
    /// </summary>
    void HideReward()
    {
      m_bRaysShowing = false;
      if (m_pSprite_Reward != null)
      {
        m_pSprite_Reward.Hide();
      }
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Helpers added here are released by Destroy through SafeDestroyAndClear.
    /// </summary>
    void RegisterAnimatedViewHelper(Transform pTransform)
    {
      RALREVAN.WB2D.AnimatedViewHelper pAnimatedViewHelper = new RALREVAN.WB2D.AnimatedViewHelper(pTransform, true);
      m_lst_pAnimatedViewHelpers.Add(pAnimatedViewHelper);
    }

    /// <summary>
    /// Grows a transform uniformly from its current X scale until it reaches fFinalScale, adding
    /// fSpeed per second of engine time. For example, from 0 at speed 4 with 0.05-second frames it
    /// gains 0.2 per frame and reaches 1 after five frames. It finishes only when fSpeed and delta
    /// time are positive.
    /// </summary>
    System.Collections.IEnumerator ScaleUpObject(Transform pTransform, float fSpeed, float fFinalScale = 1)
    {
      float fScale = pTransform.GetScaleX();
      while (fScale < fFinalScale)
      {
        fScale += fSpeed * RALREVANEngine.Get.DeltaTime;
        pTransform.SetScaleXY(fScale);
        yield return CoroutineCaches.NextFrame;
      }
      // The final set snaps to exactly fFinalScale, removing any overshoot; if the start was
      // already at or above the target, the loop is skipped and this line alone sets the scale.
      pTransform.SetScaleXY(fFinalScale);
    }

    /// <summary>
    /// Shrinks a transform uniformly from its current X scale to 0 at fSpeed per second. For
    /// example, from 1 at speed 5 with 0.05-second frames it loses 0.25 per frame and reaches 0 in
    /// four frames. The last step may go below 0, so the final set clamps the scale to exactly 0.
    /// </summary>
    System.Collections.IEnumerator ScaleDownObject(Transform pTransform, float fSpeed)
    {
      float fScale = pTransform.GetScaleX();
      while (fScale > 0)
      {
        fScale -= fSpeed * RALREVANEngine.Get.DeltaTime;
        pTransform.SetScaleXY(fScale);
        yield return CoroutineCaches.NextFrame;
      }
      pTransform.SetScaleXY(0);
    }

    #endregion
  }
}
