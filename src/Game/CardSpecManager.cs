/*
 * Builds the card catalog from loaded data: each "Default" entry becomes a CardSpec, unless a
 * feature it needs is disabled, and is indexed by card ID, by each of its object IDs, and into
 * rent or production lists by inventory type; each "Rarities" entry becomes a CardRaritySpec keyed
 * by rarity. A second pass gives production cards without award levels one taken from their
 * production structure, then registers every card with the resource, asset and level-reward
 * managers. Initialize needs those managers in place, and a second run throws on duplicate keys.
 */
using System;
namespace Game
{
	using RALREVAN;
	using RALREVAN.WB;
	using RALREVAN.WB2D;
	using System.Collections.Generic;
	using WorldObjectSpecManager = RALREVAN.WB2D.WorldObjectSpecManager;

	public class CardSpecManager : GameComponent
	{
		/// <summary>
		/// Set by the constructor and cleared by the finalizer only if it still holds this
		/// instance.
		/// </summary>
		static CardSpecManager			s_instance;

		/// <summary>
		/// In registration order; GetCardSpec(int) indexes into it.
		/// </summary>
		List<CardSpec>					m_lst_pCardSpecs				= new List<CardSpec>();
		Dictionary<string, CardSpec>	m_dct_CardSpecs					= new Dictionary<string, CardSpec>();
		Dictionary<string, CardRaritySpec>	m_dct_CardRaritySpecs			= new Dictionary<string, CardRaritySpec>();
		/// <summary>
		/// For one object ID, this list and the three icon lists below are parallel: index i of
		/// each comes from the same card.
		/// </summary>
		Dictionary<string, List<string>>	m_dct_strObjectID_to_lst_strCardIDs	= new Dictionary<string, List<string>>();
		Dictionary<string, List<string>>	m_dct_strObjectID_to_lst_strTinyIcons = new Dictionary<string, List<string>>();
		Dictionary<string, List<string>>	m_dct_strObjectID_to_lst_strTinyIconsDisabled = new Dictionary<string, List<string>>();
		Dictionary<string, List<string>>	m_dct_strObjectID_to_lst_strLargeIcons	= new Dictionary<string, List<string>>();

		List<CardSpec>					m_lst_pProductionStructureCardSpecs	= new List<CardSpec>();
		List<CardSpec>					m_lst_pRentStructureCardSpecs		= new List<CardSpec>();

		public CardSpecManager()
		{
			s_instance	= this;
		}

		~CardSpecManager()
		{
			if (s_instance == this)
			{
				s_instance	= null;
			}
		}

		static public CardSpecManager	Get							{ get { return s_instance; } }
		public List<CardSpec>			ProductionStructureCardSpecs { get { return m_lst_pProductionStructureCardSpecs; } }
		public List<CardSpec>			RentStructureCardSpecs		{ get { return m_lst_pRentStructureCardSpecs; } }

		public void	Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_Cards)
		{
			// A null table leaves the manager empty.
			if (dct_lst_Cards == null)
			{
				return;
			}

			if (dct_lst_Cards.ContainsKey("Default"))
			{
				foreach (Dictionary<string, string> dl in dct_lst_Cards["Default"])
				{
					// Create the new card spec.
					CardSpec	pCardSpec	= new CardSpec(dl);

					// Skip Penny's card if the penny feature is not checked
					if (pCardSpec.CardID == "C_PennysParcels" && 
						!RALREVAN.FeaturesManager.Get.IsFeatureEnabled("Penny"))
					{
						continue;
					}

					// Any card ID containing RunningTrack is dropped when the Jogger feature is
					// off; skipped cards are absent from every index, so CardInventory drops their
					// saved entries.
					if (pCardSpec.CardID.Contains("RunningTrack") &&
						!RALREVAN.FeaturesManager.Get.IsFeatureEnabled("Jogger"))
					{
						continue;
					}

					// Register it within the manager.
					m_lst_pCardSpecs.Add(pCardSpec);
					// Dictionary.Add throws on a repeated card ID, after the spec is already in
					// the list.
					m_dct_CardSpecs.Add(pCardSpec.CardID, pCardSpec);
					for (int i = 0; i < pCardSpec.ObjectIDs.Length;++i)
					{
						// A missing tiny icon is stored as null to keep the lists aligned; the
						// large icon has no such guard, so ObjectIconLarge must be at least as
						// long as ObjectIDs.
						string strIconToAdd		= i < pCardSpec.ObjectIconTiny.Length ? pCardSpec.ObjectIconTiny[i] : null;
						string strIconToAddDis	= i < pCardSpec.ObjectIconTinyDisabled.Length ? pCardSpec.ObjectIconTinyDisabled[i] : null;
						m_dct_strObjectID_to_lst_strCardIDs	.TryGetValueOrInsertAndReturnNew(pCardSpec.ObjectIDs[i]).Add(pCardSpec.CardID);
						m_dct_strObjectID_to_lst_strTinyIcons		.TryGetValueOrInsertAndReturnNew(pCardSpec.ObjectIDs[i]).Add(strIconToAdd);
						m_dct_strObjectID_to_lst_strTinyIconsDisabled.TryGetValueOrInsertAndReturnNew(pCardSpec.ObjectIDs[i]).Add(strIconToAddDis);
						m_dct_strObjectID_to_lst_strLargeIcons		.TryGetValueOrInsertAndReturnNew(pCardSpec.ObjectIDs[i]).Add(pCardSpec.ObjectIconLarge[i]);
					}
					if (pCardSpec.InventoryType == CardInventoryType.Rent)
					{
						m_lst_pRentStructureCardSpecs.Add(pCardSpec);
					}
					if (pCardSpec.InventoryType == CardInventoryType.Production)
					{
						m_lst_pProductionStructureCardSpecs.Add(pCardSpec);
					}
				}
			}

			// Create rarity specs.
			if (dct_lst_Cards.ContainsKey("Rarities"))
			{
				foreach (Dictionary<string, string> dl in dct_lst_Cards["Rarities"])
				{
					// Create the new card rarity spec.
					CardRaritySpec	pCardRaritySpec	= new CardRaritySpec(dl);

					// Register it within the manager.
					m_dct_CardRaritySpecs.Add(pCardRaritySpec.Rarity, pCardRaritySpec);
				}
			}

			// Fix up default values.
			foreach (CardSpec pCardSpec in AllCardSpecs())
			{
				// Update Production icons.
				BuildingSpec pBuildingSpec	= WorldObjectSpecManager.Get.GetBuildingSpec(pCardSpec.ObjectIDs[0]);
				// Only the first object ID's building is consulted. A production card with no
				// award levels unlocks once, at the level required by its structure's first good.
				if (pBuildingSpec != null)
				{
					ProductionStructureSpec	pPSS	= ProductionPipelineManager.Get.GetProductionStructureSpec(pBuildingSpec.ProductionStructure);
					if (pPSS != null && pCardSpec.LevelsAwarded.Count == 0)
					{
						int	iLevelRequired	= pPSS.GoodSpecs[0].LevelRequired;
						// Done before the reward loop below, so this added level gets a reward
						// registered too.
						pCardSpec.LevelsAwarded.Add(iLevelRequired);
						pCardSpec.MaxAwarded	= 1;
					}
				}

				// Register card flavor resources.
				ResourceSpecManager.Get.RegisterResource(pCardSpec.CardID, null, null, -1, -1, -1, -1, -1, null, "Card", JSONData.Get.Tuning_Game.DooberCreationPriority.CardPriority);

				// Register icons.
				for (int i = 0; i < pCardSpec.ResourceAsset.Length; ++i)
				{
					ResourceSpecManager.Get.RegisterAsset(pCardSpec.ResourceAsset[i], pCardSpec.CardID, "Level Up Reward Icon", false);
					ResourceSpecManager.Get.RegisterAsset(pCardSpec.ResourceAsset[i], pCardSpec.CardID, "Doober Icon", false);
				}

				// Register rewards.
				foreach (int iLevel in pCardSpec.LevelsAwarded)
				{
					// IndexOf finds the first match, so a level listed twice registers the first
					// occurrence's amount both times.
					var collection = new ResourceCollection(pCardSpec.CardID, pCardSpec.GetAmountAtLevelIndex(pCardSpec.LevelsAwarded.IndexOf(iLevel)));
					LevelRewardsManager.Get.RegisterRewardForLevel(iLevel, "xp", collection);
				}
			}
		}

		public List<CardSpec> AllCardSpecs()
		{
			return m_lst_pCardSpecs;
		}

		public int GetCardSpecCount()
		{
			return m_lst_pCardSpecs.Count;
		}

		/// <summary>
		/// For the same object ID, the results of this and the three icon lookups line up by index.
		/// </summary>
		public List<string> GetCardIDsFromObjectID(string strObjectID)
		{
			return m_dct_strObjectID_to_lst_strCardIDs.TryGetValueOrReturnDefault(strObjectID);
		}

		public List<string> GetObjectTinyIconsFromObjectID(string strObjectID)
		{
			return m_dct_strObjectID_to_lst_strTinyIcons.TryGetValueOrReturnDefault(strObjectID);
		}

		public List<string> GetObjectTinyIconsDisabledFromObjectID(string strObjectID)
		{
			return m_dct_strObjectID_to_lst_strTinyIconsDisabled.TryGetValueOrReturnDefault(strObjectID);
		}

		public List<string> GetObjectIconsFromObjectID(string strObjectID)
		{
			return m_dct_strObjectID_to_lst_strLargeIcons.TryGetValueOrReturnDefault(strObjectID);
		}

		public CardSpec GetCardSpec(string strCardID)
		{
			CardSpec pCardSpec;
			// Unknown IDs give null, which CardInventory.Initialize uses to drop saved entries.
			if (m_dct_CardSpecs.TryGetValue(strCardID, out pCardSpec))
			{
				return pCardSpec;
			}
			else
			{
				return null;
			}
		}

		public CardSpec GetCardSpec(int iIndex)
		{
			// Throws ArgumentOutOfRangeException outside 0 to GetCardSpecCount() - 1.
			return m_lst_pCardSpecs[iIndex];
		}

		public CardRaritySpec GetCardRaritySpec(string strRarity)
		{
			// Unlike GetCardSpec(string), an unknown rarity throws KeyNotFoundException.
			return m_dct_CardRaritySpecs[strRarity];
		}
	}
}
