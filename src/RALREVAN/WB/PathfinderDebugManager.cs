/*
 * Abstract singleton base for debugging pedestrian and car paths: it holds line-segment lists
 * keyed by person and by car along with a show flag, and subclasses decide how grid-location paths
 * become segments and when they are shown.
 */
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.TK2D;

namespace RALREVAN.WB
{
  public abstract class PathfinderDebugManager : GameComponent
  {
    /// <summary>
    /// Set by the most recent constructor; the finaliser clears it only if it still points at this
    /// instance.
    /// </summary>
    private static PathfinderDebugManager s_instance;

    protected Dictionary<Person, List<LineSegment>> m_hash_lst_PersonPaths = new Dictionary<Person, List<LineSegment>>();
    protected Dictionary<Car, List<LineSegment>> m_has_lst_CarPaths = new Dictionary<Car, List<LineSegment>>();

    protected bool m_bShowPaths;

    public PathfinderDebugManager()
    {
      s_instance = this;
    }

    public static PathfinderDebugManager Get
    {
      get { return s_instance; }
    }

    ~PathfinderDebugManager()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    public abstract bool ShowPaths { get; set; }

    public abstract void Initialize();

    public abstract void SetPedestrianPaths(Person pPerson, List<Vector2> lst_gridLocations);
    public abstract void SetCarPaths(Car pCar, List<Vector2> lst_gridLocations);
  }
}
