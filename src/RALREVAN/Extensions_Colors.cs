/*
 * Converts between Unity colors, integer channel lists and RRGGBBAA hex strings.
 */
using UnityEngine;

using System.Collections.Generic;

namespace RALREVAN
{
  public static class Extensions_Colors
  {
    public static Color32  ToColor(this IList<int> RGBA)
    {
      // The list needs at least four entries, and the byte cast keeps only the low eight bits of
      // each.
      return new Color32((byte)RGBA[0], (byte)RGBA[1], (byte)RGBA[2], (byte)RGBA[3]);
    }

    public static string  ToHex(this Color color)
    {
      // Example: a channel of 0.5 rounds 127.5 to 128, giving hex 80.
      int R = Mathf.RoundToInt(color.r * 255.0f);
      int G = Mathf.RoundToInt(color.g * 255.0f);
      int B = Mathf.RoundToInt(color.b * 255.0f);
      int A = Mathf.RoundToInt(color.a * 255.0f);

      return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", R, G, B, A);
    }
    public static string  ToHex(this Color32 color)
    {
      return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", color.r, color.g, color.b, color.a);
    }
  }
}
