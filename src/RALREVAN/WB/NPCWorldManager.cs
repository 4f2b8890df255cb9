/*
 * Tracks an NPC town's player-market sales, whether the town is liked and how often it was
 * visited, keeping one PersistentData for the home world and one for a foreign world.
 * GetPersistentData picks between them from GameLogic's world state, though most callers pass true
 * and so always touch the home copy. Update waits until InitializeForWorld clears the waiting
 * flag, then calls RefreshSales once the current day reaches the stored refresh day; RefreshSales
 * rebuilds the sale list and sets the next refresh day. Changes request a save in the
 * foreign-world misc context, and the restore-code methods turn the home copy into a protobuf byte
 * string and back.
 */
using Google.Protobuf;
using System;
using System.Collections.Generic;

namespace RALREVAN.WB
{
  public class NPCWorldManager : GameComponent
  {
    /// <summary>
    /// Sale slots and counters for one world; a null entry in the sale list is an emptied slot,
    /// kept in place rather than removed so later entries keep their indices.
    /// </summary>
    private class PersistentData
    {
      public List<PlayerMarketSaleInfo> m_lst_pSaleInfos = new List<PlayerMarketSaleInfo>();
      public int m_iNumAvailableSales;
      /// <summary>
      /// -1 means no refresh is scheduled, and Update skips the day check until RefreshSales stores
      /// a real day index.
      /// </summary>
      public int m_iDayIndexToRefreshSales = -1;
      public bool m_bLikedTown;
      public int m_iNumTimesVisited;

      /// <summary>
      /// Copies each slot into a protobuf entry in list order; a null slot becomes an entry with
      /// IsEmpty set, so ReadData can put a null back at the same position.
      /// </summary>
      public PersistentData_WorldBuilderData WriteData(int iMode)
      {
        PersistentData_WorldBuilderData personalData = new PersistentData_WorldBuilderData();

        for (int index = 0; index < m_lst_pSaleInfos.Count; index++)
        {
          PlayerMarketSaleInfo pInfo = m_lst_pSaleInfos[index];

          PlayerMarketSaleInfo_WorldBuilderData pSaleInfoData = new PlayerMarketSaleInfo_WorldBuilderData();

          if (pInfo == null)
          {
            pSaleInfoData.IsEmpty = true;
          }
          else
          {
            pSaleInfoData.IsEmpty = false;
            pSaleInfoData.MarketID = pInfo.MarketID;
            pSaleInfoData.Quantity = pInfo.Quantity;
            pSaleInfoData.Price = pInfo.Price;
            // SoldToName is written only when non-empty, so an unsold slot leaves the protobuf
            // field at its default.
            if (!string.IsNullOrEmpty(pInfo.SoldToName))
            {
              pSaleInfoData.SoldToName = pInfo.SoldToName;
            }
          }

          personalData.SaleInfo.Add(pSaleInfoData);
        }

        personalData.NumAvailableSales = m_iNumAvailableSales;
        personalData.DayIndexToRefreshSales = m_iDayIndexToRefreshSales;
        personalData.LikedTown = m_bLikedTown;
        personalData.NumTimesVisited = m_iNumTimesVisited;

        return personalData;
      }

      /// <summary>
      /// Appends to the current sale list instead of replacing it; the index lookup after Add finds
      /// the new entry only when the list started empty, as Shutdown leaves it.
      /// </summary>
      public void ReadData(int iMode, PersistentData_WorldBuilderData pData)
      {
        for (int index = 0; index < pData.SaleInfo.Count; index++)
        {
          PlayerMarketSaleInfo_WorldBuilderData pSaleInfoData = pData.SaleInfo[index];

          if (pSaleInfoData.IsEmpty)
          {
            m_lst_pSaleInfos.Add(null);
          }
          else
          {
            // Goes through the singleton's CreateSaleInfo, so world name and XP come from the
            // current JSON data rather than from the saved entry.
            PlayerMarketSaleInfo pNewInfo = Get.CreateSaleInfo(pSaleInfoData.MarketID, pSaleInfoData.Quantity, pSaleInfoData.Price);
            m_lst_pSaleInfos.Add(pNewInfo);
            m_lst_pSaleInfos[index].SoldToName = pSaleInfoData.SoldToName;
          }
        }

        m_iNumAvailableSales = pData.NumAvailableSales;
        m_iDayIndexToRefreshSales = pData.DayIndexToRefreshSales;
        m_bLikedTown = pData.LikedTown;
        m_iNumTimesVisited = pData.NumTimesVisited;
      }
    }

    /// <summary>
    /// Set by the most recent constructor; the finaliser clears it only if it still points at this
    /// instance.
    /// </summary>
    private static NPCWorldManager s_instance;
    private PersistentData m_pData_HomeWorld = new PersistentData();
    private PersistentData m_pData_ForeignWorld = new PersistentData();

    /// <summary>
    /// True until InitializeForWorld runs and again after Shutdown; Update does nothing while it is
    /// set.
    /// </summary>
    private bool m_bWaitingForInitialize = true;

    public NPCWorldManager()
    {
      s_instance = this;
    }

    public static NPCWorldManager Get
    {
      get { return s_instance; }
    }

    ~NPCWorldManager()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    /// <summary>
    /// Lean mode saves nothing for this manager. Only the home-world copy is serialised; the foreign
    /// copy is never written here.
    /// </summary>
    public void WriteToRestoreCode(IMessage pMessage, int iMode)
    {
      if (iMode == (int)RestoreCodeMode.Lean)
      {
        return;
      }

      MiscForeignWorldContextData pWorldMessage = pMessage as MiscForeignWorldContextData;

      NPCWorldManager_WorldBuilderData pData = new NPCWorldManager_WorldBuilderData();

      pData.HomeworldData = m_pData_HomeWorld.WriteData(iMode);

      // The home-world data is stored as serialised bytes inside a field of the misc foreign-world
      // message.
      pWorldMessage.NpcWorldManagerData = pData.ToByteString();
    }

    public void ReadFromRestoreCode(IMessage pMessage, int iMode)
    {
      if (iMode == (int)RestoreCodeMode.Lean)
      {
        return;
      }

      MiscForeignWorldContextData pWorldMessage = pMessage as MiscForeignWorldContextData;

      NPCWorldManager_WorldBuilderData pData = new NPCWorldManager_WorldBuilderData();

      pData.MergeFrom(pWorldMessage.NpcWorldManagerData);

      // Passing false loads into the foreign copy when the game is not in the home world, and into
      // the home copy otherwise.
      PersistentData pPersistentData = GetPersistentData(false);

      pPersistentData.ReadData(iMode, pData.HomeworldData);
    }

    public void InitializeForWorld(bool bNewGame)
    {
      // Sold sales are cleared and a save requested only inside the NPC world; elsewhere this call
      // just ends the wait so Update starts checking refresh days.
      if (GameLogic.Get.IsInNPCWorld())
      {
        PersistentData pPersistentData = GetPersistentData(true);

        // clean out sold sales
        for (int i = 0; i < pPersistentData.m_lst_pSaleInfos.Count; ++i)
        {
          PlayerMarketSaleInfo pInfo = pPersistentData.m_lst_pSaleInfos[i];
          if (pInfo != null && pInfo.Sold)
          {
            // A sold slot becomes null instead of being removed, so the other sales keep their
            // positions and the slot is saved as empty.
            pPersistentData.m_lst_pSaleInfos[i] = null;
          }
        }

        GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc_ForeignWorld);
      }

      m_bWaitingForInitialize = false;
    }

    /// <summary>
    /// Foreign sales are always cleared and home sales only when returning home; the wait flag is
    /// set again so Update stops refreshing until the next InitializeForWorld.
    /// </summary>
    public void Shutdown(bool bReturningToHomeWorld)
    {
      m_bWaitingForInitialize = true;

      m_pData_ForeignWorld.m_lst_pSaleInfos.Clear();

      if (bReturningToHomeWorld == true)
      {
        m_pData_HomeWorld.m_lst_pSaleInfos.Clear();
      }
    }

    public override void Update(float fDeltaTime)
    {
      base.Update(fDeltaTime);

      if (m_bWaitingForInitialize)
      {
        return;
      }

      PersistentData pData = GetPersistentData(true);

      if (pData.m_iDayIndexToRefreshSales != -1)
      {
        int iCurrentDayIndex = TimeManager.Get.GetCurrentDayIndex();

        // For example, with a refresh day of 12, sales are rebuilt on day 12 or any later day, and
        // RefreshSales then moves the refresh day on.
        if (iCurrentDayIndex >= pData.m_iDayIndexToRefreshSales)
        {
          RefreshSales();
        }
      }
    }

    public void Notify_SalePurchased()
    {
      PersistentData pData = GetPersistentData(true);

      --pData.m_iNumAvailableSales;

      GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc_ForeignWorld);
    }

    public int GetNumMarketItems()
    {
      return JSONData.Get.Tuning_WB.NPCWorld.NPCWorld_PlayerMarket.NumItemsForSale;
    }

    protected virtual bool ShouldUseForcedNPCItems()
    {
      return false;
    }

    protected virtual List<PlayerMarketSaleInfo> GetNPCForcedItems()
    {
      return null;
    }

    /// <summary>
    /// With forced items on, the forced list itself replaces the home sale list, and a save is
    /// requested on every call.
    /// </summary>
    public List<PlayerMarketSaleInfo> GetSaleInfos()
    {
      if (ShouldUseForcedNPCItems())
      {
        List<PlayerMarketSaleInfo> pForced = GetNPCForcedItems();
        GetPersistentData(true).m_lst_pSaleInfos = pForced;
        GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc_ForeignWorld);
        return pForced;
      }

      return GetPersistentData(true).m_lst_pSaleInfos;
    }

    public bool IsTownLiked()
    {
      return GetPersistentData(true).m_bLikedTown;
    }

    public void LikeTown()
    {
      PersistentData pData = GetPersistentData(true);
      pData.m_bLikedTown = true;
      GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc_ForeignWorld);
    }

    public void Visit()
    {
      PersistentData pData = GetPersistentData(true);

      ++pData.m_iNumTimesVisited;

      GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc_ForeignWorld);
    }

    /// <summary>
    /// The default of false reads the foreign copy whenever the game is outside the home world.
    /// </summary>
    public int GetNumTimesVisitedNPCWorld(bool bAlwaysHomeWorld = false)
    {
      return GetPersistentData(bAlwaysHomeWorld).m_iNumTimesVisited;
    }

    /// <summary>
    /// Sales are rebuilt only when the new level equals the storefront unlock level exactly, so the
    /// first sales appear at unlock rather than on a later refresh day.
    /// </summary>
    public void Notify_LevelUp(int iNewLevel)
    {
      if (iNewLevel == JSONData.Get.Tuning_WB.NPCWorld.LevelUnlocked_Storefront)
      {
        RefreshSales();
      }
    }

    /// <summary>
    /// Always rebuilds the home copy: it fills NumItemsForSale slots, each with a resource not yet
    /// chosen where possible, shuffles them if tuning asks for it and schedules the next refresh.
    /// </summary>
    private void RefreshSales()
    {
      PersistentData pData = GetPersistentData(true);

      JSON_Tuning_WB.JSON_NPCWorld.JSON_NPCWorld_PlayerMarket pMarket = JSONData.Get.Tuning_WB.NPCWorld.NPCWorld_PlayerMarket;

      pData.m_iNumAvailableSales = pMarket.NumItemsForSale;

      HashSet<string> set_strChosenResources = new HashSet<string>();

      // delete all previous sales
      pData.m_lst_pSaleInfos.Clear();

      for (int iSlot = 0; iSlot < pData.m_iNumAvailableSales; ++iSlot)
      {
        ResourceCollection pReceivers = GetNewItemForSlot(iSlot, set_strChosenResources);

        // The collection's single resource is resolved to its spec, whose MarketID and
        // DefaultMarketValue become the sale's id and price.
        ResourceSpec pSpec = ResourceSpecManager.Get.GetResourceSpec(pReceivers.GetOnlyResource());

        // Recording the code makes GetNewItemForSlot re-roll later slots that come up with the
        // same resource.
        set_strChosenResources.Add(pSpec.UniqueResourceCode);

        uint uiCount = (uint)pReceivers.GetResourceCount(pSpec.UniqueResourceCode);
        uint uiPrice = (uint)pSpec.DefaultMarketValue;
        uint uiMarketID = (uint)pSpec.MarketID;

        pData.m_lst_pSaleInfos.Add(CreateSaleInfo(uiMarketID, uiCount, uiPrice));
      }

      if (pMarket.RandomizeItemOrder)
      {
        pData.m_lst_pSaleInfos.Shuffle();
      }

      // For example, refreshing on day 5 stores 6, so Update refreshes again once the day index
      // reaches 6.
      pData.m_iDayIndexToRefreshSales = TimeManager.Get.GetCurrentDayIndex() + 1;

      GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc_ForeignWorld);
    }

    /// <summary>
    /// Rolls the daily-item collection for the slot up to DupCheckLimit times and stops at the
    /// first resource not already chosen; if every roll is a duplicate, the last roll is returned
    /// anyway, and with a limit of zero or less no roll is made and null is returned.
    /// </summary>
    private ResourceCollection GetNewItemForSlot(int iSlot, HashSet<string> set_strChosenResources)
    {
      JSON_Tuning_WB.JSON_NPCWorld.JSON_NPCWorld_PlayerMarket pMarket = JSONData.Get.Tuning_WB.NPCWorld.NPCWorld_PlayerMarket;

      ResourceCollection pRC = null;

      for (int i = 0; i < pMarket.DupCheckLimit; ++i)
      {
        Dictionary<string, object> set_pArgs = new Dictionary<string, object> { { "SLOT", iSlot } };

        pRC = EconomyManager.Get.GetResourceCollection("NPC_PlayerMarket_DailyItem", set_pArgs, false, false);

        string strResource = pRC.GetOnlyResource();

        if (set_strChosenResources.Contains(strResource) == false)
        {
          break;
        }
      }

      return pRC;
    }

    private PlayerMarketSaleInfo CreateSaleInfo(uint uiMarketID, uint uiQuantity, uint uiPrice)
    {
      return new PlayerMarketSaleInfo(uiMarketID, uiQuantity, uiPrice, JSONData.Get.NPCWorld_WB.TextKey_WorldName.LocalizeKey(), JSONData.Get.NPCWorld_WB.WorldXp);
    }

    /// <summary>
    /// Returns the foreign copy only when outside the home world and bAlwaysHomeWorld is false.
    /// </summary>
    private PersistentData GetPersistentData(bool bAlwaysHomeWorld = false)
    {
      return GameLogic.Get.IsInHomeWorld() == false && !bAlwaysHomeWorld ? m_pData_ForeignWorld : m_pData_HomeWorld;
    }
  }
}
