/*
 * Game-side factory that turns engine specs and saved data into this game's object, view and ped
 * flow types. Buildings are chosen by their special structure codes, and roads, borders and static
 * objects by spec type. Specs that match no branch yield null. Ped flow specs for art config names
 * carrying an "_P" marker followed by two characters are cached by the stem, so those variants
 * share one instance. The other factory calls build a fresh object each time.
 */
using System.Collections.Generic;
using UnityEngine;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using Proto.Structure;
using BorderObject = RALREVAN.WB2D.BorderObject;
using WorldObjectSpecManager = RALREVAN.WB2D.WorldObjectSpecManager;

namespace Game
{
  
  public class WorldObjectFactory : RALREVAN.WB2D.WorldObjectFactory
  {
    public WorldObjectFactory() : base()
    {
      s_instance = this;
    }

    public static new WorldObjectFactory Get
    {
      get
      {
        return s_instance;
      }
    }

    ~WorldObjectFactory()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    public override WorldObject CreateWorldObject(WorldObjectSpec pSpec)
    {
      BuildingSpec buildingSpec = pSpec as BuildingSpec;
      if (null != buildingSpec)
      {
        // Railroad is checked before MonopolyIsland, so a spec with both codes becomes a railroad.
        if (buildingSpec.SpecialStructureCodes.Contains("Railroad"))
        {
          return new BuildingObject_Railroad(buildingSpec);
        }
        if (buildingSpec.SpecialStructureCodes.Contains("MonopolyIsland"))
        {
          return new BuildingObject_MonopolyIsland(buildingSpec);
        }
        return new BuildingObject_Game(buildingSpec);
      }

      RoadSpec roadSpec = pSpec as RoadSpec;
      if (null != roadSpec)
      {
        return new RoadObject_Game(roadSpec);
      }

      BorderSpec borderSpec = pSpec as BorderSpec;
      if (null != borderSpec)
      {
        // Border objects are built without the spec.
        return new BorderObject();
      }

      StaticWorldObjectSpec staticSpec = pSpec as StaticWorldObjectSpec;
      if (null != staticSpec)
      {
        return new StaticWorldObject(staticSpec);
      }

      // Callers get null for any spec type not matched above.
      return null;
    }

    public override WorldObject CreateWorldObject(int iMode, WorldObjectData pData)
    {
      // The type comes from the spec registered for the saved object ID, and this overload tests
      // only buildings, roads and static objects.
      WorldObjectSpec pSpec = WorldObjectSpecManager.Get.GetWorldObjectSpec(pData.UniqueWorldObjectID);
      BuildingSpec buildingSpec = pSpec as BuildingSpec;
      if (null != buildingSpec)
      {
        if (buildingSpec.SpecialStructureCodes.Contains("Railroad"))
        {
          return new BuildingObject_Railroad(iMode, pData);
        }
        if (buildingSpec.SpecialStructureCodes.Contains("MonopolyIsland"))
        {
          return new BuildingObject_MonopolyIsland(iMode, pData);
        }
        return new BuildingObject_Game(iMode, pData);
      }

      RoadSpec roadSpec = pSpec as RoadSpec;
      if (null != roadSpec)
      {
        return new RoadObject_Game(iMode, pData);
      }

      StaticWorldObjectSpec staticSpec = pSpec as StaticWorldObjectSpec;
      if (null != staticSpec)
      {
        return new StaticWorldObject(iMode, pData);
      }

      return null;
    }

    public override WorldObject CreateWorldObject(BuildingStorageData pData)
    {
      BuildingSpec buildingSpec = WorldObjectSpecManager.Get.GetBuildingSpec(pData.UniqueWorldObjectID);
      // Stored buildings always become BuildingObject_Game, with no special structure code checks.
      return new BuildingObject_Game(pData);
    }

    public override WorldObjectView CreateWorldObjectView(WorldObjectSpec pSpec, WorldObject pObject, bool bPlacing)
    {
      BuildingSpec buildingSpec = pSpec as BuildingSpec;
      if (null != buildingSpec)
      {
        // pObject is cast with as, so an object that is not a BuildingObject reaches the view as
        // null.
        BuildingView_2D buildingView = new BuildingView_2D(buildingSpec, pObject as BuildingObject);

        if (bPlacing)
        {
          // Views for an object being placed start in the placing visual state.
          buildingView.SetVisualState_Placing();
        }

        return buildingView;
      }

      StaticWorldObjectSpec staticSpec = pSpec as StaticWorldObjectSpec;
      if (null != staticSpec)
      {
        return new StaticWorldObjectView_2D(staticSpec);
      }

      return null;
    }

    public override WorldObjectView CreateRoadView(RoadSpec pSpec)
    {
      return new RoadView_2D(pSpec);
    }

    public override WorldObjectPedFlowPointSpec CreateWorldObjectPedFlowPointSpec(Point pProtoPoint, Vector2i vTextureSize_4x)
    {
      return new WorldObjectPedFlowPointSpec_Game(pProtoPoint, vTextureSize_4x);
    }

    public override WorldObjectPedFlowPointSpec CreateWorldObjectPedFlowPointSpec(Vector2 vGridLocation, int iPointID, bool bCanSpawnPed, float fElevation = 0f)
    {
      return new WorldObjectPedFlowPointSpec_Game(vGridLocation, iPointID, bCanSpawnPed, fElevation);
    }
    
    public override WorldObjectPedFlowSpec CreateWorldObjectPedFlowSpec(StructureData protoData, string strArtConfigName)
    {
      // Matches names whose fourth- and third-to-last characters are "_P". For example,
      // "House_P01" (length 9) has "_P" at index 5, which gives the stem "House".
      if (strArtConfigName.Length > 4 && strArtConfigName.Substring(strArtConfigName.Length - 4, 2) == "_P")
      {
        string strArtConfigNameWithoutSuffix = strArtConfigName.Substring(0, strArtConfigName.Length - 4);

        WorldObjectPedFlowSpec pPedFlowSpec;
        // The first StructureData seen for a stem is the one kept. Later names with the same stem,
        // such as "House_P02", get the cached spec, and their protoData is not used.
        if (m_dct_strSpec_to_pPedFlowSpec.TryGetValue(strArtConfigNameWithoutSuffix, out pPedFlowSpec))
        {
          return pPedFlowSpec;
        }
        
        pPedFlowSpec = new WorldObjectPedFlowSpec_Game(protoData);
        m_dct_strSpec_to_pPedFlowSpec.Add(strArtConfigNameWithoutSuffix, pPedFlowSpec);
        return pPedFlowSpec;
      }
      // Names without the marker get a new spec on every call.
      return new WorldObjectPedFlowSpec_Game(protoData);
    }

    public override WorldObjectPedFlowSpec CreateWorldObjectPedFlowSpec()
    {
      return new WorldObjectPedFlowSpec_Game();
    }

    public override BuildingSpec CreateBuildingSpec(Dictionary<string, string> properties)
    {
      return new BuildingSpec_Game(properties);
    }

    private static new WorldObjectFactory s_instance = null;

    /// <summary>
    /// Cache of ped flow specs keyed by art config stem; nothing in this class removes entries.
    /// </summary>
    private Dictionary<string, WorldObjectPedFlowSpec> m_dct_strSpec_to_pPedFlowSpec = new Dictionary<string, WorldObjectPedFlowSpec>();
  }

}
