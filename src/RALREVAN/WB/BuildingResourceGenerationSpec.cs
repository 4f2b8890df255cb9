/*
 * Reads a building's resource generation settings from its property dictionary. Two generation
 * times are read at construction, along with one rating per resource code taken from every key
 * that starts with the rating prefix. Ratings are then served either as the whole dictionary or
 * one code at a time, with 0 for any code that has no rating.
 */
using System.Collections.Generic;

namespace RALREVAN.WB
{
    public class BuildingResourceGenerationSpec
    {
        private int m_iResourceGenerationTime;
        private int m_iInitialResourceGenerationTime;

        /// <summary>
        /// Keyed by the text between the parentheses of each rating key, and filled only in the
        /// constructor.
        /// </summary>
        private Dictionary<string, float> m_dct_strResourceCode_to_fResourceGenerationRating;

        public BuildingResourceGenerationSpec(Dictionary<string, string> properties)
        {
            m_dct_strResourceCode_to_fResourceGenerationRating = new Dictionary<string, float>();

            m_iResourceGenerationTime = properties.GetSecondsFromTimeText_Optional("Resource Generation Time");
            m_iInitialResourceGenerationTime = properties.GetSecondsFromTimeText_Optional("Initial Resource Generation Time");

            foreach (KeyValuePair<string, string> pair in properties)
            {
                if (pair.Key.StartsWith("Resource Generation Rating"))
                {
                    // For a key such as "Resource Generation Rating (Gold)", the code is "Gold";
                    // Dictionary.Add throws if two keys yield the same code.
                    string strCode = Util.Text.GetTextBetweenCharacters(pair.Key, '(', ')');
                    m_dct_strResourceCode_to_fResourceGenerationRating.Add(
                        strCode, Util.Text.TryParseFloatOrReturnDefault(pair.Value));
                }
            }
        }

        public int ResourceGenerationTime
        {
            get
            {
                return m_iResourceGenerationTime;
            }
        }

        public int InitialResourceGenerationTime
        {
            get
            {
                return m_iInitialResourceGenerationTime;
            }
        }

        public Dictionary<string, float> ResourceGenerationRatings
        {
            get
            {
                // Returns the internal dictionary itself, so any change a caller makes alters this
                // spec.
                return m_dct_strResourceCode_to_fResourceGenerationRating;
            }
        }

        public float GetResourceGenerationRating(string strResourceCode)
        {
            float fRating;
            if (m_dct_strResourceCode_to_fResourceGenerationRating.TryGetValue(strResourceCode, out fRating))
            {
                return fRating;
            }

            // Unknown codes rate 0 instead of throwing, so callers can ask about any resource.
            return 0.0f;
        }
    }
}
