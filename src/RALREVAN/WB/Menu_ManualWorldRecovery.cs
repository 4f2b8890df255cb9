/*
 * Lets the player type a recovery code to get back another world. Create pushes render layer 9 and
 * builds the title, buttons, an optional hidden invalid-response text, and a text input box that
 * shows codes in groups of four. Update keeps the Confirm button enabled only while there is real
 * input. SubmitRecoveryCode, the input box's callback, starts HandleRecoveryCode. That step
 * exchanges the code with the server and then shows the invalid text, reports an error, or opens
 * Menu_ResolveMultipleWorlds to compare the current and recovered worlds. Picking the recovered
 * world runs SwitchToRecoveredGame and then ShutDownAndRestart, which shuts the world down, logs
 * in again, loads the existing world and re-enables saving.
 */
namespace RALREVAN.WB {
  using Ralrevan.Gameserver.Worldbuilder.Proto;
  using static RALREVAN.ServerCommunication;
  using RALREVAN.TK2D;
  using System;
  using System.Collections;
  using System.Text;

  public class Menu_ManualWorldRecovery : Menu_Base {
    //----------------------------------------------------------------------------------------------------------------------------------

    // ======= Enum Definitions =======================================================================================================================

    protected enum ButtonType {
      /// <summary>
      /// Button names come from ToString of these values and are used as lookup keys, so renaming a
      /// member changes its key everywhere it is looked up.
      /// </summary>
      Close = 0,
      Back,
      TextBox,
      Confirm,
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    protected enum TextType {
      /// <summary>
      /// As with ButtonType, ToString of each value is the key used by SetText and GetText.
      /// </summary>
      Title = 0,
      Instructions,
      RecoveryCode,
      InvalidResponse,
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    public enum LocalSpriteDepth {
      /// <summary>
      /// These numbers match what ResolveLocalSpriteDepth returns for the base enum, and the
      /// literals 17 and 22 used in Create.
      /// </summary>
      UNSPECIFIED = -1,
      Scroller_Min = 0,
      Scroller_Max = 12,
      Text = 13,
      Text_Outline = 14,
      ButtonDecal = 15,
      Button = 16,
      TextInputBox_Min = 17,
      TextInputBox_Max = 19,
      Rectangle_Front = 20,
      Rectangle_Mid = 21,
      Rectangle_Back = 22,
      Background = 23,

      /// <summary>
      /// COUNT is 24 and LAST is 23 (Background).
      /// </summary>
      COUNT = Background + 1,
      LAST = COUNT - 1,
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    public Menu_ManualWorldRecovery() : base() { s_instance = this; }
    static Menu_ManualWorldRecovery() { }
    ~Menu_ManualWorldRecovery() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

    //----------------------------------------------------------------------------------------------------------------------------------

    /// <summary>
    /// A common utility function objects can call to resolve a location's sprite depth.
    /// </summary>
    /// <param name='eLocalSpriteDepth'>
    /// The local sprite depth value to be resolved.
    /// </param>
    public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth) {
      // Maps each base-class depth name to this menu's number. TextInputBox depths are not mapped
      // here; the input box is given 17 directly.
      switch (eLocalSpriteDepth) {
        case Menu_Base.LocalSpriteDepth.Scroller_Min: return 0;
        case Menu_Base.LocalSpriteDepth.Scroller_Max: return 12;
        case Menu_Base.LocalSpriteDepth.Text: return 13;
        case Menu_Base.LocalSpriteDepth.Text_Outline: return 14;
        case Menu_Base.LocalSpriteDepth.ButtonDecal: return 15;
        case Menu_Base.LocalSpriteDepth.Button: return 16;
        case Menu_Base.LocalSpriteDepth.Rectangle_Front: return 20;
        case Menu_Base.LocalSpriteDepth.Rectangle_Mid: return 21;
        case Menu_Base.LocalSpriteDepth.Rectangle_Back: return 22;
        case Menu_Base.LocalSpriteDepth.Background: return 23;
      }

      // Any value not listed, including UNSPECIFIED, falls back to 0, the same depth as
      // Scroller_Min.
      return 0;
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    public static Menu_ManualWorldRecovery Get { get { return s_instance; } }
    /// <summary>
    /// Holds the most recently constructed instance; the finalizer clears it only if it still
    /// points to that instance.
    /// </summary>
    static Menu_ManualWorldRecovery s_instance = null;

    //----------------------------------------------------------------------------------------------------------------------------------

    public virtual void Create() {
      // Adjust the render layer.
      MTLTK2D.Get.PushRenderLayer(9);

      // Store the config information.
      m_pConfig = JSONData.Get.Menus_WB.ManualWorldRecovery;

      // Create the base menu.
      Create("Menu_ManualWorldRecovery", SpriteDepths.Get.Menu_ManualWorldRecovery_MinDepth, SpriteDepths.Get.Menu_ManualWorldRecovery_TouchInterceptor, m_pConfig.MenuConfig);

      // Create the background sprite, if configured.
      if (m_pConfig.SpriteConfig_TitleBackground != null) {
        // Equals Rectangle_Back (22) in LocalSpriteDepth.
        const int c_nBackgroundDepth = 22;
        m_pSprite_TitleBackground = TK2DFactory.Get.CreateSlicedSprite(null, m_pConfig.SpriteConfig_TitleBackground.Asset,
                              m_pConfig.SpriteConfig_TitleBackground.Borders, c_nBackgroundDepth, PositionParent.transform);
        m_pSprite_TitleBackground.anchor = m_pConfig.SpriteConfig_TitleBackground.Anchor;
        m_pSprite_TitleBackground.SetColor(m_pConfig.SpriteConfig_TitleBackground.Color.ToColor());
        m_pSprite_TitleBackground.SetDimensions(m_pConfig.SpriteConfig_TitleBackground.Size.V2);
        m_pSprite_TitleBackground.SetPositionXY(m_pConfig.SpriteConfig_TitleBackground.Pos.V2);
      }

      // Create the next items.
      SetText(TextType.Title.ToString(), m_pConfig.TextConfig_Title);
      // Close and Confirm are always created; Back exists only when configured, so code that looks
      // up Back must allow for it missing.
      CreateButton(ButtonType.Close.ToString(), m_pConfig.ButtonConfig_Close, OnClick_Close);
      if (m_pConfig.ButtonConfig_Back != null) CreateButton(ButtonType.Back.ToString(), m_pConfig.ButtonConfig_Back, OnClick_Back);
      SetText(TextType.Instructions.ToString(), m_pConfig.TextConfig_Instructions);
      CreateButton(ButtonType.Confirm.ToString(), m_pConfig.ButtonConfig_Confirm, OnClick_Confirm);

      // Create the text to display if we get an invalid response. Hide it by default.
      if (m_pConfig.TextConfig_InvalidResponse != null) {
        // Created only when configured, so HandleRecoveryCode and ResetAndDisplayInvalidResponse
        // check that this text exists before using it.
        RALREVANText pText = SetText(TextType.InvalidResponse.ToString(), m_pConfig.TextConfig_InvalidResponse);
        // Stays hidden until the server rejects a code; HandleRecoveryCode hides it again after a
        // good response.
        pText.Hide();
      }

      // Create the text input field.
      m_pTextInputBox = new TextInputBox(PositionParent, 17, m_pConfig.TextInputBoxConfig, SubmitRecoveryCode, false, string.Empty);
      // Display formatting goes through FormatRecoveryCode, which inserts a space after every four
      // characters.
      m_pTextInputBox.SetFormatTextAction(FormatRecoveryCode);

      // Restore the render layer.
      MTLTK2D.Get.PopRenderLayer();
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    public override void Destroy() {
      // Owned sprites and the input box are released before the base teardown.
      RALREVANEngine.SafeDestroy<TextInputBox>(ref m_pTextInputBox);
      MTLTK2D.SafeDestroy<tk2dSlicedSprite>(ref m_pSprite_Cursor);
      MTLTK2D.SafeDestroy(ref m_pSprite_TitleBackground);
      base.Destroy();
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    public override void Close() {
      base.Close();
    }

	  //----------------------------------------------------------------------------------------------------------------------------------

	  public override bool ShouldCloseWhenWorldClicked() { return true; }

    //----------------------------------------------------------------------------------------------------------------------------------

    public override void Update(float fDeltaTime) {
      base.Update(fDeltaTime);

      // The input box and Confirm state are only refreshed while the menu is shown, once per
      // frame.
      if (Showing) {
        // Update the text box and cursor.
        m_pTextInputBox.Update(fDeltaTime);

        // Refresh the confirm button's enable status.
        RefreshConfirmButtonEnable();
      }
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    public override void OnClick_Close(tk2dUIItem pItem) {
      Close();
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    void OnClick_Back(tk2dUIItem pItem) {
      Close();
      // Back closes this menu and reopens the settings menu.
      Menu_Settings.Get.Create();
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    void OnClick_Confirm(tk2dUIItem pItem) {
      // Confirm doesn't submit directly; it ends input on the box, whose submit callback passed at
      // construction is SubmitRecoveryCode.
      m_pTextInputBox.FinishedInput();
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    void SubmitRecoveryCode() {
      // Launch this big thing in a coroutine.
      RALREVANEngine.Get.StartCoroutine(TrackCoroutine(HandleRecoveryCode(m_pTextInputBox.Text), string.Empty));
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    IEnumerator HandleRecoveryCode(string strRecoveryCode) {
      // Exchange the recovery code for the recovered town's data.
      Response<RecoveredTownData> result = new Response<RecoveredTownData>();

      // Invoke the local coroutine.
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.ExchangeRecoveryCode(strRecoveryCode, result), string.Empty));

      // If we have an invalid response, then exit early.
      if (result.responseCode == 100) {
        // Response code 100 is treated as a rejected code. The error text is shown and the
        // keyboard reopened so the player can try again, and this menu stays open.
        ResetAndDisplayInvalidResponse();
        yield break;
      } else if (result.responseCode != 0) {
        // Any other nonzero code goes to the game's general error handling, and the resolution
        // menu is not opened.
        GameLogic.Get.HandleError(result.message);
        yield break;
      }

      // We got a valid response. Hide any possible error text and show the resolution menu.
      m_pTextInputBox.ResetFinishedInput();
      // The invalid-response text is optional, so the null check covers configs without it.
      RALREVANText pInvalidText = GetText(TextType.InvalidResponse.ToString());
      if (pInvalidText != null) pInvalidText.Hide();

      // Create the resolution menu.
      Menu_ResolveMultipleWorlds.WorldDisplayData currentData = new Menu_ResolveMultipleWorlds.WorldDisplayData(IdentityManager.Get.WorldName,
                                                                  ResourceManager.Get.GetResourceCount("xp"),
                                                                  ResourceManager.Get.GetResourceCount("sc"),
                                                                  ResourceManager.Get.GetResourceCount("hc"),
                                                                  new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(TimeManager.Get.GetCurrentMoment()));
      // The recovered world's figures come from the server response. The current world's timestamp
      // is built as seconds after the Unix epoch in UTC.
      Menu_ResolveMultipleWorlds.WorldDisplayData existingData = new Menu_ResolveMultipleWorlds.WorldDisplayData(result.data.Name,
                                                                  result.data.Xp.Value, result.data.SoftCurrency, result.data.HardCurrency,
                                                                  result.data.LastPlayed.ToDateTime());
      // The first delegate only closes the resolution menu and keeps the current world. The second
      // switches to the recovered one using the captured response and code.
      Menu_ResolveMultipleWorlds.Get.Create(currentData, existingData, delegate {
        Menu_ResolveMultipleWorlds.Get.Close();
      }, delegate {
        // Started directly on the engine rather than through TrackCoroutine.
        RALREVANEngine.Get.StartCoroutine(SwitchToRecoveredGame(result.data.UserId, strRecoveryCode));
      });
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    IEnumerator SwitchToRecoveredGame(UserId saveGame, string strRecoveryCode) {
      // Switch to the recovered game.
      GenericResponse result = new GenericResponse();
      // The server call fills result; a nonzero responseCode stops here before anything is shut
      // down.
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.SwitchToRecoveredGame(saveGame, strRecoveryCode, result), string.Empty));
      if (result.responseCode != 0) {
        GameLogic.Get.HandleError(result.message);
        yield break;
      }
      // ShutDownAndRestart is passed as an unstarted enumerator; Handle_ResolvedWorld decides when
      // to run it.
      RALREVANEngine.Get.StartCoroutine(TrackCoroutine(MenuClickHandler.Get.Handle_ResolvedWorld(ShutDownAndRestart()), string.Empty));
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    IEnumerator ShutDownAndRestart() {
      // The current world is shut down before logging in again, so the load that follows replaces
      // it.
      GameLogic.Get.ShutdownWorld(true);

      GenericResponse loginResult = new GenericResponse();
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(IdentityManager.Get.Login(loginResult), string.Empty));

      // A failed login ends the restart here, before the world load and before saving is
      // re-enabled.
      if (loginResult.responseCode != 0) {
        GameLogic.Get.HandleError(loginResult.message);
        yield break;
      }

      GameLogic.LoadResult loadResult = new GameLogic.LoadResult();
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameLogic.Get.LoadExistingWorld(loadResult), string.Empty));

      // Reenable the saving.
      GameSaver.Get.EnableSave_Requests();
      // Saving is re-enabled only after LoadExistingWorld has been awaited, for both requests and
      // execution.
      GameSaver.Get.EnableSave_Execution();
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    void RefreshConfirmButtonEnable() {
      // The render layer push and pop must stay paired; the same layer 9 is used in Create.
      MTLTK2D.Get.PushRenderLayer(9);
      Button pButton = GetButton(ButtonType.Confirm.ToString());
      tk2dSprite pDecal = GetButtonDecal(ButtonType.Confirm.ToString());
      // Confirm is greyed out and its collider turned off when the box is empty or reports
      // ShowingUnselectedText, so an empty code can't be submitted by a tap.
      if (string.IsNullOrEmpty(m_pTextInputBox.Text) || m_pTextInputBox.ShowingUnselectedText) {
        pButton.GetNormalSprite().SwitchToAlternateMaterial();
        pDecal.SwitchToAlternateMaterial();
        pButton.DisableCollider();
      } else {
        pButton.GetNormalSprite().SwitchToBaseMaterial();
        pDecal.SwitchToBaseMaterial();
        pButton.EnableCollider();
      }
      MTLTK2D.Get.PopRenderLayer();
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    void ResetAndDisplayInvalidResponse() {
      RALREVANText pInvalidText = GetText(TextType.InvalidResponse.ToString());
      if (pInvalidText != null) pInvalidText.Show();
      // Reopens the keyboard and clears the finished state so the player can type another code
      // into the same box.
      m_pTextInputBox.ShowKeyboard();
      m_pTextInputBox.ResetFinishedInput();
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    string FormatRecoveryCode(string strInputText) {
      // Null or empty input is returned unchanged.
      if (string.IsNullOrEmpty(strInputText)) return strInputText;

      // Start iteration.
      StringBuilder pSB = Util.Text.GetSharedStringBuilder();
      // A space is added after every fourth character except at the end: "ABCDEFGH" becomes "ABCD
      // EFGH", and "ABCDE" becomes "ABCD E".
      for (int i = 0; i < strInputText.Length; i++) {
        // Append the current char.
        pSB.Append(strInputText[i]);

        // Separate each group of four characters with a space.
        if ((((i + 1) % 4) == 0) && ((i + 1) != strInputText.Length)) {
          pSB.Append(' ');
        }
      }

      // Builds the result in the shared builder returned by Util.Text.GetSharedStringBuilder.
      return pSB.ToString();
    }

    //----------------------------------------------------------------------------------------------------------------------------------

    // ======= Data Members ==========================================================================================================================

    // Our configuration data.
    JSON_Menus_WB.JSON_ManualWorldRecovery m_pConfig = null;

    // Sprite that represents the background behind the title.
    tk2dSlicedSprite m_pSprite_TitleBackground = null;

    // The blinking cursor representing the next character insert point.
    tk2dSlicedSprite m_pSprite_Cursor = null;

    // The text input box.
    TextInputBox m_pTextInputBox = null;
    //----------------------------------------------------------------------------------------------------------------------------------
  }
}
