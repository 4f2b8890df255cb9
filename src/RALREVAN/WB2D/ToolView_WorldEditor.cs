/*
 * Holds three world editor visuals. A context menu forwards its confirm and cancel buttons to
 * Tool_WorldEditor. A road ghost builder keeps a list of road views plus an ordered path of
 * PathData entries, and each entry points at one of those views. A surface ghost builder keeps
 * parallel lists of locations and surfaces. Both builders treat the last added element as the
 * head, give it the head tint on every Update while the rest get the main tint, and undo only the
 * head with DestroyCurrentHead. Because the road path can return to an earlier view, undoing a
 * road restores that view's previous connections instead of deleting it.
 */
using System.Collections.Generic;
using UnityEngine;

using RALREVAN.TK2D;
using RALREVAN.WB;

namespace RALREVAN.WB2D
{
	public class ToolContextMenu_WorldEditor : Menu_Base
	{
		public ToolContextMenu_WorldEditor(Tool_WorldEditor pTool)
		{
			m_pTool								= pTool;
			
			Create("World Editor Tool Menu", SpriteDepths.Get.Menu_ToolContextMenu_WorldEditor_MinDepth);
			
			// Buttons are parented under this object, so one move of it in UpdateButtonLocations
			// carries the whole menu.
			m_pRootObject						= PositionParent;

			CreateButton(JSONData.Get.Menus_WB.Context_WorldEditor.ButtonConfig_Confirm, out m_pButton_Confirm, out m_pSprite_Confirm, OnClick_Confirm);
			m_pButton_Confirm.RegisterAnimation("Default", m_pSprite_Confirm.transform, false, false);
			
			CreateButton(JSONData.Get.Menus_WB.Context_WorldEditor.ButtonConfig_Cancel, out m_pButton_Cancel, out m_pSprite_Cancel, OnClick_Cancel);
			m_pButton_Cancel.RegisterAnimation("Default", m_pSprite_Cancel.transform, false, false);
		}

		public void UpdateButtonLocations(Vector2 vGridLocation)
		{
			// Converts the grid location to a screen position and adds the root offset from the
			// menu JSON.
			m_pRootObject.transform.SetPositionXY(WorldView.Get.GetScreenPositionFromGridLocation(vGridLocation) + JSONData.Get.Menus_WB.Context_WorldEditor.Pos_Root.V2);
		}

		public override void Destroy()
		{
			// Decals and buttons are destroyed before the root they are parented under, and the
			// base menu is destroyed last.
			MTLTK2D.SafeDestroy(ref m_pSprite_Confirm);
			MTLTK2D.SafeDestroy(ref m_pSprite_Cancel);

			MTLTK2D.SafeDestroy(ref m_pButton_Confirm);
			MTLTK2D.SafeDestroy(ref m_pButton_Cancel);
			
			MTLTK2D.SafeDestroy(ref m_pRootObject);
			
			base.Destroy();
		}
		
		//
		// Private
		//
		
		private void OnClick_Confirm(tk2dUIItem pItem)
		{
			m_pTool.ConfirmPlacement();
		}
		
		private void OnClick_Cancel(tk2dUIItem pItem)
		{
			m_pTool.CancelPlacement();
		}
		
		private void CreateButton(JSON_AssetMap_TK2D.JSON_ButtonConfig pButtonConfig, out Button pButton, out tk2dSprite pSprite_Decal, System.Action<tk2dUIItem> action_OnClick)
		{
			// Each button is parented to the menu root and placed at its configured position, and
			// its decal is parented to the button with its own offset.
			pButton		= TK2DFactory.Get.CreateButton(null, pButtonConfig.Asset_Normal, pButtonConfig.Asset_Pressed, null, null, 16f, null, null, null, null,
														action_OnClick,
														m_pRootObject.transform, false);
			pButton.SetPositionXY(pButtonConfig.Pos.V2);

			pSprite_Decal	= TK2DFactory.Get.CreateSprite(null, pButtonConfig.Asset_Decal, -1, pButton.transform);
			pSprite_Decal.SetPositionXY(pButtonConfig.Offset_Decal.V2);
		}
		
		private GameObject			m_pRootObject;

		private Button				m_pButton_Confirm;
		private Button				m_pButton_Cancel;

		private tk2dSprite			m_pSprite_Confirm;
		private tk2dSprite			m_pSprite_Cancel;

		private Tool_WorldEditor	m_pTool;
	}

	#region ToolView_WorldEditor_PlaceRoad
	// This class handles the visuals of a group of worldobject paths that are being manually placed via the editor. It can contain multiple
	// fully-formed sets of paths, but only the head set is actively being built (although the other sets can change due to splines being semi-global).
	
	public class ToolView_WorldEditor_PlaceRoad : IDestroyable
	{
		/// <summary>
		/// One step of the road path. iViewIndex points into the road view list, and the same index
		/// can appear in more than one step when the path returns to a view. pInitialSpec is the
		/// spec the view had when this step became the head. pUpdatedSpec is the spec after the
		/// next step connected to it, and it is the one restored when that next step is undone.
		/// </summary>
		public class PathData
		{
			public PathData(int iViewIndex, RoadSpec pInitialSpec)
			{
				this.iViewIndex		= iViewIndex;
				this.pInitialSpec	= pInitialSpec;
			}
			
			public int			iViewIndex;
			public RoadSpec		pInitialSpec;
			public RoadSpec		pUpdatedSpec;
		}

		public ToolView_WorldEditor_PlaceRoad(RoadSpec pRoadSpec)
		{
			m_pRoadSpec			= pRoadSpec;

			JSON_Tuning_WB.Tuning_ObjectPlacement	pPlacementData	= JSONData.Get.Tuning_WB.ObjectPlacement;

			// The main tint is used on every road in the group; the head tint differs only in its
			// can-place colour and marks the road currently being extended.
			m_pMainTinter		= new ContextualTinter(	pPlacementData.Color_CanPlace.ToColor(), 
														pPlacementData.Color_UniqueAvailable.ToColor(), 
														pPlacementData.Color_CannotPlace.ToColor(),
														pPlacementData.GlowCycleTime);
			m_pHeadTinter		= new ContextualTinter(	pPlacementData.Color_HeadRoad.ToColor(), 
														pPlacementData.Color_UniqueAvailable.ToColor(), 
														pPlacementData.Color_CannotPlace.ToColor(),
														pPlacementData.GlowCycleTime);
		}
		
		public List<RoadView_2D>	RoadViews	{ get { return m_lst_pRoadViews; } }
		public List<PathData>		ViewPath	{ get { return m_lst_iViewPath; } }
		/// <summary>
		/// Resolves the last path step to its view; it needs at least one step in the path.
		/// </summary>
		public RoadView_2D			HeadView	{ get { return m_lst_pRoadViews[m_lst_iViewPath[m_lst_iViewPath.Count - 1].iViewIndex]; } set { m_lst_pRoadViews[m_lst_iViewPath[m_lst_iViewPath.Count - 1].iViewIndex] = value; } }
		
		protected RoadSpec				RoadSpec		{ get { return m_pRoadSpec; } }

		//
		// Public
		//
		
		public bool AddViewAtLocation(Vector2i vGridLocation)
		{
			// Starts from the tool's road spec, and may switch to the spec of a road already lying
			// under the cell.
			RoadSpec	pNewSpec				= m_pRoadSpec;
			
			RoadObject	pRoadObject_AtLocation	= null;
			Vector2i	vLocation				= vGridLocation;
			
			// When ghost roads should show links to existing roads and the cell is occupied by a
			// road, the ghost takes that road's suffix. It keeps the new prefix unless the
			// existing road's tuning says it is not editable, in which case the existing prefix
			// wins.
			if(JSONData.Get.Tuning_WB.GhostRoadsShowConnectionsToExistingRoads == true &&
					WorldObjectManager.Get.IsSpaceOccupied(vGridLocation, m_pRoadSpec.DefaultArtSpec.Size))
			{
				RoadSize	newRoadSize		= RoadManager.Get.GetRoadSizeFromWorldObjectSpec(m_pRoadSpec);
				pRoadObject_AtLocation		= WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(vGridLocation) as RoadObject;

				if(pRoadObject_AtLocation != null)
				{
					string		strUniquePrefix	= m_pRoadSpec.UniqueWorldObjectID_Prefix;
					
					if(RoadDataManager.Get.GetRoadTuningData(pRoadObject_AtLocation.Spec.UniqueWorldObjectID_Prefix).Editable == false)
						strUniquePrefix = pRoadObject_AtLocation.Spec.UniqueWorldObjectID_Prefix;
					
					RoadSize	existingRoadSize	= RoadManager.Get.GetRoadSizeFromWorldObjectSpec(pRoadObject_AtLocation.Spec);
					
					// Equal sizes adopt the existing road's variant. A small new road over a
					// different-sized road adopts that road's variant and also snaps to its
					// origin, so the larger road keeps its place. A larger new road keeps the
					// tool's spec.
					if(newRoadSize == existingRoadSize)
						pNewSpec	= WorldObjectSpecManager.Get.GetRoadSpec_ForPrefixAndSuffix(strUniquePrefix, pRoadObject_AtLocation.Spec.UniqueWorldObjectID_Suffix);
					else if(newRoadSize == RoadSize.Small)	// Preserve the old size at all times
					{
						pNewSpec	= WorldObjectSpecManager.Get.GetRoadSpec_ForPrefixAndSuffix(strUniquePrefix, pRoadObject_AtLocation.Spec.UniqueWorldObjectID_Suffix);
						
						// Adjust vLocation to be the same as the old road location:
						vLocation	= pRoadObject_AtLocation.GridLocation;
					}
				}
			}
			
			// The first road turns the tinters on; later roads link to the current head.
			if(m_lst_pRoadViews.Count == 0)
			{
				m_pMainTinter.Notify_BeingPlaced(true);
				m_pHeadTinter.Notify_BeingPlaced(true);
			}
			else
			{
				// Two roads that are both marked not editable are never linked, and nothing is
				// added.
				if(RoadDataManager.Get.GetRoadTuningData(HeadView.Spec.UniqueWorldObjectID_Prefix).Editable == false && RoadDataManager.Get.GetRoadTuningData(pNewSpec.UniqueWorldObjectID_Prefix).Editable == false)
					return(false);

				// Fix the head view's associations:
				RoadView_2D	pPrevHeadView		= HeadView;
				RoadSpec	pPrevHeadSpec		= pPrevHeadView.Spec;
				
				// Both specs are updated by ref from the offset between the new and old head
				// origins. Example: head at (4,4), new road at (5,4) gives an offset of (1,0).
				RoadManager.Get.AddConnection(ref pNewSpec, ref pPrevHeadSpec, vLocation - pPrevHeadView.GridLocation);

				// A changed spec needs a new view, so the old head is rebuilt at its location and
				// stored back into its slot through HeadView before the path grows.
				RecreateView(ref pPrevHeadView, pPrevHeadSpec);

				pPrevHeadView.Color	= m_pMainTinter.CurrentColor;
				
				HeadView			= pPrevHeadView;
				
				// Saved so that undoing the new road can bring the old head back to this linked
				// spec's predecessor state.
				m_lst_iViewPath[m_lst_iViewPath.Count - 1].pUpdatedSpec	= pPrevHeadSpec;
			}

			// The new road becomes the head: it goes at the end of the view list and gets a path
			// step pointing at it.
			RoadView_2D		pNewView							= new RoadView_2D(pNewSpec);
			pNewView.GetParentObject().transform.SetGlobalDepth(SpriteDepths.Get.InGame_WorldObjectAlwaysVisible);

			pNewView.Color										= m_pHeadTinter.CurrentColor;
			pNewView.SetViewPositionFromGridLocationAndFlipStatus(vLocation, false);

			m_lst_pRoadViews.Add(pNewView);
			m_lst_iViewPath.Add(new PathData(m_lst_pRoadViews.Count - 1, pNewView.Spec));
			
			return(true);
		}
		
		/// <summary>
		/// Closes a loop by linking the head to a road view that already exists instead of adding
		/// one. That view gets a new path step and becomes the head again, so its index now appears
		/// in the path more than once.
		/// </summary>
		public void UpdateExistingRoadView(int iRoadViewIndex, Vector2i vGridLocation)
		{
			// Fix the head view's associations:
			RoadView_2D	pHeadView				= HeadView;
			RoadView_2D	pView					= m_lst_pRoadViews[iRoadViewIndex];
			
			RoadSpec	pNewSpec				= pView.Spec;
			RoadSpec	pPrevHeadSpec			= pHeadView.Spec;
			
			Vector2i	vHeadLocation			= pHeadView.GridLocation;
			
			// Same as AddViewAtLocation: the offset is the target view's origin minus the head's
			// origin, and both specs are changed by ref.
			RoadManager.Get.AddConnection(ref pNewSpec, ref pPrevHeadSpec, pView.GridLocation - vHeadLocation);

			RecreateView(ref pHeadView, pPrevHeadSpec);

			pHeadView.Color	= m_pMainTinter.CurrentColor;
			HeadView		= pHeadView;

			m_lst_iViewPath[m_lst_iViewPath.Count - 1].pUpdatedSpec	= pPrevHeadSpec;

			RecreateView(ref pView, pNewSpec);

			pView.Color															= m_pHeadTinter.CurrentColor;
			m_lst_pRoadViews[iRoadViewIndex]									= pView;

			// The step records the linked spec as its initial spec, which is what
			// DestroyCurrentHead restores if a later step is undone.
			m_lst_iViewPath.Add(new PathData(iRoadViewIndex, pNewSpec));
		}
		
		public void DestroyCurrentHead()
		{
			// If the head's view appears in more than one path step, only the latest step is
			// dropped, and the view returns to the pUpdatedSpec of its previous step for that
			// index.
			if(m_lst_iViewPath.FindAll(pEntry => pEntry.iViewIndex == m_lst_iViewPath[m_lst_iViewPath.Count - 1].iViewIndex).Count > 1)
			{
				PathData	headPath	= m_lst_iViewPath[m_lst_iViewPath.Count - 1];

				m_lst_iViewPath.RemoveAt(m_lst_iViewPath.Count - 1);
				
				RoadSpec	pSpec		= m_lst_iViewPath.FindLast(pEntry => pEntry.iViewIndex == headPath.iViewIndex).pUpdatedSpec;

				RoadView_2D	pView		= m_lst_pRoadViews[headPath.iViewIndex];

				RecreateView(ref pView, pSpec);

				pView.Color												= m_pMainTinter.CurrentColor;
				m_lst_pRoadViews[headPath.iViewIndex]					= pView;
			}
			else
			{
				// Otherwise the head view is destroyed and the last view and last step are
				// removed.
				RoadView_2D	pHeadView	= HeadView;
				RALREVANEngine.SafeDestroy(ref pHeadView);
				
				m_lst_pRoadViews.RemoveAt(m_lst_pRoadViews.Count - 1);
				m_lst_iViewPath.RemoveAt(m_lst_iViewPath.Count - 1);
			}
			
			// The new head drops its link to the undone road by returning to its pInitialSpec. The
			// path must still hold a step after the removal, because the new head is read from it.
			RoadView_2D		pNewHeadView	= HeadView;
			PathData		pathData		= m_lst_iViewPath[m_lst_iViewPath.Count - 1];

			RecreateView(ref pNewHeadView, pathData.pInitialSpec);

			pNewHeadView.Color				= m_pHeadTinter.CurrentColor;
			HeadView						= pNewHeadView;
		}

		public void Update(float fDeltaTime)
		{
			m_pMainTinter.Update(fDeltaTime);
			m_pHeadTinter.Update(fDeltaTime);
			
			// Every road gets the main colour first and the head's is then overwritten, so this
			// order is what makes the head stand out.
			for(int i = 0; i < m_lst_pRoadViews.Count; ++i)
				m_lst_pRoadViews[i].Color	= m_pMainTinter.CurrentColor;
			
			HeadView.Color					= m_pHeadTinter.CurrentColor;
		}
		
		#region IDestroyable
		
		public void Destroy()
		{
			// Destroys and clears only the road views.
			RALREVANEngine.SafeDestroyAndClear(m_lst_pRoadViews);
		}
		
		#endregion
		
		public bool IsGridLocationInHeadView(Vector2i vGridLocation)
		{
			return(IsGridLocationInView(vGridLocation, HeadView));
		}

		/// <summary>
		/// Tests each cell of the area against each view and stops at the first hit. Example: a
		/// (2,2) area at (3,3) checks (3,3), (3,4), (4,3) and (4,4). A zero or negative size
		/// returns false.
		/// </summary>
		public bool IsAreaOverRoadViews(Vector2i vGridLocation, Vector2i vSize)
		{
			foreach(RoadView_2D pView in m_lst_pRoadViews)
				for(int x = vGridLocation.x; x < vGridLocation.x + vSize.x; ++x)
					for(int y = vGridLocation.y; y < vGridLocation.y + vSize.y; ++y)
						if(IsGridLocationInView(new Vector2i(x, y), pView) == true)
							return(true);
			
			return(false);
		}
		
		//
		// Private
		//
		
		private void RecreateView(ref RoadView_2D pView, RoadSpec pSpec)
		{
			// The location is read before the old view is destroyed so the new view appears at the
			// same cell. It is always unflipped, and its colour is left for the caller to set.
			Vector2i	vLocation		= pView.GridLocation;
			RALREVANEngine.SafeDestroy(ref pView);

			pView						= new RoadView_2D(pSpec);
			pView.GetParentObject().transform.SetGlobalDepth(SpriteDepths.Get.InGame_WorldObjectAlwaysVisible);
			pView.SetViewPositionFromGridLocationAndFlipStatus(vLocation, false);
		}

		private static bool IsGridLocationInView(Vector2i vGridLocation, RoadView_2D pView)
		{
			Vector2i	vDistance	= vGridLocation - pView.GridLocation;

			// Half-open test against the default art size. Example: a view at (2,2) with size
			// (2,2) contains (3,3), but not (4,2), because x distance 2 is not less than 2.
			return(vDistance.x >= 0 && vDistance.x < pView.Spec.DefaultArtSpec.Size.x && vDistance.y >= 0 && vDistance.y < pView.Spec.DefaultArtSpec.Size.y);
		}

		private RoadSpec				m_pRoadSpec;
		private List<RoadView_2D>		m_lst_pRoadViews	= new List<RoadView_2D>();
		
		private List<PathData>			m_lst_iViewPath		= new List<PathData>();
		
		private ContextualTinter		m_pMainTinter;
		private ContextualTinter		m_pHeadTinter;
	}
	#endregion

	#region ToolView_WorldEditor_PlaceSurface
	// This class handles the visuals of a group of worldobjects that are being manually placed via the editor. It can contain multiple
	// (locations for) fully-formed sets, but only the head set is actively being built.
	
	public class ToolView_WorldEditor_PlaceSurface : IDestroyable
	{
		/// <summary>
		/// Unlike roads, the tinters are switched on at construction, since surfaces are never
		/// linked to each other.
		/// </summary>
		public ToolView_WorldEditor_PlaceSurface(int iSurfaceType)
		{
			m_iSurfaceType			= iSurfaceType;

			JSON_Tuning_WB.Tuning_ObjectPlacement	pPlacementData	= JSONData.Get.Tuning_WB.ObjectPlacement;
			
			m_pMainTinter			= new ContextualTinter(	pPlacementData.Color_CanPlace.ToColor(), 
															pPlacementData.Color_UniqueAvailable.ToColor(), 
															pPlacementData.Color_CannotPlace.ToColor(),
															pPlacementData.GlowCycleTime);
			m_pHeadTinter			= new ContextualTinter(	pPlacementData.Color_HeadRoad.ToColor(), 
															pPlacementData.Color_UniqueAvailable.ToColor(), 
															pPlacementData.Color_CannotPlace.ToColor(),
															pPlacementData.GlowCycleTime);

			m_pMainTinter.Notify_BeingPlaced(true);
			m_pHeadTinter.Notify_BeingPlaced(true);
		}

		public void AddViewAtLocation(Vector2i vGridLocation)
		{
			// Locations and surfaces are appended together, so the same index refers to the same
			// step in both lists.
			m_lst_vLocations.Add(vGridLocation);
			
			WorldSurfaceSpec	pSurfaceSpec		= WorldSurfaceSpecManager.Get.GetSurfaceSpec(m_iSurfaceType);
			
			// The surface spec is fetched from the manager for every added view, using the type
			// given at construction.
			WorldSurface		pWorldSurface		= new WorldSurface(vGridLocation, pSurfaceSpec, true, false);
			
			m_lst_pSurfaces.Add(pWorldSurface);
		}
		
		public List<Vector2i> GetLocations()
		{
			// Returns the live list, so callers see later additions and undos.
			return m_lst_vLocations;
		}
		
		public void DestroyCurrentHead()
		{
			// Removes the last location and the last surface together to keep the two lists
			// aligned; the builder must not be empty.
			m_lst_vLocations.RemoveAt(m_lst_vLocations.Count - 1);

			m_lst_pSurfaces[m_lst_pSurfaces.Count - 1].Destroy();
			m_lst_pSurfaces.RemoveAt(m_lst_pSurfaces.Count - 1);
		}
		
		public void Update(float fDeltaTime)
		{
			m_pMainTinter.Update(fDeltaTime);
			m_pHeadTinter.Update(fDeltaTime);
			
			int		iCount	= m_lst_pSurfaces.Count;
			
			for(int i = 0; i < iCount; ++i)
			{
				// Only the most recently added surface gets the head tint.
				if(i == iCount - 1)
					m_lst_pSurfaces[i].SetColor(m_pHeadTinter.CurrentColor);
				else
					m_lst_pSurfaces[i].SetColor(m_pMainTinter.CurrentColor);
			}
		}
		
		#region IDestroyable
		
		public void Destroy()
		{
			// Destroys and clears only the surfaces; the location list stays as it was.
			RALREVANEngine.SafeDestroyAndClear(m_lst_pSurfaces);
		}
		
		#endregion
		
		public bool IsGridLocationInHeadView(Vector2i vGridLocation)
		{
			// The head's hit area is one surface snap cell from the tuning data, measured from the
			// head location. Example: with a snap of (4,4) and the head at (8,8), cells (8,8)
			// through (11,11) count as inside.
			Vector2i	vSnapSize	= new Vector2i(JSONData.Get.Tuning_WB.WorldEditor.SurfaceSnapX, JSONData.Get.Tuning_WB.WorldEditor.SurfaceSnapY);
			Vector2i	vDistance	= vGridLocation - GetHeadLocation();
			
			return(vDistance.x >= 0 && vDistance.x < vSnapSize.x && vDistance.y >= 0 && vDistance.y < vSnapSize.y);
		}
		
		public Vector2i GetHeadLocation()
		{
			// Needs at least one location.
			return m_lst_vLocations[m_lst_vLocations.Count - 1];
		}
		
		public Vector2i? GetPreHeadLocation()
		{
			// Returns the location before the head, or null when fewer than two locations exist.
			if(m_lst_vLocations.Count >= 2)
				return new Vector2i?(m_lst_vLocations[m_lst_vLocations.Count - 2]);
			
			return(null);
		}

		private int						m_iSurfaceType;
		
		private List<Vector2i>			m_lst_vLocations	= new List<Vector2i>();
		private List<WorldSurface>		m_lst_pSurfaces		= new List<WorldSurface>();
		
		private ContextualTinter		m_pMainTinter;
		private ContextualTinter		m_pHeadTinter;
	}
	#endregion
}
