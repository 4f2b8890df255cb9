/*
 * Shows manually stored buildings as cards in a horizontal scroller and lets the player tap a card
 * to preview it. The player can also drag a card upward past the menu to put the building back
 * into the world, or pay to raise storage capacity. Create rebuilds everything and starts a
 * slide-in coroutine. Close starts a slide-out coroutine, which sets a flag so that the next
 * Update runs Destroy. Coroutines are wrapped by TrackCoroutine so Destroy can stop them.
 * m_iScrollIndex (-1 when nothing is dragged) is shared by the drag callbacks, the card preview
 * and the close animation.
 */
using RALREVAN;
using RALREVAN.TK2D;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WB = RALREVAN.WB;
using WB2 = RALREVAN.WB2D;
using TK2D = RALREVAN.TK2D;
using Util = RALREVAN.Util;

namespace Game
{
  public class Menu_BuildingStorage : Menu_Base
  {
    #region Nested types
    /// <summary>
    /// Given to CreateScrollableMenu by type, so the scroller resolves its sprite depths through
    /// this mapping instead of the base one.
    /// </summary>
    public class ScrollableMenu_BuildingStorage : ScrollableMenu
    {
      /// <summary>
      /// Entries get depths 2 to 25, between mask start at 1 and mask end at 27. COUNT is LAST plus
      /// one, which is 28.
      /// </summary>
      public enum LocalSpriteDepth
      {
        Scroller_Border = 0,
        Scroller_Mask_Start = 1,
        Entry_MinDepth = 2,
        Entry_MaxDepth = 25,
        Scroller_Background = 26,
        Scroller_Mask_End = 27,

        COUNT = 28,
        LAST = Scroller_Mask_End,
      }

      public override int ResolveLocalSpriteDepth(ScrollableMenu.LocalSpriteDepth eLocalSpriteDepth)
      {
        switch (eLocalSpriteDepth)
        {
          case ScrollableMenu.LocalSpriteDepth.Scroller_Border: return (int)LocalSpriteDepth.Scroller_Border;
          case ScrollableMenu.LocalSpriteDepth.Scroller_Mask_Start: return (int)LocalSpriteDepth.Scroller_Mask_Start;
          case ScrollableMenu.LocalSpriteDepth.Entry_MinDepth: return (int)LocalSpriteDepth.Entry_MinDepth;
          case ScrollableMenu.LocalSpriteDepth.Entry_MaxDepth: return (int)LocalSpriteDepth.Entry_MaxDepth;
          case ScrollableMenu.LocalSpriteDepth.Scroller_Background: return (int)LocalSpriteDepth.Scroller_Background;
          case ScrollableMenu.LocalSpriteDepth.Scroller_Mask_End: return (int)LocalSpriteDepth.Scroller_Mask_End;

          // Unmapped depths fall back to 0, the same value as Scroller_Border.
          default: return 0;
        }
      }
    }

    /// <summary>
    /// Worked values: ResourceCost 0–3, Text 4, Text_Outline 5, ButtonDecal 6, Button 7,
    /// Scroller_Min 8, Scroller_Max 35, EndBar 36, Rectangle_Front/Mid/Back 37/38/39, Background
    /// 40, COUNT 41.
    /// </summary>
    public enum LocalSpriteDepth
    {
      // From lowest to highest, in this exact order.
      UNSPECIFIED = -1,

      ResourceCost_Min = 0,
      /// <summary>
      /// Four slots (0 to 3) are reserved. UIResourceCostList receives ResourceCost_Min as its base
      /// depth.
      /// </summary>
      ResourceCost_Max = ResourceCost_Min + 3,

      // Text needs to have higher depth than ResourceCost because otherwise the vector
      // text sometimes ends up below the resource icons.
      Text = ResourceCost_Max + 1,
      Text_Outline = Text + 1,

      ButtonDecal = Text_Outline + 1,
      Button = ButtonDecal + 1,

      Scroller_Min = Button + 1,
      /// <summary>
      /// The whole nested scroller depth range is reserved here: 8 + (27 − 0) = 35. Entries inside
      /// the scroller therefore sit above buttons and below the end bar.
      /// </summary>
      Scroller_Max = Scroller_Min + (ScrollableMenu_BuildingStorage.LocalSpriteDepth.LAST - ScrollableMenu_BuildingStorage.LocalSpriteDepth.Scroller_Border),

      EndBar = Scroller_Max + 1,

      Rectangle_Front = EndBar + 1,
      Rectangle_Mid = Rectangle_Front + 1,
      Rectangle_Back = Rectangle_Mid + 1,

      Background = Rectangle_Back + 1,

      COUNT = Background + 1,
      LAST = Background,
    }
    #endregion

    #region Variables
    /// <summary>
    /// Blocks other input while a card preview is shown and reports the touch that dismisses it.
    /// </summary>
    TouchBlocker m_pTouchBlocker = new TouchBlocker();
    UIResourceCostList m_pResourceCostDisplay_Cost;
    /// <summary>
    /// Index of the entry being dragged, or -1 when no drag is in progress. It is set by the first
    /// user-controlled scroll callback and cleared on release, after a preview, or when closing.
    /// </summary>
    int m_iScrollIndex = -1;
    Button m_pButton_IncreaseStorage;
    View_Card m_pCardView;
    /// <summary>
    /// m_bOpening and m_bClosing make Close ignore calls while either slide animation is running.
    /// </summary>
    bool m_bOpening;
    bool m_bClosing;
    /// <summary>
    /// Set at the end of CloseImpl. Update consumes it and calls Destroy.
    /// </summary>
    bool m_bDestroy;
    int m_iNumEntries;
    /// <summary>
    /// Resting Y of an entry, read from the first entry when the scroller is built. Dragged or
    /// previewed entries are snapped back to it.
    /// </summary>
    float m_fDefaultCardPositionY;
    JSON_Menus_Game.JSON_BuildingStorage m_pConfig;
    #endregion

    #region Constructor
    public Menu_BuildingStorage()
      : base()
    {
      // Each construction overwrites the shared slot, so Get returns the newest instance.
      s_instance = this;
    }

    public static Menu_BuildingStorage Get
    {
      get { return s_instance; }
    }

    ~Menu_BuildingStorage()
    {
      // Clears the shared slot only when the collected instance is still the shared one, so a
      // newer instance keeps it.
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    static Menu_BuildingStorage s_instance = null;
    #endregion

    #region Public methods
    /// <summary>
    /// Destroy runs first so that calling Create again tears down the previous menu, coroutines and
    /// cost display. m_pConfig must be assigned before RefreshStorageIncreaseDisplay reads it. The
    /// scroller must exist before OpenImpl looks it up by name.
    /// </summary>
    public void Create()
    {
      Destroy();

      m_pConfig = JSONData.Get.Menus_Game.BuildingStorage;

      Create("Menu_Storage", 3160, 3201, m_pConfig.MenuConfig);

      RefreshStorageIncreaseDisplay();

      CreateScrollableMenu();

      RALREVANEngine.Get.StartCoroutine(TrackCoroutine(OpenImpl()));
    }

    public override void Destroy()
    {
      // Stopping tracked coroutines first keeps slide and preview animations from touching objects
      // that are destroyed below. Resetting both flags lets Close work again after a later Create.
      StopAllTrackedCoroutines();
      m_bOpening = false;
      m_bClosing = false;

      // Releases the block in case a card preview was interrupted while it held touch.
      m_pTouchBlocker.UnblockTouch();
      RALREVANEngine.SafeDestroy<UIResourceCostList>(ref m_pResourceCostDisplay_Cost);
      RALREVANEngine.SafeDestroy<View_Card>(ref m_pCardView);

      base.Destroy();
    }

    /// <summary>
    /// Unlisted base depths resolve to 0, the ResourceCost_Min slot.
    /// </summary>
    public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
    {
      switch (eLocalSpriteDepth)
      {
        case Menu_Base.LocalSpriteDepth.Scroller_Min: return (int)LocalSpriteDepth.Scroller_Min;
        case Menu_Base.LocalSpriteDepth.Scroller_Max: return (int)LocalSpriteDepth.Scroller_Max;
        case Menu_Base.LocalSpriteDepth.ButtonDecal: return (int)LocalSpriteDepth.ButtonDecal;
        case Menu_Base.LocalSpriteDepth.Button: return (int)LocalSpriteDepth.Button;
        case Menu_Base.LocalSpriteDepth.Text: return (int)LocalSpriteDepth.Text;
        case Menu_Base.LocalSpriteDepth.Text_Outline: return (int)LocalSpriteDepth.Text_Outline;
        case Menu_Base.LocalSpriteDepth.Rectangle_Front: return (int)LocalSpriteDepth.Rectangle_Front;
        case Menu_Base.LocalSpriteDepth.Rectangle_Mid: return (int)LocalSpriteDepth.Rectangle_Mid;
        case Menu_Base.LocalSpriteDepth.Rectangle_Back: return (int)LocalSpriteDepth.Rectangle_Back;
        case Menu_Base.LocalSpriteDepth.Background: return (int)LocalSpriteDepth.Background;

        default: return 0;
      }
    }

    public override bool ShouldCloseWhenWorldClicked()
    {
      // The menu stays open on world clicks only while the place-object tool is active and the
      // world editor is hidden. In every other case a world click closes it.
      bool bInToolAndGridNotShowing = ToolManager.Get.IsToolActive<Tool_PlaceObject>() && !Menu_WorldEditor.Get.Showing;
      return !bInToolAndGridNotShowing;
    }

    public override void Close()
    {
      // Does nothing while a slide is in progress or when the menu is hidden. The teardown itself
      // happens later, through m_bDestroy.
      if (!m_bOpening && !m_bClosing && Showing)
      {
        RALREVANEngine.Get.StartCoroutine(TrackCoroutine(CloseImpl()));
      }
    }

    override public void Update(float fDeltaTime)
    {
      base.Update(fDeltaTime);

      // Destroy stops all tracked coroutines, including CloseImpl, so the close coroutine only
      // raises this flag and the teardown runs here on the next update. The flag is cleared before
      // Destroy runs.
      if (m_bDestroy)
      {
        m_bDestroy = false;
        Destroy();
      }
    }

    /// <summary>
    /// Passing false skips the slide-out coroutine and closes immediately through the base class.
    /// </summary>
    public void BeginAnimationClose(bool bCloseAnimation = true)
    {
      if (bCloseAnimation) Close();
      else base.Close();
    }
    #endregion

    #region Private helper methods
    private void RefreshStorageIncreaseDisplay()
    {
      // Replaces "<VALUE>" in the localized capacity text with the current maximum capacity.
      SetText("Text_CurrentCapacity", m_pConfig.TextConfig_CurrentCapacity, m_pConfig.TextKey_CurrentCapacity.LocalizeKey().Replace("<VALUE>", WB.BuildingStorageManager.Get.CurrentMaxCapacity.ToString()));
      // The cost list is rebuilt on every refresh, so the cost shown follows the current increase
      // cost.
      RALREVANEngine.SafeDestroy(ref m_pResourceCostDisplay_Cost);

      // When storage can no longer grow, the button and its label are removed and no cost list is
      // created.
      if (!WB.BuildingStorageManager.Get.CanIncreaseStorage())
      {
        DestroyButton("Button_IncreaseStorage");
        ClearText("Text_IncreaseStorage");
      }
      else
      {
        // The button is created only once. Later refreshes keep the existing button and rebuild
        // only the cost display.
        if (m_pButton_IncreaseStorage == null)
        {
          m_pButton_IncreaseStorage = CreateButton("Button_IncreaseStorage", m_pConfig.ButtonConfig_IncreaseStorage, OnClick_IncreaseStorage);
          SetText("Text_IncreaseStorage", m_pConfig.TextConfig_IncreaseStorage, m_pConfig.TextKey_IncreaseStorage.LocalizeKey(), null);
          GetButton("Button_IncreaseStorage").RegisterAnimation("Default", GetText("Text_IncreaseStorage").transform, false);
        }

        m_pResourceCostDisplay_Cost = new UIResourceCostList(WB.BuildingStorageManager.Get.GetIncreaseStorageCost(), m_pConfig.ResourceGrid_Cost, (int)LocalSpriteDepth.ResourceCost_Min, "Building Storage Increase Cost", PositionParent.transform);
      }
    }

    private void CreateScrollableMenu()
    {
      JSON_Menus_Game.JSON_BuildingStorage pConfig = JSONData.Get.Menus_Game.BuildingStorage;
      const string kstrName = "BuildingStorage";
      // Removes any scroller with the same name first, so rebuilding never leaves two.
      DestroyScrollableMenu(kstrName);

      TK2D.ScrollableMenu pScrollableMenu = CreateScrollableMenu(kstrName,
        pConfig.ScrollableMenuConfig,
        OnClick_Entry,
        OnClick_Scroll,
        OnClick_ScrollUp,
        null, null, null,
        typeof(ScrollableMenu_BuildingStorage));

      pScrollableMenu.HideBorder();

      // Create the entries
      {
        m_iNumEntries = WB.BuildingStorageManager.Get.ManuallyStoredBuildingData.Count;
        // With content clipping, CreateEntry is called back with an index from 0 to m_iNumEntries
        // − 1. The count is cached here from the stored-building list.
        pScrollableMenu.EnableContentClipping(CreateEntry, m_iNumEntries);

        // With no entries, the default Y is not updated and keeps its previous value.
        if (m_iNumEntries > 0)
          m_fDefaultCardPositionY = GetScrollableMenu("BuildingStorage").Entries[0].ParentTransform.GetPositionY();
      }
    }

    private void OnClick_Entry(int iIndex)
    {
      RALREVANEngine.Get.StartCoroutine(TrackCoroutine(PresentCard(iIndex)));
    }

    /// <summary>
    /// The preview runs in this order. Block touch, build a card view, hide the tapped entry and
    /// animate the card out from its slot. Wait for any touch, then animate the card back and
    /// destroy it. Finally restore the entry and input, and unblock touch.
    /// </summary>
    IEnumerator PresentCard(int iIndex)
    {
      m_pTouchBlocker.BlockTouch();

      WB.BuildingStorageData pStoredBuildingData = WB.BuildingStorageManager.Get.ManuallyStoredBuildingData[iIndex];
      List<string> lst_pCardSpecIDs = CardSpecManager.Get.GetCardIDsFromObjectID(pStoredBuildingData.UniqueWorldObjectID);
      // Only the first card ID returned for the building's object ID is used.
      CardSpec pCardSpec = CardSpecManager.Get.GetCardSpec(lst_pCardSpecIDs[0]);
      View_Card pCardView = View_Card.CreateCard(pCardSpec, pStoredBuildingData);
      m_pCardView = pCardView;

      TK2D.ScrollableMenu pScrollableMenu = GetScrollableMenu("BuildingStorage");

      Vector2 vBackgroundPosition = MenuConfig.Pos_Background.V2;
      // Card Y is the background Y plus the scroller border Y. X is the entry's X minus the
      // current scroll offset, so the card starts where the entry appears on screen.
      float fCardY = vBackgroundPosition.y + pScrollableMenu.ScrollableMenuConfig.Pos_ScrollerBorder.V2.y;
      Vector2 vCardPos = new Vector2(pScrollableMenu.Entries[iIndex].RootTransform.GetPositionX() - pScrollableMenu.GetScrollOffset(), fCardY);
      float fOffset = pScrollableMenu.GetOrthogonalRelativeDragOffset();
      // The current drag offset is added so the card starts level with the possibly displaced
      // entry. It is stored in fOffset so the return target can remove it again.
      vCardPos.y += pScrollableMenu.GetOrthogonalRelativeDragOffset();

      pScrollableMenu.DisableInput();
      pScrollableMenu.Entries[iIndex].Hide();

      pCardView.Show();
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pCardView.MoveCardFromInventory(vCardPos)));

      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(m_pTouchBlocker.WaitForTouch()));

      Vector2 vTouchLocation = m_pTouchBlocker.TouchDownLocation;
      // Example: with an offset of 12, the card leaves from base Y + 12 and returns to base Y.
      // This matches the entry being reset to m_fDefaultCardPositionY below.
      vCardPos.y -= fOffset;

      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pCardView.MoveCardToInventoryAndDestroy(vCardPos)));

      m_pCardView = null;
      // The preview ends any drag state, so the next drag starts fresh.
      m_iScrollIndex = -1;

      pScrollableMenu.Entries[iIndex].ParentTransform.SetPositionY(m_fDefaultCardPositionY);
      pScrollableMenu.Entries[iIndex].Show();
      pScrollableMenu.EnableInput();

      m_pTouchBlocker.UnblockTouch();

      int iNewTouchIndex = pScrollableMenu.GetEntryIndexFromScreenPosition(vTouchLocation, true);

      // If the touch that dismissed this preview landed on a different entry, that entry's preview
      // starts straight away. Touching the same entry or empty space just closes the preview.
      if ((iNewTouchIndex != -1) && (iIndex != iNewTouchIndex))
      {
        OnClick_Entry(iNewTouchIndex);
      }
    }

    /// <summary>
    /// Slides the menu down from one background height above its rest position. The world editor's
    /// storage button moves by the same vertical amount, starting from the HUD card-inventory
    /// button. Scroller input stays disabled until the slide ends.
    /// </summary>
    IEnumerator OpenImpl()
    {
      m_bOpening = true;
      GetScrollableMenu("BuildingStorage").DisableInput();

      Vector2 vStartPos = new Vector2(PositionParent.transform.GetPositionX(), PositionParent.transform.GetPositionY() + MenuConfig.Size_Background.V2.y);
      Vector2 vEndPos = new Vector2(PositionParent.transform.GetPositionX(), PositionParent.transform.GetPositionY());

      Vector2 vStartButtonPos = HUD.Get.Button_CardInventory.GetPositionXY();
      Vector2 vEndButtonPos = vStartButtonPos;
      // The button travels the same delta as the menu, which is minus the background height. For
      // example, with a height of 300 the button ends 300 below the HUD button.
      vEndButtonPos.y += vEndPos.y - vStartPos.y;


      Progressor_0to1 pProg = new Progressor_0to1(JSONData.Get.Menus_Game.Vault.CardInventoryMovementTime);

      // The do-while applies at least one update and position, even when the movement time is
      // already finished after the first step.
      do
      {
        pProg.Update(RALREVANEngine.Get.DeltaTime);
        float fProgress = Util.Math.MapToSinusoid(pProg.Progress, JSONData.Get.Menus_Game.Vault.CardInventoryMovementExponent);

        Vector2 vCurrentPos = Vector2.Lerp(vStartPos, vEndPos, fProgress);
        PositionParent.transform.SetPositionXY(vCurrentPos);
        Menu_WorldEditor.Get.SetBuildingStoragePos(Vector2.Lerp(vStartButtonPos, vEndButtonPos, fProgress));
        yield return CoroutineCaches.NextFrame;
      }
      while (!pProg.Finished);


      m_bOpening = false;
      GetScrollableMenu("BuildingStorage").EnableInput();
    }

    /// <summary>
    /// Reverses OpenImpl: snaps any dragged entry back, then slides the menu up by one background
    /// height using a fixed exponent of 1.0.
    /// </summary>
    IEnumerator CloseImpl()
    {
      // Prepare members
      m_bClosing = true;
      GetScrollableMenu("BuildingStorage").DisableInput();

      if (m_iScrollIndex != -1)
      {
        MenuEntry_Base pEntry = GetScrollableMenu("BuildingStorage").Entries[m_iScrollIndex];
        pEntry.ParentTransform.SetPositionY(m_fDefaultCardPositionY);
        m_iScrollIndex = -1;
      }

      Vector2 vStartPos = new Vector2(PositionParent.transform.GetPositionX(), PositionParent.transform.GetPositionY());
      Vector2 vEndPos = new Vector2(PositionParent.transform.GetPositionX(), PositionParent.transform.GetPositionY() + MenuConfig.Size_Background.V2.y);

      Vector2 vStartButtonPos = Vector2.zero;
      Vector2 vEndButtonPos = Vector2.zero;
      // The button start and end stay zero and the button is not moved when the world editor is
      // hidden. The check is repeated each frame in case the editor hides during the slide.
      if (Menu_WorldEditor.Get.Showing)
      {
        vStartButtonPos = Menu_WorldEditor.Get.BuildingStorageButton.GetPositionXY();
        vEndButtonPos = HUD.Get.Button_CardInventory.GetPositionXY();
      }

      // Move
      {
        Progressor_0to1 pProg = new Progressor_0to1(JSONData.Get.Menus_Game.Vault.CardInventoryMovementTime);

        do
        {
          pProg.Update(RALREVANEngine.Get.DeltaTime);
          float fProgress = Util.Math.MapToSinusoid(pProg.Progress, 1.0f);

          Vector2 vCurrentPos = Vector2.Lerp(vStartPos, vEndPos, fProgress);
          {
            PositionParent.transform.SetPositionXY(vCurrentPos);
            if (Menu_WorldEditor.Get.Showing)
              Menu_WorldEditor.Get.SetBuildingStoragePos(Vector2.Lerp(vStartButtonPos, vEndButtonPos, fProgress));
          }
          yield return CoroutineCaches.NextFrame;
        }
        while (!pProg.Finished);
      }

      GetScrollableMenu("BuildingStorage").EnableInput();
      m_bClosing = false;
      // Destroy would stop this coroutine, so teardown is requested here and done from Update.
      m_bDestroy = true;
    }

    private void OnClick_Scroll(int iIndex, bool bUserControlled)
    {
      TK2D.ScrollableMenu pScrollableMenu = GetScrollableMenu("BuildingStorage");

      if (bUserControlled)
      {
        // The first user-controlled callback of a drag fixes which entry is dragged. Later
        // callbacks reuse m_iScrollIndex.
        if (m_iScrollIndex == -1)
          SetIndex(iIndex);

        float dY = pScrollableMenu.GetOrthogonalRelativeDragOffset();
        MenuEntry_Base pEntry = pScrollableMenu.Entries[m_iScrollIndex];
        // The dragged entry follows the drag vertically, relative to the resting Y.
        pEntry.ParentTransform.SetPositionY(m_fDefaultCardPositionY + dY);

        Vector2 vScreenPosition = pScrollableMenu.GetTouchScreenPosition();
        // When the touch's Y passes the Y of this menu's GetWorldPosition(), the card is used to
        // restore the building. Programmatic scrolling never reaches this.
        if (vScreenPosition.y > GetWorldPosition().y)
        {
          WB.BuildingStorageData pBuildingData = WB.BuildingStorageManager.Get.ManuallyStoredBuildingData[iIndex];
          UseCard(pEntry, pBuildingData, vScreenPosition);
        }
      }
    }

    private void OnClick_ScrollUp(int iIndex)
    {
      TK2D.ScrollableMenu pScrollableMenu = GetScrollableMenu("BuildingStorage");

      // On release, a dragged entry returns to its resting Y and the drag index is cleared.
      // Without a drag, nothing happens.
      if (m_iScrollIndex != -1)
      {
        MenuEntry_Base pEntry = pScrollableMenu.Entries[m_iScrollIndex];
        pEntry.ParentTransform.SetPositionY(m_fDefaultCardPositionY);

        SetIndex(-1);
      }
    }

    /// <summary>
    /// Clipping callback that builds the card entry for one stored building, using the first card
    /// spec found for its object ID.
    /// </summary>
    private void CreateEntry(TK2D.ScrollableMenu pScrollableMenu, int iEntryIndex)
    {
      // Get building data
      WB.BuildingStorageData pBuildingData = WB.BuildingStorageManager.Get.ManuallyStoredBuildingData[iEntryIndex];
      List<string> lst_pCardSpecIDs = CardSpecManager.Get.GetCardIDsFromObjectID(pBuildingData.UniqueWorldObjectID);
      CardSpec pCardSpec = CardSpecManager.Get.GetCardSpec(lst_pCardSpecIDs[0]);

      // Create the card entry
      MenuEntry_BuildingStorageCard pCardEntry = new MenuEntry_BuildingStorageCard(pScrollableMenu, pCardSpec, pBuildingData);
      pScrollableMenu.AddEntry(pCardEntry);
    }

    void UseCard(MenuEntry_Base pEntry, WB.BuildingStorageData pBuildingData, Vector2? vTouchPos = null)
    {
      // Disabled entries and calls without a touch position do nothing.
      if (!pEntry.Enabled)
        return;

      if (vTouchPos.HasValue)
      {
        // Get grid location
        WB.BuildingSpec pBuilding = WB2.WorldObjectSpecManager.Get.GetBuildingSpec(pBuildingData.UniqueWorldObjectID);
        Vector2i vObjectSizeHalf = new Vector2i(pBuilding.DefaultArtSpec.Size / 2.0f);
        // Subtracts half the building's default art size from the touched grid square, so the
        // building is centred under the finger.
        Vector2i vStartingSquare = WorldView.Get.GetGridLocationFromScreenPosition(vTouchPos.Value) - vObjectSizeHalf;

        // Restore building
        int iIndex = m_iScrollIndex;
        // Restores the building from manual storage at the dragged index. Active tools are
        // switched off before the restore tool is configured and activated with that building,
        // grid square and index.
        WB.BuildingObject pBuilding_Restored = WB.BuildingStorageManager.Get.CreateBuildingFromManualStorage(iIndex);
        ToolManager.Get.DeactivateActiveTools();
        ToolManager.Get.GetTool<WB2.Tool_RestoreBuilding>().Configure(pBuilding_Restored, vStartingSquare, iIndex, false);
        ToolManager.Get.ActivateTool<WB2.Tool_RestoreBuilding>();

        // Simulate touches
        WB2.WorldInput.Get.SimulateTouchDown(vTouchPos.Value, GetScrollableMenu("BuildingStorage").GetTouchFingerID());

        Close();
      }
    }

    void SetIndex(int iIndex)
    {
      m_iScrollIndex = iIndex;
    }

    void OnClick_IncreaseStorage(tk2dUIItem pItem)
    {
      RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_AttemptIncreaseStorage()));
    }

    IEnumerator Handle_AttemptIncreaseStorage()
    {
      ResourceCollection pCost = WB.BuildingStorageManager.Get.GetIncreaseStorageCost();

      WB.ResourceTransactionManager.ResourceTransactionResult pResult = new WB.ResourceTransactionManager.ResourceTransactionResult();

      // The following method handles everything for us - transaction attempt with alert, tutorial updates, etc.
      yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ResourceTransactionManager.Get.AttemptResourceTransactionOrOfferAlternateTransaction(pCost, "Default", pResult, "Building Storage Capacity", false)));

      if (pResult.State == WB.ResourceTransactionManager.TransactionResults.Success)
      {
        // The doober starts at the increase button's position, offset by the menu parent's local
        // position.
        Vector2 vPosition = PositionParent.transform.GetLocalPositionXY() + m_pButton_IncreaseStorage.GetPositionXY();
        DooberTransactionManager.DooberTransactionCreationSpec pDooberCreationSpec = new DooberTransactionManager.DooberTransactionCreationSpec(pCost, vPosition, 0.3f, null, null, "Purchase_BuildingStorage", DooberTransaction.DooberPositionType.Screen);

        WB.DooberTransactionManager.Get.CreateDooberTransaction(pDooberCreationSpec, null, null, null, null);

        // Capacity is raised after the doober is created. The refresh then shows the new capacity,
        // and it either rebuilds the cost for the next increase or removes the button when no
        // further increase is possible.
        WB.BuildingStorageManager.Get.IncreaseStorage();
        RefreshStorageIncreaseDisplay();
      }
    }
    #endregion
  } // class Menu_BuildingStorage
} // namespace Game
