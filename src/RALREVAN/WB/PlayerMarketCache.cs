/*
 * Caches player-market listings fetched from the server and persists them with an expiry moment in
 * the save data. RequestUpdatedListings runs the fetch, then sets the next refresh moment from
 * tuning, copies the listings into SaveGameData and requests a save. ReadFromPersistence restores
 * the moment and the listings on load. IsCurrentListingCacheStale compares the stored moment with
 * the current one, so callers can decide whether to fetch again.
 */
namespace RALREVAN.WB
{
    using Ralrevan.Gameserver.Worldbuilder.Proto;
    using static RALREVAN.ServerCommunication;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class PlayerMarketCache : GameComponent
    {
        private static PlayerMarketCache s_instance;
        /// <summary>
        /// Despite its name this holds the expiry moment, which is set to a point in the future,
        /// and not the moment of the last update. At 0 the cache reads as stale.
        /// </summary>
        private int m_iLastMomentUpdated;
        private List<PlayerMarketSaleInfo> m_pListings_Cache = new List<PlayerMarketSaleInfo>();

        public PlayerMarketCache()
        {
            s_instance = this;
        }

        ~PlayerMarketCache()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public bool IsCurrentListingCacheStale()
        {
            // Stale once the current moment reaches the expiry. For example, an expiry of 1000 is
            // stale at moment 1000 and fresh at 999.
            return (this.m_iLastMomentUpdated <= TimeManager.Get.GetCurrentMoment());
        }

        public System.Collections.IEnumerator RequestUpdatedListings()
        {
            // The fetch replaces m_pListings_Cache before the code below copies it into the save
            // data.
            yield return this.UpdateListingsFromServer();
            // The expiry is set and saved even when the request failed, leaving a null cache that
            // will not be refetched until the refresh time passes; no listings are saved then.
            this.m_iLastMomentUpdated = TimeManager.Get.GetFutureMomentFromNow(JSONData.Get.Tuning_WB.PlayerMarket.CatalogueRefreshTime_Seconds);
            SaveGameData data = PersistentDataManager.Get.Data;
            data.PlayerMarktet_LastUpdatedTime = this.m_iLastMomentUpdated;
            data.CachedSales = new List<PlayerMarketSaleInfo.JSON_PlayerMarketSaleInfo>();
            for (int i = 0; this.m_pListings_Cache != null && i < this.m_pListings_Cache.Count; i++)
            {
                data.CachedSales.Add(this.m_pListings_Cache[i].CreatePersistenceData());
            }
            PersistentDataManager.Get.RequestSave();
        }

        /// <summary>
        /// The expiry moment is always restored, but the listings are replaced only when saved
        /// sales exist; otherwise the current list stays.
        /// </summary>
        public void ReadFromPersistence()
        {
            SaveGameData data = PersistentDataManager.Get.Data;
            this.m_iLastMomentUpdated = data.PlayerMarktet_LastUpdatedTime;
            if (data.CachedSales != null)
            {
                this.m_pListings_Cache = new List<PlayerMarketSaleInfo>(data.CachedSales.Count);
                for (int i = 0; i < data.CachedSales.Count; i++)
                {
                    this.m_pListings_Cache.Add(new PlayerMarketSaleInfo(data.CachedSales[i]));
                }
            }
        }

        public static PlayerMarketCache Get
        {
            get
            {
                return s_instance;
            }
        }

        /// <summary>
        /// Can be null while a fetch is in progress and after a failed fetch.
        /// </summary>
        public System.Collections.Generic.List<PlayerMarketSaleInfo> ListingCache
        {
            get
            {
                return this.m_pListings_Cache;
            }
        }

        private System.Collections.IEnumerator UpdateListingsFromServer()
        {
            // Cleared before the request, so readers see null until a successful response fills
            // the list.
            this.m_pListings_Cache = null;
            RALREVAN.ServerCommunication.Response<Ralrevan.Gameserver.Worldbuilder.Proto.AdvertisementList> response = new RALREVAN.ServerCommunication.Response<Ralrevan.Gameserver.Worldbuilder.Proto.AdvertisementList>();
            // Asks for at most Num_MaxListings random ads, passing the player's xp level, and
            // waits for the tracked request to finish.
            yield return RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(ServerCommunication.Get.GetRandomAds((uint) JSONData.Get.Tuning_WB.PlayerMarket.Num_MaxListings, (uint) LevelManager.Get.GetLevel("xp", true), response), string.Empty));
            if (response.responseCode != (int)ResponseCode.success)
            {
                // On failure the message goes to the game's error handler and the cache stays
                // null.
                GameLogic.Get.HandleError(response.message);
            }
            else
            {
                this.m_pListings_Cache = new List<PlayerMarketSaleInfo>(response.data.Offerings.Count);
                foreach (Ralrevan.Gameserver.Worldbuilder.Proto.AdvertisementList.Types.MarketOffering offering in response.data.Offerings)
                {
                    this.m_pListings_Cache.Add(new PlayerMarketSaleInfo(offering));
                }
            }
        }
    }
}
