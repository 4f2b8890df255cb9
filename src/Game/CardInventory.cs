/*
 * Tracks, per card ID, how many copies of each card the player holds unplaced and has placed, and
 * works out from the card specs and the player's "xp" level which cards are unlocked, visible, new
 * or owed more copies. Initialize reconciles stored counts against CardSpecManager's specs,
 * Notify_LevelUp tops counts up once per level, and UseCard, RestoreCard, AddCards and RemoveCards
 * change counts and then request a game save. The dictionary and the notified-level set are what
 * the restore-code methods persist; the activated card lives only in memory. The level queries
 * read LevelsAwarded front to back and stop at the first level not reached, so they assume it is
 * sorted ascending.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using RALREVAN;
using RALREVAN.WB;
using System.Collections.Generic;
using LevelManager = RALREVAN.WB.LevelManager;

namespace Game
{
	public class CardInventory : GameComponent
	{
		/// <summary>
		/// Set by each constructor and cleared by the finalizer only if it still points at the
		/// finalized instance, so collecting an older instance never unsets a newer one.
		/// </summary>
		static CardInventory	s_instance;
		/// <summary>
		/// Keyed by card ID; entries are created on demand by AddCards, RemoveCards and
		/// GetNumCardsThatShouldBeAdded, while lookups through the indexer elsewhere throw
		/// KeyNotFoundException for a card with no entry.
		/// </summary>
		Dictionary<string, CardInfo>	m_dct_strCardID_to_pCardInfo = new Dictionary<string, CardInfo>();
		/// <summary>
		/// Levels Notify_LevelUp has already processed; saved with the cards so a level's awards
		/// are granted only once, even across a restore.
		/// </summary>
		HashSet<int>					m_set_iNotifiedLevels = new HashSet<int>();
		/// <summary>
		/// Set by ActivateCard and cleared by DeactivateCard, Shutdown, or UseCard when that same
		/// spec is used.
		/// </summary>
		CardSpec						m_pActivatedCard;

		public	CardInventory()
		{
			s_instance	= this;
		}

		~CardInventory()
		{
			if (ReferenceEquals(s_instance, this)) s_instance	= null;
		}

		static public	CardInventory	Get				{ get { return s_instance; } }
		public Dictionary<string, CardInfo>	AllCards	{ get { return m_dct_strCardID_to_pCardInfo; } }
		public CardSpec						ActivatedCard	{ get { return m_pActivatedCard; } }

		public void Initialize(bool bNewGame, out SortedDictionary<int, HashSet<string>> dct_iLevel_to_strCardIDsNewlyLocked)
		{
			// Stays null unless some card turns out to be locked again; keys are levels in
			// ascending order, values the card IDs that are locked at that level.
			dct_iLevel_to_strCardIDsNewlyLocked	= null;

			List<CardSpec> lst_pCardSpecs	= CardSpecManager.Get.AllCardSpecs();
			int iStartLevel	= LevelManager.Get.GetLevel("xp");
			foreach (CardSpec pCardSpec in lst_pCardSpecs)
			{
				// Get card info or setup a default.
				CardInfo	pCardInfo	= m_dct_strCardID_to_pCardInfo.TryGetValueOrInsertAndReturnNew(pCardSpec.CardID);

				// On a new game the starting copies count as already placed, not as unplaced
				// inventory.
				if (bNewGame)
				{
					pCardInfo.NumPlaced	= pCardSpec.StartingAmount;
				}
				else if (!pCardSpec.UseZeroCopiesOnLevelUp)
				{
					// Determined how many copies of each card we should have and add the correct amounts.
					bool	bNewlyLocked;
					// For a saved game, compare held copies with what the current level grants; a
					// positive result tops up inventory, otherwise bNewlyLocked reports a card the
					// player holds more of than the level allows.
					int iNumCardsToAdd	= GetNumCardsThatShouldBeAdded(pCardSpec, iStartLevel, out bNewlyLocked);
					if (iNumCardsToAdd > 0)
					{
						AddCards(pCardSpec, iNumCardsToAdd);
					}
					else if (bNewlyLocked && pCardSpec.LevelsAwarded.Count > 0)
					{
						// Walk upward from the current level and record each level at which the
						// card is still locked, stopping at the first level where it is not.
						// Example: a house awarded at [4, 8], current level 3, copies held: level
						// 3 is recorded, and at level 4 the grant is nonzero, so the scan stops
						// there.
						int	iCurrentLoopLevel	= iStartLevel;
						int iLevelToStopSearch	= pCardSpec.LevelsAwarded[pCardSpec.LevelsAwarded.Count - 1];
						if (iLevelToStopSearch < iCurrentLoopLevel)
						{
							iLevelToStopSearch	= JSONData.Get.Tuning_Game.LastLevelToNotifyOfCardRemoval;	// Push it well out thare in case the house upgrades levels are set way out.
						}
						for (; iCurrentLoopLevel <= iLevelToStopSearch; ++iCurrentLoopLevel)
						{
							this.GetNumCardsThatShouldBeAdded(pCardSpec, iCurrentLoopLevel, out bNewlyLocked);
							if (bNewlyLocked)
							{
								if (dct_iLevel_to_strCardIDsNewlyLocked == null)
								{
									dct_iLevel_to_strCardIDsNewlyLocked	= new SortedDictionary<int, HashSet<string>>();
								}
								dct_iLevel_to_strCardIDsNewlyLocked.TryGetValueOrInsertAndReturnNew(iCurrentLoopLevel).Add(pCardSpec.CardID);
							}
							else
							{
								break;
							}
						}
					}
				}
			}

			if (!bNewGame)
			{
				// Keys are copied first because removing from a Dictionary while enumerating it
				// throws. Entries whose card ID has no spec, such as a card CardSpecManager
				// skipped for a disabled feature, are dropped.
				List<string> lst_strCardIDs	= new List<string>(m_dct_strCardID_to_pCardInfo.Keys);
				for (int i = 0; i < lst_strCardIDs.Count; ++i)
				{
					string strCardID	= lst_strCardIDs[i];
					CardSpec pSpec	= CardSpecManager.Get.GetCardSpec(strCardID);
					if (pSpec == null)
					{
						m_dct_strCardID_to_pCardInfo.Remove(strCardID);
					}
				}
			}
		}

		/// <summary>
		/// Writes the cards as two parallel repeated fields, IDs and serialized CardInfo, filled in
		/// the same enumeration order so index i of one matches index i of the other;
		/// ReadFromRestoreCode pairs them back by index.
		/// </summary>
		public void	WriteToRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
		{
			// A Lean save neither writes nor reads card state, so the in-memory dictionary is
			// kept as it is.
			if (iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}

			// pMessage must be a GameContextData; any other message makes this cast null and the
			// assignment below throws.
			GameContextData					pGameContextData		= pMessage as GameContextData;
			CardInventory_GameData			pCardInventory_GameData	= new CardInventory_GameData();

			foreach (KeyValuePair<string, CardInfo> kvp in m_dct_strCardID_to_pCardInfo)
			{
				pCardInventory_GameData.KeyCardIDs.Add(kvp.Key);
				pCardInventory_GameData.ValueCardInfo.Add(kvp.Value.WriteData(iMode));
			}
			
			foreach (int iNotifiedLevel in m_set_iNotifiedLevels)
			{
				pCardInventory_GameData.NotifiedLevels.Add(iNotifiedLevel);
			}
			
			// Stored as serialized bytes, which ReadFromRestoreCode parses back with MergeFrom.
			pGameContextData.CardInventoryData	= pCardInventory_GameData.ToByteString();
		}
		
		/// <summary>
		/// Restored entries go in with Dictionary.Add, which throws on a card ID already present,
		/// so the dictionary must be empty first, as after Shutdown.
		/// </summary>
		public void	ReadFromRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
		{
			if (iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}

			GameContextData		pGameContextData		= pMessage as GameContextData;
			CardInventory_GameData			pCardInventory_GameData	= new CardInventory_GameData();
			pCardInventory_GameData.MergeFrom(pGameContextData.CardInventoryData);
			
			for (int i = 0; i < pCardInventory_GameData.KeyCardIDs.Count; i++)
			{
				// Each CardInfo is rebuilt from the entry at the same index as its key.
				CardInfo	pCardInfo	= new CardInfo(iMode, pCardInventory_GameData.ValueCardInfo[i]);
				m_dct_strCardID_to_pCardInfo.Add(pCardInventory_GameData.KeyCardIDs[i], pCardInfo);
			}

			for (int i = 0; i < pCardInventory_GameData.NotifiedLevels.Count; i++)
			{
				m_set_iNotifiedLevels.Add(pCardInventory_GameData.NotifiedLevels[i]);
			}
		}

		/// <summary>
		/// Empties all state so a later ReadFromRestoreCode or Initialize starts from nothing.
		/// </summary>
		public void Shutdown()
		{
			m_set_iNotifiedLevels.Clear();
			m_dct_strCardID_to_pCardInfo.Clear();
			m_pActivatedCard	= null;
		}

		public bool IsCardVisible(CardSpec pCardSpec)
		{
			// Visible when the next unlock is at most NumLevelsToShowBeforeUnlock levels ahead, or
			// when any copy is placed. Example: level 5, show-ahead 2, next unlock 7 gives 7 <= 7,
			// visible. Both parts use the indexer, so the card needs an entry.
			return GetLevelOfNextUnlock(pCardSpec) <= LevelManager.Get.GetLevel("xp") + pCardSpec.NumLevelsToShowBeforeUnlock || m_dct_strCardID_to_pCardInfo[pCardSpec.CardID].NumPlaced > 0;
		}

		public bool IsCardUnlocked(CardSpec pCardSpec)
		{
			int iLevel	= LevelManager.Get.GetLevel("xp");
			// While a level-up is queued the current level's awards are not yet counted, so a card
			// with placeable copies counts as unlocked only if its first award came at an earlier
			// level.
			if (GetNumCardsAvailableToPlace(pCardSpec) > 0)
			{
				if (!LevelUpManager.Get.HasQueuedLevelUp())
				{
					return true;
				}
				return iLevel > this.GetLevelOfFirstUnlock(pCardSpec);
			}
			else
			{
				int	iNextUnlockLevel	= 0;
				// Houses and hotels, chosen by the object the next placement would create, are
				// judged by their first award level; other cards by GetLevelOfNextUnlock, which is
				// 0 for a fully placed unlimited-use card.
				if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouseOrHotel(GetNextObjectID(pCardSpec)))
				{
					iNextUnlockLevel	= GetLevelOfFirstUnlock(pCardSpec);
				}
				else
				{
					iNextUnlockLevel	= GetLevelOfNextUnlock(pCardSpec);
				}
				if (iNextUnlockLevel < iLevel)
				{
					return true;
				}
				// A level equal to the current one counts only once no level-up is pending, the
				// same rule GetNumCardsUnlocked applies.
				if (iNextUnlockLevel == iLevel && !LevelUpManager.Get.HasQueuedLevelUp())
				{
					return true;
				}

				return false;
			}
		}

		public int GetNumCardsAvailableToPlace(CardSpec pCardSpec)
		{
			// Negative when more copies are placed than the current level unlocks.
			return GetNumCardsUnlocked(pCardSpec) - GetNumCardsPlaced(pCardSpec);
		}

		public int GetNumCardsInInventory(CardSpec pCardSpec)
		{
			// Unknown card IDs read as zero here and in GetNumCardsPlaced instead of throwing.
			CardInfo	pCardInfo	= m_dct_strCardID_to_pCardInfo.TryGetValueOrReturnDefault(pCardSpec.CardID);
			return	pCardInfo == null ? 0 : pCardInfo.NumInInventory;
		}

		public int GetNumCardsPlaced(CardSpec pCardSpec)
		{
			CardInfo	pCardInfo	= m_dct_strCardID_to_pCardInfo.TryGetValueOrReturnDefault(pCardSpec.CardID);
			return	pCardInfo == null ? 0 : pCardInfo.NumPlaced;
		}

		public bool IsCardNew(CardSpec pCardSpec)
		{
			CardInfo	pCardInfo	= m_dct_strCardID_to_pCardInfo.TryGetValueOrReturnDefault(pCardSpec.CardID);
			return	pCardInfo != null && pCardInfo.New;
		}

		public void SetCardIsNew(CardSpec pCardSpec, bool bIsNew)
		{
			// Throws KeyNotFoundException when the card has no entry.
			m_dct_strCardID_to_pCardInfo[pCardSpec.CardID].New	= bIsNew;
			RequestSave();
		}

		public int GetNumCardsUnlocked(CardSpec pCardSpec)
		{
			// Starting copies plus the award of each level reached, stopping at the first level
			// not reached. Example: StartingAmount 1, LevelsAwarded [3, 6], AmountsAtLevels [2, 4]
			// at level 6 gives 1 + 2 + 4 = 7, or 3 while the level-6 level-up is still queued.
			int	iNumUnlocked	= pCardSpec.StartingAmount;
			int	iLevel			= LevelManager.Get.GetLevel("xp");
			for (int i = 0; i < pCardSpec.LevelsAwarded.Count; ++i)
			{
				if (pCardSpec.LevelsAwarded[i] < iLevel || (pCardSpec.LevelsAwarded[i] == iLevel && !LevelUpManager.Get.HasQueuedLevelUp()))
				{
					// An empty AmountsAtLevels means each award level grants one copy.
					if (pCardSpec.AmountsAtLevels.Count > 0)
					{
						iNumUnlocked	+= pCardSpec.AmountsAtLevels[i];
					}
					else
					{
						iNumUnlocked	+= 1;
					}
				}
				else
				{
					break;
				}
			}
			return iNumUnlocked;
		}

		public bool IsNextUnlockVisible(CardSpec pCardSpec)
		{
			int	iNextUnlockLevel	= GetLevelOfNextUnlock(pCardSpec);

			// int.MaxValue means nothing is left to unlock, so such a card never shows a next
			// unlock.
			if (iNextUnlockLevel == int.MaxValue)
			{
				return false;
			}

			return iNextUnlockLevel <= LevelManager.Get.GetLevel("xp") + pCardSpec.NumLevelsToShowBeforeUnlock;
		}

		public int GetLevelOfNextUnlock(CardSpec pCardSpec)
		{
			// Throws for a card without an entry.
			int iNumPlaced	= m_dct_strCardID_to_pCardInfo[pCardSpec.CardID].NumPlaced;

			// Once MaxAwarded copies are placed there is no further award level: unlimited-use
			// cards report 0, others int.MaxValue.
			if (iNumPlaced >= pCardSpec.MaxAwarded)
			{
				if (pCardSpec.UnlimitedUses)
				{
					return 0;	// Found a card that is always unlocked.
				}
				else
				{
					return int.MaxValue;
				}
			}

			int	iLevel	= LevelManager.Get.GetLevel("xp");
			// Returns the first award level strictly above the current level. Example:
			// LevelsAwarded [3, 6, 9] at level 6 gives 9. If none is above, the first entry is
			// returned, and an empty list throws ArgumentOutOfRangeException there.
			for (int i = 0; i < pCardSpec.LevelsAwarded.Count; ++i)
			{
				if (pCardSpec.LevelsAwarded[i] > iLevel)
				{
					return pCardSpec.LevelsAwarded[i];
				}
			}
			return pCardSpec.LevelsAwarded[0];	// Not actually possible i believe!
		}

		public float	GetSortRating(CardSpec pCardSpec)
		{
			// The else binds to this outer if, so an available card with no available-override
			// falls through to its first unlock level rather than using the unavailable override.
			if (IsCardUnlocked(pCardSpec) &&
				GetNumCardsAvailableToPlace(pCardSpec) > 0)
			{
				if (pCardSpec.SortLevelOverrideWhenAvailable != null)
				{
					return pCardSpec.SortLevelOverrideWhenAvailable.Value;
				}
			}
			else
			if (pCardSpec.SortLevelOverrideWhenUnavailable != null)
			{
				return pCardSpec.SortLevelOverrideWhenUnavailable.Value;
			}

			// Cards with no award levels get int.MaxValue here and sort after all others.
			return GetLevelOfFirstUnlock(pCardSpec);
		}

		public int GetLevelOfFirstUnlock(CardSpec pCardSpec)
		{
			// This and GetLevelOfFinalUnlock both return int.MaxValue for a card with no award
			// levels.
			if (pCardSpec.LevelsAwarded.Count == 0)
			{
				return int.MaxValue;
			}
			return pCardSpec.LevelsAwarded[0];
		}

		public int GetLevelOfFinalUnlock(CardSpec pCardSpec)
		{
			if (pCardSpec.LevelsAwarded.Count > 0)
			{
				return pCardSpec.LevelsAwarded[pCardSpec.LevelsAwarded.Count - 1];
			}
			return int.MaxValue;
		}

		/// <summary>
		/// Adds to the unplaced count, creating the entry if needed; a zero count returns early so
		/// no save is requested.
		/// </summary>
		public void AddCards(CardSpec pCardSpec, int iNumCards = 1)
		{
			if (iNumCards == 0)
			{
				return;
			}

			// Update cards in the inventory.
			m_dct_strCardID_to_pCardInfo.TryGetValueOrInsertAndReturnNew(pCardSpec.CardID).NumInInventory	+= iNumCards;
			RequestSave();
		}

		/// <summary>
		/// Mirror of AddCards that subtracts from the unplaced count, also creating the entry if
		/// missing.
		/// </summary>
		public void RemoveCards(CardSpec pCardSpec, int iNumCards = 1)
		{
			if (iNumCards == 0)
			{
				return;
			}

			// Update cards in the inventory.
			m_dct_strCardID_to_pCardInfo.TryGetValueOrInsertAndReturnNew(pCardSpec.CardID).NumInInventory	-= iNumCards;
			RequestSave();
		}

		public void UseCard(CardSpec pCardSpec)
		{
			// Using the activated card ends the activation.
			if (pCardSpec == m_pActivatedCard)
			{
				m_pActivatedCard	= null;
			}

			// The entry must exist; a missing one gives null here and the updates below throw.
			CardInfo	pCardInfo	= m_dct_strCardID_to_pCardInfo.TryGetValueOrReturnDefault(pCardSpec.CardID);

			// Update cards in the inventory.
			if (!pCardSpec.UnlimitedUses)
			{
				// Unlimited-use cards keep their unplaced count, but the placed count still rises,
				// which advances GetNextObjectID and can reach MaxAwarded in GetLevelOfNextUnlock.
				pCardInfo.NumInInventory	-= 1;
			}
			pCardInfo.NumPlaced		+= 1;
			RequestSave();
		}

		public void ActivateCard(CardSpec pCardSpec)
		{
			m_pActivatedCard	= pCardSpec;
		}

		public void DeactivateCard()
		{
			m_pActivatedCard	= null;
		}

		public void Notify_LevelUp(int iNewLevel, bool bDoNotFlagDecorationsAsNew = false)
		{
			// Each level is processed at most once; the set is saved with the cards, so a level
			// seen again after a restore grants nothing.
			if (m_set_iNotifiedLevels.Contains(iNewLevel))
			{
				return;
			}
			m_set_iNotifiedLevels.Add(iNewLevel);

			// Determined how many copies of each card we should have and add the correct amounts
			foreach (KeyValuePair<string, CardInfo> kvp in AllCards)
			{
				// Only cards that already have an entry are checked.
				CardSpec	pCardSpec		= CardSpecManager.Get.GetCardSpec(kvp.Key);
				if (pCardSpec.LevelsAwarded.Contains(iNewLevel) && !pCardSpec.UseZeroCopiesOnLevelUp)
				{
					// Find any new cards that should have been added.
					int	iNumCardsTotalForLevel	= this.GetNumTotalCardsThatShouldBeAvailableAtLevel(pCardSpec, iNewLevel);
					// Tops up to the total for the level, counting placed and unplaced copies.
					// Example: StartingAmount 1, awards of 2 at level 3 and 4 at level 6, three
					// copies held on reaching 6: total 7, so 4 are added.
					int	iNumNewCards	= iNumCardsTotalForLevel - (kvp.Value.NumInInventory + kvp.Value.NumPlaced);
					if (iNumNewCards > 0)
					{
						AddCards(pCardSpec, iNumNewCards);
					}
					// Set the new flag.
					if (!bDoNotFlagDecorationsAsNew || pCardSpec.InventoryType != CardInventoryType.Decorations)
					{
						// Decoration cards skip the flag when bDoNotFlagDecorationsAsNew is set;
						// each flagged card requests its own save.
						this.SetCardIsNew(pCardSpec, true);
					}
				}
			}

			// Update the visual inventory if it is already open.
			if (Menu_Inventory.Get.Showing)
			{
				// Lets an open inventory menu show the new counts and flags.
				Menu_Inventory.Get.RefreshFilter();
			}

		}

		public bool AnyNewCards()
		{
			// Stops at the first card flagged New in enumeration order; if the tutorial hides the
			// production tab and that card is a production card, the result is false without
			// looking at later cards.
			foreach (KeyValuePair<string, CardInfo> kvp in AllCards)
			{
				if (kvp.Value.New)
				{
					// check to see if card should be disabled in tutorial
					if (TutorialManager.Get.ShouldDisableProductionTab())
					{
						CardSpec cardSpec = CardSpecManager.Get.GetCardSpec(kvp.Key);
						if (cardSpec.InventoryType == CardInventoryType.Production)
						{
							// new card, but disabled in tutorial
							return false;
						}
					}

					// found a new card
					return true;
				}
			}
			return false;
		}

		public void	RestoreCard(CardSpec pCardSpec)
		{
			// Moves one copy from placed back to unplaced; as in UseCard, the entry must already
			// exist.
			CardInfo	pCardInfo	= m_dct_strCardID_to_pCardInfo.TryGetValueOrReturnDefault(pCardSpec.CardID);
			pCardInfo.NumInInventory	+= 1;
			pCardInfo.NumPlaced			-= 1;
			RequestSave();
		}

		public string GetNextObjectID(CardSpec pCardSpec)
		{
			int iCardsPlaced	= this.GetNumCardsPlaced(pCardSpec);
			// The placed count picks which object the next placement creates, clamped to the last
			// object ID. Example: three object IDs and five placed gives index 2.
			int iIndex			= System.Math.Min(iCardsPlaced, pCardSpec.GetNumObjectIDs()-1);
			return pCardSpec.GetObjectIDForIndex(iIndex);
		}

		int GetNumTotalCardsThatShouldBeAvailableAtLevel(CardSpec pCardSpec, int iLevel)
		{
			// Starting copies plus the amount of every award level at or below iLevel; unlike
			// GetNumCardsUnlocked it ignores queued level-ups. Example: awards at [3, 6] checked
			// at level 5 count only the level-3 amount.
			int	iCardsForLevel			= 0;

			// Add on the copies we should have from the starting amounts.
			iCardsForLevel	+= pCardSpec.StartingAmount;

			// Add on any levels that should have been added.
			for (int i = 0; i < pCardSpec.LevelsAwarded.Count; ++i)
			{
				if (pCardSpec.LevelsAwarded[i] > iLevel)
				{
					break;
				}

				iCardsForLevel	+= pCardSpec.GetAmountAtLevelIndex(i);
			}

			return iCardsForLevel;
		}

		int GetNumCardsThatShouldBeAdded(CardSpec pCardSpec, int iLevel, out bool bNewlyLocked)
		{
			// Creates an entry if missing, so cards seen for the first time get one here.
			CardInfo	pCardInfo		= m_dct_strCardID_to_pCardInfo.TryGetValueOrInsertAndReturnNew(pCardSpec.CardID);
			int iAutomaticCardsForLevel = GetNumTotalCardsThatShouldBeAvailableAtLevel(pCardSpec, iLevel);
			int iHeldCards				= pCardInfo.NumInInventory + pCardInfo.NumPlaced;
			// Positive means copies are owed at this level; zero or below falls through to lock
			// checks that differ by card kind.
			int iCardsThatShouldBeAdded	= iAutomaticCardsForLevel - iHeldCards;
			if (iCardsThatShouldBeAdded > 0)
			{
				bNewlyLocked	= false;
				return iCardsThatShouldBeAdded;
			}
			else if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(pCardSpec.ObjectIDs[0]))
			{
				// Special case for houses. It is perfectly valid to level down houses as "resetting the level" is a god damn pita.
				// Let the user place houses for free after completing a specific level and then if they "reset" their level, then they can place them
				// as non-refundable and such.
				if (iAutomaticCardsForLevel == 0 && iHeldCards > 0)
				{
					// A house is locked only when the level grants none yet some are held; holding
					// more than a nonzero grant is allowed.
					bNewlyLocked	= true;	// For all intents and purposes this card is no longer "unlocked".
					return 0;
				}
			}
			else if (pCardSpec.UnlimitedUses)
			{
				// For unlimited-use cards only unplaced copies matter, so placed copies alone
				// never lock it.
				if (iAutomaticCardsForLevel == 0 && pCardInfo.NumInInventory > 0)
				{
					bNewlyLocked	= true;	// For all intents and purposes this card is no longer "unlocked".
					return 0;
				}
			}
			else
			{
				// Any other card is locked as soon as it holds more than the level grants.
				// Example: grant 2 with 3 held gives -1, locked, nothing added.
				if (iCardsThatShouldBeAdded < 0)
				{
					bNewlyLocked	= true;	// For all intents and purposes this card is no longer "unlocked".
					return 0;
				}
			}
			bNewlyLocked	= false;

			return 0;
		}

		void	RequestSave()
		{
			// Every inventory change uses the game save context.
			GameSaver.Get.RequestSave((int)SaveGameContext.Game);
		}
	}
}
