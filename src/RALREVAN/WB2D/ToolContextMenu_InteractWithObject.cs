using UnityEngine;
using System.Collections.Generic;
using RALREVAN.WB;

namespace RALREVAN.WB2D
{
	/// <summary>
	/// Owns the single context menu shown for the building the interact tool has selected,
	/// rebuilding it when the object changes state and forwarding production, resource and view
	/// events to it.
	/// </summary>
	public class ToolContextMenu_InteractWithObject : IDestroyable
	{
		//----------------------
		#region Members
		private Tool_InteractWithObject		m_pTool;
		private Vector2						m_vCenterGridLocation;

		private Menu_Context_Base			m_pMenu_Context_Building;
		#endregion


		//----------------------
		#region Public Methods
		public ToolContextMenu_InteractWithObject(Tool_InteractWithObject pTool)
		{
			m_pTool = pTool;
			m_vCenterGridLocation = WorldGridMath.GetCenterGridLocation(m_pTool.WorldObject.GridLocation,m_pTool.WorldObject.GetArtSpec().Size);
			// When no menu applies the tool deactivates itself, so the interaction closes instead
			// of leaving an empty selection.
			RefreshInterface();
			if (m_pMenu_Context_Building == null)
			{
				ToolManager.Get.DeactivateActiveTool<Tool_InteractWithObject>();
				return;
			}
		}

        public void Update(float fDeltaTime)
        {
            // Runs every frame so a hurry menu's cost keeps pace with the remaining build time.
            RefreshHurryCost();

            if (m_pMenu_Context_Building != null)
            {
                m_pMenu_Context_Building.Update(fDeltaTime);
            }
        }
        public virtual void UpdateLocationBasedOnCenterOfObject(Vector2 vGridLocation)
		{
			m_vCenterGridLocation = vGridLocation;
			// Only a visible menu is repositioned; a hidden menu keeps its old position until it
			// is shown.
			if(m_pMenu_Context_Building != null && m_pMenu_Context_Building.Showing == true)
			{
				m_pMenu_Context_Building.UpdatePosition();
			}
		}
		#endregion


		//----------------------
		#region Protected Methods
		protected Tool_InteractWithObject Tool		{ get	{ return( m_pTool ); } }
		protected Vector2 CenterGridLocation		{ get	{ return( m_vCenterGridLocation ); } }

		protected Menu_Context_Base BuildingContextMenu
		{
			get
			{
				return( m_pMenu_Context_Building );
			}
			set
			{
				m_pMenu_Context_Building = value;
			}
		}
		#endregion
		

		//----------------------
		#region IDestroyabble Members
		public virtual void Destroy()
		{
			if( m_pMenu_Context_Building != null )
			{
				m_pMenu_Context_Building.Close();
				m_pMenu_Context_Building = null;
			}
		}
		#endregion

		
		//----------------------
        #region Event Notifications
        public Menu_Context_Base BaseMenu
        {
            get
            {
                return m_pMenu_Context_Building;
            }
        }

        public void RefreshForObjectStateChange()
        {
            RefreshInterface();
            // Rebuilding the menu resets its position, so it is put back at the stored center
            // straight after.
            UpdateLocationBasedOnCenterOfObject(m_vCenterGridLocation);
        }

		public void Notify_ProductionGoodFinished( RALREVAN.WB.ProductionStructure pProductionStructure )
		{
			if( m_pMenu_Context_Building != null )
			{
				Menu_Context_Building_Production_Base pProductionContextMenu = m_pMenu_Context_Building as Menu_Context_Building_Production_Base;
				if( pProductionContextMenu != null )
				{
					pProductionContextMenu.Notify_ProductionGoodFinished(pProductionStructure);
				}
			}
		}

		public void Notify_ProductionGoodQueued( RALREVAN.WB.ProductionStructure pProductionStructure )
		{
			if( m_pMenu_Context_Building != null )
			{
				Menu_Context_Building_Production_Base pProductionContextMenu = m_pMenu_Context_Building as Menu_Context_Building_Production_Base;
				if( pProductionContextMenu != null )
				{
					pProductionContextMenu.Notify_ProductionGoodQueued(pProductionStructure);
				}
			}
		}

		public virtual void Notify_ResourcesChanged()
		{
			if(m_pMenu_Context_Building != null)
			{
				Menu_Context_Building_Production_Base pInstance1 = m_pMenu_Context_Building as Menu_Context_Building_Production_Base;
				if(pInstance1 != null)
				{
					pInstance1.Notify_ResourcesChanged();
					// Production menus stop here, while an upgrade menu and a clearable menu are
					// both checked and can each be notified.
					return;
				}

				Menu_Context_Building_Upgrade pInstance2 = m_pMenu_Context_Building as Menu_Context_Building_Upgrade;
				if(pInstance2 != null)
				{
					pInstance2.Notify_ResourcesChanged();
				}

                Menu_Context_Clearable pInstance3 = m_pMenu_Context_Building as Menu_Context_Clearable;
                if (pInstance3 != null)
                {
                    pInstance3.Notify_ResourcesChanged();
                }
			}
		}
		
		/// <summary>
		/// Does nothing here; derived context menus can override it.
		/// </summary>
		public virtual void Notify_SocialUserEventChanged( int iEventType )
		{
			// do nothing for the base case
		}

		public virtual void Notify_WorldViewChanged()
		{
			if( m_pMenu_Context_Building != null )
			{
				m_pMenu_Context_Building.Notify_WorldViewChanged();
			}
		}
		#endregion

		
		//----------------------
		#region Virtual Methods
		protected virtual void RefreshInterface()
		{
			// Destroy existing context menu
			RALREVANEngine.SafeDestroy<Menu_Context_Base>( ref m_pMenu_Context_Building);

			// Create whichever context menu needs to be created based on the rules of the object
			//	Hurry first, Upgrade second, Production last
			if (m_pTool.CanHurryObject())
			{
				CreateHurryContextMenu();
			}
			else if (m_pTool.CanUpgradeObject())
			{
                // Make sure a location is available for the upgrade, otherwise show social help
                if (GameLogic.Get.IsInHomeWorld())
                {
                    CreateUpgradeContextMenu();
                }
                else
                {
                    CreateUpgradeSocialHelpContextMenu();
                }
			}
			else if (m_pTool.CanObjectProduce())
			{
				CreateProductionContextMenu();
			}
			else if( m_pTool.CanObjectFulfillInteractiveDecoration() && m_pMenu_Context_Building == null )
			{
				// This cast throws if an override of CreateInteractiveDecorationMenu returns a
				// different menu type.
				Menu_Context_Building_InteractiveDecoration pInteractiveContextMenu = (Menu_Context_Building_InteractiveDecoration)CreateInteractiveDecorationMenu();

				InteractiveDecorationStructure pDecorationStructure = InteractiveDecorationStructureManager.Get.GetInteractiveDecorationStructure( (m_pTool.WorldObject as BuildingObject).UniqueInteractiveDecorationInstanceID );
				pInteractiveContextMenu.Create(pDecorationStructure);
				m_pMenu_Context_Building = pInteractiveContextMenu;
			}

			// The landmark, order board and clearable checks below read pBuilding without a null
			// check, so the selected object is expected to be a BuildingObject.
			BuildingObject pBuilding = m_pTool.WorldObject as BuildingObject;

			// Check for AHM and show the teaser as necessary
			if (Menu_WorldEditor.Get.Showing == false)
			{
				bool bCreatedTease = false;
				bool bLockedByLevel = false;
				bool bLockedByNonRestore = false;

				string sLandmarkSpecCode = pBuilding.Spec.LandmarkStructure;
				if( string.IsNullOrEmpty(sLandmarkSpecCode) == false && pBuilding.IsRestoring() == false && pBuilding.IsWaitingForRestoreCompletion() == false && pBuilding.IsRestored() == false )
				{
					int iCurrentLevel = LevelManager.Get.GetLevel( "xp", false) ;
					LandmarkSpec pLandmarkSpec = LandmarkSpecManager.Get.GetLandmarkSpec(sLandmarkSpecCode);

					// Above the unlock level the teaser always shows. At exactly the unlock level
					// it waits until no level-up menu, presentation or queued level-up is pending,
					// so the teaser does not appear before the level-up is shown. Example:
					// LevelUnlocked 10 and level 10 with a queued level-up gives no teaser, and
					// the locked-by-level text is shown instead.
					bool bShowFeatureTease =	iCurrentLevel > pLandmarkSpec.LevelUnlocked ||
												( iCurrentLevel >= pLandmarkSpec.LevelUnlocked &&
												Menu_LevelUp.Get.Showing == false &&
												LevelUpManager.Get.IsPresenting() == false &&
												LevelUpManager.Get.HasQueuedLevelUp() == false );

					if (bShowFeatureTease)
					{
						if (pLandmarkSpec.Restorable && UniqueBuildingChecksSucceeded(pBuilding))
						{
							Menu_FeatureTease.Get.CreateUnlockable( pBuilding );
							bCreatedTease = true;
						}
						else
						{
							bLockedByNonRestore = true;
						}
					}
					else
					{
						bLockedByLevel = true;
					}
				}

				// Only show the locked setting if we didn't present an unlockable menu
				if( bCreatedTease == false )
				{
					// Text is looked up by building id and then by the current gameplay phase; a
					// missing entry at either step shows nothing.
					Dictionary<string,string> pLockedByLevelDicts = null;
					JSON_Menus_WB.JSON_FeatureTease.JSON_LockedText pLockedJSON = JSONData.Get.Menus_WB.FeatureTease.LockedText;

					// Determine which dictionary to use
					if( bLockedByLevel )
					{
						pLockedByLevelDicts = pLockedJSON.LockedByLevel.TryGetValueOrReturnDefault(pBuilding.Spec.UniqueWorldObjectID);
					}
					else if( bLockedByNonRestore )
					{
						pLockedByLevelDicts = pLockedJSON.LockedBecauseNotRestorable.TryGetValueOrReturnDefault(pBuilding.Spec.UniqueWorldObjectID);
					}

					if( pLockedByLevelDicts != null )
					{
						string sCurrentPhase = WorldObject.PhaseToString(pBuilding.GetCurrentGameplayPhase());

						string sLevelDictionary = pLockedByLevelDicts.TryGetValueOrReturnDefault(sCurrentPhase);

						if(sLevelDictionary != null)
						{
							LandmarkSpec pLandmarkSpec = LandmarkSpecManager.Get.GetLandmarkSpec(sLandmarkSpecCode);
							BuildingObject pDependentObject = null;

							// A landmark that cannot be restored shows the dependent-landmark menu
							// only when it names a landmark it depends on; otherwise no locked
							// message appears.
							if(bLockedByNonRestore && UniqueBuildingChecksSucceeded(pBuilding))
							{
								if(string.IsNullOrEmpty(pLandmarkSpec.LandmarkDependentOn) == false )
								{
									pDependentObject = WorldObjectOrganizer.Get.GetLandmarkBuilding(pLandmarkSpec.LandmarkDependentOn);

									System.Text.StringBuilder sFillText = new System.Text.StringBuilder( sLevelDictionary.LocalizeKey() );
									sFillText = sFillText.Replace( "<LEVEL>" , pLandmarkSpec.LevelUnlocked.ToString() );
									sFillText = sFillText.Replace( "<WORLDOBJECTNAME>" , pBuilding.BaseSpec.GetDisplayName() );
									string sTextToPresent = sFillText.ToString();

									string sTitle = pLockedJSON.LockedBecauseNotRestorable_Title.TryGetValueOrReturnDefault(pBuilding.Spec.UniqueWorldObjectID).TryGetValueOrReturnDefault( sCurrentPhase ).LocalizeKey();
									Menu_LandmarkRestore_Dependant.Get.Create( sTitle, "Buildings", sTextToPresent, "UI_Menu_Background_LandmarkLockedPlaceholder-M01_001", pDependentObject );
								}
							}
							else if(UniqueBuildingChecksSucceeded(pBuilding))
							{
								// Full-experience display shows the XP total needed for the unlock
								// level; otherwise the level number itself.
								long iLevelRequired;
								if (LevelManager.Get.ShouldDisplayFullExperience())
								{
									iLevelRequired = LevelRequirementsManager.Get.GetExperienceRequiredForLevel(pLandmarkSpec.LevelUnlocked, "xp");
								}
								else
								{
									iLevelRequired = pLandmarkSpec.LevelUnlocked;
								}
								Menu_FeatureTease.Get.CreateLocked( null, "Buildings", pBuilding.Spec.UniqueWorldObjectID, iLevelRequired, sLevelDictionary,pBuilding.Spec.UniqueWorldObjectID ); 
							}
						}
					}
				}

				if(string.IsNullOrEmpty(pBuilding.Spec.OrderBoardContext) == false && pBuilding.IsRestored())
				{
					if(pBuilding.CanShowResourceOrderBoard())
					{
						Menu_ResourceOrderBoard.Get.Create(pBuilding.Spec.OrderBoardContext);
					}
				}

				if(string.IsNullOrEmpty(pBuilding.Spec.TimedCargoShipmentPortContext) == false && pBuilding.IsRestored())
				{
					// Away from the home world the port menu opens only while its current shipment
					// is available.
					if(GameLogic.Get.IsInHomeWorld() || TimedCargoShipmentPortManager.Get.GetShipmentPort(pBuilding.Spec.TimedCargoShipmentPortContext).CurrentShipment.IsAvailable())
					{
						Menu_TimedCargoShipmentPort.Get.Create(pBuilding.Spec.TimedCargoShipmentPortContext);
					}
				}

			}

			// Check for Clearables and show the teaser if the player isn't high enough level
			if( pBuilding.IsClearable() )
			{
				int iCurrentLevel = LevelManager.Get.GetLevel( "xp", false) ;
				// Clearables need their own level, set in tuning; below it a floating hint is
				// shown instead of the menu.
				if(iCurrentLevel >= JSONData.Get.Tuning_WB.Clearables.LevelRequired)
				{
					CreateClearableContextMenu();
				}
				else
				{
					if( LevelManager.Get.ShouldDisplayFullExperience() == false )
					{
						string sTextToPresent = Extensions_String.LocalizeKey(JSONData.Get.Tuning_WB.Clearables.TextKey_Clearables_NotUnlocked_Detail_Normal).Replace ( "<LEVEL>" , JSONData.Get.Tuning_WB.Clearables.LevelRequired.ToString() );
						RALREVAN.TK2D.FloatingTextPresentationManager.Get.PresentText( "NotUnlocked_Default" , sTextToPresent , "NotUnlocked_Default" , pBuilding.BaseView.GetParentObject()); 
					}
					else
					{
						string sTextToPresent = Extensions_String.LocalizeKey(JSONData.Get.Tuning_WB.Clearables.TextKey_Clearables_NotUnlocked_Detail_WithIcon);
						string sLevelAsString = LevelRequirementsManager.Get.GetExperienceRequiredForLevel(JSONData.Get.Tuning_WB.Clearables.LevelRequired , "xp").GetAbbreviatedNumber();

						RALREVAN.TK2D.FloatingTextPresentationManager.Get.PresentText( "NotUnlocked_WithIcon_Default" ,sTextToPresent , "NotUnlocked_WithIcon_Default" , pBuilding.BaseView.GetParentObject()); 
						// The XP amount is shown as a second floating text next to the "xp" icon.
						RALREVAN.TK2D.FloatingTextPresentationManager.Get.PresentText("NotUnlockedLevel_Default", sLevelAsString, "NotUnlockedLevel_Default", pBuilding.BaseView.GetParentObject(), 0, "xp");
					}

				}
			}
		}

		protected void CreateProductionContextMenu()
		{
			// Don't destroy existing menu if it's the same one
			if( m_pMenu_Context_Building == null )
			{
				// A single-slot spec gets the single-slot menu and every other spec gets the queue
				// menu; subclasses pick the concrete types through the two factory methods.
				int uniqueProductionStructureInstanceID = (m_pTool.WorldObject as BuildingObject).UniqueProductionStructureInstanceID;
				Menu_Context_Building_Production_Base pMenu;
				ProductionStructure pProductionStructure = ProductionStructureManager.Get.GetProductionStructure(uniqueProductionStructureInstanceID) as ProductionStructure;
				if ( pProductionStructure.Spec.IsSingleSlotProduction() == true)
				{
					pMenu = CreateSingleSlotProductionMenu(uniqueProductionStructureInstanceID);
				}
				else
				{
					pMenu = CreateQueueProductionMenu(uniqueProductionStructureInstanceID);
				}

				pMenu.Create( pProductionStructure , m_pTool.WorldObject );
				m_pMenu_Context_Building = pMenu;

				// Reported to the manager only when a new menu is actually built, not when an
				// existing one is kept.
				ProductionStructureManager.Get.Notify_OpenedNewViewOfProductionStructure( m_pTool.WorldObject as BuildingObject );
			}
		}

		protected virtual Menu_Context_Building_Production_Base CreateQueueProductionMenu( int iUniqueProductionStructureInstanceID )
		{
			return new Menu_Context_Building_ProductionQueue();
		}

		protected virtual Menu_Context_Building_Production_Base CreateSingleSlotProductionMenu( int iUniqueProductionStructureInstanceID )
		{
			return new Menu_Context_Building_ProductionSingleSlot();
		}

		protected virtual void CreateUpgradeContextMenu()
		{
			if ( m_pMenu_Context_Building == null )
			{
				Menu_Context_Building_Upgrade pUpgradeMenu = new Menu_Context_Building_Upgrade();
				pUpgradeMenu.Create( m_pTool.WorldObject as BuildingObject );
				m_pMenu_Context_Building = pUpgradeMenu;
			}
		}

        protected virtual void CreateUpgradeSocialHelpContextMenu()
        {
            if (m_pMenu_Context_Building == null)
            {
                BuildingObject pBuilding = m_pTool.WorldObject as BuildingObject;

                Menu_Context_Building_SocialHelp_Upgrade pUpgradeMenu = new Menu_Context_Building_SocialHelp_Upgrade();
                pUpgradeMenu.Create(pBuilding);
                m_pMenu_Context_Building = pUpgradeMenu;
            }
        }

        protected virtual void CreateHurryContextMenu()
		{
			// Don't destroy existing menu if it's the same one
			if ( m_pMenu_Context_Building == null )
			{
				Menu_Context_Building_Hurry pHurryMenu = new Menu_Context_Building_Hurry();
				pHurryMenu.Create( m_pTool.WorldObject as BuildingObject );
				m_pMenu_Context_Building = pHurryMenu;
			}
		}

		protected virtual void CreateClearableContextMenu()
		{
			// Don't destroy existing menu if it's the same one
			if ( m_pMenu_Context_Building == null )
			{
				Menu_Context_Clearable pClearableMenu = new Menu_Context_Clearable();
				pClearableMenu.Create( m_pTool.WorldObject as BuildingObject );
				m_pMenu_Context_Building = pClearableMenu;
			}
		}

		protected virtual bool UniqueBuildingChecksSucceeded( BuildingObject pObject )
		{
			// Returns true here; subclasses can veto landmark teasers and locked menus per
			// building.
			return true;
		}

		protected virtual Menu_Context_Base CreateInteractiveDecorationMenu()
		{ 
			return new Menu_Context_Building_InteractiveDecoration(); 
		}
		#endregion


		//----------------------
		#region Internal Methods
		private void RefreshHurryCost()
		{
			BuildingObject pObject = m_pTool.WorldObject as BuildingObject;
			if(m_pMenu_Context_Building != null && pObject != null)
			{
				Menu_Context_Building_Hurry pHurryMenu = m_pMenu_Context_Building as Menu_Context_Building_Hurry;
				if(pHurryMenu != null)
				{
					pHurryMenu.RefreshHurryCost();
				}
			}
		}
		#endregion
	}
}
