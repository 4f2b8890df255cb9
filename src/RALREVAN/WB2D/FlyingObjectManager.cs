/*
 * Creates, updates and removes groups of flying objects, one stream per spec. BeginSpawning starts
 * one group per spec. Each Update runs every group, collects the spec IDs whose group has passed
 * its spawn threshold, then creates one new group per collected ID after the loop. Groups that
 * flagged themselves are destroyed at the end of Update by DestroyGroups. Groups are held both in
 * a flat list and in a dictionary keyed by spec UniqueID. Each new group is centred on a random
 * point near the map centre and flies between two map-edge points.
 */
using System.Collections.Generic;
using UnityEngine;
using RALREVAN;
using RALREVAN.WB;

namespace RALREVAN.WB2D
{
  /// <summary>
  /// Responsible for handling more than one object
  /// </summary>
  public class FlyingObjectManager : GameComponent 
  {
  #region -- Fields and Properties
    // Singleton
    /***********/
    private static FlyingObjectManager s_instance;

    // Flying Object Groups
    /**********************/
    private List<FlyingObjectGroup> m_lst_pFlyingObjectGroups = new List<FlyingObjectGroup>();
    /// <summary>
    /// Maps a spec UniqueID to its live groups. Keys are added on first creation and are not
    /// removed by DestroyGroups, only the groups inside the lists.
    /// </summary>
    private Dictionary<string, List<FlyingObjectGroup>> m_dct_strID_to_lst_pGroups = new Dictionary<string, List<FlyingObjectGroup>>();

    // Groups to Destroy
    /*******************/
    private List<FlyingObjectGroup> m_lst_pGroupsToDestroy = new List<FlyingObjectGroup>();    
  #endregion

  #region -- Constructor / Deconstructor
    public FlyingObjectManager()
    {
      // Each construction replaces the instance returned by Get.
      s_instance = this;
    }
    static FlyingObjectManager()
    {

    }
    public static FlyingObjectManager Get
    {
      get { return s_instance; }
    }
    ~FlyingObjectManager()
    {
      // Runs only when the garbage collector finalizes this object. If a newer instance has
      // replaced it by then, Get keeps the newer one.
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }
  #endregion

  #region -- Public Properties
    public List<FlyingObjectGroup> FlyingObjectGroups { get { return m_lst_pFlyingObjectGroups; } }
  #endregion

    
  #region -- Public Methods
    public virtual void Initialize() { }
    /// <summary>
    /// Creates one group per spec index. This also adds every spec's key to the dictionary, which
    /// Update depends on.
    /// </summary>
    public virtual void BeginSpawning()
    {
       for(int i = 0; i < GetNumSpecs(); i++)
       {
         FlyingObjectSpec pSpec = GetSpec(i);
         this.CreateFlyingObjectGroup(pSpec);   
       }
    }

    /// <summary>
    /// Updates all games components based on time ticks
    /// </summary>
    public override void Update(float fDeltaTime)
    {
      // Deferring both spawning and destruction until after the loop keeps every list unchanged
      // while it is being walked.
      base.Update(fDeltaTime);
      
      // Key Strings
      /**************/
      List<string> lst_strKeysToSpawnGroups = new List<string>();

      // Loop Specs
      /************/
      for(int i = 0; i < m_dct_strID_to_lst_pGroups.Count; i++)
      {
        // Loop Groups
        /*************/
        FlyingObjectSpec pSpec = GetSpec(i);
        // Uses the indexer, so this spec must already have a key. BeginSpawning creates one for
        // each spec.
        List<FlyingObjectGroup> lst_pGroups = m_dct_strID_to_lst_pGroups[pSpec.UniqueID];
        // jMax is captured once. New groups are only created after this loop, so the list length
        // stays fixed here.
        for(int j = 0, jMax = lst_pGroups.Count; j < jMax; j++)
        {
          // Loop Groups
          /*************/
          FlyingObjectGroup pGroup = lst_pGroups[j];

          // Update Group
          /**************/
          pGroup.Update(fDeltaTime);

          // Spawn Next Group?
          /*******************/
          if(pGroup.ShouldSpawnNextGroup())
          {
            // A spec ID can be added more than once in a frame if several of its groups cross the
            // threshold. Each occurrence creates one new group.
            lst_strKeysToSpawnGroups.Add(pSpec.UniqueID);
            pGroup.SpawnedNextGroup();
          }
        }
      }

      // Spawning
      /**********/
      for(int i = 0; i < lst_strKeysToSpawnGroups.Count; i++)
      {
         // Looks the spec up again by ID and creates its successor group.
         this.CreateFlyingObjectGroup(this.GetSpec(lst_strKeysToSpawnGroups[i]));
      }

      // Destroy Group
      /***************/
      this.DestroyGroups();
    }
    
    /// <summary>
    /// System is shutdown
    /// </summary>
    public void Shutdown()
    {
      // Destroy All Groups
      /********************/
      foreach(KeyValuePair<string, List<FlyingObjectGroup>> dctPair in m_dct_strID_to_lst_pGroups)
      {
        // Destroys and empties each per-spec list, then DestroyGroups processes any pending
        // destroy requests.
        RALREVANEngine.SafeDestroyAndClear(dctPair.Value);
      }
      
      // Update
      /********/
      this.DestroyGroups();
    }
    
    /// <summary>
    /// Chooses a direction and asset, a centre point, and the edge points behind and ahead of that
    /// centre. The distance between the edge points becomes the travel distance, and a random count
    /// gives the group size. The group is registered in both the dictionary and the flat list.
    /// </summary>
    public void CreateFlyingObjectGroup(FlyingObjectSpec pSpec)
    {
      string          strKey                        = pSpec.UniqueID;

      float           fRotation;
      string          strAssetType;
      string          strAsset;
      bool            bFlipped;
      Vector2         vDirection                    = this.GetDirectionAndViewData(pSpec, out fRotation, out strAssetType, out strAsset, out bFlipped);
      Vector2i        vCenterGroup                  = this.GetPointOnMapForFlyingObject(pSpec);
      Vector2i        vSpawnPoint                   = this.GetSpawnPoint(vCenterGroup, vDirection);
      Vector2i        vDestroyPoint                 = this.GetDestroyPoint(vCenterGroup, vDirection);
      // Length of the path between the two edge points. It later becomes SqrdTravelDistance, the
      // squared limit for both progress and destruction.
      float           fDist                         = (vDestroyPoint - vSpawnPoint).GetMagnitude();
      int             iNumObjectInGroup             = pSpec.GetRandomNumObjectsInGroup();

      // Create Group
      /**************/
      FlyingObjectGroupData         pGroupSpawnData      = new FlyingObjectGroupData(iNumObjectInGroup, vDirection, vSpawnPoint, fDist, fRotation, strAssetType, strAsset, bFlipped);
      FlyingObjectGroup             pGroup               = FlyingObjectFactory.Get.CreateFlyingObjectGroup(pSpec, pGroupSpawnData);

      // Add To Manager Lists
      /**********************/
      Extensions_Containers.TryGetValueOrInsertAndReturnNew(m_dct_strID_to_lst_pGroups, strKey).Add(pGroup);
      // The flat list is exposed through FlyingObjectGroups.
      m_lst_pFlyingObjectGroups.Add(pGroup);
    }
    
    public void FlagGroupForDestroy(FlyingObjectGroup pGroup)
    {
      // Only queued here. Removal happens in DestroyGroups at the end of Update or in Shutdown.
      m_lst_pGroupsToDestroy.Add(pGroup);
    }

    /// <summary>
    /// Virtual so that subclasses can change how a direction and view data are chosen. The base
    /// version converts the spec's random angle into a direction.
    /// </summary>
    protected virtual Vector2 GetDirectionAndViewData(FlyingObjectSpec pFlyingObjectSpec, out float fDeltaRotation, out string strAssetType, out string strAsset, out bool bFlipped)
    {
      float fAngle     = pFlyingObjectSpec.GetRandomDirectionData(out fDeltaRotation, out strAssetType, out strAsset, out bFlipped);
      return GetDirection(fAngle);
    }

    /// <summary>
    /// Virtual. The base version picks a random point inside the spec's centred rectangle.
    /// </summary>
    protected virtual Vector2i GetPointOnMapForFlyingObject(FlyingObjectSpec pFlyingObjectSpec)
    {
      return GetPointOnMap(pFlyingObjectSpec.MapCenterWidth, pFlyingObjectSpec.MapCenterHeight);
    }

    protected Vector2i GetSpawnPoint(Vector2i vPointOnMap, Vector2 vDirection)
    {
      // Queried with the reversed direction, while GetDestroyPoint uses the direction itself. The
      // spawn point is therefore taken on the side behind the centre point.
      return WorldMap.Get.GetPointOnEdgeOfMap(vPointOnMap, -vDirection);
    }

    protected Vector2i GetDestroyPoint(Vector2i vPointOnMap, Vector2 vDirection)
    {
      return WorldMap.Get.GetPointOnEdgeOfMap(vPointOnMap, vDirection);
    }

    protected Vector2 GetDirection(float fAngle)
    {
      Vector2 vDir = RALREVAN.Util.Math.ConvertAngleInDegreesToVector(fAngle);

			// Normalize
			/***********/
			vDir.y = -vDir.y;
      vDir.Normalize();
      return vDir;
    }

    protected Vector2i GetPointOnMap(int iCenterWidth, int iCenterHeight)
    {  
      // Get Center Of Map
      /*******************/
      Vector2i    vMapCenter    = new Vector2i(WorldMap.Get.SizeX / 2, WorldMap.Get.SizeY / 2);
      // Integer division halves the spec's width and height. Odd values round down, so a width of
      // 21 gives an offset of 10.
      Vector2i    vOffset       = new Vector2i(iCenterWidth / 2, iCenterHeight / 2);
      
      // Get Point
      /***********/
      int iMinX         = vMapCenter.x - vOffset.x;
      int iMaxX         = vMapCenter.x + vOffset.x;
      int iMinZ         = vMapCenter.y - vOffset.y;
      int iMaxZ         = vMapCenter.y + vOffset.y;
      // For example, a 100×80 map with width 20 and height 10 gives centre (50,40) and offset
      // (10,5), so x is drawn from 40 to 60 and y from 35 to 45.
      return new Vector2i(RALREVAN.Util.Math.GetRandomValueInRange(iMinX, iMaxX), RALREVAN.Util.Math.GetRandomValueInRange(iMinZ, iMaxZ));
    }

    protected int GetNumSpecs()
    {
      // The spec count and both GetSpec overloads read from the loaded FlyingObjects JSON data.
      return JSONData.Get.FlyingObjects_WB2D.GetNumSpecs();
    }

    protected FlyingObjectSpec GetSpec(int iIndex)
    {
      return JSONData.Get.FlyingObjects_WB2D.GetSpec(iIndex);
    }

    protected FlyingObjectSpec GetSpec(string strID)
    {
      return JSONData.Get.FlyingObjects_WB2D.GetSpec(strID);
    }
  #endregion

    
  #region -- Private Methods
    /// <summary>
    /// Performs the requested operations for destroying groups
    /// </summary>
    private void DestroyGroups()
    {
      // Removes each queued group from its spec's list and from the flat list, then destroys it.
      // The queue is cleared afterwards.
      for (int i = 0; i < m_lst_pGroupsToDestroy.Count; i++)
      {
        FlyingObjectGroup pGroup = m_lst_pGroupsToDestroy[i];
        
        // Remove From Dicts
        /*******************/
        m_dct_strID_to_lst_pGroups[pGroup.Spec.UniqueID].Remove(pGroup);
        m_lst_pFlyingObjectGroups.Remove(pGroup);

        // Destroy
        /*********/
        RALREVANEngine.SafeDestroy(ref pGroup);
      }

      // Clear List
      /************/
      m_lst_pGroupsToDestroy.Clear();
    }
  #endregion
  }
}
