/*
 * Game-specific asset map built on JSON_Base. Its public fields name property set colors, bubble
 * icons, coin harvest animations with their frame rates, and construction icon backgrounds per
 * building category.
 */
using RALREVAN.Util;
using System.Collections.Generic;

namespace Game
{
	public class JSON_AssetMap_Game : JSON_Base
	{
		public string[] PropertySetColors;

		/// <summary>
		/// Property sets listed here get the alternate text color.
		/// </summary>
		public List<PropertySetID> PropertiesWithAltTextColor;

		public string Bubble_DownArrow;

		public string Bubble_PartyIcon;

		public string Bubble_PartyFavorIcon;

		public string[] CoinHarvest_CollectionAnimations;

		public float CoinHarvest_CollectionAnimationFPS;

		public string[] CoinHarvest_IdleAnimations;

		public float CoinHarvest_CoinHarvest_IdleAnimationFPS;

		public string Construction_Icon_Back_House;

		public string Construction_Icon_Back_Hotel;

		public string Construction_Icon_Back_Production;

		public string Construction_Icon_Back_Decoration;

		public string Construction_Icon_Back_Landmark;
	}
}
