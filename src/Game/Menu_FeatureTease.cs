/*
 * Game-specific feature tease menu. The constructor makes the newest instance reachable through
 * Get, and the finalizer clears that reference only if it still points at the instance being
 * finalized. Pulsing the invest button and showing the scripted presentation are left to the
 * tutorial manager, judged for the building's landmark structure. On a landmark restore the menu
 * records the last action, then logs a hard-currency spend event if "hc" is in the restore cost,
 * and one soft-currency spend event for each listed soft code found in it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN;
using RALREVAN.Util;
using RALREVAN.WB;
using RALREVAN.TK2D;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;
namespace Game
{
	/// <summary>
	/// This is the Game-specific menu.
	/// </summary>
	public class Menu_FeatureTease : RALREVAN.WB.Menu_FeatureTease
	{
		#region Singleton
		private static Menu_FeatureTease	s_instance;
		#endregion
		
		#region Constructors
		/// <summary>
		/// The constructor.
		/// </summary>
		public Menu_FeatureTease ()
		{
			s_instance = this;
		}

		~Menu_FeatureTease()
		{
			// Checking identity keeps a newer instance's registration when an older instance is
			// finalized later.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		#endregion
		
		#region Singleton Access
		public static Menu_FeatureTease Get
		{
			get
			{
				return s_instance;
			}
		}
		#endregion
		
		#region Derived Interface
		protected override void LogEvent_RestoredLandmark( LandmarkSpec pSpec )
		{
			//log the restoration
			AnalyticDataManager.Get.AssignLastActionData( "RestoredLandmark", "Landmark:<NAME>".Replace( "<NAME>", pSpec.LandmarkID ) );

			// build a list of resources codes that were spent in the restore operation.
			ResourceCollection pCost = pSpec.RestoreCost;

			// Copied into a list so each code can be tested with Contains below.
			List< string > lst_strResourceCodesInCost = new List< string >( pCost.GetResourceCodes() );

			// log the hard currency if it was the restore cost.
			if ( lst_strResourceCodesInCost.Contains( "hc" ) )
			{
				LogEvent_HardCurrencySpent( pCost );
			}

			// log the soft currencies (source currencies).
			List< string > lst_strSoftResourceCodes = new List<string>();
			// Only these codes count as soft currencies, and their order here sets the logging
			// order: a cost holding AirlineTicket2 and sc logs sc first.
			string[] astrSoftResourceCodes = new string[] { "sc", "AirlineTicket1", "AirlineTicket2", "AirlineTicket3", "AirlineTicket4" };
			for ( int i = 0; i < astrSoftResourceCodes.Length; i++ )
			{
				if ( lst_strResourceCodesInCost.Contains( astrSoftResourceCodes[ i ] ) )
					lst_strSoftResourceCodes.Add( astrSoftResourceCodes[ i ] );
			}

			if ( lst_strSoftResourceCodes.Count > 0 )
			{
				LogEvent_SoftCurrencySpent( pCost, lst_strSoftResourceCodes );
			}
		}

		protected override bool ShouldPulseInvestButton()
		{
			return TutorialManager.Get.ShouldPulseInvestButton( BuildingObject.Spec.LandmarkStructure );
		}

		protected override JSON_AssetMap_TK2D.JSON_ViewAnimationConfig GetPulseInvestButtonConfig()
		{
			return JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations[ "Default_Pulse" ].AnimationConfig;
		}

		protected override bool ShouldShowScriptedPresentation()
		{
			return TutorialManager.Get.ShouldShowInvestButtonPresentation( BuildingObject.Spec.LandmarkStructure );
		}
		#endregion

		#region Helper Methods
		private void LogEvent_HardCurrencySpent( ResourceCollection pCost )
		{
			AnalyticsManager.HardCurrencySpend pLogData = new AnalyticsManager.HardCurrencySpend();
			// Reads the context set by AssignLastActionData in LogEvent_RestoredLandmark, so that
			// call must come before this one.
			pLogData.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;
			pLogData.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;
			ResourceSpec pResourceSpec = ResourceSpecManager.Get.GetResourceSpec( "hc" );
			pLogData.Currency_Name = pResourceSpec.UniqueResourceCode;
			// Negated so the spend is logged as a negative amount: a cost of 50 hc logs -50.
			pLogData.Currency_Amount = -pCost.GetResourceCount( "hc" );
			pLogData.Amount_Left = ResourceManager.Get.GetResourceCount( "hc" );
			AnalyticsManager.Get.LogEvent_HardCurrencySpend( pLogData );
		}

		private void LogEvent_SoftCurrencySpent( ResourceCollection pCost, List< string > lst_strSoftResourceCodes )
		{
			for ( int i = 0; i < lst_strSoftResourceCodes.Count; i++ )
			{
				string strSoftCurrency = lst_strSoftResourceCodes[ i ];
				AnalyticsManager.SoftCurrencySpend SoftLog = new AnalyticsManager.SoftCurrencySpend();
				SoftLog.Amount_Left = ResourceManager.Get.GetResourceCount( strSoftCurrency, false );
				// Each soft code gets its own event, with its cost negated as for hard currency.
				SoftLog.Currency_Amount = -pCost.GetResourceCount( strSoftCurrency );
				SoftLog.Currency_Name = strSoftCurrency;
				SoftLog.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;
				SoftLog.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;
				AnalyticsManager.Get.LogEvent_SoftCurrencySpend( SoftLog );
			}
		}
		#endregion
	}
}
