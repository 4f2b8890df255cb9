/*
 * Reads menu and HUD layout settings from a SimpleJSON tree into typed configuration objects.
 * JSON_Menus_WB.Deserialize walks the root node and gives each section object its matching child
 * node. Some sections are always created. Others are created only when their child node passes a
 * presence check, and stay null otherwise. The nested config classes use the same split: required
 * vectors are built unconditionally, and optional ones are left null when absent.
 * JSON_View_Paged_DraggableEntries ends its read by calling PostReadOrganize, which derives
 * MaxButtonsPerPage from the numeric keys of its per-count layouts.
 */
using System;
using Math = System.Math;
using System.Collections.Generic;
using SimpleJSON;

using RALREVAN.TK2D;
using static RALREVAN.TK2D.JSON_AssetMap_TK2D;
using static RALREVAN.TK2D.ProgressBar;
using static RALREVAN.TK2D.RALREVANText;
using RALREVAN.Util;

namespace RALREVAN.WB {

  /* JSON-MAPPED CLASSES */
public partial class JSON_Menus_WB : JSON_BaseSimple {
  /// <summary>
  /// Layout for a context menu. MenuConfig and Padding_FromBounds are always built, while the two
  /// screen-bounds vectors are optional and remain null when the JSON omits them.
  /// </summary>
  public class JSON_Menu_Context_Config : JSON_BaseSimple {
    public JSON_MenuConfig MenuConfig;
    public ScreenVector2 Padding_FromBounds;
    public ScreenVector2 Pos_ScreenBounds;
    public ScreenVector2 Size_ScreenBounds;

    public JSON_Menu_Context_Config() { }

    public override void Deserialize( JSONNode pNode ) {
      // These two reads have no presence check, so Deserialize is called on whatever pNode returns
      // for the key, even when the key is missing.
      MenuConfig = new JSON_MenuConfig( false );
      MenuConfig.Deserialize( pNode["MenuConfig"] );

      Padding_FromBounds = new ScreenVector2( false );
      Padding_FromBounds.Deserialize( pNode["Padding_FromBounds"] );

      JSONNode node;

      // This guard pattern recurs throughout the file. The object is created only when the key
      // yields a non-null node that does not compare equal to "null"; otherwise the field keeps
      // its default of null, and readers must check for that.
      node = pNode["Pos_ScreenBounds"];
      if ( node != null && node != "null" ) {
        Pos_ScreenBounds = new ScreenVector2( false );
        Pos_ScreenBounds.Deserialize( node );
      }

      node = pNode["Size_ScreenBounds"];
      if ( node != null && node != "null" ) {
        Size_ScreenBounds = new ScreenVector2( false );
        Size_ScreenBounds.Deserialize( node );
      }

    }//Deserialize()

  }//config class

  /// <summary>
  /// Settings for a previous/next cycler: root position, normal and pressed button sprites, decals,
  /// button positions and a text label with an optional background.
  /// </summary>
  public class JSON_BuildingCyclerConfig : JSON_BaseSimple {
    public ScreenVector2 Pos_Root;
    public string Asset_Button_Prev_Normal;
    public string Asset_Button_Prev_Pressed;
    public string Asset_Button_Next_Normal;
    public string Asset_Button_Next_Pressed;
    public string Asset_Decal_Prev;
    public string Asset_Decal_Next;
    public ScreenVector2 Pos_Button_Prev;
    public ScreenVector2 Pos_Button_Next;
    public JSON_TextConfig TextConfig_BuildingName;
    public string Asset_BuildingName_Background;
    public ScreenVector2 Size_BuildingName_Background;

    public JSON_BuildingCyclerConfig() { }

    public override void Deserialize( JSONNode pNode ) {
      Pos_Root = new ScreenVector2( false );
      Pos_Root.Deserialize( pNode["Pos_Root"] );
      // Asset names are read by casting each node to string, with no presence check; only the
      // background size further down is guarded.
      Asset_Button_Prev_Normal = (string)pNode["Asset_Button_Prev_Normal"];
      Asset_Button_Prev_Pressed = (string)pNode["Asset_Button_Prev_Pressed"];
      Asset_Button_Next_Normal = (string)pNode["Asset_Button_Next_Normal"];
      Asset_Button_Next_Pressed = (string)pNode["Asset_Button_Next_Pressed"];
      Asset_Decal_Prev = (string)pNode["Asset_Decal_Prev"];
      Asset_Decal_Next = (string)pNode["Asset_Decal_Next"];

      Pos_Button_Prev = new ScreenVector2( false );
      Pos_Button_Prev.Deserialize( pNode["Pos_Button_Prev"] );
      Pos_Button_Next = new ScreenVector2( false );
      Pos_Button_Next.Deserialize( pNode["Pos_Button_Next"] );

      // The optional text config is read through the GetObject_Optional helper instead of the
      // inline guard used for vectors.
      TextConfig_BuildingName = pNode.GetObject_Optional<JSON_TextConfig>( "TextConfig_BuildingName" );

      Asset_BuildingName_Background = (string)pNode["Asset_BuildingName_Background"];
      // The background asset name above is read unconditionally, but its size is guarded. A config
      // can therefore name a background without giving a size, and then this field stays null.
      JSONNode node = pNode["Size_BuildingName_Background"];
      if ( node != null && node != "null" ) {
        Size_BuildingName_Background = new ScreenVector2( false );
        Size_BuildingName_Background.Deserialize( node );
      }
    }

  }//config class

  /// <summary>
  /// Configuration for a paged view of entries. The shared settings cover page buttons, arrow, page
  /// indicators and open animation, and ConfigByCount holds one layout per string key. Those keys
  /// must be integer text, because PostReadOrganize parses them.
  /// </summary>
  public class JSON_View_Paged_DraggableEntries : JSON_BaseSimple {
    public ScreenVector2 Pos_Root;
    public ScreenVector2 Pos_PageButton;
    public string Button_Page_Normal;
    public string Button_Page_Pressed;
    public string Decal_Page;
    public string Arrow_Enabled;
    public ScreenVector2 Offset_Arrow;
    public JSON_TextConfig TextConfig;//optional
    public string Asset_PageIndicator_Current;
    public string Asset_PageIndicator_NotCurrent;
    public ScreenVector2 Pos_FirstPageIndicator;
    public ScreenVector2 Step_PageIndicators;
    public ScreenVector2 Offset_Decal;
    public float Time_Entry_OpenPresentation;
    public ScreenVector2 Offset_Entry_OpenPresentation;
    /// <summary>
    /// Not read from JSON by Deserialize; PostReadOrganize fills it from the largest ConfigByCount
    /// key.
    /// </summary>
    public int MaxButtonsPerPage;
    /// <summary>
    /// Each key must parse with int.Parse, or PostReadOrganize throws a FormatException. Example:
    /// keys "4" and "8" are valid, while "four" fails.
    /// </summary>
    public Dictionary<string,JSON_ConfigByCount> ConfigByCount;
    /// <summary>
    /// Layout for one ConfigByCount entry. Almost every vector is guarded and may be null.
    /// Pos_Buttons is read with the non-optional array helper, and Scale_Buttons with the optional
    /// one.
    /// </summary>
    public class JSON_ConfigByCount : JSON_BaseSimple {
      public ScreenVector2 Pos_Root;
      public ScreenVector2 Pos_PageButton;//optional
      public ScreenVector2 Pos_FirstPageIndicator;//optional
      public string Asset_Background;
      public ScreenVector2 Pos_Background;
      public ScreenVector2 Arrow_Offset;
      public ScreenVector2 TouchExtents_Buttons;
      public ScreenVector2[] Pos_Buttons;
      public ScreenVector2[] Scale_Buttons;
      public JSON_SpineAsset SpineAsset;//optional
      /// <summary>
      /// Animation settings for an entry. Once the SpineAsset node exists, all four fields are read
      /// without checks.
      /// </summary>
      public class JSON_SpineAsset : JSON_BaseSimple {
        public string IdleAnimation;
        public string TriggerAnimation;
        public ScreenVector2 Offset;
        public float CurveDuration;
        public JSON_SpineAsset() { }
        /// <summary>
        /// Passes callBasePost to the base constructor. The file builds these nested objects with
        /// false and then calls Deserialize itself.
        /// </summary>
        public JSON_SpineAsset( bool callBasePost ) : base( callBasePost ) { }
        public override void Deserialize( JSONNode pNode ) {
          IdleAnimation = (string)pNode["IdleAnimation"];
          TriggerAnimation = (string)pNode["TriggerAnimation"];
          Offset = new ScreenVector2( false );
          Offset.Deserialize( pNode["Offset"] );
          // AsFloat converts the node's value to a float.
          CurveDuration = pNode["CurveDuration"].AsFloat; 
        }
      }//SpineAsset class
      public JSON_SlicedSpriteConfig Ingredient_BackgroundConfig;//optional
      public ScreenVector2 Ingredient_Pos;
      public ScreenVector2 Ingredient_Scale;

      public JSON_ConfigByCount() { }
      public override void Deserialize( JSONNode pNode ) {
        JSONNode node;
        
        node = pNode["Pos_Root"];
        if ( node != null && node != "null" ) {
          Pos_Root = new ScreenVector2( false );
          Pos_Root.Deserialize( node );
        }

        node = pNode["Pos_PageButton"];
        if ( node != null && node != "null" ) {
          Pos_PageButton = new ScreenVector2( false );
          Pos_PageButton.Deserialize( node );
        }

        node = pNode["Pos_FirstPageIndicator"];
        if ( node != null && node != "null" ) {
          Pos_FirstPageIndicator = new ScreenVector2( false );
          Pos_FirstPageIndicator.Deserialize( node );
        }

        Asset_Background = (string)pNode["Asset_Background"];

        node = pNode["Pos_Background"];
        if ( node != null && node != "null" ) {
          Pos_Background = new ScreenVector2( false );
          Pos_Background.Deserialize( node );
        }
        node = pNode["Arrow_Offset"];
        if ( node != null && node != "null" ) {
          Arrow_Offset = new ScreenVector2( false );
          Arrow_Offset.Deserialize( node );
        }

        // Pos_Buttons uses the non-optional array helper, while Scale_Buttons uses the _Optional
        // variant, so the scale array may be absent where the positions are expected.
        Pos_Buttons = pNode.GetObjectArray<ScreenVector2>( "Pos_Buttons" );
        Scale_Buttons = pNode.GetObjectArray_Optional<ScreenVector2>( "Scale_Buttons" );

        node = pNode["SpineAsset"];
        if ( node != null && node != "null" ) {
          SpineAsset = new JSON_SpineAsset( false );
          SpineAsset.Deserialize( node );
        }

        node = pNode["Ingredient_BackgroundConfig"];
        if ( node != null && node != "null" ) {
          Ingredient_BackgroundConfig = new JSON_SlicedSpriteConfig( false );
          Ingredient_BackgroundConfig.Deserialize( node );
        }

         // Ingredient_Scale is read only inside this branch and without its own guard. The two
         // values travel as a pair: without Ingredient_Pos both stay null, and with it the scale
         // node is always deserialized.
         node = pNode["Ingredient_Pos"];
        if ( node != null && node != "null" ) {
          Ingredient_Pos = new ScreenVector2( false );
          Ingredient_Pos.Deserialize( node );

          Ingredient_Scale = new ScreenVector2( false );
          Ingredient_Scale.Deserialize( pNode["Ingredient_Scale"] );
        }

        // Read last through the optional helper, after all other fields of this layout.
        TouchExtents_Buttons = pNode.GetObject_Optional<ScreenVector2>( "TouchExtents_Buttons" );

      }//Deserialize()
    }//Config class

    public JSON_View_Paged_DraggableEntries() {}
    public JSON_View_Paged_DraggableEntries( bool callBasePost ) : base( callBasePost ) { }
    /// <summary>
    /// The only ordering rule is that PostReadOrganize runs at the end, after ConfigByCount has
    /// been filled.
    /// </summary>
    public override void Deserialize( JSONNode pNode ) {
      JSONNode node;
      node = pNode["Pos_Root"];
      if ( node != null && node != "null" ) {
        Pos_Root = new ScreenVector2( false );
        Pos_Root.Deserialize( node );
      }

      node = pNode["Pos_PageButton"];
      if ( node != null && node != "null" ) {
        Pos_PageButton = new ScreenVector2( false );
        Pos_PageButton.Deserialize( node );
      }

      // Page button and decal asset names are cast directly to string with no presence check.
      Button_Page_Normal = (string)pNode["Button_Page_Normal"];
      Button_Page_Pressed = (string)pNode["Button_Page_Pressed"];
      Decal_Page = (string)pNode["Decal_Page"];

      Arrow_Enabled = (string)pNode["Arrow_Enabled"];

      // Offset_Arrow has no guard, unlike the other vectors in this method, so it is always built
      // and deserialized.
      Offset_Arrow = new ScreenVector2( false );
      Offset_Arrow.Deserialize( pNode["Offset_Arrow"] );

      Asset_PageIndicator_Current = (string)pNode["Asset_PageIndicator_Current"];
      Asset_PageIndicator_NotCurrent = (string)pNode["Asset_PageIndicator_NotCurrent"];

      node = pNode["Pos_FirstPageIndicator"];
      if ( node != null && node != "null" ) {
        Pos_FirstPageIndicator = new ScreenVector2( false );
        Pos_FirstPageIndicator.Deserialize( node );
      }

      node = pNode["Step_PageIndicators"];
      if ( node != null && node != "null" ) {
        Step_PageIndicators = new ScreenVector2( false );
        Step_PageIndicators.Deserialize( node );      
      }

      TextConfig = pNode.GetObject_Optional<JSON_TextConfig>( "TextConfig" );

      node = pNode["Offset_Decal"];
      if ( node != null && node != "null" ) {
        Offset_Decal = new ScreenVector2( false  );
        Offset_Decal.Deserialize( node );
      }

      // When this node is absent the float stays 0.
      node = pNode["Time_Entry_OpenPresentation"];
      if ( node != null && node != "null" ) {
        Time_Entry_OpenPresentation = node.AsFloat;
      }

      node = pNode["Offset_Entry_OpenPresentation"];
      if ( node != null && node != "null" ) {
        Offset_Entry_OpenPresentation = new ScreenVector2( false );
        Offset_Entry_OpenPresentation.Deserialize( node );
      }

      // The dictionary is pre-sized from the object's entry count. Each value gets a fresh
      // JSON_ConfigByCount built with the parameterless constructor, and entries keep the JSON key
      // text unchanged.
      node = pNode["ConfigByCount"];
      if ( node != null && node != "null" ) {
        ConfigByCount = new Dictionary<string, JSON_ConfigByCount>( node.AsObject.Count );
        // Casting to JSONClass lets the node be enumerated as key/value pairs.
        foreach ( KeyValuePair<string,JSONNode> pair in (JSONClass)node ) {
          JSON_ConfigByCount ct = new JSON_ConfigByCount();
          ct.Deserialize( pair.Value );
          ConfigByCount.Add( pair.Key, ct );
        }//foreach-node-entry
      }// if node valid

      // Called here so MaxButtonsPerPage is derived from the dictionary that was just read.
      PostReadOrganize();

    }//Deserialize()

    /// <summary>
    /// Runs the base step first. Then, only if MaxButtonsPerPage is still 0 and ConfigByCount
    /// exists, it takes the largest parsed key, starting from 0. Example: keys "3", "6" and "9"
    /// give 9, while an empty dictionary or only negative keys leave it at 0. Once the value is
    /// nonzero, later calls don't recompute it.
    /// </summary>
    public override void PostReadOrganize() {
      base.PostReadOrganize();
      if ( MaxButtonsPerPage == 0 && ConfigByCount != null ) {
        foreach ( KeyValuePair<string,JSON_ConfigByCount> pair in ConfigByCount ) {          
          MaxButtonsPerPage = Math.Max( MaxButtonsPerPage, int.Parse(pair.Key) );
        }
      }
    }
  }//config class

  public partial class JSON_HUD : JSON_BaseSimple {
    /// <summary>
    /// HUD layout values for the XP bar, user-level display, text configs and pulse timing,
    /// declared as plain fields here.
    /// </summary>
    public ScreenVector2 Pos_Bounds;
    public ScreenVector2 Size_Bounds;
    public ScreenVector2 Offset_Icon_UserLevel;

    public JSON_TextConfig TextConfig_XPRatio;
    public JSON_TextConfig TextConfig_UserLevel;
    public JSON_TextConfig TextConfig_CurrentXP;
    public JSON_TextConfig TextConfig_XPRemaining;

    public ScreenVector2 Pos_LevelBar;
    public ScreenFloat ExtraWidth_Background_Left;
    public ScreenFloat ExtraWidth_Background_Right;
    public ScreenFloat ExtraWidth_Bar_Left;
    public ScreenFloat ExtraWidth_Bar_Right;
    public ConfigData XPProgressBar;

    public string UserLevelBackplate;

    /// <summary>
    /// Three timing values: a minimum XP amount paired with min and max times, used for animating
    /// XP changes.
    /// </summary>
    public float ResourceUpdate_XP_MinAmountForMaxTime;
    public float ResourceUpdate_XP_MinTime;
    public float ResourceUpdate_XP_MaxTime;

    public float RatioForXPBar_0XP;
    public float RatioForXPBar_1XP;
    
    public bool ExpandBasedOnCurrentXP;
    public ScreenFloat MinBarWidth;

    public float Time_Pulse;
    public string AnimationCurve_Pulse;

    public float Time_BetweenXPCounting_SFX;

    public JSON_HUD() { }
  }//class

/// <summary>
/// Top-level menu sections, each filled by Deserialize below. Sections read behind a presence check
/// may remain null after loading.
/// </summary>
public JSON_HUD HUD;

public JSON_Achievements Achievements;

public JSON_ChangeName ChangeName;

public JSON_Context_Building_Storage Context_Building_Storage;
public JSON_LevelUp LevelUp;
public JSON_NotEnoughResources NotEnoughResources;
public JSON_QuestDetails QuestDetails;
public JSON_Quests Quests;
public JSON_ResolveMultipleWorlds ResolveMultipleWorlds;
public JSON_ResourceOrderBoard ResourceOrderBoard;
public JSON_TimedCargoShipmentPort TimedCargoShipmentPort;
public JSON_TimedCargoShipmentPort_SendAwayEarly TimedCargoShipmentPort_SendAwayEarly;
public JSON_Settings Settings;
public JSON_AdvancedSettings AdvancedSettings;
public JSON_Help Help;
public JSON_MapExpansion MapExpansion;
public JSON_Social Social;
public JSON_WorldRecovery WorldRecovery;
public JSON_PlayerMarket_CreateSale PlayerMarket_CreateSale;
public JSON_PlayerMarket_EditSale PlayerMarket_EditSale;
public JSON_PlayerMarket_Listings PlayerMarket_Listings;
public JSON_PlayerMarket_Storefront PlayerMarket_Storefront;

public JSON_Context_Building_Hurry Context_Building_Hurry;
public JSON_Context_Building_Production_Base Context_Building_Production_Base;
public JSON_Context_Building_ProductionQueue Context_Building_ProductionQueue;
public JSON_Context_Building_ProductionSingleSlot Context_Building_ProductionSingleSlot;
public JSON_Context_Building_RestoreLandmark Context_Building_RestoreLandmark;
public JSON_Context_Building_Upgrade Context_Building_Upgrade;
public JSON_Context_Building_SocialHelp_Upgrade Context_Building_SocialHelp_Upgrade;
public JSON_Context_Clearable Context_Clearable;
public JSON_Context_Building_InteractiveDecoration Context_Building_InteractiveDecoration;

/// <summary>
/// Keyed by the raw JSON key strings, built by the GetStringToObjectDictionary helper.
/// </summary>
public Dictionary<string,JSON_ResourceDetails> ResourceDetails;

public JSON_Context_PlaceObject Context_PlaceObject;

public JSON_LandmarkRestore LandmarkRestore;
public JSON_FeatureTease FeatureTease;
public JSON_LandmarkRestore_Dependant LandmarkRestore_Dependant;

public JSON_SpecialCurrency SpecialCurrency;

public JSON_Inbox Inbox;
public JSON_InboxMessage InboxMessage;

public JSON_SellBuilding SellBuilding;

public JSON_Context_WorldEditor Context_WorldEditor;
public JSON_DecalSelection DecalSelection;
/// <summary>
/// Keyed by enum values parsed from the JSON object's key names in Deserialize.
/// </summary>
public Dictionary<Menu_UserInfoBase.UserInfoMenuType,JSON_HUD_UserInfo> View_UserInfo_ConfigData;
public JSON_Menu_LikeTown Menu_LikeTown;
public JSON_WorldEditor WorldEditor;

public JSON_WorldConfirmation WorldConfirmation;

public JSON_FacebookSignInCancelled FacebookSignInCancelled;

public JSON_ManualWorldRecovery ManualWorldRecovery;//optional

public JSON_Menus_WB() { }

/// <summary>
/// Builds every section from its child node. Unconditional sections, such as HUD, Achievements,
/// ChangeName, LevelUp, the Quests and PlayerMarket groups, Context_PlaceObject, the Landmark
/// sections and Menu_LikeTown, are always created and deserialized, even if the key is missing. The
/// guarded ones stay null when absent.
/// </summary>
public override void Deserialize( JSONNode pNode ) {
  
  HUD = new JSON_HUD();
  HUD.Deserialize( pNode["HUD"] );

  Achievements = new JSON_Achievements();
  Achievements.Deserialize( pNode["Achievements"] );

  ChangeName = new JSON_ChangeName();
  ChangeName.Deserialize( pNode["ChangeName"] );

  // Storage context is optional and is left null when the key is missing or compares equal to
  // "null".
  JSONNode node = pNode["Context_Building_Storage"];
  if ( node != null && node != "null" ) {
    Context_Building_Storage = new JSON_Context_Building_Storage();
    Context_Building_Storage.Deserialize( node );
  }

  LevelUp = new JSON_LevelUp();
  LevelUp.Deserialize( pNode["LevelUp"] );

  NotEnoughResources = new JSON_NotEnoughResources();
  NotEnoughResources.Deserialize( pNode["NotEnoughResources"] );

  QuestDetails = new JSON_QuestDetails();
  QuestDetails.Deserialize( pNode["QuestDetails"] );

  Quests = new JSON_Quests();
  Quests.Deserialize( pNode["Quests"] );

  ResolveMultipleWorlds = new JSON_ResolveMultipleWorlds();
  ResolveMultipleWorlds.Deserialize( pNode["ResolveMultipleWorlds"] );

  ResourceOrderBoard = new JSON_ResourceOrderBoard();
  ResourceOrderBoard.Deserialize( pNode["ResourceOrderBoard"] );

  TimedCargoShipmentPort = new JSON_TimedCargoShipmentPort();
  TimedCargoShipmentPort.Deserialize( pNode["TimedCargoShipmentPort"] );

  TimedCargoShipmentPort_SendAwayEarly = new JSON_TimedCargoShipmentPort_SendAwayEarly();
  TimedCargoShipmentPort_SendAwayEarly.Deserialize( pNode["TimedCargoShipmentPort_SendAwayEarly"] );

  Settings = new JSON_Settings();
  Settings.Deserialize( pNode["Settings"] );

  AdvancedSettings = new JSON_AdvancedSettings();
  AdvancedSettings.Deserialize( pNode["AdvancedSettings"] );

  Help = new JSON_Help();
  Help.Deserialize( pNode["Help"] );

  MapExpansion = new JSON_MapExpansion();
  MapExpansion.Deserialize( pNode["MapExpansion"] );

  Social = new JSON_Social();
  Social.Deserialize( pNode["Social"] );

  WorldRecovery = new JSON_WorldRecovery();
  WorldRecovery.Deserialize( pNode["WorldRecovery"] );

  PlayerMarket_CreateSale = new JSON_PlayerMarket_CreateSale();
  PlayerMarket_CreateSale.Deserialize( pNode["PlayerMarket_CreateSale"] );

  PlayerMarket_EditSale = new JSON_PlayerMarket_EditSale();
  PlayerMarket_EditSale.Deserialize( pNode["PlayerMarket_EditSale"] );

  PlayerMarket_Listings = new JSON_PlayerMarket_Listings();
  PlayerMarket_Listings.Deserialize( pNode["PlayerMarket_Listings"] );

  PlayerMarket_Storefront = new JSON_PlayerMarket_Storefront();
  PlayerMarket_Storefront.Deserialize( pNode["PlayerMarket_Storefront"] );

  // Hurry is unconditional, while each production, restore, upgrade, clearable and decoration
  // context after it is guarded and may be null.
  Context_Building_Hurry = new JSON_Context_Building_Hurry();
  Context_Building_Hurry.Deserialize( pNode["Context_Building_Hurry"] );

  node = pNode["Context_Building_Production_Base"];
  if ( node != null && node != "null" ) {
    Context_Building_Production_Base = new JSON_Context_Building_Production_Base();
    Context_Building_Production_Base.Deserialize( node );
  }

  node = pNode["Context_Building_ProductionQueue"];
  if ( node != null && node != "null" ) {
    Context_Building_ProductionQueue = new JSON_Context_Building_ProductionQueue();
    Context_Building_ProductionQueue.Deserialize( node );
  }

  node = pNode["Context_Building_ProductionSingleSlot"];
  if ( node != null && node != "null" ) {
    Context_Building_ProductionSingleSlot = new JSON_Context_Building_ProductionSingleSlot();
    Context_Building_ProductionSingleSlot.Deserialize( node );
  }

  node = pNode["Context_Building_RestoreLandmark"];
  if ( node != null && node != "null" ) {
    Context_Building_RestoreLandmark = new JSON_Context_Building_RestoreLandmark();
    Context_Building_RestoreLandmark.Deserialize( node );
  }  

  node = pNode["Context_Building_Upgrade"];
  if ( node != null && node != "null" ) {
    Context_Building_Upgrade = new JSON_Context_Building_Upgrade();
    Context_Building_Upgrade.Deserialize( node );
  }

  node = pNode["Context_Building_SocialHelp_Upgrade"];
  if ( node != null && node != "null" ) {
    Context_Building_SocialHelp_Upgrade = new JSON_Context_Building_SocialHelp_Upgrade();
    Context_Building_SocialHelp_Upgrade.Deserialize( node );
  }

  node = pNode["Context_Clearable"];
  if ( node != null && node != "null" ) {
    Context_Clearable = new JSON_Context_Clearable();    
    Context_Clearable.Deserialize( node);
  }

  node = pNode["Context_Building_InteractiveDecoration"];
  if ( node != null && node != "null" ) {
    Context_Building_InteractiveDecoration = new JSON_Context_Building_InteractiveDecoration();
    Context_Building_InteractiveDecoration.Deserialize( node );
  }

  // Built by the string-keyed dictionary helper instead of an inline loop.
  ResourceDetails = pNode.GetStringToObjectDictionary<JSON_ResourceDetails>( "ResourceDetails" );

  Context_PlaceObject = new JSON_Context_PlaceObject();
  Context_PlaceObject.Deserialize( pNode["Context_PlaceObject"] );

  LandmarkRestore = new JSON_LandmarkRestore();
  LandmarkRestore.Deserialize( pNode["LandmarkRestore"] );

  FeatureTease = new JSON_FeatureTease();
  FeatureTease.Deserialize( pNode["FeatureTease"] );

  LandmarkRestore_Dependant = new JSON_LandmarkRestore_Dependant();
  LandmarkRestore_Dependant.Deserialize( pNode["LandmarkRestore_Dependant"] );

  // From here to DecalSelection every section is optional and guarded, so callers must null-check
  // them.
  node = pNode["SpecialCurrency"];
  if ( node != null && node != "null" ) {
    SpecialCurrency = new JSON_SpecialCurrency();
    SpecialCurrency.Deserialize( node );
  }

  node = pNode["Inbox"];
  if ( node != null && node != "null" ) {
    Inbox = new JSON_Inbox();
    Inbox.Deserialize( node );
  }

  node = pNode["InboxMessage"];
  if ( node != null && node != "null" ) {
    InboxMessage = new JSON_InboxMessage();
    InboxMessage.Deserialize( node );
  }

  node = pNode["SellBuilding"];
  if ( node != null && node != "null" ) {
    SellBuilding = new JSON_SellBuilding();
    SellBuilding.Deserialize( node );
  }

  node = pNode["Context_WorldEditor"];
  if ( node != null && node != "null" ) {
    Context_WorldEditor = new JSON_Context_WorldEditor();
    Context_WorldEditor.Deserialize( node );
  }

  node = pNode["WorldConfirmation"];
  if ( node != null && node != "null" ) {
    WorldConfirmation = new JSON_WorldConfirmation();
    WorldConfirmation.Deserialize( node );
  }

  node = pNode["FacebookSignInCancelled"];
  if ( node != null && node != "null" ) {
    FacebookSignInCancelled = new JSON_FacebookSignInCancelled();
    FacebookSignInCancelled.Deserialize( node );
  }

  node = pNode["DecalSelection"];
  if ( node != null && node != "null" ) {
    DecalSelection = new JSON_DecalSelection();
    DecalSelection.Deserialize( node );
  }
  
  // Each key must name a UserInfoMenuType member. Enum.Parse is case-sensitive by default and
  // throws ArgumentException for an unknown name, though it also accepts numeric text such as "1".
  // A repeated enum value makes Dictionary.Add throw.
  JSONClass objNode = pNode["View_UserInfo_ConfigData"].AsObject;
  View_UserInfo_ConfigData = new Dictionary<Menu_UserInfoBase.UserInfoMenuType,JSON_HUD_UserInfo>();
  foreach ( KeyValuePair<string,JSONNode> pair in objNode ) {
    Menu_UserInfoBase.UserInfoMenuType infoKey = (Menu_UserInfoBase.UserInfoMenuType)Enum.Parse( typeof(Menu_UserInfoBase.UserInfoMenuType), pair.Key );
    JSON_HUD_UserInfo configData = new JSON_HUD_UserInfo();
    configData.Deserialize( pair.Value );
    View_UserInfo_ConfigData.Add( infoKey, configData );
  }

  // Unconditional, although it sits between optional sections.
  Menu_LikeTown = new JSON_Menu_LikeTown();
  Menu_LikeTown.Deserialize( pNode["Menu_LikeTown"] );

  node = pNode["WorldEditor"];
  if ( node != null && node != "null" ) {
    WorldEditor = new JSON_WorldEditor();
    WorldEditor.Deserialize( node );
  }

  // Read last through the optional helper, matching the //optional marker on the field.
  ManualWorldRecovery = pNode.GetObject_Optional<JSON_ManualWorldRecovery>( "ManualWorldRecovery" );

}//Deserialize()

}//class
}//ns
