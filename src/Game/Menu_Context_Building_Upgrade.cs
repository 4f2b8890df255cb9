using System;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN;
using RALREVAN.Util;
using RALREVAN.WB;
using RALREVAN.TK2D;
using RALREVAN.WB2D;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;

namespace Game
{
/// <summary>
/// This is the Game-specific version of the Upgrade Menu.
///   - Integrates tutorial presentations with Upgrade and Request Help.
/// </summary>
public class Menu_Context_Building_Upgrade : RALREVAN.WB2D.Menu_Context_Building_Upgrade
{
	#region Constructors
	public Menu_Context_Building_Upgrade ()
	{
	}
	#endregion

	#region RALREVAN.WB.Menu_ContextBase Overrides
	public override void Create( BuildingObject pBuildingObject )
	{
		// Set up base class components.
		base.Create( pBuildingObject );

		// Set up member data.
		m_pConfig = JSONData.Get.Menus_Game.Context_Building_Upgrade;

		// Set up our menu colors based on the category.
		string strCardID = CardSpecManager.Get.GetCardIDsFromObjectID( pBuildingObject.Spec.UniqueWorldObjectID )[ 0 ];
		// The first card ID mapped to this building's world object picks the theme; an empty list
		// would throw here.
		CardSpec pCardSpec = CardSpecManager.Get.GetCardSpec( strCardID );
		// PropertySetID is used directly as an index into the configured color list, so every
		// property set needs an entry there.
		Color clrTheme = Extensions_String.ColorizeKey( JSONData.Get.AssetMap_Game.PropertySetColors[ ( int )pCardSpec.PropertySetID ] );
		GetRectangle( "Rectangle_TitleBackground" ).SetColor_Fill( clrTheme );
		m_pProgressBar_Rent.SetBarColor( clrTheme );

		// Tutorial: Show normal upgrade presentation if applicable:
		if ( TutorialManager.Get.ShouldShowBuildingUpgradeScriptedPresentation( BuildingObject.Spec.UniqueWorldObjectID, BuildingObject.ObjectID_Instance ) )
		{
			base.CreateScriptedPresentation( m_pConfig.ScriptedPresentationConfig_Upgrade );
		}

		// Tutorial: 
		// If we need to highlight a request help button, highlight it now.
		CreateScriptedPresentation_RequestHelp_IfNecessary();

		// Tutorial: 
		// If we need to highlight the trash button, highlight it now:
		CreateScriptedPresentation_TrashOrder_IfNecessary();

		/// Analytics:
		if ( TutorialManager.Get.ShouldShowPresentationForRequestingOrderHelp() )
		{
			TutorialManager.Get.LogTutorialStep( TutorialStep.TutorialStep_12_0040_OpenHouseContextMenu, false );
		}

		if ( UIResourceCostDisplay_UpgradeCost != null )
		{
			// Cache the icon's resting scale so the pulse in Update can multiply from it and
			// restore it afterwards.
			m_fIconScale = Extensions_MTLTK2DButton.GetScaleX( UIResourceCostDisplay_UpgradeCost.ResourceCostList[ 0 ].Sprite_Icon );
		}
	}

	public override void Refresh()
	{
		// Do regular refresh processing:
		base.Refresh();

		// Start not running this presentation, in case we're running it:
		StopScriptedPresentation();

		// Tutorial: Show normal upgrade presentation if applicable:
		if ( TutorialManager.Get.ShouldShowBuildingUpgradeScriptedPresentation( BuildingObject.Spec.UniqueWorldObjectID, BuildingObject.ObjectID_Instance ) )
		{
			base.CreateScriptedPresentation( m_pConfig.ScriptedPresentationConfig_Upgrade );
		}
	}

	public override void Destroy()
	{
		/// Clean up member data.
		Menu_ResourceDetails.Get.OnDestroy -= OnDestroy_ResourceDetails;

		/// Do regular cleanup:
		base.Destroy();
	}

	public override void Update( float fDeltaTime )
	{
		/// Do regular update:
		base.Update( fDeltaTime );

		if ( ( m_pConfig != null ) && ( UIResourceCostDisplay_UpgradeCost != null ) )
		{
			// Non-negative only while one of the request-help presentations is running; it names
			// which cost icon to pulse.
			int iResourceIndex = GetResourceIndexWithRequestHelpPresentation();

			// If this menu is showing the Request Help presentation, run the sin wave:
			if ( iResourceIndex >= 0 )
			{
				// Set the rotation value we're going to sine-ize.
				m_fSinInputForGoodPulse += fDeltaTime * 2.0f * Mathf.PI / m_pConfig.GoodPulsePeriod;

				// Run a fun sine wave:
				float fSinResult = ( Mathf.Sin( m_fSinInputForGoodPulse - Mathf.PI / 2.0f ) + 1.0f ) / 2.0f;
				// The shifted sine starts at 0 when the input is 0, so the pulse grows from scale
				// 1.0 up to GoodPulseMaxScale and back once per GoodPulsePeriod seconds. With a
				// period of 2 s, after 0.5 s the input is pi/2, the result is 0.5 and the scale is
				// halfway.
				float fScale = RALREVAN.Util.Math.GetInterpolatedValue( 1.0f, m_pConfig.GoodPulseMaxScale, fSinResult );

				// Set the progress bar icon's scale:
				UIResourceCostDisplay_UpgradeCost.ResourceCostList[ iResourceIndex ].Sprite_Icon.SetScaleXY( m_fIconScale * fScale );
			}
			// If not:
			else
			{
				// Reset the sin value, in case we're running the upgrade presentation:
				m_fSinInputForGoodPulse = 0.0f;
			}
		}
	}
	#endregion

	#region Methods Called By Tutorial Script Runner
	public bool IsShowingTrashPresentation()
	{
		// True only while the menu is showing and the active presentation is the trash-order one.
		return Showing && ( ScriptedPresentationConfig == m_pConfig.ScriptedPresentationConfig_TrashBuildingOrder );
	}
	#endregion

	#region tk2dUIButton Event Overrides
	protected override void OnDown_Icon( tk2dUIItem pItem )
	{
		// Do regular processing
		base.OnDown_Icon( pItem );

		// Don't do anything if we're trying to get the resource detail after it's closed.
		if ( !Menu_ResourceDetails.Get.IsClosing )
		{
			// Get the product ID from the button.
			ProductionGoodSpec pProductSpec = ProductionPipelineManager.Get.GetProductionGoodSpec( UIResourceCost.GetButtonInfo( pItem ) );

			// If the menu is already open:
			if ( Menu_ResourceDetails.Get.Showing )
			{
				// If this is the same ID, close this menu.
				if ( pProductSpec.ID == Menu_ResourceDetails.Get.ResourceCode )
				{
					// Don't let us call OnDestroy on the resource details; we want to do it now.
					Menu_ResourceDetails.Get.OnDestroy -= OnDestroy_ResourceDetails;
					// The handler was removed just above, so closing here does not trigger
					// OnDestroy_ResourceDetails; the help highlight is recreated directly instead.
					Menu_ResourceDetails.Get.Close();

					// Tutorial: 
					// If we need to highlight a request help button, highlight it now:
					CreateScriptedPresentation_RequestHelp_IfNecessary();
				}
				// If this is a different ID, re-create this menu with the new spec.
				else
				{
					Menu_ResourceDetails.Get.Create( pItem.transform, 18, pProductSpec.ID, Menu_ResourceDetails.Appearance.BuildingUpgrade, BuildingObject );
					
					// We need to call OnDestroy after the menu closes below.
					Menu_ResourceDetails.Get.OnDestroy -= OnDestroy_ResourceDetails;
					// Remove before adding so repeated taps never leave the handler subscribed
					// twice.
					Menu_ResourceDetails.Get.OnDestroy += OnDestroy_ResourceDetails;

					// Close/Cleanup the request help presentation:
					if ( TutorialManager.Get.ShouldShowPresentationForRequestingOrderHelp() )
					{
						int iResourceIndex = GetResourceIndexWithRequestHelpPresentation();
						if ( iResourceIndex >= 0 )
						{
							// Put the pulsing icon back to its cached scale, since Update stops
							// pulsing once the presentation stops.
							UIResourceCostDisplay_UpgradeCost.ResourceCostList[ iResourceIndex ].Sprite_Icon.SetScaleXY( m_fIconScale );
						}

						StopScriptedPresentation();
					}
					
				}
			}
			// If the menu is not open, open it.
			else
			{
				Menu_ResourceDetails.Get.Create( pItem.transform, 18, pProductSpec.ID, Menu_ResourceDetails.Appearance.BuildingUpgrade, BuildingObject );

				// We need to call OnDestroy after the menu closes below.
				Menu_ResourceDetails.Get.OnDestroy -= OnDestroy_ResourceDetails;
				Menu_ResourceDetails.Get.OnDestroy += OnDestroy_ResourceDetails;

				// Close/Cleanup the request help presentation:
				if ( TutorialManager.Get.ShouldShowPresentationForRequestingOrderHelp() )
				{
					int iResourceIndex = GetResourceIndexWithRequestHelpPresentation();
					if ( iResourceIndex >= 0 )
					{
						UIResourceCostDisplay_UpgradeCost.ResourceCostList[ iResourceIndex ].Sprite_Icon.SetScaleXY( m_fIconScale );
					}

					StopScriptedPresentation();
				}
			}
		}
	}

	protected override bool ShouldAnimateUpgradeButtonIfResourcesSufficient()
	{
		// Keep the upgrade button still while the tutorial is pointing at request help or trash,
		// so it does not draw attention away.
		return !TutorialManager.Get.ShouldShowPresentationForRequestingOrderHelp() && 
				!TutorialManager.Get.ShouldShowPresentationForTrashingOrder();
	}

	protected override bool ShouldDisableUpgradeButtonIfResourcesInsufficient()
	{
		return TutorialManager.Get.ShouldDisableUpgradeButtonIfResourcesInsufficient();
	}

	protected override void LogEvent_RushedTimer( RALREVAN.ResourceCollection pCollection )
	{
		AnalyticsManager.HardCurrencySpend pLogData = new AnalyticsManager.HardCurrencySpend();
		AnalyticDataManager.Get.AssignLastActionData( "RushedUpgradeTrashTimer", BuildingObject.Spec.UniqueWorldObjectID );
		pLogData.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;
		pLogData.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;
		ResourceSpec pResourceSpec = ResourceSpecManager.Get.GetResourceSpec( "hc" );
		pLogData.Currency_Name = pResourceSpec.UniqueResourceCode;
		// Spending is logged as a negative amount.
		pLogData.Currency_Amount = -pCollection.GetResourceCount( "hc" );
		pLogData.Amount_Left = ResourceManager.Get.GetResourceCount( "hc" );
		AnalyticsManager.Get.LogEvent_HardCurrencySpend( pLogData );
	}

 	protected override void OnClick_Trash(tk2dUIItem pItem)
	{
		// Do regular processing:
		base.OnClick_Trash(pItem);

		// Tutorial: If we pressed the Trash Presentation button, close the presentation:
		if (ScriptedPresentationConfig != null)
		{
			StopScriptedPresentation();
		}
	}
	#endregion

	#region RALREVAN.WB.UI.Menu_BuildingUpgrade Overrides
	protected override void CreateUpgradeReadyDisplay()
	{
		// Do regular processing:
		base.CreateUpgradeReadyDisplay();

		if ( m_pConfig != null )
		{
			// Save off this scale so we can restore after anim is done:
			m_fIconScale = Extensions_MTLTK2DButton.GetScaleX( UIResourceCostDisplay_UpgradeCost.ResourceCostList[ 0 ].Sprite_Icon );

			// Re-create RequestHelp highlight if it's what was last running:
			CreateScriptedPresentation_RequestHelp_IfNecessary();
		}
	}
	#endregion

	#region Event Handlers
	/// <summary>
	/// Fires when the resource details menu closes by itself, so the help highlight comes back.
	/// </summary>
	private void OnDestroy_ResourceDetails()
	{
		// Close/Cleanup the request help presentation:
		CreateScriptedPresentation_RequestHelp_IfNecessary();
	}
	#endregion

	#region Methods
	private void CreateScriptedPresentation_RequestHelp_IfNecessary()
	{
		// Only one presentation at a time: skip if any is already running.
		if ( TutorialManager.Get.ShouldShowPresentationForRequestingOrderHelp() &&
			( ScriptedPresentationConfig == null ) &&
			( UIResourceCostDisplay_UpgradeCost != null ) )
		{
			// Based on resource deficiency, determine which pulse we need to do.
			ResourceCollection pUpgradeCost = BuildingObject.GetResourceRequirementForUpgrade();

			// Handle case where we can't find the upgrade cost.
			if ( pUpgradeCost != null )
			{
				// Get the index of the resource we found to be insufficient.
				int iResourceIndex_Insufficient;
				int iNumResources;
				GetResourceIndexForHelpRequestPresentation( pUpgradeCost, out iResourceIndex_Insufficient, out iNumResources );

				// Item #1:
				if ( iResourceIndex_Insufficient == 0 )
				{
					// Costs with more than four resources, or an index above 3, get no highlight.
					if ( iNumResources == 1 )
					{
						base.CreateScriptedPresentation( m_pConfig.ScriptedPresentationConfig_RequestHelp_Item1of1 );
					}
					else if ( iNumResources == 2 )
					{
						base.CreateScriptedPresentation( m_pConfig.ScriptedPresentationConfig_RequestHelp_Item1of2 );
					}
					else if ( iNumResources <= 4 )
					{
						base.CreateScriptedPresentation( m_pConfig.ScriptedPresentationConfig_RequestHelp_Item1of3or4 );
					}
				}

				// Item #2:
				else if ( iResourceIndex_Insufficient == 1 )
				{
					if ( iNumResources <= 2 )
					{
						base.CreateScriptedPresentation( m_pConfig.ScriptedPresentationConfig_RequestHelp_Item2of2 );
					}
					else if ( iNumResources <= 4 )
					{
						base.CreateScriptedPresentation( m_pConfig.ScriptedPresentationConfig_RequestHelp_Item2of3or4 );
					}
				}
				// Item #3:
				else if ( iResourceIndex_Insufficient == 2 )
				{
					if ( iNumResources <= 4 )
					{
						base.CreateScriptedPresentation( m_pConfig.ScriptedPresentationConfig_RequestHelp_Item3of3or4 );
					}
				}
				// Item #4:
				else if ( iResourceIndex_Insufficient == 3 )
				{
					if ( iNumResources <= 4 )
					{
						base.CreateScriptedPresentation( m_pConfig.ScriptedPresentationConfig_RequestHelp_Item4of4 );
					}
				}
			}
		}
	}

	private void CreateScriptedPresentation_TrashOrder_IfNecessary()
	{
		if ( TutorialManager.Get.ShouldShowPresentationForTrashingOrder() &&
			( ScriptedPresentationConfig == null ) &&
			( UIResourceCostDisplay_UpgradeCost != null ) )
		{
			base.CreateScriptedPresentation( m_pConfig.ScriptedPresentationConfig_TrashBuildingOrder );
		}
	}

	/// <summary>
	/// Retrieves the index of the insufficient resource with the greatest production time.
	/// If no resource is insufficient, retrieves the resource with the greatest production time.
	/// </summary>
/// <param name="pUpgradeCost"> The upgrade cost for the building we're going to upgrade. </param>
/// <param name="iResourceIndex_Insufficient"> The chosen resource index; 0 if no resource has a production time. </param>
/// <param name="iNumResources"> The number of products in this upgrade cost. </param>
	private void GetResourceIndexForHelpRequestPresentation( ResourceCollection pUpgradeCost, out int iResourceIndex_Insufficient, out int iNumResources )
	{
		// Get all the resource names:
		List<string> lstResourceNames = new List<string>( pUpgradeCost.GetResourceCodes() );

		// Set the out param:
		iNumResources = lstResourceNames.Count;

		int iResourceIndex_FirstInsufficient = -1;
		int iLongestProductionTimeOfInsufficients = 0;
		int iResourceIndex_LongestProduction = -1;
		int iLongestProductionTime = 0;
		for ( int i = 0; i < iNumResources; i++ )
		{
			string strResourceName = lstResourceNames[ i ];
			// Costs may be stored as negative deltas, so the absolute value is the amount needed.
			int iResourceDelt = ( int )System.Math.Abs( pUpgradeCost.GetResourceCount( strResourceName ) );
			int iResourceCurrent = ( int )ResourceManager.Get.GetResourceCount( strResourceName );
			ProductionGoodSpec pProdGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec( strResourceName );
			// Total time to produce the needed amount: e.g. 3 units at 40 s each gives 120. A
			// resource with no production good spec would throw here.
			int iProductionTime = ( int )( pProdGoodSpec.EstimatedTotalProductionTimeInSeconds * iResourceDelt );

			// If we don't have enough of this resource to pay for this upgrade:
			if ( ( iResourceDelt > iResourceCurrent ) && ( iProductionTime > iLongestProductionTimeOfInsufficients ) )
			{
				// Record it.
				iLongestProductionTimeOfInsufficients = iProductionTime;
				iResourceIndex_FirstInsufficient = i;
			}

			// Whether or not we've got enough, if this is the longest production time, record it:
			if ( iProductionTime > iLongestProductionTime )
			{
				iLongestProductionTime = iProductionTime;
				iResourceIndex_LongestProduction = i;
			}
		}

		// If we found an insufficient, return that.
		if ( iResourceIndex_FirstInsufficient != -1 )
		{
			iResourceIndex_Insufficient = iResourceIndex_FirstInsufficient;
		}
		// If we didn't, return the greatest production:
		else if ( iResourceIndex_LongestProduction != -1 )
		{
			iResourceIndex_Insufficient = iResourceIndex_LongestProduction;
		}
		// Otherwise fall back to the first resource:
		else
		{
			iResourceIndex_Insufficient = 0;
		}
	}

	/// <summary>
	/// Returns the index of the resource icon with the current request help presentation running, if any.
	/// <0 if not running.
	/// </summary>
	/// <returns>The index of the resource icon with the current request help presentation running, if any.
	/// <0 if not running.</returns>
	private int GetResourceIndexWithRequestHelpPresentation()
	{
		// Item #1:
		if ( ScriptedPresentationConfig == m_pConfig.ScriptedPresentationConfig_RequestHelp_Item1of1 )
		{
			// These indexes must match the slot choices in
			// CreateScriptedPresentation_RequestHelp_IfNecessary.
			return 0;
		}
		if ( ScriptedPresentationConfig == m_pConfig.ScriptedPresentationConfig_RequestHelp_Item1of2 )
		{
			return 0;
		}
		if ( ScriptedPresentationConfig == m_pConfig.ScriptedPresentationConfig_RequestHelp_Item1of3or4 )
		{
			return 0;
		}

		// Item #2:
		if ( ScriptedPresentationConfig == m_pConfig.ScriptedPresentationConfig_RequestHelp_Item2of2 )
		{
			return 1;
		}
		if ( ScriptedPresentationConfig == m_pConfig.ScriptedPresentationConfig_RequestHelp_Item2of3or4 )
		{
			return 1;
		}

		// Item #3:
		if ( ScriptedPresentationConfig == m_pConfig.ScriptedPresentationConfig_RequestHelp_Item3of3or4 )
		{
			return 2;
		}

		// Item #4:
		if ( ScriptedPresentationConfig == m_pConfig.ScriptedPresentationConfig_RequestHelp_Item4of4 )
		{
			return 3;
		}

		// None of the upgrade presentations are running.
		return -1;
	}
	#endregion

	#region Member Data
	private JSON_Menus_Game.JSON_Context_Building_Upgrade m_pConfig;
	private float m_fIconScale;
	private float m_fSinInputForGoodPulse;
	#endregion
}
}
