/*
 * Tracks utility buildings. Specs loaded at start map world object IDs to utility IDs and utility
 * IDs to specs. Live UtilityStructure instances are created once a building finishes, or when one
 * is found constructed after a restore. Update ticks each live structure every frame. Taps go
 * through TappedUtilityStructure, which lets at most one utility produce at a time by stopping the
 * previous one before starting another. Initialize must run before PostRestore or any lookup,
 * since the other methods read the ID maps it fills.
 */
using System;
using System.Collections.Generic;

using RALREVAN;

namespace Game
{

  public class UtilitiesManager : GameComponent
  {
    public UtilitiesManager()
    {
      s_instance = this;
    }

    public static UtilitiesManager Get
    {
      get
      {
        return s_instance;
      }
    }

    ~UtilitiesManager()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    /// <summary>
    /// Only the "Default" list is read, so a missing key throws, and a repeated utility ID or world
    /// object ID makes Add throw.
    /// </summary>
    public void Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_UtilityStructures)
    {
      foreach (Dictionary<string, string> properties in dct_lst_UtilityStructures["Default"])
      {
        UtilityStructureSpec pSpec = new UtilityStructureSpec(properties);
        m_dct_strUtilityID_to_pSpec.Add(pSpec.UniqueUtilityID, pSpec);
        m_dct_strWorldObjectID_to_strUtilityID.Add(pSpec.WorldObjectID, pSpec.UniqueUtilityID);
      }
    }

    public void PostRestore()
    {
      foreach (KeyValuePair<string, string> pair in m_dct_strWorldObjectID_to_strUtilityID)
      {
        // A structure that already exists, for example one made by
        // Notify_WorldObjectFinishedBuilding, is kept rather than duplicated.
        if (m_dct_strUtilityID_to_pStructure.ContainsKey(pair.Value))
        {
          continue;
        }

        string strWorldObjectID = pair.Key;
        List<RALREVAN.WB.WorldObject> worldObjects = WorldObjectOrganizer.Get.GetWorldObjectsWithID(strWorldObjectID);
        if (worldObjects.Count > 0)
        {
          // Only the first world object with this ID is checked, and only a finished or
          // constructed one gets a structure.
          BuildingObject_Game buildingObject = worldObjects[0] as BuildingObject_Game;
          if (buildingObject.IsFinishedConstructing() || buildingObject.IsConstructed())
          {
            string strUtilityID = pair.Value;
            // Restored structures are built with true, while fresh builds in
            // Notify_WorldObjectFinishedBuilding pass false.
            m_dct_strUtilityID_to_pStructure.Add(strUtilityID, new UtilityStructure(GetSpec(strUtilityID), true));
          }
        }
      }
    }

    public void ClearTrackedData()
    {
      // Only live structures are destroyed; the specs and ID maps stay, so PostRestore can rebuild
      // without running Initialize again.
      RALREVANEngine.SafeDestroyAndClear(m_dct_strUtilityID_to_pStructure);
    }

    public void Notify_WorldObjectFinishedTransition(RALREVAN.WB.WorldObject pObject)
    {
      string strUtilityID = GetUtilityID(pObject.BaseSpec.UniqueWorldObjectID);
      // Indexing throws if no structure was created for this utility.
      UtilityStructure pStructure = m_dct_strUtilityID_to_pStructure[strUtilityID];
      pStructure.ResetAnimation();
    }

    public void Notify_WorldObjectFinishedBuilding(RALREVAN.WB.WorldObject pObject)
    {
      string strUtilityID = GetUtilityID(pObject.BaseSpec.UniqueWorldObjectID);
      // Add throws if this utility already has a structure.
      m_dct_strUtilityID_to_pStructure.Add(strUtilityID, new UtilityStructure(GetSpec(strUtilityID), false));
    }

    public override void Update(float fDeltaTime)
    {
      base.Update(fDeltaTime);

      foreach (KeyValuePair<string, UtilityStructure> pair in m_dct_strUtilityID_to_pStructure)
      {
        pair.Value.Update(fDeltaTime);
      }
    }

    public bool IsUtilityStructure(string strWorldObjectID)
    {
      return !String.IsNullOrEmpty(GetUtilityID(strWorldObjectID));
    }

    public void TappedUtilityStructure(string strWorldObjectID)
    {
      UtilityStructureSpec pSpec = GetSpecForObject(strWorldObjectID);
      // Tapping a different utility switches production to it, and tapping the active one again
      // increases its production.
      if (m_strCurrentlyActiveUtility != pSpec.UniqueUtilityID)
      {
        StopCurrentProduction();
        bool bProductionStarted = m_dct_strUtilityID_to_pStructure[pSpec.UniqueUtilityID].BeginProduction();
        if (bProductionStarted)
        {
          // If BeginProduction fails, the active slot stays null because StopCurrentProduction has
          // already cleared it.
          m_strCurrentlyActiveUtility = pSpec.UniqueUtilityID;
        }
      }
      else
      {
        m_dct_strUtilityID_to_pStructure[pSpec.UniqueUtilityID].IncreaseProduction();
      }
    }


    public UtilityStructureSpec GetSpec(string strUtilityID)
    {
      return m_dct_strUtilityID_to_pSpec.TryGetValueOrReturnDefault(strUtilityID);
    }

    public UtilityStructureSpec GetSpecForObject(string strWorldObjectID)
    {
      return GetSpec(GetUtilityID(strWorldObjectID));
    }

    public void StopCurrentProduction()
    {
      if (!String.IsNullOrEmpty(m_strCurrentlyActiveUtility))
      {
        m_dct_strUtilityID_to_pStructure[m_strCurrentlyActiveUtility].StopProduction();
      }
      // The slot is cleared even when nothing was active, so null is the single state meaning no
      // production.
      m_strCurrentlyActiveUtility = null;
    }

    public void RemoveUtilityStructure(string strWorldObjectID)
    {
      string strUtilityID = GetUtilityID(strWorldObjectID);
      // Production is stopped first so the active slot never names a removed structure.
      if (strUtilityID == m_strCurrentlyActiveUtility)
      {
        StopCurrentProduction();
      }
      m_dct_strUtilityID_to_pStructure.Remove(strUtilityID);
    }

    private string GetUtilityID(string strWorldObjectID)
    {
      return m_dct_strWorldObjectID_to_strUtilityID.TryGetValueOrReturnDefault(strWorldObjectID);
    }

    private static UtilitiesManager s_instance = null;

    private Dictionary<string, string> m_dct_strWorldObjectID_to_strUtilityID = new Dictionary<string, string>();
    private Dictionary<string, UtilityStructureSpec> m_dct_strUtilityID_to_pSpec = new Dictionary<string, UtilityStructureSpec>();
    private Dictionary<string, UtilityStructure> m_dct_strUtilityID_to_pStructure = new Dictionary<string, UtilityStructure>();
    /// <summary>
    /// Utility ID of the one structure currently producing, or null.
    /// </summary>
    private string m_strCurrentlyActiveUtility = null;
  }

}
