/*
 * Turns a JSON block into an integer per orientation and serves the one matching the device's
 * current orientation. Deserialize collects a ScreenMap of screen keys to ints and nested
 * Landscape and Portrait blocks, which finish resolving inside their own Deserialize. It then runs
 * PostReadOrganize, which caches both values and nulls out the source fields. Int reads
 * DeviceOrientationHandler.IsLandscape each time it is called.
 */
namespace RALREVAN {
    using System.Collections.Generic;
    using SimpleJSON;
    using RALREVAN.Util;

    public class ScreenInt : JSON_BaseSimple
	{
		public Dictionary<string, int> ScreenMap;
		public ScreenInt Landscape;
		public ScreenInt Portrait;
		int m_iValue_Landscape;
		int m_iValue_Portrait;

        public ScreenInt() : base() { }
        public ScreenInt(bool callBasePost) : base(callBasePost) { }

        public int Int
        {
            get
            {
                return DeviceOrientationHandler.IsLandscape ? m_iValue_Landscape : m_iValue_Portrait;
            }
        }

		public override void Deserialize(JSONNode pNode)
		{
			JSONNode childNode = pNode["ScreenMap"];
			if((childNode != null) && (childNode != "null"))
			{
				JSONClass childObject = childNode.AsObject;
				int iSize = childObject.Count;

				ScreenMap = new Dictionary<string, int>(iSize);

				foreach(KeyValuePair<string, JSONNode> kvp in childObject)
				{
					// Values go through AsInt when they are stored.
					int i = kvp.Value.AsInt;
					ScreenMap.Add(kvp.Key, i);
				}
			}

			childNode = pNode["Landscape"];
			if((childNode != null) && (childNode != "null"))
			{
				Landscape = new ScreenInt(false);
				// Resolved recursively: the nested block has already collapsed its own data into
				// cached ints by the time this block reads it.
				Landscape.Deserialize(childNode);
			}

			childNode = pNode["Portrait"];
			if((childNode != null) && (childNode != "null"))
			{
				Portrait = new ScreenInt(false);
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
                // Int on the child reflects the orientation at load time. A child that resolved
                // from a ScreenMap gives the same number either way.
                m_iValue_Landscape = Landscape.Int;
                m_iValue_Portrait = (Portrait != null) ? Portrait.Int : m_iValue_Landscape;
            }
            else
            {
                int i;
                int iScreenKeys = Screen.ScreenKeys.Length;
                bool bFoundMatchingContext = false;

                // Screen.ScreenKeys is walked in order and the first key present in ScreenMap
                // supplies both values. Without a match, both stay 0.
                for (int j = 0; j < iScreenKeys; j++)
                {
                    if (ScreenMap.TryGetValue(Screen.ScreenKeys[j], out i))
                    {
                        m_iValue_Landscape = i;
                        m_iValue_Portrait = i;

                        bFoundMatchingContext = true;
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

		public new ScreenInt Clone()
		{
			// The new instance receives only the two cached ints.
			ScreenInt clone = new ScreenInt();

			clone.m_iValue_Landscape = m_iValue_Landscape;
			clone.m_iValue_Portrait = m_iValue_Portrait;

			return clone;
		}
	}
}
