/*
 * Keeps the registry and per-tile spatial index of world objects on a grid map, and saves and
 * restores them through protobuf messages. AddWorldObjectAtLocation fills the footprint matrix,
 * the per-cell object lists, the second-pass touch cells, a depth-sorted list and several lookup
 * dictionaries. RemoveExistingWorldObjectFromWorld undoes each of these, while a move redoes only
 * the spatial part. Queries such as IsSpaceOpen and the visible or touchable lookups read the
 * shared ObjectInfo matrix, whose cells are created lazily. Initialize must run before any matrix
 * use, because it allocates the matrix from the map size. Subclasses supply depth resolution and
 * touch offsets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.Util;


namespace RALREVAN.WB
{
	public abstract class WorldObjectManager : GameComponent
	{
		/// <summary>
		/// Signature of the predicate passed to Initialize, which Update calls every frame to
		/// decide whether objects tick.
		/// </summary>
		public delegate bool		del_bool();
		/// <summary>
		/// Per-tile record, created on first write by GetObjectInfo, so a matrix cell stays null
		/// until something touches that tile.
		/// </summary>
		protected class ObjectInfo
		{
			/// <summary>
			/// Object whose footprint covers the tile. A later placement overwrites it, and removal
			/// sets it to null.
			/// </summary>
			public WorldObject			ObjectWithFootprintAtLocation;
			public List<SortableObject>	ObjectsThatOccludeLocation;
			public List<SortableObject>	ObjectsAtLocation;
			/// <summary>
			/// Objects that list this tile among their touch offsets, consulted after the footprint
			/// or occluders when picking an object.
			/// </summary>
			public List<WorldObject>	ObjectsThatHaveLocationInSecondPassTouchDetection;
		}
		/// <summary>
		/// Presizes the sortable list so that early additions do not force repeated growth.
		/// </summary>
		private const int			INITIAL_SORTABLES_CAPACITY = 2000;
		
		
		//properties
		public static WorldObjectManager	Get					{ get { return s_instance; } }
		public int							WorldObjectCount	{ get { return m_lst_pWorldObjects.Count; } }
		/// <summary>
		/// Returns the internal list itself, so callers that change it bypass the dictionaries and
		/// the matrix.
		/// </summary>
		public List<WorldObject>			AllWorldObjects		{ get { return m_lst_pWorldObjects; } }
		public bool							MustReSort			{ set { m_bMustReSort = value; } }


		/// <summary>
		/// Each construction overwrites the static instance, so Get returns the most recently
		/// constructed manager.
		/// </summary>
		public WorldObjectManager()
		{
			s_instance = this;
		}


		/// <summary>
		/// Runs when the garbage collector finalizes this object, and clears the static instance
		/// only if no newer manager has replaced it.
		/// </summary>
		~WorldObjectManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}


		public void WriteToRestoreCode_DefaultObjects( Google.Protobuf.IMessage pMessage, int iMode )
		{
			WriteWorldObjectsToSaveContext( pMessage, iMode, SaveGameContexts_WB.Get.WorldObjects_Default );
		}

		/// <summary>
		/// pMessage must be a WorldObjectManagerData_WorldObjects, or the cast yields null. Objects
		/// are written in the order they were registered under that save context, and nothing is
		/// written for a context with no list.
		/// </summary>
		protected void WriteWorldObjectsToSaveContext( Google.Protobuf.IMessage pMessage, int iMode, int iWorldObjectSaveContext )
		{
			WorldObjectManagerData_WorldObjects		pMessageContents	= pMessage as WorldObjectManagerData_WorldObjects;
			List<int>								lstObjectInstanceIDs;

			if( m_dct_iSaveContext_to_lst_iWorldObjects.TryGetValue( iWorldObjectSaveContext, out lstObjectInstanceIDs ) && lstObjectInstanceIDs != null )
			{
				for( int iObject = 0; iObject < lstObjectInstanceIDs.Count; iObject++ )
				{
					// The save-context dictionary stores instance IDs only, so each object is
					// looked up through the organizer.
					WorldObject			pWorldObject		= WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID( lstObjectInstanceIDs[iObject] );
					
					pMessageContents.Objects.Add( pWorldObject.WriteData( iMode ) );
				}
			}
		}


		/// <summary>
		/// Rebuilds objects from a saved message. Each entry is created independently, so one
		/// failing entry is logged and diverted to building storage without stopping the rest.
		/// </summary>
		public void ReadFromRestoreCode( Google.Protobuf.IMessage pMessage, int iMode )
		{
			// When the test flag is set, no saved object is recreated at all.
			if( ( PersistentDataManager.Get.Data as SaveGameData ).OptoTest_SuppressWorldObjects )
			{
				return;
			}

			WorldObjectManagerData_WorldObjects		pMessageContents	= pMessage as WorldObjectManagerData_WorldObjects;
			int										iObject;
			WorldObject								pClone;
			WorldObjectData							pCloneData;
			bool									bSaveIt;
			
			for( iObject = 0; iObject < pMessageContents.Objects.Count; iObject++ )
			{
				pCloneData	= pMessageContents.Objects[iObject];
				
				pClone			= null;
				// A fresh storage record with State -1 exists only while this entry is processed,
				// and it is the record handed to BuildingStorageManager on failure or forced
				// removal.
				TempBuildingData			= new BuildingStorageData();
				TempBuildingData.State = -1;
				bSaveIt			= false;
				try
				{
					pClone			= WorldObjectFactory.Get.CreateWorldObject( iMode, pCloneData );
					// A null result without an exception leaves bSaveIt false, so that entry is
					// dropped with no log and no storage.
					bSaveIt 		= ( pClone != null );
				}
				catch( Exception pEx )
				{
					//log the exception and move on...
					Debug.LogError( string.Format( "Error \"{0}\" with world object instance {1} and ID {2}\n{3}", pEx.Message, pCloneData.UniqueInstanceID, pCloneData.UniqueWorldObjectID, pEx.StackTrace ) );

					// The returned flag reports whether data for this entry was already queued for
					// backup, which decides the branch below.
					bool bHasAlreadyAddedDataToStore = SaveErrorHandler.Get.AddFailedWorldObjectData( pCloneData.UniqueWorldObjectID, pCloneData.Flipped, new Vector2i( pCloneData.GridX, pCloneData.GridY ) );
					
					// If no backup has already been attempted, force store into BSM. If it exists, the backup data is shuffled there later in the Load process
					if( !bHasAlreadyAddedDataToStore )
					{
						BuildingStorageManager.Get.AddAutoStoredObject( TempBuildingData );
					}					
				}

				if( bSaveIt )
				{
					// Objects whose size changed or that must be force removed go to storage
					// instead of being placed on the map.
					if( GameRestorer.Get.ShouldRemoveWorldObjectForSizeChange( pCloneData.UniqueWorldObjectID ) || GameRestorer.Get.ShouldForceRemoveWorldObject(pCloneData) )
					{
						BuildingStorageManager.Get.AddAutoStoredObject( TempBuildingData );
					}
					else
					{
						// Both flags are true: no save is requested, and depths are not resolved
						// once per object, so a full restore does not re-sort for every entry.
						AddWorldObjectAtLocation( pClone, pClone.GridLocation, pClone.Flipped, true, true );
						EventHandler.Get.Notify_WorldObjectRestored( pClone );
					}
				}

				// Cleared so that the record is reachable only during its own entry.
				TempBuildingData = null;
			}
		}

		/// <summary>
		/// Stores the update gate and allocates or clears the tile matrix, which every spatial
		/// method below needs.
		/// </summary>
		public void Initialize( del_bool del_WorldObjectUpdatingAllowed )
		{
			m_del_WorldObjectUpdatingAllowed = del_WorldObjectUpdatingAllowed;

			ResetObjectArrays();
		}
		
		
		public override void Update( float fDeltaTime )
		{
			// A null gate means objects never update.
			if( m_del_WorldObjectUpdatingAllowed != null && m_del_WorldObjectUpdatingAllowed() )
			{
				int					iObject;
				WorldObject			pObject;
				// The count is taken once, so IDs appended while iterating are not updated until
				// the next frame.
				int					iObjectCount				= m_lst_iWorldObjects_NeedsUpdate.Count;

				for( iObject = 0; iObject < iObjectCount; iObject++ )
				{
					pObject = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID( m_lst_iWorldObjects_NeedsUpdate[iObject] );
					pObject.Update( fDeltaTime );
				}
			}
		}

		/// <summary>
		/// Same test as IsSpaceOpen, inverted, including its exemption of borders and of
		/// pExemptObject.
		/// </summary>
		public bool IsSpaceOccupied( Vector2i vGridLocation, Vector2i vSize, WorldObject pExemptObject = null )
		{
			return !IsSpaceOpen( vGridLocation, vSize, pExemptObject );
		}

		/// <summary>
		/// Checks the rectangle from vGridLocation spanning vSize cells, for example (5,5) with
		/// size (2,3) covers x 5..6 and y 5..7. Any footprint other than a border or the exempt
		/// object makes it closed. A zero size checks nothing and returns true. There is no bounds
		/// check, so the rectangle must lie inside the matrix.
		/// </summary>
		public bool IsSpaceOpen( Vector2i vGridLocation, Vector2i vSize, WorldObject pExemptObject = null )
		{
			int						iX;
			int						iY;
			ObjectInfo				pObjectInfo;
			
			for( iX = vGridLocation.x; iX < vGridLocation.x + vSize.x; iX++ )
			{
				for( iY = vGridLocation.y; iY < vGridLocation.y + vSize.y; iY++ )
				{
					pObjectInfo	= m_mtxObjectInfo[iX, iY];
					if( pObjectInfo != null && pObjectInfo.ObjectWithFootprintAtLocation != null && pObjectInfo.ObjectWithFootprintAtLocation != pExemptObject )
					{
						// NOT a border, though a border has a footprint too
						if( pObjectInfo.ObjectWithFootprintAtLocation is BorderObject )
						{
						}
						else
						{
							return false;
						}
					}
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Returns null for an empty world, otherwise an entry picked by the library's random
		/// helper over the list indices.
		/// </summary>
		public WorldObject GetRandomObject()
		{
			if( m_lst_pWorldObjects.Count > 0 )
			{
				return( m_lst_pWorldObjects[ RALREVAN.Util.Math.GetRandomValueInRange( 0, m_lst_pWorldObjects.Count-1 ) ] );
			}
			return( null );
		}


		/// <summary>
		/// Bounds-checked read of the footprint owner, returning null off the map or for an
		/// untouched tile.
		/// </summary>
		public WorldObject GetWorldObjectWithFootprintAtGridLocation( Vector2i vGridLocation )
		{
			if( WorldMap.Get.IsTileOnMap( vGridLocation ) )
			{
				ObjectInfo				pObjectInfo		= m_mtxObjectInfo[vGridLocation.x, vGridLocation.y];
				
				return( pObjectInfo != null ? pObjectInfo.ObjectWithFootprintAtLocation : null );
			}
			return( null );
		}

		/// <summary>
		/// Walks the rectangle through the bounds-checked getter, so off-map cells are skipped. The
		/// list is not deduplicated, so a 2x2 object fully inside the area appears four times, and
		/// borders are included.
		/// </summary>
		public List<WorldObject> GetWorldObjectsWithinSize( Vector2i vGridLocation, Vector2i vSize )
		{
			List<WorldObject>		lstObjects			= new List<WorldObject>();
			int						iXLim				= vGridLocation.x + vSize.x;
			int						iYLim				= vGridLocation.y + vSize.y;
			WorldObject				pWorldObjectFromLoc;

			for( int iX = vGridLocation.x; iX < iXLim; iX++ )
			{
				for( int iY = vGridLocation.y; iY < iYLim; iY++ )
				{
					pWorldObjectFromLoc = GetWorldObjectWithFootprintAtGridLocation( new Vector2i( iX, iY ) );
					if( pWorldObjectFromLoc != null )
					{
						lstObjects.Add( pWorldObjectFromLoc );
					}
				}
			}

			return lstObjects;
		}

		/// <summary>
		/// Picks the object drawn at a tile in three tiers: the occluder with the lowest x+y, then
		/// the lowest second-pass touch object, then the footprint owner. If a tier's candidate
		/// fails the interactable check, the next tier is tried; other objects in the same list are
		/// not.
		/// </summary>
		public WorldObject GetWorldObjectVisibleAtGridLocation( Vector2i vGridLocation, bool bObjectMustBeInteractable = false )
		{
			WorldObject				pWorldObject;

			if( !WorldMap.Get.IsTileOnMap( vGridLocation ) )
			{
				return null;
			}

			ObjectInfo				pObjectInfo			= m_mtxObjectInfo[vGridLocation.x, vGridLocation.y];

			// The lowest sortable is cast to WorldObject, so a sortable that is not a WorldObject
			// counts as no result for this tier.
			pWorldObject = GetLowestObjectInList( vGridLocation, pObjectInfo?.ObjectsThatOccludeLocation ) as WorldObject;
			if( pWorldObject != null )
			{
				if( !bObjectMustBeInteractable || pWorldObject.IsInteractableByClicking() )
				{
					return pWorldObject;
				}
			}

			pWorldObject = GetLowestObjectInList( vGridLocation, pObjectInfo?.ObjectsThatHaveLocationInSecondPassTouchDetection );
			if( pWorldObject != null )
			{
				if( !bObjectMustBeInteractable || pWorldObject.IsInteractableByClicking() )
				{
					return pWorldObject;
				}
			}

			pWorldObject = pObjectInfo?.ObjectWithFootprintAtLocation;
			if( pWorldObject != null )
			{
				if( !bObjectMustBeInteractable || pWorldObject.IsInteractableByClicking() )
				{
					return pWorldObject;
				}
			}

			return null;
		}
		
		/// <summary>
		/// Unlike the visible lookup, the footprint owner wins first and occluders are never
		/// considered. The second-pass touch list is only used when the footprint owner is missing
		/// or not interactable.
		/// </summary>
		public WorldObject GetWorldObjectTouchableAtGridLocation( Vector2i vGridLocation, bool bObjectMustBeInteractable = false )
		{
			WorldObject				pWorldObject;

			if( !WorldMap.Get.IsTileOnMap( vGridLocation ) )
			{
				return null;
			}

			ObjectInfo				pObjectInfo			= m_mtxObjectInfo[vGridLocation.x, vGridLocation.y];

			pWorldObject = pObjectInfo?.ObjectWithFootprintAtLocation;
			if( pWorldObject != null )
			{
				if( !bObjectMustBeInteractable || pWorldObject.IsInteractableByClicking() )
				{
					return pWorldObject;
				}
			}

			pWorldObject = GetLowestObjectInList( vGridLocation, pObjectInfo?.ObjectsThatHaveLocationInSecondPassTouchDetection );
			if( pWorldObject != null )
			{
				if( !bObjectMustBeInteractable || pWorldObject.IsInteractableByClicking() )
				{
					return pWorldObject;
				}
			}

			return null;
		}

		/// <summary>
		/// Has no on-map check, so vGridLocation must index inside the matrix. Second-pass touch
		/// cells are ignored here.
		/// </summary>
		public WorldObject GetWorldObjectOccludingGridLocation( Vector2i vGridLocation )
		{
			ObjectInfo				pObjectInfo			= m_mtxObjectInfo[vGridLocation.x, vGridLocation.y];
			WorldObject				pWorldObject;

			pWorldObject = GetLowestObjectInList( vGridLocation, pObjectInfo?.ObjectsThatOccludeLocation ) as WorldObject;
			if( pWorldObject != null )
			{
				return( pWorldObject );
			}

			pWorldObject = pObjectInfo?.ObjectWithFootprintAtLocation;
			if( pWorldObject != null )
			{
				return( pWorldObject );
			}

			return null;
		}

		/// <summary>
		/// The set removes duplicates, so a 2x2 object covering four of the nine cells is returned
		/// once.
		/// </summary>
		public HashSet<WorldObject> GetSetOfWorldObjectsAtOrAdjacentToGridLocation( Vector2i vGridLocation )
		{
			int						iX;
			int						iY;
			ObjectInfo				pObjectInfo;
			WorldObject				pWorldObject;
			HashSet<WorldObject>	setObjects			= new HashSet<WorldObject>();

			// Covers the 3x3 block around the location; tiles outside the matrix are skipped.
			for( iX = vGridLocation.x - 1; iX <= vGridLocation.x + 1; iX++ )
			{
				for( iY = vGridLocation.y - 1; iY <= vGridLocation.y + 1; iY++ )
				{
					if( iX < 0 || iY < 0 || iX >= m_mtxObjectInfo.GetLength( 0 ) || iY >= m_mtxObjectInfo.GetLength( 1 ) )
					{
						continue;
					}
					pObjectInfo		= m_mtxObjectInfo[iX, iY];
					pWorldObject	= pObjectInfo?.ObjectWithFootprintAtLocation;
					if( pWorldObject != null )
					{
						setObjects.Add( pWorldObject );
					}
				}
			}

			return setObjects;
		}
		
		/// <summary>
		/// Places and registers an object. Its location and flip are set first, because every later
		/// step derives cells from them. Borders stop after the footprint, so they never enter the
		/// lists, dictionaries or save contexts.
		/// </summary>
		public void AddWorldObjectAtLocation( WorldObject pWorldObject, Vector2i vLocation, bool bFlipped, bool bDoNotSave = false, bool bFromRestore = false )
		{
			pWorldObject.SetGridLocationAndFlipStatus( vLocation, bFlipped );
			
			AddWorldObjectToBaseLocationMatrix( pWorldObject );

			if( pWorldObject is BorderObject )
			{
				return;
			}
			
			// Depths are resolved right away only for a normal placement that will be saved.
			// Restores and unsaved additions skip it.
			AddObjectToGridData( pWorldObject, !bDoNotSave && !bFromRestore );

			WorldObjectOrganizer.Get.Notify_WorldObjectAdded( pWorldObject, bDoNotSave, bFromRestore );
			if( pWorldObject.BaseSpec.NeedsUpdate )
			{
				// Only specs flagged NeedsUpdate are ticked by Update.
				m_lst_iWorldObjects_NeedsUpdate.Add( pWorldObject.UniqueInstanceID );
			}

			foreach( string strSpecialStructureCode in pWorldObject.BaseSpec.SpecialStructureCodes )
			{
				m_dct_strSpecialStructureCode_to_lst_pWorldObject.TryGetValueOrInsertAndReturnNew( strSpecialStructureCode ).Add( pWorldObject );
			}

			m_dct_strUniqueWorldObjectID_to_lst_pWorldObject.TryGetValueOrInsertAndReturnNew( pWorldObject.BaseSpec.UniqueWorldObjectID ).Add( pWorldObject );

			m_lst_pWorldObjects.Add( pWorldObject );
			// Registers the instance ID under its save context, which is what
			// WriteWorldObjectsToSaveContext later iterates.
			m_dct_iSaveContext_to_lst_iWorldObjects.TryGetValueOrInsertAndReturnNew( pWorldObject.BaseSpec.WorldObjectSaveContext ).Add( pWorldObject.UniqueInstanceID );
			if( !bDoNotSave )
			{
				GameSaver.Get.RequestSave( pWorldObject.BaseSpec.WorldObjectSaveContext );
			}
		}
		

		/// <summary>
		/// Undoes AddWorldObjectAtLocation. The removal event fires first, while the object is
		/// still fully registered. The dictionary indexers below throw if a key is absent, so the
		/// object must have been added through AddWorldObjectAtLocation.
		/// </summary>
		public void RemoveExistingWorldObjectFromWorld( WorldObject pWorldObject, bool bSaveChange = true )
		{
			EventHandler.Get.Notify_WorldObjectRemoved( pWorldObject );

			RemoveWorldObjectFromBaseLocationMatrix( pWorldObject );

			// Borders were only written to the footprint matrix, so there is nothing else to undo
			// for them.
			if( pWorldObject is BorderObject )
			{
				return;
			}
			
			WorldObjectOrganizer.Get.Notify_WorldObjectRemoved( pWorldObject );

			// Must run before location or phase change, because touch cells are recomputed from
			// the current state rather than stored.
			RemoveObjectFromLocationInfo( pWorldObject, pWorldObject.GetCurrentArtPhase() );

			bool bSuccess;
			bSuccess = m_lst_pWorldObjects.Remove( pWorldObject );
			m_dct_strUniqueWorldObjectID_to_lst_pWorldObject[pWorldObject.BaseSpec.UniqueWorldObjectID].Remove( pWorldObject );
			m_dct_iSaveContext_to_lst_iWorldObjects[pWorldObject.BaseSpec.WorldObjectSaveContext].Remove( pWorldObject.UniqueInstanceID );
			if( pWorldObject.BaseSpec.NeedsUpdate )
			{
				m_lst_iWorldObjects_NeedsUpdate.Remove( pWorldObject.UniqueInstanceID );
			}

			foreach( string strSpecialStructureCode in pWorldObject.BaseSpec.SpecialStructureCodes )
			{
				m_dct_strSpecialStructureCode_to_lst_pWorldObject[strSpecialStructureCode].Remove( pWorldObject );
			}

			if( bSaveChange )
			{
				GameSaver.Get.RequestSave( pWorldObject.BaseSpec.WorldObjectSaveContext );
			}
		}
		
		
		/// <summary>
		/// Moves only the spatial data. Lists and dictionaries keep the object because its identity
		/// and spec are unchanged. The old cells are cleared before the location changes, since
		/// both removal steps compute cells from the object's current GridLocation.
		/// </summary>
		public void MoveExistingWorldObjectToNewLocation( WorldObject pWorldObject, Vector2i vNewLocation, bool bFlipped )
		{
			WorldObject_Walkable	pWalkableObject;
			
			pWalkableObject		= pWorldObject as WorldObject_Walkable;
			if( pWalkableObject != null )
			{
				// Crossings attached to a walkable object are destroyed before it leaves its
				// cells.
				pWalkableObject.DestroyConnectedCrossings( false );
			}
			
			RemoveObjectFromLocationInfo( pWorldObject, pWorldObject.GetCurrentArtPhase() );

			RemoveWorldObjectFromBaseLocationMatrix( pWorldObject );
			
			pWorldObject.SetGridLocationAndFlipStatus( vNewLocation, bFlipped );
			
			AddWorldObjectToBaseLocationMatrix( pWorldObject );
			// Uses the default depth refresh, so depths are resolved after every move.
			AddObjectToGridData( pWorldObject );

			GameSaver.Get.RequestSave( pWorldObject.BaseSpec.WorldObjectSaveContext );
		}

		/// <summary>
		/// Unregisters first and then destroys, which also requests a save for the object's
		/// context.
		/// </summary>
		public void DestroyWorldObject( WorldObject pWorldObject )
		{
			RemoveExistingWorldObjectFromWorld( pWorldObject );

			pWorldObject.Destroy();
		}


		/// <summary>
		/// Tears down every object and resets the grid and the static instance counters, so a later
		/// session starts from an empty state.
		/// </summary>
		public void Shutdown()
		{
			StopAllTrackedCoroutines();
			
			// Each DestroyWorldObject removes the object from m_lst_pWorldObjects, so reading
			// index 0 repeatedly empties the list.
			while( m_lst_pWorldObjects.Count > 0 )
			{
				DestroyWorldObject( m_lst_pWorldObjects[0] );
			}

			ResetObjectArrays();

			WorldObject.s_dct_strObjectID_to_iNextInstanceID.Clear();
		}

		/// <summary>
		/// Default has no touch offsets, so no tile gains second-pass touch entries unless a
		/// subclass overrides this.
		/// </summary>
		public virtual Vector2i[] GetTouchDetectionListForObject( WorldObjectSpec pObjectSpec, WorldObjectArtSpec pArtSpec, WorldObject.Phase ePhase )
		{
			return null;
		}

		// Returns a map of distance to objects near a location
		public SortedList<float, List<WorldObject>> GetWorldObjectsNearGridLocation( Vector2 vGridLocation, float? fMaxRadius = null )
		{
			// Keys are the Vector2.Distance values and stay in ascending order. Objects at exactly
			// equal distance share one list.
			SortedList<float, List<WorldObject>>		dctObjectsBySquaredDist		= new SortedList<float, List<WorldObject>>();
			int											iWorldObjectCount			= m_lst_pWorldObjects.Count;

			for( int iWorldObject = 0; iWorldObject < iWorldObjectCount; iWorldObject++ )
			{
				WorldObject			pWorldObject				= m_lst_pWorldObjects[iWorldObject];
				// Measured to the object's GridLocation cell, for example a point (0,0) and an
				// object at (3,4) give 5.
				float 				fDistance					= Vector2.Distance( vGridLocation, pWorldObject.GridLocation.ToV2() );

				// The radius is inclusive: a distance equal to fMaxRadius is kept.
				if( fMaxRadius != null && fDistance > fMaxRadius.Value )
				{
					continue;
				}

				List<WorldObject>	lstObjectsAtThisDistance;
				
				if( !dctObjectsBySquaredDist.TryGetValue( fDistance, out lstObjectsAtThisDistance ) )
				{
					lstObjectsAtThisDistance = new List<WorldObject>();
					dctObjectsBySquaredDist.Add( fDistance, lstObjectsAtThisDistance );
				}
				lstObjectsAtThisDistance.Add( pWorldObject );
			}

			return dctObjectsBySquaredDist;
		}

		/// <summary>
		/// Removes and destroys any border whose footprint lies in the rectangle. The cells are not
		/// bounds-checked, so the area must be on the map.
		/// </summary>
		public void ClearBordersUnderObject( Vector2i vGridLocation, Vector2i vSize )
		{
			for( int iX = vGridLocation.x; iX < vGridLocation.x + vSize.x; iX++ )
			{
				for( int iY = vGridLocation.y; iY < vGridLocation.y + vSize.y; iY++ )
				{
					ObjectInfo			pObjectInfo		= m_mtxObjectInfo[iX, iY];
					WorldObject			pWorldObject	= pObjectInfo?.ObjectWithFootprintAtLocation;

					if( pWorldObject is BorderObject )
					{
						RemoveExistingWorldObjectFromWorld( pWorldObject );
						pWorldObject.Destroy();
					}
				}
			}
		}




		/// <summary>
		/// Moves the object from the list under its previous ID to the list under the ID its
		/// BaseSpec now reports, then informs the organizer. An emptied old list stays in the
		/// dictionary.
		/// </summary>
		public void Notify_WorldObjectUpdatedUniqueWorldObjectID( string strPreviousUniqueObjectID, int iPreviousObjectIDInstance, WorldObject pWorldObject )
		{
			List<WorldObject>		lstWorldObjectsOfType;
			int						iIndexOfObject;

			if( m_dct_strUniqueWorldObjectID_to_lst_pWorldObject.TryGetValue( strPreviousUniqueObjectID, out lstWorldObjectsOfType ) )
			{
				iIndexOfObject		= lstWorldObjectsOfType.IndexOf( pWorldObject );
				if( iIndexOfObject >= 0 )
				{
					lstWorldObjectsOfType.RemoveAt( iIndexOfObject );
				}
			}

			m_dct_strUniqueWorldObjectID_to_lst_pWorldObject.TryGetValueOrInsertAndReturnNew( pWorldObject.BaseSpec.UniqueWorldObjectID ).Add( pWorldObject );

			WorldObjectOrganizer.Get.Notify_WorldObjectChangedObjectID( pWorldObject, strPreviousUniqueObjectID, iPreviousObjectIDInstance );
		}

		/// <summary>
		/// An unknown code yields a status built from a null list.
		/// </summary>
		public SpecialStructureStatus GetSpecialStructureStatus( string strSpecialStructureCode )
		{
			List<WorldObject>	lstObjects;

			if( m_dct_strSpecialStructureCode_to_lst_pWorldObject.TryGetValue( strSpecialStructureCode, out lstObjects ) )
			{
				return new SpecialStructureStatus( lstObjects );
			}

			return new SpecialStructureStatus( null );
		}

		public List<WorldObject> GetSpecialStructureObjects( string strSpecialStructureCode )
		{
			// An unknown code yields whatever TryGetValueOrReturnDefault gives for a missing key.
			return m_dct_strSpecialStructureCode_to_lst_pWorldObject.TryGetValueOrReturnDefault( strSpecialStructureCode );
		}

		public int GetCountOfSpecificWorldObject( string strUniqueWorldObjectID )
		{
			// Treats a missing ID or a null list as zero objects.
			return m_dct_strUniqueWorldObjectID_to_lst_pWorldObject.TryGetValueOrReturnDefault( strUniqueWorldObjectID )?.Count ?? 0;
		}

		virtual public void AddSortableObject( SortableObject pSortableObject )
		{
			m_lst_pSortedObjects.Add( pSortableObject );
		}
		
		virtual public void RemoveSortableObject( SortableObject pSortableObject )
		{
			m_lst_pSortedObjects.Remove( pSortableObject );
		}
		
		/// <summary>
		/// List.Sort is not stable, so sortables with equal MacroSortingDepth may change relative
		/// order.
		/// </summary>
		public void QuickSortSortablesByDepth()
		{
			m_lst_pSortedObjects.Sort( CompareSortablesByDepth );
		}
		
		private int CompareSortablesByDepth( SortableObject pFirst, SortableObject pSecond )
		{
			return( pFirst.MacroSortingDepth.CompareTo( pSecond.MacroSortingDepth ) );
		}

		public abstract int GetDepthForPersonAtGridLocation( Vector2i vGridLocation );
		public abstract void ResolveAllObjectDepths();

		
		/// <summary>
		/// Allocates the matrix only once. Later calls set every cell to null but keep the first
		/// dimensions.
		/// </summary>
		private void ResetObjectArrays()
		{
			int						iSizeX		= WorldMap.Get.SizeX;
			int						iSizeY		= WorldMap.Get.SizeY;

			if( m_mtxObjectInfo == null )
			{
				m_mtxObjectInfo = new ObjectInfo[iSizeX, iSizeY];
			}
			else
			{
				Array.Clear( m_mtxObjectInfo, 0, m_mtxObjectInfo.Length );
			}
		}
		
		
		/// <summary>
		/// Writes the object into the footprint cell of each tile it covers. Flipping swaps the art
		/// width and height, for example size (3,2) flipped spans 2 columns and 3 rows.
		/// </summary>
		private void AddWorldObjectToBaseLocationMatrix( WorldObject pWorldObject )
		{
			int						iDX;
			int						iHeight;
			int						iX;
			int						iY;
			ObjectInfo				pXYInfo;
			WorldObject				pOccupyingObject;

			iHeight				= pWorldObject.Flipped ? pWorldObject.GetArtSpec().Size.x : pWorldObject.GetArtSpec().Size.y;
			iDX					= pWorldObject.Flipped ? pWorldObject.GetArtSpec().Size.y : pWorldObject.GetArtSpec().Size.x;
			
			for( iX = pWorldObject.GridLocation.x; iX < pWorldObject.GridLocation.x + iDX; ++iX )
			{
				for( iY = pWorldObject.GridLocation.y; iY < pWorldObject.GridLocation.y + iHeight; ++iY )
				{
					try
					{
						pXYInfo				= GetObjectInfo( iX, iY );
						pOccupyingObject	= pXYInfo.ObjectWithFootprintAtLocation;
						if( pOccupyingObject is BorderObject )
						{
							// A border under the new footprint is destroyed and then overwritten
							// in the cell.
							pOccupyingObject.Destroy();
						}
						pXYInfo.ObjectWithFootprintAtLocation = pWorldObject;
					}
					catch
					{
					}
				}
			}
		}
		
		
		
		/// <summary>
		/// Clears every covered footprint cell regardless of which object now holds it. There is no
		/// exception handling, so each covered cell must be inside the matrix and already created.
		/// </summary>
		private void RemoveWorldObjectFromBaseLocationMatrix( WorldObject pWorldObject )
		{
			int						iDX;
			int						iHeight;
			int						iX;
			int						iY;
			ObjectInfo				pXYInfo;

			iHeight				= pWorldObject.Flipped ? pWorldObject.GetArtSpec().Size.x : pWorldObject.GetArtSpec().Size.y;
			iDX					= pWorldObject.Flipped ? pWorldObject.GetArtSpec().Size.y : pWorldObject.GetArtSpec().Size.x;
			
			for( iX = pWorldObject.GridLocation.x; iX < pWorldObject.GridLocation.x + iDX; ++iX )
			{
				for( iY = pWorldObject.GridLocation.y; iY < pWorldObject.GridLocation.y + iHeight; ++iY )
				{
					pXYInfo				= m_mtxObjectInfo[iX, iY];
					
					pXYInfo.ObjectWithFootprintAtLocation = null;
				}
			}
		}


		/// <summary>
		/// Chooses the entry with the smallest GridLocation x+y, for example (2,2) with 4 beats
		/// (3,4) with 7. Ties keep the earlier entry, and a null or empty list gives null.
		/// </summary>
		T GetLowestObjectInList<T>( Vector2i vGridLocation, List<T> lst_pWorldObjects ) where T : class, SortableObject
		{
			int						iLowestDepth		= int.MaxValue;
			T						pBest				= null;

			if( lst_pWorldObjects != null )
			{
				for( int iObject = 0; iObject < lst_pWorldObjects.Count; iObject++ )
				{
					T					pObject				= lst_pWorldObjects[iObject];
					int					iDepth				= pObject.GridLocation.x + pObject.GridLocation.y;
					if( iDepth < iLowestDepth )
					{
						iLowestDepth = iDepth;
						pBest = pObject;
					}
				}
			}

			return pBest;
		}

		
		/// <summary>
		/// Registers touch offsets and footprint cells for an object and adds it to the sortable
		/// list. A flipped object swaps each offset's components, so (1,0) becomes (0,1).
		/// </summary>
		private void AddObjectToGridData( WorldObject pWorldObject, bool bRefreshDepths = true )
		{
			WorldObject.Phase		ePhase				= pWorldObject.GetCurrentArtPhase();
			Vector2i[]				touchDetectionList	= GetTouchDetectionListForObject( pWorldObject.BaseSpec, pWorldObject.GetArtSpec(), ePhase );
			
			if( touchDetectionList != null )
			{
				foreach( Vector2i vTouchOffset in touchDetectionList )
				{
					int					iX				= pWorldObject.GridLocation.x + ( pWorldObject.Flipped ? vTouchOffset.y : vTouchOffset.x );
					int					iY				= pWorldObject.GridLocation.y + ( pWorldObject.Flipped ? vTouchOffset.x : vTouchOffset.y );
					// Only the upper bounds are checked before the cell is created.
					if( iX < WorldMap.Get.SizeX && iY < WorldMap.Get.SizeY )
					{
						ObjectInfo			pObjectInfo		= GetObjectInfo( iX, iY );
						if( pObjectInfo.ObjectsThatHaveLocationInSecondPassTouchDetection == null )
						{
							pObjectInfo.ObjectsThatHaveLocationInSecondPassTouchDetection = new List<WorldObject>();
						}
						pObjectInfo.ObjectsThatHaveLocationInSecondPassTouchDetection.Add( pWorldObject );
					}
				}
			}
			
			HashSet<SortableObject>	setOccludingObjects		= new HashSet<SortableObject>();

			Vector2i				vFootPrintSize			= pWorldObject.GetCurrentSize();
			// Footprint size comes from GetCurrentSize, not from the art spec used by the
			// footprint matrix.
			for( int iX = pWorldObject.GridLocation.x; iX < pWorldObject.GridLocation.x + vFootPrintSize.x; iX++ )
			{
				for( int iY = pWorldObject.GridLocation.y; iY < pWorldObject.GridLocation.y + vFootPrintSize.y; iY++ )
				{
					ObjectInfo			pObjectInfo		= m_mtxObjectInfo[iX, iY];
					
					if( pObjectInfo != null && pObjectInfo.ObjectsAtLocation != null )
					{
						for( int iObject = 0; iObject < pObjectInfo.ObjectsAtLocation.Count; iObject++ )
						{
							SortableObject		pExistingWorldObject		= pObjectInfo.ObjectsAtLocation[iObject];

							setOccludingObjects.Add( pExistingWorldObject );
						}
					}
				}
			}

			for( int iX = pWorldObject.GridLocation.x; iX < pWorldObject.GridLocation.x + vFootPrintSize.x; iX++ )
			{
				for( int iY = pWorldObject.GridLocation.y; iY < pWorldObject.GridLocation.y + vFootPrintSize.y; iY++ )
				{
					// Cells are created on demand, so every covered tile ends up with a list
					// holding this object.
					ObjectInfo			pObjectInfo		= GetObjectInfo( iX, iY );
					
					if( pObjectInfo.ObjectsAtLocation == null )
					{
						pObjectInfo.ObjectsAtLocation = new List<SortableObject>();
					}

					pObjectInfo.ObjectsAtLocation.Add( pWorldObject );
				}
			}
			
			AddSortableObject( pWorldObject );
			
			if( bRefreshDepths )
			{
				// Resolving depths runs across all objects, which is why restores skip it per
				// object.
				ResolveAllObjectDepths();
			}
		}
		
		
		/// <summary>
		/// Adds the sortable to the ObjectsAtLocation list of each covered tile, without touch
		/// offsets, without the sortable list and without a depth refresh.
		/// </summary>
		private void AddObjectToLocationInfo( SortableObject pWorldObject, bool bFlipped )
		{
			HashSet<SortableObject>	setOccludingObjects		= new HashSet<SortableObject>();

			Vector2i				vFootPrintSize			= pWorldObject.GetCurrentSize();
			for( int iX = pWorldObject.GridLocation.x; iX < pWorldObject.GridLocation.x + vFootPrintSize.x; iX++ )
			{
				for( int iY = pWorldObject.GridLocation.y; iY < pWorldObject.GridLocation.y + vFootPrintSize.y; iY++ )
				{
					ObjectInfo			pObjectInfo		= m_mtxObjectInfo[iX, iY];
					
					if( pObjectInfo != null && pObjectInfo.ObjectsAtLocation != null )
					{
						for( int iObject = 0; iObject < pObjectInfo.ObjectsAtLocation.Count; iObject++ )
						{
							SortableObject		pExistingWorldObject		= pObjectInfo.ObjectsAtLocation[iObject];

							setOccludingObjects.Add( pExistingWorldObject );
						}
					}
				}
			}

			for( int iX = pWorldObject.GridLocation.x; iX < pWorldObject.GridLocation.x + vFootPrintSize.x; iX++ )
			{
				for( int iY = pWorldObject.GridLocation.y; iY < pWorldObject.GridLocation.y + vFootPrintSize.y; iY++ )
				{
					ObjectInfo			pObjectInfo		= GetObjectInfo( iX, iY );
					
					if( pObjectInfo.ObjectsAtLocation == null )
					{
						pObjectInfo.ObjectsAtLocation = new List<SortableObject>();
					}

					pObjectInfo.ObjectsAtLocation.Add( pWorldObject );
				}
			}
		}


		/// <summary>
		/// Undoes AddObjectToGridData. The touch offsets are recomputed from ePhase and the current
		/// location and flip, so these must match those in effect when the object was added, or
		/// stale entries remain.
		/// </summary>
		private void RemoveObjectFromLocationInfo( WorldObject pWorldObject, WorldObject.Phase ePhase )
		{
			WorldObject.Phase		eCurrentPhase		= ePhase;
			Vector2i[]				touchDetectionList	= GetTouchDetectionListForObject(
																pWorldObject.BaseSpec,
																pWorldObject.GetArtSpec(),
																eCurrentPhase
															);
			if( touchDetectionList != null )
			{
				foreach( Vector2i vTouchOffset in touchDetectionList )
				{
					int					iX				= pWorldObject.GridLocation.x + ( pWorldObject.Flipped ? vTouchOffset.y : vTouchOffset.x );
					int					iY				= pWorldObject.GridLocation.y + ( pWorldObject.Flipped ? vTouchOffset.x : vTouchOffset.y );
					if( iX < WorldMap.Get.SizeX && iY < WorldMap.Get.SizeY )
					{
						ObjectInfo			pObjectInfo		= m_mtxObjectInfo[iX, iY];
						if( pObjectInfo != null && pObjectInfo.ObjectsThatHaveLocationInSecondPassTouchDetection != null )
						{
							pObjectInfo.ObjectsThatHaveLocationInSecondPassTouchDetection.Remove( pWorldObject );
						}
					}
				}
			}
			
			Vector2i				vFootPrintSize			= pWorldObject.GetCurrentSize();
			for( int iX = pWorldObject.GridLocation.x; iX < pWorldObject.GridLocation.x + vFootPrintSize.x; iX++ )
			{
				for( int iY = pWorldObject.GridLocation.y; iY < pWorldObject.GridLocation.y + vFootPrintSize.y; iY++ )
				{
					ObjectInfo			pObjectInfo		= m_mtxObjectInfo[iX, iY];
					
					if( pObjectInfo != null && pObjectInfo.ObjectsAtLocation != null )
					{
						pObjectInfo.ObjectsAtLocation.Remove( pWorldObject );
					}
				}
			}
			
			RemoveSortableObject( pWorldObject );
		}


		/// <summary>
		/// Lazily creates and stores the record for a tile, so callers can write fields without
		/// null checks.
		/// </summary>
		private ObjectInfo GetObjectInfo( int x, int y )
		{
			ObjectInfo				pObjectInfo			= m_mtxObjectInfo[x, y];

			if( pObjectInfo == null )
			{
				pObjectInfo = new ObjectInfo();
				m_mtxObjectInfo[x, y] = pObjectInfo;
			}

			return pObjectInfo;
		}




		/// <summary>
		/// Indexed [x, y] over the whole map. Cells stay null until written.
		/// </summary>
		protected ObjectInfo[,]									m_mtxObjectInfo;
		protected bool											m_bMustReSort						= true;
		/// <summary>
		/// Ordered by CompareSortablesByDepth only when QuickSortSortablesByDepth runs. Additions
		/// are appended unsorted.
		/// </summary>
		protected List<SortableObject>							m_lst_pSortedObjects				= new List<SortableObject>( INITIAL_SORTABLES_CAPACITY );

		private List<WorldObject>								m_lst_pWorldObjects					= new List<WorldObject>();
		/// <summary>
		/// Holds instance IDs rather than objects, so Update looks each one up through the
		/// organizer every frame.
		/// </summary>
		private List<int>										m_lst_iWorldObjects_NeedsUpdate		= new List<int>();
		/// <summary>
		/// Maps each save context to the instance IDs written to it, in registration order.
		/// </summary>
		private Dictionary<int, List<int>>						m_dct_iSaveContext_to_lst_iWorldObjects				= new Dictionary<int, List<int>>( ValueComparers.s_IntCompare );
		private Dictionary<string, List<WorldObject>>			m_dct_strSpecialStructureCode_to_lst_pWorldObject 	= new Dictionary<string, List<WorldObject>>();
		private Dictionary<string, List<WorldObject>>			m_dct_strUniqueWorldObjectID_to_lst_pWorldObject		= new Dictionary<string, List<WorldObject>>();

		private del_bool										m_del_WorldObjectUpdatingAllowed;
		

		private static WorldObjectManager		s_instance;

		/// <summary>
		/// Non-null only while ReadFromRestoreCode processes one entry.
		/// </summary>
		public BuildingStorageData TempBuildingData;



		protected float									fTimer;
	}

}
