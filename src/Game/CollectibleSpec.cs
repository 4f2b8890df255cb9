/*
 * Describes a single collectible from one property row. It holds its ID, three text keys (display
 * name, date introduced, description) and seven icon asset names used in the museum gallery, info
 * and sets views, plus the doober and social gift message. All values are read once in the
 * constructor through GetString and exposed read-only.
 */
using System.Collections.Generic;
using System.Text;
using RALREVAN.Util;
using RALREVAN;

namespace Game
{
	public class CollectibleSpec
	{
		private string m_strID;

		private string m_strTextKey_DisplayName;

		/// <summary>
		/// The date is kept as a text key, not as a parsed date.
		/// </summary>
		private string m_strTextKey_DateIntroduced;

		private string m_strTextKey_Description;

		/// <summary>
		/// Gallery icons come in a collected and an uncollected variant.
		/// </summary>
		private string m_strAsset_MuseumGalleryCollectedIcon;

		private string m_strAsset_MuseumGalleryUncollectedIcon;

		/// <summary>
		/// Single icon for the info view, with no collected or uncollected variant.
		/// </summary>
		private string m_strAsset_MuseumCollectibleInfoIcon;

		/// <summary>
		/// Sets view icons also come in a collected and an uncollected pair.
		/// </summary>
		private string m_strAsset_MuseumSetsCollectedIcon;

		private string m_strAsset_MuseumSetsUncollectedIcon;

		private string m_strAsset_DooberIcon;

		private string m_strAsset_SocialMessageGiftIcon;

		public string ID
		{
			get
			{
				return this.m_strID;
			}
		}

		public string TextKey_DisplayName
		{
			get
			{
				return this.m_strTextKey_DisplayName;
			}
		}

		public string TextKey_DateIntroduced
		{
			get
			{
				return this.m_strTextKey_DateIntroduced;
			}
		}

		public string TextKey_Description
		{
			get
			{
				return this.m_strTextKey_Description;
			}
		}

		public string Asset_MuseumGalleryCollectedIcon
		{
			get
			{
				return m_strAsset_MuseumGalleryCollectedIcon;
			}
		}

		public string Asset_MuseumGalleryUncollectedIcon
		{
			get
			{
				return m_strAsset_MuseumGalleryUncollectedIcon;
			}
		}

		public string Asset_MuseumCollectibleInfoIcon
		{
			get
			{
				return m_strAsset_MuseumCollectibleInfoIcon;
			}
		}

		public string Asset_MuseumSetsCollectedIcon
		{
			get
			{
				return m_strAsset_MuseumSetsCollectedIcon;
			}
		}

		public string Asset_MuseumSetsUncollectedIcon
		{
			get
			{
				return m_strAsset_MuseumSetsUncollectedIcon;
			}
		}

		public string Asset_DooberIcon
		{
			get
			{
				return this.m_strAsset_DooberIcon;
			}
		}

		public string Asset_SocialMessageGiftIcon
		{
			get
			{
				return this.m_strAsset_SocialMessageGiftIcon;
			}
		}

		/// <summary>
		/// The ID column is "Collectible ID", while the set spec reads "Set ID". The "Display Name
		/// Key" column name is shared with the set spec.
		/// </summary>
		public CollectibleSpec(Dictionary<string, string> properties)
		{
			this.m_strID = properties.GetString("Collectible ID");
			this.m_strTextKey_DisplayName = properties.GetString("Display Name Key");
			this.m_strTextKey_DateIntroduced = properties.GetString("Date Introduced Key");
			this.m_strTextKey_Description = properties.GetString("Description Key");
			this.m_strAsset_MuseumGalleryCollectedIcon = properties.GetString("Museum Gallery Collected Icon");
			this.m_strAsset_MuseumGalleryUncollectedIcon = properties.GetString("Museum Gallery Uncollected Icon");
			this.m_strAsset_MuseumCollectibleInfoIcon = properties.GetString("Museum Collectible Info Icon");
			this.m_strAsset_MuseumSetsCollectedIcon = properties.GetString("Museum Sets Collected Icon");
			this.m_strAsset_MuseumSetsUncollectedIcon = properties.GetString("Museum Sets Uncollected Icon");
			this.m_strAsset_DooberIcon = properties.GetString("Doober Icon");
			this.m_strAsset_SocialMessageGiftIcon = properties.GetString("Social Message Gift Icon");
		}
	}
}
