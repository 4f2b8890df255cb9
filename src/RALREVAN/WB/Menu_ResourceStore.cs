namespace RALREVAN.WB
{
/// <summary>
/// Game-side subclass whose only addition is a static Get accessor typed to this class.
/// </summary>
public class Menu_ResourceStore : TK2D.Menu_ResourceStore
{
  //
  // constructors
  //
  public Menu_ResourceStore() : base()
  {
    s_instance = this;
  }

  static Menu_ResourceStore()
  {
  }

  //
  // properties
  //
  public static Menu_ResourceStore Get
  {
    get
    {
      return s_instance;
    }
  }

  /// <summary>
  /// Get stays non-null until the finalizer of the current instance runs after garbage collection.
  /// </summary>
  ~Menu_ResourceStore()
  {
    if (ReferenceEquals(s_instance, this)) s_instance = null;
  }

  private static Menu_ResourceStore s_instance;
}
}
