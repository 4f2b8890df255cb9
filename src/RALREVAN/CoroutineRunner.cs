/*
 * Runs a routine through the engine's coroutine starter, records when it finishes in Done, and
 * lets it be stopped midway.
 */
namespace RALREVAN
{
  public class CoroutineRunner
  {
    private System.Collections.IEnumerator m_Coroutine;
    private bool m_bIsDone;
    public CoroutineRunner() { }
    public bool Done { get { return m_bIsDone; } }
    /// <summary>
    /// As an iterator, this resets Done only once it is first stepped, and sets it after the
    /// engine's coroutine finishes.
    /// </summary>
    public System.Collections.IEnumerator StartCoroutine(System.Collections.IEnumerator routine)
    {
      m_bIsDone = false;
      m_Coroutine = routine;
      yield return RALREVANEngine.Get.StartCoroutine(m_Coroutine);
      m_Coroutine = null;
      m_bIsDone = true;
    }
    public void SafeStop()
    {
      if(null != m_Coroutine) { RALREVANEngine.Get.SafeStopCoroutine(ref m_Coroutine); }
    }
  }
}
