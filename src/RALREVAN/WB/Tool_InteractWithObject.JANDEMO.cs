/*
 * Abstract tool bound to one world object; subclasses implement Configure to bind it, and it is
 * exposed through WorldObject.
 */
using UnityEngine;
namespace RALREVAN.WB {
  public abstract class Tool_InteractWithObject : Tool {
    protected WorldObject m_pWorldObject = null;
    public WorldObject WorldObject => m_pWorldObject;
    public abstract void Configure(WorldObject pWorldObject, bool bCenterOnObject = false);
  }
}
