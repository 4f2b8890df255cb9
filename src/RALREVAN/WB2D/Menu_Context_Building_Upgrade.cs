/*
 * Builds and runs the context menu that opens over a building to show its upgrade order. Create
 * lays out the parts that stay for the menu's whole life: the title, the level text and sublevel
 * bar, the rent bar when the building generates resources, and the building cycler. It then runs
 * Update once so the variable part exists before the touch area is measured. While showing, Update
 * switches among three displays (no order, waiting for an order, order ready) by comparing the
 * building's state with m_eDisplayMode, tearing down the other two and building the matching one
 * only when the mode changes. The upgrade, trash, rush and cycler clicks act on the building or
 * hand off to other managers, and Destroy or Refresh clear all three displays.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using RALREVAN.TK2D;

namespace RALREVAN.WB2D
{
	//===========================================================================
	//===========================================================================
	public partial class Menu_Context_Building_Upgrade : Menu_Context_Base
	{
		//=======================================================================
		//=======================================================================
		public enum LocalSpriteDepth
		{
			UNSPECIFIED = -1,

			/// <summary>
			/// Each Min/Max pair reserves a block of depth values for one part of the menu, for
			/// example 0..12 for the scroller and 37..40 for the resource display; the members
			/// without a value count on from ResourceDisplay_Max, so Text is 41 and Button is 44.
			/// </summary>
			Scroller_Min = 0,
			Scroller_Max = 12,
			BuildingCycler_Min = 13,
			BuildingCycler_Max = 17,
			ResourceDetails_Min = 18,
			ResourceDetails_Max = 35,
			ResourceDisplay_Checkmark = 36,
			ResourceDisplay_Min = 37,
			ResourceDisplay_Max = 40,

			Text,
			Text_Outline,

			ButtonDecal,
			Button,

			Rectangle_Front,
			Rectangle_Mid,
			Rectangle_Back,

			/// <summary>
			/// ProgressBar_Min takes the next value, 48, which gives the progress bars the six
			/// values 48..53; Background then follows as 54 and Arrow as 55.
			/// </summary>
			ProgressBar_Min,
			ProgressBar_Max = 53,

			Background,
			Arrow,

			/// <summary>
			/// COUNT comes out as 56, one past Arrow, and LAST is another name for Arrow's value of
			/// 55.
			/// </summary>
			COUNT,
			LAST = Arrow
		}

		//=======================================================================
		//=======================================================================
		public enum DisplayMode
		{
			/// <summary>
			/// NONE means no display has been built; Create and Refresh set it so the next Update
			/// always builds the display that matches the building's state.
			/// </summary>
			NONE,
			NoOrder,
			OrderReady,
			WaitingForOrder
		};

		//=======================================================================
		//=======================================================================
		private RALREVAN.WB.BuildingObject					m_pBuildingObject					= null;
		/// <summary>
		/// Position of this building in the list of world objects that share its unique world
		/// object ID, found in Create; -1 until found. GetNextBuilding and GetPrevBuilding step
		/// from it.
		/// </summary>
		private int										m_iBuildingIndex						= -1;
		private DisplayMode								m_eDisplayMode						= DisplayMode.NONE;
		/// <summary>
		/// Set only when the building has a resource generator; Update skips the rent texts while
		/// it is null.
		/// </summary>
		private ResourceCollection						m_pMaxGeneratedResources			= null;

		//=======================================================================
		//=======================================================================
		private RALREVAN.WB.JSON_Menus_WB.JSON_Context_Building_Upgrade				m_pConfig						= null;
		protected RALREVAN.TK2D.ProgressBar											m_pProgressBar_Rent				= null;
		private RALREVAN.TK2D.ProgressBar											m_pProgressBar_Sublevels		= null;
		private RALREVAN.TK2D.RALREVANText												m_pText_BuildingLevel			= null;
		private tk2dSprite														m_pSprite_LevelIcon				= null;
		private tk2dSprite									m_pSprite_ResourceGenerationIcon	= null;
		private View_BuildingCycler							m_pBuildingCycler					= null;
		private RALREVAN.TK2D.Button								m_pButton_Upgrade					= null;
		private tk2dSprite									m_pOverlay_Upgrade					= null;
		private RALREVAN.TK2D.Button								m_pButton_Trash						= null;
		private tk2dSprite									m_pOverlay_Trash					= null;
		private RALREVAN.TK2D.UIResourceCostList					m_pUIResourceCostDisplay_UpgradeCost	= null;
		protected RALREVAN.TK2D.UIResourceCostList			UIResourceCostDisplay_UpgradeCost	{	get { return m_pUIResourceCostDisplay_UpgradeCost;		}	}
		private tk2dSprite									m_pSprite_TimerIcon					= null;
		private RALREVAN.TK2D.Button								m_pButton_Rush						= null;
		private tk2dSprite									m_pOverlay_Rush						= null;
		private List<tk2dSprite>							m_lst_pSprite_UpgradeCheckmarks		= new List<tk2dSprite>();
		private RALREVAN.TK2D.UIResourceCostList					m_pUIResourceCostDisplay_RushCost	= null;
		private tk2dSlicedSprite							m_pSprite_RushBackground			= null;
		private tk2dSprite									m_pSprite_Arrow						= null;
		private AutomaticInterpolator						m_pAutoInterp_Scale_UpgradeButton	= null;
		/// <summary>
		/// While true, every Update that runs while showing deactivates the active tools.
		/// </summary>
		private bool										m_bDeactivate						= false;
		private tk2dSlicedSprite							m_pSprite_MainTimerBackground		= null;
		private tk2dSlicedSprite							m_pSprite_MainTrashBackground		= null;
		private tk2dSprite									m_pSprite_Reward_Currency			= null;
		private RALREVAN.TK2D.RALREVANText							m_pText_Reward_Currency				= null;
		private tk2dSprite									m_pSprite_Reward_XP					= null;
		private RALREVAN.TK2D.RALREVANText							m_pText_Reward_XP					= null;
		/// <summary>
		/// Shared by every instance of this menu and created on first use in GetNoOrderMessage,
		/// sized from the count of no-order text keys at that moment.
		/// </summary>
		private static ItemBucket<int>						s_pItemBucket_NoOrderMessages		= null;

		//=======================================================================
		//=======================================================================
		public override int ResolveLocalSpriteDepth(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
		{
			// Maps the base menu's generic depth names onto this menu's numbers so shared helpers
			// draw at the right place in the layout; any member not listed falls through to depth
			// 0.
			switch (eLocalSpriteDepth)
			{
				case TK2D.Menu_Base.LocalSpriteDepth.Scroller_Max:			return (int) LocalSpriteDepth.Scroller_Max;

				case TK2D.Menu_Base.LocalSpriteDepth.ButtonDecal:			return (int) LocalSpriteDepth.ButtonDecal;
				case TK2D.Menu_Base.LocalSpriteDepth.Button:				return (int) LocalSpriteDepth.Button;

				case TK2D.Menu_Base.LocalSpriteDepth.Text:					return (int) LocalSpriteDepth.Text;
				case TK2D.Menu_Base.LocalSpriteDepth.Text_Outline:			return (int) LocalSpriteDepth.Text_Outline;

				case TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Front:		return (int) LocalSpriteDepth.Rectangle_Front;
				case TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Mid:			return (int) LocalSpriteDepth.Rectangle_Mid;
				case TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Back:		return (int) LocalSpriteDepth.Rectangle_Back;

				case TK2D.Menu_Base.LocalSpriteDepth.Background:			return (int) LocalSpriteDepth.Background;
			}

			return 0;
		}

		//=======================================================================
		//=======================================================================
		protected RALREVAN.WB.BuildingObject BuildingObject {	get { return m_pBuildingObject;		}	}

		//=======================================================================
		//=======================================================================
		public virtual void Create(RALREVAN.WB.BuildingObject pBuildingObject)
		{
			// Reset before the lookup so a menu object reused for another building starts clean.
			m_pBuildingObject					= pBuildingObject;
			m_eDisplayMode						= DisplayMode.NONE;
			m_iBuildingIndex					= -1;

			// Finds this building's position among same-ID buildings; with three such buildings
			// and this one second in the list, m_iBuildingIndex becomes 1. If it is not found, the
			// index stays -1.
			List<RALREVAN.WB.WorldObject>	lst_pWO	= RALREVAN.WB.WorldObjectOrganizer.Get.GetWorldObjectsWithID(m_pBuildingObject.BaseSpec.UniqueWorldObjectID);
			for(int i=0; i<lst_pWO.Count; i++)
			{
				if(lst_pWO[i] == m_pBuildingObject)
				{
					m_iBuildingIndex = i;
					break;
				}
			}

			m_pConfig							= JSONData.Get.Menus_WB.Context_Building_Upgrade;

			// The menu is anchored at the centre of the building's footprint: grid location plus
			// half the current size, so a building at (10,4) with size (2,2) anchors at (11,5).
			CreateContextMenu("Menu Context Building Upgrade", SpriteDepths.Get.Menu_UpgradeContextMenu_MinDepth, SpriteDepths.Get.Menu_UpgradeContextMenu_TouchInterceptor, m_pBuildingObject.GridLocation.ToV2() + m_pBuildingObject.GetCurrentSize().ToV2()/2.0f, Vector2.zero, m_pConfig.MenuContextBuildingConfig);
			CreateRectangle("Rectangle_TitleBackground", m_pConfig.RectangleConfig_TitleBackground, (int) LocalSpriteDepth.Rectangle_Front);

			SetText("Text_BuildingName",	m_pConfig.TextConfig_BuildingName, pBuildingObject.Spec.GetDisplayName());
			SetText("Text_BuildingLevel",	m_pConfig.TextConfig_BuildingLevel, m_pBuildingObject.Level.ToString());
			m_pText_BuildingLevel = GetText("Text_BuildingLevel");

			// Only buildings that generate resources get the generation icon and the rent bar;
			// m_pMaxGeneratedResources is filled here for the same case.
			RALREVAN.WB.BuildingResourceGenerator pBuildingResourceGen = m_pBuildingObject.GetResourceGeneration();
			if(pBuildingResourceGen != null)
			{
				m_pMaxGeneratedResources = m_pBuildingObject.GetMaxGeneratedResources();
				m_pSprite_ResourceGenerationIcon = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, ResourceSpecManager.Get.GetAsset("sc", "Upgrade Menu Resource Generation Icon"), (int) LocalSpriteDepth.ResourceDisplay_Min, PositionParent.transform);
				m_pSprite_ResourceGenerationIcon.SetPositionXY(m_pConfig.Pos_ResourceGenerationIcon.V2);

				float fTotalRentTime		= pBuildingResourceGen.GetTotalCollectibleTime();
				// Despite its name this is the time already elapsed: total minus time left. With a
				// total of 3600 and 900 left it is 2700, so the ratio is 0.75; Clamp01 keeps the
				// ratio within 0..1.
				float fRemainingTimeToRent	= fTotalRentTime - pBuildingResourceGen.GetTimeUntilCollectible();
				float fRatioCompleteForRent	= Mathf.Clamp01((fRemainingTimeToRent)/fTotalRentTime);
				m_pProgressBar_Rent	= new RALREVAN.TK2D.ProgressBar(PositionParent, m_pConfig.RentProgressBar, (int) LocalSpriteDepth.ProgressBar_Min, RALREVAN.TK2D.ProgressBar.Orientation.Right, fRatioCompleteForRent);
				// The bar is built with the raw ratio, then given the rent mapping and set again
				// so the shown value passes through that mapping.
				m_pProgressBar_Rent.SetProgressToDisplayProgressMapping(BuildRentRatioMapping());
				m_pProgressBar_Rent.SetProgress(fRatioCompleteForRent);
			}
			// Shares the ProgressBar_Min depth with the rent bar and uses the level-bar mapping,
			// in which zero and the first sublevel have their own display values.
			m_pProgressBar_Sublevels	= new RALREVAN.TK2D.ProgressBar(PositionParent, m_pConfig.SublevelProgressBar, (int) LocalSpriteDepth.ProgressBar_Min, RALREVAN.TK2D.ProgressBar.Orientation.Right, m_pBuildingObject.GetSubLevelProgress());
			m_pProgressBar_Sublevels.SetProgressToDisplayProgressMapping(BuildDisplayRatioMapping());
			m_pProgressBar_Sublevels.SetBarColor(new Color32(6,219,112,255));
			m_pProgressBar_Sublevels.SetProgress(m_pBuildingObject.GetSubLevelProgress());
			m_pSprite_LevelIcon = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_LevelIcon, (int) LocalSpriteDepth.Rectangle_Front, PositionParent.transform);
			m_pSprite_LevelIcon.SetPositionXY(m_pConfig.Pos_LevelIcon.V2);

			m_pBuildingCycler			= new View_BuildingCycler();
			// The cycler gets the previous and next handlers and is told whether this building has
			// siblings with the same ID.
			m_pBuildingCycler.Create(m_pBuildingObject, (int) LocalSpriteDepth.BuildingCycler_Min, PositionParent, m_pConfig.BuildingCyclerConfig, AreThereMultipleBuildings(), OnClick_PrevBuilding, OnClick_NextBuilding);

			m_pSprite_Arrow				= RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Arrow, (int) LocalSpriteDepth.Arrow, PositionParent.transform);
			m_pSprite_Arrow.SetPositionXY(m_pConfig.Pos_Arrow.V2);

			CreateRectangle("Rectangle_Separator", m_pConfig.RectangleConfig_Separator, (int) LocalSpriteDepth.Rectangle_Back);

			// The left edge of the previous-building button sets the left edge of the visible area
			// below.
			RALREVAN.TK2D.Button pPrevButtonListItem = m_pBuildingCycler.PreviousProductionStructureButton;

			// Runs the display selection once with a zero delta before measuring. If it builds the
			// order-ready display, the upgrade button exists and can set the bottom of the area,
			// and the zero delta leaves the button's pulse unadvanced.
			Update(0);

			// Defaults to the visible area's height; when an upgrade button exists, the button's Y
			// plus half its height is used instead, for example Y -120 and height 60 give -90.
			float fBottomY						= VisibleAreaSize.y;
			if(m_pButton_Upgrade != null)
				fBottomY						= m_pButton_Upgrade.GetPositionY() + m_pButton_Upgrade.GetSize().y*0.5f;

			// Positions are turned from parent-local to world by adding the PositionParent
			// transform's X and Y.
			Rect pVisibleArea					= new Rect(	pPrevButtonListItem.GetPositionX() - pPrevButtonListItem.GetSize().x * 0.5f + PositionParent.transform.GetPositionX(),
				Background.GetPositionY() + PositionParent.transform.GetPositionY(),
				VisibleAreaSize.x,
				fBottomY);

			// FinishCreation receives the measured area, and only then does the menu open.
			FinishCreation(pVisibleArea);

			OpenPresentation();
		}

		//=======================================================================
		//=======================================================================

		static Dictionary<int, int>				s_dct_iWorldObjectInstanceID_to_iNoOrderMessageIndex = new Dictionary<int, int>();

		//=======================================================================
		//=======================================================================
		public override void Destroy()
		{
			// Coroutines stop first so a running checkmark bloop cannot touch sprites that are
			// destroyed below.
			StopAllTrackedCoroutines();

			// The resource details popup belongs with this menu and is destroyed with it.
			RALREVAN.WB.Menu_ResourceDetails.Get.Destroy();

			// All three displays are torn down whatever the current mode; each destroy routine
			// works on whichever of its parts exist.
			DestroyUpgradeReadyDisplay();

			DestroyWaitingDisplay();

			DestroyNoOrderDisplay();

			RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_Arrow);
			RALREVANEngine.SafeDestroy(ref m_pBuildingCycler);
			RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_LevelIcon);
			RALREVANEngine.SafeDestroy(ref m_pProgressBar_Sublevels);
			RALREVANEngine.SafeDestroy(ref m_pProgressBar_Rent);
			RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_MainTimerBackground);
			DestroyRectangle("Rectangle_Separator");

			// Clears the IAP-disabled floating text that HandleIAPDisabled or the rush button may
			// have raised.
			RALREVAN.TK2D.FloatingTextManager.Get.DestroyText(RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);

			// The base class is destroyed last, after the parts built on top of it.
			base.Destroy();
		}

		//=======================================================================
		//=======================================================================
		public override void Update(float fDeltaTime)
		{
			// The base update runs first; everything below runs only while the menu is showing.
			base.Update(fDeltaTime);

			if(Showing)
			{
				RALREVAN.WB.BuildingResourceGenerator pBuildingResourceGen = m_pBuildingObject.GetResourceGeneration();
				if(pBuildingResourceGen != null && m_pMaxGeneratedResources != null)
				{
					// The rent texts show only the "sc" count of the building's maximum generated
					// resources.
					string sMax = m_pMaxGeneratedResources.GetResourceCount("sc").ToString();
					// When resources are ready to collect, the bar is pinned full and the amount
					// and time texts give way to a completion text whose <COUNT> is replaced by
					// that maximum.
					if(pBuildingResourceGen.AreResourcesCollectible())
					{			
						ClearText("Text_ResourceGeneration_Amount");
						ClearText("Text_ResourceGeneration_Time");

						m_pProgressBar_Rent.SetProgress(1.0f);
						
						SetText("Text_ResourceGeneration_Split", m_pConfig.TextConfig_ResourceGeneration_Split, m_pConfig.TextKey_ResourceGenerationComplete.LocalizeKey().Replace("<COUNT>", sMax));
					}
					else
					{
						float fTotalRentTime		= pBuildingResourceGen.GetTotalCollectibleTime();
						float fRemainingTimeToRent	= fTotalRentTime - pBuildingResourceGen.GetTimeUntilCollectible();
						// Max with 0.05 keeps a sliver of bar visible right after a collection,
						// when elapsed time is near zero; unlike Create, this path has no upper
						// clamp.
						m_pProgressBar_Rent.SetProgress( Mathf.Max(0.05f, fRemainingTimeToRent/fTotalRentTime) );

						SetText("Text_ResourceGeneration_Amount", m_pConfig.TextConfig_ResourceGeneration_Amount, sMax);
						SetText("Text_ResourceGeneration_Split", m_pConfig.TextConfig_ResourceGeneration_Split, m_pConfig.TextKey_ResourceGeneration_Split.LocalizeKey());
						SetText("Text_ResourceGeneration_Time", m_pConfig.TextConfig_ResourceGeneration_Time, RALREVAN.Util.Text.GetTimeText(pBuildingResourceGen.GetTimeUntilCollectible(), RALREVAN.Util.Text.TimeFormat.HH_MM_SS));
					}
				}

				// Priority order: an order ready to fulfil wins, then an order still being waited
				// on, otherwise no order. Each branch rebuilds only when the mode differs, and the
				// create call sets the mode, so later frames skip the rebuild.
				if(m_pBuildingObject.UpgradeReady())
				{
					if(m_eDisplayMode != DisplayMode.OrderReady)
					{
						DestroyWaitingDisplay();
						DestroyNoOrderDisplay();
						CreateUpgradeReadyDisplay();
					}
				}
				else if(m_pBuildingObject.WaitingOnUpgradeReady)
				{
					if(m_eDisplayMode != DisplayMode.WaitingForOrder)
					{
						DestroyUpgradeReadyDisplay();
						DestroyNoOrderDisplay();
						CreateWaitingDisplay();
					}
				}
				else
				{
					if(m_eDisplayMode != DisplayMode.NoOrder)
					{
						DestroyUpgradeReadyDisplay();
						DestroyWaitingDisplay();
						CreateNoOrderDisplay();
					}
				}

				// The rush cost and timer are refreshed every frame in waiting mode because both
				// come from the time until the order is ready.
				if(m_eDisplayMode == DisplayMode.WaitingForOrder)
				{
					m_pUIResourceCostDisplay_RushCost.UpdateValues(GetRushCost(), null);
					SetText("Text_RequestTimer", m_pConfig.TextConfig_RequestTimer, RALREVAN.Util.Text.GetTimeText(m_pBuildingObject.GetTimeUntilUpgradeReady(), RALREVAN.Util.Text.TimeFormat.HH_MM_SS));
				}

				if(m_eDisplayMode == DisplayMode.OrderReady)
				{
					// The pulse runs only while the button is idle: not in a scale animation and
					// in its Normal visual state. Otherwise the interpolator is dropped so the
					// pulse starts fresh later.
					if(m_pButton_Upgrade.IsAnimatingScale() == false && m_pButton_Upgrade.VisualState == RALREVAN.TK2D.ButtonState.Normal)
					{
						// Each frame checks the full upgrade cost against the player's resources
						// without applying it; when unaffordable, the pulse stops at scale 1.
						if(ResourceManager.Get.CanAffordTransaction(GetUpgradeCost(), false) == false)
						{
							m_pAutoInterp_Scale_UpgradeButton	= null;
							SetUpgradeReadyButtonScale(1);

							// By default this returns false, so the button stays clickable; a
							// subclass can disable it and switch its sprites to the alternate
							// material.
							if(ShouldDisableUpgradeButtonIfResourcesInsufficient())
							{
								m_pButton_Upgrade.DisableResponse();
								m_pButton_Upgrade.GetNormalSprite().SwitchToAlternateMaterial();
								m_pOverlay_Upgrade.SwitchToAlternateMaterial();
							}
						}
						else
						{
							if(ShouldAnimateUpgradeButtonIfResourcesSufficient())
							{
								// The interpolator is created lazily from the config's time and
								// min/max scale, then advanced by the frame delta each frame.
								if(m_pAutoInterp_Scale_UpgradeButton == null)
									m_pAutoInterp_Scale_UpgradeButton	= new AutomaticInterpolator(m_pConfig.ScaleTime_UpgradeButton, m_pConfig.MinScale_UpgradeButton, m_pConfig.MaxScale_UpgradeButton, true);
								
								float fScale	= m_pAutoInterp_Scale_UpgradeButton.Update(fDeltaTime);
								SetUpgradeReadyButtonScale(fScale);
							}
							else
							{
								m_pAutoInterp_Scale_UpgradeButton	= null;
								SetUpgradeReadyButtonScale(1);
							}
						}
					}
					else
					{
						m_pAutoInterp_Scale_UpgradeButton	= null;
					}
				}

				if(m_bDeactivate)
					ToolManager.Get.DeactivateActiveTools();
			}
		}

		//===================================================================
		//===================================================================
		public override void Close()
		{
			// Closing does not destroy the menu right away; PostClosePresentation deactivates
			// tools and calls Destroy once the close presentation ends.
			RALREVAN.WB.Menu_ResourceDetails.Get.Close();
			ClosePresentation();
		}

		//=======================================================================
		//=======================================================================
		public void Notify_ResourcesChanged()
		{
		}

		//=======================================================================
		//=======================================================================
		public virtual void Refresh()
		{
			// Clears every display and resets the mode to NONE, so the next Update rebuilds
			// whichever display matches the building's current state, such as after an instant
			// upgrade.
			DestroyWaitingDisplay();
			DestroyUpgradeReadyDisplay();
			DestroyNoOrderDisplay();
			m_eDisplayMode					= DisplayMode.NONE;
		}

		//=======================================================================
		//=======================================================================
		public void HideUpgradeResourceDisplay(int iResourceIndex)
		{
			// iResourceIndex must be a valid index into the cost list. The checkmark list may be
			// shorter or hold nulls for resources without a checkmark, so both are checked before
			// hiding.
			RALREVAN.TK2D.UIResourceCost pUpgradeCost	= m_pUIResourceCostDisplay_UpgradeCost.ResourceCostList[iResourceIndex];
			pUpgradeCost.Hide();
			if(iResourceIndex < m_lst_pSprite_UpgradeCheckmarks.Count)
			{
				tk2dSprite pCheckmark	= m_lst_pSprite_UpgradeCheckmarks[iResourceIndex];
				if(pCheckmark != null)
					pCheckmark.Hide();
			}
		}

		//=======================================================================
		//=======================================================================
		public void SetLevelBarProgress(float fProgress)
		{
			m_pProgressBar_Sublevels.SetProgress(fProgress);
		}

		//=======================================================================
		//=======================================================================
		public void UpdateUpgradeResourceDisplay(ResourceCollection pPrimary, ResourceCollection pSecondary)
		{
			// Does nothing unless the order-ready display exists, since only that display builds
			// the cost list.
			if(m_pUIResourceCostDisplay_UpgradeCost != null)
			{
				m_pUIResourceCostDisplay_UpgradeCost.UpdateValues(pPrimary, pSecondary);

				bool bHelpResource;
				// When the help manager reports the requested resource as helped, the first cell
				// showing that resource code has its amount text hidden.
				string sResource				= RALREVAN.WB.BuildingOrderHelpManager.Get.GetRequestedResource(m_pBuildingObject, out bHelpResource);
				if(bHelpResource)
				{
					for(int i=0; i<m_pUIResourceCostDisplay_UpgradeCost.ResourceCostList.Count; i++)
					{
						string sResourcePerRentGrid	= m_pUIResourceCostDisplay_UpgradeCost.ResourceCostList[i].ResourceCode;
						if( sResourcePerRentGrid == sResource)
						{
							m_pUIResourceCostDisplay_UpgradeCost.ResourceCostList[i].Text_Amount.Hide();
							break;
						}
					}
				}
			}
		}

		//=======================================================================
		//=======================================================================
		public void HideUpgradeReadyButtons()
		{
			// Expects the order-ready display to exist; each of the four parts is hidden directly.
			m_pButton_Upgrade.Hide();
			m_pOverlay_Upgrade.Hide();
			m_pButton_Trash.Hide();
			m_pOverlay_Trash.Hide();
		}

		//=======================================================================
		//=======================================================================
		public void HandleIAPDisabled()
		{
			// Only acts when the "IAP" feature is off: two floating texts are anchored to the
			// upgrade button, the second tagged with "hc".
			if(FeaturesManager.Get.IsFeatureEnabled("IAP") == false)
			{
				JSON_IAP_Base pConfig	= RALREVAN.JSONData.Get.IAP_Base;
				string sMessageFormat	= pConfig.IAPDisabled_NoResourceMessage.LocalizeKey();
				RALREVAN.TK2D.FloatingTextPresentationManager.Get.PresentText(	pConfig.IAPDisabled_FloatTextKey, sMessageFormat, pConfig.IAPDisabled_FloatTextKey, m_pButton_Upgrade.transform.gameObject, 10);
				RALREVAN.TK2D.FloatingTextPresentationManager.Get.PresentText(	pConfig.IAPDisabled_ResourceDetail_FloatTextKey, pConfig.IAPDisabled_ResourceDetailMessage.LocalizeKey(), pConfig.IAPDisabled_ResourceDetail_FloatTextKey, m_pButton_Upgrade.transform.gameObject, 0, "hc");
			}
		}

		//=======================================================================
		//=======================================================================
		public void Notify_SocialHelpRequested()
		{
			// Re-runs the order-ready refresh with the bloop flag set, so the checkmark over the
			// requested resource animates.
			RefreshUpgradeReady(true);
		}

		//=======================================================================
		//=======================================================================
		protected override void PostClosePresentation()
		{
			// Active tools are deactivated before the menu tears itself down.
			RALREVAN.WB.ToolManager.Get.DeactivateActiveTools();
			Destroy();
		}

		//=======================================================================
		//=======================================================================
		protected override void OnClick_Background(tk2dUIItem pItem)
		{
			// A tap on the background is also reported to the resource details popup as a tap
			// elsewhere.
			base.OnClick_Background(pItem);
			RALREVAN.WB.Menu_ResourceDetails.Get.OnClick_OtherUIItem();
		}

		//=======================================================================
		//=======================================================================
		protected virtual void LogEvent_RushedTimer(ResourceCollection pCollection)
		{
		}

		//=======================================================================
		// Intentionally a no-op hook.
		//=======================================================================
		protected virtual void OnDown_Icon(tk2dUIItem pItem)
		{
		}

		//=======================================================================
		//=======================================================================
		protected virtual bool ShouldAnimateUpgradeButtonIfResourcesSufficient()
		{
			// Default keeps the upgrade button pulsing whenever the upgrade is affordable.
			return true;
		}

		//=======================================================================
		//=======================================================================
		protected virtual bool ShouldDisableUpgradeButtonIfResourcesInsufficient()
		{
			// Default leaves the button usable even when the upgrade cannot be afforded.
			return false;
		}

		//=======================================================================
		//=======================================================================
		protected virtual void OnClick_Trash(tk2dUIItem pItem)
		{
			// Trashing discards the order's requirements and moves straight to the waiting
			// display, setting the mode to WaitingForOrder, so the next Update keeps it as long as
			// the building reports it is waiting.
			RALREVAN.WB.Menu_ResourceDetails.Get.OnClick_OtherUIItem();

			m_pBuildingObject.TrashUpgradeRequirements();
			DestroyUpgradeReadyDisplay();
			DestroyNoOrderDisplay();
			CreateWaitingDisplay();
			// Records the action and tells the tutorial which button was pressed.
			RALREVAN.ActionTracker.Get.TrackAction("TrashBuildingOrder");
			RALREVAN.WB.TutorialManager.Get.Notify_ButtonPressed("BuildingUpgrade_Trash");
		}

		//=======================================================================
		// When the Upgrade button in the upgrade context menu is clicked,
		// the BuildingUpgradePresentation singleton handles the upgrade.
		//=======================================================================
		private void OnClick_Upgrade(tk2dUIItem pItem)
		{
			// The debug shortcut applies only when the upgrade is affordable; it upgrades with no
			// presentation and uses Refresh to rebuild the displays for the new level.
			if (	DebugOptions.Get.BuildingUpgradesAreInstantaneous
				&&	ResourceManager.Get.CanAffordTransaction(GetUpgradeCost(), false))
			{
				BuildingUpgradePresentation.Get.UpgradeBuilding_NoPresentation(m_pBuildingObject);
				Refresh();
			}
			else
			{
				RALREVAN.WB.Menu_ResourceDetails.Get.OnClick_OtherUIItem();

				// The list of resources is taken from what appears on the Upgrade Menu.
				List<string> lstResources = new List<string>();
				// Codes are collected in the order the cost cells are shown.
				foreach (RALREVAN.TK2D.UIResourceCost pUIResourceCost in m_pUIResourceCostDisplay_UpgradeCost.ResourceCostList)
				{
					lstResources.Add(pUIResourceCost.ResourceCode);
				}

				// Any running scripted presentation is stopped before the upgrade presentation
				// takes over.
				StopScriptedPresentation();

				BuildingUpgradePresentation	pBuildingUpgradePresentation	= BuildingUpgradePresentation.Get;
				// The upgrade coroutine runs on the engine and is tracked by the presentation
				// object, not by this menu, with an empty context; the cost is read at click time.
				RALREVANEngine.Get.StartCoroutine(pBuildingUpgradePresentation.TrackCoroutine( pBuildingUpgradePresentation.Handle_UpgradeBuilding(GetUpgradeCost(), lstResources, m_pBuildingObject), string.Empty) );
			}
		}

		//=======================================================================
		//=======================================================================
		private void OnClick_Rush(tk2dUIItem pItem)
		{
			// With hard-currency confirmation on, the first tap only shows the "tap again" text
			// and returns; a second tap goes on to the purchase.
			RALREVAN.TK2D.Button	pButton			= pItem.GetComponent<RALREVAN.TK2D.Button>();
			if(RALREVAN.WB.SettingsManager.Get.HardCurrencyConfirmation && pButton.IsFirstClick())
			{
				RALREVAN.TK2D.FloatingTextPresentationManager.Get.PresentText(RALREVAN.WB.JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext, RALREVAN.WB.JSONData.Get.Tuning_WB.TapAgainToConfirm.TextKey.LocalizeKey(), RALREVAN.WB.JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext, pButton.transform.gameObject);
				return;
			}

			// The rush cost is computed at click time from the remaining wait, so it matches the
			// value shown that frame.
			ResourceCollection pCost	= GetRushCost();
			if(ResourceManager.Get.CanAffordTransaction(pCost, false))
			{
				// On success the order is rushed, the cost is charged, the hook is logged and a
				// hurry sound plays, in that order.
				m_pBuildingObject.RushUpgradeRequest();
				ResourceManager.Get.ApplyTransaction(pCost, false);
				LogEvent_RushedTimer(pCost);
				AudioManager.Get.PlayAudio(RALREVAN.WB.AudioClipContexts.Get.Hurry_General);
			}
			else
			{
				// When the rush cannot be paid, the store opens on the first resource code of the
				// cost if IAP is on; otherwise the same two IAP-disabled texts as
				// HandleIAPDisabled are shown, anchored to the rush button.
				if(FeaturesManager.Get.IsFeatureEnabled("IAP"))
				{
					List<string> lst_sResourceCodes = new List<string>(pCost.GetResourceCodes() );
					RALREVAN.WB.Menu_ResourceStore.Get.Create(lst_sResourceCodes[0], "Rush", "UpgradeRequest", false);
				}
				else
				{
					JSON_IAP_Base pConfig	= RALREVAN.JSONData.Get.IAP_Base;
					string sMessageFormat	= pConfig.IAPDisabled_NoResourceMessage.LocalizeKey();
					RALREVAN.TK2D.FloatingTextPresentationManager.Get.PresentText(	pConfig.IAPDisabled_FloatTextKey, sMessageFormat, pConfig.IAPDisabled_FloatTextKey, pButton.transform.gameObject, 10);
					RALREVAN.TK2D.FloatingTextPresentationManager.Get.PresentText(	pConfig.IAPDisabled_ResourceDetail_FloatTextKey, pConfig.IAPDisabled_ResourceDetailMessage.LocalizeKey(), pConfig.IAPDisabled_ResourceDetail_FloatTextKey, pButton.transform.gameObject, 0, "hc");
				}
			}
		}

		//=======================================================================
		//=======================================================================
		private void OnClick_NextBuilding(tk2dUIItem pItem)
		{
			// The interact tool is reconfigured with the next same-ID building and activated
			// again, after the active tools have been deactivated.
			RALREVAN.WB.ToolManager.Get.DeactivateActiveTools();
			RALREVAN.WB.ToolManager.Get.GetTool<RALREVAN.WB.Tool_InteractWithObject>().Configure(GetNextBuilding());
			RALREVAN.WB.ToolManager.Get.ActivateTool<RALREVAN.WB.Tool_InteractWithObject>();
		}

		//=======================================================================
		//=======================================================================
		private void OnClick_PrevBuilding(tk2dUIItem pItem)
		{
			// Same steps as OnClick_NextBuilding, going back one building and wrapping to the end.
			RALREVAN.WB.ToolManager.Get.DeactivateActiveTools();
			RALREVAN.WB.ToolManager.Get.GetTool<RALREVAN.WB.Tool_InteractWithObject>().Configure(GetPrevBuilding());
			RALREVAN.WB.ToolManager.Get.ActivateTool<RALREVAN.WB.Tool_InteractWithObject>();
		}

		//=======================================================================
		// The order-ready display: the upgrade cost with its checkmarks, the
		// upgrade button, the trash button when the order can be trashed, and
		// the rewards the upgrade gives.
		//=======================================================================
		protected virtual void CreateUpgradeReadyDisplay()
		{
			// The mode is set first so Update sees OrderReady even before the parts below are
			// built.
			m_eDisplayMode										= DisplayMode.OrderReady;

			ResourceCollection pUpgradeCost						= GetUpgradeCost();
			// The grid layout is picked by how many resource types the cost has, and each icon's
			// press-down goes to the OnDown_Icon hook.
			m_pUIResourceCostDisplay_UpgradeCost				= new RALREVAN.TK2D.UIResourceCostList(pUpgradeCost, m_pConfig.GetResourceGridConfigForCount(pUpgradeCost.GetResourceCodes().Count), (int) LocalSpriteDepth.ResourceDisplay_Min, "Upgrade Menu Resource Cost Icon", PositionParent.transform, false, false, null, null, null, OnDown_Icon);

			m_pButton_Upgrade									= RALREVAN.TK2D.TK2DFactory.Get.CreateButton(null, m_pConfig.Button_Upgrade_Normal, m_pConfig.Button_Upgrade_Pressed, null, null, (int) LocalSpriteDepth.Button, null, null, null, null, OnClick_Upgrade, PositionParent.transform, false);
			m_pButton_Upgrade.SetPositionXY(m_pConfig.Pos_Button_Upgrade.V2);
			m_pOverlay_Upgrade									= RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Overlay_Upgrade, (int) LocalSpriteDepth.ButtonDecal, PositionParent.transform);
			m_pOverlay_Upgrade.SetPositionXY(m_pConfig.Pos_Overlay_Upgrade.V2);
			// The overlay is registered to the button's Default animation so it moves with the
			// button.
			m_pButton_Upgrade.RegisterAnimation("Default", m_pOverlay_Upgrade.transform, false, false);

			// The trash button, its overlay and its background appear only when the building
			// allows its upgrade requirements to be trashed.
			if(ShouldShowTrashButton())
			{
				m_pButton_Trash									= RALREVAN.TK2D.TK2DFactory.Get.CreateButton(null, m_pConfig.Button_Trash_Normal, m_pConfig.Button_Trash_Pressed, null, null, (int) LocalSpriteDepth.Button, null, null, null, null, OnClick_Trash, PositionParent.transform, false);
				m_pButton_Trash.SetPositionXY(m_pConfig.Pos_Button_Trash.V2);
				m_pOverlay_Trash								= RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Overlay_Trash, (int) LocalSpriteDepth.ButtonDecal, PositionParent.transform);
				m_pOverlay_Trash.SetPositionXY(m_pConfig.Pos_Overlay_Trash.V2);
				m_pButton_Trash.RegisterAnimation("Default", m_pOverlay_Trash.transform, false, false);

				RALREVAN.WB.JSON_Menus_WB.JSON_Context_Building_Upgrade.JSON_Context_Building_ExtraSlicedBackground pTrashBackground = m_pConfig.Trash_Background;
				m_pSprite_MainTrashBackground					= RALREVAN.TK2D.TK2DFactory.Get.CreateSlicedSprite(null, pTrashBackground.Asset_Background, pTrashBackground.Background_Borders, (int) LocalSpriteDepth.Rectangle_Back, PositionParent.transform);
				m_pSprite_MainTrashBackground.SetDimensions(pTrashBackground.Size_Background.V2);
				m_pSprite_MainTrashBackground.anchor			= pTrashBackground.Anchor;
				m_pSprite_MainTrashBackground.SetColor(pTrashBackground.Color_Background.ToColor());
				m_pSprite_MainTrashBackground.SetPositionXY(pTrashBackground.Pos_Background.V2);
			}

			// Reward icons use the "sc" and "xp" asset lookups; their texts are left for
			// RefreshUpgradeReady to fill.
			m_pSprite_Reward_Currency							= RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, ResourceSpecManager.Get.GetAsset("sc", "Upgrade Menu Reward Icon"), (int) LocalSpriteDepth.Rectangle_Front, PositionParent.transform);
			m_pSprite_Reward_Currency.SetPositionXY(m_pConfig.Pos_UpgradeCurrency.V2);
			m_pText_Reward_Currency								= new RALREVAN.TK2D.RALREVANText(m_pConfig.TextConfig_Reward_Currency, (int) LocalSpriteDepth.Text, PositionParent.transform, RALREVAN.TK2D.MTLTK2D.Get.CurrentRenderLayer);
			m_pSprite_Reward_XP									= RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, ResourceSpecManager.Get.GetAsset("xp", "Upgrade Menu Reward Icon"), (int) LocalSpriteDepth.Rectangle_Front, PositionParent.transform);
			m_pSprite_Reward_XP.SetPositionXY(m_pConfig.Pos_UpgradeStar.V2);
			m_pText_Reward_XP									= new RALREVAN.TK2D.RALREVANText(m_pConfig.TextConfig_Reward_XP, (int) LocalSpriteDepth.Text, PositionParent.transform, RALREVAN.TK2D.MTLTK2D.Get.CurrentRenderLayer);

			// Fills the cost, checkmarks and reward amounts.
			RefreshUpgradeReady();
		}

		//=======================================================================
		//=======================================================================
		private void CreateWaitingDisplay()
		{
			// The mode is set first, the same way CreateUpgradeReadyDisplay does it.
			m_eDisplayMode										= DisplayMode.WaitingForOrder;

			SetText(	"Text_UpgradeRequest", m_pConfig.TextConfig_UpgradeRequest, m_pConfig.TextKey_UpgradeRequest.LocalizeKey());

			m_pSprite_TimerIcon								= RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_TimerIcon, (int) LocalSpriteDepth.Rectangle_Front, PositionParent.transform);
			m_pSprite_TimerIcon.SetPositionXY(m_pConfig.Pos_TimerIcon.V2);
			
			// Built with the rush cost at this moment; Update refreshes its values each frame.
			m_pUIResourceCostDisplay_RushCost				= new RALREVAN.TK2D.UIResourceCostList(GetRushCost(), m_pConfig.ResourceGrid_RushCost, (int) LocalSpriteDepth.ResourceDisplay_Min, "Upgrade Request Rush Icon", PositionParent.transform);
			m_pButton_Rush									= RALREVAN.TK2D.TK2DFactory.Get.CreateButton(
																	null,
																	m_pConfig.Button_Rush_Normal,
																	m_pConfig.Button_Rush_Pressed,
																	null,
																	null,
																	(int) LocalSpriteDepth.Button,
																	null,
																	null,
																	null,
																	null,
																	OnClick_Rush,
																	PositionParent.transform,
																	false);
			m_pButton_Rush.SetPositionXY(m_pConfig.Pos_Button_Rush.V2);
			
			m_pOverlay_Rush									= RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(
																	null,
																	m_pConfig.Asset_Overlay_Rush,
																	(int) LocalSpriteDepth.ButtonDecal,
																	PositionParent.transform);
			m_pOverlay_Rush.SetPositionXY(m_pConfig.Pos_Overlay_Rush.V2);
			m_pButton_Rush.RegisterAnimation("Default", m_pOverlay_Rush.transform, false, false);
			
			// The rush area's sliced background is sized, anchored and placed from config and
			// drawn at Rectangle_Back.
			m_pSprite_RushBackground						= RALREVAN.TK2D.TK2DFactory.Get.CreateSlicedSprite(null, m_pConfig.Asset_Rush_Background, m_pConfig.Borders_Rush_Background, (int) LocalSpriteDepth.Rectangle_Back, PositionParent.transform);
			m_pSprite_RushBackground.SetDimensions(m_pConfig.Size_Rush_Background.V2);
			m_pSprite_RushBackground.anchor					= m_pConfig.Anchor_Rush_Background;
			m_pSprite_RushBackground.SetPositionXY(m_pConfig.Pos_Rush_Background.V2);
		}

		//=======================================================================
		//=======================================================================
		private void CreateNoOrderDisplay()
		{
			// This display is only a text, cleared again by DestroyNoOrderDisplay.
			m_eDisplayMode										= DisplayMode.NoOrder;
			SetText(	"Text_NoOrder", m_pConfig.TextConfig_NoOrder, GetNoOrderMessage());
		}

		//=======================================================================
		//=======================================================================
		private string GetNoOrderMessage()
		{
			// On a building's first lookup an index is drawn from the shared bucket and stored
			// under its instance ID; every later call for that building returns the same text key.
			int iIndex							= -1;
			if(s_dct_iWorldObjectInstanceID_to_iNoOrderMessageIndex.TryGetValue(m_pBuildingObject.UniqueInstanceID, out iIndex) == false)
			{
				if(s_pItemBucket_NoOrderMessages == null)
				{
					// The bucket covers one index per entry in TextKeys_NoOrder, so the stored
					// index stays within that array as long as its length does not change.
					s_pItemBucket_NoOrderMessages			= new ItemBucket<int>(m_pConfig.TextKeys_NoOrder.Length, 1);
					s_pItemBucket_NoOrderMessages.MaxHistoryBuffer	= 1;
				}

				iIndex							= s_pItemBucket_NoOrderMessages.GetNextIndex_Bucketed(1);
				s_dct_iWorldObjectInstanceID_to_iNoOrderMessageIndex[m_pBuildingObject.UniqueInstanceID]	= iIndex;
			}

			return m_pConfig.TextKeys_NoOrder[iIndex].LocalizeKey();
		}

		//=======================================================================
		//=======================================================================
		private void DestroyUpgradeReadyDisplay()
		{
			// The bloop coroutines stop before the checkmark sprites they scale are destroyed.
			StopAllTrackedCoroutinesForContext("BloopCheckmark");
			RALREVAN.TK2D.MTLTK2D.SafeDestroyAndClear(m_lst_pSprite_UpgradeCheckmarks);
			RALREVANEngine.SafeDestroy(ref m_pUIResourceCostDisplay_UpgradeCost);
			RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pButton_Upgrade);
			RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pOverlay_Upgrade);
			RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pButton_Trash);
			RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pOverlay_Trash);
			RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_MainTrashBackground);
			RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_Reward_Currency);
			RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_Reward_XP);
			RALREVANEngine.SafeDestroy(ref m_pText_Reward_Currency);
			RALREVANEngine.SafeDestroy(ref m_pText_Reward_XP);
		}

		//=======================================================================
		//=======================================================================
		private void DestroyWaitingDisplay()
		{
			// Removes any floating texts raised by the rush button, such as IAP-disabled or "tap
			// again", so they do not linger after the display changes.
			RALREVAN.TK2D.FloatingTextPresentationManager.Get.DestroyText(RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);
			RALREVAN.TK2D.FloatingTextPresentationManager.Get.DestroyText(RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey);
			RALREVAN.TK2D.FloatingTextPresentationManager.Get.DestroyText(RALREVAN.WB.JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext);
			ClearText("Text_UpgradeRequest");
			ClearText("Text_RequestTimer");
			RALREVANEngine.SafeDestroy(ref m_pUIResourceCostDisplay_RushCost);
			RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pButton_Rush);
			RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pOverlay_Rush);
			RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_TimerIcon);
			RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_RushBackground);
			// The IAP-disabled key is also cleared from FloatingTextManager, the same call Destroy
			// makes.
			RALREVAN.TK2D.FloatingTextManager.Get.DestroyText(RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);
		}

		//=======================================================================
		//=======================================================================
		private void DestroyNoOrderDisplay()
		{
			ClearText("Text_NoOrder");
		}

		//=======================================================================
		//=======================================================================
		private void SetUpgradeReadyButtonScale(float fScale)
		{
			// The normal and pressed sprites and the overlay are scaled together so they stay
			// aligned while pulsing.
			m_pButton_Upgrade.Normal.transform.SetScaleXY(fScale);
			m_pButton_Upgrade.Pressed.transform.SetScaleXY(fScale);
			m_pOverlay_Upgrade.SetScaleXY(fScale);
		}

		//=======================================================================
		//=======================================================================
		private ResourceCollection GetUpgradeCost()
		{
			return m_pBuildingObject.GetResourceRequirementForUpgrade();
		}

		//=======================================================================
		//=======================================================================
		private ResourceCollection GetRushCost()
		{
			// The cost comes from the hurry pricing for "UpgradeRequest", given the time until the
			// order is ready.
			return RALREVAN.WB.GameUtility.GetCost_Hurry("UpgradeRequest", m_pBuildingObject.GetTimeUntilUpgradeReady());
		}

		//=======================================================================
		//=======================================================================
		private bool ShouldShowTrashButton()
		{
			return m_pBuildingObject.CanTrashUpgradeRequirements();
		}

		//=======================================================================
		//=======================================================================
		private SortedDictionary<float,float> BuildDisplayRatioMapping()
		{
			// Keys are 0, float.Epsilon and 1. Exactly zero is paired with RatioForLevelBar_0,
			// while the smallest positive progress is already paired with
			// RatioForLevelBar_Sublevel1, which gives the empty bar and the first sublevel their
			// own display values; 1 maps to 1.
			SortedDictionary<float,float>	dct_fProgressToDisplayProgress	= new SortedDictionary<float, float>();
			dct_fProgressToDisplayProgress.Add(0.0f,							m_pConfig.RatioForLevelBar_0);
			dct_fProgressToDisplayProgress.Add(float.Epsilon,					m_pConfig.RatioForLevelBar_Sublevel1);
			dct_fProgressToDisplayProgress.Add(1.0f,							1.0f);
			
			return dct_fProgressToDisplayProgress;
		}

		//=======================================================================
		//=======================================================================
		private void RefreshUpgradeReady(bool bBloopSocialHelpRequestedIcon = false)
		{
			// Only runs while showing, and it needs the order-ready display to exist, since it
			// uses the cost list, level text and reward texts.
			if(Showing)
			{
				bool bHelpResource;
				string sResource						= RALREVAN.WB.BuildingOrderHelpManager.Get.GetRequestedResource(m_pBuildingObject, out bHelpResource);
				
				// Current resources include those received as help, so a helped resource counts
				// toward the display.
				ResourceCollection pCurResources		= RALREVAN.WB.BuildingOrderHelpManager.Get.GetCurrentResourcesWithHelpedResources(ResourceManager.Get.GetFullResourceCollection(false), m_pBuildingObject);
				ResourceCollection pUpgradeCost			= GetUpgradeCost();
				int	iResourceTypes						= pUpgradeCost.GetResourceCodes().Count;
				// The grid config is refreshed since the number of resource types may differ after
				// a level change.
				m_pUIResourceCostDisplay_UpgradeCost.UpdateConfig(m_pConfig.GetResourceGridConfigForCount(iResourceTypes));
				
				
				// The cost is the primary set and the current resources the secondary set.
				UpdateUpgradeResourceDisplay(GetUpgradeCost(), pCurResources);

				m_pText_BuildingLevel.SetText(m_pBuildingObject.Level.ToString());
				
				if(m_pProgressBar_Sublevels != null)
				{
					m_pProgressBar_Sublevels.SetProgress(m_pBuildingObject.GetSubLevelProgress());
					m_pProgressBar_Sublevels.SetProgressToDisplayProgressMapping(BuildDisplayRatioMapping());
				}
				
				// Records the cell whose checkmark bloops, so the loop at the end does not
				// re-register it while the coroutine owns it.
				int iCheckmarkIndex						= -1;
				StopAllTrackedCoroutinesForContext("BloopCheckmark");
				
				// Checkmarks are rebuilt from scratch each refresh, keeping one list entry per
				// cost cell, with null where no checkmark is shown, so indices line up with
				// ResourceCostList.
				RALREVAN.TK2D.MTLTK2D.SafeDestroyAndClear(m_lst_pSprite_UpgradeCheckmarks);
				for(int i=0; i<m_pUIResourceCostDisplay_UpgradeCost.ResourceCostList.Count; i++)
				{
					string sResourceCode				= m_pUIResourceCostDisplay_UpgradeCost.ResourceCostList[i].ResourceCode;
					string sAsset						= null;
					bool bShouldBloop					= false;
					// The requested resource gets the help-received icon if help arrived,
					// otherwise the help-requested icon, which is the only one that bloops. Other
					// resources get a plain checkmark only if that single resource is affordable:
					// a cost of 50 with 60 held gives one, 40 held gives none.
					if(sResourceCode == sResource)
					{
						if(bHelpResource)
						{
							sAsset						= m_pConfig.Asset_ResourceCheckmark_SocialHelpReceived;
						}
						else
						{
							sAsset						= m_pConfig.Asset_ResourceCheckmark_SocialHelpRequested;
							bShouldBloop				= bBloopSocialHelpRequestedIcon;
						}
					}
					else
					{
						ResourceCollection pUpgradeCostForResource	= new ResourceCollection(sResourceCode, GetUpgradeCost().GetResourceCount(sResourceCode) );
						if(ResourceManager.Get.CanAffordTransaction(pUpgradeCostForResource, false))
							sAsset						= m_pConfig.Asset_ResourceCheckmark;
					}

					if(sAsset != null)
					{
						// Placed on the cell's icon, moved by the configured offset and scaled to
						// the configured checkmark size.
						tk2dSprite pSprite				= RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, sAsset, (int) LocalSpriteDepth.ResourceDisplay_Checkmark, PositionParent.transform);
						pSprite.SetPositionXY(m_pUIResourceCostDisplay_UpgradeCost.ResourceCostList[i].Sprite_Icon.GetPositionXY());
						pSprite.TranslateXY(m_pConfig.Offset_ResourceCheckmark.V2);
						pSprite.SetScaleForSize(m_pConfig.Size_Checkmark.V2);
						m_lst_pSprite_UpgradeCheckmarks.Add(pSprite);
						if(bShouldBloop)
						{
							iCheckmarkIndex					= i;
							RALREVANEngine.Get.StartCoroutine(TrackCoroutine(BloopCheckmark(pSprite, m_pUIResourceCostDisplay_UpgradeCost.ResourceCostList[i].Sprite_Icon), "BloopCheckmark"));
						}
					}
					else
					{
						m_lst_pSprite_UpgradeCheckmarks.Add(null);
					}
				}

				ShowUpgradeReadyButtons();

				ResourceCollection pRewards									= m_pBuildingObject.GetBuildingUpgradeReward();

				// Reward amounts are shown abbreviated, for the "sc" and "xp" counts only.
				m_pText_Reward_Currency.SetText( RALREVAN.Util.Text.GetAbbreviatedNumber(pRewards.GetResourceCount("sc")) );
				m_pText_Reward_XP.SetText( RALREVAN.Util.Text.GetAbbreviatedNumber(pRewards.GetResourceCount("xp")) );

				// Restore the state of the upgrade resource display (making sure that
				// every cell has the original "Default" animation on the tk2dUIItem).
				int iResourceCount								= m_pUIResourceCostDisplay_UpgradeCost.ResourceCostList.Count;
				// Every cell except the blooping one has the Default animation registered on its
				// icon, carrying its checkmark or null.
				for (int i = 0; i < iResourceCount; ++i)
				{
					RALREVAN.TK2D.UIResourceCost pResourceCost		= m_pUIResourceCostDisplay_UpgradeCost.ResourceCostList[i];
					tk2dSprite pResourceCheckmark				= m_lst_pSprite_UpgradeCheckmarks[i];
					if (i != iCheckmarkIndex)
					{
						pResourceCost.Sprite_Icon.RegisterAnimation("Default", (pResourceCheckmark != null) ? pResourceCheckmark.transform : null, true, false);
					}
				}
			}
		}

		//=======================================================================
		//=======================================================================
		private IEnumerator BloopCheckmark(tk2dSprite pSprite_Checkmark, RALREVAN.TK2D.Button pButton_Resource)
		{
			// The checkmark's starting scale is the base that the parabola value multiplies.
			float fScale							= pSprite_Checkmark.GetScaleX();
			float fTime								= m_pConfig.SocialHelpRequestedBloop_Time;
			float fParabolaX						= m_pConfig.SocialHelpRequestedBloop_ParabolaX;
			float fParabolaY						= m_pConfig.SocialHelpRequestedBloop_ParabolaY;
			
			// Progress goes from 0 to 1 over the configured time, advanced by the engine's delta
			// each frame.
			Progressor_0to1							pProg	= new Progressor_0to1(fTime);
			while(true)
			{
				pProg.Update(RALREVANEngine.Get.DeltaTime);
				float fBloopScale					= RALREVAN.Util.Math.PositionOnParabola(pProg.Progress, fParabolaX, fParabolaY);
				pSprite_Checkmark.SetScaleXY(fScale * fBloopScale);
				// The scale for the last step is applied before the loop ends, so the checkmark
				// finishes at the parabola's value at progress 1.
				if(pProg.Finished)
					break;
				yield return CoroutineCaches.NextFrame;
			}
			
			// Only after the bloop does the icon's Default animation take over this checkmark, the
			// step RefreshUpgradeReady skipped for this cell.
			pButton_Resource.RegisterAnimation("Default", pSprite_Checkmark.transform, true, false);
		}
		
		//=======================================================================
		//=======================================================================
		private void ShowUpgradeReadyButtons()
		{
			// Called from RefreshUpgradeReady after the checkmarks are rebuilt.
			m_pButton_Upgrade.Show();
			m_pOverlay_Upgrade.Show();
			m_pButton_Trash.Show();
			m_pOverlay_Trash.Show();
		}

		//=======================================================================
		//=======================================================================
		private bool AreThereMultipleBuildings()
		{
			// Looks up same-ID buildings afresh each time; more than one means there are others to
			// cycle to.
			return RALREVAN.WB.WorldObjectOrganizer.Get.GetWorldObjectsWithID(m_pBuildingObject.BaseSpec.UniqueWorldObjectID).Count > 1;
		}

		//=======================================================================
		//=======================================================================
		private RALREVAN.WB.WorldObject GetNextBuilding()
		{
			// Wraps past the end: with 3 buildings and index 2, 3 becomes 0. The list is fetched
			// again, but the index is the one found in Create.
			int iIndex							= m_iBuildingIndex + 1;
			List<RALREVAN.WB.WorldObject>	lst_pWO	= RALREVAN.WB.WorldObjectOrganizer.Get.GetWorldObjectsWithID(m_pBuildingObject.BaseSpec.UniqueWorldObjectID);
			if(iIndex == lst_pWO.Count)
				iIndex							= 0;
			return lst_pWO[iIndex];
		}

		//=======================================================================
		//=======================================================================
		private	RALREVAN.WB.WorldObject GetPrevBuilding()
		{
			// Wraps before the start: with 3 buildings and index 0, -1 becomes 2.
			int iIndex							= m_iBuildingIndex - 1;
			List<RALREVAN.WB.WorldObject>	lst_pWO	= RALREVAN.WB.WorldObjectOrganizer.Get.GetWorldObjectsWithID(m_pBuildingObject.BaseSpec.UniqueWorldObjectID);
			if(iIndex < 0)
				iIndex							= lst_pWO.Count - 1;
			
			return lst_pWO[iIndex];
		}

		//=======================================================================
		//=======================================================================
		private SortedDictionary<float,float> BuildRentRatioMapping()
		{
			// Zero progress is paired with Rent_StartingRatio and full progress with 1, the
			// mapping the rent bar gets in Create.
			SortedDictionary<float, float> dct_fProgressToDisplayProgress = new SortedDictionary<float, float>();
			dct_fProgressToDisplayProgress.Add(0.0f,	m_pConfig.Rent_StartingRatio);
			dct_fProgressToDisplayProgress.Add(1.0f,	1.0f);
			
			return dct_fProgressToDisplayProgress;
		}
	}
	//===========================================================================
}
