using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

///////////////////////////////////////////////////////////////////////
//
// Currency helper class
// Given an input amount and rounding information, devise a probably-
// optimal combination of actual currency denominations for output to the
// user. Basic operation is greedy, higher denominations first.
//
///////////////////////////////////////////////////////////////////////

namespace RALREVAN
{
	/// <summary>
	/// Splits a value into coins from a fixed denomination set. A greedy pass picks the largest
	/// coins first, then swap sets break coins into smaller ones until a target coin count is
	/// reached.
	/// </summary>
	public class CurrencyDistributor
	{
		/// <summary>
		/// One precomputed way to break OriginalDenom into smaller coins of equal value.
		/// SwapIncrease is how many extra coins the breakdown adds.
		/// </summary>
		public class DenominationSwapSet
		{
			public int										OriginalDenom;
			public int										SwapIncrease;
			public Dictionary<int, int>						SwapDenominations;
		}

		
		List<int> 											m_lst_iDenominations;
		Dictionary<int, DenominationSwapSet>				m_dct_iDenom_to_pSwapSets;



		/// <summary>
		/// The denominations are sorted ascending here, so index 0 is always the smallest. Every
		/// method below relies on that order.
		/// </summary>
		public CurrencyDistributor(int[] ary_iDenominations)
		{
			m_lst_iDenominations = new List<int>(ary_iDenominations);
			m_lst_iDenominations.Sort();

			m_dct_iDenom_to_pSwapSets = new Dictionary<int, DenominationSwapSet>(RALREVAN.Util.ValueComparers.s_IntCompare);
			// Starts at 1 because the smallest denomination has no smaller coins to break into, so
			// it never gets a swap set.
			for (int i = 1; i < m_lst_iDenominations.Count; ++i)
			{
				DenominationSwapSet pSwapSet = new DenominationSwapSet();
				pSwapSet.OriginalDenom = m_lst_iDenominations[i];
				pSwapSet.SwapIncrease = 0;
				pSwapSet.SwapDenominations = new Dictionary<int, int>(RALREVAN.Util.ValueComparers.s_IntCompare);

				int iSwapIndex = i - 1;
				int iValueLeft = pSwapSet.OriginalDenom;
				int iChecking;
				int iDiff;
				while (iSwapIndex >= 0)
				{
					iChecking = m_lst_iDenominations[iSwapIndex];
					iDiff = iValueLeft - iChecking;

					// The first pick must leave at least the smallest denomination as a remainder.
					// This stops a coin from being "swapped" for a single coin of itself. After
					// that, any fit is accepted. Example with [1,5,10]: 10 becomes 5+5, and the
					// first 5 is allowed because 10-5=5 is at least 1.
					if (
						iDiff >= 0
						&& pSwapSet.SwapIncrease > 0
						|| iDiff >= m_lst_iDenominations[0]/*can only subtract content if leftover amount is >= the smallest denom*/)
					{
						iValueLeft -= iChecking;
						pSwapSet.SwapDenominations[iChecking] = pSwapSet.SwapDenominations.TryGetValueOrReturnDefault(iChecking) + 1;
						// A remainder below the smallest coin can't be paid, so the breakdown ends
						// here. The check below then logs any leftover value.
						if (iValueLeft < m_lst_iDenominations[0])
						{
							break;
						}
						else
						{
							// Counts only coins beyond the first. Replacing one coin with n coins
							// adds n-1 to the total.
							++pSwapSet.SwapIncrease;
						}
					}
					else
					{
						--iSwapIndex;
					}
				}

				int iCheckValue = 0;
				foreach (KeyValuePair<int, int> kvpDenom_to_Count in pSwapSet.SwapDenominations)
				{
					iCheckValue += kvpDenom_to_Count.Key * kvpDenom_to_Count.Value;
				}
				// Denomination sets with gaps can leave value that can't be paid. The error is
				// logged, and the swap set is not stored.
				if (pSwapSet.OriginalDenom != iCheckValue)
				{
					Debug.LogError("DenominationSwapSet isn't equal in value! Resolved denoms are lower: " + (pSwapSet.OriginalDenom - iCheckValue) + " < " + pSwapSet.OriginalDenom);
					continue;
				}

				m_dct_iDenom_to_pSwapSets.Add(pSwapSet.OriginalDenom, pSwapSet);
			}
		}



		/// <summary>
		/// The greedy result is always returned as true, even when greedy falls short of
		/// iMaxTotalValue. The caller only sees a warning in the log.
		/// </summary>
		public bool GetDenominationCounts_Approximate(out Dictionary<int, int> out_dct_iValue_to_iCount, int iMaxUniqueDenominations, int iMaxTotalValue, int iTotalTargetCount)
		{
			out_dct_iValue_to_iCount = new Dictionary<int, int>(RALREVAN.Util.ValueComparers.s_IntCompare);
			bool bSuccessful = GetDenominationCounts_Greedy(out_dct_iValue_to_iCount, iMaxTotalValue, iMaxUniqueDenominations);
			if (!bSuccessful)
			{
				Debug.LogWarning("Unsuccessful attempt to GetDenominationCounts_Approximate!");
			}

			// Unoptimize runs only when there is still room for more unique denominations.
			if (out_dct_iValue_to_iCount.Count < iMaxUniqueDenominations)
			{
				Unoptimize(out_dct_iValue_to_iCount, iTotalTargetCount, iMaxUniqueDenominations);
			}
			if(out_dct_iValue_to_iCount.Count > iMaxUniqueDenominations)
			{
				Debug.LogWarning("Unoptimization exceeded max unique denominations... unique count: " + out_dct_iValue_to_iCount.Count);
			}
			return true;
		}
		/// <summary>
		/// A zero value for iMaxUniqueDenominations means no limit. Otherwise, once that many
		/// distinct coins are in use, only those coins are used for the value still left unpaid.
		/// </summary>
		private bool GetDenominationCounts_Greedy(Dictionary<int, int> dct_iValue_to_iCount, int iTotalValue, int iMaxUniqueDenominations = 0)
		{
			int iStartIndex = m_lst_iDenominations.Count;
			//Based on input denoms, how many of each denom is required to equal iTotalValue?
			int iTotalValueLeft = iTotalValue;
			// Each pass adds one coin of the largest denomination that still fits. A large value
			// with small coins means one loop pass per coin.
			while (iTotalValueLeft > 0)
			{
				bool bFoundValue = false;
				for (int i = iStartIndex - 1; i >= 0; --i)
				{
					int iDenom = m_lst_iDenominations[i];
					if (iTotalValueLeft >= iDenom
						&& (iMaxUniqueDenominations == 0 || dct_iValue_to_iCount.Count < iMaxUniqueDenominations || dct_iValue_to_iCount.ContainsKey(iDenom)))
					{
						dct_iValue_to_iCount[iDenom] = dct_iValue_to_iCount.TryGetValueOrReturnDefault(iDenom) + 1;
						iTotalValueLeft -= iDenom;
						bFoundValue = true;

						if (iMaxUniqueDenominations != 0 && dct_iValue_to_iCount.Count == iMaxUniqueDenominations && iTotalValueLeft == 0)
						{
							//if unique denoms is found and the value is paid, return early. we're done!
							return true;
						}

						break;
					}
				}

				if (!bFoundValue)
				{
					return false; //no value is available to serve this unperfected amount. e.g. if denoms are [2, 5], doesn't have a way to get a value totaling '3'
				}
			}

			return true;
		}

		/// <summary>
		/// Returns false when greedy can't pay the full value exactly, for example 3 with coins
		/// [2,5]. In that case the out dictionary holds a partial result.
		/// </summary>
		public bool GetDenominationCounts(out Dictionary<int, int> out_dct_iValue_to_iCount, int iTotalValueOfCurrency, int iTotalTargetCount = 0)
		{
			out_dct_iValue_to_iCount = new Dictionary<int, int>(RALREVAN.Util.ValueComparers.s_IntCompare);
			if (iTotalValueOfCurrency == 0)
			{//nothing to do
				return true;
			}
			bool bSuccessful = GetDenominationCounts_Greedy(out_dct_iValue_to_iCount, iTotalValueOfCurrency); //returns a VERY un-optimized value
			if (!bSuccessful)
			{
				return false;
			}

			// strLog is built up but never output within this method.
			string strLog = "Denomination Counts!\n";
			if (DebugOptions.Get.ActiveLogContexts.Contains("Denominations"))
			{
				strLog += "Before un-opto\n";
				strLog += GetPrintResults(out_dct_iValue_to_iCount, iTotalTargetCount);
			}

			//This "unoptimize" function transforms the counts around using swap sets 100% precalculated from the input currency denominations
			Unoptimize(out_dct_iValue_to_iCount, iTotalTargetCount);

			if (DebugOptions.Get.ActiveLogContexts.Contains("Denominations"))
			{
				strLog += "After un-opto\n";
				strLog += GetPrintResults(out_dct_iValue_to_iCount, iTotalTargetCount);
			}

			return true;
		}
		string GetPrintResults(Dictionary<int, int> dct_iValue_to_iCount, int iTotalTargetCount)
		{
			string strLog = "Target Count: " + iTotalTargetCount + "\n";

			//log the formatted list
			strLog += "    (";
			int iCount_Found = 0;
			foreach (KeyValuePair<int, int> kvpDenom_to_Count in dct_iValue_to_iCount)
			{
				for (int i = 0; i < kvpDenom_to_Count.Value; ++i)
				{
					strLog += kvpDenom_to_Count.Key;
					strLog += ", ";
				}
				iCount_Found += kvpDenom_to_Count.Value;
			}
			strLog += ")\n";
			strLog += "    Actual Count: " + iCount_Found + "\n";
			return strLog;
		}

		/// <summary>
		/// Repeatedly breaks the largest coin present into its swap set until the coin count
		/// reaches iTotalTargetCount. Value stays the same as long as the swap sets balance. Stops
		/// early if the next swap would overshoot the target or exceed iMaxUniqueDenominations,
		/// where 0 means no limit.
		/// </summary>
		void Unoptimize(Dictionary<int, int> dct_iValue_to_iCount, int iTotalTargetCount, int iMaxUniqueDenominations = 0)
		{
			//Count up the unoptimized content of dct_iValue_to_iCount
			//Replace content of dct_iValue_to_iCount with representations of values from lower-value denominations that it would take to replicate the original demonimation count combination
			//Stop unoptimizing when the amount uses the desired number of total coins iTotalTargetCount or the allowed number of denominations, which ever is reached first
			//
			//Use the denom_to_swapset lookup to handle the mathematical swapping because it's WAY too difficult to find an algorithmic method
			//  that is guaranteed to output the desired output-count value. This solution precomputes the swapsets in the constructor.


			//does any unoptimizing need to even occur?
			//are there more iUnoptimized_Count than the sum of dct_iValue_to_iCount? if so, unoptimize the higher values while not exceeding the expected unoptimized count and not introducing too many unique denominations

			//determine actual count resulting from GreedyFit, which could be much less than iTotalTargetCount
			int iUnoptimized_Count = 0;
			foreach(int iCount in dct_iValue_to_iCount.Values)
			{
				iUnoptimized_Count += iCount;
			}

			if (dct_iValue_to_iCount.Count == 0)
			{
				return;
			}

			// If no held denomination has a swap set left to use, the for loop finds nothing to
			// change, and this while loop keeps spinning on the same count.
			while(iUnoptimized_Count < iTotalTargetCount)
			{
				for (int i = m_lst_iDenominations.Count - 1; i >= 0; --i)
				{
					int iDenom = m_lst_iDenominations[i];
					// Only the largest held denomination is tried on each pass. If it can't be
					// swapped, the whole loop stops rather than trying smaller coins.
					if (dct_iValue_to_iCount.TryGetValueOrReturnDefault(iDenom) > 0)
					{
						DenominationSwapSet pSwapSet = m_dct_iDenom_to_pSwapSets.TryGetValueOrReturnDefault(iDenom);
						if (pSwapSet != null)
						{
							if (iUnoptimized_Count + pSwapSet.SwapIncrease <= iTotalTargetCount)
							{
								//this swap is legal
								if (iMaxUniqueDenominations != 0)
								{
									int iNewDenomCount = dct_iValue_to_iCount.Count;
									// Using up the last coin of iDenom frees one unique slot.
									if (dct_iValue_to_iCount[iDenom] == 1)
									{
										--iNewDenomCount;
									}
									foreach (KeyValuePair<int, int> kvpDenom_to_AddCount in pSwapSet.SwapDenominations)
									{
										if (!dct_iValue_to_iCount.ContainsKey(kvpDenom_to_AddCount.Key))
										{
											++iNewDenomCount;
										}
									}
									if (iNewDenomCount > iMaxUniqueDenominations)
									{
										//we've used up our allotted unique denominations! oops!
										return;
									}
								}

								//replace content at iDenom in dct_iValue_to_iCount with swapped values
								iUnoptimized_Count += pSwapSet.SwapIncrease;
								--dct_iValue_to_iCount[iDenom];
								foreach (KeyValuePair<int, int> kvpDenom_to_AddCount in pSwapSet.SwapDenominations)
								{
									dct_iValue_to_iCount[kvpDenom_to_AddCount.Key] = dct_iValue_to_iCount.TryGetValueOrReturnDefault(kvpDenom_to_AddCount.Key) + kvpDenom_to_AddCount.Value;
								}

								// Zero-count keys are removed so that dictionary Count stays equal
								// to the number of unique denominations, which the limit checks
								// depend on.
								if (dct_iValue_to_iCount[iDenom] == 0)
								{
									//remove the swapped-out value from dct_iValue_to_iCount. no longer necessary
									dct_iValue_to_iCount.Remove(iDenom);
								}

								break;
							}
							else
							{
								//not legal to continue unoptimizing
								iUnoptimized_Count = iTotalTargetCount;
								break;
							}
						}
						else
						{
							Debug.LogError("Could not find swap set from iDenom: " + iDenom);
							iUnoptimized_Count = iTotalTargetCount;
							break;
						}
					}
				}
			}
		}
	}
}
