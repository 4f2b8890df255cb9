/*
 * Game-side subclass of the engine walkable area manager that adds only its own static instance,
 * exposed through a Get that hides the base one.
 */
using RALREVAN;

namespace Game
{

  public class WalkableAreaManager : RALREVAN.WB.WalkableAreaManager
  {
    public WalkableAreaManager()
    {
      s_instance = this;
    }

    public static new WalkableAreaManager Get
    {
      get
      {
        return s_instance;
      }
    }

    ~WalkableAreaManager()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    private static new WalkableAreaManager s_instance = null;
  }

}
