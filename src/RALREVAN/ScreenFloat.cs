/*
 * Resolves a float that can differ by orientation from JSON and caches one value for landscape and
 * one for portrait. Deserialize reads a ScreenMap of screen keys to floats and nested Landscape
 * and Portrait blocks, which resolve themselves recursively. It then calls PostReadOrganize, which
 * settles the pair and releases the parsed data. Float chooses between the cached values on every
 * read, according to DeviceOrientationHandler.IsLandscape.
 */
namespace RALREVAN {
    using System.Collections.Generic;
    using SimpleJSON;
    using RALREVAN.Util;

    public class ScreenFloat : JSON_BaseSimple
	{
		public Dictionary<string, float> ScreenMap;
		public ScreenFloat Landscape;
		public ScreenFloat Portrait;
		float m_f_Landscape;
		float m_f_Portrait;

        public ScreenFloat() : base() { }
        public ScreenFloat(bool callBasePost) : base(callBasePost) { }

        public float Float
        {
            get
            {
                return DeviceOrientationHandler.IsLandscape ? m_f_Landscape : m_f_Portrait;
            }
        }

		/// <summary>
		/// Gives subclasses direct access to the cached landscape value, bypassing the orientation
		/// check in Float.
		/// </summary>
		protected float Landscape_Value
		{
			get
			{
				return m_f_Landscape;
			}
			set
			{
				m_f_Landscape = value;
			}
		}

		protected float Portrait_Value
		{
			get
			{
				return m_f_Portrait;
			}
			set
			{
				m_f_Portrait = value;
			}
		}

		public override void Deserialize(JSONNode pNode)
		{
			JSONNode childNode = pNode["ScreenMap"];
			if((childNode != null) && (childNode != "null"))
			{
				JSONClass childObject = childNode.AsObject;
				int iSize = childObject.Count;

				ScreenMap = new Dictionary<string, float>(iSize);

				foreach(KeyValuePair<string, JSONNode> kvp in childObject)
				{
					// Each map entry is converted with AsFloat.
					float v = kvp.Value.AsFloat;
					ScreenMap.Add(kvp.Key, v);
				}
			}

			childNode = pNode["Landscape"];
			if((childNode != null) && (childNode != "null"))
			{
				Landscape = new ScreenFloat(false);
				// The child organizes itself during its own Deserialize, so its Float is ready
				// when this block's PostReadOrganize reads it.
				Landscape.Deserialize(childNode);
			}

			childNode = pNode["Portrait"];
			if((childNode != null) && (childNode != "null"))
			{
				Portrait = new ScreenFloat(false);
				Portrait.Deserialize(childNode);
			}

			PostReadOrganize();
		}

        public override void PostReadOrganize()
        {
            base.PostReadOrganize();

            int iScreenKeys = Screen.ScreenKeys.Length;

            // Without a Portrait child, the Landscape value serves both orientations.
            if (Landscape != null)
            {
                // The child's Float is read under the orientation current at load time. This only
                // matters when the child itself carries separate Landscape and Portrait values.
                m_f_Landscape = Landscape.Float;
                m_f_Portrait = (Portrait != null) ? Portrait.Float : m_f_Landscape;
            }
            else
            {
                bool bFoundMatchingContext = false;

                float f;
                // The earliest Screen.ScreenKeys entry present in ScreenMap decides, and the loop
                // stops there. For example, if keys A and B are both mapped, A's value is used. If
                // nothing matches, both floats remain 0.
                for (int i = 0; i < iScreenKeys; i++)
                {
                    if (ScreenMap.TryGetValue(Screen.ScreenKeys[i], out f))
                    {
                        bFoundMatchingContext = true;

                        m_f_Landscape = f;
                        m_f_Portrait = f;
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

        public ScreenFloat Clone()
		{
			// Only the two cached floats are copied into a fresh instance.
			ScreenFloat clone = new ScreenFloat();

			clone.m_f_Landscape = m_f_Landscape;
			clone.m_f_Portrait = m_f_Portrait;

			return clone;
		}
	}
}
