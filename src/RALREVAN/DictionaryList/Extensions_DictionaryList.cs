using System.Linq;
using System.Collections.Generic;

namespace RALREVAN.DictionaryList
{
  /// <summary>
  /// Treats a List as a sparse index-to-value map, where a default-valued slot means no entry.
  /// </summary>
  public static class Extensions_DictionaryList
  {
    /// <summary>
    /// Out of range or a null list returns default(T) instead of throwing.
    /// </summary>
    public static T Get<T>(this List<T> list, int iIndex)
    {
      if (list != null && list.Count > iIndex)
        return list[iIndex];
      return default(T);
    }

    /// <summary>
    /// Grows the list to cover iIndex and fills an empty slot with new T().
    /// </summary>
    public static T TryGetOrInsertAndReturnNew<T>(this List<T> list, int iIndex) where T : new()
    {
      while (list.Count <= iIndex)
        list.Add(default(T));

      if (EqualityComparer<T>.Default.Equals(list[iIndex], default(T)))
      {
        T t = new T();
        list[iIndex] = t;
        return t;
      }
      return list[iIndex];
    }

    public static void Set<T>(this List<T> list, int iIndex, T item)
    { // NOTE: Setting anything beyond the available index fills the container to that size
      if (EqualityComparer<T>.Default.Equals(item, default(T)))
      { // This is the default/void/null case
        if (list == null || list.Count <= iIndex)
          return; // Setting to default value that already isn't in the list is just pointless
      }
      else
      {
        while (list.Count <= iIndex)
          list.Add(default(T));
      }
      list[iIndex] = item;
    }

    public static bool ContainsKey<T>(this List<T> list, int iIndex)
    {
      if (list == null || list.Count <= iIndex)
        return false;
      // For value types this is always true within range.
      return list[iIndex] != null;
    }
  }
}
