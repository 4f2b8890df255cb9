/*
 * A player building on the world grid, kept as a state machine over BuildingState: Constructing,
 * WaitingForConstructionCompletion, Idle, Upgrading, Restoring and WaitingForRestoreCompletion. A
 * new building starts its build timer from its spec. A saved one is rebuilt either from a protobuf
 * BuildingObjectData (ReadDerivedData) or from a BuildingStorageData, and only then is the view
 * created. UpdateImpl polls TimeManager moments to end timed phases, while CulledUpdate and touch
 * input create, collect and destroy the bubbles shown over the building. Levels are gained through
 * orders: CalculateUpgradeCostAndReward produces a cost and reward, and StartUpgrade spends the
 * order as sub-level progress, levelling up through UpdateForUpgrade once progress reaches 1.0.
 * The building also owns the border objects on the ring of tiles around its footprint, the decal
 * choices that enable or disable pedestrian-flow points, and a looping idle sound.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using RALREVAN.WB2D;
using UnityEngine;
using Google.Protobuf;

#endregion

namespace RALREVAN.WB
{
	/// <summary>
	/// Most state-changing methods here call GameSaver.RequestSave with the spec's save context, so
	/// a maintainer adding a new transition should do the same to keep the saved state in step.
	/// </summary>
	public class BuildingObject : WorldObject_Walkable
	{
		#region Member Variables

		/// <summary>
		/// Both instance IDs use -1 for "no structure". HasProductionStructure, Destroy and the
		/// relocation handlers test for -1, and WriteDerivedData leaves the optional field unset so
		/// that ReadDerivedData restores -1.
		/// </summary>
		private int m_iUniqueProductionStructureInstanceID	= -1;
		private int m_iUniqueInteractiveDecorationInstanceID= -1;

		/// <summary>
		/// Gameplay level. It is 0 while constructing, 1 after FinishConstruction or
		/// PlaceForNewGame, 2 after a landmark restore, and UpdateForUpgrade adds one to it.
		/// </summary>
		private int	m_iLevel;
		/// <summary>
		/// Number of orders fulfilled within the current level. StartUpgrade increments it and
		/// UpdateForUpgrade resets it to 0.
		/// </summary>
		private int	m_iSubLevelSteps;
		/// <summary>
		/// Fraction of the way to the next level, kept in 0..1 by Mathf.Clamp01 in StartUpgrade.
		/// Loading code caps a saved value of 1.0 or more at 0.95, so a loaded building never sits
		/// exactly at full progress.
		/// </summary>
		private float m_fSubLevelProgress;
		private BuildingState m_eState;
		/// <summary>
		/// Moment at which the current timed phase (construction, restore or upgrade) ends.
		/// UpdateImpl compares it against now.
		/// </summary>
		private int	m_iMoment_PhaseComplete;

		/// <summary>
		/// Null when the spec has no resource generation time. Callers such as
		/// GetGeneratedResources and GetMaxGeneratedResources use it without a null check.
		/// </summary>
		private BuildingResourceGenerator m_pResourceGenerator;

		/// <summary>
		/// Cost and reward of the current upgrade order, or null when there is no order.
		/// ClearUpgradeCostAndReward nulls both, and CalculateUpgradeCostAndReward fills both.
		/// </summary>
		private	ResourceCollection m_pUpgradeCost;
		private	ResourceCollection m_pUpgradeReward;

		/// <summary>
		/// Count of orders generated so far. CalculateUpgradeCostAndReward increments it only at
		/// its end, so while an order is being built it still equals that order's number.
		/// GetOrderID returns it, and it serves as the ORDER_NUM key for forced cost and reward
		/// tables.
		/// </summary>
		private int m_iNumTimesUpgradeResourcesCalculated = 0;

		/// <summary>
		/// Inactive buildings cannot upgrade, produce or fulfil interactive decorations, and
		/// CreateOrDestroyBubbles shows no bubbles for them when idle.
		/// </summary>
		private bool m_bActivated;

		/// <summary>
		/// Moment when a trashed order's waiting period ends. The flag below stays true until
		/// HandleTrashTimerEnded clears it, and UpgradeReady reports false meanwhile.
		/// </summary>
		private int m_iMoment_UpgradeReady;
		private bool m_bWaitingOnUpgradeReady;

		/// <summary>
		/// AddBubble and DestroyBubble replace this list with a modified copy instead of editing it
		/// in place. A foreach already running over the old list, as in StartUpgrade and
		/// TryCollectBubble, therefore keeps a valid enumerator instead of throwing on
		/// modification.
		/// </summary>
		protected List<BubbleInfo> m_lst_pBubbleInfos;
		/// <summary>
		/// Subset holding only ProductionGood bubbles. A bubble's position here is its location
		/// index, and WriteDerivedData saves each bubble's resources from this list.
		/// </summary>
		protected List<BubbleInfo> m_lst_pBubbleInfos_ProductionGoods;

		/// <summary>
		/// Neighbouring border-spawning buildings found by CleanupBorders. UpdateNeighbors asks
		/// each of them to rebuild its borders and then empties the list.
		/// </summary>
		private	List<BuildingObject> m_lst_pNeighborBuildingsToCreateBorders = new List<BuildingObject>();
		/// <summary>
		/// Null whenever the building owns no borders. CreateBorderObjects sets it back to null if
		/// its walk finds none.
		/// </summary>
		private	List<BorderObject> m_lst_pBorders;

		/// <summary>
		/// Index of the art configuration in the spec. GetArtSpec and RefreshView both read it.
		/// </summary>
		private	int	m_iArtConfigIndex;

		/// <summary>
		/// True while a periodic collection is being handled. CreateOrDestroyBubbles checks it so
		/// that it does not create a second collection bubble in the meantime.
		/// </summary>
		private	bool m_bIsCollectingResources;
		private	bool m_bIsSelected;

		private List<Person> m_lst_pResidents;

		/// <summary>
		/// Set when construction finishes during a view transition. Notify_FinishTransition then
		/// creates the resident that FinishConstruction had to skip.
		/// </summary>
		private bool m_bWaitForFinishConstructionTransition = false;
		private bool m_bTransitioningView = false;

		/// <summary>
		/// Set when decals change and passed once to View.RefreshArtConfig, which then clears it.
		/// HandleSpecChange also clears it.
		/// </summary>
		private bool m_bVisualIdsUpdated = false;
		/// <summary>
		/// May be null until a decal is first added or loaded. Pedestrian-flow filtering passes it
		/// to IsEnabled as it is, null included.
		/// </summary>
		protected HashSet<string> m_set_strSelectedDecal_VisualIDs;
		/// <summary>
		/// Maps each decal location ID to the visual ID currently placed there. CreateStorageData
		/// and WriteDerivedData save it as two parallel lists that are paired by index on load.
		/// </summary>
		protected Dictionary<string, string> m_dct_strLocationIDInUse_to_strVisualIDs = new Dictionary<string, string>();
		/// <summary>
		/// A location whose decal has been replaced by AddVisualId is added here.
		/// GetSelectableDecals then never offers a visual touching that location again.
		/// </summary>
		protected HashSet<string> m_set_strBlockedLocationIds = new HashSet<string>();
		/// <summary>
		/// Decal choices offered for the next level. Only their base visual IDs are saved, and
		/// loading rebuilds them from the art spec.
		/// </summary>
		private	List<SelectableDecal> m_lst_pNextSelectableDecals = new List<SelectableDecal>();

		/// <summary>
		/// Filled by ReadDerivedData with the resources of saved production-good bubbles. The
		/// WorldObjectData constructor re-creates those bubbles once the view exists and then drops
		/// the list.
		/// </summary>
		private List<ResourceCollection> m_lst_pResourceCollectionsForBubblesToRestore;

		private	long m_lAlternateCostSpentOnLevel;

		/// <summary>
		/// Guards against starting or stopping the looping idle sound twice.
		/// </summary>
		private bool m_bPlayingIdleAudio;

		/// <summary>
		/// Order-size range cached for the user level it was computed at; -1 marks the cache as
		/// empty. CacheETPTForUpgradeCost_IfNecessary recomputes it when the user level changes,
		/// and ClearETPTCache forces a recompute.
		/// </summary>
		private Range<int> m_riCachedETPTForUpgradeCost;
		private int m_iCachedUserLevelForETPT = -1;

		#endregion // Member Variables

		#region Constructors

		/// <summary>
		/// New-placement path. InitializeObject must come first because every later line reads
		/// Spec. The building starts at level 0 in Constructing with a fresh build timer.
		/// </summary>
		public BuildingObject( WorldObjectSpec pSpec )
		{
			InitializeObject( pSpec );

			m_eState = BuildingState.Constructing;
			m_iLevel = 0;
			m_iSubLevelSteps = 0;
			m_fSubLevelProgress = 0.0f;

			// For example, a BuildTime of 600 sets the phase end 600 units from now. UpdateImpl
			// later moves the building to WaitingForConstructionCompletion when that moment
			// passes.
			m_iMoment_PhaseComplete = TimeManager.Get.GetFutureMomentFromNow( Spec.BuildTime );
			// An upgrade-ready moment of "now" means no trash wait is pending for the first order.
			m_iMoment_UpgradeReady = TimeManager.Get.GetFutureMomentFromNow( 0 );

			LocalNotification_BuildingComplete();

			// The production structure gets a new instance ID here. The storage constructor
			// instead reuses the saved ID through RecreateProductionStructure.
			if ( !string.IsNullOrEmpty( Spec.ProductionStructure ) )
				m_iUniqueProductionStructureInstanceID = ProductionStructureManager.Get.CreateNewProductionStructure( this, Spec.ProductionStructure );

			// The generator is created at level 0. FinishConstruction later sets its level and
			// resets it.
			if ( Spec.ResourceGenerationSpec.ResourceGenerationTime > 0 )
				m_pResourceGenerator = new BuildingResourceGenerator( Spec.ResourceGenerationSpec, m_iLevel );

			// Creates the view. The interactive decoration below, and every later View call, need
			// it to exist.
			SharedConstructor();

			if ( !string.IsNullOrEmpty( Spec.InteractiveDecorationStructure ) )
				m_iUniqueInteractiveDecorationInstanceID = InteractiveDecorationStructureManager.Get.CreateNewInteractiveDecorationStructure( this, Spec.InteractiveDecorationStructure );

			// Visuals are set at the end of the frame by UpdateVisuals_Delayed. That coroutine
			// also reports a finished production structure if the building can already produce.
			RALREVANEngine.Get.StartCoroutine( WorldObjectManager.Get.TrackCoroutine( UpdateVisuals_Delayed() ) );
		}

		//-------------------------

		public BuildingObject( int iMode, WorldObjectData pData ) : base( iMode, pData )
		{
			SharedConstructor();
			UpdateVisuals( true );

			// Bubbles are only rebuilt in the home world. In every world the pending list is
			// dropped afterwards, so elsewhere the saved bubbles are simply not shown.
			if ( m_lst_pResourceCollectionsForBubblesToRestore != null && GameLogic.Get.IsInHomeWorld() )
			{
				foreach ( ResourceCollection pCollection in m_lst_pResourceCollectionsForBubblesToRestore )
				{
					// Each restored bubble takes the current count as its location index. Three
					// saved collections get indices 0, 1 and 2 in save order.
					int iBubbleInfos = ( m_lst_pBubbleInfos_ProductionGoods != null ? m_lst_pBubbleInfos_ProductionGoods.Count : 0 );

					BubbleInfo pInfo = BubbleFactory.Get.CreateBubble_ProductionGood( this, pCollection, iBubbleInfos );
					// bFromRestore suppresses the save request that AddBubble would otherwise make
					// for a production-good bubble.
					AddBubble( pInfo, true );
				}
			}

			m_lst_pResourceCollectionsForBubblesToRestore = null;

			// Only an idle building plays the looping idle sound. Constructing and restoring
			// buildings use a different proximity loop.
			if ( m_eState == BuildingState.Idle )
				TurnOnAudio_IdleProximity();
		}

		//-------------------------

		public BuildingObject( BuildingStorageData pData ) : base( pData.UniqueInstanceID )
		{
			BuildingSpec pSpec = WorldObjectSpecManager.Get.GetBuildingSpec( pData.UniqueWorldObjectID );
			InitializeObject( pSpec );

			m_iLevel				= pData.Level;
			m_iSubLevelSteps		= pData.SubLevel;
			m_fSubLevelProgress		= pData.SubLevelProgress;

			// Older data may hold only a step count. Progress is then derived from steps over
			// sublevels: 2 steps out of 5 sublevels gives 0.4.
			if ( m_fSubLevelProgress == 0.0f && m_iSubLevelSteps > 0 )
				m_fSubLevelProgress = ((float)m_iSubLevelSteps / (float)BuildingProgressionManager.Get.GetNumSublevels( pSpec.UpgradeStepsRating, m_iLevel ));

			if ( m_fSubLevelProgress >= 1.0f )
				m_fSubLevelProgress = 0.95f;

			// A stored state of -1 is loaded as a finished building: Idle at level 1, whatever
			// level was stored.
			if ( pData.State != -1 )
				m_eState = (BuildingState)pData.State;
			else
			{
				m_eState = BuildingState.Idle;
				m_iLevel = 1;
			}

			m_iMoment_PhaseComplete	= pData.MomentPhaseComplete;
			m_bActivated			= !pData.Unactivated;
			m_iArtConfigIndex		= pData.ArtConfigIndex;

			// The decal set is created only when there are IDs to add. With no saved IDs the loop
			// below runs zero times and the field keeps its current value.
			if ( pData.SelectedDecalVisualIDs.Count > 0 )
			{
				if ( m_set_strSelectedDecal_VisualIDs == null )
					m_set_strSelectedDecal_VisualIDs = new HashSet<string>();
			}
			for ( int k = 0; k < pData.SelectedDecalVisualIDs.Count; k++ )
				m_set_strSelectedDecal_VisualIDs.Add( pData.SelectedDecalVisualIDs[k] );

			// The two lists are paired by index. Dictionary.Add throws if a location ID appears
			// twice.
			for ( int k = 0; k < pData.LocationIDsInUse.Count; k++ )
				m_dct_strLocationIDInUse_to_strVisualIDs.Add( pData.LocationIDsInUse[k], pData.VisualIDs[k] );

			m_set_strBlockedLocationIds = new HashSet<string>( pData.BlockedLocationIds );

			m_iUniqueProductionStructureInstanceID = pData.ProductionStructureInstanceID;
			if ( !string.IsNullOrEmpty( Spec.ProductionStructure ) )
				ProductionStructureManager.Get.RecreateProductionStructure( this, Spec.ProductionStructure, m_iUniqueProductionStructureInstanceID );

			// A saved generator is rebuilt from its data in mode 0 and a rent-ready notification
			// is scheduled. Otherwise a fresh generator is made only if the spec generates
			// resources.
			if ( pData.ResourceGenerator != null )
			{
				m_pResourceGenerator = new BuildingResourceGenerator( Spec.ResourceGenerationSpec, 0, pData.ResourceGenerator );
				LocalNotification_RentReady();
			}
			else if ( Spec.ResourceGenerationSpec.ResourceGenerationTime > 0 )
				m_pResourceGenerator = new BuildingResourceGenerator( Spec.ResourceGenerationSpec, m_iLevel );

			// Saved decal choices are rebuilt from the current art spec. If any saved visual ID no
			// longer maps to assets, the whole list is regenerated by GetSelectableDecals, which
			// clears it first, and the loop stops.
			int iNumNextSelectableDecalsVisualIDs = pData.NextSelectableDecalsVisualIDs.Count;
			if ( iNumNextSelectableDecalsVisualIDs > 0 )
			{
				for ( int i = 0; i < iNumNextSelectableDecalsVisualIDs; i ++ )
				{
					string strVisualID = pData.NextSelectableDecalsVisualIDs[i];
					List<WorldObjectArtAssetSpec> pAssetsForVisualID = GetArtSpec().GetAssetSpecsForVisualID( strVisualID );
					if ( pAssetsForVisualID != null )
					{
						m_lst_pNextSelectableDecals.Add( new SelectableDecal( pAssetsForVisualID ) );
					}
					else
					{
						GetSelectableDecals( JSONData.Get.Menus_WB.DecalSelection.NumSelectableDecals );
						break;
					}
				}
			}
			else
				GetSelectableDecals( JSONData.Get.Menus_WB.DecalSelection.NumSelectableDecals );

			m_iUniqueInteractiveDecorationInstanceID = pData.InteractiveDecorationInstanceID;

			// The view is created only after every state field is set, so UpdateVisuals sees the
			// loaded state and level.
			SharedConstructor();
			UpdateVisuals( true );
			TurnOnAudio_IdleProximity();

			if ( !string.IsNullOrEmpty( Spec.InteractiveDecorationStructure ) )
				InteractiveDecorationStructureManager.Get.RecreateInteractiveDecorationStructure( this, Spec.InteractiveDecorationStructure, m_iUniqueInteractiveDecorationInstanceID );

			// A restored building that can already produce reports itself to the production
			// manager right away, without the end-of-frame delay the new-placement path uses.
			if ( CanProduce() )
				ProductionStructureManager.Get.Notify_ProductionStructureBuilt( this );
		}

		//-------------------------

		#endregion // Constructors

		#region Properties

		public BuildingSpec Spec					{ get { return (BuildingSpec)BaseSpec; } }
		public int Level							{ get { return m_iLevel; } }
		public int SubLevelSteps					{ get { return m_iSubLevelSteps; } }
		public float SubLevelProgress				{ get { return m_fSubLevelProgress; } }
		public int Moment_PhaseComplete				{ get { return m_iMoment_PhaseComplete; } }
		/// <summary>
		/// Cast of the base view. Most state transitions call it without a null check, so they
		/// assume SharedConstructor has run.
		/// </summary>
		private BuildingView View					{ get { return (BuildingView)BaseView; } }
		public int UniqueProductionStructureInstanceID	{ get { return m_iUniqueProductionStructureInstanceID; } }
		public int UniqueInteractiveDecorationInstanceID	{ get { return m_iUniqueInteractiveDecorationInstanceID; } }
		public bool Activated						{ get { return m_bActivated; }}
		public int ArtConfigIndex					{ get { return m_iArtConfigIndex; }}

		/// <summary>
		/// Exposes the live location-to-visual map, not a copy. GetSelectableDecals reads its keys
		/// to find occupied locations.
		/// </summary>
		public Dictionary<string, string> SelectedDecal_LocationIDs			{ get { return m_dct_strLocationIDInUse_to_strVisualIDs; } }
		public List<SelectableDecal> NextSelectableDecals { get { return m_lst_pNextSelectableDecals; } }
		public bool IsTransitioningView				{ get { return m_bTransitioningView; } }
		public bool IsSelected						{ get { return m_bIsSelected; } }
		public bool WaitingOnUpgradeReady			{ get { return m_bWaitingOnUpgradeReady; } }

		public long AlternateCostSpentOnLevel
		{
			get { return m_lAlternateCostSpentOnLevel; }
			set { m_lAlternateCostSpentOnLevel = value; }
		}

		public List<Person> Residents				{ get { return m_lst_pResidents; } }

		/// <summary>
		/// Borders draw relative to their building, so setting the depth here also makes each
		/// non-null border refresh its own depth.
		/// </summary>
		public override int MacroSortingDepth
		{
			get{ return base.MacroSortingDepth; }
			set
			{
				base.MacroSortingDepth = value;

				if ( m_lst_pBorders != null )
				{
					int iNumBorders = m_lst_pBorders.Count;
					for ( int i = 0 ; i < iNumBorders ; ++i )
					{
						if ( m_lst_pBorders[i] != null )
							m_lst_pBorders[i].RefreshMacroDepth();
					}
				}
			}
		}

		public override WorldObject_Walkable.UniqueWalkableObjectID UniqueWalkableID		{ get { return UniqueWalkableObjectID.BuildingObject; } }

		#endregion // Properties

		#region Common Serialization Methods

		/// <summary>
		/// Produces the BuildingStorageData that the storage constructor reads back. Residents are
		/// stored only by their person spec ID, and nested collections are written in mode 0.
		/// </summary>
		public BuildingStorageData CreateStorageData()
		{
			BuildingStorageData pData = new BuildingStorageData();

			pData.UniqueWorldObjectID = Spec.UniqueWorldObjectID;
			pData.State					= (int)m_eState;
			pData.Level					= m_iLevel;
			pData.SubLevel				= m_iSubLevelSteps;
			pData.SubLevelProgress		= m_fSubLevelProgress;

			if ( m_set_strSelectedDecal_VisualIDs != null )
			{
				// RepeatedField.Add accepts a whole sequence, so the entire set is appended at
				// once.
				pData.SelectedDecalVisualIDs.Add( m_set_strSelectedDecal_VisualIDs );
			}

			// Written as parallel lists; the constructor pairs LocationIDsInUse[k] with
			// VisualIDs[k].
			foreach ( KeyValuePair<string, string> pair in m_dct_strLocationIDInUse_to_strVisualIDs )
			{
				pData.LocationIDsInUse.Add( pair.Key );
				pData.VisualIDs.Add( pair.Value );
			}

			pData.BlockedLocationIds.Add( m_set_strBlockedLocationIds );

			if ( m_lst_pResidents != null )
			{
				for ( int i = 0 ; i < m_lst_pResidents.Count ; ++i )
				{
					Person pPerson = m_lst_pResidents[i];
					PeopleStorageData pPeopleStorageData = new PeopleStorageData();

					pPeopleStorageData.UniqueID = pPerson.Spec.UniquePersonID;

					pData.StoredPeople.Add( pPeopleStorageData );
				}
			}

			if ( m_pUpgradeCost != null )
				pData.UpgradeCost = m_pUpgradeCost.WriteData( 0 );

			if ( m_pUpgradeReward != null )
				pData.UpgradeReward = m_pUpgradeReward.WriteData( 0 );

			// Only each choice's base visual ID is stored. The constructor rebuilds the asset
			// lists from the art spec.
			int iNumSelectableDecals = NextSelectableDecals.Count;
			for ( int i = 0 ; i < iNumSelectableDecals ; ++i )
			{
				pData.NextSelectableDecalsVisualIDs.Add( m_lst_pNextSelectableDecals[i].BaseDecalSpec.VisualID );
			}

			pData.Unactivated			= !m_bActivated;
			pData.MomentPhaseComplete	= m_iMoment_PhaseComplete;

			if ( m_pResourceGenerator != null )
				pData.ResourceGenerator = m_pResourceGenerator.WriteData( 0 );

			pData.ArtConfigIndex = m_iArtConfigIndex;

			pData.UniqueInstanceID = UniqueInstanceID;
			pData.ProductionStructureInstanceID = m_iUniqueProductionStructureInstanceID;
			pData.InteractiveDecorationInstanceID = m_iUniqueInteractiveDecorationInstanceID;
			return pData;
		}

		//-------------------------

		protected override IMessage WriteDerivedData( int iMode )
		{
			BuildingObjectData pData = new BuildingObjectData();

			pData.State						= (uint)m_eState;
			pData.Level						= m_iLevel;
			pData.SubLevel					= m_iSubLevelSteps;
			pData.SubLevelProgress			= m_fSubLevelProgress;
			pData.MomentPhaseComplete		= m_iMoment_PhaseComplete;
			pData.NumTimesUpgradeResourceCalculated = m_iNumTimesUpgradeResourcesCalculated;
			pData.Unactivated				= !m_bActivated;
			pData.MomentUpgradeReady		= m_iMoment_UpgradeReady;
			pData.AlternateCostSpentOnLevel	= m_lAlternateCostSpentOnLevel;

			if ( m_pResourceGenerator != null )
				pData.ResourceGenerator		= m_pResourceGenerator.WriteData( iMode );

			// Unset optional fields read back as HasValue false, which ReadDerivedData maps to -1.
			if ( m_iUniqueProductionStructureInstanceID != -1 )
				pData.UniqueProductionStructureInstanceID = m_iUniqueProductionStructureInstanceID;

			if ( m_iUniqueInteractiveDecorationInstanceID != -1 )
				pData.UniqueInteractiveDecorationInstanceID = m_iUniqueInteractiveDecorationInstanceID;

			if ( m_pUpgradeCost != null )
				pData.UpgradeCost = m_pUpgradeCost.WriteData( iMode );

			if ( m_pUpgradeReward != null )
				pData.UpgradeReward = m_pUpgradeReward.WriteData( iMode );

			// Only the resources are stored, not the bubbles. On load they become
			// m_lst_pResourceCollectionsForBubblesToRestore.
			if ( m_lst_pBubbleInfos_ProductionGoods != null )
			{
				int iNumResourcesForBubbles = m_lst_pBubbleInfos_ProductionGoods.Count;
				for ( int i = 0 ; i < iNumResourcesForBubbles ; ++i )
				{
					ResourceCollection pCollection = m_lst_pBubbleInfos_ProductionGoods[i].ResourceCollection;
					pData.BubbleResources.Add( pCollection.WriteData( iMode ) );
				}
			}

			pData.ArtConfigIndex = m_iArtConfigIndex;

			if ( m_set_strSelectedDecal_VisualIDs != null )
			{
				pData.SelectedDecalVisualIDs.Add( m_set_strSelectedDecal_VisualIDs );
			}

			foreach ( KeyValuePair<string, string> pair in m_dct_strLocationIDInUse_to_strVisualIDs )
			{
				pData.LocationIDsInUse.Add( pair.Key );
				pData.VisualIDs.Add( pair.Value );
			}

			pData.BlockedLocationIds.Add( m_set_strBlockedLocationIds );

			// Lean mode leaves out the next decal choices. ReadDerivedData also skips them in Lean
			// mode, so the restored list stays empty.
			if ( iMode != (int)RestoreCodeMode.Lean )
			{
				for ( int i = m_lst_pNextSelectableDecals.Count, k = 0; k < i; k++ )
					pData.NextSelectableDecalsVisualIDs.Add( m_lst_pNextSelectableDecals[k].BaseDecalSpec.VisualID );
			}

			return pData;
		}

		//-------------------------

		protected override void ReadDerivedData( int iMode, ByteString pBytes )
		{
			BuildingObjectData pData = new BuildingObjectData();
			pData.MergeFrom( pBytes );

			m_eState						= (BuildingState)pData.State;
			m_iLevel						= pData.Level;
			m_iSubLevelSteps				= pData.SubLevel;
			m_fSubLevelProgress				= pData.SubLevelProgress;

			// Same step-to-progress derivation and 0.95 cap as the storage constructor.
			if ( m_fSubLevelProgress == 0.0f && m_iSubLevelSteps > 0 )
				m_fSubLevelProgress			= ((float)m_iSubLevelSteps / (float)BuildingProgressionManager.Get.GetNumSublevels( Spec.UpgradeStepsRating, m_iLevel));

			if ( m_fSubLevelProgress >= 1.0f )
				m_fSubLevelProgress = 0.95f;

			m_iMoment_PhaseComplete			= pData.MomentPhaseComplete;
			m_iNumTimesUpgradeResourcesCalculated = pData.NumTimesUpgradeResourceCalculated;
			m_bActivated					= !pData.Unactivated;
			m_iMoment_UpgradeReady			= pData.MomentUpgradeReady;

			WorldObjectManager.Get.TempBuildingData.State = (int)m_eState;
			WorldObjectManager.Get.TempBuildingData.Level = m_iLevel;
			WorldObjectManager.Get.TempBuildingData.SubLevel = m_iSubLevelSteps;
			WorldObjectManager.Get.TempBuildingData.SubLevelProgress = m_fSubLevelProgress;
			WorldObjectManager.Get.TempBuildingData.MomentPhaseComplete = m_iMoment_PhaseComplete;
			WorldObjectManager.Get.TempBuildingData.Unactivated = !m_bActivated;

			m_lAlternateCostSpentOnLevel = pData.AlternateCostSpentOnLevel;

			// If the saved trash timer has not yet run out, the order bubble stays in its
			// not-ready form. UpdateImpl calls HandleTrashTimerEnded once the moment passes.
			if ( TimeManager.Get.HasMomentBeenReached( m_iMoment_UpgradeReady) == false )
				m_bWaitingOnUpgradeReady = true;

			if ( pData.ResourceGenerator != null )
			{
				m_pResourceGenerator = new BuildingResourceGenerator( Spec.ResourceGenerationSpec, iMode, pData.ResourceGenerator );

				// The rent notification is scheduled only for idle buildings, whereas the storage
				// constructor schedules it whatever the state.
				if ( m_eState == BuildingState.Idle )
					LocalNotification_RentReady();
				WorldObjectManager.Get.TempBuildingData.ResourceGenerator	= m_pResourceGenerator.WriteData( iMode );
			}

			m_iUniqueProductionStructureInstanceID = pData.UniqueProductionStructureInstanceID.HasValue ? pData.UniqueProductionStructureInstanceID.Value : -1;

			m_iUniqueInteractiveDecorationInstanceID = pData.UniqueInteractiveDecorationInstanceID.HasValue ? pData.UniqueInteractiveDecorationInstanceID.Value : -1;

			WorldObjectManager.Get.TempBuildingData.ProductionStructureInstanceID = m_iUniqueProductionStructureInstanceID;
			WorldObjectManager.Get.TempBuildingData.InteractiveDecorationInstanceID = m_iUniqueInteractiveDecorationInstanceID;


			// A loaded order is tracked again with the production pipeline, since tracking does
			// not persist across loads.
			if ( pData.UpgradeCost != null )
			{
				m_pUpgradeCost = new ResourceCollection( iMode, pData.UpgradeCost );
				ProductionPipelineManager.Get.TrackResourceOrderForBuilding( UniqueInstanceID, m_pUpgradeCost );
				WorldObjectManager.Get.TempBuildingData.UpgradeCost	= m_pUpgradeCost.WriteData( iMode );
			}

			if ( pData.UpgradeReward != null )
			{
				m_pUpgradeReward = new ResourceCollection( iMode, pData.UpgradeReward );
				WorldObjectManager.Get.TempBuildingData.UpgradeReward = m_pUpgradeReward.WriteData( iMode );
			}

			// The pending list is created only if there is something to restore, or cleared if it
			// already exists. With zero saved bubbles and no list, the loop below does nothing and
			// the field stays null.
			int iNumProductionGoodResources = pData.BubbleResources.Count;

			if ( m_lst_pResourceCollectionsForBubblesToRestore == null )
			{
				if ( iNumProductionGoodResources > 0 )
					m_lst_pResourceCollectionsForBubblesToRestore = new List<ResourceCollection>();
			}
			else
			{
				m_lst_pResourceCollectionsForBubblesToRestore.Clear();
			}

			for ( int i = 0 ; i < iNumProductionGoodResources ; ++i )
			{
				ResourceCollection pCollection = new ResourceCollection( iMode, pData.BubbleResources[ i ] );
				m_lst_pResourceCollectionsForBubblesToRestore.Add( pCollection );
			}

			m_iArtConfigIndex = pData.ArtConfigIndex;
			WorldObjectManager.Get.TempBuildingData.ArtConfigIndex = m_iArtConfigIndex;

			if ( pData.SelectedDecalVisualIDs.Count > 0 )
				m_set_strSelectedDecal_VisualIDs = new HashSet<string>( pData.SelectedDecalVisualIDs );

			// The location map is filled from the paired lists without being cleared first.
			for ( int k = 0; k < pData.LocationIDsInUse.Count; k++ )
				m_dct_strLocationIDInUse_to_strVisualIDs.Add( pData.LocationIDsInUse[k], pData.VisualIDs[k] );

			m_set_strBlockedLocationIds = new HashSet<string>( pData.BlockedLocationIds );

			if ( m_set_strSelectedDecal_VisualIDs != null )
			{
				WorldObjectManager.Get.TempBuildingData.SelectedDecalVisualIDs.Add( m_set_strSelectedDecal_VisualIDs );
			}

			foreach ( KeyValuePair<string, string> pair in m_dct_strLocationIDInUse_to_strVisualIDs )
			{
				WorldObjectManager.Get.TempBuildingData.LocationIDsInUse.Add( pair.Key );
				WorldObjectManager.Get.TempBuildingData.VisualIDs.Add( pair.Value );
			}

			WorldObjectManager.Get.TempBuildingData.BlockedLocationIds.Add( m_set_strBlockedLocationIds );

			// Cleared in every mode, so in Lean mode the building loads with no decal choices.
			m_lst_pNextSelectableDecals.Clear();
			if ( iMode != (int)RestoreCodeMode.Lean )
			{
				int iNumNextSelectableDecalsVisualIDs = pData.NextSelectableDecalsVisualIDs.Count;
				for ( int i = 0; i < iNumNextSelectableDecalsVisualIDs; i++ )
				{
					string strVisualID = pData.NextSelectableDecalsVisualIDs[i];
					List<WorldObjectArtAssetSpec> pAssetsForVisualID = GetArtSpec().GetAssetSpecsForVisualID( strVisualID );
					if ( pAssetsForVisualID != null )
					{
						m_lst_pNextSelectableDecals.Add( new SelectableDecal( pAssetsForVisualID ) );
					}
					else
					{
						GetSelectableDecals( JSONData.Get.Menus_WB.DecalSelection.NumSelectableDecals );
						break;
					}
				}

				int iNextSelectableDecal = NextSelectableDecals.Count;
				for( int k = 0; k < iNextSelectableDecal; k++ )
					WorldObjectManager.Get.TempBuildingData.NextSelectableDecalsVisualIDs.Add( m_lst_pNextSelectableDecals[k].BaseDecalSpec.VisualID );
			}
		}

		#endregion // Common Serialization Methods

		#region Activation

		/// <summary>
		/// Activating a building with a generator resets generation, so its collection time starts
		/// from the moment of activation.
		/// </summary>
		public void Activate()
		{
			m_bActivated = true;
			if ( m_pResourceGenerator != null )
				ResetResourceGeneration( false );
		}

		//-------------------------

		public void Deactivate()
		{
			m_bActivated = false;
		}

		#endregion // Activation

		#region State Checks

		public override WorldObject.Phase GetCurrentArtPhase()
		{
			return GetArtPhaseForLevel( m_iLevel );
		}

		//-------------------------

		public override WorldObject.Phase GetCurrentGameplayPhase()
		{
			if ( IsConstructing() )
				return WorldObject.Phase.CS;

			if ( IsWaitingForConstructionCompletion() )
				return WorldObject.Phase.BF;

			if ( IsUpgrading() )
				return WorldObject.Phase.U1 + m_iLevel;

			if( IsRestoring() )
				return WorldObject.Phase.U1 + m_iLevel;

			if( IsWaitingForRestoreCompletion() )
				return WorldObject.Phase.R1Complete + m_iLevel;

			if ( IsConstructed() )
				return WorldObject.Phase.L1 + (m_iLevel-1);

			return WorldObject.Phase.L1;
		}

		//-------------------------

		public bool IsConstructing()
		{
			return m_eState == BuildingState.Constructing;
		}

		//-------------------------

		public bool IsFinishedConstructing()
		{
			return m_eState == BuildingState.WaitingForConstructionCompletion;
		}

		//-------------------------

		public bool IsIdle()
		{
			return m_eState == BuildingState.Idle;
		}

		//-------------------------

		public bool IsUpgrading()
		{
			return m_eState == BuildingState.Upgrading;
		}

		//-------------------------

		public bool IsRestoring()
		{
			return m_eState == BuildingState.Restoring;
		}

		//-------------------------

		public bool IsRestored()
		{
			if( IsLandmark() && m_eState == BuildingState.Idle && m_iLevel >= 2 )
				return true;

			return false;
		}


		//-------------------------

		public bool IsConstructed()
		{
			return ( IsLandmark() || IsIdle() || IsUpgrading() );
		}

		//-------------------------

		public bool IsWaitingForConstructionCompletion()
		{
			return m_eState == BuildingState.WaitingForConstructionCompletion;
		}

		//-------------------------

		public bool IsWaitingForRestoreCompletion()
		{
			return m_eState == BuildingState.WaitingForRestoreCompletion;
		}

		//-------------------------

		public bool CanUpgrade()
		{
			if ( m_bActivated == true )
			{
				if ( m_eState == BuildingState.Idle )
				{
					if( Spec.MaxLevel == -1 || m_iLevel < Spec.MaxLevel )
					{
						ConditionTree pConditions = Spec.GetConditionsToUpgrade( m_iLevel + 1 );

						if( pConditions == null || pConditions.TruthValue )
							return true;
					}
				}
			}

			return false;
		}

		//-------------------------

		public bool IsLandmark()
		{
			return !String.IsNullOrEmpty( Spec.LandmarkStructure );
		}

		//-------------------------

		public bool IsClearable()
		{
			return ClearableSpecManager.Get.IsClearable( Spec.UniqueWorldObjectID );
		}


		//-------------------------

		public bool CanHurry()
		{
			return ( IsConstructing() || IsUpgrading() || IsRestoring() );
		}

		//-------------------------

		public bool CanProduce()
		{
			return ( m_bActivated && IsConstructing() == false && IsUpgrading() == false && IsWaitingForConstructionCompletion() == false &&
					!String.IsNullOrEmpty( Spec.ProductionStructure ) &&
					(IsLandmark() == false || IsRestored()) );
		}

		//-------------------------

		public bool CanFulfillInteractiveDecoration()
		{
			return ( m_bActivated && IsConstructing() == false && IsUpgrading() == false && IsWaitingForConstructionCompletion() == false &&
					!String.IsNullOrEmpty( Spec.InteractiveDecorationStructure ) &&
					(IsLandmark() == false || IsRestored()) );
		}

		//-------------------------

		public bool CanMove()
		{
			return Spec.Relocatable;
		}

		#endregion // State Checks

		#region State Transition Methods

		/// <summary>
		/// Moves the phase end to now and cancels the completion notification. It then updates with
		/// zero delta so the elapsed phase is handled in the same call instead of on the next
		/// frame.
		/// </summary>
		public void Hurry()
		{
			if ( IsConstructing() || IsUpgrading() || IsRestoring())
			{
				m_iMoment_PhaseComplete = TimeManager.Get.GetFutureMomentFromNow( 0 );
				LocalNotification_CancelBuildingComplete();

				Update( 0.0f );
			}
		}

		//-------------------------

		public void HurryPhaseByTime( int iTimeToHurry )
		{
			if ( IsConstructing() || IsUpgrading() || IsRestoring() )
			{
				m_iMoment_PhaseComplete -= iTimeToHurry;

				GameSaver.Get.RequestSave( Spec.WorldObjectSaveContext );
				Update( 0.0f );
			}
		}

		//-------------------------

		public override void Notify_Selected()
		{
			m_bIsSelected = true;
			base.Notify_Selected();
		}

		//-------------------------

		public override void Notify_Deselected()
		{
			m_bIsSelected = false;
			base.Notify_Deselected();
		}

		//-------------------------

		public virtual void FinishRestore()
		{
			WorldObject.Phase eOldPhase = GetCurrentArtPhase();

			m_eState = BuildingState.Idle;
			m_iLevel = 2;

			if ( m_pResourceGenerator != null )
			{
				m_pResourceGenerator.SetLevel( m_iLevel );

				ResetResourceGeneration( false );
			}

			View.SetVisualStateFromObjectState( m_eState, GetCurrentArtLevel(), true, true );

			HandleSpecChange( eOldPhase );

			AudioManager.Get.PlayAudio( AudioClipContexts.Get.BuildingConstructionCompletion );
			TurnOnAudio_IdleProximity();

			//-------------------------

			ResourceCollection pRestoreReward = LandmarkSpecManager.Get.GetLandmarkSpec( Spec.LandmarkStructure ).RestoreReward;
			if( pRestoreReward != null )
				ResourceDooberManager.Get.CreateResourceDoobersAtWorldObject( this, pRestoreReward, "LandmarkRestoreReward",true );

			//-------------------------

			if( JSONData.Get.Tuning_WB.LandmarkDependentStructureRestorations != null && JSONData.Get.Tuning_WB.LandmarkDependentStructureRestorations.ContainsKey(Spec.LandmarkStructure) )
			{
				foreach( string spec in JSONData.Get.Tuning_WB.LandmarkDependentStructureRestorations[Spec.LandmarkStructure] )
				{
					List<WorldObject> lst_pWorldObjects = WorldObjectOrganizer.Get.GetWorldObjectsWithID( spec );

					BuildingObject pBuilding = lst_pWorldObjects[0] as BuildingObject;
					pBuilding.SwitchToLevelInstantly( 2, true, true );
				}
			}

			GameSaver.Get.RequestSave( Spec.WorldObjectSaveContext );
		}

		//-------------------------

		public virtual void FinishConstruction( bool bSuppressConstructionReward = false, bool bSuppressBuildCompleteAction = false )
		{
			WorldObject.Phase eOldPhase = GetCurrentArtPhase();

			m_eState = BuildingState.Idle;
			m_iLevel = 1;

			// The generator is reset with bFinishedConstructing true, the only caller that passes
			// true.
			if ( m_pResourceGenerator != null )
			{
				m_pResourceGenerator.SetLevel( m_iLevel );

				ResetResourceGeneration( true );
			}

			var cBuildingSpec = Spec;
			// Uses the cached spec so every later step reads the same spec object.
			EventHandler.Get.Notify_SpecialStructureBuilt(cBuildingSpec.SpecialStructureCodes);

			View.SetVisualStateFromObjectState( m_eState, GetCurrentArtLevel(), true, true );

			HandleSpecChange( eOldPhase );

			AudioManager.Get.PlayAudio( AudioClipContexts.Get.BuildingConstructionCompletion );
			TurnOnAudio_IdleProximity();

			//-------------------------

			if ( !bSuppressBuildCompleteAction )
			{
				foreach (string action in cBuildingSpec.ActionsOnBuildComplete)
				{
					EventHandler.Get.Notify_ActionOccurred( action );
				}
			}

			//-------------------------

			if ( !bSuppressConstructionReward )
			{
				// The reward depends on the instance number, so different copies of the same
				// building can give different rewards.
				ResourceCollection pConstructionReward = cBuildingSpec.GetConstructionReward( ObjectID_Instance );
				if ( pConstructionReward != null )
					ResourceDooberManager.Get.CreateResourceDoobersAtWorldObject( this, pConstructionReward, "BuildingConstructionReward", true );
			}

			//-------------------------

			if ( cBuildingSpec.ShouldSpawnResidents && SimulationManager.Get.ShouldIgnoreResidentCreation() == false )
			{
				if( IsTransitioningView )
					m_bWaitForFinishConstructionTransition = true;
				else
					PersonManager.Get.CreateResident( this );
			}

			// A finished building gets its first set of decal choices for the next level.
			GetSelectableDecals( JSONData.Get.Menus_WB.DecalSelection.NumSelectableDecals );
			//-------------------------

			GameSaver.Get.RequestSave( Spec.WorldObjectSaveContext );

		}

		//-------------------------

		public virtual void PlaceForNewGame()
		{
			WorldObject.Phase eOldPhase = GetCurrentArtPhase();
			m_eState = BuildingState.Idle;

			m_iLevel = 1;
			HandleSpecChange( eOldPhase );

			if ( m_pResourceGenerator != null )
			{
				m_pResourceGenerator.SetLevel( m_iLevel );

				ResetResourceGeneration( false );
			}

			TurnOnAudio_IdleProximity();
		}

		//-------------------------

		public void HurryAndFinishConstruction()
		{
			m_iMoment_PhaseComplete = TimeManager.Get.GetFutureMomentFromNow( 0 );

			FinishConstruction( false, false );
		}

		//-------------------------

		public bool HasProductionStructure()	{ return (m_iUniqueProductionStructureInstanceID != -1); }

		//-------------------------

		public virtual void StartRestore()
		{
			int iTimeForRestore = LandmarkSpecManager.Get.GetLandmarkSpec( Spec.LandmarkStructure ).RestoreTime;

			WorldObject.Phase eOldPhase = GetCurrentArtPhase();
			m_eState = BuildingState.Restoring;
			m_iMoment_PhaseComplete = TimeManager.Get.GetFutureMomentFromNow( iTimeForRestore );

			View.SetVisualStateFromObjectState( m_eState, GetCurrentArtLevel() + 1 );

			HandleSpecChange( eOldPhase );

			AudioManager.Get.PlayAudio( AudioClipContexts.Get.BuildingUnderConstruction );
			// The constructing loop plays at the building's centre tile. UpdateImpl removes that
			// tile from the loop when the restore ends.
			AudioManager.Get.PlayLoopedWorldAudio( AudioClipContexts.Get.BuildingConstructing_Proximity, "BuildingConstructing_Proximity",
				new Vector2i[] { Extensions_Vectors.ToV2I(GameUtility.GetWorldObjectCenterGridPosition( this )) } );

			if ( IsShowingBubbleOfType( (int)BubbleType.LandmarkRestorable ) )
			{
				DestroyBubble( GetBubbleInfoForFirstBubbleOfType( (int)BubbleType.LandmarkRestorable ) );
				HUDEventManager.Get.DisableEvent( (int)HUDEventManager.EventType.LandmarkRestorable, this );
			}

			LocalNotification_LandmarkRestore();
			GameSaver.Get.RequestSave( Spec.WorldObjectSaveContext );
		}

		//-------------------------

		public void SwitchToLevelInstantly( int iLevel, bool bCreateVFX = true, bool bHandleStateChange = true )
		{
			WorldObject.Phase eOldPhase = GetCurrentArtPhase();
			m_eState = BuildingState.Idle;
			int iPrevLevel = m_iLevel;
			m_iLevel = iLevel;

			m_lAlternateCostSpentOnLevel = 0;

			if ( DoesContainArtPhase( GetCurrentArtPhase() ) == false )
			{
				m_iLevel = iPrevLevel;
				return;
			}

			View.SetVisualStateFromObjectState( m_eState, GetCurrentArtLevel(), bCreateVFX, bHandleStateChange );

			// false keeps tools from being told about this state change.
			HandleSpecChange( eOldPhase, false );
			TurnOnAudio_IdleProximity();

			GameSaver.Get.RequestSave( Spec.WorldObjectSaveContext );
		}

		//-------------------------

		public virtual void StartUpgrade()
		{
			if ( m_lst_pBubbleInfos != null )
			{
				foreach ( BubbleInfo pInfo in m_lst_pBubbleInfos )
				{
					if ( pInfo.BubbleType == (int)BubbleType.BuildingUpgrade )
					{
						DestroyBubble( pInfo );
						break;
					}
				}
			}

			{
				float fMovementToAdd = GetSubLevelProgressIncreaseForCurrentOrder();

				ClearUpgradeCostAndReward();

				m_iSubLevelSteps++;
				m_fSubLevelProgress += (fMovementToAdd);
				m_fSubLevelProgress = Mathf.Clamp01( m_fSubLevelProgress );

				// An exact comparison is enough because Clamp01 returns exactly 1.0 for any
				// overshoot. Progress 0.7 plus an order worth 0.4 gives 1.1, which is clamped to
				// 1.0 and levels up.
				if ( m_fSubLevelProgress == 1.0f )
				{
					int iTime = Spec.GetUpgradeTime( m_iLevel + 1 );

					// A zero upgrade time, or the debug option, levels up at once. Otherwise
					// UpdateImpl calls UpdateForUpgrade when the timer ends.
					if ( iTime == 0 || DebugOptions.Get.BuildingUpgradesAreInstantaneous )
					{
						UpdateForUpgrade();
					}
					else
					{
						m_eState = BuildingState.Upgrading;
						m_iMoment_PhaseComplete	= TimeManager.Get.GetFutureMomentFromNow( iTime );

						View.SetVisualStateFromObjectState( m_eState, GetCurrentArtLevel() + 1 );
					}
				}
			}

			BuildingOrderManager.Get.Notify_OrderFulfilled( this );
			GameSaver.Get.RequestSave( Spec.WorldObjectSaveContext );
		}

		#endregion // State Transition Methods

		#region Upgrading

		public float GetSubLevelProgress()
		{
			return m_fSubLevelProgress;
		}

		//-------------------------

		public float GetSubLevelProgressAfterCurrentUpgradeOrder( int iNumTimesUpgradeResourcesCalculated = -1 )
		{
			return ( Mathf.Clamp01( m_fSubLevelProgress + GetSubLevelProgressIncreaseForCurrentOrder( iNumTimesUpgradeResourcesCalculated ) ) );
		}

		//-------------------------

		public bool WillLevelUpWithCurrentUpgradeOrder( int iNumTimesUpgradeResourcesCalculated = -1 )
		{
			// True only when the clamped progress is exactly 1.0.
			return ( GetSubLevelProgressAfterCurrentUpgradeOrder( iNumTimesUpgradeResourcesCalculated ) == 1.0f );
		}

		#endregion // Upgrading

		#region Upgrade Orders

		/// <summary>
		/// An order is ready only if one exists and no trash wait is running.
		/// </summary>
		public bool UpgradeReady()
		{
			return ( m_pUpgradeCost != null && !m_bWaitingOnUpgradeReady );
		}

		//-------------------------

		public int GetTimeUntilUpgradeReady()
		{
			return TimeManager.Get.GetTimeUntilMoment( m_iMoment_UpgradeReady, false );
		}

		//-------------------------

		public void TrashUpgradeRequirements()
		{
			int iUserLevel = LevelManager.Get.GetLevel( "xp", false );
			m_iMoment_UpgradeReady = TimeManager.Get.GetFutureMomentFromNow( JSONData.Get.Tuning_WB.BuildingUpgradeOrders.GetTrashTimeForUserLevel( iUserLevel ) );

			ClearUpgradeCostAndReward();
			m_bWaitingOnUpgradeReady = true;
			CalculateUpgradeCostAndReward();

			GameSaver.Get.RequestSave( Spec.WorldObjectSaveContext );

			// An existing order bubble is swapped for a not-ready version. If none is shown,
			// CreateOrDestroyBubbles creates one later when its checks allow.
			BubbleInfo pBubbleInfo = GetBubbleInfoForFirstBubbleOfType( (int)BubbleType.BuildingUpgrade );
			if ( pBubbleInfo != null )
			{
				DestroyBubble( pBubbleInfo );
				AddBubble( BubbleFactory.Get.CreateBubble_BuildingUpgrade( this, false ) );
			}

			AudioManager.Get.PlayAudio( AudioClipContexts.Get.Building_TrashedOrder );
		}

		//-------------------------

		public void RushUpgradeRequest()
		{
			m_iMoment_UpgradeReady = TimeManager.Get.GetFutureMomentFromNow( 0 );
			GameSaver.Get.RequestSave( Spec.WorldObjectSaveContext );

			HandleTrashTimerEnded();
		}

		//-------------------------

		public bool CanTrashUpgradeRequirements()
		{
			return ( TryGetForcedUpgradeRequirementResources( true ) == null );
		}

		//-------------------------

		public void SetNewUpgradeCostAndReward()
		{
			CalculateUpgradeCostAndReward();
		}

		//-------------------------

		public virtual bool CanShowResourceOrderBoard()
		{
			return true;
		}

		//-------------------------

		public int GetOrderID()
		{
			return m_iNumTimesUpgradeResourcesCalculated;
		}

		//-------------------------

		public void ClearETPTCache()
		{
			m_iCachedUserLevelForETPT = -1;
		}

		#endregion // Upgrade Orders

		#region Visuals & Animations

		public void ShowVisuals( string strVisualID )
		{
			if ( View != null )
				View.ShowVisuals( strVisualID );
		}

		//-------------------------

		public void HideVisuals( string strVisualID )
		{
			if ( View != null )
				View.HideVisuals( strVisualID );
		}

		//-------------------------

		public HashSet<string> GetAvailableAnimations()
		{
			return GetAvailableAnimations( GetCurrentArtPhase() );
		}

		//-------------------------

		public HashSet<string> GetAvailableAnimations( WorldObject.Phase ePhase )
		{
			HashSet<string> set_strAnimations = new HashSet<string>();

			foreach ( WorldObjectPedFlowPointSpec pPoint in PedFlowSpec.GetPointsForPhase( ePhase ) )
			{
				if ( pPoint.AnimGraph != null )
					set_strAnimations.UnionWith( pPoint.AnimGraph.GetNodes() );
			}

			return set_strAnimations;
		}

		//-------------------------

		public bool HasAnimationAvailable( string strAnimationGraphId )
		{
			foreach ( WorldObjectPedFlowPointSpec pPoint in GetActivePoints( true ) )
			{
				if ( pPoint.AnimGraph != null && pPoint.AnimGraph.Contains( strAnimationGraphId ) )
					return true;
			}

			return false;
		}

		//-------------------------

		public WorldObjectPedFlowPointSpec GetPointWithAnimation( string strAnimation )
		{
			List<WorldObjectPedFlowPointSpec> lst_pPoints = new List<WorldObjectPedFlowPointSpec>();

			foreach ( WorldObjectPedFlowPointSpec pPoint in GetActivePoints( true ) )
			{
				if ( pPoint.AnimGraph != null && pPoint.AnimGraph.Contains( strAnimation ) )
					lst_pPoints.Add( pPoint );
			}

			if ( lst_pPoints.Count > 0 )
				return Extensions_Randomization.GetRandomMember( lst_pPoints );

			return null;
		}

		#endregion // Visuals & Animations

		#region BubbleMethods

		/// <summary>
		/// Decides what a tap does, in priority order. In the home world a tap first collects a
		/// help-received bubble; nothing happens in a locked zone; a pending construction or
		/// restore is completed; an idle building collects its first collectible bubble; otherwise
		/// the building is selected if the spec allows. In another non-NPC world the building is
		/// selected only if it can be helped. Audio plays only when the building becomes selected.
		/// </summary>
		public override void HandleInput_TouchDown( out bool bObjectShouldBecomeSelected )
		{
			bool bFeatureAvailable = ( FeatureAvailable() );

			if ( GameLogic.Get.IsInHomeWorld() && bFeatureAvailable )
			{
				if ( IsShowingBubbleOfType( (int)BubbleType.BuildingHelpReceived_Construction ) || IsShowingBubbleOfType( (int)BubbleType.BuildingHelpReceived_Order ))
				{
					TryCollectFirstCollectibleBubble();
					bObjectShouldBecomeSelected = false;
				}
				else if( WorldMapExpansionManager.Get.IsZoneLocked(WorldMap.Get.GetZoneID( m_vGridLocation )))
				{
					bObjectShouldBecomeSelected = false;
				}
				else if ( m_eState == BuildingState.WaitingForConstructionCompletion )
				{
					FinishConstruction( false, false );
					bObjectShouldBecomeSelected = false;
				}
				else if ( m_eState == BuildingState.WaitingForRestoreCompletion )
				{
					FinishRestore();
					bObjectShouldBecomeSelected = false;
				}
				else if ( m_eState == BuildingState.Idle && TryCollectFirstCollectibleBubble() )
				{
					bObjectShouldBecomeSelected = false;

					// Returns early, so collecting a bubble plays no tap sound.
					return;
				}
				else
				{
					bObjectShouldBecomeSelected = IsInteractableByClicking();
				}
			}
			else if ( !GameLogic.Get.IsInNPCWorld() && bFeatureAvailable )
			{
				if ( IsHelpable_Construction() || IsHelpable_Order() )
				{
					bObjectShouldBecomeSelected = true;
				}
				else
					bObjectShouldBecomeSelected = false;
			}
			else
			{
				bObjectShouldBecomeSelected = false;
			}

			if ( bObjectShouldBecomeSelected )
			{
				if ( ShouldPlayOnTouchAudio_Idle() )
				{
					PlayAudioClipContext_OnTouch();
				}
				else if ( ShouldPlayOnTouchAudio_Constructing() )
				{
					AudioManager.Get.PlayAudio( AudioClipContexts.Get.Building_Tap_Constructing );
				}
			}
		}

		//-------------------------

		public override bool IsCurrentlyWalkable()
		{
			return IsConstructed();
		}

		//-------------------------

		public override bool IsInteractableByClicking()
		{
			return Spec.Selectable;
		}

		//-------------------------

		public void AddBubble( BubbleInfo pBubbleInfo, bool bFromRestore = false )
		{
			m_lst_pBubbleInfos = ( m_lst_pBubbleInfos != null ) ? new List<BubbleInfo>( m_lst_pBubbleInfos ) : new List<BubbleInfo>();
			m_lst_pBubbleInfos.Add( pBubbleInfo );

			if ( pBubbleInfo.BubbleType == (int)BubbleType.ProductionGood )
			{
				if ( m_lst_pBubbleInfos_ProductionGoods == null )
					m_lst_pBubbleInfos_ProductionGoods = new List<BubbleInfo>();

				m_lst_pBubbleInfos_ProductionGoods.Add( pBubbleInfo );

				if ( !bFromRestore )
					GameSaver.Get.RequestSave( Spec.WorldObjectSaveContext );
			}

			View.RegisterBubbleView( pBubbleInfo.BubbleView );
		}

		//-------------------------

		public List<BubbleInfo> GetAllProductionGoodBubbles()
		{
			return m_lst_pBubbleInfos_ProductionGoods;
		}

		//-------------------------

		public ResourceCollection GetResourceRequirementForUpgrade()
		{
			return m_pUpgradeCost;
		}

		//-------------------------

		public bool TryCollect_Bubble_ProductionGood( BubbleView pBubbleView )
		{
			return TryCollectBubble( pBubbleView );

		}

		//--------------------------------

		public bool TryCollect_Bubble_HarvestReady( BubbleView pBubbleView )
		{
			return TryCollectBubble( pBubbleView );
		}

		//--------------------------------

		public bool TryCollect_Bubble_HelpReceived( BubbleView pBubbleView )
		{
			if ( !TryCollectFirstCollectibleBubble() )
			{
				ToolManager.Get.DeactivateActiveTools();
				ToolManager.Get.GetTool<Tool_InteractWithObject>().Configure( this, false );
				ToolManager.Get.ActivateTool<Tool_InteractWithObject>();
			}
			return true;
		}

		//-------------------------

		public override void Destroy()
		{
			if ( m_lst_pResidents != null )
			{
				foreach ( Person pPerson in m_lst_pResidents )
					PersonManager.Get.DestroyPerson( pPerson );
			}

			//-------------------------

			if ( m_lst_pBubbleInfos != null )
			{
				List<BubbleInfo> lst_pTempBubbleInfos = new List<BubbleInfo>( m_lst_pBubbleInfos );
				foreach ( BubbleInfo pInfo in lst_pTempBubbleInfos )
					DestroyBubble( pInfo, true );
			}

			//-------------------------

			if ( UniqueInteractiveDecorationInstanceID != -1)
				InteractiveDecorationStructureManager.Get.RemoveInteractiveDecorationStructure( UniqueInteractiveDecorationInstanceID );

			if ( HasProductionStructure() )
				ProductionStructureManager.Get.RemoveProductionStructure( UniqueProductionStructureInstanceID );

			base.Destroy();

			//-------------------------

			if ( GameLogic.Get.ShuttingDown == false )
				UpdateNeighbors();
		}

		//-------------------------

		public bool IsShowingBubbleOfType( int iBubbleType )
		{
			return ( GetBubbleInfoForFirstBubbleOfType( iBubbleType ) != null );
		}

		//-------------------------

		public BubbleInfo GetBubbleInfoForFirstBubbleOfType( int iBubbleType )
		{
			if ( m_lst_pBubbleInfos != null )
			{
				int iNumBubbles = m_lst_pBubbleInfos.Count;
				for ( int i = 0 ; i < iNumBubbles ; ++i )
				{
					BubbleInfo pInfo = m_lst_pBubbleInfos[i];

					if ( pInfo.BubbleType == iBubbleType )
						return pInfo;
				}
			}

			return null;
		}

		//-------------------------

		public void DestroyFirstBubbleOfType( int iBubbleType )
		{
			// Does nothing when no bubble of the type exists.
			BubbleInfo pInfo = GetBubbleInfoForFirstBubbleOfType( iBubbleType );

			if ( pInfo != null )
				DestroyBubble( GetBubbleInfoForFirstBubbleOfType( iBubbleType ) );
		}

		//-------------------------

		public virtual bool TryCollectBubble( BubbleView pBubbleView )
		{
			if ( m_lst_pBubbleInfos != null )
			{
				foreach ( BubbleInfo pBubbleInfo in m_lst_pBubbleInfos )
				{
				if ( pBubbleInfo.BubbleView == pBubbleView )
					{
						if ( pBubbleInfo.BubbleType == (int)BubbleType.ProductionGood )
						{
							ResourceCollection pResources = pBubbleInfo.ResourceCollection;

							// If the production reward cannot be collected, the bubble stays and
							// false is returned.
							if ( GameUtility.TryCollectRewardForProducingGood(pResources, this) == false )
								return false;

							DestroyBubble( pBubbleInfo );

							// The remaining production-good bubbles are renumbered from 0 in list
							// order, and only the first gets a glow. Collecting bubble 0 of three
							// moves the others from indices 1 and 2 to 0 and 1.
							int iCode = 0;
							foreach ( BubbleInfo pInfo in m_lst_pBubbleInfos )
							{
								if ( pInfo.BubbleType == (int)BubbleType.ProductionGood )
								{
									pInfo.BubbleView.RefreshLocationIndex( iCode );
									if ( iCode == 0 )
									{
										pInfo.BubbleView.CreateGlow();
									}
									iCode++;
								}
							}
						}
						else if ( pBubbleInfo.BubbleType == (int)BubbleType.PeriodicResourceCollection )
						{
							ResourceCollection pResources = GetGeneratedResources();
							bool bHasSomeResources = false;
							// The bubble is collected only if at least one generated resource
							// count is positive. Otherwise it stays, and the method falls through
							// to true.
							foreach(string cod in pResources.GetResourceCodes())
							{
								if ( pResources.GetResourceCount(cod) > 0 )
								{
									bHasSomeResources = true;
									break;
								}
							}

							if(bHasSomeResources)
							{
							RALREVANEngine.Get.StartCoroutine( RALREVAN.WB2D.WorldObjectManager.Get.TrackCoroutine( HandleResourceCollection( pResources, pBubbleInfo ) ) );
							// The bubble is removed from the list directly and the collecting flag
							// set. HandleResourceCollection destroys the bubble itself, and that
							// second removal finds nothing.
							m_lst_pBubbleInfos.Remove( pBubbleInfo );
							m_bIsCollectingResources = true;
							}
						}
						else if ( pBubbleInfo.BubbleType == (int)BubbleType.BuildingUpgrade )
						{
							// Order, help-flag, landmark, achievement and busy bubbles cannot be
							// collected by tap. Returning false lets
							// TryCollectFirstCollectibleBubble move on to the next bubble.
							return false;
						}
						else if( pBubbleInfo.BubbleType == (int)BubbleType.BuildingHelpFlag )
						{
							return false;
						}
						else if( pBubbleInfo.BubbleType == (int)BubbleType.LandmarkRestorable )
						{
							return false;
						}
						else if( pBubbleInfo.BubbleType == (int)BubbleType.AchievementCompleted )
						{
							return false;
						}
						else if( pBubbleInfo.BubbleType == (int)BubbleType.ProductionStructureBusy )
						{
							return false;
						}
						else if ( pBubbleInfo.BubbleType == (int)BubbleType.BuildingHelpReceived_Construction )
						{
							RALREVANEngine.Get.StartCoroutine( BuildingConstructionHelpManager.Get.TrackCoroutine( BuildingConstructionHelpManager.Get.SendThankYouNoteAndDeleteHelpTask( this ) ) );
							DestroyBubble( pBubbleInfo );
							return true;
						}
						else if ( pBubbleInfo.BubbleType == (int)BubbleType.BuildingHelpReceived_Order )
						{
							RALREVANEngine.Get.StartCoroutine( BuildingOrderHelpManager.Get.TrackCoroutine( BuildingOrderHelpManager.Get.SendThankYouNote( this ) ) );
							DestroyBubble( pBubbleInfo );
							return true;
						}

						break;
					}
				}
			}
			return true;
		}

		//-------------------------

		protected virtual IEnumerator HandleResourceCollection( ResourceCollection pResources, BubbleInfo pBubbleInfo, bool bSuppressDoobers = false )
		{
			if ( !bSuppressDoobers )
				ResourceDooberManager.Get.CreateResourceDoobersAtWorldObject( this, pResources, "PeriodicBuildingResourceCollection", true );

			RandomResourceSpawnManager.Get.Notify_PeriodicResourcesCollected( this );
			ResetResourceGeneration( false );
			DestroyBubble( pBubbleInfo );

			m_bIsCollectingResources = false;
			yield break;
		}

		//-------------------------

		protected virtual bool TryCollectFirstCollectibleBubble()
		{
			if ( m_lst_pBubbleInfos != null )
			{
				int iNumBubbles = m_lst_pBubbleInfos.Count;
				for ( int i = 0 ; i < iNumBubbles ; ++i )
				{
					if ( TryCollectBubble( m_lst_pBubbleInfos[i].BubbleView ) )
						return true;
				}
			}

			return false;
		}

		//-------------------------

		protected virtual void DestroyBubble( BubbleInfo pBubbleInfo, bool bBuildingDestroyed = false )
		{
			if ( View != null )
				View.UnregisterBubbleView( pBubbleInfo.BubbleView );

			pBubbleInfo.Destroy();

			m_lst_pBubbleInfos = new List<BubbleInfo>( m_lst_pBubbleInfos );
			m_lst_pBubbleInfos.Remove( pBubbleInfo );

			if ( m_lst_pBubbleInfos_ProductionGoods != null && m_lst_pBubbleInfos_ProductionGoods.Remove( pBubbleInfo ) )
				GameSaver.Get.RequestSave( Spec.WorldObjectSaveContext );
		}

		#endregion // BubbleMethods

		#region Help

		/// <summary>
		/// A help-received bubble is added at most once and replaces any periodic-collection bubble
		/// and order bubble. Those two types are destroyed one each.
		/// </summary>
		public void CreateHelpReceivedBubble_Order()
		{
			if ( !IsShowingBubbleOfType( (int)BubbleType.BuildingHelpReceived_Order ) )
				AddBubble( BubbleFactory.Get.CreateBubble_HelpReceived( this, BubbleType.BuildingHelpReceived_Order ) );

			DestroyFirstBubbleOfType( (int)BubbleType.PeriodicResourceCollection );
			DestroyFirstBubbleOfType( (int)BubbleType.BuildingUpgrade );
		}

		//-------------------------

		public void CreateHelpReceivedBubble_Construction()
		{
			if ( !IsShowingBubbleOfType( (int)BubbleType.BuildingHelpReceived_Construction ) )
				AddBubble( BubbleFactory.Get.CreateBubble_HelpReceived( this, BubbleType.BuildingHelpReceived_Construction ) );

			DestroyFirstBubbleOfType( (int)BubbleType.PeriodicResourceCollection );
			DestroyFirstBubbleOfType( (int)BubbleType.BuildingUpgrade );
		}

		//-------------------------

		protected bool IsHelpable_Construction()
		{
			return ( IsConstructing() && BuildingConstructionHelpManager.Get.IsBuildingHelpable( this ) );
		}

		//-------------------------

		protected bool IsHelpable_Order()
		{
			return ( IsConstructed() && BuildingOrderHelpManager.Get.IsBuildingHelpable( this ) );
		}

		#endregion // Help

		#region Local Notifications

		/// <summary>
		/// Schedules again the completion notification that matches a timed phase that is still
		/// running. Other states need none.
		/// </summary>
		public void ScheduleNotificationsPostRestore()
		{
			if ( m_eState == BuildingState.Constructing )
				LocalNotification_BuildingComplete();
			else if ( m_eState == BuildingState.Restoring )
				LocalNotification_LandmarkRestore();
		}

		//-------------------------

		protected virtual void LocalNotification_BuildingComplete()
		{
		}

		//-------------------------

		protected virtual void LocalNotification_RentReady()
		{
		}

		//-------------------------

		protected virtual void LocalNotification_CancelBuildingComplete()
		{
		}

		//-------------------------

		protected virtual void LocalNotification_LandmarkRestore()
		{
		}

		#endregion // Local Notifications

		#region PedFlow

		/// <summary>
		/// The pedestrian-flow overrides below each take the base result and keep only the parts
		/// enabled by the selected decal visual IDs. This way decal choices add or remove points,
		/// crossings, paths and nodes.
		/// </summary>
		public override List<WorldObjectPedFlowPointSpec> GetActivePoints( bool bIgnoreReservedPoints = true )
		{
			List<WorldObjectPedFlowPointSpec> lst_pPoints = base.GetActivePoints( bIgnoreReservedPoints );
			int iNumPoints = lst_pPoints.Count;

			List<WorldObjectPedFlowPointSpec> lst_pEnabledPoints = new List<WorldObjectPedFlowPointSpec>( iNumPoints );
			for ( int i = 0 ; i < iNumPoints ; ++i )
			{
				WorldObjectPedFlowPointSpec pPoint = lst_pPoints[i];
				if ( pPoint.IsEnabled( m_set_strSelectedDecal_VisualIDs ) )
					lst_pEnabledPoints.Add( pPoint );
			}

			return lst_pEnabledPoints;
		}

		//-------------------------

		public override List<WorldObjectPedFlowCrossingSpec> GetActiveCrossings()
		{
			List<WorldObjectPedFlowCrossingSpec> lst_pCrossings = base.GetActiveCrossings();
			int iNumCrossings = lst_pCrossings.Count;

			List<WorldObjectPedFlowCrossingSpec> lst_pEnabledCrossings = new List<WorldObjectPedFlowCrossingSpec>( iNumCrossings );
			for ( int i = 0 ; i < iNumCrossings ; ++i )
			{
				WorldObjectPedFlowCrossingSpec pCrossing = lst_pCrossings[i];
				if ( pCrossing.IsEnabled( m_set_strSelectedDecal_VisualIDs ) )
					lst_pEnabledCrossings.Add( pCrossing );
			}

			return lst_pEnabledCrossings;
		}

		//-------------------------

		public override bool TryGetActiveCrossing( int iID, out WorldObjectPedFlowCrossingSpec pCrossingSpec )
		{
			// Short-circuit evaluation means IsEnabled runs only on a crossing the base actually
			// found.
			return ( base.TryGetActiveCrossing( iID, out pCrossingSpec ) && pCrossingSpec.IsEnabled( m_set_strSelectedDecal_VisualIDs ) );
		}

		//-------------------------

		public override List<WorldObjectPedFlowPathSpec> GetActivePathsFromStartingNode( WorldObjectPedFlowNodeSpec.NodeID startingNodeID )
		{
			List<WorldObjectPedFlowPathSpec> lst_pPaths = base.GetActivePathsFromStartingNode( startingNodeID );
			int iNumPaths = lst_pPaths.Count;

			List<WorldObjectPedFlowPathSpec> lst_pEnabledPaths = new List<WorldObjectPedFlowPathSpec>( iNumPaths );
			for ( int i = 0 ; i < iNumPaths ; ++i )
			{
				WorldObjectPedFlowPathSpec pPath = lst_pPaths[i];
				if ( pPath.IsEnabled( m_set_strSelectedDecal_VisualIDs ) )
					lst_pEnabledPaths.Add( pPath );
			}

			return lst_pEnabledPaths;
		}

		//-------------------------

		public override WorldObjectPedFlowNodeSpec GetActiveNode( WorldObjectPedFlowNodeSpec.NodeID id )
		{
			WorldObjectPedFlowNodeSpec pNode = base.GetActiveNode( id );

			if ( pNode != null && pNode.IsEnabled( m_set_strSelectedDecal_VisualIDs ) )
				return pNode;

			return null;
		}

		//-------------------------

		public override WorldObjectPedFlowPointSpec GetActivePoint( int iId )
		{
			WorldObjectPedFlowPointSpec pPoint = base.GetActivePoint( iId );

			if ( pPoint != null && pPoint.IsEnabled( m_set_strSelectedDecal_VisualIDs ) )
				return pPoint;

			return null;
		}

		//-------------------------

		public override bool DoesActiveCrossingHaveAnActivePath( int iCrossingID )
		{
			WorldObjectPedFlowCrossingSpec pCrossingSpec;
			if ( TryGetActiveCrossing( iCrossingID, out pCrossingSpec ) )
			{
				List<WorldObjectPedFlowPathSpec> lst_pPaths = new List<WorldObjectPedFlowPathSpec>();
				if ( PedFlowSpec.DoesCrossingHavePath( iCrossingID, GetCurrentArtPhase(), lst_pPaths, true ) )
				{
					for ( int i = 0 ; i < lst_pPaths.Count ; ++i )
					{
						if ( lst_pPaths[i].IsEnabled( m_set_strSelectedDecal_VisualIDs ) )
							return true;
					}
				}
			}

			return false;
		}

		//-------------------------

		public override WorldObjectPedFlowPointSpec GetRandomActivePoint()
		{
			WorldObjectPedFlowPointSpec pPoint;
			// This picks at random among the points enabled by the selected decals, and returns
			// null when none is enabled.
			List<WorldObjectPedFlowPointSpec> lst_pEnabledPoints = GetActivePoints( true );
			if ( lst_pEnabledPoints.Count == 0 )
				return null;

			pPoint = Extensions_Randomization.GetRandomMember( lst_pEnabledPoints );

			return pPoint;
		}

		//-------------------------

		public override WorldObjectPedFlowPathSpec GetRandomActivePathFromNode( WorldObjectPedFlowNodeSpec.NodeID nodeID )
		{
			List<WorldObjectPedFlowPathSpec> lst_pEnabledPaths = GetActivePathsFromStartingNode( nodeID );
			if ( lst_pEnabledPaths.Count == 0 )
				return null;

			return Extensions_Randomization.GetRandomMember( lst_pEnabledPaths );
		}

		#endregion // PedFlow

		#region Updating

		/// <summary>
		/// Polls the current phase's end moment and advances the state when it has passed.
		/// Construction and restore move to a waiting state that a tap completes, while an upgrade
		/// levels up directly. The trash timer is checked on every update, whatever the state.
		/// </summary>
		protected override void UpdateImpl( float fDeltaTime )
		{
			switch ( m_eState )
			{
			case BuildingState.Constructing:
				{
					int iTimeLeft = TimeManager.Get.GetTimeUntilMoment( m_iMoment_PhaseComplete, false );
					// Help is cancelled once little time is left. For example, a BuildTime of 600
					// and a threshold of 0.1 cancel an open help task when 60 or fewer units
					// remain.
					int iAssistThreshold = (int)( Spec.BuildTime * Spec.PercentBuildTimeThresholdForAssist );

					if ( iTimeLeft <= iAssistThreshold && BuildingConstructionHelpManager.Get.HasHelpTask( this ) )
					{
						BuildingConstructionHelpManager.Response pResponse = new BuildingConstructionHelpManager.Response();
						RALREVANEngine.Get.StartCoroutine( BuildingConstructionHelpManager.Get.TrackCoroutine( BuildingConstructionHelpManager.Get.CancelHelpTaskForBuilding( this, pResponse ) ) );
					}

					if ( iTimeLeft <= 0 )
					{
						WorldObject.Phase eOldPhase = GetCurrentArtPhase();
						m_eState = BuildingState.WaitingForConstructionCompletion;

						// Art level 0 matches what UpdateVisuals uses for both construction
						// states.
						View.SetVisualStateFromObjectState( m_eState, 0, true, true );
						HandleSpecChange( eOldPhase );

						AudioManager.Get.PlayAudio( AudioClipContexts.Get.BuildingWaitingForCompletion );
						AudioManager.Get.RemoveGridLocationFromWorldAudio( AudioClipContexts.Get.BuildingConstructing_Proximity, Extensions_Vectors.ToV2I( GameUtility.GetWorldObjectCenterGridPosition( this ) ), true );

						LocalNotification_CancelBuildingComplete();
						GameSaver.Get.RequestSave( Spec.WorldObjectSaveContext );
					}
				}
				break;
			case BuildingState.Restoring:
				{
					int iTimeLeft = TimeManager.Get.GetTimeUntilMoment( m_iMoment_PhaseComplete, false );
					if ( iTimeLeft <= 0 )
					{
						WorldObject.Phase eOldPhase = GetCurrentArtPhase();
						m_eState = BuildingState.WaitingForRestoreCompletion;

						View.SetVisualStateFromObjectState( m_eState, GetCurrentArtLevel() + 1, true, true );
						HandleSpecChange( eOldPhase );

						AudioManager.Get.PlayAudio( AudioClipContexts.Get.BuildingWaitingForCompletion );
						AudioManager.Get.RemoveGridLocationFromWorldAudio( AudioClipContexts.Get.BuildingConstructing_Proximity, Extensions_Vectors.ToV2I( GameUtility.GetWorldObjectCenterGridPosition( this ) ), true );

						GameSaver.Get.RequestSave( Spec.WorldObjectSaveContext );
					}
				}
				break;
			case BuildingState.Upgrading:
				{
					int iTimeLeft = TimeManager.Get.GetTimeUntilMoment( m_iMoment_PhaseComplete, false );
					if ( iTimeLeft <= 0 )
						UpdateForUpgrade();
				}
				break;
			}

			if ( m_bWaitingOnUpgradeReady && TimeManager.Get.HasMomentBeenReached( m_iMoment_UpgradeReady ) )
				HandleTrashTimerEnded();
		}

		//-------------------------

		protected override void CulledUpdate( float fDeltaTime )
		{
			UpdateExistingBubbles( fDeltaTime );
			CreateOrDestroyBubbles();
		}

		//-------------------------

		private void UpdateExistingBubbles( float fDeltaTime )
		{
			if ( m_lst_pBubbleInfos != null )
			{
				for ( int i = 0 ; i < m_lst_pBubbleInfos.Count ; ++i )
					m_lst_pBubbleInfos[i].BubbleView.Update( fDeltaTime );
			}
		}

		//-------------------------

		protected virtual void CreateOrDestroyBubbles()
		{
			if ( GameLogic.Get.IsInHomeWorld() )
			{
				if ( m_eState == BuildingState.Idle )
				{
					if ( !m_bActivated )
						return;

					if ( IsShowingBubbleOfType( (int)BubbleType.BuildingHelpReceived_Construction ) || IsShowingBubbleOfType( (int)BubbleType.BuildingHelpReceived_Order ) )
						return;

					if ( m_pResourceGenerator != null && !m_bIsCollectingResources && !IsShowingBubbleOfType( (int)BubbleType.PeriodicResourceCollection ) && m_pResourceGenerator.AreResourcesCollectible() )
					{
						// xp is left out when choosing the resource code, and the bubble shows the
						// first remaining code.
						List<string> lst_strResourceCodes = GameUtility.GetResourceCodesExcept( GetGeneratedResources(), new string[] { "xp" } );

						if ( CanPlayResourceCollectionReadyAudio() )
							AudioManager.Get.PlayOneShotWorldAudio( AudioClipContexts.Get.Building_PeriodicResourcesReady, "Building_PeriodicResourcesReady",
								new Vector2i[] { Extensions_Vectors.ToV2I( GameUtility.GetWorldObjectCenterGridPosition( this ) ) } );

						AddBubble( BubbleFactory.Get.CreateBubble_PeriodicResourceGeneration( this, lst_strResourceCodes[0] ) );
					}

					// Landmarks never show order bubbles. The manager decides whether to show or
					// hide the order bubble, and a shown bubble uses the ready form only when no
					// trash wait is running.
					if ( CanUpgrade() && string.IsNullOrEmpty( Spec.LandmarkStructure ) )
					{
						if ( !IsShowingBubbleOfType( (int)BubbleType.BuildingUpgrade ) && m_pUpgradeCost != null )
						{
							if ( BuildingUpgradeManager.Get.ShouldShowBuildingUpgradeBubble( this ) )
								AddBubble( BubbleFactory.Get.CreateBubble_BuildingUpgrade( this, UpgradeReady() ) );
						}
						else if ( IsShowingBubbleOfType( (int)BubbleType.BuildingUpgrade ) )
						{
							BubbleInfo pOrderBubble = GetBubbleInfoForFirstBubbleOfType( (int)BubbleType.BuildingUpgrade );
							if ( !BuildingUpgradeManager.Get.ShouldShowBuildingUpgradeBubble( this ) )
								DestroyBubble( pOrderBubble );
						}
					}

					CreateLandmarkBubbleIfNecessary();
				}
			}
			else if ( !GameLogic.Get.IsInNPCWorld() )
			{
				if ( IsHelpable_Construction() )
				{
					if ( !IsShowingBubbleOfType( (int)BubbleType.BuildingHelpFlag ) )
						AddBubble( BubbleFactory.Get.CreateBubble_HelpFlag( this ) );
				}
				else if ( IsHelpable_Order() )
				{
					// Construction is finished with the reward and build-complete actions
					// suppressed.
					if ( IsConstructing() )
					{
						m_iMoment_PhaseComplete = TimeManager.Get.GetFutureMomentFromNow( 0 );
						FinishConstruction( true, true );
					}
					else if ( IsWaitingForConstructionCompletion() )
					{
						FinishConstruction( true, true );
					}

					if ( !IsShowingBubbleOfType( (int)BubbleType.BuildingHelpFlag ) )
						AddBubble( BubbleFactory.Get.CreateBubble_HelpFlag( this ) );
				}
				else if ( IsShowingBubbleOfType( (int)BubbleType.BuildingHelpFlag ) )
				{
					BubbleInfo pHelpFlagBubble = GetBubbleInfoForFirstBubbleOfType( (int)BubbleType.BuildingHelpFlag );
					DestroyBubble( pHelpFlagBubble );
				}
			}
		}

		//-------------------------

		protected virtual void CreateLandmarkBubbleIfNecessary()
		{
			if ( !string.IsNullOrEmpty( Spec.LandmarkStructure ) )
			{
				LandmarkSpec pLandmarkSpec = LandmarkSpecManager.Get.GetLandmarkSpec( Spec.LandmarkStructure );

				if ( FeatureAvailable() && !IsRestored() && pLandmarkSpec.Restorable )
				{
					int iUserLevel = LevelManager.Get.GetLevel( "xp", false );

					bool bShowBubble;
					if ( iUserLevel > pLandmarkSpec.LevelUnlocked )
						bShowBubble = true;
					else if ( iUserLevel == pLandmarkSpec.LevelUnlocked )
						bShowBubble = !Menu_LevelUp.Get.Showing && !LevelUpManager.Get.IsPresenting() && !LevelUpManager.Get.HasQueuedLevelUp();
					else
						bShowBubble = false;

					if ( bShowBubble && !IsShowingBubbleOfType( (int)BubbleType.LandmarkRestorable ) )
					{
						AddBubble( BubbleFactory.Get.CreateBubble_GenericBouncing( (int)BubbleType.LandmarkRestorable, this, new BubbleView.del_Action( OnClick_LandmarkRestorable ) ) );
						HUDEventManager.Get.EnableEvent( (int)HUDEventManager.EventType.LandmarkRestorable, this );
					}
				}
			}
		}

		//-------------------------

		protected virtual void UpdateForUpgrade()
		{
			WorldObject.Phase eOldPhase = GetCurrentArtPhase();

			m_eState = BuildingState.Idle;
			m_iLevel++;
			m_lAlternateCostSpentOnLevel = 0;
			m_iSubLevelSteps = 0;
			m_fSubLevelProgress = 0.0f;

			if ( m_pResourceGenerator != null )
				m_pResourceGenerator.SetLevel( m_iLevel );

			if ( !SimulationManager.Get.ShouldSuppressBuildingVisualUpdates() )
			{
				View.SetVisualStateFromObjectState( m_eState, GetCurrentArtLevel(), true, true );
				HandleSpecChange( eOldPhase );
				GetSelectableDecals( JSONData.Get.Menus_WB.DecalSelection.NumSelectableDecals );
			}

			TurnOnAudio_IdleProximity();
			PerformLevelChanges();

			GameSaver.Get.RequestSave( Spec.WorldObjectSaveContext );
		}

		//-------------------------

		protected virtual void PerformLevelChanges()
		{
		}

		#endregion // Updating

		#region World Building Construction

		/// <summary>
		/// Walks the ring of tiles just outside the footprint, starting below its corner at y - 1
		/// and going South, East, North, then West. For a 2×1 footprint at (x, y), the count is 2·2
		/// + 2·1 + 4 = 10 tiles, x-1..x+2 by y-1..y+1 minus the footprint. Each land tile in an
		/// unlocked or special zone gets a new border if empty, or an existing border is adopted
		/// once.
		/// </summary>
		public void CreateBorderObjects()
		{
			//-------------------------

			Vector2i vLocation = new Vector2i( GridLocation );
			vLocation.y -= 1;

			Vector2i vSize = GetCurrentSize();
			int iNumTimesToPlaceBorder = ( ( vSize.x * 2 ) + ( vSize.y * 2 ) + 4 );

			Direction_2D_Compass eTrazeDirection = Direction_2D_Compass.South;
			int iIndexToShiftTraversal = vSize.x - 1;
			//-------------------------

			if ( m_lst_pBorders != null )
			{
				// The list is emptied but not set to null, so the adoption checks below see no
				// earlier borders.
				m_lst_pBorders.Clear();
			}

			WorldObjectManager pWORM = WorldObjectManager.Get;
			WorldMap pWM = WorldMap.Get;
			for ( int i = 0 ; i < iNumTimesToPlaceBorder ; ++i )
			{
				if ( pWM.IsTileOnMap( vLocation ) &&  ( ( pWM.GetFlagsForCell( vLocation.x, vLocation.y ) & WorldMapFlag.Land) != 0) )
				{
					int iZone = pWM.GetZoneID( vLocation );
					if ( WorldMapExpansionManager.Get.IsZoneUnlocked( iZone ) || WorldMapExpansionManager.Get.IsZoneSpecial( iZone ) )
					{
						BorderObject pBorderObject;

						WorldObject pObjAtCurLocation = pWORM.GetWorldObjectWithFootprintAtGridLocation( vLocation );
						if( pObjAtCurLocation == null )
						{
							pBorderObject = WorldObjectFactory.Get.CreateWorldObject(BorderObject.s_BorderSpec) as BorderObject;

							if ( m_lst_pBorders == null )
								m_lst_pBorders = new List<BorderObject>();
							m_lst_pBorders.Add( pBorderObject );

							pWORM.AddWorldObjectAtLocation( pBorderObject, vLocation, false, true, false );
							pBorderObject.ConnectCrossingsToNeighbors(true);

							// A border records which buildings use it, which lets CleanupBorders
							// unregister this building later.
							pBorderObject.RegisterBuilding(UniqueInstanceID);
						}
						else
						{
							pBorderObject = pObjAtCurLocation as BorderObject;

							if( pBorderObject != null)
							{
								if ( m_lst_pBorders == null )
								{
									m_lst_pBorders = new List<BorderObject>();
									m_lst_pBorders.Add( pBorderObject );

									pBorderObject.RegisterBuilding(UniqueInstanceID);
								} else if( !m_lst_pBorders.Contains( pBorderObject ) )
								{
									m_lst_pBorders.Add( pBorderObject );
									pBorderObject.RegisterBuilding(UniqueInstanceID);
								}
							}
						}
					}
				}

				switch ( eTrazeDirection )
				{
				case Direction_2D_Compass.North:
					vLocation.x -= 1;

					if ( i == iIndexToShiftTraversal )
					{
						eTrazeDirection = Direction_2D_Compass.West;
					}
					break;
				case Direction_2D_Compass.South:
					vLocation.x += 1;

					if ( i == iIndexToShiftTraversal )
					{
						eTrazeDirection = Direction_2D_Compass.East;
						iIndexToShiftTraversal = iIndexToShiftTraversal + vSize.y + 1; // do one more since we arent going side to side. we shift one to left or right vs up or down
					}
					break;
				case Direction_2D_Compass.East:
					vLocation.y += 1;

					if ( i == iIndexToShiftTraversal )
					{
						eTrazeDirection = Direction_2D_Compass.North;
						iIndexToShiftTraversal = iIndexToShiftTraversal + vSize.x + 1; // do one more since we arent going side to side. we shift one to left or right vs up or down
					}
					break;
				case Direction_2D_Compass.West:
					vLocation.y -= 1;
					break;
				}
			}
			// An empty list goes back to null, which MacroSortingDepth and CleanupBorders rely on
			// as "no borders".
			if ( m_lst_pBorders != null )
			{
				int iNumBorders = m_lst_pBorders.Count;
				if ( iNumBorders == 0 )
				{
					m_lst_pBorders = null;
				}
			}
		}

		/// <summary>
		/// A building's crossings are destroyed when it leaves its spot, and this override also
		/// releases its borders and records neighbours. HandleSpecChange calls the base method
		/// directly, so phase changes keep the borders.
		/// </summary>
		public override void DestroyConnectedCrossings( bool bIgnoreRoads = false )
		{
			base.DestroyConnectedCrossings( bIgnoreRoads);
			CleanupBorders();
		}

		//-------------------------

		private void CleanupBorders()
		{
			if ( m_lst_pBorders != null )
			{
				int iNumBorders = m_lst_pBorders.Count;
				for ( int i = 0 ; i < iNumBorders ; ++i )
					m_lst_pBorders[i].UnregisterBuilding( UniqueInstanceID );

				m_lst_pBorders = null;
			}

			//-------------------------

			Vector2i vLocation = new Vector2i( GridLocation );
			vLocation.y -= 1;

			Vector2i vSize = GetCurrentSize();
			int iNumTilesToCheck = ( ( vSize.x * 2 ) + ( vSize.y * 2 ) + 4 );

			Direction_2D_Compass eTraceDirection = Direction_2D_Compass.South;
			int iIndexToShiftTraversal = vSize.x - 1;

			WorldObjectManager pWORM = WorldObjectManager.Get;
			WorldMap pWM = WorldMap.Get;

			m_lst_pNeighborBuildingsToCreateBorders.Clear();

			for ( int i = 0 ; i < iNumTilesToCheck ; ++i )
			{
				if ( pWM.IsTileOnMap( vLocation ) )
				{
					BuildingObject pNeighbor = pWORM.GetWorldObjectWithFootprintAtGridLocation( vLocation ) as BuildingObject;
					if ( pNeighbor != null && pNeighbor.Spec.ShouldSpawnBorderObjects && !m_lst_pNeighborBuildingsToCreateBorders.Contains( pNeighbor ) )
						m_lst_pNeighborBuildingsToCreateBorders.Add( pNeighbor );
				}

				switch ( eTraceDirection )
				{
				case Direction_2D_Compass.North:
					vLocation.x -= 1;

					if ( i == iIndexToShiftTraversal )
					{
						eTraceDirection = Direction_2D_Compass.West;
					}
					break;
				case Direction_2D_Compass.South:
					vLocation.x += 1;

					if ( i == iIndexToShiftTraversal )
					{
						eTraceDirection = Direction_2D_Compass.East;
						iIndexToShiftTraversal = iIndexToShiftTraversal + vSize.y + 1;
					}
					break;
				case Direction_2D_Compass.East:
					vLocation.y += 1;

					if ( i == iIndexToShiftTraversal )
					{
						eTraceDirection = Direction_2D_Compass.North;
						iIndexToShiftTraversal = iIndexToShiftTraversal + vSize.x + 1;
					}
					break;
				case Direction_2D_Compass.West:
					vLocation.y -= 1;
					break;
				}
			}
		}

		//-------------------------

		private void UpdateNeighbors()
		{
			if ( m_lst_pNeighborBuildingsToCreateBorders != null )
			{
				int iNumNeighbors = m_lst_pNeighborBuildingsToCreateBorders.Count;
				for ( int i = 0 ; i < iNumNeighbors ; ++i )
					m_lst_pNeighborBuildingsToCreateBorders[i].CreateBorderObjects();

				m_lst_pNeighborBuildingsToCreateBorders.Clear();
			}
		}

		//-------------------------

		public override void Notify_RelocationBegan()
		{
			base.Notify_RelocationBegan();

			UpdateExistingBubbles( 0.0f );

			if ( m_eState == BuildingState.Constructing || m_eState == BuildingState.Restoring )
				AudioManager.Get.RemoveGridLocationFromWorldAudio( AudioClipContexts.Get.BuildingConstructing_Proximity, Extensions_Vectors.ToV2I( GameUtility.GetWorldObjectCenterGridPosition( this ) ), false );

			if ( m_eState == BuildingState.Idle )
				TurnOffAudio_IdleProximity();

			if( m_iUniqueProductionStructureInstanceID != -1 )
				ProductionStructureManager.Get.GetProductionStructure( m_iUniqueProductionStructureInstanceID ).Notify_RelocationBegan();
		}

		//-------------------------

		public override void Notify_Relocated()
		{
			base.Notify_Relocated();

			CreateBorderObjects();
			UpdateNeighbors();

			if ( m_eState == BuildingState.Constructing || m_eState == BuildingState.Restoring )
				AudioManager.Get.PlayLoopedWorldAudio( AudioClipContexts.Get.BuildingConstructing_Proximity, "BuildingConstructing_Proximity", new Vector2i[] { Extensions_Vectors.ToV2I( GameUtility.GetWorldObjectCenterGridPosition( this ) ) } );

			if ( m_eState == BuildingState.Idle )
				TurnOnAudio_IdleProximity();

			if ( m_iUniqueProductionStructureInstanceID != -1 )
				ProductionStructureManager.Get.GetProductionStructure( m_iUniqueProductionStructureInstanceID ).Notify_Relocated();
		}

		//-------------------------

		public override void Notify_RelocationCanceled()
		{
			base.Notify_RelocationCanceled();

			if ( m_eState == BuildingState.Constructing || m_eState == BuildingState.Restoring )
				AudioManager.Get.PlayLoopedWorldAudio( AudioClipContexts.Get.BuildingConstructing_Proximity, "BuildingConstructing_Proximity",
					new Vector2i[] { Extensions_Vectors.ToV2I( GameUtility.GetWorldObjectCenterGridPosition( this ) ) } );

			if ( m_eState == BuildingState.Idle )
				TurnOnAudio_IdleProximity();

			if ( m_iUniqueProductionStructureInstanceID != -1 )
				ProductionStructureManager.Get.GetProductionStructure( m_iUniqueProductionStructureInstanceID ).Notify_RelocationCanceled();
		}

		#endregion // World Building Construction

		#region Art Configurating

		public override WorldObjectArtSpec GetArtSpec()
		{
			return Spec.GetArtSpec( m_iArtConfigIndex );
		}

		//-------------------------

		public void SetArtConfigIndex( int iIndex )
		{
			if ( m_iArtConfigIndex != iIndex )
			{
				m_iArtConfigIndex = iIndex;

				GameSaver.Get.RequestSave( Spec.WorldObjectSaveContext );
			}
		}

		//-------------------------

		public override void RefreshView()
		{
			View.RefreshArtConfig( m_iArtConfigIndex, m_vGridLocation, Flipped, m_bVisualIdsUpdated );
			m_bVisualIdsUpdated = false;
		}

		//-------------------------

		protected int GetCurrentArtLevel()
		{
			return GetArtLevelForGameplayLevel( m_iLevel );
		}

		//-------------------------

		protected WorldObject.Phase GetArtPhaseForLevel( int iGameplayLevel )
		{
			int iArtLevel = GetArtLevelForGameplayLevel( iGameplayLevel );

			if ( IsConstructing() )
				return WorldObject.Phase.CS;

			if ( IsWaitingForConstructionCompletion() )
				return WorldObject.Phase.BF;

			if ( IsUpgrading() )
				return GetUpgradingPhase( iArtLevel );

			if ( IsRestoring() )
				return GetUpgradingPhase( iArtLevel );

			if ( IsWaitingForRestoreCompletion() )
				return GetRestoreFinishedPhase( iArtLevel );

			if ( IsConstructed() )
				return GetLevelPhase( iArtLevel );

			return WorldObject.Phase.L1;
		}

		//-------------------------

		protected virtual int GetArtLevelForGameplayLevel( int iLevel )
		{
			return iLevel;
		}

		//-------------------------

		private bool DoesContainArtPhase( WorldObject.Phase eArtPhase )
		{
			return ( GetArtSpec().GetGridTouchDetectionForPhase( eArtPhase ) != null );
		}

		//-------------------------

		private void SharedConstructor()
		{
			BaseView = WorldObjectFactory.Get.CreateWorldObjectView( Spec, this, false );
		}

		//-------------------------

		private void UpdateVisuals( bool bCreateVFX )
		{
			if ( m_eState == BuildingState.Constructing || m_eState == BuildingState.WaitingForConstructionCompletion )
				View.SetVisualStateFromObjectState( m_eState, 0, bCreateVFX, false );
			else if ( m_eState == BuildingState.Idle )
				View.SetVisualStateFromObjectState( m_eState, GetCurrentArtLevel(), bCreateVFX, false );
			else if ( m_eState == BuildingState.Upgrading || m_eState == BuildingState.Restoring || m_eState == BuildingState.WaitingForRestoreCompletion )
				View.SetVisualStateFromObjectState( m_eState, GetCurrentArtLevel() + 1, bCreateVFX, false );
		}

		//-------------------------

		protected virtual IEnumerator UpdateVisuals_Delayed()
		{
			yield return new WaitForEndOfFrame();

			UpdateVisuals( false );

			if ( CanProduce() )
				ProductionStructureManager.Get.Notify_ProductionStructureBuilt( this );
		}

		//-------------------------

		private void HandleSpecChange( WorldObject.Phase eOldPhase, bool bNotifyToolsOfStateChange = true )
		{
			m_bVisualIdsUpdated = false;

			if ( !SimulationManager.Get.ShouldIgnoreBuildingPhaseChange() )
			{
				UpdateCachedWorldGridLocations( true );
				base.DestroyConnectedCrossings( false );
				ConnectCrossingsToNeighbors( true );
			}

			EventHandler.Get.Notify_WorldObjectChangedState( this, eOldPhase, bNotifyToolsOfStateChange );
		}

		#endregion // Art Configurating

		#region Residents

		/// <summary>
		/// The list is created on first use. Restored residents skip the save request.
		/// </summary>
		public void AddResident( Person pPerson, bool bFromRestore )
		{
			if ( m_lst_pResidents == null )
				m_lst_pResidents = new List<Person>();

			m_lst_pResidents.Add( pPerson );

			if ( bFromRestore == false )
				GameSaver.Get.RequestSave( Spec.WorldObjectSaveContext );
		}

		//-------------------------

		public void Notify_BeginTransition(WorldObject.Phase eOldPhase )
		{
			m_bTransitioningView = true;
		}

		//-------------------------

		public virtual void Notify_FinishTransition()
		{
			m_bTransitioningView = false;

			if ( m_bWaitForFinishConstructionTransition && !SimulationManager.Get.ShouldIgnoreResidentCreation())
				PersonManager.Get.CreateResident( this );
			m_bWaitForFinishConstructionTransition = false;
		}

		#endregion // Residents

		#region Decals

		/// <summary>
		/// Removes the visual from the selected set only. The location map still lists it.
		/// </summary>
		public void RemoveVisualId(string strVisualId)
		{
			m_set_strSelectedDecal_VisualIDs.Remove( strVisualId );
			GameSaver.Get.RequestSave(Spec.WorldObjectSaveContext);
			m_bVisualIdsUpdated = true;
		}

		/// <summary>
		/// Adds a decal and claims its locations. A location already in use has its old visual
		/// removed from the selection, is marked blocked for future offers and is mapped to the new
		/// visual. For example, adding V2 at location A where V1 sits leaves V2 selected, V1
		/// unselected and A blocked.
		/// </summary>
		public void AddVisualId( string strNewVisualID , string[] strLocationIDs )
		{
			if ( m_set_strSelectedDecal_VisualIDs == null )
				m_set_strSelectedDecal_VisualIDs = new HashSet<string>();

			m_set_strSelectedDecal_VisualIDs.Add( strNewVisualID );

			if ( strLocationIDs != null )
			{
				for ( int i = 0; i < strLocationIDs.Length; i++ )
				{
					string strLocationID = strLocationIDs[i];

					if ( m_dct_strLocationIDInUse_to_strVisualIDs != null && m_dct_strLocationIDInUse_to_strVisualIDs.ContainsKey( strLocationID ) )
					{
						string strVisualIdToRemove = m_dct_strLocationIDInUse_to_strVisualIDs[strLocationID];
						m_set_strSelectedDecal_VisualIDs.Remove( strVisualIdToRemove );

						m_set_strBlockedLocationIds.Add( strLocationID );

						m_dct_strLocationIDInUse_to_strVisualIDs[strLocationID] = strNewVisualID;
					}
					else
					{
						AddNewVisualIdAtLocation( strLocationIDs[i], strNewVisualID );
					}
				}
			}

			m_bVisualIdsUpdated = true;
			GameSaver.Get.RequestSave( Spec.WorldObjectSaveContext );

		}

		//-------------------------

		protected virtual bool	PreventDuplicateDecalLocations(){ return true; }

		//-------------------------

		protected virtual void AddNewVisualIdAtLocation( string strLocationId, string strVisualId )
		{
			if ( m_dct_strLocationIDInUse_to_strVisualIDs == null )
			{
				m_dct_strLocationIDInUse_to_strVisualIDs = new Dictionary<string, string>();
			}

			m_dct_strLocationIDInUse_to_strVisualIDs.Add( strLocationId, strVisualId );
		}

		//-------------------------

		public bool ContainsSelectedDecal( string strVisualID )
		{
			if ( m_set_strSelectedDecal_VisualIDs == null )
				return false;

			return m_set_strSelectedDecal_VisualIDs.Contains( strVisualID );
		}

		//-------------------------

		private void GetSelectableDecals( int iNumToSelect )
		{
			m_lst_pNextSelectableDecals.Clear();

			WorldObject.Phase eNextPhase = GetArtPhaseForLevel( m_iLevel + 1 );

			Dictionary<string, List<string>> dct_strLocationID_to_lstVisualIDs = new Dictionary<string, List<string>>();
			Dictionary<string, List<WorldObjectArtAssetSpec>> dct_strVisualID_to_lstAssetSpecs = new Dictionary<string, List<WorldObjectArtAssetSpec>>();
			HashSet<string> set_strCandidateVisualIDs = new HashSet<string>();

			foreach ( WorldObjectArtAssetSpec pAssetSpec in GetArtSpec().ArtAssetSpecs )
			{
				if ( !pAssetSpec.DoesVisualExistInPhase( eNextPhase ) )
					continue;

				if ( pAssetSpec.Selectable )
				{
					// Every selectable asset of a visual is grouped under its visual ID, including
					// assets seen after the visual became a candidate.
					dct_strVisualID_to_lstAssetSpecs.TryGetValueOrInsertAndReturnNew( pAssetSpec.VisualID ).Add( pAssetSpec );

					if ( set_strCandidateVisualIDs.Contains( pAssetSpec.VisualID ) || ContainsSelectedDecal( pAssetSpec.VisualID ) )
						continue;

					bool bLocationBlocked = false;
					// Locations are added to a trial copy and kept only if none of them is
					// blocked. A rejected visual therefore leaves no trace in the location lists.
					Dictionary<string, List<string>> dct_strCandidateLocations = new Dictionary<string, List<string>>( dct_strLocationID_to_lstVisualIDs );

					for ( int i = 0 ; i < pAssetSpec.LocationIDs.Length ; ++i )
					{
						string strLocationID = pAssetSpec.LocationIDs[i];
						dct_strCandidateLocations.TryGetValueOrInsertAndReturnNew( strLocationID ).Add( pAssetSpec.VisualID );

						if ( ( SelectedDecal_LocationIDs.ContainsKey( strLocationID ) && PreventDuplicateDecalLocations() ) || m_set_strBlockedLocationIds.Contains( strLocationID ) )
						{
							bLocationBlocked = true;
							break;
						}
					}

					if ( !bLocationBlocked )
					{
						dct_strLocationID_to_lstVisualIDs = dct_strCandidateLocations;
						set_strCandidateVisualIDs.Add( pAssetSpec.VisualID );
					}
				}
			}

			//-------------------------

			HashSet<string> set_strUnvisitedLocationIDs = new HashSet<string>( dct_strLocationID_to_lstVisualIDs.Keys );

			// Each pass removes either a location or a visual from a location list, so the loop
			// ends. For example, with locations A {v1, v2} and B {v3} and three offers wanted, the
			// first two come from A and B in random order and the third is A's remaining visual.
			while ( m_lst_pNextSelectableDecals.Count < iNumToSelect )
			{
				if ( dct_strLocationID_to_lstVisualIDs.Count == 0 )
					break;

				string strLocationID;
				if ( set_strUnvisitedLocationIDs.Count > 0 )
				{
					strLocationID = Extensions_Randomization.GetRandomMember( new List<string>( set_strUnvisitedLocationIDs ) );
					set_strUnvisitedLocationIDs.Remove( strLocationID );
				}
				else
				{
					strLocationID = Extensions_Randomization.GetRandomMember( new List<string>( dct_strLocationID_to_lstVisualIDs.Keys ) );
				}

				List<string> lst_strVisualIDs = dct_strLocationID_to_lstVisualIDs[strLocationID];
				if ( lst_strVisualIDs.Count == 0 )
				{
					dct_strLocationID_to_lstVisualIDs.Remove( strLocationID );
				}
				else
				{
					string strVisualID = Extensions_Randomization.GetRandomMember( lst_strVisualIDs );
					dct_strLocationID_to_lstVisualIDs[strLocationID].Remove( strVisualID );

					List<WorldObjectArtAssetSpec> lst_pAssetSpecs;
					// A visual listed under several locations is offered once. Later draws of it
					// find its asset group gone and skip it, and its now-empty location is dropped
					// on a later pass.
					if ( !dct_strVisualID_to_lstAssetSpecs.TryGetValue( strVisualID, out lst_pAssetSpecs ) )
						continue;

					dct_strVisualID_to_lstAssetSpecs.Remove( strVisualID );
					m_lst_pNextSelectableDecals.Add( new SelectableDecal( lst_pAssetSpecs ) );

					if ( dct_strLocationID_to_lstVisualIDs[strLocationID].Count == 0 )
						dct_strLocationID_to_lstVisualIDs.Remove( strLocationID );
				}
			}

			GameSaver.Get.RequestSave( Spec.WorldObjectSaveContext );
		}

		#endregion // Decals

		#region Resource Generation & Upgrade Requirements

		public BuildingResourceGenerator GetResourceGeneration()
		{
			return m_pResourceGenerator;
		}

		//-------------------------

		protected virtual ResourceCollection GetGeneratedResources()
		{
			return m_pResourceGenerator.GetResourceCollectionTransaction( GetSubLevelProgress() );
		}

		//-------------------------

		protected virtual void	ResetResourceGeneration( bool bFinishedConstructing )
		{
			m_pResourceGenerator.Reset( bFinishedConstructing );

			if ( ( bFinishedConstructing && m_eState == BuildingState.Idle ) || m_eState == BuildingState.Idle )
				LocalNotification_RentReady();

			GameSaver.Get.RequestSave( Spec.WorldObjectSaveContext );
		}

		//-------------------------

		public int GetEstimatedProductionTimeForNextLevel()
		{
			ResourceCollection pRaw = ResourceManager.Get.GetResourcesNeededToCompleteTransaction( GetResourceRequirementForUpgrade(), false );

			return ProductionPipelineManager.Get.GetEstimatedProductionTimeToGenerateResources( pRaw );
		}

		#endregion // Resource Generation & Upgrade Requirements

		#region Handling Order Trashing

		/// <summary>
		/// Ends a trash wait and replaces any shown order bubble with its ready form.
		/// </summary>
		public void HandleTrashTimerEnded()
		{
			m_bWaitingOnUpgradeReady = false;

			BubbleInfo pBubbleInfo = GetBubbleInfoForFirstBubbleOfType( (int)BubbleType.BuildingUpgrade );

			if ( pBubbleInfo != null )
			{
				DestroyBubble( pBubbleInfo );

				AddBubble(BubbleFactory.Get.CreateBubble_BuildingUpgrade( this, true ) );
			}
		}

		#endregion // Handing Order Trashing

		#region Derived Interface Methods

		/// <summary>
		/// An asset is shown only when its visual ID is among the selected decals.
		/// </summary>
		public virtual bool AssetIsActive( WorldObjectArtAssetSpec pAsset )
		{
			return ContainsSelectedDecal( pAsset.VisualID );
		}

		//-------------------------

		public virtual ResourceCollection GetMaxGeneratedResources()
		{
			return m_pResourceGenerator.GetMaxResourcesGenerated(GetSubLevelProgress());
		}

		//-------------------------

		public ResourceCollection GetBuildingUpgradeReward()
		{
			return m_pUpgradeReward;
		}

		//-------------------------

		#endregion // Derived Interface Methods

		#region Audio

		public void PlayAudioClipContext_OnTouch()
		{
			int iAudioClipContext = AudioManager.Get.GetAudioClipContext( Spec.AudioClipContextOnTouch );
			if ( iAudioClipContext != -1 )
				AudioManager.Get.PlayAudio( iAudioClipContext );
		}

		//-------------------------

		public void	TurnOnAudio_IdleProximity()
		{
			if ( !m_bPlayingIdleAudio )
			{
				int iAudioClipContext = AudioManager.Get.GetAudioClipContext( Spec.AudioClipContextIdleProximity );
				if ( iAudioClipContext != -1 )
				{
					m_bPlayingIdleAudio = true;

					AudioManager.Get.PlayLoopedWorldAudio( iAudioClipContext, "Building_IdleProximity", new Vector2i[] { Extensions_Vectors.ToV2I( GameUtility.GetWorldObjectCenterGridPosition( this ) ) } );
				}
			}
		}

		//-------------------------

		public void TurnOffAudio_IdleProximity()
		{
			if ( m_bPlayingIdleAudio )
			{
				int iAudioClipContext = AudioManager.Get.GetAudioClipContext( Spec.AudioClipContextIdleProximity );
				if ( iAudioClipContext != -1 )
				{
					m_bPlayingIdleAudio = false;

					AudioManager.Get.RemoveGridLocationFromWorldAudio( iAudioClipContext, Extensions_Vectors.ToV2I( GameUtility.GetWorldObjectCenterGridPosition( this ) ), true );
				}
			}
		}

		//-------------------------

		protected virtual bool ShouldPlayOnTouchAudio_Idle()
		{
			return IsIdle();
		}

		//-------------------------

		protected virtual bool ShouldPlayOnTouchAudio_Constructing()
		{
			return ( IsConstructing() || IsRestoring() );
		}

		//-------------------------

		protected virtual bool CanPlayResourceCollectionReadyAudio()
		{
			return true;
		}

		#endregion // Audio

		#region Bubble Handlers

		/// <summary>
		/// Hook gating tap handling and landmark bubbles. It returns true here.
		/// </summary>
		public virtual bool FeatureAvailable()
		{
			return true;
		}

		//-------------------------

		public bool OnClick_LandmarkRestorable( BubbleView pView )
		{
			ToolManager.Get.DeactivateActiveTools();
			ToolManager.Get.GetTool<Tool_InteractWithObject>().Configure( this, true );
			ToolManager.Get.ActivateTool<Tool_InteractWithObject>();
			TutorialManager.Get.Notify_WorldObjectSelected( this );

			return true;
		}

		//-------------------------

		public virtual bool OnClick_AchievementCompleted( BubbleView pView )
		{
			ToolManager.Get.DeactivateActiveTools();
			ToolManager.Get.GetTool<Tool_InteractWithObject>().Configure( this, true );
			ToolManager.Get.ActivateTool<Tool_InteractWithObject>();
			TutorialManager.Get.Notify_WorldObjectSelected( this );

			return true;
		}

		//-------------------------

		public virtual bool OnClick_UnreadMessages( BubbleView pView )
		{
			ToolManager.Get.DeactivateActiveTools();
			ToolManager.Get.GetTool<Tool_InteractWithObject>().Configure( this, true );
			ToolManager.Get.ActivateTool<Tool_InteractWithObject>();
			TutorialManager.Get.Notify_WorldObjectSelected( this );

			return true;
		}

		#endregion // Bubble Handlers

		#region Upgrading

		/// <summary>
		/// The old cost is passed to the pipeline before it is set to null, so the removal notice
		/// describes the order being dropped. The wait flag is also cleared, and any order help
		/// task is cancelled.
		/// </summary>
		public void ClearUpgradeCostAndReward()
		{
			ProductionPipelineManager.Get.UntrackResourceOrderForBuilding( UniqueInstanceID );
			ProductionPipelineManager.Get.Notify_BuildingOrderRemoved( UniqueInstanceID, m_pUpgradeCost );

			m_pUpgradeCost = null;
			m_pUpgradeReward = null;
			m_bWaitingOnUpgradeReady = false;

			RALREVANEngine.Get.StartCoroutine( BuildingOrderHelpManager.Get.TrackCoroutine( BuildingOrderHelpManager.Get.CancelAndDeleteHelpTaskForBuilding( this ) ) );

			GameSaver.Get.RequestSave( Spec.WorldObjectSaveContext );
		}

		//-------------------------

		protected virtual float GetSubLevelProgressIncreaseForCurrentOrder( int iNumTimesUpgradeResourcesCalculated = -1 )
		{
			if ( iNumTimesUpgradeResourcesCalculated == -1 )
				iNumTimesUpgradeResourcesCalculated = m_iNumTimesUpgradeResourcesCalculated;

			float[][] fValueOfOrder = JSONData.Get.Tuning_WB.ForcedBuildingOrderSubLevelProgressIncrease.TryGetValueOrReturnDefault( Spec.UniqueWorldObjectID );

			if ( fValueOfOrder != null && ObjectID_Instance < fValueOfOrder.Length )
			{
				int iOrderIndex = iNumTimesUpgradeResourcesCalculated - 1;

				if ( iOrderIndex < fValueOfOrder[ObjectID_Instance].Length )
				{
					return fValueOfOrder[ObjectID_Instance][iOrderIndex];
				}
			}

			int iProductionGoodTotalTime = 0;
			foreach ( string strCode in m_pUpgradeCost.GetResourceCodes() )
			{
				// Costs may be stored as negative counts, so the absolute amount is used.
				int iAmount = Mathf.Abs( (int)m_pUpgradeCost.GetResourceCount( strCode ) );
				ProductionGoodSpec pGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec( strCode );

				iProductionGoodTotalTime += pGoodSpec.EstimatedTotalProductionTimeInSeconds * iAmount;
			}

			int iETPTToCompleteLevel = ResourceOrderGenerationManager.Get.GetETPTToCompleteLevel( Spec.UniqueWorldObjectID, Level );

			return (float)iProductionGoodTotalTime / iETPTToCompleteLevel;
		}

		//-------------------------

		protected virtual ResourceCollection TryGetForcedUpgradeRequirementResources( bool bCheckCurrentOrderInsteadOfNextOrder = false )
		{
			Dictionary<string, object> dctVariables = new Dictionary<string, object>();
			dctVariables.Add( "ID", Spec.UniqueWorldObjectID );
			dctVariables.Add( "INSTANCE_NUM", ObjectID_Instance );
			dctVariables.Add( "ORDER_NUM", bCheckCurrentOrderInsteadOfNextOrder ? m_iNumTimesUpgradeResourcesCalculated - 1 : m_iNumTimesUpgradeResourcesCalculated );

			ResourceCollection pResource = EconomyManager.Get.GetResourceCollection( "BuildingUpgradeRequirements", dctVariables, true, false );

			if ( pResource != null && pResource.IsZeroed() )
			{
				return null;
			}

			return pResource;
		}

		//-------------------------

		public virtual ResourceCollection TryGetForcedUpgradeRewards()
		{
			Dictionary<string, object> dctVariables = new Dictionary<string, object>();
			dctVariables.Add( "ID", Spec.UniqueWorldObjectID );
			dctVariables.Add( "INSTANCE_NUM", ObjectID_Instance );
			dctVariables.Add( "ORDER_NUM", m_iNumTimesUpgradeResourcesCalculated );

			ResourceCollection pResource = EconomyManager.Get.GetResourceCollection( "BuildingUpgradeReward", dctVariables, false, false );

			if ( pResource != null && pResource.IsZeroed() )
			{

				return null;
			}

			return pResource;
		}

		//-------------------------

		public virtual string	GetTimerIconBack()
		{
			return JSONData.Get.AssetMap_WB.Construction_Icon_Back_Default;
		}

		//-------------------------

		private void CalculateUpgradeCostAndReward()
		{
			ProductionPipelineManager.Get.UntrackResourceOrderForBuilding( UniqueInstanceID );

			ResourceCollection pForcedCost = TryGetForcedUpgradeRequirementResources( false );
			if ( pForcedCost != null )
			{
				m_pUpgradeCost = pForcedCost;
			}
			else
			{
				int iUserLevel = LevelManager.Get.GetLevel( "xp", false );

				int iETPTForOrder;
				if ( DebugOptions.Get.UseOldBuildingOrderGeneration )
				{
					iETPTForOrder = BuildingProgressionManager.Get.GetEstimatedCompletionTimeForOrders( RALREVAN.Util.Math.GetRandomValueInRange( Spec.MinOrderDifficultyRating, Spec.MaxOrderDifficultyRating ), m_iLevel );
				}
				else
				{
					CacheETPTForUpgradeCost_IfNecessary( iUserLevel );
					iETPTForOrder = Extensions_Randomization.GetRandomValueInRange( m_riCachedETPTForUpgradeCost );
				}

				int iETPTToCompleteLevel = ResourceOrderGenerationManager.Get.GetETPTToCompleteLevel( Spec.UniqueWorldObjectID, Level );
				// Time still needed for the level. A level total of 1200 at progress 0.25 leaves
				// 900.
				int iRemainingETPT = (int)( iETPTToCompleteLevel * ( 1.0f - m_fSubLevelProgress ) );
				string strDebugDescription = null;

				m_pUpgradeCost = ProductionPipelineManager.Get.GetCollectionOfGoodsForEstimatedTotalProductionTime_BuildingUpgrade( iETPTForOrder, iRemainingETPT, iUserLevel, Spec.OrderCategories, Spec.OrderCategoryGroupKey, "Rent Upgrade", UniqueInstanceID, ref strDebugDescription, false );
				ProductionPipelineManager.Get.Notify_BuildingOrderGenerated( UniqueInstanceID, m_pUpgradeCost );

				if ( strDebugDescription != null )
					ShowDebugDescription( strDebugDescription );
			}

			ProductionPipelineManager.Get.TrackResourceOrderForBuilding( UniqueInstanceID, m_pUpgradeCost );

			// The counter + 1 is passed because the counter has not been incremented yet. It
			// selects the same forced progress entry that this order will use once it counts as
			// current.
			bool bWillLevelUp = WillLevelUpWithCurrentUpgradeOrder( m_iNumTimesUpgradeResourcesCalculated + 1 );

			//-------------------------

			m_pUpgradeReward = TryGetForcedUpgradeRewards();
			if ( m_pUpgradeReward == null )
			{
				m_pUpgradeReward = new ResourceCollection();

				ResourceCollection pCost = GetResourceRequirementForUpgrade();
				foreach ( string strGoodCode in pCost.GetResourceCodes() )
				{
					ResourceCollection pBaseReward = ProductionPipelineManager.Get.GetProductionGoodSpec( strGoodCode ).BaseReward;
					foreach ( string strRewardCode in pBaseReward.GetResourceCodes() )
					{
						// Each good's base reward is multiplied by the number of that good in the
						// order. Two goods with a base reward of 10 sc add 20 sc.
						long lAmount = pBaseReward.GetResourceCount( strRewardCode ) * Math.Abs( pCost.GetResourceCount( strGoodCode ) );
						m_pUpgradeReward.AddResourceCount( strRewardCode, lAmount );
					}
				}

				float? fVariance = null;
				List<string> lst_strRewardCodes = new List<string>( m_pUpgradeReward.GetResourceCodes() );
				foreach ( string strCode in lst_strRewardCodes )
				{
					float fMultiplier = Spec.GetRewardMultiplierForResource( strCode, bWillLevelUp );

					// sc and xp share one random variance: sc is scaled by it and xp by its
					// mirror. With a maximum variance of 0.2 and a draw of 1.1, sc gets ×1.1 and
					// xp ×0.9.
					if ( strCode == "sc" || strCode == "xp" )
					{
						if ( !fVariance.HasValue )
						{
							float fMaxVariance = ProductionPipelineManager.Get.Tuning.MaxSCVariance["Rent Upgrade"];
							fVariance = RALREVAN.Util.Math.GetRandomValueInRange( 1.0f - fMaxVariance, 1.0f + fMaxVariance );
						}

						if ( strCode == "sc" )
							fMultiplier *= fVariance.Value;
						else
							fMultiplier *= 2.0f - fVariance.Value;
					}

					// Amounts are truncated to int, but a nonzero multiplier always leaves at
					// least 1. A count of 3 with a multiplier of 0.2 gives 0.6, which truncates to
					// 0 and is raised to 1.
					int iAmount = (int)( m_pUpgradeReward.GetResourceCount( strCode ) * fMultiplier );
					if ( !Mathf.Approximately( fMultiplier, 0.0f ) )
						iAmount = Mathf.Max( iAmount, 1 );

					m_pUpgradeReward.SetResourceCount( strCode, iAmount );
				}
			}

			RALREVANEngine.Get.StartCoroutine( BuildingOrderHelpManager.Get.TrackCoroutine( BuildingOrderHelpManager.Get.CancelAndDeleteHelpTaskForBuilding( this ) ) );

			m_iNumTimesUpgradeResourcesCalculated++;
			GameSaver.Get.RequestSave( Spec.WorldObjectSaveContext );
		}

		//-------------------------

		protected virtual void ShowDebugDescription( string strDebugDescription )
		{
		}

		//-------------------------

		private void CacheETPTForUpgradeCost_IfNecessary( int iUserLevel )
		{
			if ( m_iCachedUserLevelForETPT == -1 || iUserLevel != m_iCachedUserLevelForETPT )
			{
				m_iCachedUserLevelForETPT = iUserLevel;
				m_riCachedETPTForUpgradeCost = ResourceOrderGenerationManager.Get.GetETPTRangeOfOrder( iUserLevel, Spec.UniqueWorldObjectID, m_iLevel );
			}
		}

		#endregion // Upgrading

		#region Helpers

		/// <summary>
		/// Builds a phase name from a prefix and level and caches it in the given dictionary, so
		/// repeated calls return the cached string. A prefix "P" and level 3 give "P3".
		/// </summary>
		private static string GetPhase( int iLevel, Dictionary<int, string> dct_nLevel_to_strCachedPhaseName, string strPrefix )
		{
			string strName;
			if ( !dct_nLevel_to_strCachedPhaseName.TryGetValue( iLevel, out strName ) )
			{
				strName = strPrefix + iLevel;
				dct_nLevel_to_strCachedPhaseName.Add( iLevel, strName );
			}
			return strName;
		}

		//-------------------------

		private static WorldObject.Phase GetUpgradingPhase( int iLevel ){ return WorldObject.Phase.U1 + iLevel - 1; }

		//-------------------------

		private static WorldObject.Phase GetLevelPhase( int iLevel ){ return WorldObject.Phase.L1 + iLevel - 1; }

		//-------------------------

		private static WorldObject.Phase GetRestoreFinishedPhase( int iLevel ){ return WorldObject.Phase.R1Complete + iLevel - 1; }

		#endregion // Helpers

		#region Nested Types

		/// <summary>
		/// A decal offer: every asset sharing one visual ID, with the first selectable one as its
		/// base. BaseDecalSpec stays null if none is selectable. The list passed in is kept, not
		/// copied.
		/// </summary>
		public class SelectableDecal
		{
			public WorldObjectArtAssetSpec BaseDecalSpec;
			public List<WorldObjectArtAssetSpec> AssetSpecs;

			public SelectableDecal( List<WorldObjectArtAssetSpec> lst_pAssetSpecs )
			{
				AssetSpecs = lst_pAssetSpecs;

				for ( int i = 0 ; i < AssetSpecs.Count ; ++i )
				{
					if ( AssetSpecs[i].Selectable )
					{
						BaseDecalSpec = AssetSpecs[i];
						break;
					}
				}
			}
		}

		#endregion // Nested Types
	}
}
