/*
 * Provides a do-nothing base for the splash and loading screen. Every step, milestone and query
 * method is virtual and returns at once, and IsShowing reports false, so a subclass overrides only
 * the parts it needs. Get returns the most recently constructed instance.
 */
using System.Collections;
using UnityEngine;

namespace RALREVAN
{
  public class SplashIntro : GameComponent
  {
    public enum LocalSpriteDepth
    {
      Title,
      LegalInfo,
      Buttons,
      LegalInfoBackground,
      Text,
      Text_Outline,
      /// <summary>
      /// ProgressBar_Min is 6 and ProgressBar_Max is 16, which reserves 11 values. Splash is
      /// therefore 17, Background 18 and COUNT 19, and LAST equals Background.
      /// </summary>
      ProgressBar_Min, ProgressBar_Max = ProgressBar_Min + 10,
      Splash,
      Background,
      COUNT,
      LAST = Background
    }

    private static SplashIntro s_instance;

    public SplashIntro()
    {
      s_instance = this;
    }

    static SplashIntro()
    {
    }

    public static SplashIntro Get
    {
      get { return s_instance; }
    }

    ~SplashIntro()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    public virtual void ExecuteFirstStep()
    {
    }

    public virtual IEnumerator ExecuteNextStep()
    {
      yield break;
    }

    public virtual IEnumerator ExecuteFinalStep()
    {
      yield break;
    }

    public virtual IEnumerator ExecuteCleanUp()
    {
      yield break;
    }

    public virtual void Destroy()
    {
    }

    public virtual void StartingLoadingMilestone( string strMilestoneDescription )
    {
    }

    public virtual void SetNumberOfLoadingMilestones( int iNumberOfLoadingMilestones )
    {
    }

    public virtual IEnumerator ExecuteQueuedUninterruptibleWork()
    {
      yield break;
    }

    public virtual IEnumerator Handle_WaitForDownloadingFinished()
    {
      yield break;
    }

    public virtual bool IsShowing()
    {
      return false;
    }

    public virtual void DisallowTapToContinue()
    {
    }
  }
}
