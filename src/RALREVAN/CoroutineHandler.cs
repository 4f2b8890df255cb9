/*
 * Lets the coroutines of one integer context be canceled together and counts how many are running.
 * Parallel static lists hold, per context, the next ID, a cancel threshold and a running count.
 * CancelAll raises the threshold to the next ID, so handlers created before it report WasCanceled
 * and later ones don't. For example, after IDs 0 to 2 a cancel sets the threshold to 3.
 */
namespace RALREVAN
{
  public class CoroutineHandler
  {
    private int m_iThisID;
    private int m_iContext;
    private static System.Collections.Generic.List<int> s_lst_iNextID = new System.Collections.Generic.List<int>();
    private static System.Collections.Generic.List<int> s_lst_iCancelBelowThisID = new System.Collections.Generic.List<int>();
    private static System.Collections.Generic.List<int> s_lst_iCountRunning = new System.Collections.Generic.List<int>();
    public CoroutineHandler(int iContext)
    {
      AllocateForContext(iContext);
      m_iContext = iContext;
      m_iThisID = s_lst_iNextID[m_iContext]++;
      s_lst_iCountRunning[m_iContext]++;
    }
    public void Destroy() { s_lst_iCountRunning[m_iContext]--; }
    public bool WasCanceled() { return m_iThisID < s_lst_iCancelBelowThisID[m_iContext]; }
    public static void CancelAll(int iContext)
    {
      AllocateForContext(iContext);
      s_lst_iCancelBelowThisID[iContext] = s_lst_iNextID[iContext];
    }
    public static bool HasAnInstanceRunning(int iContext)
    {
      AllocateForContext(iContext);
      return 0 < s_lst_iCountRunning[iContext];
    }
    /// <summary>
    /// Pads all three lists with zeros until index iContext exists, so contexts must be zero or
    /// greater.
    /// </summary>
    private static void AllocateForContext(int iContext)
    {
      while (s_lst_iNextID.Count <= iContext)
      {
        s_lst_iNextID.Add(0);
        s_lst_iCancelBelowThisID.Add(0);
        s_lst_iCountRunning.Add(0);
      }
    }
  }
}
