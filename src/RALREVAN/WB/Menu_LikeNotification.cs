/*
 * Shows a short notification after a town is liked. Create builds the menu and one line of
 * localized text with the like count put in place of "<VALUE>", then starts PerformActions on the
 * engine. PerformActions steps m_eCurrentAction through the Actions values in order. It runs one
 * tracked sub-coroutine per step, waits for it to end, and destroys the menu when END is reached.
 * MoveToLocationAndPerformAlpha slides PositionParent and fades Alpha along an eased curve, while
 * Wait only lets time pass. Destroy stops both stored coroutines, so calling Create again starts
 * the sequence over.
 */
namespace RALREVAN.WB {
  using System.Collections;
  using System;
  using RALREVAN.TK2D;
  using RALREVAN.Util;
  using UnityEngine;

  // Show user a notification when they like a town.
  public class Menu_LikeNotification : Menu_Base {
    //----------------------------------------------------------------------------------------------------------------------------------

    // ======= Enum Definitions =======================================================================================================================
    enum Actions {
      /// <summary>
      /// PerformActions moves between steps by adding 1 to the current value, so these values must
      /// stay contiguous and in play order, with END last because it ends the loop.
      /// </summary>
      Start_To_Finish = 0,
      Wait = 1,
      Finish_To_Start = 2,
      END = 3,
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    public Menu_LikeNotification() : base() { s_instance = this; }
    static Menu_LikeNotification() { }
    /// <summary>
    /// Clears the static instance only if it still points at this object, so a finalizer running
    /// late on an older instance can't wipe out the registration of a newer one.
    /// </summary>
    ~Menu_LikeNotification() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

    //----------------------------------------------------------------------------------------------------------------------------------

    public static Menu_LikeNotification Get { get { return s_instance; } }
    /// <summary>
    /// Set by the most recently constructed instance; Get returns it, or null once that instance
    /// has been finalized.
    /// </summary>
    static Menu_LikeNotification s_instance = null;

    //----------------------------------------------------------------------------------------------------------------------------------

    public void Create(bool bNewLike, uint nCurrentLikeCount) {
      // Destroy any existing menu items first.
      Destroy();

      // Create the base menu.
      JSON_Menus_WB.JSON_Menu_LikeTown pConfig = JSONData.Get.Menus_WB.Menu_LikeTown;
      Create("Like Notification", SpriteDepths.Get.View_LikeNotification, SpriteDepths.Get.View_LikeNotification, pConfig.MenuConfig_Like);

      // Create the text component.
      string strText = null;
      // The count replaces the "<VALUE>" token in whichever localized string is picked; a count of
      // 7 puts "7" where the token was.
      if (bNewLike) strText = pConfig.TextKey_LikedNewTown.LocalizeKey().Replace("<VALUE>", nCurrentLikeCount.ToString());
      else strText = pConfig.TextKey_AlreadyLikedTown.LocalizeKey().Replace("<VALUE>", nCurrentLikeCount.ToString());
      // The text is parented to PositionParent, so the movement in MoveToLocationAndPerformAlpha
      // carries it along with the rest of the menu.
      m_pText_LikeDetails = new RALREVANText(pConfig.TextConfig_Notification, 13, PositionParent.transform, MTLTK2D.Get.CurrentRenderLayer, strText);

      // Set up the starting action.
      m_eCurrentAction = Actions.Start_To_Finish;

      // Enable the translucent background.
      TranslucencyEnabled = true;

      // Run the action manager.
      RALREVANEngine.Get.StartCoroutine(m_corActionManager = TrackCoroutine(PerformActions(pConfig), string.Empty));
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    public override void Destroy() {
      // Create calls this before rebuilding, and PerformActions calls it after the last step.
      // Stopping the coroutines here keeps an old sequence from moving or fading the menu after
      // teardown.
      StopAllTrackedCoroutines();
      base.Destroy();
      RALREVANEngine.SafeDestroy<RALREVANText>(ref m_pText_LikeDetails);
      RALREVANEngine.Get.SafeStopCoroutine(ref m_corActionManager);
      RALREVANEngine.Get.SafeStopCoroutine(ref m_corAction);
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    protected override void RefreshAlpha() {
      base.RefreshAlpha();
      // The text's alpha is copied in here alongside the base call. The field is null until Create
      // has made the text.
      if (m_pText_LikeDetails != null) m_pText_LikeDetails.SetAlpha(Alpha);
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    IEnumerator PerformActions(JSON_Menus_WB.JSON_Menu_LikeTown pConfig) {
      // Durations are read once per run, so tuning changes take effect on the next Create.
      JSON_Tuning_WB.JSON_LikeMenu_Durations pTuningValues = JSONData.Get.Tuning_WB.LikeMenu_Durations;

      do {
        switch (m_eCurrentAction) {
          case Actions.Start_To_Finish:
            m_corAction = TrackCoroutine(MoveToLocationAndPerformAlpha(pConfig.Pos_StartLocation.V2, pConfig.Pos_FinalLocation.V2,
                          pConfig.Start_Alpha, pConfig.Final_Alpha, pTuningValues.InitialMoveWithAlpha_Time), string.Empty);
            break;

          case Actions.Wait:
            m_corAction = TrackCoroutine(Wait(pTuningValues.Wait_Time), string.Empty);
            break;

          case Actions.Finish_To_Start:
            m_corAction = TrackCoroutine(MoveToLocationAndPerformAlpha(pConfig.Pos_FinalLocation.V2, pConfig.Pos_StartLocation.V2,
                          pConfig.Final_Alpha, pConfig.Start_Alpha, pTuningValues.FinalMoveWithAlpha_Time), string.Empty);
            break;
        }

        // Blocks this loop until the current step's coroutine has finished, then advances to the
        // next step.
        yield return RALREVANEngine.Get.StartCoroutine(m_corAction);
        RALREVANEngine.Get.SafeStopCoroutine(ref m_corAction);
        // Enum arithmetic: Wait (1) + 1 gives Finish_To_Start (2), and Finish_To_Start + 1 gives
        // END (3), which exits the loop.
        m_eCurrentAction = m_eCurrentAction + 1;
      } while (m_eCurrentAction != Actions.END);

      // Tears the notification down once the slide back to the start has completed.
      Destroy();
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    IEnumerator MoveToLocationAndPerformAlpha(Vector2 vStartLocation, Vector2 vFinalLocation, float fStartingAlpha, float fFinalAlpha, float fTotalTime) {
      // Progress runs from 0 to 1 over fTotalTime seconds as engine delta time is fed in.
      Progressor_0to1 pProg = new Progressor_0to1(fTotalTime);

      // The do-while applies at least one update, so the position and alpha are set even when the
      // duration is zero.
      do {
        // Adjust the progressor.
        pProg.Update(RALREVANEngine.Get.DeltaTime);

        // Modify the progress based upon our desired speed character.
        float fProgress = pProg.Progress.MapToSinusoid(1.0f, Util.Math.SinusoidShape.AccelAndDecel);

        // Appropriately position the parent.
        PositionParent.transform.SetPositionXY(Vector2.Lerp(vStartLocation, vFinalLocation, fProgress));

        // Appropriately adjust the alpha.
        Alpha = Mathf.Lerp(fStartingAlpha, fFinalAlpha, fProgress);

        // Refresh the alpha.
        RefreshAlpha();

        // Yields once per frame so the motion is spread across frames.
        yield return CoroutineCaches.NextFrame;
      } while (!pProg.Finished);
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    IEnumerator Wait(float fTime) {
      // Wait only counts engine delta time down to fTime; it changes nothing on screen.
      Progressor_0to1 pProg = new Progressor_0to1(fTime);

      do {
        // Adjust the progressor.
        pProg.Update(RALREVANEngine.Get.DeltaTime);

        yield return CoroutineCaches.NextFrame;
      } while (!pProg.Finished);
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    IEnumerator m_corActionManager;
    IEnumerator m_corAction;

    Actions m_eCurrentAction;

    RALREVANText m_pText_LikeDetails;
  }
}
