using System.Collections.Generic;
using System;
using UnityEngine;

namespace RALREVAN
{
	/// <summary>
	/// Gives each key an integer rank so that each key sits at least MinSeparation below every
	/// subkey it lists. After each registration all ranks are shifted to be non-negative.
	/// </summary>
	public class SortGraph<T>
	{
		private int m_iMinSeparation;
		
		private Dictionary<T, T[]> m_dct_pKey_to_ary_pSubKeys = new Dictionary<T, T[]>();
		
		private Dictionary<T, int> m_dct_pKey_to_iValue = new Dictionary<T, int> ();
		
		public SortGraph (int iMinSeparation)
		{
			m_iMinSeparation = iMinSeparation;
		}
		
		public Dictionary<T, int> KeyToValueMap {
			get {
				return m_dct_pKey_to_iValue;
			}
		}
		
		public bool RegisterKey (T pKey, T[] ary_pSubKeys)
		{
			// Registering the same key twice throws from Dictionary.Add.
			m_dct_pKey_to_ary_pSubKeys.Add (pKey, ary_pSubKeys);
			
			//Does the guy already have a value? That means we've seen him as a subkey. Do a check to make sure he still has a higher value than his registered subkeys
			int iVal;
			// A key that already has a value was first seen as a subkey, so its own subkeys are
			// pushed above it.
			if (m_dct_pKey_to_iValue.TryGetValue (pKey, out iVal)) {
				bool bSuccess = FixValuesRecursively (pKey, pKey);
				
				if (!bSuccess) {
					//Something went really wrong.
					m_dct_pKey_to_ary_pSubKeys.Remove (pKey);
					return false;
				}
				
			}			
			//He doesn't have a value.
			else {
				//find the minimum value from among all of his registered subkeys, if he has them.
				int iMinValueOfSubKeys = int.MaxValue;
				if (ary_pSubKeys != null) {
					foreach (T pSubKey in ary_pSubKeys) {
						int iSubKeyVal;
						if (m_dct_pKey_to_iValue.TryGetValue (pSubKey, out iSubKeyVal)) {
							iMinValueOfSubKeys = Math.Min (iMinValueOfSubKeys, iSubKeyVal);
						}
					}
				}
				
				
				// With separation 1 and registered subkeys at 3 and 5, the key gets 2.
				iVal = (iMinValueOfSubKeys == int.MaxValue) ? 0 : (iMinValueOfSubKeys - m_iMinSeparation); //we're one step removed from all of our subkeys if we have them. if we don't have them, then dropping us at 0 is fine.
				m_dct_pKey_to_iValue.Add (pKey, iVal);
				
				//set the temporary values on all of our subkeys, only if they haven't been seen before. if they have been seen before and don't have values, something else is wrong.
				if (ary_pSubKeys != null) {
					foreach (T pSubKey in ary_pSubKeys) {
						int iSubKeyVal;
						if (!m_dct_pKey_to_iValue.TryGetValue (pSubKey, out iSubKeyVal)) {
							// Unseen subkeys get a provisional value one separation above this
							// key, which later registrations may raise.
							m_dct_pKey_to_iValue.Add (pSubKey, iVal + m_iMinSeparation);
						}
					}
				}
			}
			
			// Values can go below zero at this point, for example a key placed under a subkey
			// already at 0.
			MakeAllValuesNonNegative ();
			
			return true;
		}
		
		public int GetValueForKey (T pKey)
		{
			int iVal;
			if (m_dct_pKey_to_iValue.TryGetValue (pKey, out iVal)) {
				return iVal;
			}
			// -1 means the key was never registered or seen as a subkey.
			return -1;
		}
		
		/// <summary>
		/// shifts all values up so that the minimum value is 0.
		/// </summary>
		private void MakeAllValuesNonNegative ()
		{
			int iMin = int.MaxValue;
			
			foreach (KeyValuePair<T, int> kvp in m_dct_pKey_to_iValue) {
				iMin = Math.Min (iMin, kvp.Value);
			}
			
			if (iMin < 0) {
				foreach (T pKey in new List<T>(m_dct_pKey_to_iValue.Keys)) {
					m_dct_pKey_to_iValue [pKey] = m_dct_pKey_to_iValue [pKey] - iMin;
				}
			}
		}
		
		/// <summary>
		/// makes sure all of my keys have higher orders than me. If a condition is violated, attempts to fix it by recursively fixing subkeys.
		/// </summary>
		/// <returns><c>false</c> if a cycle back to the original key was found; otherwise, <c>true</c>.</returns>
		/// <param name="pKey">The key whose subkeys are checked.</param>
		/// <param name="pOriginalKey">The key the check started from.</param>
		private bool FixValuesRecursively (T pKey, T pOriginalKey)
		{
			int iKeyVal = m_dct_pKey_to_iValue [pKey];		
			
			T[] ary_pSubKeys;
			if (m_dct_pKey_to_ary_pSubKeys.TryGetValue (pKey, out ary_pSubKeys) && ary_pSubKeys != null) {
				foreach (T pSubKey in ary_pSubKeys) {
					
					//cycle found. bad.
					if (pSubKey.Equals (pOriginalKey)) {
						return false;
					}
					
					int iSubKeyVal;
					if (!m_dct_pKey_to_iValue.TryGetValue (pSubKey, out iSubKeyVal)) {
						iSubKeyVal = 0;
					}
					
					// A subkey less than one separation above this key is raised to key + separation,
					// and the raise is then passed on to that subkey's own subkeys.
					if (iSubKeyVal < iKeyVal + m_iMinSeparation) {
						m_dct_pKey_to_iValue [pSubKey] = iKeyVal + m_iMinSeparation;
						bool bSuccess = FixValuesRecursively (pSubKey, pOriginalKey);
						
						if (!bSuccess) {
							//something went really wrong.
							return false;
						}
					}
				}
			}
			
			//success.			
			return true;
		}
	}
}
