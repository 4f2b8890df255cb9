/*
 * Provides a single reachable instance that reports frames per second, averaged over half-second
 * windows.
 */
namespace RALREVAN
{
  using UnityEngine;

  public sealed class FPSTracker : GameComponent
  {
    private static FPSTracker s_instance;

    public static FPSTracker Get { get { return FPSTracker.s_instance; } }

    public FPSTracker()
    {
      s_instance = this;
    }

    ~FPSTracker()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    public float CurrentFPS
    {
      get { return m_fFPS; }
    }

    /// <summary>
    /// Reads Time.deltaTime rather than the passed fDeltaTime. Each frame adds timeScale/deltaTime;
    /// at timeScale 1 and 0.02 s frames, 25 frames add 1250, so the reported average is 50.
    /// CurrentFPS stays 0 until the first window closes.
    /// </summary>
    public override void Update(float fDeltaTime)
    {
      m_fFPS_TimeLeft -= Time.deltaTime;
      m_fFPS_Accumulation += (Time.timeScale/Time.deltaTime);
      m_iFPS_Frames++;

      if (m_fFPS_TimeLeft <= 0.0)
      {
        m_fFPS = m_fFPS_Accumulation / m_iFPS_Frames;
        m_fFPS_TimeLeft = m_fFPS_UpdateInterval;
        m_fFPS_Accumulation = 0.0f;
        m_iFPS_Frames = 0;
      }
    }

    private float m_fFPS_Accumulation;
    private int m_iFPS_Frames;
    private float m_fFPS;
    private float m_fFPS_UpdateInterval = 0.5f;
    private float m_fFPS_TimeLeft = 0.5f;
  }
}
