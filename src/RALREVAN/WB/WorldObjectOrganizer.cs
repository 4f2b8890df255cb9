/*
 * Maintains a set of parallel indexes over live world objects so other code can find them by
 * unique instance id, by world object id (all instances or one numbered instance), or by category:
 * walkables, ped spawners, buildings, clearables, landmarks, production structures, order board
 * context, animation graph, roads and car-spawning roads. The Notify_ methods fill these indexes.
 * Notify_WorldObjectAdded sorts an object into every index it qualifies for, and
 * Notify_WorldObjectRemoved walks the same branches to take it out again.
 * Notify_WorldObjectChangedObjectID re-keys the id-based dictionaries, and
 * Notify_WorldObjectChangedState keeps the ped-spawn set and animation-graph lists in step with
 * the object's phase.
 */
using UnityEngine;
using System.Collections.Generic;
using RALREVAN.Util;

namespace RALREVAN.WB
{
    public class WorldObjectOrganizer : GameComponent
    {
        #region variables

        /// <summary>
        /// Set by every constructor call, so the most recently constructed organizer is the one
        /// returned by Get.
        /// </summary>
        protected static WorldObjectOrganizer s_instance;

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate key, so a UniqueInstanceID can be
        /// registered only once until it is removed.
        /// </summary>
        Dictionary<int, WorldObject> m_dct_iUniqueInstanceID_to_pWorldObject = new Dictionary<int, WorldObject>(ValueComparers.s_IntCompare);

        /// <summary>
        /// Two views keyed by the same world object id: this one lists every instance of a type,
        /// and the next maps each ObjectID_Instance number to its object.
        /// </summary>
        Dictionary<string, List<WorldObject>> m_dct_strWorldObjectID_to_lst_pWorldObjects = new Dictionary<string, List<WorldObject>>();
        Dictionary<string, Dictionary<int, WorldObject>> m_dct_strWorldObjectID_to_dct_iObjectInstance_to_pWorldObject = new Dictionary<string, Dictionary<int, WorldObject>>();

        List<WorldObject_Walkable> m_lst_pWalkableObjects = new List<WorldObject_Walkable>();
        /// <summary>
        /// A set rather than a list, so the repeated Add calls from phase changes cannot create
        /// duplicates.
        /// </summary>
        HashSet<WorldObject_Walkable> m_set_pWalkableObjects_CanSpawnPeds = new HashSet<WorldObject_Walkable>();

        List<BuildingObject> m_lst_pBuildings = new List<BuildingObject>();
        List<BuildingObject> m_lst_pBuildings_ProductionStructures = new List<BuildingObject>();
        List<BuildingObject> m_lst_pBuildings_Landmarks = new List<BuildingObject>();
        /// <summary>
        /// Filled only for non-clearable buildings whose spec has a non-empty OrderBoardContext.
        /// </summary>
        Dictionary<string, List<BuildingObject>> m_dct_strOrderBoardContext_to_lst_pBuildings = new Dictionary<string, List<BuildingObject>>();
        /// <summary>
        /// One building per landmark id; registering a second building with the same
        /// LandmarkStructure makes Dictionary.Add throw.
        /// </summary>
        Dictionary<string, BuildingObject> m_dct_strLandmarkID_to_pBuilding = new Dictionary<string, BuildingObject>();
        /// <summary>
        /// Lists may stay in the dictionary empty after removals; GetBuildingsWithAnimationGraph
        /// treats an empty list as absent.
        /// </summary>
        Dictionary<string, List<BuildingObject>> m_dct_strAnimationGraphId_to_lst_pBuildings = new Dictionary<string, List<BuildingObject>>();
        List<BuildingObject> m_lst_pClearables = new List<BuildingObject>();

        List<RoadObject> m_lst_pRoads = new List<RoadObject>();
        List<RoadObject> m_lst_pRoads_CanSpawnCars = new List<RoadObject>();
        #endregion

        #region construct/destruct
        public WorldObjectOrganizer()
            : base()
        {
            s_instance = this;
        }

        static WorldObjectOrganizer() { }

        public static WorldObjectOrganizer Get
        {
            get
            {
                return s_instance;
            }
        }

        /// <summary>
        /// The ReferenceEquals check stops an older, collected instance from clearing the pointer
        /// to a newer one.
        /// </summary>
        ~WorldObjectOrganizer()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the live list, so callers see later adds and removes, and any change they make
        /// alters the organizer's own index.
        /// </summary>
        public List<WorldObject_Walkable> WalkableWorldObjects
        {
            get
            {
                return m_lst_pWalkableObjects;
            }
        }

        public HashSet<WorldObject_Walkable> WalkableObjects_CanSpawnPeds
        {
            get
            {
                return m_set_pWalkableObjects_CanSpawnPeds;
            }
        }

        public List<BuildingObject> Buildings
        {
            get
            {
                return m_lst_pBuildings;
            }
        }

        public List<BuildingObject> Buildings_ProductionStructures
        {
            get
            {
                return m_lst_pBuildings_ProductionStructures;
            }
        }

        public List<BuildingObject> Buildings_Landmarks
        {
            get
            {
                return m_lst_pBuildings_Landmarks;
            }
        }

        public List<BuildingObject> Clearables
        {
            get
            {
                return m_lst_pClearables;
            }
        }

        public List<RoadObject> Roads
        {
            get
            {
                return m_lst_pRoads;
            }
        }

        public List<RoadObject> Roads_CanSpawnCars
        {
            get
            {
                return m_lst_pRoads_CanSpawnCars;
            }
        }
        #endregion

        #region notifications for organization of world objects
        /*************************************************************************************************************************/
        public virtual void Notify_WorldObjectAdded(WorldObject pWorldObject, bool bDoNotSave, bool bFromRestore = false)
        {
            //
            //Sort the objects into different lists so that we can reference them later
            //
            WorldObject_Walkable pAsWalkable = pWorldObject as WorldObject_Walkable;

            // Everything in this branch applies only to walkables; other world objects go straight
            // to the id-based dictionaries below.
            if (pAsWalkable != null)
            {
                m_lst_pWalkableObjects.Add(pAsWalkable);

                // Border objects are kept only in the walkable list; this early return also skips
                // the ped-spawn set and all three id dictionaries, so
                // GetWorldObjectFromUniqueInstanceID cannot find them.
                if (pAsWalkable is BorderObject)
                {
                    return;
                }

                BuildingObject pAsBuilding = pAsWalkable as BuildingObject;

                if (pAsBuilding != null)
                {
                    // Clearable buildings go only into the clearables list and skip the order
                    // board, landmark, production and animation-graph indexes; removal and phase
                    // changes test IsClearable the same way to stay symmetric.
                    if (pAsBuilding.IsClearable())
                    {
                        m_lst_pClearables.Add(pAsBuilding);
                    }
                    else
                    {
                        m_lst_pBuildings.Add(pAsBuilding);

                        if (!string.IsNullOrEmpty(pAsBuilding.Spec.OrderBoardContext))
                        {
                            m_dct_strOrderBoardContext_to_lst_pBuildings.TryGetValueOrInsertAndReturnNew(pAsBuilding.Spec.OrderBoardContext).Add(pAsBuilding);
                        }

                        if (!string.IsNullOrEmpty(pAsBuilding.Spec.LandmarkStructure))
                        {
                            m_lst_pBuildings_Landmarks.Add(pAsBuilding);
                            m_dct_strLandmarkID_to_pBuilding.Add(pAsBuilding.Spec.LandmarkStructure, pAsBuilding);
                        }

                        if (!string.IsNullOrEmpty(pAsBuilding.Spec.ProductionStructure))
                        {
                            m_lst_pBuildings_ProductionStructures.Add(pAsBuilding);
                        }

                        // Registers the building under each animation graph id available for its
                        // current phase; Notify_WorldObjectChangedState moves it when the phase
                        // changes.
                        AddBuildingToAnimationGraphID(pAsBuilding, pAsBuilding.GetAvailableAnimations());

                        // Border objects are created only when the building is placed fresh, not
                        // when bFromRestore is true.
                        if (pAsBuilding.Spec.ShouldSpawnBorderObjects && !bFromRestore)
                        {
                            pAsBuilding.CreateBorderObjects();
                        }
                    }

                }
                else
                {
                    RoadObject pAsRoad = pWorldObject as RoadObject;

                    if (pAsRoad != null)
                    {
                        m_lst_pRoads.Add(pAsRoad);

                        // Road tuning is looked up by the spec's UniqueWorldObjectID_Prefix, so
                        // all roads sharing a prefix share the vehicle-spawning decision.
                        if (RoadDataManager.Get.GetRoadTuningData(pAsRoad.Spec.UniqueWorldObjectID_Prefix).CanSpawnVehicles)
                        {
                            m_lst_pRoads_CanSpawnCars.Add(pAsRoad);
                        }
                    }
                }

                // Reached for buildings (including clearables), roads and any other non-border
                // walkable; membership depends on the ped flow spec for the current art phase.
                if (pAsWalkable.PedFlowSpec.CanSpawnPed_ForPhase(pAsWalkable.GetCurrentArtPhase()))
                {
                    m_set_pWalkableObjects_CanSpawnPeds.Add(pAsWalkable);
                }
            }

            //
            //Add by UniqueInstance ID
            //
            m_dct_iUniqueInstanceID_to_pWorldObject.Add(pWorldObject.UniqueInstanceID, pWorldObject);

            //
            //Add by WorldObjectID so we can find all objects of a single type
            //
            m_dct_strWorldObjectID_to_lst_pWorldObjects
                    .TryGetValueOrInsertAndReturnNew(pWorldObject.BaseSpec.UniqueWorldObjectID)
                    .Add(pWorldObject);

            //
            //Add by WorldObjectID + ObjectIDInstance so we can find a specific instance of an object type
            //
            m_dct_strWorldObjectID_to_dct_iObjectInstance_to_pWorldObject
                    .TryGetValueOrInsertAndReturnNew(pWorldObject.BaseSpec.UniqueWorldObjectID)
                    .Add(pWorldObject.ObjectID_Instance, pWorldObject);
        }
        /*************************************************************************************************************************/
        public virtual void Notify_WorldObjectRemoved(WorldObject pWorldObject)
        {

            // Mirrors Notify_WorldObjectAdded branch for branch; List.Remove is a linear scan that
            // returns false when the item is missing.
            WorldObject_Walkable pAsWalkable = pWorldObject as WorldObject_Walkable;

            if (pAsWalkable != null)
            {
                m_lst_pWalkableObjects.Remove(pAsWalkable);
                m_set_pWalkableObjects_CanSpawnPeds.Remove(pAsWalkable);

                RoadObject pAsRoad = pAsWalkable as RoadObject;

                if (pAsRoad != null)
                {
                    m_lst_pRoads.Remove(pAsRoad);

                    // The tuning is looked up again instead of being remembered, so the same
                    // prefix must give the same CanSpawnVehicles result as when the road was
                    // added.
                    if ( RoadDataManager.Get.GetRoadTuningData(pAsRoad.Spec.UniqueWorldObjectID_Prefix).CanSpawnVehicles )
                    {
                        m_lst_pRoads_CanSpawnCars.Remove(pAsRoad);                        
                    }
                }
                else
                {
                    BuildingObject pAsBuilding = pWorldObject as BuildingObject;

                    if (pAsBuilding != null)
                    {

                        if (pAsBuilding.IsClearable())
                        {
                            m_lst_pClearables.Remove(pAsBuilding);
                        }
                        else
                        {
                            m_lst_pBuildings.Remove(pAsBuilding);

                            if (!string.IsNullOrEmpty(pAsBuilding.Spec.OrderBoardContext))
                            {
                                // Removing from a missing context list does nothing beyond
                                // creating an empty entry.
                                m_dct_strOrderBoardContext_to_lst_pBuildings.TryGetValueOrInsertAndReturnNew(pAsBuilding.Spec.OrderBoardContext).Remove(pAsBuilding);
                            }

                            if (!string.IsNullOrEmpty(pAsBuilding.Spec.LandmarkStructure))
                            {
                                m_lst_pBuildings_Landmarks.Remove(pAsBuilding);
                                m_dct_strLandmarkID_to_pBuilding.Remove(pAsBuilding.Spec.LandmarkStructure);
                            }

                            if (!string.IsNullOrEmpty(pAsBuilding.Spec.ProductionStructure))
                            {
                                m_lst_pBuildings_ProductionStructures.Remove(pAsBuilding);
                            }

                            // Uses the animations for the current phase, which matches what was
                            // registered only if every phase change went through
                            // Notify_WorldObjectChangedState.
                            RemoveBuildingFromAnimationGraphID(pAsBuilding, pAsBuilding.GetAvailableAnimations());
                        }

                    }
                }
            }

            //
            //Remove by UniqueInstance ID
            //
            m_dct_iUniqueInstanceID_to_pWorldObject.Remove(pWorldObject.UniqueInstanceID);

            //
            //Remove by WorldObjectID so we can find all objects of a single type
            //
            m_dct_strWorldObjectID_to_lst_pWorldObjects
                    .TryGetValueOrInsertAndReturnNew(pWorldObject.BaseSpec.UniqueWorldObjectID)
                    .Remove(pWorldObject);

            //
            //Remove by WorldObjectID + ObjectIDInstance so we can find a specific instance of an object type
            //
            m_dct_strWorldObjectID_to_dct_iObjectInstance_to_pWorldObject
                    .TryGetValueOrInsertAndReturnNew(pWorldObject.BaseSpec.UniqueWorldObjectID)
                    .Remove(pWorldObject.ObjectID_Instance);
        }
        /*************************************************************************************************************************/
        public virtual void Notify_WorldObjectChangedObjectID(WorldObject pWorldObject, string strPreviousObjectID, int iPreviousObjectIDInstance)
        {
            //
            //Need to handle these tracking dictionaries where the keys aren't UniqueInstanceIDs
            //
            if (m_dct_strWorldObjectID_to_lst_pWorldObjects                
                    .TryGetValueOrInsertAndReturnNew(strPreviousObjectID)
                    .Remove(pWorldObject))
            {
                // Re-added under the new id only when it was found under the old one, so objects
                // never registered (such as border objects) stay unregistered.
                m_dct_strWorldObjectID_to_lst_pWorldObjects
                    .TryGetValueOrInsertAndReturnNew(pWorldObject.BaseSpec.UniqueWorldObjectID)
                    .Add(pWorldObject);
            }

            // The old slot is keyed by the previous instance number; re-adding under the new id
            // and instance throws if another object already holds that pair.
            if (m_dct_strWorldObjectID_to_dct_iObjectInstance_to_pWorldObject
                    .TryGetValueOrInsertAndReturnNew(strPreviousObjectID)
                    .Remove(iPreviousObjectIDInstance))
            {
                m_dct_strWorldObjectID_to_dct_iObjectInstance_to_pWorldObject
                    .TryGetValueOrInsertAndReturnNew(pWorldObject.BaseSpec.UniqueWorldObjectID)
                    .Add(pWorldObject.ObjectID_Instance, pWorldObject);
            }
        }
        /*************************************************************************************************************************/
        public virtual void Notify_WorldObjectChangedState(WorldObject pWorldObject, WorldObject.Phase eOldPhase)
        {
            // Ped-spawn membership is re-evaluated for the new phase: added or removed, never left
            // as it was.
            WorldObject_Walkable pAsWalkable = pWorldObject as WorldObject_Walkable;

            if (pAsWalkable != null)
            {
                if (pAsWalkable.PedFlowSpec.CanSpawnPed_ForPhase(pAsWalkable.GetCurrentArtPhase()))
                {
                    m_set_pWalkableObjects_CanSpawnPeds.Add(pAsWalkable);
                }
                else
                {
                    m_set_pWalkableObjects_CanSpawnPeds.Remove(pAsWalkable);
                }

                // Buildings leave the animation-graph lists for the old phase's animations before
                // joining those of the new phase; an animation present in both phases ends up
                // removed and re-added at the end of its list.
                BuildingObject pAsBuilding = pAsWalkable as BuildingObject;
                if (pAsBuilding != null && !pAsBuilding.IsClearable()) {
                    //Remove from previous list
                    RemoveBuildingFromAnimationGraphID(pAsBuilding, pAsBuilding.GetAvailableAnimations(eOldPhase));
                    //Add to new list
                    AddBuildingToAnimationGraphID(pAsBuilding, pAsBuilding.GetAvailableAnimations());
                }
            }
        }
        #endregion

        #region find specific WorldObjects
        public List<WorldObject> GetWorldObjectsWithID(string strWorldObjectID)
        {
            // The returned list is the live index; an id with no objects gets an empty list stored
            // and returned.
            return m_dct_strWorldObjectID_to_lst_pWorldObjects.TryGetValueOrInsertAndReturnNew(strWorldObjectID);
        }

        /*************************************************************************************************************************/
        public WorldObject GetWorldObjectWithIDAndInstance(string strWorldObjectID, int iInstance)
        {
            // An unknown id or instance number gives the default value for WorldObject.
            return m_dct_strWorldObjectID_to_dct_iObjectInstance_to_pWorldObject
                        .TryGetValueOrInsertAndReturnNew(strWorldObjectID)
                        .TryGetValueOrReturnDefault(iInstance);
        }

        /*************************************************************************************************************************/
        public BuildingObject GetLandmarkBuilding(string strLandmarkID)
        {
            return m_dct_strLandmarkID_to_pBuilding.TryGetValueOrReturnDefault(strLandmarkID);
        }

        /*************************************************************************************************************************/
        public WorldObject_Walkable GetRandomWalkableObject_CanSpawnPed()
        {
            // Copies the whole set into a new list on every call so a random member can be picked
            // by index; returns null when no walkable can spawn peds.
            return ((m_set_pWalkableObjects_CanSpawnPeds.Count > 0) ? new List<WorldObject_Walkable>(m_set_pWalkableObjects_CanSpawnPeds).GetRandomMember() : null);
        }

        /*************************************************************************************************************************/
        public List<BuildingObject> GetBuildingsWithOrderBoardContext(string strOrderBoardContext)
        {
            // Unlike GetWorldObjectsWithID, an unknown context gives the default (null) and
            // inserts nothing.
            return m_dct_strOrderBoardContext_to_lst_pBuildings.TryGetValueOrReturnDefault(strOrderBoardContext);
        }

        /*************************************************************************************************************************/
        public WorldObject GetWorldObjectFromUniqueInstanceID(int iUniqueInstanceID)
        {
            return m_dct_iUniqueInstanceID_to_pWorldObject.TryGetValueOrReturnDefault(iUniqueInstanceID);
        }

        /*************************************************************************************************************************/
        public List<BuildingObject> GetBuildingsWithAnimationGraph(string strAnimationGraphId)
        {
            List<BuildingObject> lst_pBuildings;
            // Returns null both for an id never seen and for one whose buildings have all been
            // removed, so callers need only a null check.
            if (!m_dct_strAnimationGraphId_to_lst_pBuildings.TryGetValue(strAnimationGraphId, out lst_pBuildings))
            {
                return null;
            }

            if (lst_pBuildings.Count == 0)
            {
                return null;
            }

            return lst_pBuildings;
        }

        /*************************************************************************************************************************/
        void AddBuildingToAnimationGraphID(BuildingObject pBuildingToAdd, HashSet<string> set_strAnimationGraphIDs)
        {
            foreach (string strAnimationGraphID in set_strAnimationGraphIDs) {
                // The building is appended once per graph id in the set.
                m_dct_strAnimationGraphId_to_lst_pBuildings.TryGetValueOrInsertAndReturnNew(strAnimationGraphID).Add(pBuildingToAdd);
            }
        }

        /*************************************************************************************************************************/
        void RemoveBuildingFromAnimationGraphID(BuildingObject pBuildingToRemove, HashSet<string> set_strAnimationGraphIDs)
        {
            foreach (string strAnimationGraphID in set_strAnimationGraphIDs)
            {
                List<BuildingObject> lst_pBuildings;
                // Graph ids never registered are skipped rather than inserted.
                if (m_dct_strAnimationGraphId_to_lst_pBuildings.TryGetValue(strAnimationGraphID, out lst_pBuildings))
                {
                    lst_pBuildings.Remove(pBuildingToRemove);
                }
            }
        }
        #endregion
    }
}
