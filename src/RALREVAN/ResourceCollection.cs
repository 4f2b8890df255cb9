/* DEBUG defs found in project:
 * DEBUG_FALLBACK_DIALOG_CALLBACKS_PROVIDE_CLOSE_JOB_ID 
 * DEBUG_DISABLE_HUDS
 * DEBUG_SKIP_SPLASH
 * DEBUG_DISABLE_INTRO
 * DEBUG_DIRECT_JSON_FILE_PATHS
 * ASSERT_CAN_JUMP_TO_NEXT_BOARD
 * DEBUG_SHOW_ALL_MODULES
 * DEBUG_FALLBACK_DIALOG_CALLBACKS_PROVIDE_SUCCEED_JOB_ID_AND_OPEN_NEXT_QUEUED_DIALOG 
 * ASSERT_VALID_QUESTROOMOFFERING_REWARD_CASES
 * DEBUG_DEBUG_CONSTRUCTION_PRINT
 * ASSERT_CREATURE_WITHOUT_STARTINGAP
 * DEBUG_SHOW_AND_GIVE_ALL_CREATURES
 * DEBUG_AUTO_HIRE_FIRST_FIRE_FIGHTER
 */

using UnityEngine;
using System.Collections.Generic;
using System;
using RALREVAN;
using RALREVAN.Util;
using System.Linq;



//============================
// ResourceCollection.cs
//============================
namespace RALREVAN
{
	/// <summary>
	/// Container for updating multiple resources simultaneously.
	/// </summary>
	public class ResourceCollection
	{
		/// <summary>
		/// Maps each resource code to one signed amount; amounts may be negative, as when a
		/// collection is built from costs.
		/// </summary>
		private Dictionary<string, long> m_dct_strResourceCode_to_iAmount = new Dictionary<string, long>();

		public ResourceCollection()
		{
			// Nothing
		}

		/// <summary>
		/// Pairs Codes[i] with Amounts[i] by index, so both lists must line up and Amounts must be
		/// at least as long as Codes; a repeated code makes Add throw.
		/// </summary>
		public ResourceCollection(int iMode, ResourceCollectionData pData)
		{
			for (int i = 0; i < pData.Codes.Count; i++) {
				m_dct_strResourceCode_to_iAmount.Add (pData.Codes [i], pData.Amounts [i]);
			}
		}

		/// <summary>
		/// With bAmountsAreCosts each amount is stored negated, e.g. {"gold": 50} becomes gold -50,
		/// so adding the result through AddResourceCollection takes the cost away.
		/// </summary>
		public ResourceCollection(Dictionary<string, long> dct, bool bAmountsAreCosts = false)
		{
			long iFactor = (bAmountsAreCosts) ? -1 : 1;

			foreach (KeyValuePair<string, long> kvp in dct) {
				m_dct_strResourceCode_to_iAmount [kvp.Key] = kvp.Value * iFactor;
			}

		}

		public ResourceCollection(string strResourceCode, long iAmount)
		{
			m_dct_strResourceCode_to_iAmount[strResourceCode] = iAmount;
		}

		/// <summary>
		/// Builds a new dictionary from the source's entries, so later changes to either collection
		/// do not show in the other.
		/// </summary>
		public ResourceCollection(ResourceCollection pResourceCollection){
			m_dct_strResourceCode_to_iAmount = new Dictionary<string, long> (pResourceCollection.m_dct_strResourceCode_to_iAmount);
		}

		/// <summary>
		/// Writes codes and amounts into parallel lists in the dictionary's enumeration order; the
		/// ResourceCollectionData constructor reads them back by index.
		/// </summary>
		public ResourceCollectionData WriteData(int iMode){
			ResourceCollectionData pData = new ResourceCollectionData ();

			foreach (KeyValuePair<string, long> kvp in m_dct_strResourceCode_to_iAmount) {
				pData.Codes.Add (kvp.Key);
				pData.Amounts.Add (kvp.Value);
			}

			return pData;
		}

		/// <summary>
		/// Returns the dictionary's live key view, so it shows later additions, and the dictionary
		/// should not be changed while this view is being enumerated.
		/// </summary>
		public Dictionary<string, long>.KeyCollection GetResourceCodes()
		{
			return m_dct_strResourceCode_to_iAmount.Keys;
		}

		/// <summary>
		/// Gives an amount only when there is exactly one entry; an empty collection or one with
		/// several entries gives 0.
		/// </summary>
		public long GetResourceCountOfOnlyResource()
		{
			if (m_dct_strResourceCode_to_iAmount.Count == 1) {
				foreach (KeyValuePair<string, long> kvp in m_dct_strResourceCode_to_iAmount) {
					return kvp.Value;
				}
			}
			return 0;
		}

		/// <summary>
		/// Like GetResourceCountOfOnlyResource but gives the code, with null for an empty
		/// collection or one with several entries.
		/// </summary>
		public string GetOnlyResource()
		{
			if (m_dct_strResourceCode_to_iAmount.Count == 1) {
				foreach (KeyValuePair<string, long> kvp in m_dct_strResourceCode_to_iAmount) {
					return kvp.Key;
				}
			}
			return null;
		}

		/// <summary>
		/// Gives the first code in the dictionary's enumeration order, or null when the collection
		/// is empty.
		/// </summary>
		public string GetFirstResource()
		{
			foreach (KeyValuePair<string, long> kvp in m_dct_strResourceCode_to_iAmount) {
				return kvp.Key;
			}
			return null;
		}

		/// <summary>
		/// For a code that is not present, the result is whatever TryGetValueOrReturnDefault
		/// yields.
		/// </summary>
		public long GetResourceCount(string strResourceCode)
		{
			return m_dct_strResourceCode_to_iAmount.TryGetValueOrReturnDefault (strResourceCode);
		}

		public void SetResourceCount(string strResourceCode, long iAmount)
		{
			m_dct_strResourceCode_to_iAmount [strResourceCode] = iAmount;
		}

		/// <summary>
		/// Read, add and write back, so an absent code is created; nothing is clamped, e.g. gold 10
		/// minus 15 leaves gold -5 through SubtractResourceCount.
		/// </summary>
		public void AddResourceCount(string strResourceCode, long iAmount)
		{
			SetResourceCount (strResourceCode, GetResourceCount (strResourceCode) + iAmount);
		}

		public void SubtractResourceCount(string strResourceCode, long iAmount)
		{
			SetResourceCount (strResourceCode, GetResourceCount (strResourceCode) - iAmount);
		}

		public void MultiplyResourceCountsByFactor(float fFactor, RoundType eRoundType = RoundType.CloserToZero)
		{
			// Keys are copied first because writing to the dictionary while enumerating its own
			// Keys is not allowed.
			List<string> lst_strKeys = new List<string> (m_dct_strResourceCode_to_iAmount.Keys);

			foreach (string strKey in lst_strKeys) {

				double dResult = (double)fFactor * m_dct_strResourceCode_to_iAmount [strKey];

				long iResult;

				if (eRoundType == RoundType.CloserToZero) {
					iResult = (long)RALREVAN.Util.Math.Round_CloserToZero (dResult);
				} else if (eRoundType == RoundType.FartherFromZero) {
					iResult = (long)RALREVAN.Util.Math.Round_FartherFromZero (dResult);
				} else if (eRoundType == RoundType.ClosestInteger) {
					// Convert.ToInt64 rounds halves to even, so 0.5 × 7 = 3.5 gives 4 but 0.5 × 5
					// = 2.5 gives 2.
					iResult = Convert.ToInt64 (dResult);
				} else
					iResult = 0;

				m_dct_strResourceCode_to_iAmount [strKey] = iResult;
			}
		}

		/// <summary>
		/// True when every amount is 0, and also true for an empty collection.
		/// </summary>
		public bool IsZeroed()
		{
			foreach (KeyValuePair<string, long> kvp in m_dct_strResourceCode_to_iAmount) {
				if (kvp.Value != 0)
					return false;
			}

			return true;
		}

		public void Negate()
		{
			foreach (string strKey in m_dct_strResourceCode_to_iAmount.Keys.ToList()) {
				m_dct_strResourceCode_to_iAmount [strKey] = m_dct_strResourceCode_to_iAmount [strKey] * -1;
			}
		}

		/// <summary>
		/// Writes each amount followed by its resource code and joins them with ", ".
		/// Entries are ordered by the display priority of their resource.
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToString()
		{
			return ToString(false);
		}

		/// <summary>
		/// Builds one "amount+code" string per entry, e.g. "5gold" or "5 gold", then sorts them by
		/// display priority with lower numbers first and joins them with ", ". Each code gets
		/// priority 1 when no ResourceSpecManager exists. List.Sort is not stable, so entries with
		/// equal priority may come out in any order. An empty collection gives an empty string.
		/// </summary>
		public string ToString(bool bUseSpaceBetweenCountAndCode)
		{
			string strRetVal = string.Empty;

			List<KeyValuePair<int, string> > lst_kvpValueAndCodes = new List<KeyValuePair<int, string>>();
			foreach (KeyValuePair<string, long> kvp in m_dct_strResourceCode_to_iAmount) {
				string strVal = kvp.Value.ToString ();
				string strCode = kvp.Key;
				string strKeyValPair = strVal + ((bUseSpaceBetweenCountAndCode) ? " " : string.Empty) + strCode;

				int iPriority = 1;
				if (ResourceSpecManager.Get != null) {
					iPriority = ResourceSpecManager.Get.GetResourceSpec (strCode).DisplayPriority;
				}

				KeyValuePair<int, string> kvpValueAndCode = new KeyValuePair<int, string> (iPriority , strKeyValPair);
				lst_kvpValueAndCodes.Add (kvpValueAndCode);
			}

			lst_kvpValueAndCodes.Sort (SortByPriority);

			for (int i = 0; i < lst_kvpValueAndCodes.Count; i++) {
				string strNext = lst_kvpValueAndCodes [i].Value;

				if (i == 0) {
					strRetVal = strNext;
				} else {
					strRetVal = strRetVal + ", " + strNext;
				}
			}

			return strRetVal;
		}

		/// <summary>
		/// For each resource in the other ResourceCollection, add that resource to this ResourceCollection.
		/// </summary>
		/// <param name="pResourceCollection">P resource collection.</param>
		public void AddResourceCollection(ResourceCollection pResourceCollection)
		{
			// Adds each of the other collection's amounts into this one and creates codes that are
			// missing here.
			foreach (string strResourceCode in pResourceCollection.GetResourceCodes ()) {
				long iResourceValue = pResourceCollection.GetResourceCount (strResourceCode);
				AddResourceCount (strResourceCode, iResourceValue);
			}
		}

		/// <summary>
		/// Checked in both directions, so a code held by only one side makes the result false, even
		/// when its amount is 0.
		/// </summary>
		public bool IsEqual(ResourceCollection pResourceCollection){
			foreach (string strResourceCode in GetResourceCodes ()) {
				if (!pResourceCollection.GetResourceCodes ().Contains (strResourceCode) || GetResourceCount(strResourceCode) != pResourceCollection.GetResourceCount (strResourceCode)) {
					return false;
				}
			}
			foreach (string strResourceCode in pResourceCollection.GetResourceCodes ()) {
				if (!GetResourceCodes ().Contains (strResourceCode) || GetResourceCount(strResourceCode) != pResourceCollection.GetResourceCount (strResourceCode)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Unlike IsEqual there is no membership check: each side's amount is compared with the
		/// negated amount GetResourceCount gives from the other side, e.g. {gold:5} against
		/// {gold:-5} is true.
		/// </summary>
		public bool IsOpposite(ResourceCollection pResourceCollection){
			foreach (string strResourceCode in GetResourceCodes ()) {
				if (GetResourceCount(strResourceCode) != -pResourceCollection.GetResourceCount (strResourceCode)) {
					return false;
				}
			}
			foreach (string strResourceCode in pResourceCollection.GetResourceCodes ()) {
				if (GetResourceCount(strResourceCode) != -pResourceCollection.GetResourceCount (strResourceCode)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Only the "second", "minute" and "hour" codes count and all others are ignored, e.g.
		/// {minute:2, second:30} gives 150.
		/// </summary>
		public int ConvertToSeconds()
		{
			int iNumSeconds = 0;
			foreach(KeyValuePair<string, long> kvp in m_dct_strResourceCode_to_iAmount)
			{
				switch (kvp.Key)
				{
				case "second":
					iNumSeconds += (int)kvp.Value;
					break;
				case "minute":
					iNumSeconds += (int)(60 * kvp.Value);
					break;
				case "hour":
					iNumSeconds += (int)(3600 * kvp.Value);
					break;
				}
			}

			return iNumSeconds;
		}

		/// <summary>
		/// Sorts ascending by priority number.
		/// </summary>
		private int SortByPriority(KeyValuePair<int, string> kvp1, KeyValuePair<int, string> kvp2)
		{
			return kvp1.Key.CompareTo (kvp2.Key);
		}
	}
}
