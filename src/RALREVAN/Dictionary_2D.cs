/*
 * Provides two-level maps addressed by a pair of keys. One is backed by hash dictionaries and one
 * by sorted dictionaries, which enumerate in ascending order at both levels. Add creates the inner
 * map for a new first key on demand and overwrites any value already stored for the same pair.
 * TryGetValue hands back a freshly constructed V for an unknown first key, which needs V's
 * parameterless constructor, but default(V) for an unknown second key. Enumeration flattens
 * everything into boxed KeyKeyValueTriple items.
 */
using UnityEngine;

using RALREVAN.Util;

using System.Collections;
using System.Collections.Generic;

namespace RALREVAN
{
  public class Dictionary_2D<K1,K2,V> where V : new()
  {
    /// <summary>
    /// Inner maps are never removed individually, so Count_Outer counts every first key added since
    /// the last Clear.
    /// </summary>
    Dictionary<K1,Dictionary<K2,V>>  m_dct = new Dictionary<K1, Dictionary<K2, V>>();

    public Dictionary_2D()
    {
    }

    public int  Count_Outer
    {
      get
      {
        return m_dct.Count;
      }
    }

    public void Add(K1 key1, K2 key2, V value)
    {
      Dictionary<K2,V> dct;
      if (!m_dct.TryGetValue(key1, out dct))
        m_dct.Add(key1, dct = new Dictionary<K2, V>());

      dct[key2] = value;
    }

    public bool TryGetValue(K1 key1, K2 key2, out V value)
    {
      Dictionary<K2,V> dct;
      if (!m_dct.TryGetValue(key1, out dct))
      {
        value = new V();
        return false;
      }
      return dct.TryGetValue(key2, out value);
    }

    public void Clear()
    {
      m_dct.Clear();
    }

    public IEnumerator GetEnumerator()
    {
      foreach (var kvp_outer in m_dct)
      {
        foreach (var kvp_inner in kvp_outer.Value)
        {
          yield return (new KeyKeyValueTriple<K1,K2,V>(kvp_outer.Key, kvp_inner.Key, kvp_inner.Value));
        }
      }
    }
  }

  public class SortedDictionary_2D<K1,K2,V> where V : new()
  {
    SortedDictionary<K1,SortedDictionary<K2,V>>  m_dct = new SortedDictionary<K1, SortedDictionary<K2, V>>();

    public SortedDictionary_2D()
    {
    }

    public int  Count_Outer
    {
      get
      {
        return m_dct.Count;
      }
    }

    public void Add(K1 key1, K2 key2, V value)
    {
      SortedDictionary<K2,V> dct;
      if (!m_dct.TryGetValue(key1, out dct))
        m_dct.Add(key1, dct = new SortedDictionary<K2, V>());

      dct[key2] = value;
    }

    public bool TryGetValue(K1 key1, K2 key2, out V value)
    {
      SortedDictionary<K2,V> dct;
      if (!m_dct.TryGetValue(key1, out dct))
      {
        value = new V();
        return false;
      }
      return dct.TryGetValue(key2, out value);
    }

    public void Clear()
    {
      m_dct.Clear();
    }

    public IEnumerator GetEnumerator()
    {
      foreach (var kvp_outer in m_dct)
      {
        foreach (var kvp_inner in kvp_outer.Value)
        {
          yield return (new KeyKeyValueTriple<K1,K2,V>(kvp_outer.Key, kvp_inner.Key, kvp_inner.Value));
        }
      }
    }
  }
}
