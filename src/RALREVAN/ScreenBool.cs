/*
 * Resolves a boolean that can differ between landscape and portrait from a JSON block, then
 * answers for the current orientation. Deserialize reads an optional ScreenMap of screen keys to
 * booleans and optional nested Landscape and Portrait blocks, which resolve themselves first. It
 * ends with PostReadOrganize, which folds these into two cached values and drops the source data.
 * Bool picks between the two on every read, so it follows orientation changes without reloading.
 */
namespace RALREVAN
{
	using System.Collections.Generic;
	using SimpleJSON;
	using RALREVAN.Util;

    public class ScreenBool : JSON_BaseSimple
	{
		public Dictionary<string, bool> ScreenMap;
		public ScreenBool Landscape;
		public ScreenBool Portrait;
		bool m_b_Landscape;
		bool m_b_Portrait;

        public ScreenBool() : base() { }
        public ScreenBool(bool callBasePost) : base(callBasePost) { }

        public bool Bool
        {
            get
            {
                return DeviceOrientationHandler.IsLandscape ? m_b_Landscape : m_b_Portrait;
            }
        }

		public override void Deserialize(JSONNode pNode)
		{
			JSONNode childNode = pNode["ScreenMap"];
			if((childNode != null) && (childNode != "null"))
			{
				JSONClass childObject = childNode.AsObject;
				int iSize = childObject.Count;

				ScreenMap = new Dictionary<string, bool>(iSize);

				foreach(KeyValuePair<string, JSONNode> kvp in childObject)
				{
					bool b = kvp.Value.AsBool;
					ScreenMap.Add(kvp.Key, b);
				}
			}

			childNode = pNode["Landscape"];
			if((childNode != null) && (childNode != "null"))
			{
				Landscape = new ScreenBool(false);
				// The nested block runs its own PostReadOrganize inside Deserialize, so it is
				// already resolved when this block organizes.
				Landscape.Deserialize(childNode);
			}

			childNode = pNode["Portrait"];
			if((childNode != null) && (childNode != "null"))
			{
				Portrait = new ScreenBool(false);
				Portrait.Deserialize(childNode);
			}

			PostReadOrganize();
		}

        public override void PostReadOrganize()
        {
            base.PostReadOrganize();

            // Without a Portrait child, the Landscape value serves both orientations.
            if (Landscape != null)
            {
                // Read through Bool, so the child answers for the orientation current at load
                // time. A child resolved from a ScreenMap holds one value for both orientations,
                // so this matters only when the child has its own Landscape and Portrait.
                m_b_Landscape = Landscape.Bool;
                m_b_Portrait = (Portrait != null) ? Portrait.Bool : m_b_Landscape;
            }
            else
            {
                int iScreenKeys = Screen.ScreenKeys.Length;
                bool bFoundMatchingContext = false;

                bool b;
                // The first Screen.ScreenKeys entry found in ScreenMap wins, so key order sets
                // precedence. With no match, both values stay false.
                for (int i = 0; i < iScreenKeys; i++)
                {
                    if (ScreenMap.TryGetValue(Screen.ScreenKeys[i], out b))
                    {
                        bFoundMatchingContext = true;

                        m_b_Landscape = b;
                        m_b_Portrait = b;
                        break;
                    }
                }
            }

			ScreenMap = null;
			Landscape = null;
			Portrait = null;
			// Organized once: the source data is dropped, so the owner's walk passes this by.
			DisableBasePostReadOrganize();
		}

		public ScreenBool Clone()
		{
			ScreenBool clone = new ScreenBool();

			// The clone carries only the resolved pair, not the source data.
			clone.m_b_Landscape = m_b_Landscape;
			clone.m_b_Portrait = m_b_Portrait;

			return clone;
		}
	}
}
