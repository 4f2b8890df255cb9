/*
 * Shows a popup panel for one house/hotel progression set: a title, a description, four house
 * icons and one hotel icon, each possibly covered by a lock. Callers first set the context with
 * InitForDisplay, take a snapshot with GatherPreInfo and build the sprites with
 * CreateDisplayForPreState. Later they call GatherPostInfo and SwitchToPostState, which animate
 * the difference between the two snapshots and then fade the panel out. Both snapshots are filled
 * by GatherInfo, which reads card inventory and placed world objects through GetCardData and picks
 * a localized description for the context. Closing runs through tracked coroutines that fade the
 * alpha before DestroyDisplay, and m_bClosing blocks repeat requests while that runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB2D;
using VFXManager = RALREVAN.WB2D.VFXManager;

namespace Game
{
  /// <summary>
  /// Singleton panel component. The constructor stores the newest instance in s_instance, and Get
  /// returns it.
  /// </summary>
  public class HouseHotelProgressionDisplay : GameComponent
  {
    // Enums //////////////////////////////////////////////////////////////////
    public enum LocalSpriteDepth
    {
      /// <summary>
      /// Each value is cast to float and passed as a sprite's local depth, so declaration order
      /// sets the layering between elements: VFX is 0 and Background is 7.
      /// </summary>
      VFX,
      Locks,
      Checkmarks,
      Arrows,
      BuildingIcons,
      Text,
      Text_Outline,
      Background,

      /// <summary>
      /// COUNT evaluates to 8 and LAST aliases Background. Neither is read in this file.
      /// </summary>
      COUNT,
      LAST = Background,
    }

    public enum Context
    {
      /// <summary>
      /// HouseFullyBuilt, HouseUpgraded and HotelFullyBuilt use the HUD layout and get a fade-in.
      /// HouseDeedTapped and HotelDeedTapped count as "from inventory" and use the menu-card
      /// layout. HotelDeedTapped has its own description branch in GatherInfo.
      /// </summary>
      HouseFullyBuilt,
      HouseUpgraded,
      HotelFullyBuilt,
      HouseDeedTapped,
      HotelDeedTapped,
    }
    
    // Subclasses /////////////////////////////////////////////////////////////
    private struct CardData
    {
      /// <summary>
      /// Raw counts for one progression set, built by GetCardData. For the pre-state snapshot it is
      /// rolled back by one step according to the context.
      /// </summary>
      public string HouseID;
      public int NumHouseCardsInInventory;
      public int NumHouseCardsPlaced;
      public int NumHousesFullyBuilt;
      public int NumHotelCardsInInventory;
      public int NumHotelCardsPlaced;
      public int NumHotelsFullyBuilt;
      public int NumHousesPerSet;
    }

    public class State
    {
      /// <summary>
      /// The _Text fields hold uncapped counts used for the description and its colour. The _Icons
      /// fields drive the five icon slots, and iHousesBuilt_Icons is capped at 4 so it never passes
      /// the house slots.
      /// </summary>
      public int      iHousesBuilt_Text;
      public int      iHousesNeeded_Text;
      public int      iHousesUnlocked_Icons;
      public int      iHousesBuilt_Icons;
      public bool     bHotelUnlocked_Icon;
      public bool     bHotelBuilt_Icon;
      /// <summary>
      /// Final localized description. GatherInfo resets it to empty, and it stays empty when no
      /// branch matches.
      /// </summary>
      public string   strDescription;
      /// <summary>
      /// GatherInfo always resets this to false. When it is true, CreateDisplayForPreState stops
      /// after creating the description.
      /// </summary>
      public bool     bEmptyProgression;
    }

    // Singleton //////////////////////////////////////////////////////////////
    // The singleton.
    private static HouseHotelProgressionDisplay     s_instance;

    // Accessors //////////////////////////////////////////////////////////////
    public static     HouseHotelProgressionDisplay        Get                                   { get { return s_instance; } }

    // Member Variables ///////////////////////////////////////////////////////
    private           GameObject                          m_pGameObject_Root;
    /// <summary>
    /// The root carries the background sprite and the fixed global depth. This child holds the
    /// texts, icons, locks and VFX, all positioned relative to the background's upper-left corner.
    /// </summary>
    private           GameObject                          m_pGameObject_Content;

    private           tk2dSlicedSprite                    m_pSprite_Background;
    private           RALREVANText                             m_pText_Title;
    private           RALREVANText                             m_pText_Description;
    /// <summary>
    /// Holds only the single equal/hotel progression icon created in CreateDisplayForPreState.
    /// </summary>
    private           List<tk2dSprite>                    m_lst_pSprite_ProgressionIcons      = new List<tk2dSprite>();
    private           List<tk2dSprite>                    m_lst_pSprite_Checkmarks            = new List<tk2dSprite>();
    /// <summary>
    /// Always five entries after CreateDisplayForPreState: indices 0 to 3 are houses and index 4 is
    /// the hotel. SwitchToPostStateImpl indexes it by slot.
    /// </summary>
    private           List<tk2dSprite>                    m_lst_pSprite_BuildingIcons         = new List<tk2dSprite>();
    /// <summary>
    /// Index-aligned with m_lst_pSprite_BuildingIcons. An entry is null when that slot started
    /// unlocked, and it is set to null when its lock is removed.
    /// </summary>
    private           List<tk2dSprite>                    m_lst_pSprite_BuildingLocks         = new List<tk2dSprite>();

    private           JSON_Menus_Game.JSON_HouseHotelProgression  m_pConfig;

    private           Context                             m_eContext;
    private           string                              m_strProgressionID;
    /// <summary>
    /// Stored by GatherPostInfo. SwitchToPostState compares it by reference, so only the doober
    /// given there triggers the post-state animation.
    /// </summary>
    private           RALREVAN.TK2D.ResourceDoober                      m_pHouseDoober;

    /// <summary>
    /// Both objects are reused. Each GatherInfo call overwrites every field of the chosen one.
    /// </summary>
    private           State                               m_PreState      = new State();
    private           State                               m_PostState     = new State();

    /// <summary>
    /// Set by Handle_Close before the fade-out and cleared by DestroyDisplay. While true,
    /// SwitchToPostState and ForceClose do nothing.
    /// </summary>
    private           bool                                m_bClosing;

    // Constructor ////////////////////////////////////////////////////////////
    public HouseHotelProgressionDisplay()     { s_instance = this; }
    /// <summary>
    /// Clears the static only if it still points at this object, so a newer instance that replaced
    /// it is kept.
    /// </summary>
    ~HouseHotelProgressionDisplay()           { if (ReferenceEquals(s_instance, this)) s_instance = null; }

    // Public Methods /////////////////////////////////////////////////////////
    public void      InitForDisplay(Context eContext, string strProgressionID)
    {
      // Must run before any Gather call, because GatherInfo and GetCardData read m_pConfig,
      // m_eContext and m_strProgressionID.
      m_eContext          = eContext;
      m_strProgressionID  = strProgressionID;
      m_pConfig           = JSONData.Get.Menus_Game.HouseHotelProgression;
    }

    /// <summary>
    /// True from CreateDisplayForPreState until DestroyDisplay destroys the root.
    /// </summary>
    public bool       IsShowing()                   { return m_pGameObject_Root != null; }

    public void       GatherPreInfo()               { GatherInfo(true); }
    /// <summary>
    /// Capped at 4 (see GatherInfo), so a set with more constructed houses still reports 4.
    /// </summary>
    public int        GetNumPlacedHouseIconsInPreState()  { return m_PreState.iHousesBuilt_Icons; }
    public void       GatherPostInfo(RALREVAN.TK2D.ResourceDoober pHouseDoober)
    {
      // The post snapshot is taken first; the doober stored afterwards is the key that
      // SwitchToPostState later matches.
      GatherInfo(false);
      m_pHouseDoober = pHouseDoober;
    }

    public void       CreateDisplayForPreState()
    {
      // Tears down any previous panel so sprites from an earlier display are not kept in the
      // lists. This also stops tracked coroutines and clears m_bClosing.
      DestroyDisplay();

      // Create the root.
      m_pGameObject_Root = MTLTK2D.Get.CreateEmptyGameObject("House Hotel Progression Display", null);
      // The root's fixed global depth places the whole panel, while children use only the small
      // LocalSpriteDepth values as local depths.
      m_pGameObject_Root.transform.SetGlobalDepth(2688.0f);

      // Create the content.
      m_pGameObject_Content = MTLTK2D.Get.CreateEmptyGameObject("Content", m_pGameObject_Root);
      m_pGameObject_Content.transform.SetLocalDepth(0.0f);

      // Handle context differences.
      bool bFromInventory = ((m_eContext == Context.HotelDeedTapped) || (m_eContext == Context.HouseDeedTapped));
      Vector2 v2PosTitle, v2PosEqualIcon, v2PosIcon, v2Spacing, v2StartPos, v2LockOffset, v2PosDescription, v2PosDescription_W_HousesPlaced, v2PosDescription_W_3HousesPlacedOrLess;
      if (bFromInventory)
      {
        v2PosTitle                            = m_pConfig.Pos_Title_MenuCard.V2;
        v2PosEqualIcon                        = m_pConfig.Pos_EqualIcon_MenuCard.V2;
        v2PosIcon                             = m_pConfig.Pos_HotelIcon_MenuCard.V2;
        v2Spacing                             = m_pConfig.SpaceBetweenBuildingIcons_MenuCard.V2;
        v2StartPos                            = m_pConfig.Pos_FirstBuildingIcon_MenuCard.V2;
        v2LockOffset                          = m_pConfig.Offset_LockIconFromBuilding_MenuCard.V2;
        v2PosDescription                      = m_pConfig.Pos_InventoryDescription_AllEmpty.V2;
        v2PosDescription_W_HousesPlaced       = m_pConfig.Pos_InventoryDescription_FullHouses.V2;
        v2PosDescription_W_3HousesPlacedOrLess = m_pConfig.Pos_InventoryDescription_3OrLess.V2;
      }
      else // HUD
      {
        v2PosTitle                            = m_pConfig.Pos_Title_HUD.V2;
        v2PosEqualIcon                        = m_pConfig.Pos_EqualIcon_HUD.V2;
        v2PosIcon                             = m_pConfig.Pos_HotelIcon_HUD.V2;
        v2Spacing                             = m_pConfig.SpaceBetweenBuildingIcons_HUD.V2;
        v2StartPos                            = m_pConfig.Pos_FirstBuildingIcon_HUD.V2;
        v2LockOffset                          = m_pConfig.Offset_LockIconFromBuilding_HUD.V2;
        v2PosDescription                      = m_pConfig.Pos_HUDDescription_AllEmpty.V2;
        v2PosDescription_W_HousesPlaced       = m_pConfig.Pos_HUDDescription_FullHouses.V2;
        v2PosDescription_W_3HousesPlacedOrLess = m_pConfig.Pos_HUDDescription_3OrLess.V2;
      }

      // Set the position, still at 0,0.
      m_pGameObject_Root.transform.SetPositionXY((bFromInventory) ? (m_pConfig.Pos_Background_FromInventory.V2) : (m_pConfig.Pos_Background_AfterBuildOrUpgrade.V2));
      m_pGameObject_Content.transform.SetPositionXY(Vector2.zero);

      // Compose the background.
      string strHouseID   = HouseHotelProgressionManager.Get.GetHouseIDForProgressionID(m_strProgressionID);
      string strHotelID   = HouseHotelProgressionManager.Get.GetHotelIDForProgressionID(m_strProgressionID);
      m_pSprite_Background  = TK2DFactory.Get.CreateSlicedSprite(null, ((bFromInventory) ? (m_pConfig.Asset_Background_FromInventory) : (m_pConfig.Asset_Background_AfterBuildOrUpgrade)), m_pConfig.Borders_Background, (float)LocalSpriteDepth.Background, m_pGameObject_Root.transform);
      m_pSprite_Background.anchor = tk2dSprite.Anchor.UpperLeft;
      m_pSprite_Background.SetDimensions((bFromInventory) ? (m_pConfig.Size_Background_FromInventory.V2) : (m_pConfig.Size_Background_AfterBuildOrUpgrade.V2));
      m_pSprite_Background.SetPositionXY(0.0f, 0.0f);

      // Description position by built-house icons: 0 uses AllEmpty, more than 3 (that is, 4) uses
      // FullHouses, and 1 to 3 uses 3OrLess. For example, 2 built houses select the 3OrLess
      // position.
      Vector2 v2TextPos = (m_PreState.iHousesBuilt_Icons == 0) ? (v2PosDescription) :
                          ((m_PreState.iHousesBuilt_Icons > 3) ? (v2PosDescription_W_HousesPlaced) : (v2PosDescription_W_3HousesPlacedOrLess));

      // Created before the empty-progression check, so the description still shows when the rest
      // of the panel is skipped.
      m_pText_Description = new RALREVANText(m_pConfig.TextConfig_Description, (float)LocalSpriteDepth.Text, m_pGameObject_Content.transform,
                                                        MTLTK2D.Get.CurrentRenderLayer, 
                                                        m_PreState.strDescription);

      m_pText_Description.SetPositionXY(v2TextPos);

      // Leaves the title null and all icon lists empty. SetAlpha null-checks the title for this
      // case.
      if (m_PreState.bEmptyProgression)
      {
        return;
      }

      // Localizes the title key and replaces <HOUSE_TYPE> with the localized name of the house,
      // whose key is the world-object name prefix followed by the house ID.
      string strTitle = (m_pConfig.TextKey_Title.LocalizeKey().Replace("<HOUSE_TYPE>", (JSONData.Get.Tuning_WB.WorldObjectNameTextKeyPrefix + strHouseID).LocalizeKey()));
      m_pText_Title = new RALREVANText(m_pConfig.TextConfig_Title, (float)LocalSpriteDepth.Text, m_pGameObject_Content.transform,
                                                        MTLTK2D.Get.CurrentRenderLayer, 
                                                        strTitle);

      // Set title position
      m_pText_Title.SetPositionXY(v2PosTitle);

      string strDescription = m_pConfig.TextKey_HousesPlacedProgress.LocalizeKey();
      // Fewer constructed houses than the set needs wraps the <NUM_HOUSES_PLACED> token in ^C
      // colour codes: red, then back to white. Otherwise it is wrapped white on both sides. The
      // token itself stays in the string.
      bool bNotEnoughHousesPlaced = (m_PreState.iHousesBuilt_Text < m_PreState.iHousesNeeded_Text);
      if (bNotEnoughHousesPlaced)
      {
        strDescription = strDescription.Replace("<NUM_HOUSES_PLACED>", ("^C" + Color.red.ToHex() + "<NUM_HOUSES_PLACED>^C" + Color.white.ToHex()));
      }
      else
      {
        strDescription = strDescription.Replace("<NUM_HOUSES_PLACED>", ("^C" + Color.white.ToHex() + "<NUM_HOUSES_PLACED>^C" + Color.white.ToHex()));
      }
      

      // Create the progression icons.
      int numHousesPerSet = HouseHotelProgressionManager.Get.GetNumHousesPerSet(m_strProgressionID);
      for (int i = 0; i < numHousesPerSet; i++)
      {
        // Create the icon.
        if (i == (numHousesPerSet - 1))
        {
          string iconSpritepath = m_pConfig.Asset_HotelProgressionIcon;
          tk2dSprite pSprite_ProgressionIcon = TK2DFactory.Get.CreateSprite(null, iconSpritepath,  (float)LocalSpriteDepth.Arrows, m_pGameObject_Content.transform);
          pSprite_ProgressionIcon.SetPositionXY(v2PosEqualIcon);
          m_lst_pSprite_ProgressionIcons.Add(pSprite_ProgressionIcon);
        }
      }

      // Create the building icons, and check previous completion states.
      for (int i = 0; i < 5; i++)
      {
        string strSprite;
        bool bUnlocked;
        Vector2 v2IconPos;
        if (i == 4) // Hotel
        {
          v2IconPos = v2PosIcon;
          // A built hotel shows its enabled icon and never gets a lock. An unbuilt one shows the
          // disabled icon and is locked unless a hotel card is held or placed.
          if (m_PreState.bHotelBuilt_Icon)
          {
            // Only the first tiny-icon entry for the object is used, here and for every other icon
            // swap in this file.
            strSprite = CardSpecManager.Get.GetObjectTinyIconsFromObjectID(strHotelID)[0];
            bUnlocked = true;
          }
          else
          {
            strSprite = CardSpecManager.Get.GetObjectTinyIconsDisabledFromObjectID(strHotelID)[0];
            bUnlocked = m_PreState.bHotelUnlocked_Icon;
          }
        }
        else
        {
          v2IconPos = v2StartPos + (v2Spacing * (float)i);
          // House slot i counts as built when more than i house icons are built. Otherwise it is
          // unlocked only when more than i houses are unlocked. For example, with 1 built and 3
          // unlocked, slot 0 is built, slots 1 and 2 are disabled but unlocked, and slot 3 is
          // locked.
          if (m_PreState.iHousesBuilt_Icons > i)
          {
            strSprite = CardSpecManager.Get.GetObjectTinyIconsFromObjectID(strHouseID)[0];
            bUnlocked = true;
          }
          else
          {
            strSprite = CardSpecManager.Get.GetObjectTinyIconsDisabledFromObjectID(strHouseID)[0];
            bUnlocked = (m_PreState.iHousesUnlocked_Icons > i);
          }
        }

        // Create the icon.
        tk2dSprite pSprite_Building = TK2DFactory.Get.CreateSprite(null, strSprite, (float)LocalSpriteDepth.BuildingIcons, m_pGameObject_Content.transform);
        pSprite_Building.SetPositionXY(v2IconPos);
        m_lst_pSprite_BuildingIcons.Add(pSprite_Building);

        // If it's locked, create the lock.
        if (!bUnlocked)
        {
          tk2dSprite pSprite_Lock = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_LockIcon, (float)LocalSpriteDepth.Locks, m_pGameObject_Content.transform);
          pSprite_Lock.SetPositionXY(v2IconPos + v2LockOffset);
          m_lst_pSprite_BuildingLocks.Add(pSprite_Lock);
        }
        else // No lock.
        {
          // The null placeholder keeps the lock list index-aligned with the building icons for
          // SwitchToPostStateImpl.
          m_lst_pSprite_BuildingLocks.Add(null);
        }
      }

      // After a build or upgrade, create a fade-in effect.
      if ((m_eContext == Context.HouseFullyBuilt) || (m_eContext == Context.HotelFullyBuilt) || 
          (m_eContext == Context.HouseUpgraded))
      {
        // Fades everything from alpha 0 to 1 over 0.5 seconds, for after-build contexts only. It
        // is tracked with an empty context, so ForceClose does not stop it, but DestroyDisplay
        // does.
        RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_ChangeAlpha(0.0f, 1.0f, 0.5f), string.Empty));
      }
    }

    public void       SwitchToPostState(RALREVAN.TK2D.ResourceDoober pHouseDoober)
    {
      // Ignores calls from any other doober and calls made while a close is fading. The coroutine
      // is tracked under "Switch" so ForceClose can cancel it.
      if ((m_pHouseDoober == pHouseDoober) && (!m_bClosing))
      {
        RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SwitchToPostStateImpl(), "Switch"));
      }
    }
    
    public void     DestroyDisplay()
    {
      // Clears the closing flag so the next display can close. Tracked coroutines stop first, so
      // no fade keeps touching sprites that are about to be destroyed.
      m_bClosing = false;

      StopAllTrackedCoroutines();

      // Destroy the sprites.
      MTLTK2D.SafeDestroy(ref m_pSprite_Background);
      MTLTK2D.SafeDestroyAndClear(m_lst_pSprite_ProgressionIcons);
      MTLTK2D.SafeDestroyAndClear(m_lst_pSprite_Checkmarks);
      MTLTK2D.SafeDestroyAndClear(m_lst_pSprite_BuildingIcons);
      MTLTK2D.SafeDestroyAndClear(m_lst_pSprite_BuildingLocks);

      // Destroy the texts.
      RALREVANEngine.SafeDestroy(ref m_pText_Title);
      RALREVANEngine.SafeDestroy(ref m_pText_Description);

      // Destroy the root object.
      MTLTK2D.SafeDestroy(ref m_pGameObject_Content);
      MTLTK2D.SafeDestroy(ref m_pGameObject_Root);
    }

    public void         ForceClose()
    {
      // Cancels only a pending post-state switch, then runs the normal fade-out and destroy. A
      // second call during the fade does nothing.
      if (!m_bClosing)
      {
        StopAllTrackedCoroutinesForContext("Switch");
        RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_Close(), string.Empty));
      }
    }

    /// <summary>
    /// Fills either the pre or the post State from live card and world data. The matching key set
    /// (PreStateKeys or PostStateKeys) lets the same branches show different text for each phase.
    /// </summary>
    private void      GatherInfo(bool bPreState)
    {
      // Set up vars.
      State pState                                        = bPreState ? m_PreState : m_PostState;
      JSON_Menus_Game.JSON_HouseHotelProgression.JSON_HotelProgressionKeys  hhpKeys           = bPreState ? m_pConfig.PreStateKeys : m_pConfig.PostStateKeys;

      // Handle blank progression.
      pState.bEmptyProgression                            = false;

      string strHotelID   = HouseHotelProgressionManager.Get.GetHotelIDForProgressionID(m_strProgressionID);
      // Gather counts.
      CardData cd                                         = GetCardData(m_strProgressionID, bPreState, strHotelID);
      pState.iHousesNeeded_Text                           = cd.NumHousesPerSet;
      // Unlocked houses are held plus placed house cards, capped at the set size. For example,
      // with 4 per set, 1 in inventory and 2 placed, the result is 3. Built icons are constructed
      // houses capped at 4, so 6 constructed houses show as 4.
      pState.iHousesUnlocked_Icons                        = Math.Min(cd.NumHousesPerSet, cd.NumHouseCardsInInventory + cd.NumHouseCardsPlaced);
      pState.iHousesBuilt_Text                            = cd.NumHousesFullyBuilt;
      pState.iHousesBuilt_Icons                           = Math.Min(4, cd.NumHousesFullyBuilt);
      pState.bHotelUnlocked_Icon                          = (cd.NumHotelCardsInInventory + cd.NumHotelCardsPlaced) > 0;

      // In build-complete contexts the hotel counts as built from constructed world objects, which
      // the pre-state rolls back for HotelFullyBuilt. In other contexts it comes from the
      // manager's placed flag.
      if ((m_eContext == Context.HouseFullyBuilt) || (m_eContext == Context.HotelFullyBuilt))
      {
        pState.bHotelBuilt_Icon                           = cd.NumHotelsFullyBuilt > 0;
      }
      else
      {
        pState.bHotelBuilt_Icon                           = HouseHotelProgressionManager.Get.HasHotelBeenPlaced(strHotelID);
      }

      pState.strDescription                               = string.Empty;

      // Create the description.
      bool bBuildingUnderConstruction       = false;
      string strDisplayName = WorldObjectSpecManager.Get.GetBuildingSpec(cd.HouseID).GetDisplayName();
      // Hotel deed/card.
      if (m_eContext == Context.HotelDeedTapped)
      {
        // Only the first world object with the hotel ID is checked for construction.
        List<RALREVAN.WB.WorldObject> lst_WorldObjs  = WorldObjectOrganizer.Get.GetWorldObjectsWithID(strHotelID);
        if (lst_WorldObjs.Count > 0)
        {
          RALREVAN.WB.BuildingObject pBObj           = lst_WorldObjs[0] as RALREVAN.WB.BuildingObject;
          bBuildingUnderConstruction        = pBObj.IsConstructing();
        }

        // Houses still to place before the hotel. For example, 4 per set with 1 built icon gives
        // 3.
        int numPriorHousesToPlace           = (cd.NumHousesPerSet - pState.iHousesBuilt_Icons);

        // Check for available hotel.
        if (pState.bHotelUnlocked_Icon)
        {
          string colorSet = HouseHotelProgressionManager.Get.GetColorSetIDForHotel(strHotelID);
          if (pState.bHotelBuilt_Icon)
          {
            string structureName = WorldObjectSpecManager.Get.GetBuildingSpec(strHotelID).GetDisplayName();
            if (bBuildingUnderConstruction)
            {
              pState.strDescription           = hhpKeys.TextKey_Description_HotelUpgrade_Constructing.LocalizeKey().Replace("<NAME>", structureName);
            }
            else
            {
              // Counts how many upgrade cards of this colour set are unlocked, and how many of
              // those have been used.
              List<string> lst_HotelUpgrades  = HouseHotelProgressionManager.Get.GetAllHotelUpgradeCardIDs(colorSet);
              int numCardsUnlocked            = 0;
              int numHotelsPlaced             = 0;
              for (int i = 0; i < lst_HotelUpgrades.Count; i++)
              {
                CardSpec pCS = CardSpecManager.Get.GetCardSpec(lst_HotelUpgrades[i]);
                if (CardInventory.Get.IsCardUnlocked(pCS))
                {
                  numCardsUnlocked++;
                  if (HouseHotelProgressionManager.Get.HasHotelOrUpgradeBeenUsed(lst_HotelUpgrades[i]))
                  {
                    numHotelsPlaced++;
                  }
                }
              }

              // Check for upgrade shortage message
              if (numHotelsPlaced == lst_HotelUpgrades.Count)
              {
                pState.strDescription         = hhpKeys.TextKey_Description_HotelFullyUpgraded_NoMoreUpgrades.LocalizeKey();
              }
              else if (numCardsUnlocked == numHotelsPlaced)
              {
                int hotelUpgradeIDIndex       = HouseHotelProgressionManager.Get.GetUpgradeIndexForHotel(strHotelID);
                string upgradeHotelID         = HouseHotelProgressionManager.Get.GetHotelIDOfNextUpgrade(colorSet, hotelUpgradeIDIndex);
                string nextProgressionID      = HouseHotelProgressionManager.Get.GetProgressionIDForHotelID(upgradeHotelID);
                string nextHouseID            = HouseHotelProgressionManager.Get.GetHouseIDForProgressionID(nextProgressionID);
                string nextHouseName          = WorldObjectSpecManager.Get.GetBuildingSpec(nextHouseID).GetDisplayName();
                pState.strDescription         = hhpKeys.TextKey_Description_HotelFullyUpgraded_MoreUpgradesLocked.LocalizeKey().Replace("<HOUSE>", nextHouseName);
              }
              else
              {
                int hotelUpgradeIDIndex       = HouseHotelProgressionManager.Get.GetUpgradeIndexForHotel(strHotelID);
                string upgradeHotelID         = HouseHotelProgressionManager.Get.GetHotelIDOfNextUpgrade(colorSet, hotelUpgradeIDIndex);

                // Upgrade available...
                // ...but has to be locked based on our earlier logic.
                if (!string.IsNullOrEmpty(upgradeHotelID))
                {
                  string progressionID              = HouseHotelProgressionManager.Get.GetProgressionIDForHotelID(upgradeHotelID);
                  string upgradeHouseID             = HouseHotelProgressionManager.Get.GetHouseIDForProgressionID(progressionID);
                  // Rebinds cd to the next upgrade's progression and recomputes houses-to-place
                  // from that set's constructed houses. NumHousesPerSet still comes from this
                  // display's own progression (see GetCardData).
                  cd                                = GetCardData(progressionID, bPreState, upgradeHotelID);
                  numPriorHousesToPlace             = cd.NumHousesPerSet - Math.Min(4, cd.NumHousesFullyBuilt);

                  List<string> lst_CardIDs          = CardSpecManager.Get.GetCardIDsFromObjectID(upgradeHouseID);
                  CardSpec pCS_Upgrade              = CardSpecManager.Get.GetCardSpec(lst_CardIDs[0]); // This is the house, not hotel.
                  string strUpgradeName             = WorldObjectSpecManager.Get.GetBuildingSpec(upgradeHouseID).GetDisplayName();

                  // Checked in this order: the upgrade's house card is locked, then the upgrade is
                  // ready to build, then one house is left, and otherwise the plural text with the
                  // remaining count.
                  if (!CardInventory.Get.IsCardUnlocked(pCS_Upgrade))
                  {
                    pState.strDescription           = hhpKeys.TextKey_Description_HotelFullyUpgraded_MoreUpgradesLocked.LocalizeKey().Replace("<HOUSE>", strUpgradeName);
                  }
                  else if (HouseHotelProgressionManager.Get.IsHotelOrUpgradeReadyToBeBuilt(upgradeHotelID))
                  {
                    pState.strDescription           = hhpKeys.TextKey_Description_HotelUpgradeReady_NotPurchased_Hotel.LocalizeKey();
                  }
                  // Available, unlocked, but still not placed the prior houses.
                  else if (numPriorHousesToPlace == 1)
                  {
                    pState.strDescription           = hhpKeys.TextKey_Description_HotelDeedTapped_PriorHotelPlaced_SingularHouse.LocalizeKey().Replace("<HOUSE>", strUpgradeName);
                  }
                  else
                  {
                    StringBuilder sb                = new StringBuilder(hhpKeys.TextKey_Description_HotelDeedTapped_PriorHotelPlaced_PluralHouse.LocalizeKey());
                    sb                              = sb.Replace("<NUM_MORE_HOUSES>", numPriorHousesToPlace.ToString());
                    sb                              = sb.Replace("<HOUSE>", strUpgradeName);
                    pState.strDescription           = sb.ToString();
                  }
                }
              }
            }
          }
          else if (HouseHotelProgressionManager.Get.GetBaseHotelIDForColorSet(colorSet) != strHotelID)
          {
            string structureName = WorldObjectSpecManager.Get.GetBuildingSpec(strHotelID).GetDisplayName();

            string strHotelColorSetID = HouseHotelProgressionManager.Get.GetBaseHotelIDForColorSet(colorSet);
            bool hasCosmeticHotel = false;
            // The base hotel of the colour set counts as present when any world object with its ID
            // exists.
            List<RALREVAN.WB.WorldObject> lst_HotelWorldObjs = WorldObjectOrganizer.Get.GetWorldObjectsWithID(strHotelColorSetID);
            if (lst_HotelWorldObjs.Count > 0)
            {
              hasCosmeticHotel = true;
            }

            if (bBuildingUnderConstruction)
            {
              pState.strDescription           = hhpKeys.TextKey_Description_HotelUpgrade_Constructing.LocalizeKey().Replace("<NAME>", structureName);
            }
            else if (HouseHotelProgressionManager.Get.IsHotelUpgradeID(strHotelID) && hasCosmeticHotel != false)
            {
              pState.strDescription           = hhpKeys.TextKey_Description_HotelUpgradeReady_NotPurchased_HotelUpgrade.LocalizeKey().Replace("<NAME>", structureName);
            }
            else
            {
              pState.strDescription           = hhpKeys.TextKey_Description_HotelUpgradeReady_HotelNotBuilt.LocalizeKey();
            }
          }
          else if (bBuildingUnderConstruction)
          {
            string structureName              = WorldObjectSpecManager.Get.GetBuildingSpec(strHotelID).GetDisplayName();
            pState.strDescription             = hhpKeys.TextKey_Description_HotelUnderConstruction.LocalizeKey().Replace("<NAME>", structureName);
          }
          else
          {
            pState.strDescription             = hhpKeys.TextKey_Description_HotelDeedTapped_ReadyToPlaceHotel.LocalizeKey();
          }
        }
        // No hotel, check for upgrade.
        else if (HouseHotelProgressionManager.Get.IsHotelUpgradeID(strHotelID))
        {
          // This shouldn't commonly happen, but it certainly can.
          // Don't allow hotel upgrades if all the houses aren't even placed.
          if (numPriorHousesToPlace == 1)
          {
            pState.strDescription                 = hhpKeys.TextKey_Description_HotelDeedTapped_PriorHotelPlaced_SingularHouse.LocalizeKey().Replace("<HOUSE>", strDisplayName);
          }
          else
          {
            StringBuilder sb                      = new StringBuilder(hhpKeys.TextKey_Description_HotelDeedTapped_PriorHotelPlaced_PluralHouse.LocalizeKey());
            sb                                    = sb.Replace("<NUM_MORE_HOUSES>", numPriorHousesToPlace.ToString());
            sb                                    = sb.Replace("<HOUSE>", strDisplayName);
            pState.strDescription                 = sb.ToString();
          }
        }
        // No hotel, no upgrade.
        else
        {
          // "Please place 1 more House to unlock the Hotel"
          if (numPriorHousesToPlace == 1)
          {
            pState.strDescription                 = hhpKeys.TextKey_Description_HotelDeedTapped_NoPriorHotelPlaced_SingularHouse.LocalizeKey().Replace("<HOUSE>", strDisplayName);
          }
          // "Please place 3 more Houses to unlock the Hotel"
          else
          {
            StringBuilder sb                      = new StringBuilder(hhpKeys.TextKey_Description_HotelDeedTapped_NoPriorHotelPlaced_PluralHouse.LocalizeKey());
            sb                                    = sb.Replace("<NUM_MORE_HOUSES>", numPriorHousesToPlace.ToString());
            sb                                    = sb.Replace("<HOUSE>", strDisplayName);
            pState.strDescription                 = sb.ToString();
          }
        }
      }
      // Hotel fully built, post-placement.
      else if ((m_eContext == Context.HotelFullyBuilt) && (!bPreState))
      {
        // Swap out description for hotel upgrade
        if (HouseHotelProgressionManager.Get.IsHotelUpgradeID(strHotelID))
        {
          pState.strDescription                   = hhpKeys.TextKey_Description_HotelUpgrade_FinishedConstructing.LocalizeKey();
        }
        else
        {
          pState.strDescription                   = hhpKeys.TextKey_Description_HotelPlaced_PostMessage.LocalizeKey();
        }
      }
      // House-type card.
      else if ((m_eContext == Context.HouseDeedTapped) || (!bPreState))
      {
        // Scans every world object with the house ID and stops at the first one under
        // construction.
        List<RALREVAN.WB.WorldObject> lst_WorldObjs  = WorldObjectOrganizer.Get.GetWorldObjectsWithID(cd.HouseID);
        if (lst_WorldObjs.Count > 0)
        {
          for (int i = 0; i < lst_WorldObjs.Count; i++)
          {
            RALREVAN.WB.BuildingObject pBObj           = lst_WorldObjs[i] as RALREVAN.WB.BuildingObject;
            bBuildingUnderConstruction        = pBObj.IsConstructing();
            if (bBuildingUnderConstruction)
			{
                break;
			}
          }
        }

        // No houses placed.
        if (pState.iHousesBuilt_Text == 0)
        {
          if (!bBuildingUnderConstruction)
          {
            pState.strDescription             = hhpKeys.TextKey_Description_NoHousesPlacedAtAll.LocalizeKey();
          }
          else
          {
            pState.strDescription             = hhpKeys.TextKey_Description_HouseUnderConstruction.LocalizeKey();
          }
        }
        else
        {
          // Not all available houses placed.
          if (pState.iHousesUnlocked_Icons > pState.iHousesBuilt_Icons)
          {
            if (!bBuildingUnderConstruction)
            {
              // Hotel already placed.
              if (pState.bHotelBuilt_Icon)
              {
                int numStillInInventory       = cd.NumHousesPerSet - Math.Min(4, cd.NumHousesFullyBuilt);
                pState.strDescription         = hhpKeys.TextKey_Description_HotelBuilt_HousesSold.LocalizeKey().Replace("<NUM_HOUSES_AVAILABLE>", numStillInInventory.ToString());
              }
              // Hotel NOT placed.
              else
              {
                pState.strDescription         = hhpKeys.TextKey_Description_HaveHousesAvailableToPlace.LocalizeKey().Replace("<NUM_HOUSES_AVAILABLE>", ((pState.iHousesUnlocked_Icons - pState.iHousesBuilt_Icons).ToString()));
              }
            }
            else
            {
              pState.strDescription           = hhpKeys.TextKey_Description_HouseUnderConstruction.LocalizeKey();
            }
          }
          // All available houses placed.
          // Case: No hotel, any hotel, or the next hotel is ready to be built but it might be locked because it requires the previous color set to be completed.
          // Hotel unlocked but not yet placed.
          else if (pState.bHotelUnlocked_Icon)
          {
            if (!pState.bHotelBuilt_Icon)
            {
              string colorSet                 = HouseHotelProgressionManager.Get.GetColorSetIDForHotel(strHotelID);

              // A non-base hotel here is an upgrade and is named in the text; the base hotel gets
              // the plain ready-to-place text.
              if (HouseHotelProgressionManager.Get.GetBaseHotelIDForColorSet(colorSet) != strHotelID)
              {
                string structName             = WorldObjectSpecManager.Get.GetBuildingSpec(strHotelID).GetDisplayName();
                pState.strDescription         = hhpKeys.TextKey_Description_HotelUpgradeReady_NotPurchased_House.LocalizeKey().Replace("<NAME>", structName);
              }
              else
              {
                pState.strDescription         = hhpKeys.TextKey_Description_HouseDeedTapped_ReadyToPlaceHotel.LocalizeKey();
              }
            }
            // Hotel already placed.
            else
            {
              // Special case for hotel upgrades
              if (HouseHotelProgressionManager.Get.IsHotelUpgradeID(strHotelID))
              {
                pState.strDescription         = hhpKeys.TextKey_Description_HousesCompleted_HotelUpgradeBuilt.LocalizeKey();
              }
              else
              {
                pState.strDescription         = hhpKeys.TextKey_Description_HousesCompleted_HotelBuilt.LocalizeKey();
              }
            }
          }
          // Hotel not yet unlocked.
          else
          {
            pState.strDescription             = hhpKeys.TextKey_Description_AllAvailableHousesPlaced_NotAllHousesUnlocked.LocalizeKey();
          }
        }
      } // End house-type card.
    }

    /// <summary>
    /// Requires CreateDisplayForPreState to have filled the five-slot lists and created the
    /// description text. It swaps in the post description, then plays a VFX at each slot that
    /// changed between the snapshots before releasing the lock or swapping the icon.
    /// </summary>
    private IEnumerator SwitchToPostStateImpl()
    {
      // Remove locks and replace icons.
      string strHouseID       = HouseHotelProgressionManager.Get.GetHouseIDForProgressionID(m_strProgressionID);
      string strHotelID       = HouseHotelProgressionManager.Get.GetHotelIDForProgressionID(m_strProgressionID);

      // Description.
      m_pText_Description.SetText(m_PostState.strDescription);

      // Remove any locks that have to go away.
      for (int i = m_PreState.iHousesUnlocked_Icons; i < m_PostState.iHousesUnlocked_Icons; i++)
      {
        tk2dSprite pSprite                  = m_lst_pSprite_BuildingLocks[i];
        VFXManager.Get.CreateVFX(m_pConfig.VFXContext_HouseLockRemoved, m_pGameObject_Content.transform, pSprite.GetPositionXY());
        // Destroy the lock.
        MTLTK2D.SafeDestroy(ref pSprite);
        m_lst_pSprite_BuildingLocks[i]      = null;
      }

      // Unlock any unlocked icons.
      for (int i = m_PreState.iHousesBuilt_Icons; i < m_PostState.iHousesBuilt_Icons; i++)
      {
        tk2dSprite pSprite                  = m_lst_pSprite_BuildingIcons[i];
        VFXManager.Get.CreateVFX(m_pConfig.VFXContext_HouseBuilt, m_pGameObject_Content.transform, pSprite.GetPositionXY());
        pSprite.SafeSetSprite(CardSpecManager.Get.GetObjectTinyIconsFromObjectID(strHouseID)[0]);
      }

      // Hotel lock release.
      if (m_PostState.bHotelUnlocked_Icon && (!m_PreState.bHotelUnlocked_Icon))
      {
        tk2dSprite pLock                    = m_lst_pSprite_BuildingLocks[4];
        VFXManager.Get.CreateVFX(m_pConfig.VFXContext_HotelLockRemoved, m_pGameObject_Content.transform, pLock.GetPositionXY());
        MTLTK2D.SafeDestroy(ref pLock);
        m_lst_pSprite_BuildingLocks[4]      = null;
      }

      // Hotel icon popin.
      if (m_PostState.bHotelBuilt_Icon && (!m_PreState.bHotelBuilt_Icon))
      {
        tk2dSprite pSprite                  = m_lst_pSprite_BuildingIcons[4];
        VFXManager.Get.CreateVFX(m_pConfig.VFXContext_HotelBuilt, m_pGameObject_Content.transform, pSprite.GetPositionXY());
        pSprite.SafeSetSprite(CardSpecManager.Get.GetObjectTinyIconsFromObjectID(strHotelID)[0]);
      }

      // Wait, then fade out and close.
      yield return new WaitForSeconds(m_pConfig.Delay_AfterPostSwitch);

      while (TutorialManager.Get.ShouldStopHouseHotelProgressionDisplayClosing())
      {
        yield return CoroutineCaches.NextFrame;
      }

      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_Close(), string.Empty));
    }

    private IEnumerator Handle_Close()
    {
      // Set before the fade so SwitchToPostState and ForceClose ignore calls made while the panel
      // is fading out.
      m_bClosing = true;
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_ChangeAlpha(1.0f, 0.0f, 0.5f), string.Empty));
      DestroyDisplay();
    }

    private IEnumerator Handle_ChangeAlpha(float fStartAlpha, float fEndAlpha, float fTime)
    {
      // Advances a 0-to-1 progressor by each frame's delta time and sets the interpolated alpha
      // every frame. The do/while runs at least one step. For example, 0.25 seconds into a
      // 0.5-second fade, the progress is 0.5.
      Progressor_0to1 pProg = new Progressor_0to1(fTime);

      do
      {
        pProg.Update(RALREVANEngine.Get.DeltaTime);
        float fAlpha = RALREVAN.Util.Math.GetInterpolatedValue(fStartAlpha, fEndAlpha, pProg.Progress, true);
        SetAlpha(fAlpha);

        yield return CoroutineCaches.NextFrame;

      } while (!pProg.Finished);
    }

    private void      SetAlpha(float fAlpha)
    {
      // The background and texts are null-checked because the title is never created for an empty
      // progression, and all of them are null after DestroyDisplay.
      if (m_pSprite_Background != null)                             { m_pSprite_Background.SetAlpha(fAlpha); }
      foreach (tk2dSprite s in m_lst_pSprite_ProgressionIcons)      { s.SetAlpha(fAlpha); }
      foreach (tk2dSprite s in m_lst_pSprite_Checkmarks)            { s.SetAlpha(fAlpha); }
      foreach (tk2dSprite s in m_lst_pSprite_BuildingIcons)         { s.SetAlpha(fAlpha); }
      foreach (tk2dSprite s in m_lst_pSprite_BuildingLocks)         { s.SetAlpha(fAlpha); }
      if (m_pText_Title != null)                              { m_pText_Title.SetAlpha(fAlpha); }
      if (m_pText_Description != null)                        { m_pText_Description.SetAlpha(fAlpha); }
    }

    /// <summary>
    /// Uses the first card ID of the house and of the hotel for inventory and placed counts.
    /// Constructed buildings are counted from world objects with each ID.
    /// </summary>
    private CardData    GetCardData(string strProgressionID, bool bPreState, string strHotelID)
    {
      CardData cd                         = new CardData();

      // House.
      cd.HouseID                          = HouseHotelProgressionManager.Get.GetHouseIDForProgressionID(strProgressionID);
      string strCardID                    = CardSpecManager.Get.GetCardIDsFromObjectID(cd.HouseID)[0];
      CardSpec pCS                        = CardSpecManager.Get.GetCardSpec(strCardID);
      cd.NumHouseCardsInInventory         = CardInventory.Get.GetNumCardsInInventory(pCS);
      cd.NumHouseCardsPlaced              = CardInventory.Get.GetNumCardsPlaced(pCS);

      cd.NumHousesFullyBuilt              = 0;

      // Check if we've fully built any houses.
      foreach (RALREVAN.WB.WorldObject o in WorldObjectOrganizer.Get.GetWorldObjectsWithID(cd.HouseID))
      {
        RALREVAN.WB.BuildingObject pBObj           = o as RALREVAN.WB.BuildingObject;
        if (pBObj.IsConstructed())
        {
          cd.NumHousesFullyBuilt++;
        }
      }

      // Hotel.
      strCardID                           = CardSpecManager.Get.GetCardIDsFromObjectID(strHotelID)[0];
      pCS                                 = CardSpecManager.Get.GetCardSpec(strCardID);
      cd.NumHotelCardsInInventory         = CardInventory.Get.GetNumCardsInInventory(pCS);
      cd.NumHotelCardsPlaced              = CardInventory.Get.GetNumCardsPlaced(pCS);

      cd.NumHotelsFullyBuilt              = 0;
      // Check to see if we've built a hotel.
      foreach (RALREVAN.WB.WorldObject o in WorldObjectOrganizer.Get.GetWorldObjectsWithID(strHotelID))
      {
        RALREVAN.WB.BuildingObject pBObj           = o as RALREVAN.WB.BuildingObject;
        if (pBObj.IsConstructed())
        {
          cd.NumHotelsFullyBuilt++;
        }
      }

      // Make any adjustments necessary for the pre state.
      if (bPreState)
      {
        // House fully built.
        if (m_eContext == Context.HouseFullyBuilt)
        {
          // A new house has been built.
          cd.NumHousesFullyBuilt          = Math.Max(0, cd.NumHousesFullyBuilt - 1);

          // A new House card has been unlocked.
          cd.NumHouseCardsInInventory     = Math.Max(0, cd.NumHouseCardsInInventory - 1);

          // A new Hotel card has been unlocked.
          cd.NumHotelCardsInInventory     = Math.Max(0, cd.NumHotelCardsInInventory - 1);
        }
        // A hotel has been fully built.
        else if (m_eContext == Context.HotelFullyBuilt)
        {
          // A pre-state for HotelFullyBuilt removes only the newly constructed hotel from the
          // count, clamped at 0.
          cd.NumHotelsFullyBuilt          = Math.Max(0, cd.NumHotelsFullyBuilt - 1);
        }
      }

      // The set size is always read for this display's own progression ID, not for the
      // strProgressionID argument.
      cd.NumHousesPerSet                  = HouseHotelProgressionManager.Get.GetNumHousesPerSet(m_strProgressionID);

      return cd;
    }
  }
}
