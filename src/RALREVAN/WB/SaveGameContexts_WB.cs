/*
 * Abstract set of integer save-context identifiers, one per category of saved game data, which
 * subclasses must supply. The newest constructed instance is the one returned by Get, and the
 * finalizer clears it only if it is still that instance.
 */
using UnityEngine;

namespace RALREVAN.WB
{
  public abstract class SaveGameContexts_WB : SaveGameContexts
  {
    private static SaveGameContexts_WB s_instance;

    public SaveGameContexts_WB()
    {
      s_instance = this;
    }

    ~SaveGameContexts_WB()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    public static SaveGameContexts_WB Get
    {
      get
      {
        return s_instance;
      }
    }

    public abstract int WorldState { get; }

    public abstract int WorldObjects_Default { get; }

    public abstract int QueueableActions { get; }

    public abstract int Persons { get; }
    public abstract int Cars { get; }
    public abstract int ResourceOrders { get; }

    public abstract int LevelUp { get; }

    public abstract int PlayerMarket { get; }

    public abstract int Social { get; }

    public abstract int Misc { get; }

    public abstract int Misc_ForeignWorld { get; }
  }
}
