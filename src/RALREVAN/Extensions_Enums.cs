/*
 * Checks that every bit of flag is set in value, so a zero flag always passes.
 */
using System;

namespace RALREVAN
{
  public static class Extensions_Enums
  {
    public static bool HasFlags(this Enum value, Enum flag)
    {
      int iFlagValue = Convert.ToInt32(flag);
      return ((Convert.ToInt32(value) & iFlagValue) == iFlagValue);
    }
  }
}
