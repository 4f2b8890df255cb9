/*
 * Keeps the player market's storefront slots, the count of unlocked slots, the advertisement
 * cooldown and a copy of the random listings, and runs every sale request against the server. Each
 * Handle_ coroutine first changes the slot or applies resources under a confirmation context and
 * records a pending action for the slot. It then waits on the server, either confirms or undoes
 * the change, clears the pending action and calls the watcher set by WatchSaleInfos_Storefront.
 * Server broadcasts and the save restore write into the same slot list through SetSlot, which
 * grows the list and keeps the padding for unlockable slots in step. Outside the home world the
 * slot count is just the list length, and in an NPC world the storefront comes from
 * NPCWorldManager.
 */
namespace RALREVAN.WB
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Google.Protobuf;
    using Ralrevan.Gameserver.Worldbuilder.Proto;
    using UnityEngine;
    using static RALREVAN.ServerCommunication;

    /// <summary>
    /// The player market: the storefront slots of the current world as the server holds them, the
    /// slots the player has unlocked, the advertisement timer and the random listings. Each sale
    /// action changes the slot at once, applies its resources with a confirmation context and
    /// confirms or reverses them when the server answers.
    /// </summary>
    public class PlayerMarketManager : GameComponent
    {
        /// <summary>
        /// How an empty slot can be unlocked; NONE for a slot the player already owns.
        /// </summary>
        public enum PurchaseSlotType
        {
            NONE,
            /// <summary>
            /// Bought at the cost from GetCostToUnlockNextHCSlot; the number bought is what the
            /// save keeps.
            /// </summary>
            HCSlot,
            /// <summary>
            /// Opens when the friend count reaches the next entry of SocialStorefrontCosts; it is
            /// recounted rather than saved.
            /// </summary>
            SocialSlot
        }

        /// <summary>
        /// The request still waiting on the server for a slot.
        /// </summary>
        public enum PlayerMarketAction
        {
            NONE,
            CreateSale,
            PurchaseItem,
            CollectSale,
            CancelSale,
            PlaceAd
        }

        /// <summary>
        /// Set by the latest constructor. The finalizer clears it only while it still points at
        /// that instance, so collecting an older instance never clears a newer one.
        /// </summary>
        private static PlayerMarketManager s_instance;

        /// <summary>
        /// One entry per slot shown, null for an empty one; in the home world the locked slots
        /// that can be unlocked next follow the owned ones.
        /// </summary>
        private List<PlayerMarketSaleInfo> m_lst_pSaleInfos_Storefront = new List<PlayerMarketSaleInfo>();
        /// <summary>
        /// A copy of the listing cache, replaced as a whole by RequestSaleInfos_Listings.
        /// </summary>
        private List<PlayerMarketSaleInfo> m_lst_pSaleInfos_Listings = new List<PlayerMarketSaleInfo>();
        /// <summary>
        /// Maps a slot index to the request still in flight for it; a slot with no entry has none.
        /// Each Handle_ coroutine removes its entry once the server answers, whatever the outcome.
        /// </summary>
        private Dictionary<int, PlayerMarketAction> m_dct_iSlot_to_ePendingAction = new Dictionary<int, PlayerMarketAction>();

        /// <summary>
        /// Slots bought with hard currency; the save carries them as the storefront entries past
        /// the starting ones.
        /// </summary>
        private int m_iNumPurchasedHCSlots;
        /// <summary>
        /// Slots unlocked by friend count. They are never saved and are recomputed by
        /// UpdateSocialSlots.
        /// </summary>
        private int m_iNumSocialSlots;
        /// <summary>
        /// The moment from which a new advertisement may be placed; it is moved a cooldown ahead
        /// whenever an ad is placed.
        /// </summary>
        private int m_iMomentAdAvailable;
        /// <summary>
        /// Set once the storefront has been read from the server, or at once in offline mode or an
        /// NPC world; a failed read leaves it false.
        /// </summary>
        private bool m_bStorefrontPopulatedFromServer;
        /// <summary>
        /// The sale picked from the listings before a visit. It is matched against the arriving
        /// storefront and then cleared.
        /// </summary>
        private OfferingId? m_pVisitedSaleID;
        /// <summary>
        /// The single watcher; a new call to WatchSaleInfos_Storefront replaces the previous one.
        /// </summary>
        private Action<int> m_fnStorefrontChanged;

        public PlayerMarketManager()
        {
            s_instance = this;
        }

        ~PlayerMarketManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public static PlayerMarketManager Get
        {
            get { return s_instance; }
        }

        /// <summary>
        /// Slots the player owns: the starting ones plus those bought or unlocked by friends.
        /// </summary>
        public int NumStorefrontSlots
        {
            get
            {
                // A visited storefront has exactly as many slots as the list holds, and none of
                // them can be bought.
                if (!GameLogic.Get.IsInHomeWorld())
                    return m_lst_pSaleInfos_Storefront.Count;

                // Example: 3 starting slots, 1 bought and 2 from friends give 6.
                return JSONData.Get.Tuning_WB.PlayerMarket.Num_StartStorefrontSlots + m_iNumPurchasedHCSlots + m_iNumSocialSlots;
            }
        }

        #region Lifecycle
        public void Initialize()
        {
            // Starts from an empty list, which RefreshSlotCount then pads with empty entries up to
            // the home world's slot count; the server's storefront has not been read yet.
            m_lst_pSaleInfos_Storefront.Clear();
            m_lst_pSaleInfos_Listings.Clear();
            m_dct_iSlot_to_ePendingAction.Clear();
            m_bStorefrontPopulatedFromServer = false;
            RefreshSlotCount();
        }

        public void Shutdown()
        {
            // Stops the requests started through TrackCoroutine before the list is cleared, so
            // none of their answers land in the emptied list.
            StopAllTrackedCoroutines();
            m_lst_pSaleInfos_Storefront.Clear();
            m_dct_iSlot_to_ePendingAction.Clear();
            m_bStorefrontPopulatedFromServer = false;
        }

        /// <summary>
        /// Saves one entry per slot the player owns without friends (the starting and the bought
        /// ones), so the number of bought slots is the number of entries past the starting ones.
        /// The server holds the sales; the saved ones stand until its answer arrives.
        /// </summary>
        public void WriteToRestoreCode(IMessage pMessage, int iMode)
        {
            // Lean restore codes carry no market data, and reading skips them the same way.
            if (iMode == (int)RestoreCodeMode.Lean)
                return;

            PlayerMarketManager_WorldBuilderData pData = pMessage as PlayerMarketManager_WorldBuilderData;
            // Friend slots are left out because they follow from the friend count at load time.
            // Example: 3 starting slots and 2 bought write 5 entries, whether or not each one
            // holds a sale.
            int iNumSlots = JSONData.Get.Tuning_WB.PlayerMarket.Num_StartStorefrontSlots + m_iNumPurchasedHCSlots;
            for (int i = 0; i < iNumSlots; i++)
            {
                // Slots past the end of the list are written as empty.
                PlayerMarketSaleInfo pSaleInfo = (i < m_lst_pSaleInfos_Storefront.Count) ? m_lst_pSaleInfos_Storefront[i] : null;
                PlayerMarketSaleInfo_WorldBuilderData pSaleData = new PlayerMarketSaleInfo_WorldBuilderData();
                pSaleData.IsEmpty = (pSaleInfo == null);
                if (pSaleInfo != null)
                {
                    pSaleData.MarketID = pSaleInfo.MarketID;
                    pSaleData.Quantity = pSaleInfo.Quantity;
                    pSaleData.Price = pSaleInfo.Price;
                    // A null buyer name is stored as the empty string, and reading turns it back
                    // into null.
                    pSaleData.SoldToName = pSaleInfo.SoldToName ?? string.Empty;
                }
                pData.SaleInfo.Add(pSaleData);
            }
        }

        public void ReadFromRestoreCode(IMessage pMessage, int iMode)
        {
            if (iMode == (int)RestoreCodeMode.Lean)
                return;

            PlayerMarketManager_WorldBuilderData pData = pMessage as PlayerMarketManager_WorldBuilderData;
            // Every entry past the starting ones was a bought slot: 5 entries with 3 starting
            // slots give 2, and fewer entries than starting slots give 0.
            m_iNumPurchasedHCSlots = Mathf.Max(0, pData.SaleInfo.Count - JSONData.Get.Tuning_WB.PlayerMarket.Num_StartStorefrontSlots);
            m_lst_pSaleInfos_Storefront.Clear();
            for (int i = 0; i < pData.SaleInfo.Count; i++)
            {
                PlayerMarketSaleInfo_WorldBuilderData pSaleData = pData.SaleInfo[i];
                PlayerMarketSaleInfo pSaleInfo = null;
                if (!pSaleData.IsEmpty)
                {
                    // Restored sales are rebuilt for the player's own world with 0 as the last
                    // value and without SetSaleID. RequestSaleInfos_Storefront later overwrites
                    // them with the server's sales.
                    pSaleInfo = new PlayerMarketSaleInfo(pSaleData.MarketID, pSaleData.Quantity, pSaleData.Price, IdentityManager.Get.WorldName, 0);
                    pSaleInfo.SoldToName = string.IsNullOrEmpty(pSaleData.SoldToName) ? null : pSaleData.SoldToName;
                }
                m_lst_pSaleInfos_Storefront.Add(pSaleInfo);
            }
            // Pads the list with the empty entries for the next unlockable slots.
            RefreshSlotCount();
        }
        #endregion

        #region Storefront
        public List<PlayerMarketSaleInfo> GetSaleInfos_Storefront()
        {
            // An NPC world's storefront comes from NPCWorldManager, not from this list.
            if (GameLogic.Get.IsInNPCWorld())
                return NPCWorldManager.Get.GetSaleInfos();

            return m_lst_pSaleInfos_Storefront;
        }

        public bool AreStorefrontSlotsPopulatedFromServer()
        {
            return m_bStorefrontPopulatedFromServer;
        }

        /// <summary>
        /// Reads the storefront of the current world from the server and from then on hands every
        /// change to fnChanged, with the slot that changed (-1 for all).
        /// </summary>
        public void WatchSaleInfos_Storefront(Action<int> fnChanged)
        {
            m_fnStorefrontChanged = fnChanged;
            // The read runs as its own coroutine. The watcher first hears of the result when
            // RequestSaleInfos_Storefront calls it, with -1 or the slot of the visited sale.
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RequestSaleInfos_Storefront()));
        }

        public void StopWatchingSaleInfos_Storefront()
        {
            m_fnStorefrontChanged = null;
        }

        /// <summary>
        /// Called after every slot change; it does nothing while no one watches.
        /// </summary>
        public virtual void StorefrontChangeHandler(int iSlotToAnimate = -1)
        {
            if (m_fnStorefrontChanged != null)
                m_fnStorefrontChanged(iSlotToAnimate);
        }

        public PlayerMarketAction GetPendingAction(int iSlot)
        {
            PlayerMarketAction eAction;
            return m_dct_iSlot_to_ePendingAction.TryGetValue(iSlot, out eAction) ? eAction : PlayerMarketAction.NONE;
        }

        public PurchaseSlotType IsStorefrontSlotPurchasable(int iSlot)
        {
            // Only entries past the owned slots in the home world can be unlocked.
            if (!GameLogic.Get.IsInHomeWorld() || iSlot < NumStorefrontSlots)
                return PurchaseSlotType.NONE;

            bool bHCSlotLeft = m_iNumPurchasedHCSlots < JSONData.Get.Tuning_WB.PlayerMarket.Num_PurchaseableStorefrontSlots;
            // The bought slot is always the first entry past the owned ones, matching the order
            // RefreshSlotCount pads them in. Example: with 3 owned slots, slot 3 is offered for
            // purchase and slot 4 for friends.
            if (bHCSlotLeft && iSlot == NumStorefrontSlots)
                return PurchaseSlotType.HCSlot;

            // Any later entry is the friend slot while friend thresholds remain.
            if (m_iNumSocialSlots < JSONData.Get.Tuning_WB.PlayerMarket.SocialStorefrontCosts.Length)
                return PurchaseSlotType.SocialSlot;

            return PurchaseSlotType.NONE;
        }

        public ResourceCollection GetCostToUnlockNextHCSlot()
        {
            Dictionary<string, object> dct_Params = new Dictionary<string, object>();
            // SLOT is the number already bought, so the first purchase is priced with 0.
            dct_Params["SLOT"] = m_iNumPurchasedHCSlots;
            return EconomyManager.Get.GetResourceCollection("PlayerMarket_StorefrontSlot", dct_Params, true);
        }

        public int GetNumberOfFriendsToUnlockNextSocialSlot()
        {
            int[] ary_iCosts = JSONData.Get.Tuning_WB.PlayerMarket.SocialStorefrontCosts;
            if (m_iNumSocialSlots >= ary_iCosts.Length)
                return 0;

            // Gives the friends still missing for the next threshold, never fewer than 1 while a
            // threshold remains: thresholds 5 and 10, with one friend slot open and 7 friends,
            // give 3. It returns 0 once every threshold is used.
            return Mathf.Max(1, ary_iCosts[m_iNumSocialSlots] - GetNumFriends());
        }

        public void AddStorefrontSlot(PurchaseSlotType eSlotType)
        {
            if (eSlotType == PurchaseSlotType.HCSlot)
            {
                // A save is requested because the bought count is written as the number of
                // storefront entries.
                m_iNumPurchasedHCSlots++;
                RefreshSlotCount();
                GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.PlayerMarket);
            }
            else if (eSlotType == PurchaseSlotType.SocialSlot)
            {
                // A friend slot is not counted up here; it opens only if the friend count already
                // reaches the next threshold.
                UpdateSocialSlots();
            }
        }

        /// <summary>
        /// A social slot opens for each entry of the tuned friend counts that the player's friends
        /// reach.
        /// </summary>
        public void UpdateSocialSlots()
        {
            int iNumFriends = GetNumFriends();
            int[] ary_iCosts = JSONData.Get.Tuning_WB.PlayerMarket.SocialStorefrontCosts;
            int iNumSocialSlots = 0;
            // Counts the leading thresholds that are met and stops at the first one missed:
            // thresholds 5, 10 and 20 with 12 friends give 2.
            while (iNumSocialSlots < ary_iCosts.Length && iNumFriends >= ary_iCosts[iNumSocialSlots])
                iNumSocialSlots++;

            m_iNumSocialSlots = iNumSocialSlots;
            RefreshSlotCount();
        }

        public virtual int GetRequiredLevel()
        {
            // Always 0 in this class; derived classes may override it.
            return 0;
        }
        #endregion

        #region Advertisement
        public bool IsAdAvailable()
        {
            return TimeManager.Get.HasMomentBeenReached(m_iMomentAdAvailable);
        }

        public int GetTimeUntilAdAvailable()
        {
            return TimeManager.Get.GetTimeUntilMoment(m_iMomentAdAvailable, false);
        }

        public void Notify_AdHurried()
        {
            // Moves the moment to now, so IsAdAvailable holds at once.
            m_iMomentAdAvailable = TimeManager.Get.GetCurrentMoment();
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.PlayerMarket);
        }
        #endregion

        #region Sale actions
        public IEnumerator Handle_CreateSale(string strResourceCode, int iSlot, uint uiQuantity, uint uiPrice, bool bAd, bool bPaid, long lMinValue, long lMaxValue)
        {
            ResourceSpec pSpec = ResourceSpecManager.Get.GetResourceSpec(strResourceCode);
            // The sale is built for the player's own world, with the current xp count as the last
            // value.
            PlayerMarketSaleInfo pSaleInfo = new PlayerMarketSaleInfo((uint)pSpec.MarketID, uiQuantity, uiPrice, IdentityManager.Get.WorldName, (int)ResourceManager.Get.GetResourceCount("xp"));

            // The context ties the deduction to this slot, so the server's answer confirms or
            // reverses exactly this deduction.
            string strContext = ResourceManager.Get.GetTransactionConfirmationContext_PlayerMarket_CreateSale(iSlot);
            // The items leave the player before the request is sent, and InvalidateTransaction
            // returns them if the server refuses. The quantity is negated as a long so the
            // unsigned value cannot wrap.
            ResourceManager.Get.ApplyTransaction_WithConfirmationContext(new ResourceCollection(strResourceCode, -(long)uiQuantity), strContext, ResourceManager.ConfirmableTransactionType.ApplyTransactionImmediately_ReverseIfUnableToConfirm);

            // Stays 0 for a sale without an ad; only an advertised sale sends a length.
            ulong ulAdLength = 0;
            if (bAd)
            {
                ulAdLength = (ulong)GetSeconds(JSONData.Get.Tuning_WB.PlayerMarket.Time_AdLength);
                pSaleInfo.Advertised = true;
                // The cooldown starts when the request is sent, not when the server accepts it.
                m_iMomentAdAvailable = TimeManager.Get.GetFutureMomentFromNow(GetSeconds(JSONData.Get.Tuning_WB.PlayerMarket.Time_NextAvailableAd));
            }

            // The slot shows the sale and its pending action at once, before the server answers.
            SetSlot(iSlot, pSaleInfo);
            m_dct_iSlot_to_ePendingAction[iSlot] = PlayerMarketAction.CreateSale;
            StorefrontChangeHandler(iSlot);

            Response<OfferingIdData> pResponse = new Response<OfferingIdData>();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.AddOffering(
                (uint)pSpec.MarketID, null, (uint)iSlot, uiQuantity, uiPrice,
                (uint)GetSeconds(JSONData.Get.Tuning_WB.PlayerMarket.Time_TimeNPCBuysItem), (uint)pSpec.ItemLevel, ulAdLength, pResponse)));

            // The pending action is cleared on both outcomes.
            m_dct_iSlot_to_ePendingAction.Remove(iSlot);
            if (pResponse.responseCode == 0)
            {
                // Only from here on does the sale carry the server's id, which the collect, cancel
                // and ad requests send.
                pSaleInfo.SetSaleID(pResponse.data.OfferingId);
                ResourceManager.Get.ConfirmTransaction(strContext);
                MetricsManager.Get.Notify_CreatedSale(strResourceCode, (int)uiQuantity);
                if (bAd)
                    ActionTracker.Get.TrackAction(AchievementActions.Action_AdvertisePlayerMarket);
                LogEvent_SaleCreated(pSaleInfo, strResourceCode, bPaid, lMinValue, lMaxValue);
            }
            else
            {
                // Empties the slot that was filled before the answer, and the deducted items come
                // back.
                SetSlot(iSlot, null);
                ResourceManager.Get.InvalidateTransaction(strContext);
                GameLogic.Get.HandleError(pResponse.message);
            }

            // Requested on both outcomes, since the slot changed either way.
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.PlayerMarket);
            StorefrontChangeHandler(iSlot);
        }

        /// <summary>
        /// Empties the slot of a sold sale at once; Handle_CollectSale then pays out the price.
        /// </summary>
        public void CollectSale(int iSlot)
        {
            // Must run before Handle_CollectSale, which clears this pending action and puts the
            // sale back if the server refuses.
            m_dct_iSlot_to_ePendingAction[iSlot] = PlayerMarketAction.CollectSale;
            SetSlot(iSlot, null);
        }

        public IEnumerator Handle_CollectSale(MenuEntry_Storefront_StoreSlot pEntry, PlayerMarketSaleInfo pSaleInfo, Vector2 vStartPosition)
        {
            int iSlot = pEntry.Index;
            string strContext = ResourceManager.Get.GetTransactionConfirmationContext_PlayerMarket_CollectSale(iSlot);
            // The price goes out in sc as a doober tied to the collect context; ConfirmTransaction
            // or InvalidateTransaction settles it once the server answers.
            ResourceDooberManager.Get.CreateResourceDooberAtScreenLocation(vStartPosition, "sc", pSaleInfo.Price, "PlayerMarketSale", -1f, strContext);

            GenericResponse pResponse = new GenericResponse();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.CollectPurchasedOffering(pSaleInfo.SaleID, true, pResponse)));

            m_dct_iSlot_to_ePendingAction.Remove(iSlot);
            if (pResponse.responseCode == 0)
            {
                ResourceManager.Get.ConfirmTransaction(strContext);
                ActionTracker.Get.TrackAction(AchievementActions.Action_PlayerMarketSales);
                LogEvent_CollectedSale(pSaleInfo);
            }
            else
            {
                // The server refused, so the sold sale returns to its slot.
                SetSlot(iSlot, pSaleInfo);
                ResourceManager.Get.InvalidateTransaction(strContext);
                GameLogic.Get.HandleError(pResponse.message);
            }

            StorefrontChangeHandler(iSlot);
        }

        public IEnumerator Handle_CancelSale(MenuEntry_Storefront_StoreSlot pEntry, Vector2 vStartPosition, ResourceCollection pCost, Action<MenuEntry_Storefront_StoreSlot, bool> fnDone)
        {
            int iSlot = pEntry.Index;
            PlayerMarketSaleInfo pSaleInfo = pEntry.SaleInfo;
            // Unlike creating a sale, the slot keeps its sale while the request runs.
            m_dct_iSlot_to_ePendingAction[iSlot] = PlayerMarketAction.CancelSale;

            GenericResponse pResponse = new GenericResponse();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.CancelOffering(pSaleInfo.SaleID, pResponse)));

            m_dct_iSlot_to_ePendingAction.Remove(iSlot);
            bool bSuccess = (pResponse.responseCode == 0);
            if (bSuccess)
            {
                SetSlot(iSlot, null);
                // The cancel cost is charged only after the server agrees, and the listed items
                // come back as a doober of the sale's resource.
                ResourceManager.Get.ApplyTransaction(pCost);
                ResourceSpec pSpec = ResourceSpecManager.Get.GetResourceSpecFromMarketID(pSaleInfo.MarketID);
                ResourceDooberManager.Get.CreateResourceDooberAtScreenLocation(vStartPosition, pSpec.UniqueResourceCode, pSaleInfo.Quantity, "PlayerMarketCancel");
            }
            else
            {
                GameLogic.Get.HandleError(pResponse.message);
            }

            StorefrontChangeHandler(iSlot);
            // fnDone hears both outcomes, after the watcher has been told.
            if (fnDone != null)
                fnDone(pEntry, bSuccess);
        }

        public IEnumerator Handle_PlaceAd(PlayerMarketSaleInfo pSaleInfo, int iSlot, Vector2 vStartPosition, ResourceCollection pCost, Action<PlayerMarketSaleInfo, bool> fnDone)
        {
            string strContext = ResourceManager.Get.GetTransactionConfirmationContext_PlayerMarket_PlaceAd(iSlot);
            // A free ad passes a null cost, and then nothing is charged or animated.
            if (pCost != null)
            {
                // Charged at once under the ad context; a refusal from the server reverses it.
                ResourceManager.Get.ApplyTransaction_WithConfirmationContext(pCost, strContext, ResourceManager.ConfirmableTransactionType.ApplyTransactionImmediately_ReverseIfUnableToConfirm);
                DooberTransactionManager.Get.CreateDooberTransaction(new DooberTransactionManager.DooberTransactionCreationSpec(pCost, vStartPosition, 0.3f,
                    "Upgrade Doober End", "Upgrade Doober Shadow", "SpentHC_Screen", RALREVAN.TK2D.DooberTransaction.DooberPositionType.Screen));
            }

            // Set after the charge but before the request starts.
            m_dct_iSlot_to_ePendingAction[iSlot] = PlayerMarketAction.PlaceAd;

            GenericResponse pResponse = new GenericResponse();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.CreateAdForOffering(pSaleInfo.SaleID,
                (ulong)GetSeconds(JSONData.Get.Tuning_WB.PlayerMarket.Time_AdLength), pResponse)));

            m_dct_iSlot_to_ePendingAction.Remove(iSlot);
            bool bSuccess = (pResponse.responseCode == 0);
            if (bSuccess)
            {
                pSaleInfo.Advertised = true;
                // Here the cooldown starts only once the ad is accepted.
                m_iMomentAdAvailable = TimeManager.Get.GetFutureMomentFromNow(GetSeconds(JSONData.Get.Tuning_WB.PlayerMarket.Time_NextAvailableAd));
                ResourceManager.Get.ConfirmTransaction(strContext);
                ActionTracker.Get.TrackAction(AchievementActions.Action_AdvertisePlayerMarket);
                GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.PlayerMarket);
            }
            else
            {
                ResourceManager.Get.InvalidateTransaction(strContext);
                GameLogic.Get.HandleError(pResponse.message);
            }

            StorefrontChangeHandler(iSlot);
            if (fnDone != null)
                fnDone(pSaleInfo, bSuccess);
        }

        /// <summary>
        /// Buys a sale of the visited storefront; fnDone takes the cost and gives the item when
        /// the server accepted the purchase.
        /// </summary>
        public IEnumerator Handle_PurchaseItem(MenuEntry_Storefront_StoreSlot pEntry, ResourceCollection pCost,
            Action<MenuEntry_Storefront_StoreSlot, PlayerMarketSaleInfo, int, bool, ResourceCollection> fnDone)
        {
            int iSlot = pEntry.Index;
            PlayerMarketSaleInfo pSaleInfo = pEntry.SaleInfo;
            m_dct_iSlot_to_ePendingAction[iSlot] = PlayerMarketAction.PurchaseItem;
            // The watcher is told before the request, so the slot can show the purchase in flight.
            StorefrontChangeHandler(iSlot);

            GenericResponse pResponse = new GenericResponse();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.BuyOffering(pSaleInfo.SaleID, pResponse)));

            m_dct_iSlot_to_ePendingAction.Remove(iSlot);
            bool bSuccess = (pResponse.responseCode == 0);
            // The slot is left as it was on both outcomes; all follow-up, including on failure, is
            // up to fnDone.
            if (fnDone != null)
                fnDone(pEntry, pSaleInfo, iSlot, bSuccess, pCost);
        }

        /// <summary>
        /// Empty hooks for derived classes; the base class records nothing.
        /// </summary>
        public virtual void LogEvent_SaleCreated(PlayerMarketSaleInfo pSaleInfo, string strResourceSold, bool bSpentToAdvertise, long iMinPrice, long iMaxPrice)
        {
        }

        public virtual void LogEvent_CollectedSale(PlayerMarketSaleInfo pSaleInfo)
        {
        }
        #endregion

        #region Listings
        public List<PlayerMarketSaleInfo> GetSaleInfos_Listings()
        {
            return m_lst_pSaleInfos_Listings;
        }

        /// <summary>
        /// Takes the listings from the cache, refreshing the cache first once it has run out.
        /// </summary>
        public IEnumerator RequestSaleInfos_Listings()
        {
            // Waits for a refresh only when the cache reports itself stale.
            if (PlayerMarketCache.Get.IsCurrentListingCacheStale())
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(PlayerMarketCache.Get.RequestUpdatedListings()));

            List<PlayerMarketSaleInfo> lst_pCache = PlayerMarketCache.Get.ListingCache;
            // Takes a copy, so later changes to the cache leave this list alone; a missing cache
            // gives an empty list.
            m_lst_pSaleInfos_Listings = (lst_pCache != null) ? new List<PlayerMarketSaleInfo>(lst_pCache) : new List<PlayerMarketSaleInfo>();
        }

        /// <summary>
        /// The sale a visit from the listings was made for; its slot is pointed out once the
        /// visited storefront arrives.
        /// </summary>
        public void Notify_VisitedSaleID(OfferingId pSaleID)
        {
            m_pVisitedSaleID = pSaleID;
        }
        #endregion

        #region World broadcasts
        public void OnOfferingAdded(UserOffering pOffering)
        {
            // The broadcast names the slot, and SetSlot grows the list if that slot is past its
            // end.
            int iSlot = (int)pOffering.Slot;
            SetSlot(iSlot, new PlayerMarketSaleInfo(pOffering));
            StorefrontChangeHandler(iSlot);
        }

        public void OnOfferingPurchased(PurchasedData pPurchasedData)
        {
            // Broadcasts for sales not in this storefront are ignored.
            int iSlot = FindSlot(pPurchasedData.OfferingId);
            if (iSlot < 0)
                return;

            // Marks the sale as sold without emptying its slot; CollectSale empties it.
            m_lst_pSaleInfos_Storefront[iSlot].SoldToName = pPurchasedData.BuyerName;
            StorefrontChangeHandler(iSlot);
        }

        public void OnOfferingRemoved(OfferingId pOfferingId)
        {
            int iSlot = FindSlot(pOfferingId);
            if (iSlot < 0)
                return;

            SetSlot(iSlot, null);
            StorefrontChangeHandler(iSlot);
        }
        #endregion

        #region Private
        private IEnumerator RequestSaleInfos_Storefront()
        {
            // With no server to ask, the storefront counts as read and the watcher is told to
            // redraw every slot.
            if (RALREVAN.DebugOptions.Get.OfflineMode || GameLogic.Get.IsInNPCWorld())
            {
                m_bStorefrontPopulatedFromServer = true;
                StorefrontChangeHandler(-1);
                yield break;
            }

            // A null user id asks for the player's own offerings; otherwise the visited world's
            // offerings are requested.
            UserId? pUserId = GameLogic.Get.IsInHomeWorld() ? null : GameLogic.Get.UserIDOfCurrentWorld;
            Response<MarketList> pResponse = new Response<MarketList>();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.QueryUserOfferings(pUserId, pResponse)));

            // On failure the storefront stays unread and the watcher is not called.
            if (pResponse.responseCode != 0)
            {
                GameLogic.Get.HandleError(pResponse.message);
                yield break;
            }

            // The slots stay as many as the world's save holds; the server's answer fills them.
            for (int i = 0; i < m_lst_pSaleInfos_Storefront.Count; i++)
                m_lst_pSaleInfos_Storefront[i] = null;
            if (GameLogic.Get.IsInHomeWorld())
            {
                // Friends may have changed since the save, so friend slots are recounted before
                // the sales are filled in.
                UpdateSocialSlots();
            }

            int iSlotToAnimate = -1;
            foreach (UserOffering pOffering in pResponse.data.Offerings)
            {
                PlayerMarketSaleInfo pSaleInfo = new PlayerMarketSaleInfo(pOffering);
                SetSlot((int)pOffering.Slot, pSaleInfo);
                // Example: a visit from the listings for the sale in slot 2 makes 2 the slot to
                // animate; with no match, -1 redraws all slots.
                if (m_pVisitedSaleID.HasValue && m_pVisitedSaleID.Value == pSaleInfo.SaleID)
                    iSlotToAnimate = (int)pOffering.Slot;
            }
            // Cleared even when no slot matched, so an old visit never points at a later
            // storefront.
            m_pVisitedSaleID = null;

            m_bStorefrontPopulatedFromServer = true;
            StorefrontChangeHandler(iSlotToAnimate);
        }

        /// <summary>
        /// Keeps one entry per owned slot, plus in the home world one empty entry for the next
        /// slot to buy and one for the next slot friends unlock.
        /// </summary>
        private void RefreshSlotCount()
        {
            // Outside the home world the list grows only through SetSlot.
            if (!GameLogic.Get.IsInHomeWorld())
                return;

            // Example: 3 owned slots, with a bought slot still left and a friend threshold still
            // left, give 5 entries.
            int iNumSlots = NumStorefrontSlots;
            if (m_iNumPurchasedHCSlots < JSONData.Get.Tuning_WB.PlayerMarket.Num_PurchaseableStorefrontSlots)
                iNumSlots++;
            if (m_iNumSocialSlots < JSONData.Get.Tuning_WB.PlayerMarket.SocialStorefrontCosts.Length)
                iNumSlots++;

            // Only pads with empty entries; the list never shrinks here, so entries past the count
            // stay.
            while (m_lst_pSaleInfos_Storefront.Count < iNumSlots)
                m_lst_pSaleInfos_Storefront.Add(null);
        }

        private void SetSlot(int iSlot, PlayerMarketSaleInfo pSaleInfo)
        {
            // Example: setting slot 6 on a list of 5 entries adds two empty ones first.
            while (m_lst_pSaleInfos_Storefront.Count <= iSlot)
                m_lst_pSaleInfos_Storefront.Add(null);

            m_lst_pSaleInfos_Storefront[iSlot] = pSaleInfo;
            // Brings back the padding for unlockable slots after any growth.
            RefreshSlotCount();
        }

        private int FindSlot(OfferingId pOfferingId)
        {
            // Empty entries are skipped, and the first matching sale wins.
            for (int i = 0; i < m_lst_pSaleInfos_Storefront.Count; i++)
            {
                if (m_lst_pSaleInfos_Storefront[i] != null && m_lst_pSaleInfos_Storefront[i].SaleID == pOfferingId)
                    return i;
            }
            return -1;
        }

        private int GetNumFriends()
        {
            // Only friends from the Facebook social service count.
            return SocialServiceManager.Get.GetFriends(RALREVAN.Social.SocialServiceType.Facebook).Count;
        }

        private static int GetSeconds(string strTime)
        {
            // Tuning times are text in days, hours, minutes and seconds, turned into a count of
            // seconds.
            return RALREVAN.Util.Text.GetSecondsFromTimeText(strTime, RALREVAN.Util.Text.TimeFormat.D_H_M_S);
        }
        #endregion
    }
}
