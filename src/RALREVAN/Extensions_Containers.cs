/*
 * Adds general helpers for arrays, lists and dictionaries: membership searches, get-or-create and
 * get-or-default lookups, joined string output, minimum, maximum and average reductions, resizing,
 * counter adjustment and searches over sorted keys. GetInterpInfo finds the two keys around a
 * query in a sorted dictionary and the fraction between them, so callers can blend the two values.
 * ToString_CommaSeparated forwards to ToString_WithSeparator, and the counter methods build on
 * TryGetValueOrReturnDefault.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using RALREVAN.Util;

namespace RALREVAN
{
  public static class Extensions_Containers
  {
    public static bool Contains(this string[] ary_str, string strSearch)
    {
      foreach (string strComparison in ary_str)
      {
        if (strComparison == strSearch)
          return true;
      }

      return false;
    }

    public static bool Contains<T>(this List<List<T>> lst_lst, T element)
    {
      foreach (var lst in lst_lst)
      {
        if (lst.Contains(element))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Destroys every member, then empties the list.
    /// </summary>
    public static void SafeDestroyAndClear<T>(this List<T> lst_pObjects) where T : IDestroyable
    {
      RALREVANEngine.SafeDestroyAndClear(lst_pObjects);
    }

    public static V TryGetValueOrInsertAndReturnNew<K,V>(this IDictionary<K,V> dct, K key) where V : new()
    {
      V value;
      if (!dct.TryGetValue(key, out value))
      {
        value = new V();
        // The new value is stored, so later calls return the same instance.
        dct[key] = value;
      }
      return value;
    }
    public static V TryGetValueOrReturnDefault<K,V>(this IDictionary<K,V> dct, K key)
    {
      V value;
      if (!dct.TryGetValue(key, out value))
      {
        // For numeric values this makes a missing key read as 0, which the counter methods rely
        // on.
        value = default(V);
      }
      return value;
    }

    public static string  ToString_CommaSeparated<T>(this IEnumerable<T> lst, bool bUseSharedStringBuilder = true)
    {
      return lst.ToString_WithSeparator(", ", bUseSharedStringBuilder);
    }
    public static string  ToString_WithSeparator<T>(this IEnumerable<T> lst, string strSeparator, bool bUseSharedStringBuilder = true)
    {
      bool bFirst = true;
      // By default the builder comes from Text.GetSharedStringBuilder; passing false gives a
      // private one. A null element throws when ToString is called on it.
      StringBuilder pStrBldr = !bUseSharedStringBuilder ? (new StringBuilder()) : Text.GetSharedStringBuilder();
      foreach (var element in lst)
      {
        if (!bFirst)
          pStrBldr.Append(strSeparator);
        pStrBldr.Append(element.ToString());
        bFirst = false;
      }
      return pStrBldr.ToString();
    }

    public static int GetMinMember(this IEnumerable<int> container)
    {
      // An empty container returns int.MaxValue.
      int iMin = int.MaxValue;
      foreach (int i in container)
      {
        if (i < iMin)
          iMin = i;
      }
      return iMin;
    }

    public static float GetMinMember(this IEnumerable<float> container)
    {
      // An empty container returns float.MaxValue. A NaN element never replaces the minimum
      // because its comparison is false.
      float iMin = float.MaxValue;
      foreach (float i in container)
      {
        if (i < iMin)
          iMin = i;
      }
      return iMin;
    }

    public static int GetMaxMember(this IEnumerable<int> container)
    {
      int iMax = int.MinValue;
      foreach (int i in container)
      {
        if (i > iMax)
          iMax = i;
      }
      return iMax;
    }
    public static float GetMaxMember(this IEnumerable<float> container)
    {
      // float.MinValue is the most negative float, and it is what an empty container returns.
      float iMax = float.MinValue;
      foreach (float i in container)
      {
        if (i > iMax)
          iMax = i;
      }
      return iMax;
    }

    public static float GetAverageMember(this IEnumerable<int> container)
    {
      // The running total is an int, so very large sums wrap around in an unchecked context.
      int total = 0;
      int numValues = 0;
      foreach (int i in container)
      {
        ++numValues;
        total += i;
      }
      return numValues <= 0 ? 0f : (float)total / (float)numValues;
    }

    public static double GetAverageMember(this IEnumerable<long> container)
    {
      long total = 0;
      int numValues = 0;
      foreach (long l in container)
      {
        ++numValues;
        total += l;
      }
      return numValues <= 0 ? 0f : (double)total / (double)numValues;
    }

    public static float GetAverageMember(this IEnumerable<float> container)
    {
      float total = 0;
      int numValues = 0;
      foreach (float l in container)
      {
        ++numValues;
        total += l;
      }
      return numValues <= 0 ? 0f : total / numValues;
    }

    public static int  GetMaxKey<V>(this IDictionary<int,V> container)
    {
      // An empty dictionary returns int.MinValue.
      int iMaxKey = int.MinValue;
      foreach (var kvp in container)
      {
        if (kvp.Key > iMaxKey)
          iMaxKey = kvp.Key;
      }
      return iMaxKey;
    }

    public static void  ExpandToSize<T>(this IList<T> lst, int iSize)
    {
      // A size at or below the current count adds nothing, so this never shrinks the list.
      int iItemsToAdd = iSize - lst.Count;
      for (int iItem = 0; iItem < iItemsToAdd; ++iItem)
        lst.Add(default(T));
    }

    public static void  ShrinkToSize<T>(this List<T> lst, int iSize)
    {
      if (lst.Count > iSize)
        lst.RemoveRange(iSize, lst.Count - iSize);
    }

    /// <summary>
    /// Finds the keys on either side of iKey and the ratio between them. Example: keys 10, 20 and
    /// 30 with query 25 give the values at 20 and 30 and ratio 0.5. Outside the range the nearest
    /// pair is extrapolated: query 5 gives 10 and 20 with ratio -0.5 and the low flag set, and
    /// query 35 gives 20 and 30 with ratio 1.5 and the high flag set.
    /// </summary>
    public static void GetInterpInfo<V>(this SortedDictionary<int,V> dct, int iKey, out V valueLow, out V valueHigh, out float fRatio, out bool bOutOfBoundsLow, out bool bOutOfBoundsHigh)
    {
      int iCount = dct.Count;
      if (iCount <= 1)
      {
        foreach(var kvp in dct)
        {
          valueLow = kvp.Value;
          valueHigh = kvp.Value;
          fRatio = 0f;
          // With one entry both values are that entry, and the flags are set unless the key
          // matches it exactly.
          bOutOfBoundsLow = bOutOfBoundsHigh = iKey != kvp.Key;
          return;
        }
        valueLow = default(V);
        valueHigh = default(V);
        fRatio = 0f;
        bOutOfBoundsLow = bOutOfBoundsHigh = true;
        return;
      }

      bOutOfBoundsLow = bOutOfBoundsHigh = false;

      // The last two keys visited are remembered so that a query past the final key can use the
      // final pair.
      int? iKeyPrevious = null;
      int? iKeyLast = null;

      int? iKeyLeft = null;
      int? iKeyRight = null;
      foreach (var kvp in dct)
      {
        if (iKey >= kvp.Key)
          iKeyLeft = kvp.Key;
        else
        {
          // A query below the first key takes the first key as left, and the next key ends the
          // search.
          if (iKeyLeft == null)
          {
            iKeyLeft = kvp.Key;
            bOutOfBoundsLow = true;
          }
          else
          {
            iKeyRight = kvp.Key;
            break;
          }
        }

        iKeyPrevious = iKeyLast;
        iKeyLast = kvp.Key;
      }

      // No key was above the query, so the final two keys are used. An exact match on the last key
      // also lands here, giving ratio 1 with the high flag set.
      if (iKeyRight == null)
      {
        iKeyRight = iKeyLast;
        iKeyLeft = iKeyPrevious;
        bOutOfBoundsHigh = true;
      }

      valueLow = dct[iKeyLeft.Value];
      valueHigh = dct[iKeyRight.Value];
      fRatio = (float)(iKey - iKeyLeft.Value) / (float)(iKeyRight.Value - iKeyLeft.Value);
    }

    /// <summary>
    /// Same search as the integer version, with the ratio computed in float arithmetic.
    /// </summary>
    public static void GetInterpInfo<V>(this SortedDictionary<float,V> dct, float fKey, out V valueLow, out V valueHigh, out float fRatio, out bool bOutOfBoundsLow, out bool bOutOfBoundsHigh)
    {
      int iCount = dct.Count;
      if (iCount <= 1)
      {
        foreach(var kvp in dct)
        {
          valueLow = kvp.Value;
          valueHigh = kvp.Value;
          fRatio = 0f;
          bOutOfBoundsLow = bOutOfBoundsHigh = fKey != kvp.Key;
          return;
        }
        valueLow = default(V);
        valueHigh = default(V);
        fRatio = 0f;
        bOutOfBoundsLow = bOutOfBoundsHigh = true;
        return;
      }

      bOutOfBoundsLow = bOutOfBoundsHigh = false;

      float? fKeyPrevious = null;
      float? fKeyLast = null;

      float? fKeyLeft = null;
      float? fKeyRight = null;
      foreach (var kvp in dct)
      {
        if (fKey >= kvp.Key)
          fKeyLeft = kvp.Key;
        else
        {
          if (fKeyLeft == null)
          {
            fKeyLeft = kvp.Key;
            bOutOfBoundsLow = true;
          }
          else
          {
            fKeyRight = kvp.Key;
            break;
          }
        }

        fKeyPrevious = fKeyLast;
        fKeyLast = kvp.Key;
      }

      if (fKeyRight == null)
      {
        fKeyRight = fKeyLast;
        fKeyLeft = fKeyPrevious;
        bOutOfBoundsHigh = true;
      }

      valueLow = dct[fKeyLeft.Value];
      valueHigh = dct[fKeyRight.Value];
      fRatio = (fKey - fKeyLeft.Value) / (fKeyRight.Value - fKeyLeft.Value);
    }

    public static void  AdjustValue<K>(this IDictionary<K,int> dct, K key, int iAmount)
    {
      // A missing key starts from 0, so adjusting also creates the entry.
      dct[key] = dct.TryGetValueOrReturnDefault(key) + iAmount;
    }
    public static void  IncrementValue<K>(this IDictionary<K,int> dct, K key)
    {
      dct[key] = dct.TryGetValueOrReturnDefault(key) + 1;
    }
    public static void  DecrementValue<K>(this IDictionary<K,int> dct, K key)
    {
      dct[key] = dct.TryGetValueOrReturnDefault(key) - 1;
    }

    public static void  AdjustValue<K>(this IDictionary<K,long> dct, K key, long iAmount)
    {
      dct[key] = dct.TryGetValueOrReturnDefault(key) + iAmount;
    }
    public static void  IncrementValue<K>(this IDictionary<K,long> dct, K key)
    {
      dct[key] = dct.TryGetValueOrReturnDefault(key) + 1;
    }
    public static void  DecrementValue<K>(this IDictionary<K,long> dct, K key)
    {
      dct[key] = dct.TryGetValueOrReturnDefault(key) - 1;
    }

    /// <summary>
    /// Returns the index of the last element not greater than value in an ascending list. Example:
    /// for 1, 3, 5, 7 and value 4 the search ends at index 2, and because 5 is greater than 4 it
    /// steps back to 1. It returns -1 when every element is greater, and an empty list throws on
    /// the final index check.
    /// </summary>
    public static int  GetLastIndexLessThanOrEqualToValueInSortedList_BinarySearch(this IList<int> lst, int value)
    {
      IComparer<int> comparer = System.Collections.Generic.Comparer<int>.Default;
      int lo = 0, hi = lst.Count - 1;
      while (lo < hi)
      {
        int i = lo + (hi - lo) / 2;
        if (comparer.Compare(lst[i], value) <= 0)
          lo = i + 1;
        else
          hi = i - 1;
      }
      if (comparer.Compare(lst[lo], value) > 0)
        --lo;
      return lo;     
    }
  }
}
