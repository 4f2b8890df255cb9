/*
 * Hands out indices, or the items at those indices, from a refillable pool in which each index has
 * a per-cycle count. Init or the constructors set the refill counts, and Reset copies them into a
 * remaining-count table and a total-count table. Bucketed and ordered draws use up the remaining
 * table and refill it once every count reaches zero, while random draws only weigh by the total
 * table. A history queue of recent bucketed draws lets the caller avoid repeats. WriteData and the
 * ItemBucketData constructor copy the state out and back, keeping items only when T is string.
 */
namespace RALREVAN {
  using System.Collections;
  using System.Collections.Generic;

  public class ItemBucket<T> {
    /// <summary>
    /// Refill count per index, where the position is the index; Replenish copies it into either
    /// count table.
    /// </summary>
    private List<int>       m_lst_iNumOfEachIndex           = new List<int>();
    /// <summary>
    /// Draws left per index in the current cycle; ordered and bucketed draws decrement it.
    /// </summary>
    private Dictionary<int, int>  m_dct_iIndex_to_iRemainingCount = new Dictionary<int, int>();
    /// <summary>
    /// Weights for GetNextIndex_Random; draws never decrement it, and only Reset, AddIndex and the
    /// removal methods change it.
    /// </summary>
    private Dictionary<int, int>  m_dct_iIndex_to_iTotalCount     = new Dictionary<int, int>();
    /// <summary>
    /// Items parallel to the indices; GetNextItem_* reads position i for index i, so this list must
    /// be at least as long as the index list.
    /// </summary>
    private List<T>           m_lst_Items                     = new List<T>();

    private int           m_iMaxHistoryBuffer = 0;
    /// <summary>
    /// Most recent bucketed draws, oldest at the front; it stays empty while MaxHistoryBuffer is 0.
    /// </summary>
    private Queue<int>    m_HistoryQueue      = new Queue<int>();
    public int MaxHistoryBuffer {
      get { return m_iMaxHistoryBuffer; }
      set { m_iMaxHistoryBuffer = value; }
    }

    public ItemBucket() {}
    public ItemBucket(int iNumItems, int iNumOfEachItemInBucket) { Init(iNumItems, iNumOfEachItemInBucket); }
    public ItemBucket(List<int> vec_iNumOfEachIndex) { Init(vec_iNumOfEachIndex); }

    public ItemBucket(int iMode, ItemBucketData pData) {
      foreach (int iValue in pData.NumOfEachIndex) {
        m_lst_iNumOfEachIndex.Add(iValue);
      }

      // Keys and values arrive as two parallel lists paired by position, the way WriteData writes
      // them from a single enumeration.
      for (int i = 0; i < pData.KeysRemainingIndices.Count; ++i) {
        m_dct_iIndex_to_iRemainingCount.Add(pData.KeysRemainingIndices[i],
                                            pData.ValuesRemainingIndices[i]);
      }
      for (int i = 0; i < pData.KeysTotalIndices.Count; ++i) {
        m_dct_iIndex_to_iTotalCount.Add(pData.KeysTotalIndices[i],
                                        pData.ValuesTotalIndices[i]);
      }
      // Only string items are restored; a null item was stored as the marker string and is turned
      // back into null here.
      if (typeof(T) == typeof(string)) {
        for (int i = 0; i < pData.Items.Count; ++i) {
          Google.Protobuf.ByteString pItemBytes = pData.Items[i];
          string strItem = pItemBytes.ToStringUtf8();
          if (strItem == "__null__") {
            strItem = null;
          }
          m_lst_Items.Add((T)(object)strItem);
        }
      }
  
      m_iMaxHistoryBuffer = pData.MaxHistoryBuffer;
      for (int i = 0; i < pData.HistoryQueue.Count; ++i) {
        m_HistoryQueue.Enqueue(pData.HistoryQueue[i]);
      }
    }

    public ItemBucketData WriteData(int iMode) {
      ItemBucketData pData = new ItemBucketData();
  
      foreach (int iValue in m_lst_iNumOfEachIndex) {
        pData.NumOfEachIndex.Add(iValue);
      }
      foreach (KeyValuePair<int, int> kvp in m_dct_iIndex_to_iRemainingCount) {
        pData.KeysRemainingIndices.Add(kvp.Key);
        pData.ValuesRemainingIndices.Add(kvp.Value);
      }
      foreach (KeyValuePair<int, int> kvp in m_dct_iIndex_to_iTotalCount) {
        pData.KeysTotalIndices.Add(kvp.Key);
        pData.ValuesTotalIndices.Add(kvp.Value);
      }
      // Null entries are written as the marker that the restoring constructor maps back to null,
      // so null items survive the round trip.
      if (typeof(T) == typeof(string)) {
        foreach (T pItem in m_lst_Items) {
          string strItem = pItem as string ?? "__null__";
          Google.Protobuf.ByteString pItemBytes = Google.Protobuf.ByteString.CopyFromUtf8(strItem);
          pData.Items.Add(pItemBytes);
        }
      }

      pData.MaxHistoryBuffer = m_iMaxHistoryBuffer;
      foreach (int iValue in m_HistoryQueue) {
        pData.HistoryQueue.Add(iValue);
      }

      return pData;
    }

    /// <summary>
    /// Gives each of the iNumItems indices the same refill count, then Reset refills both tables
    /// and clears the history; items are left as they are.
    /// </summary>
    public void Init(int iNumItems, int iNumOfEachItemInBucket) {
      m_lst_iNumOfEachIndex = new List<int>();
      for (int i = 0; i < iNumItems; ++i) {
        m_lst_iNumOfEachIndex.Add(iNumOfEachItemInBucket);
      }
      Reset();
    }
    public void Init(List<int> vec_iNumOfEachIndex) {
      m_lst_iNumOfEachIndex = new List<int>(vec_iNumOfEachIndex);
      Reset();
    }

    /// <summary>
    /// Refills both count tables from the refill counts, so any draws in the current cycle are
    /// forgotten.
    /// </summary>
    public void Reset() {
      Replenish(m_dct_iIndex_to_iRemainingCount);
      Replenish(m_dct_iIndex_to_iTotalCount);
      m_HistoryQueue.Clear();
    }
    public int GetNumIndices() {
      return m_lst_iNumOfEachIndex.Count;
    }
    /// <summary>
    /// Appends index Count-1 with count iNum. It joins random draws at once, but with
    /// bWaitUntilReplenish it joins ordered and bucketed draws only at the next refill.
    /// </summary>
    public void AddIndex(int iNum, bool bWaitUntilReplenish) {
      m_lst_iNumOfEachIndex.Add(iNum);
      m_dct_iIndex_to_iTotalCount.Add(m_lst_iNumOfEachIndex.Count - 1, iNum);
      if (!bWaitUntilReplenish) {
        m_dct_iIndex_to_iRemainingCount.Add(m_lst_iNumOfEachIndex.Count - 1, iNum);
      }
    }
    /// <summary>
    /// True only when the remaining table has no entries, as before any Init; indices drawn down to
    /// zero still count, so a fully drawn bucket is not empty.
    /// </summary>
    public bool IsEmpty() {
      return m_dct_iIndex_to_iRemainingCount.Count == 0;
    }

    public void SetItems(List<T> vec_Items) {
      m_lst_Items = new List<T>(vec_Items);
    }
    public void SetItems(params T[] ary_Items) {
      m_lst_Items = new List<T>(ary_Items);
    }
    public void AddItem(T item) {
      m_lst_Items.Add(item);
    }
    public void ClearItems() {
      m_lst_Items.Clear();
    }

    /// <summary>
    /// Returns the internal list itself, so changes made by the caller change the bucket.
    /// </summary>
    public List<T> GetItems() { return m_lst_Items; }

    /// <summary>
    /// Each GetNextItem_* draws an index and returns the item at that position.
    /// </summary>
    public T GetNextItem_Ordered() { int iIndex = GetNextIndex_Ordered();   return m_lst_Items[iIndex]; }
    public T GetNextItem_Random() { int iIndex = GetNextIndex_Random();     return m_lst_Items[iIndex]; }
    public T GetNextItem_Bucketed(int iNoDuplicateCount = 0) { int iIndex = GetNextIndex_Bucketed(iNoDuplicateCount);  return m_lst_Items[iIndex]; }

    /// <summary>
    /// Refills when all counts are zero, then takes the first key in enumeration order that still
    /// has a count; with counts [2,1] enumerated in key order it yields 0, 0, 1 and then refills.
    /// Returns 0 when no index has a positive count, for example with no indices or with all refill
    /// counts zero.
    /// </summary>
    public int GetNextIndex_Ordered() {
      if (IsCountSetEmpty(m_dct_iIndex_to_iRemainingCount)) {
        Replenish(m_dct_iIndex_to_iRemainingCount);
      }

      foreach (KeyValuePair<int, int> kvp in m_dct_iIndex_to_iRemainingCount) {
        if (kvp.Value > 0) {
          m_dct_iIndex_to_iRemainingCount[kvp.Key] = m_dct_iIndex_to_iRemainingCount[kvp.Key] - 1;
          return kvp.Key;
        }
      }
      return 0;
    }
    /// <summary>
    /// Weighted by the total table and uses nothing up, so repeated calls draw with replacement.
    /// </summary>
    public int GetNextIndex_Random() {
      return GetRandomIndex(m_dct_iIndex_to_iTotalCount);
    }
    public int GetNextIndex_Bucketed(int iNoDuplicateCount = 0) {
      if (IsCountSetEmpty(m_dct_iIndex_to_iRemainingCount)) {
        Replenish(m_dct_iIndex_to_iRemainingCount);
      }

      // Queue.CopyTo writes oldest first, so removing the first Count - iNoDuplicateCount entries
      // keeps the latest iNoDuplicateCount draws. History [3,1,4] with iNoDuplicateCount 2 gives
      // iLimit 1 and avoids 1 and 4; a value of 0 avoids nothing.
      int[] ary = new int[m_HistoryQueue.Count];
      List<int> vecNoDuplicateIndices = null;
      if (m_HistoryQueue.Count > 0) {
        int iLimit = System.Math.Max(0, m_HistoryQueue.Count - iNoDuplicateCount);
        m_HistoryQueue.CopyTo(ary, 0);
        vecNoDuplicateIndices = new List<int>(ary);
        for (int i = 0; i < iLimit; ++i) {
          vecNoDuplicateIndices.RemoveAt(0);
        }
      } else {
        vecNoDuplicateIndices = new List<int>();
      }

      // Avoidance is switched on only when some index with a remaining count lies outside the
      // avoid list; otherwise the loop below could not end, so any pick is accepted.
      bool bShouldAvoidDuplicates = false;
      List<int> vecIndices = GetListOfAllAvailableIndices(m_dct_iIndex_to_iRemainingCount);
      foreach (int iIndex in vecIndices) {
        if (!vecNoDuplicateIndices.Contains(iIndex)) {
          bShouldAvoidDuplicates = true;
          break;
        }
      }

      int iNum;
      // Redraws, weighted by remaining counts, until the pick is not a recent one.
      while (true) {
        iNum = GetRandomIndex(m_dct_iIndex_to_iRemainingCount);
        bool bHasDuplicate = vecNoDuplicateIndices.Contains(iNum);
        if (!bShouldAvoidDuplicates || !bHasDuplicate) break;
      }

      m_dct_iIndex_to_iRemainingCount[iNum] = m_dct_iIndex_to_iRemainingCount[iNum] - 1;

      // Drops the oldest entry when the queue is full; the Count > 0 test keeps a zero buffer from
      // calling Dequeue on an empty queue, which would throw.
      if (m_HistoryQueue.Count > 0 && m_HistoryQueue.Count == m_iMaxHistoryBuffer) {
        m_HistoryQueue.Dequeue();
      }
      if (m_iMaxHistoryBuffer > 0) {
        m_HistoryQueue.Enqueue(iNum);
      }
      return iNum;
    }

    /// <summary>Most likely only intended to be used on buckets with no history or duplicate filtering.</summary>
    public void RemoveCountsForIndex(int iIndex) {
      // Indexing the list requires iIndex below GetNumIndices. Interior indices are only zeroed,
      // not removed, so later indices keep their numbers, and the zero count keeps the index from
      // being drawn.
      m_lst_iNumOfEachIndex   [iIndex] = 0;
      if (iIndex < m_lst_Items.Count) {
        m_lst_Items[iIndex] = default(T);
      }
      m_dct_iIndex_to_iRemainingCount[iIndex] = 0;
      m_dct_iIndex_to_iTotalCount    [iIndex] = 0;

      // Remove entries at end of collections if we are removing all _subsequent_ entries as well.
      for (int i = m_lst_iNumOfEachIndex.Count - 1; i >= 0; --i) {
        // Example: refill counts [2,0,3] with index 2 removed become [2,0,0], and the trim removes
        // indices 2 and 1, leaving [2].
        if (m_lst_iNumOfEachIndex[i] == 0) {
          m_lst_iNumOfEachIndex.RemoveAt(i);
          if (i < m_lst_Items.Count) {
            m_lst_Items.RemoveAt(i);
          }
          m_dct_iIndex_to_iRemainingCount.Remove(i);
          m_dct_iIndex_to_iTotalCount    .Remove(i);
        } else {
          break;
        }
      }
    }

    /// <summary>RemoveCountsForIndex for the index that holds the item; an item not in the bucket changes nothing.</summary>
    public void RemoveCountsForItem(T item) {
      // List.IndexOf finds the first equal item using default equality, so with duplicate items
      // only the first one's index is cleared.
      int iIndex = m_lst_Items.IndexOf(item);
      if (iIndex >= 0) {
        RemoveCountsForIndex(iIndex);
      }
    }

    #region - Utility -----
    /// <summary>
    /// Clears the table and sets key i to the refill count of i for every index, including zeros.
    /// </summary>
    private void Replenish(Dictionary<int, int> dct_iIndex_to_iCount) {
      dct_iIndex_to_iCount.Clear();
      for (int i = 0, c = m_lst_iNumOfEachIndex.Count; i < c; ++i) {
        dct_iIndex_to_iCount.Add(i, m_lst_iNumOfEachIndex[i]);
      }
    }
    /// <summary>
    /// True when no value is positive, which includes an empty table.
    /// </summary>
    private bool IsCountSetEmpty(Dictionary<int, int> dct_counts) {
      foreach (KeyValuePair<int, int> kvp in dct_counts) {
        if (kvp.Value > 0) {
          return false;
        }
      }
      return true;
    }
    private List<int> GetListOfAllAvailableIndices(Dictionary<int, int> dct_counts) {
      List<int> vecResult = new List<int>();
      foreach (KeyValuePair<int, int> kvp in dct_counts) {
        if (kvp.Value > 0) {
          vecResult.Add(kvp.Key);
        }
      }
      return vecResult;
    }
    /// <summary>
    /// Walks the table, subtracting each count from the roll until the roll falls below a count.
    /// Counts {0:2, 1:3} with a roll of 3 pass key 0 (3 ≥ 2, so the roll becomes 1) and return key
    /// 1. Keys with a zero count are never chosen, and 0 is returned if the walk ends.
    /// </summary>
    private int GetRandomIndex(Dictionary<int, int> dct_counts) {
      int iTotalCount = 0;
      foreach (KeyValuePair<int, int> kvp in dct_counts) {
        iTotalCount += kvp.Value;
      }
      int iNum = RALREVAN.Util.Math.GetRandomValueInRange(0, iTotalCount - 1);
      foreach (KeyValuePair<int, int> kvp in dct_counts) {
        int iCount = kvp.Value;
        if (iNum < iCount) {
          return kvp.Key;
        }
        iNum -= iCount;
      }
      return 0;
    }
    #endregion
  }
}
