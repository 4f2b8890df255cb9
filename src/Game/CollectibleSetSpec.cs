/*
 * Describes a collectible set from one property row: its ID, display-name text key, the
 * collectible IDs that make it up, and the resource reward for it.
 */
using System.Collections.Generic;
using System.Text;
using RALREVAN.Util;
using RALREVAN;

namespace Game
{
	public class CollectibleSetSpec
	{
		private string m_strID;

		private string m_strTextKey_DisplayName;

		private string[] m_ary_strRequiredCollectibles;

		private ResourceCollection m_pReward;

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

		public string[] RequiredCollectibles
		{
			get
			{
				return this.m_ary_strRequiredCollectibles;
			}
		}

		public ResourceCollection Reward
		{
			get
			{
				return this.m_pReward;
			}
		}

		public CollectibleSetSpec(Dictionary<string, string> properties)
		{
			this.m_strID = properties.GetString("Set ID");
			this.m_strTextKey_DisplayName = properties.GetString("Display Name Key");
			// The required IDs come from the "Collectibles" column, read with GetArrayOfStrings
			// rather than the GetStringArray used by other specs.
			this.m_ary_strRequiredCollectibles = properties.GetArrayOfStrings("Collectibles");
			// The second argument is false here, matching the other ResourceCollection reads.
			this.m_pReward = properties.GetResourceCollection("Reward", false);
		}
	}
}
