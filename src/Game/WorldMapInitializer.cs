/*
 * Game-side world map initializer that registers itself as the static instance and changes two
 * base hooks: it activates buildings directly and keeps removed objects that have cards.
 */
using RALREVAN.WB;

namespace Game
{

  public class WorldMapInitializer : RALREVAN.WB.WorldMapInitializer
  {
    public WorldMapInitializer() : base()
    {
      s_instance = this;
    }

    public static new WorldMapInitializer Get
    {
      get
      {
        return s_instance;
      }
    }

    ~WorldMapInitializer()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    protected override void HandleActivation(BuildingObject pBuildingObject)
    {
      pBuildingObject.Activate();
    }

    protected override bool ShouldStoreRemovedWorldObject(WorldObject pWorldObject)
    {
      // Any object referenced by a card ID is stored; all other objects fall back to the base
      // decision.
      System.Collections.Generic.List<string> lst_cards = CardSpecManager.Get.GetCardIDsFromObjectID(pWorldObject.BaseSpec.UniqueWorldObjectID);
      if (null != lst_cards && 0 < lst_cards.Count)
      {
        return true;
      }
      return base.ShouldStoreRemovedWorldObject(pWorldObject);
    }

    private static new WorldMapInitializer s_instance = null;
  }

}
