/*
 * Runs the world editor menu. It has a row of mode radio buttons (Move, Road, Surface), a sub-menu
 * of sub-types for each mode, a title, a back button and an optional storage button, all drawn as
 * tk2d sprites under PositionParent. Create reads the config and saved preferences, builds the
 * interface, then starts Handle_Open, which slides the buttons in, fades the title in and restores
 * the saved move menu, grabber categories, mode and sub-menu. Clicks go through ChangeSelectedMode
 * and ChangeModeSubType, which keep the highlights, the Tool_WorldEditor mode and
 * MenuPreferencesManager in step. Handle_Close reverses the transitions, restores the zoom,
 * deactivates tools and closes the menu, while Update polls TutorialManager each frame.
 */
namespace Game {
  using RALREVAN;
  using RALREVAN.TK2D;
  using RALREVAN.WB;
  using RALREVAN.WB2D;
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;
  using WorldObjectSpecManager = RALREVAN.WB2D.WorldObjectSpecManager;

  /// <summary>
  /// Each construction replaces the static handle, so Get returns the most recently constructed
  /// instance.
  /// </summary>
  public class Menu_WorldEditor : RALREVAN.WB2D.Menu_WorldEditor {
    // ------------------------------
    // Static ----------------

    static Menu_WorldEditor s_instance;



    // ------------------------------
    // DATA ---------------

    private Button m_pButton_Back;
    private tk2dSprite m_pSprite_Back_Overlay;

    /// <summary>
    /// Indexed by WorldEditorModes value. CreateInterface adds one button per ModeButtons entry and
    /// stores (WorldEditorModes)index as its ButtonInfo, so ModeButtons must be ordered like the
    /// enum.
    /// </summary>
    private List<Button> m_lst_pRadioButtons_Modes = new List<Button>();
    /// <summary>
    /// One overlay per radio button, at the same index. For Road and Surface it shows the Normal
    /// asset of the mode's current sub-type, and ChangeModeSubType swaps it.
    /// </summary>
    private List<tk2dSprite> m_lst_pSprites_ModeButtonOverlays = new List<tk2dSprite>();
    /// <summary>
    /// A single highlight for the selected Road or Surface button, which ChangeSelectedMode
    /// reparents under that button. The move highlight is a separate sprite and is shown whenever
    /// any grabber category is on.
    /// </summary>
    private tk2dSprite m_pSprite_ModeButtonHighlight;
    private tk2dSprite m_pSprite_MoveButtonHighlight;

    /// <summary>
    /// IsModeSubMenuOpen treats a non-null value as meaning a Road or Surface sub-menu is open.
    /// </summary>
    private tk2dSlicedSprite m_pSprite_ModeSubMenuBackground;
    private List<Button> m_lst_pButtons_ModeSubMenuTypes = new List<Button>();
    private tk2dSprite m_pSprite_ModeSubType_Highlight;

    /// <summary>
    /// The move sub-menu is built once in CreateInterface and afterwards only shown or hidden. The
    /// mode sub-menu, by contrast, is rebuilt on every open.
    /// </summary>
    private tk2dSlicedSprite m_pSprite_MoveSubMenuBackground;
    private List<Button> m_lst_pButtons_MoveSubMenuOptions = new List<Button>();
    private List<tk2dSprite> m_lst_pSprite_MoveSubMenuOverlays = new List<tk2dSprite>();
    /// <summary>
    /// Keyed by move sub-menu index. It holds a highlight for each category turned on while the
    /// move menu was open, and TurnOffMoveCategories and Destroy clear it.
    /// </summary>
    private Dictionary<int, tk2dSprite> m_dct_iSubOption_to_pSprite_Highlight = new Dictionary<int, tk2dSprite>();

    private Button m_pButton_TimeOfDayToggle;
    public tk2dSprite m_pSprite_TimeOfDayToggle_Overlay;

    private tk2dSlicedSprite m_pSprite_TitleBackground;
    private tk2dSprite m_pSprite_TitleIcon;
    private RALREVANText m_pText_Title;

    /// <summary>
    /// Created only when the BuildingStorage feature is enabled, so this field and
    /// BuildingStorageButton can be null.
    /// </summary>
    private Button m_pButton_BuildingStorage;

    /// <summary>
    /// The mode currently driving the tool; it is written to
    /// MenuPreferencesManager.WorldEditor_Mode on every change.
    /// </summary>
    private WorldEditorModes m_eSelectedMode;
    /// <summary>
    /// Per-mode index into Assets_ModeSubTypes[mode]. Move is fixed at 0, while Road and Surface
    /// start from saved preferences.
    /// </summary>
    private Dictionary<WorldEditorModes, int> m_dct_eEditorMode_to_iSelectedSubType;

    /// <summary>
    /// Index into TimeOfDayToggleTimes; Create sets it to 0 and each toggle click advances it.
    /// </summary>
    private int m_iTimeToggleIndex;

    private JSON_Menus_Game.JSON_WorldEditor m_pConfig;

    /// <summary>
    /// These two flags record whether the tutorial arrow and the back-button pulse currently exist,
    /// so Update creates or destroys them only when the TutorialManager answer changes.
    /// </summary>
    private bool m_bShowingTutorialArrow;
    private bool m_bPulsingBackButton;

    /// <summary>
    /// True from the start of Handle_Close until after Close has run; exposed as PreparingToClose.
    /// </summary>
    private bool m_bPreparingToClose;


    // ---------------------
    // INIT ---------------

    public Menu_WorldEditor() {
      s_instance = this;
    }

    static Menu_WorldEditor() {
    }

    /// <summary>
    /// Local depth order for this menu. Scroller_Min is 0 and Scroller_Max is 12, giving 13 slots,
    /// then TutorialArrow 13, ButtonDecal 14 and Button 15, on up to Background 22, with COUNT 23.
    /// </summary>
    public enum LocalSpriteDepth {
      UNSPECIFIED = -1,
      //---
      Scroller_Min,
      Scroller_Max = Scroller_Min + 13 - 1,
      TutorialArrow,
      ButtonDecal,
      Button,
      Text,
      Text_Outline,
      Rectangle_Front,
      Rectangle_Mid,
      Rectangle_Back,
      SubMenuBackground,
      Background,
      COUNT,
      LAST = COUNT - 1
    }
    /// <summary>
    /// Maps base-class depth slots to numbers that equal this class's enum values, from
    /// Scroller_Max 12 through Background 22. Any base slot not listed here falls through to 0, the
    /// same depth as Scroller_Min.
    /// </summary>
    public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth) {
      switch (eLocalSpriteDepth) {
        case Menu_Base.LocalSpriteDepth.Scroller_Min:
          return 0;
        case Menu_Base.LocalSpriteDepth.Scroller_Max:
          return (int)LocalSpriteDepth.Scroller_Max;
        case Menu_Base.LocalSpriteDepth.ButtonDecal:
          return 14;

        case Menu_Base.LocalSpriteDepth.Button:
          return 15;
        case Menu_Base.LocalSpriteDepth.Text:
          return 16;
        case Menu_Base.LocalSpriteDepth.Text_Outline:
          return 17;

        case Menu_Base.LocalSpriteDepth.Rectangle_Front:
          return 18;
        case Menu_Base.LocalSpriteDepth.Rectangle_Mid:
          return 19;
        case Menu_Base.LocalSpriteDepth.Rectangle_Back:
          return 20;
        case Menu_Base.LocalSpriteDepth.Background:
          return 22;
      }

      return 0;
    }


    // ----------------
    // PROPERTIES ----------

    public static Menu_WorldEditor Get {
      get {
        return s_instance;
      }
    }

    /// <summary>
    /// Clears the static handle when the finalizer runs, only if it still refers to this instance.
    /// A handle replaced by another instance is left as it is.
    /// </summary>
    ~Menu_WorldEditor() {
      System.Threading.Interlocked.CompareExchange(ref s_instance, null, this);
    }

    /// <summary>
    /// Handle_Close animates WorldView back to this zoom scale.
    /// </summary>
    public float SavedZoomLevel { get; set; }

    public Button BuildingStorageButton {
      get {
        return m_pButton_BuildingStorage;
      }
    }

    public bool PreparingToClose {
      get {
        return m_bPreparingToClose;
      }
    }

    // ----------------
    // METHODS ------

    public override void Create() {
      m_bPreparingToClose = false;
      m_bShowingTutorialArrow = false;

      m_pConfig = JSONData.Get.Menus_Game.WorldEditor;

      // If template changes and list of sub-item types changes, save data gets messed up.  Mitigate issue by resetting sub-type to first available if index is too high for number available.
      if (MenuPreferencesManager.Get.WorldEditor_SelectedRoadType >= m_pConfig.Assets_ModeSubTypes[(int)WorldEditorModes.Road].Length) {
        // With four road sub-types configured, a saved index of 4 or more resets to 0, while an
        // index of 3 is kept.
        MenuPreferencesManager.Get.WorldEditor_SelectedRoadType = 0;
      }
      if (MenuPreferencesManager.Get.WorldEditor_SelectedSurfaceType >= m_pConfig.Assets_ModeSubTypes[(int)WorldEditorModes.Surface].Length) {
        MenuPreferencesManager.Get.WorldEditor_SelectedSurfaceType = 0;
      }

      // Filled before base.Create runs. CreateInterface indexes this dictionary for every mode
      // button to pick that button's overlay, so all three modes need a key.
      m_dct_eEditorMode_to_iSelectedSubType = new Dictionary<WorldEditorModes, int>();
      m_dct_eEditorMode_to_iSelectedSubType.Add(WorldEditorModes.Move, 0);
      m_dct_eEditorMode_to_iSelectedSubType.Add(WorldEditorModes.Road, MenuPreferencesManager.Get.WorldEditor_SelectedRoadType);
      m_dct_eEditorMode_to_iSelectedSubType.Add(WorldEditorModes.Surface, MenuPreferencesManager.Get.WorldEditor_SelectedSurfaceType);

      m_iTimeToggleIndex = 0;

      base.Create();

      // The tutorial check is taken now and passed to Handle_Open, which acts on it only after the
      // open transitions finish.
      bool bOpen_RoadTutorial = TutorialManager.Get.ShouldShowRoadTutorial();
      // Runs as a tracked coroutine, so StopAllTrackedCoroutines in Destroy can stop it partway
      // through.
      RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_Open(bOpen_RoadTutorial), string.Empty));
    }

    /// <summary>
    /// Closes the sub-menu and records it as closed, then returns to Move, which deactivates the
    /// world editor tool.
    /// </summary>
    public override void SwitchToScrollMode() {
      CloseModeSubMenu(true);
      ChangeSelectedMode(WorldEditorModes.Move);
    }

    public override void Notify_CancelPlacement() {
      // Reapplying the current mode deactivates the tools and reactivates Tool_WorldEditor with
      // the stored sub-type and its draw or erase setting.
      ChangeSelectedMode(m_eSelectedMode);

      // Notify the tutorial manager.
      TutorialManager.Get.Notify_RoadPlacementCanceled();
    }

    public override void Notify_ConfirmPlacement() {
      // After a confirmed road the editor drops back to Move and closes the road sub-menu. Any
      // other mode stays active by being reapplied.
      if (m_eSelectedMode == WorldEditorModes.Road) {
        ChangeSelectedMode(WorldEditorModes.Move);
        CloseModeSubMenu(true);
      }
      else {
        ChangeSelectedMode(m_eSelectedMode);
      }

      // Notify the tutorial manager.
      TutorialManager.Get.Notify_RoadPlacementConfirmed();
    }

    /// <summary>
    /// This menu takes no action for these notifications.
    /// </summary>
    public override void Notify_EraseRoadFinished() {
    }

    public override void Notify_EraseSurfaceFinished() {
    }

    public override void Notify_DragDrawStarted() {
    }

    public override void Notify_RoadErasedWithClick() {
    }

    public override void Notify_SurfaceErasedWithClick() {
    }

    public void Notify_VaultOpened() {
      // Ignored while the menu is hidden; otherwise it performs the same reset as
      // SwitchToScrollMode.
      if (Showing) {
        CloseModeSubMenu(true);
        ChangeSelectedMode(WorldEditorModes.Move);
      }
    }

    public override void Destroy() {
      // Tracked coroutines are stopped first, so no transition or purchase coroutine touches the
      // sprites destroyed below.
      StopAllTrackedCoroutines();

      // Hides every structure grabber category. The per-category states saved in
      // MenuPreferencesManager are not changed here.
      StructureGrabber.Get.HideAll();

      MTLTK2D.SafeDestroy(ref m_pSprite_TitleIcon);
      MTLTK2D.SafeDestroy(ref m_pSprite_TitleBackground);

      MTLTK2D.SafeDestroy(ref m_pSprite_ModeSubType_Highlight);

      MTLTK2D.SafeDestroy(ref m_pSprite_TimeOfDayToggle_Overlay);
      MTLTK2D.SafeDestroy(ref m_pButton_TimeOfDayToggle);

      MTLTK2D.SafeDestroy(ref m_pSprite_MoveSubMenuBackground);
      MTLTK2D.SafeDestroyAndClear(m_dct_iSubOption_to_pSprite_Highlight);
      MTLTK2D.SafeDestroyAndClear(m_lst_pSprite_MoveSubMenuOverlays);
      MTLTK2D.SafeDestroyAndClear(m_lst_pButtons_MoveSubMenuOptions);

      MTLTK2D.SafeDestroy(ref m_pSprite_Back_Overlay);
      MTLTK2D.SafeDestroy(ref m_pButton_Back);

      MTLTK2D.SafeDestroyAndClear(m_lst_pRadioButtons_Modes);
      MTLTK2D.SafeDestroyAndClear(m_lst_pSprites_ModeButtonOverlays);
      MTLTK2D.SafeDestroy(ref m_pSprite_ModeButtonHighlight);

      MTLTK2D.SafeDestroy(ref m_pSprite_ModeSubMenuBackground);
      MTLTK2D.SafeDestroyAndClear(m_lst_pButtons_ModeSubMenuTypes);

      base.Destroy();
    }

    public void SetBuildingStoragePos(Vector2 vPosition) {
      // Does nothing while hidden. When showing, the storage button must exist, which requires
      // that the BuildingStorage feature was enabled when the interface was built.
      if (Showing) {
        m_pButton_BuildingStorage.SetPositionXY(vPosition);
      }
    }

    public override void Update(float fDeltaTime) {
      base.Update(fDeltaTime);

      if (Showing) {
        // Maybe toggle the back button.
        if (TutorialManager.Get.CanExitWorldEditor()) {
          m_pButton_Back.Show();
          m_pSprite_Back_Overlay.Show();
        }
        else {
          m_pButton_Back.Hide();
          m_pSprite_Back_Overlay.Hide();
        }

        // Each pair acts only on a change. The flag records the last state, so the arrow is
        // created once when the tutorial starts asking for it and destroyed once when it stops.
        // The sprite is identified by its config, which DestroySprite uses to find it.
        if (TutorialManager.Get.ShouldShowRoadButtonArrow() == true && m_bShowingTutorialArrow == false) {
          JSON_Tuning_Game.Tuning_Tutorial.Tuning_TutorialHelp_SpriteAnimation pArrowAnimationConfig = JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["Array_WorldEditor_Arrow"];
          CreateAnimatedSprite(pArrowAnimationConfig.SpriteConfig, pArrowAnimationConfig.AnimationConfig, (float)(int)LocalSpriteDepth.TutorialArrow);
          m_bShowingTutorialArrow = true;
        }
        else if (TutorialManager.Get.ShouldShowRoadButtonArrow() == false && m_bShowingTutorialArrow == true) {
          JSON_Tuning_Game.Tuning_Tutorial.Tuning_TutorialHelp_SpriteAnimation pArrowAnimationConfig = JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["Array_WorldEditor_Arrow"];
          DestroySprite(pArrowAnimationConfig.SpriteConfig);
          m_bShowingTutorialArrow = false;
        }

        // Maybe toggle the Back button pulse
        if (TutorialManager.Get.ShouldPulseWorldEditBackButton() == true && m_bPulsingBackButton == false) {
          JSON_Tuning_Game.Tuning_Tutorial.Tuning_TutorialHelp_SpriteAnimation pArrowAnimationConfig = JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["HUD_Array_Arrow"];
          CreateAnimatedSprite(pArrowAnimationConfig.SpriteConfig, pArrowAnimationConfig.AnimationConfig, (float)(int)LocalSpriteDepth.TutorialArrow);

          JSON_Tuning_Game.Tuning_Tutorial.Tuning_TutorialHelp_SpriteAnimation pPulseAnimationConfig = JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["HUD_Main_Pulse"];
          StartAnimateView(m_pButton_Back.transform, pPulseAnimationConfig.AnimationConfig);
          m_bPulsingBackButton = true;
        }
        else if (TutorialManager.Get.ShouldPulseWorldEditBackButton() == false && m_bPulsingBackButton == true) {
          StopAnimateView(m_pButton_Back.transform);
          JSON_Tuning_Game.Tuning_Tutorial.Tuning_TutorialHelp_SpriteAnimation pArrowAnimationConfig = JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["HUD_Array_Arrow"];
          DestroySprite(pArrowAnimationConfig.SpriteConfig);
          m_bPulsingBackButton = false;
        }
      }
    }

    protected override void CreateInterface() {
      // CLOSE/BACK BUTTON
      m_pButton_Back = TK2DFactory.Get.CreateButton(null, m_pConfig.Asset_Back_Button.Normal, m_pConfig.Asset_Back_Button.Pressed, null, null, (float)(int)LocalSpriteDepth.Button, null, null, null, null, OnClick_Close, PositionParent.transform, false);
      m_pButton_Back.SetPositionXY(m_pConfig.Pos_Button_Back.V2);
      m_pSprite_Back_Overlay = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Back_Overlay, (float)(int)LocalSpriteDepth.ButtonDecal, PositionParent.transform);
      m_pSprite_Back_Overlay.Rotate_Degrees(180);
      m_pSprite_Back_Overlay.SetPositionXY(m_pConfig.Pos_Back_Overlay.V2);
      m_pButton_Back.RegisterAnimation("Default", m_pSprite_Back_Overlay.transform, false, false);

      // MODE RADIO BUTTONS
      int iSubContainer = 0;
      for (int iter = 0; iter < m_pConfig.ModeButtons.Length; iter++) {
        // Create radio button
        Button pRadioButton = TK2DFactory.Get.CreateButton(null, m_pConfig.Asset_ModeButton.Normal, m_pConfig.Asset_ModeButton.Pressed, null, null, (float)(int)LocalSpriteDepth.Rectangle_Front, null, null, null, null, OnClick_ModeRadioButton, PositionParent.transform, false);
        pRadioButton.SetPositionXY(m_pConfig.ModeButtons[iter].Pos_ModeButton.V2);
        pRadioButton.ButtonInfo = (WorldEditorModes)iter;
        m_lst_pRadioButtons_Modes.Add(pRadioButton);

        // Create overlay sprite
        string strOverlay = m_pConfig.Assets_ModeSubTypes[iter][m_dct_eEditorMode_to_iSelectedSubType[(WorldEditorModes)iter]].Normal;

        // Special case for move mode since it has no sub type.
        if (iter == (int)WorldEditorModes.Move) {
          strOverlay = JSONData.Get.Menus_Game.WorldEditor.Asset_MoveModeButtonOverlay;
        }

        // Parented to its radio button, so it moves with the button during
        // Handle_ButtonTransition.
        tk2dSprite pOverlay = TK2DFactory.Get.CreateSprite(null, strOverlay, -1, pRadioButton.transform);
        pOverlay.SetPositionXY(m_pConfig.ModeButtons[iter].Offset_ModeButton_Overlay.V2);

        pRadioButton.RegisterAnimation("Default", pOverlay.transform, false, false);
        m_lst_pSprites_ModeButtonOverlays.Add(pOverlay);
      }

      // MODE SUB MENUS
      // Move mode
      m_pSprite_MoveSubMenuBackground = CreateSubMenuBackground(iSubContainer);
      m_lst_pButtons_MoveSubMenuOptions = CreateSubMenuItems(iSubContainer, OnClick_ModeSubOption);

      // Create overlays
      for (int iter = 0; iter < m_lst_pButtons_MoveSubMenuOptions.Count; iter++) {
        // Assets_MoveMode_SubOptionOverlays needs at least as many entries as the Move sub-type
        // list. Each overlay sits at its button's position and animates with it.
        tk2dSprite pOverlay = TK2DFactory.Get.CreateSprite(null, m_pConfig.Assets_MoveMode_SubOptionOverlays[iter], (float)(int)LocalSpriteDepth.Text, PositionParent.transform);
        pOverlay.SetPositionXY(m_lst_pButtons_MoveSubMenuOptions[iter].GetPositionXY());
        m_lst_pSprite_MoveSubMenuOverlays.Add(pOverlay);

        m_lst_pButtons_MoveSubMenuOptions[iter].RegisterAnimation("Default", pOverlay.transform, false, false);
      }

      // MODE RADIO BUTTON HIGHLIGHT
      m_pSprite_ModeButtonHighlight = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_ModeButton_Highlight, (float)(int)LocalSpriteDepth.Rectangle_Mid, PositionParent.transform);
      m_pSprite_ModeButtonHighlight.Hide();
      m_pSprite_MoveButtonHighlight = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_ModeButton_Highlight, (float)(int)LocalSpriteDepth.Button, m_lst_pRadioButtons_Modes[0].transform);
      m_pSprite_MoveButtonHighlight.SetPositionXY(m_pConfig.ModeButtons[0].Offset_ModeButton_Highlight.V2);
      m_pSprite_MoveButtonHighlight.Hide();

      // TITLE
      m_pSprite_TitleBackground = TK2DFactory.Get.CreateSlicedSprite(null, m_pConfig.SpriteConfig_TitleBackground.Asset, m_pConfig.SpriteConfig_TitleBackground.Borders, (float)(int)LocalSpriteDepth.Rectangle_Back, PositionParent.transform);
      m_pSprite_TitleBackground.anchor = m_pConfig.SpriteConfig_TitleBackground.Anchor;
      m_pSprite_TitleBackground.SetDimensions(m_pConfig.SpriteConfig_TitleBackground.Size.V2);
      m_pSprite_TitleBackground.SetPositionXY(m_pConfig.SpriteConfig_TitleBackground.Pos.V2);
      m_pSprite_TitleBackground.SetColor(m_pConfig.SpriteConfig_TitleBackground.Color.ToColor());
      m_pSprite_TitleIcon = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_TitleIcon, (float)(int)LocalSpriteDepth.Text, PositionParent.transform);
      m_pSprite_TitleIcon.SetPositionXY(m_pConfig.Pos_TitleIcon.V2);

      // The title text is registered under "Text_Title" and fetched back, so
      // Handle_TitleTransition can fade it.
      SetText("Text_Title", m_pConfig.TextConfig_Title, m_pConfig.TextKey_Title.LocalizeKey(), null);
      m_pText_Title = GetText("Text_Title");

      // STORAGE BUTTON
      if (FeaturesManager.Get.IsFeatureEnabled("BuildingStorage")) {
        m_pButton_BuildingStorage = this.CreateButton("Button_BuildingStorage", m_pConfig.ButtonConfig_BuildingStorage, OnClick_Storage);
      }

      // INITIAL STATES
      CloseModeSubMenu(false);
      ToggleMoveMenu(false);
    }

    public override void OnClick_Close(tk2dUIItem pItem) {
      RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_Close(), string.Empty));
    }



    /// <summary>
    /// The mode is stored before ChangeModeSubType runs, because that method reads m_eSelectedMode
    /// to choose the tool. Passing the already stored index means no sub-type changes here; only
    /// the tool is set up.
    /// </summary>
    private void ChangeSelectedMode(WorldEditorModes eModeToChangeTo) {
      m_eSelectedMode = eModeToChangeTo;
      ChangeModeSubType(m_dct_eEditorMode_to_iSelectedSubType[m_eSelectedMode]);

      if (m_eSelectedMode == WorldEditorModes.Move) {
        m_pSprite_ModeButtonHighlight.Hide();
      }
      else {
        m_pSprite_ModeButtonHighlight.Show();

        // Reparenting comes before setting the position, so the offset is relative to the selected
        // radio button.
        m_pSprite_ModeButtonHighlight.transform.SetParent(m_lst_pRadioButtons_Modes[(int)m_eSelectedMode].transform);
        m_pSprite_ModeButtonHighlight.SetPositionXY(m_pConfig.ModeButtons[(int)m_eSelectedMode].Offset_ModeButton_Highlight.V2);
      }

      MenuPreferencesManager.Get.WorldEditor_Mode = m_eSelectedMode;
    }
    private void ChangeModeSubType(int iSubType) {
      // Only a real change on Road or Surface updates the dictionary, the radio overlay and the
      // sub-menu highlight. UpdateModeSubMenuHighlight reads m_lst_pButtons_ModeSubMenuTypes, so
      // such a change must happen while the sub-menu is open, as in OnClick_ModeSubTypes or after
      // the purchase rebuild.
      if (m_eSelectedMode != WorldEditorModes.Move && m_dct_eEditorMode_to_iSelectedSubType[m_eSelectedMode] != iSubType) {
        m_dct_eEditorMode_to_iSelectedSubType[m_eSelectedMode] = iSubType;
        m_lst_pSprites_ModeButtonOverlays[(int)m_eSelectedMode].SafeSetSprite(m_pConfig.Assets_ModeSubTypes[(int)m_eSelectedMode][iSubType].Normal);
        UpdateModeSubMenuHighlight();
      }

      // Tools are always deactivated first. Move therefore ends with no active tool, and Road and
      // Surface restart Tool_WorldEditor.
      ToolManager.Get.DeactivateActiveTools();

      switch (m_eSelectedMode) {
        case WorldEditorModes.Move:
          break;
        case WorldEditorModes.Road: {
            ToolManager.Get.ActivateTool<Tool_WorldEditor>();
            Tool_WorldEditor tool = ToolManager.Get.GetTool<Tool_WorldEditor>();

            int iRoadType = m_dct_eEditorMode_to_iSelectedSubType[m_eSelectedMode];
            MenuPreferencesManager.Get.WorldEditor_SelectedRoadType = iRoadType;

            // The configured eraser index selects erase mode, and any other index draws that type.
            // With IndexOfRoadEraser set to 3, sub-type 3 erases roads and sub-type 1 draws road
            // type 1.
            if (iRoadType == m_pConfig.IndexOfRoadEraser) {
              tool.SetMode(RALREVAN.WB2D.Tool_WorldEditor.Mode.EraseRoad);
            }
            else {
              tool.SetMode(RALREVAN.WB2D.Tool_WorldEditor.Mode.DrawRoad, iRoadType);
            }
          }
          break;
        case WorldEditorModes.Surface: {
            ToolManager.Get.ActivateTool<Tool_WorldEditor>();
            Tool_WorldEditor tool = ToolManager.Get.GetTool<Tool_WorldEditor>();

            int iSurfaceType = m_dct_eEditorMode_to_iSelectedSubType[m_eSelectedMode];
            MenuPreferencesManager.Get.WorldEditor_SelectedSurfaceType = iSurfaceType;

            if (iSurfaceType == m_pConfig.IndexOfSurfaceEraser) {
              tool.SetMode(RALREVAN.WB2D.Tool_WorldEditor.Mode.EraseSurface);
            }
            else {
              tool.SetMode(RALREVAN.WB2D.Tool_WorldEditor.Mode.DrawSurface, iSurfaceType);
            }
          }
          break;
      }
    }

    private bool IsModeSubMenuOpen() {
      return m_pSprite_ModeSubMenuBackground != null;
    }
    /// <summary>
    /// Uses the selected mode as the container index, so m_eSelectedMode must already be set to the
    /// mode whose sub-menu is wanted. It also records the menu as open in preferences.
    /// </summary>
    private void OpenModeSubMenu() {
      int iSubContainer = (int)m_eSelectedMode;

      // Create background
      m_pSprite_ModeSubMenuBackground = CreateSubMenuBackground(iSubContainer);

      // Create sub option buttons
      m_lst_pButtons_ModeSubMenuTypes = CreateSubMenuItems(iSubContainer, OnClick_ModeSubTypes);
      // Must run after the buttons exist, because the highlight is placed at the selected button's
      // position.
      UpdateModeSubMenuHighlight();

      MenuPreferencesManager.Get.WorldEditor_ModeMenuOpen = true;
    }
    private void UpdateModeSubMenuHighlight() {
      // The old highlight is destroyed before the new one is made from the selected sub-type's
      // Highlight asset, so at most one exists at a time.
      MTLTK2D.SafeDestroy(ref m_pSprite_ModeSubType_Highlight);
      int iSelectedSubIndex = m_dct_eEditorMode_to_iSelectedSubType[m_eSelectedMode];
      m_pSprite_ModeSubType_Highlight = TK2DFactory.Get.CreateSprite(null, m_pConfig.Assets_ModeSubTypes[(int)m_eSelectedMode][iSelectedSubIndex].Highlight, (float)(int)LocalSpriteDepth.Rectangle_Back, PositionParent.transform);
      // The selected index must fall within the current button list.
      m_pSprite_ModeSubType_Highlight.SetPositionXY(m_lst_pButtons_ModeSubMenuTypes[iSelectedSubIndex].GetPositionXY());
    }
    private void CloseModeSubMenu(bool bSave = true) {
      MTLTK2D.SafeDestroy(ref m_pSprite_ModeSubMenuBackground);
      MTLTK2D.SafeDestroyAndClear(m_lst_pButtons_ModeSubMenuTypes);
      MTLTK2D.SafeDestroy(ref m_pSprite_ModeSubType_Highlight);
      // With bSave false the saved open state is left untouched, so a later Handle_Open can reopen
      // the sub-menu as it was.
      if (bSave) {
        MenuPreferencesManager.Get.WorldEditor_ModeMenuOpen = false;
      }
    }
    /// <summary>
    /// Anchor, position and size come from ModeButtons[iMode], while the colour is shared by all
    /// sub-menus. No borders are passed for the sliced sprite.
    /// </summary>
    private tk2dSlicedSprite CreateSubMenuBackground(int iMode) {
      tk2dSlicedSprite pResult = TK2DFactory.Get.CreateSlicedSprite(null, m_pConfig.Asset_SubMenuBackground, null, (float)(int)LocalSpriteDepth.SubMenuBackground, PositionParent.transform);
      pResult.anchor = m_pConfig.ModeButtons[iMode].Anchor_SubMenuBackground;
      pResult.SetPositionXY(m_pConfig.ModeButtons[iMode].Pos_SubMenuBackground.V2);

      pResult.SetDimensions(m_pConfig.ModeButtons[iMode].Size_SubMenuBackground.V2);
      pResult.SetColor(m_pConfig.Color_SubMenuBackground.ToColor());

      return pResult;
    }
    private List<Button> CreateSubMenuItems(int iMode, System.Action<tk2dUIItem> OnClick) {
      List<Button> pResult = new List<Button>();

      // One button per sub-type of the mode, with ButtonInfo holding its index for the click
      // handler.
      for (int iter = 0; iter < m_pConfig.Assets_ModeSubTypes[iMode].Length; iter++) {
        Button pButton = TK2DFactory.Get.CreateButton(null, m_pConfig.Assets_ModeSubTypes[iMode][iter].Normal, m_pConfig.Assets_ModeSubTypes[iMode][iter].Pressed, null, null, (float)(int)LocalSpriteDepth.Rectangle_Mid, null, null, null, null, OnClick, PositionParent.transform, false);
        pButton.ButtonInfo = iter;
        // Position is the mode button's current position, plus the first-item offset, plus index
        // times spacing. With the button at (100, 50), a first offset of (0, 80) and a spacing of
        // (0, 60), item 2 lands at (100, 250).
        pButton.SetPositionXY(m_lst_pRadioButtons_Modes[iMode].GetPositionXY() + m_pConfig.ModeButtons[iMode].Pos_FirstSubType.V2 + m_pConfig.ModeButtons[iMode].Spacing_ModeSubTypes.V2 * (float)iter);

        bool bLocked;
        bool bPurchasable;
        GetSubMenuItemStatus(iMode, iter, out bLocked, out bPurchasable);
        pButton.RegisterAnimation("Default", null, false, false);

        pResult.Add(pButton);
      }

      return pResult;
    }


    /// <summary>
    /// Flips every piece instead of setting it, so the background, buttons, overlays and stored
    /// highlights must share one visibility for the menu to stay consistent. With bSave, the
    /// resulting open state is saved.
    /// </summary>
    private void ToggleMoveMenu(bool bSave = true) {
      m_pSprite_MoveSubMenuBackground.ToggleShow();
      for (int iter = 0; iter < m_lst_pButtons_MoveSubMenuOptions.Count; iter++) {
        m_lst_pButtons_MoveSubMenuOptions[iter].ToggleShow();
        m_lst_pSprite_MoveSubMenuOverlays[iter].ToggleShow();

        if (m_dct_iSubOption_to_pSprite_Highlight.ContainsKey(iter)) {
          m_dct_iSubOption_to_pSprite_Highlight[iter].ToggleShow();
        }
      }

      if (bSave) {
        MenuPreferencesManager.Get.WorldEditor_MoveMenuOpen = IsMoveMenuOpen();
      }
    }
    private void CloseMoveMenu(bool bSave = true) {
      // Hides every piece whatever its current state; on an already closed menu this only rewrites
      // the preference.
      m_pSprite_MoveSubMenuBackground.Hide();
      for (int iter = 0; iter < m_lst_pButtons_MoveSubMenuOptions.Count; iter++) {
        m_lst_pButtons_MoveSubMenuOptions[iter].Hide();
        m_lst_pSprite_MoveSubMenuOverlays[iter].Hide();

        if (m_dct_iSubOption_to_pSprite_Highlight.ContainsKey(iter)) {
          m_dct_iSubOption_to_pSprite_Highlight[iter].Hide();
        }
      }

      if (bSave) {
        MenuPreferencesManager.Get.WorldEditor_MoveMenuOpen = IsMoveMenuOpen();
      }
    }
    private bool IsMoveMenuOpen() {
      // The background's visibility stands for the whole move sub-menu.
      return m_pSprite_MoveSubMenuBackground.IsShowing();
    }
    private void ToggleMoveCategory(int iSubType) {
      // iSubType indexes StructureGrabberCategories, which maps move sub-menu entries to grabber
      // categories. The grabber's new state is saved at once.
      int iStructureGrabberCategory = JSONData.Get.Tuning_WB.WorldEditor.StructureGrabberCategories[iSubType];
      StructureGrabber.Get.ToggleCategory(iStructureGrabberCategory);
      MenuPreferencesManager.Get.SetStructureGrabberState(iStructureGrabberCategory, StructureGrabber.Get.IsCategoryOn(iStructureGrabberCategory));

      // Highlights change only while the menu is open. Turning a category on uses Dictionary.Add,
      // which needs that index to be free; turning it off uses the indexer, which needs a
      // highlight to be stored.
      if (IsMoveMenuOpen()) {
        if (StructureGrabber.Get.IsCategoryOn(iStructureGrabberCategory)) {
          tk2dSprite pHighlight = TK2DFactory.Get.CreateSprite(null, m_pConfig.Assets_ModeSubTypes[(int)WorldEditorModes.Move][iSubType].Highlight, (float)(int)LocalSpriteDepth.Rectangle_Back, PositionParent.transform);
          pHighlight.SetPositionXY(m_lst_pButtons_MoveSubMenuOptions[iSubType].GetPositionXY());
          m_dct_iSubOption_to_pSprite_Highlight.Add(iSubType, pHighlight);
        }
        else {
          tk2dSprite pHighlight = m_dct_iSubOption_to_pSprite_Highlight[iSubType];
          MTLTK2D.SafeDestroy(ref pHighlight);
          m_dct_iSubOption_to_pSprite_Highlight.Remove(iSubType);
        }
      }

      RefreshMoveModeHighlight();
    }
    /// <summary>
    /// Hides all grabbers, saves every configured category as off and destroys all move highlights,
    /// then refreshes the move button highlight.
    /// </summary>
    private void TurnOffMoveCategories() {
      StructureGrabber.Get.HideAll();
      foreach (int iCategory in JSONData.Get.Tuning_WB.WorldEditor.StructureGrabberCategories) {
        MenuPreferencesManager.Get.SetStructureGrabberState(iCategory, false);
      }

      MTLTK2D.SafeDestroyAndClear(m_dct_iSubOption_to_pSprite_Highlight);
      RefreshMoveModeHighlight();
    }
    private void RefreshMoveModeHighlight() {
      if (StructureGrabber.Get.AnyCategoryOn()) {
        m_pSprite_MoveButtonHighlight.Show();
      }
      else {
        m_pSprite_MoveButtonHighlight.Hide();
      }
    }
    // -------------------------
    // Events ------------------

    private void OnClick_ModeRadioButton(tk2dUIItem pItem) {
      WorldEditorModes eToggledMode = (WorldEditorModes)(int)pItem.GetComponent<Button>().ButtonInfo;

      // With the menu closed and any category on, a tap on Move clears all categories; otherwise
      // it toggles the menu. Trace: menu closed and no category on, so the menu opens and the last
      // category is toggled on. Menu open, so it closes and no category changes.
      if (eToggledMode == WorldEditorModes.Move) {
        // Maybe turn off categories
        if (IsMoveMenuOpen() == false && StructureGrabber.Get.AnyCategoryOn()) {
          TurnOffMoveCategories();
        }
        else {
          ToggleMoveMenu(true);

          // Default the last category on.
          if (IsMoveMenuOpen()) {
            ToggleMoveCategory(JSONData.Get.Tuning_WB.WorldEditor.StructureGrabberCategories.Count - 1);
          }
        }
      }
      else {
        // Unselecting the current mode goes to Move.
        if (m_eSelectedMode == eToggledMode) {
          CloseModeSubMenu();
          ChangeSelectedMode(WorldEditorModes.Move);
        }
        // Changing modes.
        else {
          // Closing first destroys the old sub-menu. OpenModeSubMenu then builds the new one for
          // the mode that ChangeSelectedMode just stored.
          CloseModeSubMenu();
          ChangeSelectedMode(eToggledMode);
          OpenModeSubMenu();
        }
      }
    }

    private void OnClick_ModeSubTypes(tk2dUIItem pItem) {
      int iSubType = (int)pItem.GetComponent<Button>().ButtonInfo;
      bool bLocked;
      bool bPurchasable;
      // Status is read from WorldEditorManager at click time, so a purchase made since the
      // sub-menu was built is taken into account.
      GetSubMenuItemStatus((int)m_eSelectedMode, iSubType, out bLocked, out bPurchasable);

      // If it is locked, then do nothing.
      if (bLocked) {
        return;
      }

      // Purchasable items start a purchase instead of being selected; Handle_AttemptPurchaseItem
      // selects them only after a successful purchase.
      if (bPurchasable) {
        PurchaseSubItem((int)m_eSelectedMode, iSubType);
      }
      else {
        ChangeModeSubType(iSubType);
      }
    }

    private void OnClick_ModeSubOption(tk2dUIItem pItem) {
      int iSubType = (int)pItem.GetComponent<Button>().ButtonInfo;
      ToggleMoveCategory(iSubType);
    }

    public void OnClick_TimeOfDayToggle(tk2dUIItem pItem) {
      // Cycles through TimeOfDayToggleTimes and wraps at the end. With three entries, successive
      // clicks give indexes 1, 2, 0, 1, so the first entry is reached only after a wrap.
      m_iTimeToggleIndex++;
      if (m_iTimeToggleIndex >= m_pConfig.TimeOfDayToggleTimes.Length) {
        m_iTimeToggleIndex = 0;
      }

      // The entry is parsed in hours, minutes and seconds into seconds, so "06:30:00" gives 23400.
      // That value is applied as a time-of-day override with the configured terrain grid alpha.
      int iTime = RALREVAN.Util.Text.GetSecondsFromTimeText(m_pConfig.TimeOfDayToggleTimes[m_iTimeToggleIndex], RALREVAN.Util.Text.TimeFormat.HH_MM_SS);
      GameTimeManager.Get.EnableGameTimeOfDayOverride(iTime, m_pConfig.TerrainGridMaxAlpha, true);
    }

    /// <summary>
    /// Fades the title text, background, icon and time-of-day overlay together: in when bOn is
    /// true, out otherwise. The do-while runs at least once, and its last pass applies the progress
    /// at which Finished became true.
    /// </summary>
    private IEnumerator Handle_TitleTransition(bool bOn) {
      Progressor_0to1 pProg = new Progressor_0to1(m_pConfig.Time_Title_Transition);
      do {
        pProg.Update(RALREVANEngine.Get.DeltaTime);
        float fRatio = bOn == true ? pProg.Progress : (1 - pProg.Progress);
        m_pText_Title.SetAlpha(fRatio);
        m_pSprite_TitleBackground.SetAlpha(fRatio);
        m_pSprite_TitleIcon.SetAlpha(fRatio);
        m_pSprite_TimeOfDayToggle_Overlay.SetAlpha(fRatio);

        yield return CoroutineCaches.NextFrame;
      } while (pProg.Finished == false);
    }
    /// <summary>
    /// Slides the first three mode buttons between the shared Pos_ModeButton_Start and their
    /// configured positions: out from the start on open, back to it on close. Both the button list
    /// and ModeButtons need at least three entries.
    /// </summary>
    private IEnumerator Handle_ButtonTransition(bool bOpenAnimation) {
      Vector2 vStart_Move = bOpenAnimation == false ? m_pConfig.ModeButtons[0].Pos_ModeButton.V2 : m_pConfig.Pos_ModeButton_Start.V2;
      Vector2 vStart_Roads = bOpenAnimation == false ? m_pConfig.ModeButtons[1].Pos_ModeButton.V2 : m_pConfig.Pos_ModeButton_Start.V2;
      Vector2 vStart_Surfaces = bOpenAnimation == false ? m_pConfig.ModeButtons[2].Pos_ModeButton.V2 : m_pConfig.Pos_ModeButton_Start.V2;
      Vector2 vEnd_Move = bOpenAnimation == false ? m_pConfig.Pos_ModeButton_Start.V2 : m_pConfig.ModeButtons[0].Pos_ModeButton.V2;
      Vector2 vEnd_Roads = bOpenAnimation == false ? m_pConfig.Pos_ModeButton_Start.V2 : m_pConfig.ModeButtons[1].Pos_ModeButton.V2;
      Vector2 vEnd_Surfaces = bOpenAnimation == false ? m_pConfig.Pos_ModeButton_Start.V2 : m_pConfig.ModeButtons[2].Pos_ModeButton.V2;

      Progressor_0to1 pProg = new Progressor_0to1(m_pConfig.Time_Button_Transition);
      do {
        pProg.Update(RALREVANEngine.Get.DeltaTime);

        m_lst_pRadioButtons_Modes[0].SetPositionXY(RALREVAN.Util.Math.GetInterpolatedVectorPosition(vStart_Move, vEnd_Move, pProg.Progress));
        m_lst_pRadioButtons_Modes[1].SetPositionXY(RALREVAN.Util.Math.GetInterpolatedVectorPosition(vStart_Roads, vEnd_Roads, pProg.Progress));
        m_lst_pRadioButtons_Modes[2].SetPositionXY(RALREVAN.Util.Math.GetInterpolatedVectorPosition(vStart_Surfaces, vEnd_Surfaces, pProg.Progress));

        yield return CoroutineCaches.NextFrame;
      } while (pProg.Finished == false);

      // On close the buttons are hidden once they have reached the start position.
      if (bOpenAnimation == false) {
        m_lst_pRadioButtons_Modes[0].Hide();
        m_lst_pRadioButtons_Modes[1].Hide();
        m_lst_pRadioButtons_Modes[2].Hide();
      }
    }

    private IEnumerator Handle_Close() {
      // Both sub-menus are closed without saving, so their open states survive for the next
      // Handle_Open.
      CloseModeSubMenu(false);

      if (IsMoveMenuOpen()) {
        ToggleMoveMenu(false);
      }

      // Set before the transitions start, so PreparingToClose reads true for their whole duration.
      m_bPreparingToClose = true;

      RALREVAN.WB.JSON_Tuning_WB.JSON_WorldEditor.JSON_Zoom pZoomTuning = JSONData.Get.Tuning_WB.WorldEditor.Zoom;

      // The zoom animation is started but not waited for. It is tracked by WorldView rather than
      // by this menu.
      RALREVANEngine.Get.StartCoroutine(WorldView.Get.TrackCoroutine(WorldView.Get.SetZoomScale(SavedZoomLevel, pZoomTuning.Time_Move, pZoomTuning.AnimationCurve), string.Empty));

      Coroutine pTransition_Title = RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(Handle_TitleTransition(false), string.Empty));
      Coroutine pTransition_Buttons = RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(Handle_ButtonTransition(false), string.Empty));

      // Both transitions already run side by side, so waiting on each in turn ends when the longer
      // one finishes.
      yield return pTransition_Title;
      yield return pTransition_Buttons;

      // Tools are deactivated only after the transitions end; then Close runs and the flag is
      // cleared.
      ToolManager.Get.DeactivateActiveTools();
      EventHandler.Get.Notify_DeactivatedWorldEditorTool();

      Close();

      m_bPreparingToClose = false;
    }
    private IEnumerator Handle_Open(bool bOpen_RoadTutorial) {
      // Title and button transitions run side by side, and restoring state waits until both have
      // finished.
      Coroutine pRoutine_Title = RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(Handle_TitleTransition(true), string.Empty));
      Coroutine pRoutine_Buttons = RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(Handle_ButtonTransition(true), string.Empty));
      yield return pRoutine_Buttons;
      yield return pRoutine_Title;

      // The move menu is reopened before categories are toggled, because ToggleMoveCategory
      // creates highlights only while the menu is open.
      if (MenuPreferencesManager.Get.WorldEditor_MoveMenuOpen) {
        ToggleMoveMenu(true);
      }

      for (int iter = 0; iter < JSONData.Get.Tuning_WB.WorldEditor.StructureGrabberCategories.Count; iter++) {
        // Each category saved as on is toggled, and ToggleMoveCategory then saves the grabber's
        // resulting state.
        if (MenuPreferencesManager.Get.GetStructureGrabberState(JSONData.Get.Tuning_WB.WorldEditor.StructureGrabberCategories[iter]) == true) {
          ToggleMoveCategory(iter);
        }
      }

      // The mode is restored before the sub-menu opens, since OpenModeSubMenu builds the sub-menu
      // for m_eSelectedMode.
      ChangeSelectedMode(MenuPreferencesManager.Get.WorldEditor_Mode);

      if (MenuPreferencesManager.Get.WorldEditor_ModeMenuOpen) {
        OpenModeSubMenu();
      }

      if (bOpen_RoadTutorial) {
        Menu_RoadTutorial.Get.Create();
      }
    }

    private void OnClick_Storage(tk2dUIItem pItem) {
      // Any placement in progress is cancelled first. Both menus are then closed with their closed
      // state saved, and both highlights are hidden before the card storage flow starts.
      ToolManager.Get.GetTool<Tool_WorldEditor>().CancelPlacement();

      CloseModeSubMenu();
      CloseMoveMenu();
      m_pSprite_ModeButtonHighlight.Hide();
      m_pSprite_MoveButtonHighlight.Hide();

      RALREVANEngine.Get.StartCoroutine(TrackCoroutine(MenuClickHandler.Get.Handle_Click_InGame_CardStorage(), string.Empty));
    }

    /// <summary>
    /// Looks the item up by name in the Road or Surface tuning list. An index beyond the list, or
    /// any other mode, reports neither locked nor purchasable. Locked is checked first, so a locked
    /// item is never reported as purchasable.
    /// </summary>
    private void GetSubMenuItemStatus(int iMode, int iItemIndex, out bool bLocked, out bool bPurchasable) {
      if (iMode == (int)WorldEditorModes.Road) {
        List<string> lstOptions = JSONData.Get.Tuning_WB.WorldEditor.Roads;
        if (iItemIndex >= lstOptions.Count) {
          bLocked = false;
          bPurchasable = false;
          return;
        }

        string strRoadType = lstOptions[iItemIndex];
        if (WorldEditorManager.Get.IsRoadLocked(strRoadType)) {
          bLocked = true;
          bPurchasable = false;
          return;
        }
        else if (WorldEditorManager.Get.IsRoadPurchasable(strRoadType)) {
          bLocked = false;
          bPurchasable = true;
          return;
        }
      }
      else if (iMode == (int)WorldEditorModes.Surface) {
        List<string> lstOptions = JSONData.Get.Tuning_WB.WorldEditor.Surfaces;
        if (iItemIndex >= lstOptions.Count) {
          bLocked = false;
          bPurchasable = false;
          return;
        }

        string strSurfaceType = lstOptions[iItemIndex];
        if (WorldEditorManager.Get.IsSurfaceLocked(strSurfaceType)) {
          bLocked = true;
          bPurchasable = false;
          return;
        }
        else if (WorldEditorManager.Get.IsSurfacePurchasable(strSurfaceType)) {
          bLocked = false;
          bPurchasable = true;
          return;
        }
      }

      bLocked = false;
      bPurchasable = false;
    }
    /// <summary>
    /// Resolves the item's ID and purchase cost; both stay null for any other mode. It is reached
    /// only when GetSubMenuItemStatus reported the item purchasable, which happens only for Road or
    /// Surface.
    /// </summary>
    private void PurchaseSubItem(int iMode, int iItemIndex) {
      ResourceCollection pCost = null;
      string strID = null;

      if (iMode == (int)WorldEditorModes.Road) {
        strID = JSONData.Get.Tuning_WB.WorldEditor.Roads[iItemIndex];
        pCost = WorldObjectSpecManager.Get.GetRoadSpec_NONE_ForRoadPrefix(strID).PurchaseCost;
      }
      else if (iMode == (int)WorldEditorModes.Surface) {
        strID = JSONData.Get.Tuning_WB.WorldEditor.Surfaces[iItemIndex];
        pCost = WorldSurfaceSpecManager.Get.GetSurfaceSpec(strID).PurchaseCost;
      }

      RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_AttemptPurchaseItem(pCost, iItemIndex, strID), string.Empty));
    }
    private IEnumerator Handle_AttemptPurchaseItem(ResourceCollection pCost, int iItemIndex, string strID) {
      RALREVAN.WB.ResourceTransactionManager.ResourceTransactionResult pResult = new RALREVAN.WB.ResourceTransactionManager.ResourceTransactionResult();
      // Waits for the transaction coroutine, which fills pResult. Nothing further happens unless
      // the state is Success.
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ResourceTransactionManager.Get.AttemptResourceTransactionOrOfferAlternateTransaction(pCost, "Default", pResult, "Road Or Surface"), string.Empty));

      if (pResult.State == RALREVAN.WB.ResourceTransactionManager.TransactionResults.Success) {
        // Play the purchased item being dooberized.
        Vector2 vPosition = this.GetLocalPosition() + m_lst_pButtons_ModeSubMenuTypes[iItemIndex].GetPositionXY();

        RALREVAN.TK2D.DooberTransactionManager.DooberTransactionCreationSpec pDooberCreationSpec = new RALREVAN.TK2D.DooberTransactionManager.DooberTransactionCreationSpec(pCost, vPosition, 0.3f, null, null, "Purchase_RoadOrSurface", DooberTransaction.DooberPositionType.Screen);
        RALREVAN.WB.DooberTransactionManager.Get.CreateDooberTransaction(pDooberCreationSpec);

        // Unlock the item.
        if (m_eSelectedMode == WorldEditorModes.Road) {
          WorldEditorManager.Get.PurchaseRoad(strID);
        }
        else {
          WorldEditorManager.Get.PurchaseSurface(strID);
        }

        // Refresh the sub-menu.
        CloseModeSubMenu();
        OpenModeSubMenu();
        ChangeModeSubType(iItemIndex);
      }
    }
  }
}
