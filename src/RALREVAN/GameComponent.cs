/*
 * Base class for components that receive frame updates and application lifecycle events through
 * empty virtual methods, which subclasses override. Each instance owns a CoroutineTrackerGroup,
 * and every tracking and stopping call is forwarded to it.
 */
namespace RALREVAN
{
  public class GameComponent : ICoroutineTrackable
  {
    CoroutineTrackerGroup m_pCoroutineTrackerGroup = new CoroutineTrackerGroup();
    public GameComponent() { }
    public virtual void Update(float fDeltaTime) { }
    public virtual void LateUpdate(float fDeltaTime) { }
    public virtual void OnApplicationQuit() { }
    public virtual void OnApplicationPause(bool bPaused) { }
    public virtual void OnApplicationFocus(bool bFocused) { }
    public virtual void OnApplicationResume() { }
    public virtual void OnApplicationSuspend() { }
    public virtual void Notify_DeviceOrientationChanged() { }
    //! \brief Track the given coroutine under an optional context.
    public System.Collections.IEnumerator TrackCoroutine(System.Collections.IEnumerator coroutine, string strContext = "")
    { return m_pCoroutineTrackerGroup.TrackCoroutine(coroutine, strContext); }
    /// <summary>
    /// Virtual, unlike the per-context version, so subclasses can add to it; the base body only
    /// forwards to the group.
    /// </summary>
    public virtual void StopAllTrackedCoroutines() { m_pCoroutineTrackerGroup.StopAllTrackedCoroutines(); }
    //! \brief Stop any tracked coroutine that matches the context.
    public void StopAllTrackedCoroutinesForContext(string strContext) { m_pCoroutineTrackerGroup.StopAllTrackedCoroutinesForContext(strContext); }
  }
}
