/*
 * Builds world objects from parsed map data. InitializeForNewGame is a coroutine that walks every
 * tile three times, creating structures, then surfaces, then fixed surfaces from WorldMap, and
 * finally gives each road its visuals and crosswalks. UpgradeWorldMap runs the same passes
 * synchronously over WorldMapUpgrade data, storing or destroying objects the new layout covers.
 * Each pass keeps a bit grid of claimed tiles, so a multi-tile object or surface is created once,
 * at its first tile in scan order. Subclasses can activate new buildings and choose which removed
 * objects are stored.
 */
using RALREVAN;
using System.Collections;


namespace RALREVAN.WB
{
	public class WorldMapInitializer : GameComponent
	{
		#region Private Types

		/// <summary>
		/// Flat x-major bit grid: index x * SizeY + y, so with SizeY 10 cell (2,3) is bit 23.
		/// Because the struct holds a BitArray reference, copies passed to the Handle methods mark
		/// the caller's bits.
		/// </summary>
		private struct MultiBitArray
		{
			System.Collections.BitArray m_pArray;
			int m_iSizeY;

			public MultiBitArray (int iSizeX, int iSizeY)
			{
				m_pArray = new System.Collections.BitArray (iSizeX * iSizeY);
				m_iSizeY = iSizeY;
			}

			public bool this[int x, int y]
			{
				get	{ return m_pArray[x * m_iSizeY + y]; }
				set	{ m_pArray[x * m_iSizeY + y] = value; }
			}

			public void Reset ()
			{
				m_pArray.SetAll (false);
			}
		}

		#endregion
		#region Construction

		public WorldMapInitializer()
		{
			s_instance = this;
		}

		#endregion

		#region Public Methods and Accessors

		public static WorldMapInitializer Get { get { return	s_instance; } }

		~WorldMapInitializer()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public IEnumerator InitializeForNewGame ()
		{
			YieldTimer pYieldTimer = YieldTimer.NewYieldTimerForLoading ();

			// create structures

			int iSizeX = WorldMap.Get.SizeX;
			int iSizeY = WorldMap.Get.SizeY;

			MultiBitArray aryOccupiedPoints = new MultiBitArray (iSizeX, iSizeY);

			// Road visuals are held back while roads are placed and connected, then built once per
			// road after all passes.
			RoadView.SuppressVisuals = true;

			// The scan goes column by column from (0,0), so a 2x2 name filling (4,4) to (5,5) is
			// created at (4,4) and its other three cells are skipped.
			for (int iLocX = 0; iLocX < iSizeX; ++iLocX)
			{
				for (int iLocY = 0; iLocY < iSizeY; ++iLocY)
				{
					Vector2i vLoc = new Vector2i (iLocX, iLocY);
					// Reads WorldMap's structure and surface names, so this must finish before
					// Cleanup_PostWorldLoad nulls them.
					string strStructure = WorldMap.Get.GetStructure (vLoc);
                    WorldMapFlag eFlags = WorldMap.Get.GetFlagsForCell (vLoc.x, vLoc.y);

					HandleStructureCreation (aryOccupiedPoints, iLocX, iLocY, vLoc, strStructure, eFlags, false);
				}

				// Yields at most once per column, when the loading timer reports it is time to
				// yield.
				if ( pYieldTimer.IsTimeToYield () )
					yield return CoroutineCaches.NextFrame;
			}

			// create surfaces

			aryOccupiedPoints.Reset ();

			// Occupancy is cleared before each pass because structures and surfaces claim tiles
			// independently.
			for (int iLocX = 0; iLocX < iSizeX; ++iLocX)
			{
				for (int iLocY = 0; iLocY < iSizeY; ++iLocY)
				{
					Vector2i vLoc = new Vector2i (iLocX, iLocY);
					string strSurface = WorldMap.Get.GetSurface (vLoc);

					HandleSurfaceCreation (aryOccupiedPoints, iLocX, iLocY, vLoc, strSurface, false);
				}

				if ( pYieldTimer.IsTimeToYield () )
					yield return CoroutineCaches.NextFrame;
			}

			// create Fixed Surfaces

			aryOccupiedPoints.Reset ();

			for (int iLocX = 0; iLocX < iSizeX; ++iLocX)
			{
				for (int iLocY = 0; iLocY < iSizeY; ++iLocY)
				{
					Vector2i vLoc = new Vector2i (iLocX, iLocY);
					string strFixedSurface = WorldMap.Get.GetFixedSurface (vLoc);

					HandleSurfaceCreation (aryOccupiedPoints, iLocX, iLocY, vLoc, strFixedSurface, true);
				}

				if ( pYieldTimer.IsTimeToYield () )
					yield return CoroutineCaches.NextFrame;
			}

			// create crosswalks

			foreach (RoadObject pRoad in WorldObjectOrganizer.Get.Roads)
			{
				(pRoad.BaseView as RoadView).CreateVisuals ();

				pRoad.UpdateCrosswalks ();
			}

			RoadView.SuppressVisuals = false;
		}

		/// <summary>
		/// Unlike InitializeForNewGame, this runs in one call and neither suppresses road visuals
		/// nor rebuilds crosswalks.
		/// </summary>
		public void UpgradeWorldMap (int iVersion)
		{
			WorldMapUpgrade.Get.SetCurrentUpgradeData (iVersion);

			int iSizeX = WorldMapUpgrade.Get.GetSizeX();
			int iSizeY = WorldMapUpgrade.Get.GetSizeY();

			MultiBitArray aryOccupiedPoints = new MultiBitArray (iSizeX, iSizeY);

			for (int iLocX = 0; iLocX < iSizeX; ++iLocX)
			{
				for (int iLocY = 0; iLocY < iSizeY; ++iLocY)
				{
					Vector2i vLoc = new Vector2i (iLocX, iLocY);
					string strStructure = WorldMapUpgrade.Get.GetStructure (vLoc);
					WorldMapFlag eFlags = WorldMapUpgrade.Get.GetFlagsForCell (vLoc.x, vLoc.y);
					bool bCellHadAdditionalData = WorldMapUpgrade.Get.DoesCellHaveData (vLoc);

					// A cell that now has no structure but has data in the upgrade source loses
					// whatever object covers it.
					if( string.IsNullOrEmpty(strStructure) )
					{
						if( bCellHadAdditionalData == true )
						{
							HandleStoreOrDestroyStructure (vLoc);
						}
					}

					HandleStructureCreation (aryOccupiedPoints, iLocX, iLocY, vLoc, strStructure, eFlags, true);
				}
			}

			// surface

			aryOccupiedPoints.Reset ();

			for (int iLocX = 0; iLocX < iSizeX; ++iLocX)
			{
				for (int iLocY = 0; iLocY < iSizeY; ++iLocY)
				{
					Vector2i vLoc = new Vector2i (iLocX, iLocY);
					string strSurface = WorldMapUpgrade.Get.GetSurface (vLoc);

					HandleSurfaceCreation (aryOccupiedPoints, iLocX, iLocY, vLoc, strSurface, false);
				}
			}

			// fixed surface

			aryOccupiedPoints.Reset ();

			for (int iLocX = 0; iLocX < iSizeX; ++iLocX)
			{
				for (int iLocY = 0; iLocY < iSizeY; ++iLocY)
				{
					Vector2i vLoc = new Vector2i (iLocX, iLocY);
					string strFixedSurface = WorldMapUpgrade.Get.GetFixedSurface (vLoc);

					HandleSurfaceCreation( aryOccupiedPoints, iLocX, iLocY, vLoc, strFixedSurface, true);
				}
			}
		}

		// replacable methods:

		protected virtual void HandleActivation (BuildingObject pBuildingObject)
		{
		}
            
		/// <summary>
		/// The base class never stores. An override should return true only for BuildingObject
		/// instances, since HandleStoreOrDestroyStructure calls CreateStorageData on the
		/// BuildingObject cast.
		/// </summary>
		protected virtual bool ShouldStoreRemovedWorldObject (WorldObject pWorldObject)
		{
			return false;
		}
                
		#endregion

		static WorldMapInitializer s_instance;

		private void HandleStructureCreation (MultiBitArray aryStructures_OccupiedPoints, int iLocX, int iLocY, Vector2i vLoc, string strStructure, WorldMapFlag eFlags, bool bUpgrade)
		{
			// create structure at tile

			if ( string.IsNullOrEmpty (strStructure) == false )
			{
				bool bOccupied = aryStructures_OccupiedPoints[iLocX, iLocY];

                // A road prefix resolves to its road spec's object ID; any other name is used as
                // the ID directly.
                RoadSpec pRoadSpec = WorldObjectSpecManager.Get.GetRoadSpec_NONE_ForRoadPrefix (strStructure);
                string strUniqueWorldObjectID = (pRoadSpec == null) ? strStructure : pRoadSpec.UniqueWorldObjectID;

				// Road cells neither check nor mark occupancy; each is passed to RoadManager by
				// location.
				if ( eFlags.HasFlags (WorldMapFlag.ConnectedRoad) )
				{
					//
					// Road hack: initialize while graph doesn't exist.
					// This is because format of dump doesn't allow roads to be specified to connectivity options.

                    RoadManager.Get.UpdateSpecFromMapConnection (new Vector2i (iLocX, iLocY));
				}
				else // is not road
				{
					// Skipping claimed cells stops a multi-tile object from being created again at
					// its other cells.
					if ( !bOccupied )
					{
						//
						// World objects handled here

						bool bFlipped = eFlags.HasFlags (WorldMapFlag.FlippedStructure);

						WorldObjectSpec pWorldObjectSpec = WorldObjectSpecManager.Get.GetWorldObjectSpec (strUniqueWorldObjectID);
						WorldObject pWorldObject = WorldObjectFactory.Get.CreateWorldObject (pWorldObjectSpec);

						Vector2i vAlignedGridLoc = vLoc;

						Vector2i vSize = pWorldObject.GetArtSpec ().Size;

						WorldGridMath.SnapToGrid (ref vAlignedGridLoc, pWorldObject.GetArtSpec ().SnapSize);
						RALREVAN.Util.Math.SwapComponents (ref vSize, bFlipped);

						// mark occupied locations

						for (int i = 0; i < vSize.x; ++i)
						{
							for (int j = 0; j < vSize.y; ++j)
							{
								Vector2i vNewLoc = new Vector2i (iLocX + i, iLocY + j);
								aryStructures_OccupiedPoints[vNewLoc.x, vNewLoc.y] = true;

								// On upgrade, old objects are removed from each footprint cell
								// before the new object is added below.
								if (bUpgrade)
								{
									HandleStoreOrDestroyStructure (vNewLoc);
								}
							}
						}

						// add with situation handling

						WorldObjectManager.Get.AddWorldObjectAtLocation (pWorldObject, vLoc, bFlipped, true, bUpgrade);

						BuildingObject pBuildingObject = pWorldObject as BuildingObject;
						if (pBuildingObject != null)
						{
                            // Buildings are placed first, then passed to HandleActivation, which
                            // does nothing in this class.
                            pBuildingObject.PlaceForNewGame();
							// activate buildings

							HandleActivation (pBuildingObject);
						}
					}
				}
			}

		}

		private void HandleSurfaceCreation (MultiBitArray aryOccupiedPoints, int iLocX, int iLocY, Vector2i vLoc, string strSurface, bool bFixed)
		{
			// surface

			if ( string.IsNullOrEmpty (strSurface) == false )
			{
				bool bOccupied = aryOccupiedPoints[iLocX, iLocY];

				if ( !bOccupied )
				{
					// Each surface claims a block of the tuned snap size starting at its cell,
					// replacing any surface already in that block.
					Vector2i vSize = new Vector2i (JSONData.Get.Tuning_WB.WorldEditor.SurfaceSnapX, JSONData.Get.Tuning_WB.WorldEditor.SurfaceSnapY);

					Vector2i vGridLocation = vLoc;
					WorldGridMath.SnapToGrid (ref vGridLocation, vSize);

					// mark occupied locations

					for (int i = 0; i < vSize.x; ++i)
					{
						for (int j = 0; j < vSize.y; ++j)
						{
							Vector2i vNewLoc = new Vector2i (iLocX + i, iLocY + j);
							aryOccupiedPoints[vNewLoc.x, vNewLoc.y] = true;

							if( WorldSurfaceManager.Get.GetSurfaceAtGridLocation( vNewLoc ) != null )
							{
								WorldSurfaceManager.Get.DestroySurfaceAtLocation(vNewLoc);
							}
						}
					}

					WorldSurfaceManager.Get.CreateSurfaceAtLocation (vLoc, strSurface, bFixed, strSurface != "none", false);
				}
			}
		}

		private void HandleStoreOrDestroyStructure(Vector2i vLocation)
		{
			WorldObject pToRemove = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation( vLocation );
			if( pToRemove != null )
			{
				// Stored objects become storage data before removal, and the others are destroyed
				// outright. A cell with no object is left alone.
				if( ShouldStoreRemovedWorldObject(pToRemove) )
				{
					// store it

					BuildingObject pBuildingObject = pToRemove as BuildingObject;
					BuildingStorageData pBuildingStorageData = pBuildingObject.CreateStorageData();
					BuildingStorageManager.Get.AddAutoStoredObject( pBuildingStorageData );

					// delete it without affecting road connectivity

					WorldObjectManager.Get.DestroyWorldObject(pBuildingObject);

					// let the event handler know

					EventHandler.Get.Notify_BuildingObjectStored( pBuildingStorageData );
				}
				else
				{
					// just destroy it

					WorldObjectManager.Get.DestroyWorldObject( pToRemove );
				}
			}
		}
	}
}
