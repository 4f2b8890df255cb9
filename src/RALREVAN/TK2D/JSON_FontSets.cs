/*
 * Maps each key to an array of font strings, filled in by deserialization.
 */
using RALREVAN.Util;
using System.Collections.Generic;

namespace RALREVAN.TK2D
{
    public class JSON_FontSets : JSON_Base
    {
        public Dictionary<string, string[]> Fonts = new Dictionary<string, string[]>();
    }
}
