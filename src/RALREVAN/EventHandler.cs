/*
 * Provides a single globally reachable instance whose Notify methods are empty hooks for resource,
 * global-variable, social-login and effect events. Derived classes override the ones they need,
 * and the finalizer clears the instance only if it is still the current one.
 */
namespace RALREVAN
{
  using RALREVAN.Social;
  public class EventHandler : GameComponent
  {
    private static EventHandler s_instance;
    
    public static EventHandler Get { get { return EventHandler.s_instance; } }

    public EventHandler()
    {
      s_instance = this;
    }

    ~EventHandler()
    {
      if (s_instance == this)
        s_instance = null;
    }

    public virtual void Notify_ResourcesChanged(string strResourceCode)
    {
    }

    public virtual void Notify_GlobalVariableChanged(string strVariableName)
    {
    }

    public virtual void Notify_LoggedInToSocialService(SocialServiceType service)
    {
    }

    public virtual void Notify_LoggedOutOfSocialService(SocialServiceType service)
    {
    }

    public virtual void Notify_VFXDestroyed(VFXManager.RALREVANParticleSystem pParticleSystem)
    {
    }
  }
}
