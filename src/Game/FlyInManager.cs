/*
 * Chooses where the camera starts in the world and at what zoom, and keeps the state behind
 * landmark focusing. GetFlyInLocation maps the situation to a key: new game, tutorial visits, a
 * landmark to show, the saved last view or a default. Every key except LastViewPosition is looked
 * up in the starting view tuning. GetLandmarkToFocusOn records each landmark it shows and when,
 * and that record, along with the landmark list flag, is written to and read from the restore code
 * as protobuf bytes. Changes to it request a game save.
 */
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using RALREVAN.Util;

using System.Collections.Generic;
using System;

using UnityEngine;

using Google.Protobuf;
using PersistentDataManager = RALREVAN.WB.PersistentDataManager;

namespace Game
{
    public class FlyInManager : RALREVAN.WB.FlyInManager
    {
		#region Fields
        private static FlyInManager s_instance = null;

        /// <summary>
        /// Landmark focusing only runs once EnableLandmarkList has set this.
        /// </summary>
        bool              m_bEnabled_LandmarkList           = false;
        /// <summary>
        /// Zero means no landmark has been focused yet, which skips the cooldown check.
        /// </summary>
        int               m_iMomentOfMostRecentLandmarkFocus = 0;
        /// <summary>
        /// Each landmark is focused on at most once, because this set is checked before choosing.
        /// </summary>
        HashSet<string>   m_set_strLandmarksFocusedOn       = new HashSet<string>();

		#endregion

		public FlyInManager()
		{
			s_instance = this;
		}

		~FlyInManager()
		{
			// Clears the static only if it still points to this object.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		static public FlyInManager Get
		{
			get
			{
				return s_instance;
			}
		}


		#region Code
		/// <summary>
		/// Does nothing in Lean mode. Otherwise it packs the three landmark fields into
		/// FlyInManager_GameData and stores its bytes on the GameContextData.
		/// </summary>
		public void WriteToRestoreCode( IMessage pMessage, int iMode )
		{
            if ( iMode == (int)RestoreCodeMode.Lean )
            {
                return;
            }

			GameContextData     pData     = pMessage as GameContextData;
			FlyInManager_GameData pGameData = new FlyInManager_GameData();

            pGameData.EnabledLandmarkList = m_bEnabled_LandmarkList;

            foreach ( string strLandmarkFocusedOn in m_set_strLandmarksFocusedOn )
            {
    			pGameData.LandmarksFocusedOn.Add( strLandmarkFocusedOn );
            }
            pGameData.MomentOfMostRecentLandmarkFocus = m_iMomentOfMostRecentLandmarkFocus;

			pData.FlyInManagerData = pGameData.ToByteString();
		}

		/// <summary>
		/// Does nothing in Lean mode. Otherwise it replaces the in-memory state with the stored
		/// bytes, clearing the focused set before refilling it.
		/// </summary>
		public void ReadFromRestoreCode( IMessage pMessage, int iMode )
		{
            if ( iMode == (int)RestoreCodeMode.Lean )
            {
                return;
            }

			GameContextData     pData     = pMessage as GameContextData;
			FlyInManager_GameData pGameData = new FlyInManager_GameData();

			pGameData.MergeFrom( pData.FlyInManagerData );

            m_bEnabled_LandmarkList = pGameData.EnabledLandmarkList;

            m_set_strLandmarksFocusedOn.Clear();
            int iFocusedCount = pGameData.LandmarksFocusedOn.Count;
            if ( iFocusedCount > 0 )
            {
                for ( int i = 0; i < iFocusedCount; ++i )
                {
                    m_set_strLandmarksFocusedOn.Add( pGameData.LandmarksFocusedOn[i] );
                }
            }
            m_iMomentOfMostRecentLandmarkFocus = pGameData.MomentOfMostRecentLandmarkFocus;
        }

        /// <summary>
        /// Requests a save only on the first change from false to true.
        /// </summary>
        public void EnableLandmarkList()
        {
            if ( m_bEnabled_LandmarkList == false )
            {
                m_bEnabled_LandmarkList = true;
                RequestSave();
            }
        }

        /// <summary>
        /// Saved only in the home world with a live view root. The view centre is stored in grid
        /// coordinates together with the current scale.
        /// </summary>
        public override void SaveCurrentViewLocationAndZoom()
        {
			if ( GameLogic.Get.IsInHomeWorld() && WorldView.Get.RootObject != null )
			{
				Vector2 kGridLocation = RALREVAN.WB2D.WorldView.Get.GetPreciseGridLocationAtCenterOfView();

				PersistentDataManager.Get.Data.LastViewPositionX = kGridLocation.x;
				PersistentDataManager.Get.Data.LastViewPositionY = kGridLocation.y;
				PersistentDataManager.Get.Data.LastViewScale     = RALREVAN.WB2D.WorldView.Get.GetWorldScale();
			}
        }

		/// <summary>
		/// Returns a grid location and, through fWorldScale, the scale to start at. For a
		/// home-world resume with no landmark due and a saved X of 5, it returns the saved position
		/// and scale directly.
		/// </summary>
		public Vector2 GetFlyInLocation( out float fWorldScale, bool bNewGame, bool bReturningHomeFromForeignWorld, RALREVAN.GameLogic.RestartReason eRestartReason )
		{
            string strKey = null;

            if ( GameLogic.Get.IsInHomeWorld() )
            {
                if ( bNewGame )
                {
                    strKey = "NewGame";
                }
                else if ( IsReturnFromPollyDuringTutorial() )
                {
                    strKey = "ReturnFromPollyDuringTutorial";
                }
                else if (
                           (
                                eRestartReason == RALREVAN.GameLogic.RestartReason.SuspendThenResume ||
                                eRestartReason == RALREVAN.GameLogic.RestartReason.NotApplicable
                           )
                           &&
                           bReturningHomeFromForeignWorld == false
                         )
                {
                    // A returned landmark ID becomes the key, so the starting view configs need an
                    // entry named after each focusable landmark.
                    strKey = GetLandmarkToFocusOn();
                }
                
                if ( strKey == null )
                {
                    // A saved X of exactly zero counts as no saved view and falls back to Default.
                    if ( PersistentDataManager.Get.Data.LastViewPositionX != 0.0f )
                    {
                        strKey = "LastViewPosition";
                    }
                    else
                    {
                        strKey = "Default";
                    }
                }
            }
            else
            {
                if ( IsVisitToPollyDuringTutorial() )
                {
                    strKey = "VisitToPollyDuringTutorial";
                }
                else
                {
                    strKey = "StandardVisit";
                }
            }

            if ( strKey == "LastViewPosition" )
            {
                fWorldScale = PersistentDataManager.Get.Data.LastViewScale;
                return new Vector2( PersistentDataManager.Get.Data.LastViewPositionX, PersistentDataManager.Get.Data.LastViewPositionY );
            }

            // Every key other than LastViewPosition must be present in StartingViewConfigs. The
            // zoom level is converted to a world scale.
            JSON_Tuning_Game.JSON_StartingViewConfig pJSONData = JSONData.Get.Tuning_Game.StartingViewConfigs[strKey];

            fWorldScale = WorldView.Get.GetWorldScaleFromZoomLevel( pJSONData.ZoomLevel );
            return pJSONData.GridLocation.V2;

        }

        /// <summary>
        /// True in an NPC world after the Polly intro action has occurred but before any Polly town
        /// visit action has.
        /// </summary>
        private bool IsVisitToPollyDuringTutorial()
        {
            return GameLogic.Get.IsInNPCWorld() &&
                    ActionTracker.Get.GetNumberOfTimesActionHasOccurred( "DS_PollyTownVisit", true ) == 0 &&
                    ActionTracker.Get.GetNumberOfTimesActionHasOccurred( "DS_PollyIntro", true ) > 0;
        }

        /// <summary>
        /// True in the home world after a Polly town visit started but before its finish action has
        /// occurred.
        /// </summary>
        private bool IsReturnFromPollyDuringTutorial()
        {
            return GameLogic.Get.IsInHomeWorld() && 
                    ActionTracker.Get.GetNumberOfTimesActionHasOccurred( "DS_PollyTownStartedVisit", false ) > 0 &&
                    ActionTracker.Get.GetNumberOfTimesActionHasOccurred( "DS_PollyTownIntro_FinishVisit", false ) == 0;
        }

        /// <summary>
        /// Returns null unless the list is enabled and either no focus has happened yet or the
        /// cooldown has passed. When it does return a landmark, it records it and the current
        /// moment and requests a save.
        /// </summary>
        private string GetLandmarkToFocusOn()
        {
            if ( m_bEnabled_LandmarkList )
            {
                int iCooldown = Text.GetSecondsFromTimeText( JSONData.Get.Tuning_Game.StartingView_LandmarkFocus_Cooldown, Text.TimeFormat.D_H_M_S );
                if ( m_iMomentOfMostRecentLandmarkFocus == 0 || TimeManager.Get.GetTimeSinceMoment( m_iMomentOfMostRecentLandmarkFocus ) >= iCooldown )
                {
                    // Groups fly-in focusable landmarks by LevelUnlocked, walked in ascending
                    // level order.
                    SortedDictionary<int, List<string>> sorted_lst_LandmarksToFocusOn = new SortedDictionary<int, List<string>>();
                    foreach ( KeyValuePair<string, LandmarkSpec> kvp in LandmarkSpecManager.Get.GetAllLandmarks() )
                    {
                        if ( kvp.Value.AllowFlyInFocus == true )
                        {
                            sorted_lst_LandmarksToFocusOn.TryGetValueOrInsertAndReturnNew( kvp.Value.LevelUnlocked ).Add( kvp.Key );
                        }
                    }

                    // Despite its name, this tracks only the landmark just visited in the walk,
                    // since it is overwritten after each one.
                    bool bAllPreviousFinished = true;

                    foreach ( KeyValuePair<int, List<string>> pGroup in sorted_lst_LandmarksToFocusOn )
                    {
                        foreach ( string strLandmark in pGroup.Value )
                        {
                            BuildingObject pLandmark                   = WorldObjectOrganizer.Get.GetLandmarkBuilding( strLandmark );
                            // A landmark that is restoring, waiting for restore completion or
                            // restored counts as done.
                            bool           bConsideredPrequisiteFinished = pLandmark.IsRestoring() || pLandmark.IsWaitingForRestoreCompletion() || pLandmark.IsRestored();

                            if ( bConsideredPrequisiteFinished == false )
                            {
                                // For example, if A at level 2 is restored and B at level 5 is
                                // not, B is chosen unless it was focused before. If it was, the
                                // flag turns false and later landmarks are skipped.
                                if ( bAllPreviousFinished == true && m_set_strLandmarksFocusedOn.Contains( strLandmark ) == false )
                                {
                                    m_set_strLandmarksFocusedOn.Add( strLandmark );
                                    m_iMomentOfMostRecentLandmarkFocus = TimeManager.Get.GetCurrentMoment();
                                    RequestSave();
                                    return strLandmark;
                                }
                            }

                            bAllPreviousFinished = bConsideredPrequisiteFinished;
                        }
                    }
                }
            }

            return null;
        }

        private void RequestSave()
        {
            GameSaver.Get.RequestSave( (int)SaveGameContext.Game );
        }

		#endregion
    }
}
