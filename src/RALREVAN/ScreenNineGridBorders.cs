/*
 * Picks nine-grid border widths for the current screen from a JSON map and stores them as a
 * four-entry list. Deserialize parses ScreenMap entries as float arrays and then calls
 * PostReadOrganize. PostReadOrganize finds the first Screen.ScreenKeys entry present in the map
 * and turns its array into Borders. It then drops the map. ToBorders and Clone work only from the
 * resulting list, which can also be supplied directly through the list constructor.
 */
namespace RALREVAN
{
	using System.Collections.Generic;
	using SimpleJSON;
	using RALREVAN.Util;

    public class ScreenNineGridBorders : JSON_BaseSimple
	{
		public Dictionary<string, float[]> ScreenMap;
		List<float> Borders;

        public ScreenNineGridBorders() : base() { }
        /// <summary>
        /// Uses the given list as Borders directly, without any JSON data.
        /// </summary>
        public ScreenNineGridBorders(List<float> lst_fBorders) : base() { Borders = lst_fBorders; }
        public ScreenNineGridBorders(bool callBasePost) : base(callBasePost) { }

        public List<float> ToBorders()
        {
            // Returns the stored list itself, so changes the caller makes to it are seen by this
            // object.
            return Borders;
        }

        public override void Deserialize(JSONNode pNode)
        {
            JSONNode childNode = pNode["ScreenMap"];

            if ((childNode != null) && (childNode != "null"))
            {
                JSONClass childObject = childNode.AsObject;

                int iSize = childObject.Count;
                ScreenMap = new Dictionary<string, float[]>(iSize);

                foreach (KeyValuePair<string, JSONNode> pair in childObject)
                {

                    // Each map value is read as a JSON array, and its elements are converted to
                    // floats in order.
                    JSONArray childArray = pair.Value.AsArray;
                    int iArraySize = childArray.Count;
                    float[] childFloat = new float[iArraySize];

                    for (int i = 0; i < iArraySize; i++)
                    {
                        childFloat[i] = childArray[i].AsFloat;
                    }

                    ScreenMap.Add(pair.Key, childFloat);
                }
            }

            PostReadOrganize();
        }

        public override void PostReadOrganize()
        {
            float[] ary_fBorders;

            int iScreenKeys = Screen.ScreenKeys.Length;
            // The first screen key found in ScreenMap is used, and the search stops there even
            // when that entry's length is neither 4 nor 2.
            for (int i = 0; i < iScreenKeys; i++)
            {
                if (ScreenMap.TryGetValue(Screen.ScreenKeys[i], out ary_fBorders))
                {
                    if (ary_fBorders.Length == 4)
                    {
                        // A four-element array is copied through unchanged.
                        Borders = new List<float>();
                        Borders.Add(ary_fBorders[0]);
                        Borders.Add(ary_fBorders[1]);
                        Borders.Add(ary_fBorders[2]);
                        Borders.Add(ary_fBorders[3]);
                    }
                    else if (ary_fBorders.Length == 2)
                    {
                        // A two-element array is mirrored. For example, [6, 8] becomes [6, 8, 6,
                        // 8].
                        Borders = new List<float>();
                        Borders.Add(ary_fBorders[0]);
                        Borders.Add(ary_fBorders[1]);
                        Borders.Add(ary_fBorders[0]);
                        Borders.Add(ary_fBorders[1]);
                    }

                    break;
                }
            }

            ScreenMap = null;
            // Organized once: the source data is dropped, so the owner's walk passes this by.
            DisableBasePostReadOrganize();
        }

        public new ScreenNineGridBorders Clone()
		{
			ScreenNineGridBorders clone = new ScreenNineGridBorders();

			// The clone gets its own list, so editing one object's borders does not affect the
			// other.
			clone.Borders = new List<float>(Borders);

			return clone;
		}
	}
}
