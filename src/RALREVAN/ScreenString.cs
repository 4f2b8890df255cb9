/*
 * Resolves a string that can vary by orientation from JSON and returns the one that suits the
 * current orientation. Deserialize fills an optional ScreenMap of screen keys to strings and
 * nested Landscape and Portrait blocks, which resolve themselves on the way in. It then calls
 * PostReadOrganize to cache a landscape and a portrait string and clear the parsed fields. String
 * picks between them on each read. ScreenFont builds on this class through the protected
 * accessors.
 */
namespace RALREVAN {
    using System.Collections.Generic;
    using SimpleJSON;
    using RALREVAN.Util;

    public class ScreenString : JSON_BaseSimple
	{
		public Dictionary<string, string> ScreenMap;
		public ScreenString Landscape;
		public ScreenString Portrait;
		string m_str_Landscape;
		string m_str_Portrait;

        public ScreenString() : base() { }
        public ScreenString(bool callBasePost) : base(callBasePost) { }

        public string String
        {
            get
            {
                return DeviceOrientationHandler.IsLandscape ? m_str_Landscape : m_str_Portrait;
            }
        }

		/// <summary>
		/// Protected access to the cached landscape string. ScreenFont.Clone uses it to copy values
		/// without going through String.
		/// </summary>
		protected string Landscape_Value
		{
			get
			{
				return m_str_Landscape;
			}
			set
			{
				m_str_Landscape = value;
			}
		}

		protected string Portrait_Value
		{
			get
			{
				return m_str_Portrait;
			}
			set
			{
				m_str_Portrait = value;
			}
		}

		public override void Deserialize(JSONNode pNode)
		{
			JSONNode childNode = pNode["ScreenMap"];
			if((childNode != null) && (childNode != "null"))
			{
				JSONClass childObject = childNode.AsObject;
				int iSize = childObject.Count;

				ScreenMap = new Dictionary<string, string>(iSize);

				foreach(KeyValuePair<string, JSONNode> kvp in childObject)
				{
					// The explicit cast takes each JSON value's string form.
					string s = (string)kvp.Value;
					ScreenMap.Add(kvp.Key, s);
				}
			}

			childNode = pNode["Landscape"];
			if((childNode != null) && (childNode != "null"))
			{
				Landscape = new ScreenString(false);
				Landscape.Deserialize(childNode);
			}

			childNode = pNode["Portrait"];
			if((childNode != null) && (childNode != "null"))
			{
				Portrait = new ScreenString(false);
				// The nested block finishes its own PostReadOrganize during this call, so its
				// String is final before the parent reads it.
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
                // Read through String under the orientation current at load time. This only makes
                // a difference when the child has separate landscape and portrait strings.
                m_str_Landscape = Landscape.String;
                m_str_Portrait = (Portrait != null) ? Portrait.String : m_str_Landscape;
            }
            else
            {
                bool bFoundMatchingContext = false;

                // Screen.ScreenKeys order decides precedence: the first key found in ScreenMap
                // sets both strings. If no key matches, both stay null and String returns null.
                for (int i = 0; i < iScreenKeys; i++)
                {
                    string s;
                    if (ScreenMap.TryGetValue(Screen.ScreenKeys[i], out s))
                    {
                        bFoundMatchingContext = true;
                        m_str_Landscape = s;
                        m_str_Portrait = s;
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

        public ScreenString Clone()
		{
			// Copies just the two cached strings. ScreenFont hides this with a Clone that returns
			// its own type.
			ScreenString clone = new ScreenString();

			clone.m_str_Landscape = m_str_Landscape;
			clone.m_str_Portrait = m_str_Portrait;

			return clone;
		}
	}
}
