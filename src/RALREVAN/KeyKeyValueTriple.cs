/*
 * Bundles two keys and a value into one item, as yielded when the two-level dictionaries are
 * enumerated.
 */
using UnityEngine;

using RALREVAN.Util;


namespace RALREVAN
{
  public struct KeyKeyValueTriple<K1,K2,V>
  {
    public K1  Key1;
    public K2  Key2;
    public V  Value;
    public KeyKeyValueTriple(K1 key1, K2 key2, V value)
    {
      Key1 = key1;
      Key2 = key2;
      Value = value;
    }
  }
}
