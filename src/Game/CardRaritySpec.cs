/*
 * Pairs a rarity name with the color used for it, both read from one property row.
 */
using RALREVAN;
using RALREVAN.Util;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class CardRaritySpec
	{
		private string m_strRarity;

		private Color m_Color;

		public string Rarity
		{
			get
			{
				return this.m_strRarity;
			}
		}

		public Color Color
		{
			get
			{
				return this.m_Color;
			}
		}

		public CardRaritySpec(Dictionary<string, string> properties)
		{
			this.m_strRarity = properties.GetString("Rarity");
			this.m_Color = properties.GetColor("Color");
		}
	}
}
