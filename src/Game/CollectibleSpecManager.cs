/*
 * Loads collectible and collectible-set definitions from parsed table rows and serves them by
 * position or by ID. Initialize builds each spec from a row and keeps it both in a list (in row
 * order) and in an ID dictionary. It also registers each collectible as a resource with two icon
 * assets in ResourceSpecManager, while sets are only stored. Initialize must run before any
 * lookup, and CollectibleManager reads set specs from here when a set is completed.
 */
using Dalvatia;
using RALREVAN;
using RALREVAN.WB;
using System.Collections.Generic;

namespace Game
{
	public class CollectibleSpecManager : GameComponent
	{
		private static CollectibleSpecManager s_instance;

		private List<CollectibleSpec> m_lst_pCollectibleSpecs = new List<CollectibleSpec>();

		private Dictionary<string, CollectibleSpec> m_dct_strID_to_pCollectibleSpec = new Dictionary<string, CollectibleSpec>();

		private List<CollectibleSetSpec> m_lst_pCollectibleSetSpecs = new List<CollectibleSetSpec>();

		private Dictionary<string, CollectibleSetSpec> m_dct_strID_to_pCollectibleSetSpec = new Dictionary<string, CollectibleSetSpec>();

		public static CollectibleSpecManager Get
		{
			get
			{
				return CollectibleSpecManager.s_instance;
			}
		}

		public CollectibleSpecManager()
		{
			CollectibleSpecManager.s_instance = this;
		}

		~CollectibleSpecManager()
		{
			// Clears the static reference only while it still points at this instance, so a newer
			// instance stays in place.
			if (ReferenceEquals(CollectibleSpecManager.s_instance, this)) CollectibleSpecManager.s_instance = null;
		}

		public void Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_MonopolyCollectibles)
		{
			if (dct_lst_MonopolyCollectibles == null)
			{
				return;
			}
			// Both the "Collectibles" and "Collectible Sets" keys must exist, or the dictionary
			// indexer throws KeyNotFoundException. A duplicate ID makes Add throw, so calling
			// Initialize twice on the same instance fails.
			using (List<Dictionary<string, string>>.Enumerator collectibleRowEnumerator = dct_lst_MonopolyCollectibles["Collectibles"].GetEnumerator())
			{
				while (collectibleRowEnumerator.MoveNext())
				{
					Dictionary<string, string> collectibleRow = collectibleRowEnumerator.Current;
					CollectibleSpec collectibleSpec = new CollectibleSpec(collectibleRow);
					this.m_lst_pCollectibleSpecs.Add(collectibleSpec);
					this.m_dct_strID_to_pCollectibleSpec.Add(collectibleSpec.ID, collectibleSpec);
					// Registered under the category "Collectible" with the doober creation
					// priority from game tuning. Every other argument is passed as null or -1.
					ResourceSpecManager.Get.RegisterResource(collectibleSpec.ID, null, null, -1, -1, -1, -1, -1, null, "Collectible", JSONData.Get.Tuning_Game.DooberCreationPriority.CollectiblePriority, -1, null);
					ResourceSpecManager.Get.RegisterAsset(collectibleSpec.Asset_DooberIcon, collectibleSpec.ID, "Doober Icon", false);
					ResourceSpecManager.Get.RegisterAsset(collectibleSpec.Asset_SocialMessageGiftIcon, collectibleSpec.ID, "Social Message Gift Icon", false);
				}
			}
			using (List<Dictionary<string, string>>.Enumerator setRowEnumerator = dct_lst_MonopolyCollectibles["Collectible Sets"].GetEnumerator())
			{
				while (setRowEnumerator.MoveNext())
				{
					Dictionary<string, string> setRow = setRowEnumerator.Current;
					CollectibleSetSpec collectibleSetSpec = new CollectibleSetSpec(setRow);
					this.m_lst_pCollectibleSetSpecs.Add(collectibleSetSpec);
					this.m_dct_strID_to_pCollectibleSetSpec.Add(collectibleSetSpec.ID, collectibleSetSpec);
				}
			}
		}

		public int GetNumCollectibleSpecs()
		{
			return this.m_lst_pCollectibleSpecs.Count;
		}

		public CollectibleSpec GetCollectibleSpec(int iIndex)
		{
			// Index lookups follow the table's row order. They throw ArgumentOutOfRangeException
			// outside the range 0 to GetNumCollectibleSpecs() - 1.
			return this.m_lst_pCollectibleSpecs[iIndex];
		}

		public CollectibleSpec GetCollectibleSpec(string strID)
		{
			// An unknown ID returns the dictionary default instead of throwing.
			return this.m_dct_strID_to_pCollectibleSpec.TryGetValueOrReturnDefault(strID);
		}

		public List<string> GetAllCollectibleIDs()
		{
			// Returns a fresh copy, so callers can change it without touching the dictionary.
			return new List<string>(this.m_dct_strID_to_pCollectibleSpec.Keys);
		}

		public int GetNumCollectibleSetSpecs()
		{
			return this.m_lst_pCollectibleSetSpecs.Count;
		}

		public CollectibleSetSpec GetCollectibleSetSpec(int iIndex)
		{
			return this.m_lst_pCollectibleSetSpecs[iIndex];
		}

		public CollectibleSetSpec GetCollectibleSetSpec(string strID)
		{
			return this.m_dct_strID_to_pCollectibleSetSpec.TryGetValueOrReturnDefault(strID);
		}

		public List<string> GetAllCollectibleSetIDs()
		{
			return new List<string>(this.m_dct_strID_to_pCollectibleSetSpec.Keys);
		}
	}
}
