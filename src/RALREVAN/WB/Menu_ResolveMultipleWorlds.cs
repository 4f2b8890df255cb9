/*
 * Shows a modal menu that presents two conflicting saved worlds side by side and lets the player
 * pick one to keep. Create rebuilds the whole layout from the JSON menu config, and
 * CreateWorldInfoDisplay fills each world's panel with its name, XP or level, two resource grids
 * and its last-played time. Each panel can be picked either by its visible button or by an
 * invisible button of the same size laid over its background. Both routes open
 * Menu_WorldConfirmation with that world's data and the callback stored by Create. Destroy
 * releases every sprite, button and grid that Create made, and RefreshAlpha fades them all
 * together.
 */
using RALREVAN.TK2D;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace RALREVAN.WB
{
public class Menu_ResolveMultipleWorlds : Menu_Base
{
  //
  // constructors
  //
  public Menu_ResolveMultipleWorlds() : base()
  {
    // Each construction overwrites the static reference, so Get returns the most recently
    // constructed instance.
    s_instance = this;
  }

  static Menu_ResolveMultipleWorlds()
  {
  }

  //
  // properties
  //
  public static Menu_ResolveMultipleWorlds Get
  {
    get
    {
      return s_instance;
    }
  }

  /// <summary>
  /// The finalizer clears the static reference if it still points at this instance, but this only
  /// runs after collection, so Get can still return a menu that has already been destroyed.
  /// </summary>
  ~Menu_ResolveMultipleWorlds()
  {
    if (ReferenceEquals(s_instance, this)) s_instance = null;
  }

  public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
  {
    // Maps the shared base depth names onto this menu's own enum values, e.g. Text becomes 21 and
    // Background becomes 29. Scroller_Min, and any base value not listed, resolve to 0.
    switch(eLocalSpriteDepth)
    {
      case Menu_Base.LocalSpriteDepth.Scroller_Min: return 0;
      case Menu_Base.LocalSpriteDepth.Scroller_Max: return ((int)LocalSpriteDepth.Scroller_Max);
      case Menu_Base.LocalSpriteDepth.ButtonDecal: return ((int)LocalSpriteDepth.ButtonDecal);
      case Menu_Base.LocalSpriteDepth.Button: return ((int)LocalSpriteDepth.Button);
      case Menu_Base.LocalSpriteDepth.Text: return ((int)LocalSpriteDepth.Text);
      case Menu_Base.LocalSpriteDepth.Text_Outline: return ((int)LocalSpriteDepth.Text_Outline);
      case Menu_Base.LocalSpriteDepth.Rectangle_Front: return ((int)LocalSpriteDepth.Rectangle_Front);
      case Menu_Base.LocalSpriteDepth.Rectangle_Mid: return ((int)LocalSpriteDepth.Rectangle_Mid);
      case Menu_Base.LocalSpriteDepth.Rectangle_Back: return ((int)LocalSpriteDepth.Rectangle_Back);
      case Menu_Base.LocalSpriteDepth.Background: return ((int)LocalSpriteDepth.Background);
    }
    return 0;
  }

  public void Create(WorldDisplayData pWorld1, WorldDisplayData pWorld2, Action world1Callback, Action world2Callback)
  {
    // Tears down any earlier layout first, so calling Create again replaces the sprites and grids
    // instead of adding a second set.
    Destroy();

    // data
    m_pWorld1 = pWorld1;
    m_pWorld2 = pWorld2;
    // The callbacks are only stored here; they are handed on unchanged to the confirmation menu
    // when a world is picked.
    m_world1Callback = world1Callback;
    m_world2Callback = world2Callback;


    // present UI
    MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);
    {
      m_pConfig = JSONData.Get.Menus_WB.ResolveMultipleWorlds;    
      Create("Menu Resolve Multiple Worlds", SpriteDepths.Get.Menu_ResolveMultipleWorlds_MinDepth, SpriteDepths.Get.Menu_ResolveMultipleWorlds_TouchInterceptor, m_pConfig.MenuConfig);

      m_pSprite_TitleBackground = TK2DFactory.Get.CreateSlicedSprite(null, m_pConfig.SpriteConfig_TitleBackground.Asset, m_pConfig.SpriteConfig_TitleBackground.Borders, ((int)LocalSpriteDepth.Rectangle_Back), PositionParent.transform);
      m_pSprite_TitleBackground.SetDimensions(m_pConfig.SpriteConfig_TitleBackground.Size.V2);
      m_pSprite_TitleBackground.anchor = m_pConfig.SpriteConfig_TitleBackground.Anchor;
      m_pSprite_TitleBackground.SetPositionXY(m_pConfig.SpriteConfig_TitleBackground.Pos.V2);

      SetText("Text_Title", m_pConfig.TextConfig_Title, m_pConfig.TextKey_Title.LocalizeKey());
      SetText("Text_Description_01", m_pConfig.TextConfig_Description_01, m_pConfig.TextKey_Description_01.LocalizeKey());
      SetText("Text_Description_02", m_pConfig.TextConfig_Description_02, m_pConfig.TextKey_Description_02.LocalizeKey());

      // The first world's title has its <NAME> placeholder replaced with the device name, while
      // the second world's title is used as localized.
      SetText("Text_WorldInfoTitle_1", m_pConfig.TextConfig_WorldInfoTitle_1, m_pConfig.TextKey_WorldInfoTitle_1.LocalizeKey().Replace("<NAME>", SystemInfo.deviceName));
      SetText("Text_WorldInfoTitle_2", m_pConfig.TextConfig_WorldInfoTitle_2, m_pConfig.TextKey_WorldInfoTitle_2.LocalizeKey());

      m_pSprite_WorldInfoBackground_1 = TK2DFactory.Get.CreateSlicedSprite(null, m_pConfig.SpriteConfig_WorldInfoBackground_1.Asset, m_pConfig.SpriteConfig_WorldInfoBackground_1.Borders, ((int)LocalSpriteDepth.Rectangle_Back), PositionParent.transform);
      m_pSprite_WorldInfoBackground_1.SetDimensions(m_pConfig.SpriteConfig_WorldInfoBackground_1.Size.V2);
      m_pSprite_WorldInfoBackground_1.anchor = m_pConfig.SpriteConfig_WorldInfoBackground_1.Anchor;
      m_pSprite_WorldInfoBackground_1.SetPositionXY(m_pConfig.SpriteConfig_WorldInfoBackground_1.Pos.V2);

      m_pSprite_WorldInfoBackground_2 = TK2DFactory.Get.CreateSlicedSprite(null, m_pConfig.SpriteConfig_WorldInfoBackground_2.Asset, m_pConfig.SpriteConfig_WorldInfoBackground_2.Borders, ((int)LocalSpriteDepth.Rectangle_Back), PositionParent.transform);
      m_pSprite_WorldInfoBackground_2.SetDimensions(m_pConfig.SpriteConfig_WorldInfoBackground_2.Size.V2);
      m_pSprite_WorldInfoBackground_2.anchor = m_pConfig.SpriteConfig_WorldInfoBackground_2.Anchor;
      m_pSprite_WorldInfoBackground_2.SetPositionXY(m_pConfig.SpriteConfig_WorldInfoBackground_2.Pos.V2);

      // The index argument becomes the suffix of every text key, so world 1 and world 2 get
      // separate entries such as Text_WorldName_1 and Text_WorldName_2.
      CreateWorldInfoDisplay(m_pConfig.WorldInfoConfig_1, pWorld1, 1);
      CreateWorldInfoDisplay(m_pConfig.WorldInfoConfig_2, pWorld2, 2);

      // Covers the first info background exactly, using the same anchor, position and size.
      // Tapping anywhere on that panel therefore calls the same handler as the visible world-1
      // button.
      m_pFirstWorldBackgroundButton = StandardWidgets.Get.CreateSlicedButton(null, ((int)LocalSpriteDepth.BackgroundButton), null, OnClick_ResolveWithWorld1, PositionParent.transform, m_pConfig.SpriteConfig_WorldInfoBackground_1.Anchor, m_pConfig.SpriteConfig_WorldInfoBackground_1.Pos.V2, m_pConfig.SpriteConfig_WorldInfoBackground_1.Size.V2);
      // Alpha 0 keeps this button invisible but clickable. RefreshAlpha never touches it, so
      // fading the menu does not reveal it.
      m_pFirstWorldBackgroundButton.SetAlpha(0);

      m_pSecondWorldBackgroundButton = StandardWidgets.Get.CreateSlicedButton(null, ((int)LocalSpriteDepth.BackgroundButton), null, OnClick_ResolveWithWorld2, PositionParent.transform, m_pConfig.SpriteConfig_WorldInfoBackground_2.Anchor, m_pConfig.SpriteConfig_WorldInfoBackground_2.Pos.V2, m_pConfig.SpriteConfig_WorldInfoBackground_2.Size.V2);
      m_pSecondWorldBackgroundButton.SetAlpha(0);

      CreateButton("Button_ResolveWithWorld_1", m_pConfig.ButtonConfig_ResolveWithWorld_1, OnClick_ResolveWithWorld1, null, null, null, null);
      CreateButton("Button_ResolveWithWorld_2", m_pConfig.ButtonConfig_ResolveWithWorld_2, OnClick_ResolveWithWorld2, null, null, null, null);

      // Registers the visible button's transform under the invisible button's "Default" animation.
      // This ties a tap on the panel to the matching visible button, which is why both buttons
      // must exist before this call.
      m_pFirstWorldBackgroundButton.RegisterAnimation("Default", GetButton("Button_ResolveWithWorld_1").transform, false, false);
      m_pSecondWorldBackgroundButton.RegisterAnimation("Default", GetButton("Button_ResolveWithWorld_2").transform, false, false);

      SetText("Text_FootNote", m_pConfig.TextConfig_FootNote, m_pConfig.TextKey_FootNote.LocalizeKey());
    }
    MTLTK2D.Get.PopRenderLayer();
  }

  /// <summary>
  /// Stops tracked coroutines before any sprite is released, so no running coroutine touches a
  /// destroyed object.
  /// </summary>
  public override void Destroy()
  {
    // coroutines
    StopAllTrackedCoroutines();

    // pool
    MTLTK2D.SafeDestroy(ref m_pSprite_TitleBackground);
    MTLTK2D.SafeDestroy(ref m_pSprite_WorldInfoBackground_1);
    MTLTK2D.SafeDestroy(ref m_pSprite_WorldInfoBackground_2);
    MTLTK2D.SafeDestroy(ref m_pFirstWorldBackgroundButton);
    MTLTK2D.SafeDestroy(ref m_pSecondWorldBackgroundButton);

    // Releases every grid in the XP, SC and HC lists and empties them, so a later Create starts
    // with empty lists.
    RALREVANEngine.SafeDestroyAndClear(m_lst_pResourceGrid_WorldXP);
    RALREVANEngine.SafeDestroyAndClear(m_lst_pResourceGrid_WorldSC);
    RALREVANEngine.SafeDestroyAndClear(m_lst_pResourceGrid_WorldHC);


    // parent
    base.Destroy();
  }

  /// <summary>
  /// Returns false, so a click on the world behind the menu does not close it; the order board menu
  /// returns true here.
  /// </summary>
  public override bool ShouldCloseWhenWorldClicked()
  {
    return false;
  }

  protected override void RefreshAlpha()
  {
    // The null checks let this run before Create or after Destroy, when SafeDestroy has cleared
    // these fields.
    if(m_pSprite_TitleBackground != null)
    {
      m_pSprite_TitleBackground.SetAlpha(Alpha);
    }
    if(m_pSprite_WorldInfoBackground_1 != null)
    {
      m_pSprite_WorldInfoBackground_1.SetAlpha(Alpha);
    }
    if(m_pSprite_WorldInfoBackground_2 != null)
    {
      m_pSprite_WorldInfoBackground_2.SetAlpha(Alpha);
    }

    // The XP list stays empty when full experience is not displayed, and this loop then simply
    // does nothing.
    for(int i = 0; i < m_lst_pResourceGrid_WorldXP.Count; i++)
    {
      m_lst_pResourceGrid_WorldXP[i].SetAlpha(Alpha);
    }
    for(int i = 0; i < m_lst_pResourceGrid_WorldSC.Count; i++)
    {
      m_lst_pResourceGrid_WorldSC[i].SetAlpha(Alpha);
    }
    for(int i = 0; i < m_lst_pResourceGrid_WorldHC.Count; i++)
    {
      m_lst_pResourceGrid_WorldHC[i].SetAlpha(Alpha);
    }
    // The base class is refreshed last, after this menu's own sprites and grids.
    base.RefreshAlpha();
  }
    
  public override void OnClick_Close(tk2dUIItem pItem)
	{
    Close();
	}


  //
  // private
  //
  private void CreateWorldInfoDisplay(JSON_Menus_WB.JSON_ResolveMultipleWorlds.JSON_WorldInfoConfig pWorldInfoConfig, WorldDisplayData pWorldData, int iWorldIndex)
  {
    // Builds one panel. iWorldIndex must be 1 or 2 so the text keys match those used for the
    // layout.
    SetText("Text_WorldName_" + iWorldIndex, pWorldInfoConfig.TextConfig_WorldName, pWorldData.WorldName);

    // Chooses between two displays of experience: a resource grid with the raw XP value, or a text
    // line with the level derived from it.
    if (LevelManager.Get.ShouldDisplayFullExperience())
    {
      // XP is a long and is cast to int for the grid, so values above int.MaxValue do not keep
      // their value after the cast.
      ResourceCollection Cost_WorldXP = new ResourceCollection("xp", (int)pWorldData.XP);
      UIResourceCostList pResourceGrid_WorldXP = new UIResourceCostList(Cost_WorldXP, pWorldInfoConfig.ResourceGridConfig_WorldXP, ((int)LocalSpriteDepth.Text), "Resolve Multiple Worlds Icon", PositionParent.transform, false);
      m_lst_pResourceGrid_WorldXP.Add(pResourceGrid_WorldXP);
    }
    else
    {
      int iLevel = LevelRequirementsManager.Get.GetLevelForExperience(pWorldData.XP, "xp");
      // The level is put into the localized template, e.g. level 7 turns "<LEVEL>" into "7".
      SetText("Text_WorldXP_" + iWorldIndex, pWorldInfoConfig.TextConfig_WorldLevel, m_pConfig.TextKey_WorldLevel.LocalizeKey().Replace("<LEVEL>", iLevel.ToString()));
    }

    ResourceCollection Cost_WorldSC = new ResourceCollection("sc", pWorldData.SC);
    UIResourceCostList pResourceGrid_WorldSC = new UIResourceCostList(Cost_WorldSC, pWorldInfoConfig.ResourceGridConfig_WorldSC, ((int)LocalSpriteDepth.Text), "Resolve Multiple Worlds Icon", PositionParent.transform, false);
    // Each grid is added to a list so that Destroy and RefreshAlpha can reach it.
    m_lst_pResourceGrid_WorldSC.Add(pResourceGrid_WorldSC);

    ResourceCollection Cost_WorldHC = new ResourceCollection("hc", pWorldData.HC);
    UIResourceCostList pResourceGrid_WorldHC = new UIResourceCostList(Cost_WorldHC, pWorldInfoConfig.ResourceGridConfig_WorldHC, ((int)LocalSpriteDepth.Text), "Resolve Multiple Worlds Icon", PositionParent.transform, false);
    m_lst_pResourceGrid_WorldHC.Add(pResourceGrid_WorldHC);

    SetText("Text_LastPlayedTitle_" + iWorldIndex, pWorldInfoConfig.TextConfig_LastPlayedTitle, m_pConfig.TextKey_LastPlayedTitle.LocalizeKey());

    // The same last-played value is formatted twice, once with the configured date format and once
    // with the configured time format. Both results then replace <DATE> and <TIME> in one
    // localized string.
    string strDate = pWorldData.DateTime_LastPlayed.ToString(m_pConfig.TextFormat_Date);
    string strTime = pWorldData.DateTime_LastPlayed.ToString(m_pConfig.TextFormat_Time);
    SetText("Text_LastPlayedTime_" + iWorldIndex, pWorldInfoConfig.TextConfig_LastPlayedTime, m_pConfig.TextKey_LastPlayedTime.LocalizeKey().Replace("<DATE>", strDate).Replace("<TIME>", strTime));
  }

  private void OnClick_ResolveWithWorld1(tk2dUIItem pItem)
  {
	// Opens the confirmation menu with world 1's values and its callback. This menu stays open,
	// and the choice is only acted on through the confirmation menu.
	Menu_WorldConfirmation.Get.Create(m_pWorld1.WorldName, m_pWorld1.XP, m_pWorld1.SC, m_pWorld1.HC, m_pWorld1.DateTime_LastPlayed, m_world1Callback);
  }

  private void OnClick_ResolveWithWorld2(tk2dUIItem pItem)
  {
	Menu_WorldConfirmation.Get.Create(m_pWorld2.WorldName, m_pWorld2.XP, m_pWorld2.SC, m_pWorld2.HC, m_pWorld2.DateTime_LastPlayed, m_world2Callback);
  }

  /// <summary>
  /// Set by each constructor and cleared only by the finalizer of that same instance.
  /// </summary>
  private static Menu_ResolveMultipleWorlds s_instance;
  private Action m_world1Callback;
  private Action m_world2Callback;
  private JSON_Menus_WB.JSON_ResolveMultipleWorlds m_pConfig;

  private tk2dSlicedSprite m_pSprite_TitleBackground;
  private tk2dSlicedSprite m_pSprite_WorldInfoBackground_1;
  private tk2dSlicedSprite m_pSprite_WorldInfoBackground_2;

  private Button m_pFirstWorldBackgroundButton;
  private Button m_pSecondWorldBackgroundButton;

  /// <summary>
  /// Created at field initialization so that RefreshAlpha and Destroy can iterate them before
  /// Create has run.
  /// </summary>
  private List<UIResourceCostList> m_lst_pResourceGrid_WorldXP = new List<UIResourceCostList>();
  private List<UIResourceCostList> m_lst_pResourceGrid_WorldSC = new List<UIResourceCostList>();
  private List<UIResourceCostList> m_lst_pResourceGrid_WorldHC = new List<UIResourceCostList>();

  private WorldDisplayData m_pWorld1;
  private WorldDisplayData m_pWorld2;

  /// <summary>
  /// Holds the values one panel shows and that get passed on to the confirmation menu.
  /// </summary>
  public class WorldDisplayData
  {
    // constructor
    public WorldDisplayData(string strWorldName, long lXP, long iSC, long iHC, DateTime pDateTime_LastPlayed)
    {
      WorldName = strWorldName;

      XP = lXP;
      SC = iSC;
      HC = iHC;

      // ToLocalTime treats an Unspecified kind as UTC and leaves a Local kind unchanged, so panels
      // and the confirmation menu always get local time.
      DateTime_LastPlayed = pDateTime_LastPlayed.ToLocalTime();
    }
    
    // data
    public String WorldName;

    public long XP;
    public long SC;
    public long HC;

    public DateTime DateTime_LastPlayed;
  }

  /// <summary>
  /// The explicit values leave gaps: Scroller spans 0–12 and SliderBar 13–20, so Text is 21,
  /// Rectangle_Back 27, BackgroundButton 28 and Background 29.
  /// </summary>
  public enum LocalSpriteDepth
  {
    UNSPECIFIED = -1,
    Scroller_Min,

    Scroller_Max = 12,

    SliderBar_Min,
    SliderBar_Max = 20,

    Text,
    Text_Outline,
    ButtonDecal,
    Button,

    Rectangle_Front,
    Rectangle_Mid,
    Rectangle_Back,
    BackgroundButton,
    Background,

    // count
    COUNT,
    /// <summary>
    /// COUNT is 30, one past Background. LAST is an alias with Background's value, not a separate
    /// depth.
    /// </summary>
    LAST = Background,
  };
}
}
