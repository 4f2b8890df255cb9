/*
 * Offers overridable conversions of touch positions; here both return the position unchanged, so
 * subclasses supply any real mapping. Get returns the most recently constructed instance.
 */
using UnityEngine;

namespace RALREVAN
{
  public class TouchableViewTouchLocationConverter : GameComponent
  {
    private static TouchableViewTouchLocationConverter s_instance;

    public TouchableViewTouchLocationConverter()
    {
      s_instance = this;
    }

    static TouchableViewTouchLocationConverter()
    {
    }

    public static TouchableViewTouchLocationConverter Get
    {
      get { return s_instance; }
    }

    ~TouchableViewTouchLocationConverter()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    public virtual Vector2 GetConvertedTouchLocation( Vector2 vTouchLocation )
    {
      return vTouchLocation;
    }

    public virtual Vector2 UnconvertSimulatedTouchPosition(Vector2 vTouchLocation)
    {
      return vTouchLocation;
    }

  }
}
