/*
 * Maps each border key to its ScreenNineGridBorders sizes.
 */
using RALREVAN.Util;
using System.Collections.Generic;

namespace RALREVAN.TK2D
{
    public class JSON_NineGridBorders : JSON_Base
    {
        public Dictionary<string, ScreenNineGridBorders> BorderSizes;
    }
}
