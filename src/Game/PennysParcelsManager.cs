/*
 * Runs the PennysParcels building as a timed state machine kept in m_eState. Player actions arrive
 * through the Notify_ methods, which move it through hiring, choosing a search item, buying or
 * declining the offer, and collecting. Update advances the timed states once their moments are
 * reached, and each transition requests a Game save. The chosen resource, rolled quantities and
 * prices, and the purchase index are shared between these steps, and the restore-code methods
 * persist them all. Tuning comes from a JSON_Config loaded in Initialize, which must run before
 * any method that uses it.
 */
namespace Game
{
	using RALREVAN;
	using RALREVAN.Util;
	using RALREVAN.WB;
	using System.Collections.Generic;
	using Google.Protobuf;

	public class PennysParcelsManager : GameComponent
	{
		/// <summary>
		/// NotInWorld lasts until the building is built. ReadyToHire means no service time is left,
		/// and ReadyToSearch means service time remains. The cycle then runs through Searching,
		/// Selling, Delivering and ItemIsCollectible. ShortMaintenance follows a decline and
		/// LongMaintenance a collection; each waits out a search delay and then returns to
		/// ReadyToSearch, or to ReadyToHire if the service time ran out first.
		/// </summary>
		public enum State
		{
			NotInWorld,
			ReadyToHire,
			ReadyToSearch,
			Searching,
			Selling,
			Delivering,
			ItemIsCollectible,
			ShortMaintenance,
			LongMaintenance,
		}

		public PennysParcelsManager()
		{
			s_instance = this;
		}

		~PennysParcelsManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public static PennysParcelsManager Get
		{
			get { return s_instance; }
		}

		// RALREVANEngine implementation begins.

		public void Initialize()
		{
			m_jConfig = JSONData.Get.Tuning_Game.PennysParcels;
		}

		/// <summary>
		/// Lean mode writes nothing. Valid is set true so the reader can tell saved data from an
		/// absent payload, whose protobuf defaults leave Valid false. A null resource code is
		/// written as an empty string and null arrays as empty lists, since protobuf string and
		/// repeated fields hold no null.
		/// </summary>
		public void WriteToRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
		{
			if (iMode == (int)RestoreCodeMode.Lean)
				return;

			GameContextData pContextData = pMessage as GameContextData;

			PennysParcelsManager_GameData pGameData = new PennysParcelsManager_GameData();
			pGameData.Valid = true;
			pGameData.State = (int)m_eState;
			pGameData.MomentServicesExpire = m_iMoment_ServicesExpire;
			pGameData.ResourceCode = (m_strResourceCode != null) ? m_strResourceCode : string.Empty;
			pGameData.MomentItemSearchFinishes = m_iMoment_ItemSearchFinishes;

			if (m_ary_iQuantities != null)
			{
				foreach (int iQuantity in m_ary_iQuantities)
				{
					pGameData.Quantities.Add(iQuantity);
				}
			}

			if (m_ary_iPrices != null)
			{
				foreach (int iPrice in m_ary_iPrices)
				{
					pGameData.Prices.Add(iPrice);
				}
			}

			pGameData.MomentItemDeliveryFinishes = m_iMoment_ItemDeliveryFinishes;
			pGameData.PurchaseIndex = m_iPurchaseIndex;
			pGameData.MomentItemSearchingBecomesAvailable = m_iMoment_ItemSearchingBecomesAvailable;

			pContextData.PennysParcelsManagerData = pGameData.ToByteString();
		}
		/// <summary>
		/// When Valid is false every field keeps its current value, so a save that never wrote this
		/// data leaves the NotInWorld defaults. An empty string and empty lists come back as null,
		/// mirroring the writer.
		/// </summary>
		public void ReadFromRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
		{
			if (iMode == (int)RestoreCodeMode.Lean)
				return;

			GameContextData pContextData = pMessage as GameContextData;

			PennysParcelsManager_GameData pGameData = new PennysParcelsManager_GameData();
			pGameData.MergeFrom(pContextData.PennysParcelsManagerData);
			if (pGameData.Valid)
			{
				m_eState = (State)pGameData.State;
				m_iMoment_ServicesExpire = pGameData.MomentServicesExpire;
				m_strResourceCode = !string.IsNullOrEmpty(pGameData.ResourceCode) ? pGameData.ResourceCode : null;
				m_iMoment_ItemSearchFinishes = pGameData.MomentItemSearchFinishes;

				int iElementCount = pGameData.Quantities.Count;
				if (iElementCount > 0)
				{
					m_ary_iQuantities = new int[iElementCount];
					for (int i = 0; i < iElementCount; i++)
					{
						m_ary_iQuantities[i] = pGameData.Quantities[i];
					}
				}
				else
				{
					m_ary_iQuantities = null;
				}

				iElementCount = pGameData.Prices.Count;
				if (iElementCount > 0)
				{
					m_ary_iPrices = new int[iElementCount];
					for (int i = 0; i < iElementCount; i++)
					{
						m_ary_iPrices[i] = pGameData.Prices[i];
					}
				}
				else
				{
					m_ary_iPrices = null;
				}

				m_iMoment_ItemDeliveryFinishes = pGameData.MomentItemDeliveryFinishes;
				m_iPurchaseIndex = pGameData.PurchaseIndex;
				m_iMoment_ItemSearchingBecomesAvailable = pGameData.MomentItemSearchingBecomesAvailable;
			}
		}

		// Abstract parent overrides.

		public override void Update(float fDeltaTime)
		{
			// Advances at most one timed transition per frame. Selling, ItemIsCollectible,
			// ReadyToHire and NotInWorld change only through Notify_ methods or a restore.
			base.Update(fDeltaTime);

			if (m_eState == State.ReadyToSearch)
			{
				// Service time ran out before an item was chosen, so the player must hire again.
				if (TimeManager.Get.HasMomentBeenReached(m_iMoment_ServicesExpire))
				{
					m_eState = State.ReadyToHire;
					m_iMoment_ServicesExpire = 0;

					RequestSave();
				}
			}
			else if (m_eState == State.Searching)
			{
				if (TimeManager.Get.HasMomentBeenReached(m_iMoment_ItemSearchFinishes))
				{
					// Quantities are rolled at this point and prices are computed from them, so
					// the offer is fixed once Selling begins and is restored as saved.
					m_eState = State.Selling;
					m_ary_iQuantities = m_jConfig.GetRandomQuantities(m_strResourceCode);
					m_ary_iPrices = m_jConfig.GetPrices(m_strResourceCode, m_ary_iQuantities);
					m_iMoment_ItemSearchFinishes = 0;

					RequestSave();
				}
			}
			else if (m_eState == State.Delivering)
			{
				if (TimeManager.Get.HasMomentBeenReached(m_iMoment_ItemDeliveryFinishes))
				{
					m_eState = State.ItemIsCollectible;
					m_iMoment_ItemDeliveryFinishes = 0;

					RequestSave();
				}
			}
			else if (m_eState == State.ShortMaintenance)
			{
				// Service expiry is tested first, so when both moments have passed the building
				// returns to ReadyToHire and clears the search-delay moment instead of offering
				// another search.
				if (TimeManager.Get.HasMomentBeenReached(m_iMoment_ServicesExpire))
				{
					m_eState = State.ReadyToHire;
					m_iMoment_ServicesExpire = 0;
					m_iMoment_ItemSearchingBecomesAvailable = 0;

					RequestSave();
				}
				else if (TimeManager.Get.HasMomentBeenReached(m_iMoment_ItemSearchingBecomesAvailable))
				{
					m_eState = State.ReadyToSearch;
					m_iMoment_ItemSearchingBecomesAvailable = 0;

					RequestSave();
				}
			}
			else if (m_eState == State.LongMaintenance)
			{
				// Same rules as ShortMaintenance; the two differ only in which delay set the
				// search moment.
				if (TimeManager.Get.HasMomentBeenReached(m_iMoment_ServicesExpire))
				{
					m_eState = State.ReadyToHire;
					m_iMoment_ServicesExpire = 0;
					m_iMoment_ItemSearchingBecomesAvailable = 0;

					RequestSave();
				}
				else if (TimeManager.Get.HasMomentBeenReached(m_iMoment_ItemSearchingBecomesAvailable))
				{
					m_eState = State.ReadyToSearch;
					m_iMoment_ItemSearchingBecomesAvailable = 0;

					RequestSave();
				}
			}
		}

		// Application facilitation implementation begins.

		// Notified when the player places penny's parcels in the world.
		public void Notify_PennysParcelsBuilt()
		{
			// Building grants a free service period of InitialDurationOfFreeServices, skipping the
			// hire step.
			m_eState = State.ReadyToSearch;

			m_iMoment_ServicesExpire = TimeManager.Get.GetFutureMomentFromNow(m_jConfig.GetDurationOfFreeServices());

			RequestSave();
		}

		// Notified when the player taps on penny's parcels.
		public void Notify_WorldObjectTapped()
		{
			// Opens the menu for the current state unless it is already showing; taps while
			// Searching, Delivering, in maintenance or NotInWorld do nothing.
			if (m_eState == State.ReadyToHire)
			{
				if (!Menu_Penny_HireServices.Get.Showing)
					Menu_Penny_HireServices.Get.Create();
			}
			else if (m_eState == State.ReadyToSearch)
			{
				if (!Menu_Penny_ChooseSearchItem.Get.Showing)
					Menu_Penny_ChooseSearchItem.Get.Create();
			}
			else if (m_eState == State.Selling)
			{
				if (!Menu_Penny_PurchaseItem.Get.Showing)
					Menu_Penny_PurchaseItem.Get.Create();
			}
			else if (m_eState == State.ItemIsCollectible)
			{
				// Gives the quantity at the purchase index of the chosen resource, which needs the
				// quantities and index set by Notify_ItemPurchased.
				ResourceDooberManager.Get.CreateResourceDoobersAtWorldObject(WorldObjectOrganizer.Get.PennysParcels, new ResourceCollection(m_strResourceCode, m_ary_iQuantities[m_iPurchaseIndex]), "PennysParcelsItemCollection");

				// After collection the offer data is cleared. If service time has run out the
				// building goes to ReadyToHire and the index resets to -1. Otherwise it waits in
				// LongMaintenance for the post-purchase delay, and the old index stays until the
				// next purchase overwrites it.
				if (TimeManager.Get.HasMomentBeenReached(m_iMoment_ServicesExpire))
				{
					m_eState = State.ReadyToHire;
					m_iMoment_ServicesExpire = 0;
					m_strResourceCode = null;
					m_ary_iQuantities = null;
					m_ary_iPrices = null;
					m_iPurchaseIndex = -1;

					RequestSave();
				}
				else
				{
					int iSearchAgainDelay = m_jConfig.GetSearchAgainDelay_PreviousItemPurchased();

					m_eState = State.LongMaintenance;
					m_iMoment_ItemSearchingBecomesAvailable = TimeManager.Get.GetFutureMomentFromNow(iSearchAgainDelay);
					m_strResourceCode = null;
					m_ary_iQuantities = null;
					m_ary_iPrices = null;

					RequestSave();
				}
			}
		}

		// Notified when the player chooses what item they want penny to search for.
		public void Notify_ItemChosenForSearching(string strResourceCode)
		{
			// Enter searching state.
			int iSearchTime = m_jConfig.GetSearchTime(strResourceCode);
			// Search time is looked up for the resource code, falling back to the DefaultItem
			// entry; the code is kept for pricing, delivery and collection.
			m_eState = State.Searching;
			m_strResourceCode = strResourceCode;
			m_iMoment_ItemSearchFinishes = TimeManager.Get.GetFutureMomentFromNow(iSearchTime);

			RequestSave();
		}

		// Notified when the player purchases an item from penny's parcels.
		public void Notify_ItemPurchased(int iPurchaseIndex)
		{
			// iPurchaseIndex selects one entry of the quantity and price arrays rolled when the
			// search finished, so it must be within their length; delivery time uses the same
			// DefaultItem fallback.
			int iDeliverTime = m_jConfig.GetDeliverTime(m_strResourceCode);
			m_eState = State.Delivering;
			m_iPurchaseIndex = iPurchaseIndex;
			m_iMoment_ItemDeliveryFinishes = TimeManager.Get.GetFutureMomentFromNow(iDeliverTime);

			RequestSave();
		}

		// Notified when the player purchased a penny has available.
		public void Notify_PennyHired(int iServiceIndex)
		{
			// iServiceIndex indexes the config Services array; the new expiry replaces any
			// remaining service time rather than adding to it.
			int iSearchTime = m_jConfig.GetDurationOfService(iServiceIndex);
			m_eState = State.ReadyToSearch;
			m_iMoment_ServicesExpire = TimeManager.Get.GetFutureMomentFromNow(iSearchTime);

			RequestSave();
		}

		// Notified when the player declines to purchase the item penny found.
		public void Notify_ItemDeclined()
		{
			// Same ending as collection but without the reward. Expired service time leads to
			// ReadyToHire, otherwise to ShortMaintenance with the decline delay; the purchase
			// index is not touched.
			if (TimeManager.Get.HasMomentBeenReached(m_iMoment_ServicesExpire))
			{
				m_eState = State.ReadyToHire;
				m_iMoment_ServicesExpire = 0;
				m_strResourceCode = null;
				m_ary_iQuantities = null;
				m_ary_iPrices = null;

				RequestSave();
			}
			else
			{
				int iSearchAgainDelay = m_jConfig.GetSearchAgainDelay_PreviousItemDeclined();

				m_eState = State.ShortMaintenance;
				m_iMoment_ItemSearchingBecomesAvailable = TimeManager.Get.GetFutureMomentFromNow(iSearchAgainDelay);
				m_strResourceCode = null;
				m_ary_iQuantities = null;
				m_ary_iPrices = null;

				RequestSave();
			}
		}

		// Accessor methods.

		public int GetTotalDurationOfService(int iServiceIndex)
		{
			return m_jConfig.GetDurationOfService(iServiceIndex);
		}

		public int GetRemainingDurationOfService()
		{
			// An unset moment is stored as 0 and reports 0 seconds remaining without asking
			// TimeManager.
			return m_iMoment_ServicesExpire > 0 ? TimeManager.Get.GetTimeUntilMoment(m_iMoment_ServicesExpire) : 0;
		}

		public ResourceCollection GetPriceOfService(int iServiceIndex)
		{
			return m_jConfig.GetPriceOfService(iServiceIndex);
		}

		public ResourceCollection GetDiscountedPriceOfService(int iServiceIndex)
		{
			return m_jConfig.GetDiscountedPriceOfService(iServiceIndex);
		}

		public string GetResourcePurchased()
		{
			return m_strResourceCode;
		}

		/// <summary>
		/// Valid only while m_ary_iPrices is set, from Selling until the offer is cleared.
		/// </summary>
		public ResourceCollection GetPriceOfItems(int iPurchaseIndex)
		{
			// -1 because the price appears as positive, but buying an item removes that SC from the player
			return new ResourceCollection("sc", -m_ary_iPrices[iPurchaseIndex]);
		}

		/// <summary>
		/// Valid only while quantities exist and m_iPurchaseIndex is a real index, that is, after a
		/// purchase and before collection clears the offer.
		/// </summary>
		public int GetQuantityPurchased()
		{
			return m_ary_iQuantities[m_iPurchaseIndex];
		}

		// Logic methods.

		private void RequestSave()
		{
			// Saves use the Game context, not the foreign-world context that PartyManager uses.
			GameSaver.Get.RequestSave((int)SaveGameContext.Game);
		}

		/// <summary>
		/// With the Conditional attribute, calls to this method are compiled out unless MTLDEBUG is
		/// defined.
		/// </summary>
		[System.Diagnostics.Conditional("MTLDEBUG")]
		private void LogStateTransition(State eNewState, string strDescription)
		{
		}

		private static PennysParcelsManager s_instance = null;

		private JSON_Config m_jConfig = null;
		private State m_eState = State.NotInWorld;
		/// <summary>
		/// Moment fields hold 0 when unset, which GetRemainingDurationOfService relies on.
		/// </summary>
		private int m_iMoment_ServicesExpire = 0;
		private string m_strResourceCode = null;
		private int m_iMoment_ItemSearchFinishes = 0;
		private int[] m_ary_iQuantities = null;
		private int[] m_ary_iPrices = null;
		private int m_iMoment_ItemDeliveryFinishes = 0;
		/// <summary>
		/// -1 until a purchase, and again after a collection or restore that resets it.
		/// </summary>
		private int m_iPurchaseIndex = -1;
		private int m_iMoment_ItemSearchingBecomesAvailable = 0;

		/// <summary>
		/// Tuning block deserialized from JSON. Every duration is text in D_H_M_S form, converted
		/// to seconds on each call, and the per-resource maps fall back to their DefaultItem entry
		/// when the code has no key.
		/// </summary>
		public class JSON_Config : JSON_Base
		{
			/// <summary>
			/// One hireable service: duration text, plus price and discounted price as text parsed
			/// into a ResourceCollection.
			/// </summary>
			public class JSON_Service : JSON_Base
			{
				public string Duration;
				public string Price;
				public string DiscountedPrice;
			}

			public JSON_Config()
			{

			}

			public int GetDurationOfFreeServices()
			{
				return Text.GetSecondsFromTimeText(InitialDurationOfFreeServices, Text.TimeFormat.D_H_M_S);
			}

			public int GetDurationOfService(int iServiceIndex)
			{
				return Text.GetSecondsFromTimeText(Services[iServiceIndex].Duration, Text.TimeFormat.D_H_M_S);
			}

			public ResourceCollection GetPriceOfService(int iServiceIndex)
			{
				return new ResourceCollection(Text.GetLongCountMapFromString(Services[iServiceIndex].Price, false));
			}

			public ResourceCollection GetDiscountedPriceOfService(int iServiceIndex)
			{
				return new ResourceCollection(Text.GetLongCountMapFromString(Services[iServiceIndex].DiscountedPrice, false));
			}

			public int GetSearchTime(string strResourceCode)
			{
				string strTimeText = ItemSearchTime.TryGetValueOrReturnDefault(strResourceCode) ?? ItemSearchTime.TryGetValueOrReturnDefault("DefaultItem");
				return Text.GetSecondsFromTimeText(strTimeText, Text.TimeFormat.D_H_M_S);
			}

			public int GetDeliverTime(string strResourceCode)
			{
				string strTimeText = ItemDeliverTime.TryGetValueOrReturnDefault(strResourceCode) ?? ItemDeliverTime.TryGetValueOrReturnDefault("DefaultItem");
				return Text.GetSecondsFromTimeText(strTimeText, Text.TimeFormat.D_H_M_S);
			}

			/// <summary>
			/// Each entry's first two values are passed as the bounds of one random draw, so the
			/// number of offers equals the number of entries configured for the resource.
			/// </summary>
			public int[] GetRandomQuantities(string strResourceCode)
			{
				int[][] QuantityAry = Quantities.TryGetValueOrReturnDefault(strResourceCode) ?? Quantities.TryGetValueOrReturnDefault("DefaultItem");

				int iElementCount = QuantityAry.Length;
				int[] result = new int[iElementCount];
				for (int i = 0; i < iElementCount; i++)
				{
					result[i] = Math.GetRandomValueInRange(QuantityAry[i][0], QuantityAry[i][1]);
				}

				return result;
			}

			/// <summary>
			/// Each price is floor(MaxMarketValue × quantity × ratio), raised to at least 1. With
			/// MaxMarketValue 50, quantity 3 and ratio 0.8 the price is 120; ratio 0.001 gives
			/// floor(0.15) = 0, which becomes 1. The ratio array sets the count and must not be
			/// longer than ary_iQuantities.
			/// </summary>
			public int[] GetPrices(string strResourceCode, int[] ary_iQuantities)
			{
				float[] RatioPriceToMaxMarketValueAry = PurchasePriceAsRatioOfMaxMarketValue.TryGetValueOrReturnDefault(strResourceCode) ?? PurchasePriceAsRatioOfMaxMarketValue.TryGetValueOrReturnDefault("DefaultItem");

				ResourceSpec pRsrcSpec = ResourceSpecManager.Get.GetResourceSpec(strResourceCode);
				int iMaxMarketValuePerUnit = pRsrcSpec.MaxMarketValue;

				int iElementCount = RatioPriceToMaxMarketValueAry.Length;
				int[] result = new int[iElementCount];
				for (int i = 0; i < iElementCount; i++)
				{
					result[i] = System.Math.Max(1, UnityEngine.Mathf.FloorToInt((float)iMaxMarketValuePerUnit * ary_iQuantities[i] * RatioPriceToMaxMarketValueAry[i]));
				}

				return result;
			}

			public int GetSearchAgainDelay_PreviousItemDeclined()
			{
				return Text.GetSecondsFromTimeText(SearchAgainDelay_PreviousItemDeclined, Text.TimeFormat.D_H_M_S);
			}

			public int GetSearchAgainDelay_PreviousItemPurchased()
			{
				return Text.GetSecondsFromTimeText(SearchAgainDelay_PreviousItemPurchased, Text.TimeFormat.D_H_M_S);
			}

			public string InitialDurationOfFreeServices;
			public JSON_Service[] Services;

			public Dictionary<string, string> ItemSearchTime;
			public Dictionary<string, string> ItemDeliverTime;

			// Duration times
			public string SearchAgainDelay_PreviousItemDeclined;
			public string SearchAgainDelay_PreviousItemPurchased;

			/// <summary>
			/// Maps a resource code to its quantity ranges, one two-value entry per offer.
			/// </summary>
			public Dictionary<string, int[][]> Quantities;
			// Sell this item in this quantity for a percentage of the fully upgraded market price
			public Dictionary<string, float[]> PurchasePriceAsRatioOfMaxMarketValue;
		}
	}
}
