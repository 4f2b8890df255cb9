/*
 * Describes a card pack: ID, type, whether all cards are awarded, a card count range, a resource
 * reward and an intro text key, all read from one property row. Weighted card possibilities and
 * forced cards are added afterwards through AddCardPossibility and AddForcedCard. GetRandomCardID
 * draws only from the weighted cards. GetAllCardIDs lists the weighted cards followed by the
 * forced ones.
 */
using RALREVAN;
using RALREVAN.Util;
using System;
using System.Collections.Generic;

namespace Game
{
	public class CardPackSpec
	{
		private string m_strID;

		private string m_strPackType;

		private bool m_bAwardAllCards;

		private int m_iMinCards;

		private int m_iMaxCards;

		private ResourceCollection m_pResourceReward;

		private string m_strIntroTextKey;

		/// <summary>
		/// Card ID to draw weight, used only by GetRandomCardID.
		/// </summary>
		private Dictionary<string, float> m_dct_strCardID_to_fWeight = new Dictionary<string, float>();

		/// <summary>
		/// Cards listed separately from the weighted draw.
		/// </summary>
		private List<string> m_lst_strForcedCards = new List<string>();

		public string CardPackID
		{
			get
			{
				return this.m_strID;
			}
		}

		public string PackType
		{
			get
			{
				return this.m_strPackType;
			}
		}

		public bool AwardAllCards
		{
			get
			{
				return this.m_bAwardAllCards;
			}
		}

		public int MinCards
		{
			get
			{
				return this.m_iMinCards;
			}
		}

		public int MaxCards
		{
			get
			{
				return this.m_iMaxCards;
			}
		}

		public ResourceCollection ResourceReward
		{
			get
			{
				return this.m_pResourceReward;
			}
		}

		public string IntroTextKey
		{
			get
			{
				return this.m_strIntroTextKey;
			}
		}

		/// <summary>
		/// Returns the live list, so changes made by callers change this spec.
		/// </summary>
		public List<string> ForcedCards
		{
			get
			{
				return this.m_lst_strForcedCards;
			}
		}

		public CardPackSpec(Dictionary<string, string> properties)
		{
			this.m_strID = properties.GetString("ID");
			this.m_strPackType = properties.GetString("Pack Type");
			this.m_bAwardAllCards = properties.GetBool("Award All Cards");
			this.m_iMinCards = properties.GetInt("Min Cards");
			this.m_iMaxCards = properties.GetInt("Max Cards");
			this.m_pResourceReward = properties.GetResourceCollection("Resource Reward", false);
			this.m_strIntroTextKey = properties.GetString("Intro Text Key");
		}

		/// <summary>
		/// Copies the scalar settings and shares the same ResourceReward reference. Card weights
		/// and forced cards are not copied, so the copy starts with none.
		/// </summary>
		public CardPackSpec(string strID, CardPackSpec pToCopy)
		{
			this.m_strID = strID;
			this.m_strPackType = pToCopy.PackType;
			this.m_bAwardAllCards = pToCopy.AwardAllCards;
			this.m_iMinCards = pToCopy.MinCards;
			this.m_iMaxCards = pToCopy.MaxCards;
			this.m_pResourceReward = pToCopy.ResourceReward;
			this.m_strIntroTextKey = pToCopy.IntroTextKey;
		}

		private CardPackSpec()
		{
		}

		/// <summary>
		/// Only the ID and AwardAllCards are set. Type, reward and text key stay null, and both
		/// card counts are zero.
		/// </summary>
		public static CardPackSpec CreateEmptyStarterPack(string strID)
		{
			CardPackSpec cardPackSpec = new CardPackSpec();
			cardPackSpec.m_strID = strID;
			cardPackSpec.m_bAwardAllCards = true;
			return cardPackSpec;
		}

		public void AddCardPossibility(string strCardID, float fWeight)
		{
			// Dictionary.Add throws ArgumentException if the card ID is already present.
			this.m_dct_strCardID_to_fWeight.Add(strCardID, fWeight);
		}

		public void AddForcedCard(string strCardID)
		{
			this.m_lst_strForcedCards.Add(strCardID);
		}

		public string GetRandomCardID()
		{
			// Forced cards are never returned from here.
			return RALREVAN.Util.Math.GetRandomKeyForWeights<string>(this.m_dct_strCardID_to_fWeight);
		}

		public string[] GetAllCardIDs()
		{
			// A card that is both weighted and forced appears twice in the result.
			List<string> lst_strCardIDs = new List<string>(this.m_dct_strCardID_to_fWeight.Keys);
			lst_strCardIDs.AddRange(this.m_lst_strForcedCards);
			return lst_strCardIDs.ToArray();
		}
	}
}
