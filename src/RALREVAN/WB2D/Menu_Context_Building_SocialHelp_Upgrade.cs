/*
 * Shows a context menu for one building in which the player pays resources to complete a social
 * help order for it, then gets a reward. Create builds all visuals in order, sizes the background
 * from the help button and opens the presentation. Update pulses the help button while the player
 * can afford the request. A click starts a coroutine that checks the cost, asks the server to
 * complete the task, spawns reward and cost doobers, then applies the charge. Close plays the
 * close presentation, and PostClosePresentation tears everything down.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using RALREVAN.TK2D;
using RALREVAN.WB;
using Debug = UnityEngine.Debug;
using static RALREVAN.WB.JSON_Menus_WB;

namespace RALREVAN.WB2D
{
    public class Menu_Context_Building_SocialHelp_Upgrade : Menu_Context_Base
    {
        #region LocalSpriteDepth
        /// <summary>
        /// Sprite depth bands local to this menu, hiding the base enum of the same name. Each band
        /// starts one past the previous band's maximum, so bands never overlap.
        /// </summary>
        public new enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,
            Scroller_Min = 0,
            Scroller_Max = 12,

            /// <summary>
            /// Worked values: BuildingCycler spans 13 to 17, ResourceDetails 18 to 35, the resource
            /// checkmark is 36, ResourceDisplay spans 37 to 40, Button is 45 and Arrow is 56.
            /// </summary>
            BuildingCycler_Min = Scroller_Max + 1,
            BuildingCycler_Max = BuildingCycler_Min + 4,
            ResourceDetails_Min = BuildingCycler_Max + 1,
            ResourceDetails_Max = ResourceDetails_Min + 17,
            ResourceDisplay_Checkmark = ResourceDetails_Max + 1,
            ResourceDisplay_Min = ResourceDisplay_Checkmark + 1,
            ResourceDisplay_Max = ResourceDisplay_Min + 3,
            Checkmark = ResourceDisplay_Max + 1,
            Text = Checkmark + 1,
            Text_Outline = Text + 1,
            ButtonDecal = Text_Outline + 1,
            Button = ButtonDecal + 1,
            Rectangle_Front = Button + 1,
            Rectangle_Mid = Rectangle_Front + 1,
            Rectangle_Back = Rectangle_Mid + 1,
            ProgressBar_Min = Rectangle_Back + 1,
            ProgressBar_Max = ProgressBar_Min + 5,
            Background = ProgressBar_Max + 1,
            Arrow = Background + 1,

            /// <summary>
            /// COUNT is one past the last member (57 here), so LAST equals Arrow.
            /// </summary>
            COUNT,
            LAST = COUNT - 1
        }
        #endregion

        private BuildingObject m_pBuildingObject;
        /// <summary>
        /// Fetched once in Create and reused for affordability checks, the cost list and the
        /// checkmarks; the help coroutine fetches its own fresh copy instead.
        /// </summary>
        private ResourceCollection m_pRequestedResources;
        /// <summary>
        /// Position of this building among all world objects sharing its unique ID, or -1 if it was
        /// not found; the cycler's next/previous navigation steps from it.
        /// </summary>
        private int m_iBuildingIndex;
        private JSON_Context_Building_SocialHelp_Upgrade m_pConfig;
        /// <summary>
        /// Holds one checkmark sprite for each resource the player can currently afford, not one
        /// per cost entry.
        /// </summary>
        private List<tk2dSprite> m_lst_pSprite_UpgradeCheckmarks = new List<tk2dSprite>();
        private View_BuildingCycler m_pBuildingCycler;
        private Button m_pButton_HelpOrder;
        private tk2dSprite m_pOverlay_Upgrade;
        private UIResourceCostList m_pUIResourceCostDisplay_UpgradeCost;
        private tk2dSprite m_pSprite_Arrow;
        /// <summary>
        /// Null while the button is not pulsing; created lazily in Update and dropped whenever
        /// pulsing must stop, so the next pulse starts over.
        /// </summary>
        private AutomaticInterpolator m_pAutoInterp_Scale_UpgradeButton;
        private bool m_bDeactivate = false;

        #region Utility

        /// <summary>
        /// Maps a base depth value by its number onto this menu's enum and returns the matching
        /// local depth. Only the scroller ends, button, decal, text, rectangle and background
        /// members are mapped.
        /// </summary>
        public override int ResolveLocalSpriteDepth(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            switch ((LocalSpriteDepth)eLocalSpriteDepth)
            {
                case LocalSpriteDepth.Scroller_Min:             return (int)LocalSpriteDepth.Scroller_Min;
                case LocalSpriteDepth.Scroller_Max:             return (int)LocalSpriteDepth.Scroller_Max;
                
                
                case LocalSpriteDepth.ButtonDecal:              return (int)LocalSpriteDepth.ButtonDecal;
                case LocalSpriteDepth.Button:                   return (int)LocalSpriteDepth.Button;
                case LocalSpriteDepth.Text:                     return (int)LocalSpriteDepth.Text;
                case LocalSpriteDepth.Text_Outline:             return (int)LocalSpriteDepth.Text_Outline;
                
                case LocalSpriteDepth.Rectangle_Front:          return (int)LocalSpriteDepth.Rectangle_Front;
                case LocalSpriteDepth.Rectangle_Mid:            return (int)LocalSpriteDepth.Rectangle_Mid;
                case LocalSpriteDepth.Rectangle_Back:           return (int)LocalSpriteDepth.Rectangle_Back;
                case LocalSpriteDepth.Background:               return (int)LocalSpriteDepth.Background;
            }
            // Any other value, including the cycler, resource and progress bar bands, resolves to
            // depth 0.
            return 0;
        }
        #endregion

        protected BuildingObject BuildingObject { get { return m_pBuildingObject; } }

        #region Creation/Destruction

        /// <summary>
        /// Build order matters: the upgrade-ready display must exist before Update(0) and before
        /// the background is sized, because both read the help button.
        /// </summary>
        public virtual void Create(BuildingObject pBuildingObject)
        {
            // Misc Initialization stuff.
            m_pBuildingObject = pBuildingObject;
            // The requested resources drive the cost display, the button pulse and the checkmarks
            // for the whole life of the menu.
            m_pRequestedResources = BuildingOrderHelpManager.Get.GetRequestedResources(m_pBuildingObject);

            // Find the Building index in the pool of buildings of this type.
            m_iBuildingIndex = -1;
            // Linear search by reference; if the building is missing from its own pool, the index
            // stays -1.
            List<WorldObject> lst_pWorldObjectPool = WorldObjectOrganizer.Get.GetWorldObjectsWithID(m_pBuildingObject.BaseSpec.UniqueWorldObjectID);
            for (int i = 0; i < lst_pWorldObjectPool.Count; ++i)
            {
                if (lst_pWorldObjectPool[i] == m_pBuildingObject)
                {
                    m_iBuildingIndex = i;
                    break;
                }
            }

            // Context menu creation.
            m_pConfig = JSONData.Get.Menus_WB.Context_Building_SocialHelp_Upgrade;
            // The menu is anchored at the centre of the building's footprint: grid location plus
            // half its current size, e.g. location (4,6) with size (2,2) gives (5,7).
            CreateContextMenu("Menu Context Building Social Help Upgrade",
                              SpriteDepths.Get.Menu_UpgradeContextMenu_MinDepth,
                              SpriteDepths.Get.Menu_UpgradeContextMenu_TouchInterceptor,
                              (pBuildingObject.GridLocation.ToV2() + (pBuildingObject.GetCurrentSize().ToV2() / 2f)),
                              Vector2.zero,
                              m_pConfig.MenuContextBuildingConfig);

            // Title background.
            CreateRectangle("Rectangle_TitleBackground", m_pConfig.RectangleConfig_TitleBackground, (int)LocalSpriteDepth.Rectangle_Front, true);

            // BuildingName text
            SetText("Text_BuildingName", m_pConfig.TextConfig_BuildingName, m_pBuildingObject.Spec.GetDisplayName());

            // Help text
            SetText("Text_Help", m_pConfig.TextConfig_Help, null);
            CreateSprite(m_pConfig.SpriteConfig_HelpRequested, (int)LocalSpriteDepth.Checkmark);

            // BuildingNameCycler
            m_pBuildingCycler = new View_BuildingCycler();

            // Prev/next arrows are wired to this menu's callbacks; the multiple-buildings flag is
            // true only when the pool holds more than one building.
            m_pBuildingCycler.Create(m_pBuildingObject,
                              (int)LocalSpriteDepth.BuildingCycler_Min,
                              PositionParent,
                              m_pConfig.BuildingCyclerConfig,
                              AreThereMultipleBuildings(),
                              OnClick_PrevBuilding,
                              OnClick_NextBuilding);

            m_pSprite_Arrow = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Arrow, (int)LocalSpriteDepth.Arrow, PositionParent.transform);
            m_pSprite_Arrow.SetPositionXY(m_pConfig.Pos_Arrow.V2);

            // Rectangle_Separator
            CreateRectangle("Rectangle_Separator", m_pConfig.RectangleConfig_Separator, (int)LocalSpriteDepth.Rectangle_Back, true);

			// The cycler's previous button sets the left edge of the background rectangle.
			Button pSizerHook = m_pBuildingCycler.PreviousProductionStructureButton;

            // Create the Upgrade Ready Button and its associated bits
            CreateUpgradeReadyDisplay();

            // Runs one zero-time update so the button scale is settled before the background is
            // measured.
            Update(0.0f);

			// Falls back to the visible area height when there is no help button; otherwise it
			// uses the button's Y position plus half its height.
			float buttonBottom = VisibleAreaSize.y;
			if (m_pButton_HelpOrder != null)
			{
				buttonBottom = m_pButton_HelpOrder.GetPositionY () + m_pButton_HelpOrder.GetSize ().y * 0.5f;
			}

			// Background
			Rect rectBackground = new Rect (pSizerHook.GetPositionX() - (pSizerHook.GetSize().x * 0.5f) + PositionParent.transform.GetPositionX(),
			                            Background.GetPositionY () + PositionParent.transform.GetPositionY (),
			                            VisibleAreaSize.x,
			                            buttonBottom);
            // The background rectangle starts at the previous button's left edge and the
            // background's Y, both offset by the position parent, and spans the visible width.
            FinishCreation(rectBackground);


            OpenPresentation();
        }

        /// <summary>
        /// Stops this menu's tracked coroutines first so none of them touch sprites after they are
        /// freed; the base class is destroyed last.
        /// </summary>
        public override void Destroy()
        {
            StopAllTrackedCoroutines();

            Menu_ResourceDetails.Get.Destroy();

            DestroyUpgradeReadyDisplay();

            MTLTK2D.SafeDestroy(ref m_pSprite_Arrow);

            // Misc
            RALREVANEngine.SafeDestroy(ref m_pBuildingCycler);
            DestroyRectangle("Rectangle_Separator");
            // Removes the IAP-disabled floating text that HandleIAPDisabled may have shown on the
            // help button.
            FloatingTextManager.Get.DestroyText(RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);

            base.Destroy();
        }


        #endregion

        #region Update

		/// <summary>
		/// Pulses the help button while it is idle and the player can afford the request.
		/// </summary>
		public override void Update(float fDeltaTime)
		{
			base.Update (fDeltaTime);
		
			if (Showing)
			{
				// Pulsing only runs while the button is in its normal state and not already
				// running its own scale animation; otherwise the interpolator is dropped so the
				// pulse restarts cleanly.
				if(m_pButton_HelpOrder.IsAnimatingScale() == false && m_pButton_HelpOrder.VisualState == ButtonState.Normal)
				{
					if (ResourceManager.Get.CanAffordTransaction(m_pRequestedResources))
					{
						if(m_pAutoInterp_Scale_UpgradeButton == null)
						{
							// Built from the config's scale time and min/max scale; its per-frame
							// output is used directly as the button scale.
							m_pAutoInterp_Scale_UpgradeButton = new AutomaticInterpolator(m_pConfig.ScaleTime_UpgradeButton, m_pConfig.MinScale_UpgradeButton, m_pConfig.MaxScale_UpgradeButton, true);
						}
						
						float fScaleNormalized = m_pAutoInterp_Scale_UpgradeButton.Update(fDeltaTime);
						SetUpgradeReadyButtonScale(fScaleNormalized);
					}
					else
					{
						// When the request is no longer affordable, the pulse is dropped and the
						// button snaps back to full scale.
						m_pAutoInterp_Scale_UpgradeButton = null;
						SetUpgradeReadyButtonScale(1f);
					}
				}
				else
				{
					m_pAutoInterp_Scale_UpgradeButton = null;
				}

                if (m_bDeactivate)
                {
                    ToolManager.Get.DeactivateActiveTools();
                }
			}
		}

		#endregion

		#region Opening/Closing

		/// <summary>
		/// Closing does not destroy anything directly; teardown happens in PostClosePresentation
		/// after the close presentation.
		/// </summary>
		public override void Close()
		{
			Menu_ResourceDetails.Get.Close();
			ClosePresentation();
		}

		#endregion

		// The ability to interface ResourceUI without this menu knowing about MenuRegistrations
		public void Notify_ResourcesChanged()
		{
		}

		#region Upgrade Ready

		public virtual void Refresh()
		{
			DestroyUpgradeReadyDisplay();
		}

        /// <summary>
        /// The cost entry is taken by index without a range check; its checkmark is hidden only
        /// when the checkmark list is long enough to hold that index.
        /// </summary>
        public void HideUpgradeResourceDisplay(int iResourceIndex)
        {
            UIResourceCost pUIResourceCost = m_pUIResourceCostDisplay_UpgradeCost.ResourceCostList[iResourceIndex];
            pUIResourceCost.Hide();
                    
            if (m_lst_pSprite_UpgradeCheckmarks.Count > iResourceIndex)
            {
                m_lst_pSprite_UpgradeCheckmarks[iResourceIndex].Hide();
            }
        }

        /// <summary>
        /// No-op if the cost display has not been created or has already been destroyed.
        /// </summary>
        public void UpdateUpgradeResourceDisplay(ResourceCollection pPrimary, ResourceCollection pSecondary)
        {
            if (m_pUIResourceCostDisplay_UpgradeCost != null)
            {
                m_pUIResourceCostDisplay_UpgradeCost.UpdateValues(pPrimary, pSecondary);
            }
        }

        /// <summary>
        /// Hides both the button and the overlay sprite that animates with it.
        /// </summary>
        public void HideUpgradeReadyButtons()
        {
            m_pButton_HelpOrder.Hide();
            m_pOverlay_Upgrade.Hide();
        }

		/// <summary>
		/// Does nothing while the IAP feature is enabled; otherwise it shows two floating messages
		/// anchored on the help button, each keyed so it can be removed by key later.
		/// </summary>
		public void HandleIAPDisabled()
		{
			if (FeaturesManager.Get.IsFeatureEnabled("IAP") == false)
			{
				JSON_IAP_Base configIAPBase = RALREVAN.JSONData.Get.IAP_Base;

				FloatingTextPresentationManager.Get.PresentText(configIAPBase.IAPDisabled_FloatTextKey,
				                                                configIAPBase.IAPDisabled_NoResourceMessage.LocalizeKey(),
				                                                configIAPBase.IAPDisabled_FloatTextKey,
				                                                m_pButton_HelpOrder.transform.gameObject,
				                                                10);

				FloatingTextPresentationManager.Get.PresentText(configIAPBase.IAPDisabled_ResourceDetail_FloatTextKey,
				                                                configIAPBase.IAPDisabled_ResourceDetailMessage.LocalizeKey(),
				                                                configIAPBase.IAPDisabled_ResourceDetail_FloatTextKey,
				                                                m_pButton_HelpOrder.transform.gameObject,
				                                                0,
				                                                "hc");
			}
		}

        #endregion

        #region Callbacks

        /// <summary>
        /// Deactivates active tools before destroying the menu, so no tool stays bound to a menu
        /// that is gone.
        /// </summary>
        protected override void PostClosePresentation()
        {
            ToolManager.Get.DeactivateActiveTools();
            Destroy();
        }

        /// <summary>
        /// Background clicks are also forwarded to the resource details popup.
        /// </summary>
        protected override void OnClick_Background(tk2dUIItem pItem)
        {
            base.OnClick_Background(pItem);

            Menu_ResourceDetails.Get.OnClick_OtherUIItem();
        }

        /// <summary>
        /// Responses are disabled so a second tap cannot start another attempt while one is
        /// running; the coroutine re-enables them at its end.
        /// </summary>
        private void OnClick_HelpOrder(tk2dUIItem pItem)
        {
            Menu_ResourceDetails.Get.Destroy();

            m_pButton_HelpOrder.DisableResponse();
            // Tracked through the social help manager rather than through this menu's own tracker.
            RALREVANEngine.Get.StartCoroutine(SocialHelpManager.Get.TrackCoroutine(Handle_HelpOrderAttempt(), string.Empty));
        }

        /// <summary>
        /// Checks the cost (possibly offering an alternate), asks the server to complete the help
        /// task and, on success, rewards the player and charges the cost.
        /// </summary>
        private IEnumerator Handle_HelpOrderAttempt()
        {
            // Attempt to acquire the transaction
            ResourceCollection pHelpCost = BuildingOrderHelpManager.Get.GetRequestedResources(m_pBuildingObject);
            // Filled in by the transaction check; its State picks the branch below, and
            // ChargedTransaction is what gets applied on success.
            ResourceTransactionManager.ResourceTransactionResult pResult = new ResourceTransactionManager.ResourceTransactionResult();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ResourceTransactionManager.Get.CheckTransactionOrOfferAlternate(pHelpCost,
                                                                                                                                      "Default",
                                                                                                                                      pResult,
                                                                                                                                      "BuildingSocialOrderHelp",
                                                                                                                                      false), string.Empty));
            // Any result other than Success or Failed ends with no charge, no server call and no
            // message; only the button is re-enabled.
            if (pResult.State == ResourceTransactionManager.TransactionResults.Success)
            {
                // Hit the server
                BuildingOrderHelpManager.Response pResponseResult = new BuildingOrderHelpManager.Response();
                yield return RALREVANEngine.Get.StartCoroutine(BuildingOrderHelpManager.Get.TrackCoroutine(BuildingOrderHelpManager.Get.CompleteHelpTaskForBuilding(m_pBuildingObject, pResponseResult), string.Empty));
                // Resources are applied only after the server returns Success. On any other code,
                // nothing is charged and no reward is given.
                if (pResponseResult.ResponseCode == BuildingOrderHelpManager.ResponseCode.Success)
                {
                    // Reward and spawn doobers
                    ResourceCollection pReward = new ResourceCollection(ProductionPipelineManager.Get.GetProductionGoodSpec(pHelpCost.GetOnlyResource()).BaseReward);
                    // The help cost must hold exactly one resource. The reward is that good's base
                    // reward times the absolute count; e.g. a cost of -3 with a base reward of 10
                    // coins gives 30 coins.
                    pReward.MultiplyResourceCountsByFactor(System.Math.Abs(pHelpCost.GetResourceCountOfOnlyResource()));

                    // If we want to have different rewards, now's the time to do it
                    List<string> lst_strResourceCodes = new List<string>(pReward.GetResourceCodes());
                    // Loops over a copy of the codes, so changing counts inside the loop does not
                    // alter the collection being enumerated.
                    foreach (string strResource in lst_strResourceCodes)
                    {
                        float fMult;
                        if (JSONData.Get.Tuning_WB.SocialHelp.BuildingOrder.RewardMultipliers.TryGetValue(strResource, out fMult))
                        {
                            // The scaled count is truncated toward zero by the long cast; e.g. 30
                            // × 1.5 gives 45, but 5 × 1.5 gives 7.
                            pReward.SetResourceCount(strResource, (long)(pReward.GetResourceCount(strResource) * fMult));
                        }
                    }

                    // Reward doobers come from the building itself, and the random spawn manager
                    // is told which help context finished.
                    RALREVAN.WB.ResourceDooberManager.Get.CreateResourceDoobersAtWorldObject(m_pBuildingObject, pReward, "OrderHelpTaskReward");
                    RandomResourceSpawnManager.Get.Notify_HelpTaskCompleted((int)HelpContextID.BuildingOrder, m_pBuildingObject);

                    // Audio
                    AudioManager.Get.PlayAudio(WB.AudioClipContexts.Get.Building_OrderFulfilled);

                    // Presentation
                    ResourceCollection pTransactionCost = pResult.ChargedTransaction;
                    
                    // Tools are deactivated only if the menu is still showing.
                    if (Showing)
                    {
                        ToolManager.Get.DeactivateActiveTools();
                    }

                    // The presentation gets the help cost for the doobers and the charged
                    // transaction for the actual payment.
                    yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_Presentation(pHelpCost, pTransactionCost, new List<string>() { pHelpCost.GetOnlyResource() }, m_pBuildingObject), string.Empty));
                }
            }
            else if (pResult.State == ResourceTransactionManager.TransactionResults.Failed)
            {
                // User can't afford resources - punt
                if (FeaturesManager.Get.IsFeatureEnabled("IAP") == false)
                {
                    // When IAP is disabled, the player gets the floating messages instead of a
                    // purchase path.
                    HandleIAPDisabled();
                }
            }

            // Re-enabled only if the menu is still showing and the button still exists, since the
            // menu may have closed while the coroutine waited.
            if (Showing && m_pButton_HelpOrder != null)
            {
                m_pButton_HelpOrder.EnableResponse();
            }
        }

        /// <summary>
        /// Plays cost doobers flying to the building's grid location, then applies the charge.
        /// </summary>
        private IEnumerator Handle_Presentation(ResourceCollection pSudoUpgradeCost, ResourceCollection pTransactionCost, List<string> lst_strResourcesInOrder, BuildingObject pBuildingObject)
        {
            // Doobers
            string strDooberContext = RALREVAN.WB.DebugCommandHandler.Get.QuickBuildingUpgrade ? "BuildingUpgradeCost_Quick" : "BuildingUpgradeCost";
            // The quick-upgrade debug flag removes the delay between doobers and switches to the
            // quick doober context.
            float fBetweenDooberDelay = RALREVAN.WB.DebugCommandHandler.Get.QuickBuildingUpgrade ? 0f : JSONData.Get.Menus_WB.Context_Building_Upgrade.Delay_BetweenResourceDoobers;
            // Doobers are built from the help cost, while the charge below comes from the
            // transaction result, which may differ from it.
            RALREVAN.WB.DooberTransactionManager.DooberTransactionCreationSpec pDooberCreationSpec = new RALREVAN.WB.DooberTransactionManager.DooberTransactionCreationSpec(pSudoUpgradeCost, pBuildingObject.GridLocation.ToV2(), fBetweenDooberDelay, "Upgrade Doober End", "Upgrade Doober Shadow", strDooberContext, DooberTransaction.DooberPositionType.Grid);
            RALREVAN.WB.DooberTransactionManager.Get.CreateDooberTransaction(pDooberCreationSpec, null, null, null, null);

            // The charge is applied right away, not when the doobers finish flying, to the home
            // world that the check read.
            ResourceManager.Get.ApplyTransaction(pTransactionCost, true);

            // Ends the coroutine without yielding a frame, so the caller resumes at once.
            yield break;
        }

        /// <summary>
        /// Moves to the next building by re-aiming the interact tool at it and reactivating the
        /// tool; the previous-building handler does the same in the other direction.
        /// </summary>
        private void OnClick_NextBuilding(tk2dUIItem pItem)
        {
            ToolManager.Get.DeactivateActiveTools();
            ToolManager.Get.GetTool<Tool_InteractWithObject>().Configure(GetNextBuilding(), true);
            ToolManager.Get.ActivateTool<Tool_InteractWithObject>();
        }

        private void OnClick_PrevBuilding(tk2dUIItem pItem)
        {
            ToolManager.Get.DeactivateActiveTools();
            ToolManager.Get.GetTool<Tool_InteractWithObject>().Configure(GetPrevBuilding(), true);
            ToolManager.Get.ActivateTool<Tool_InteractWithObject>();
        }

        #endregion

        #region UpgradeReady

        #region UpgradeReady Menu

        /// <summary>
        /// The cost list starts with the grid config for one resource; RefreshUpgradeReady swaps in
        /// the config for the real resource count.
        /// </summary>
        private void CreateUpgradeReadyDisplay()
        {
            m_pUIResourceCostDisplay_UpgradeCost = new UIResourceCostList(m_pRequestedResources,
                                                              m_pConfig.GetResourceGridConfigForCount(1),
                                                              (int)LocalSpriteDepth.ResourceDisplay_Min,
                                                              "Building Upgrade Cost Icon",
                                                              PositionParent.transform,
                                                              false,
                                                              false,
                                                              ResourceManager.Get.GetFullResourceCollection(true),
                                                              Color.red,
                                                              null,
                                                              OnDown_Icon,
                                                              null,
                                                              false,
                                                              true);
            // New behavior requires resource roll overs
            m_pButton_HelpOrder = TK2DFactory.Get.CreateButton(null, m_pConfig.Button_Upgrade_Normal, m_pConfig.Button_Upgrade_Pressed, null, null, (int)LocalSpriteDepth.Button, null, null, null, null, OnClick_HelpOrder, PositionParent.transform, false);
            m_pButton_HelpOrder.SetPositionXY(m_pConfig.Pos_Button_Upgrade.V2);

            // Overlay Upgrade
            m_pOverlay_Upgrade = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Overlay_Upgrade, (int)LocalSpriteDepth.ButtonDecal, PositionParent.transform);
            m_pOverlay_Upgrade.SetPositionXY(m_pConfig.Pos_Overlay_Upgrade.V2);
            // Registering the overlay under the button's "Default" animation makes the decal
            // follow the button's press animation.
            m_pButton_HelpOrder.RegisterAnimation("Default", m_pOverlay_Upgrade.transform);

            // Fills in values, checkmarks and button visibility, but only when the menu is already
            // showing.
            RefreshUpgradeReady();
        }

        private void DestroyUpgradeReadyDisplay()
        {
            // Checkmarks are freed first, then the cost list, then the button and overlay; Destroy
            // relies on this to free every upgrade-ready sprite.
            MTLTK2D.SafeDestroyAndClear(m_lst_pSprite_UpgradeCheckmarks);
            RALREVANEngine.SafeDestroy(ref m_pUIResourceCostDisplay_UpgradeCost);
            MTLTK2D.SafeDestroy(ref m_pButton_HelpOrder);
            MTLTK2D.SafeDestroy(ref m_pOverlay_Upgrade);
        }

        /// <summary>
        /// Scales the normal and pressed button sprites and the overlay by the same amount so they
        /// stay aligned during the pulse.
        /// </summary>
        private void SetUpgradeReadyButtonScale(float fScale)
        {
            m_pButton_HelpOrder.Normal.transform.SetScaleXY(fScale);
            m_pButton_HelpOrder.Pressed.transform.SetScaleXY(fScale);
            m_pOverlay_Upgrade.SetScaleXY(fScale);
        }
        #endregion
        #region Callbacks
        private void OnDown_Icon(tk2dUIItem pItem)
        {
            // The tapped icon's button info gives the good's code, which is used to look up its
            // production good spec.
            ProductionGoodSpec pSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(UIResourceCost.GetButtonInfo(pItem));

            Menu_ResourceDetails.Get.Create(pItem.transform, (int)LocalSpriteDepth.ResourceDetails_Min, pSpec.ID, Menu_ResourceDetails.Appearance.SimpleWithCount, m_pBuildingObject);
        }
        #endregion

        #region Display
        
        /// <summary>
        /// Rebuilds the cost display and checkmarks from the requested resources against the
        /// player's full holdings, then shows the button.
        /// </summary>
        private void RefreshUpgradeReady()
        {
            if (Showing)
            {
                ResourceCollection pUpgradeCost = m_pRequestedResources;
                // The number of resource codes picks the grid layout, e.g. two codes use the
                // two-item grid config.
                int iResourceCount = pUpgradeCost.GetResourceCodes().Count;

                m_pUIResourceCostDisplay_UpgradeCost.UpdateConfig(m_pConfig.GetResourceGridConfigForCount(iResourceCount));
                m_pUIResourceCostDisplay_UpgradeCost.UpdateValues(pUpgradeCost, ResourceManager.Get.GetFullResourceCollection(true));

                // Destroy old and create new checkmarks.
                MTLTK2D.SafeDestroyAndClear(m_lst_pSprite_UpgradeCheckmarks);

                // Each resource is checked on its own, so a checkmark appears for every single
                // resource the player can cover even when the full request is not affordable.
                for (int iIndex = 0; iIndex < m_pUIResourceCostDisplay_UpgradeCost.ResourceCostList.Count; ++iIndex)
                {
                    string strResourceCode = m_pUIResourceCostDisplay_UpgradeCost.ResourceCostList[iIndex].ResourceCode;
                    ResourceCollection pCost = new ResourceCollection(strResourceCode, pUpgradeCost.GetResourceCount(strResourceCode));

                    if (ResourceManager.Get.CanAffordTransaction(pCost))
                    {
                        tk2dSprite pCheck = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_ResourceCheckmark, (int)LocalSpriteDepth.ResourceDisplay_Checkmark, PositionParent.transform);
                        // Placed on the matching icon, moved by the configured offset and then
                        // scaled to the configured size.
                        pCheck.SetPositionXY(m_pUIResourceCostDisplay_UpgradeCost.ResourceCostList[iIndex].Sprite_Icon.GetPositionXY());
                        pCheck.TranslateXY(m_pConfig.Offset_ResourceCheckmark.V2);
                        pCheck.SetScaleForSize(m_pConfig.Size_Checkmark.V2);

                        m_lst_pSprite_UpgradeCheckmarks.Add(pCheck);
                    }
                }

                // Shown at the end, after the cost display and checkmarks are rebuilt.
                ShowUpgradeReadyButtons();
            }
        }

        private void ShowUpgradeReadyButtons()
        {
            m_pButton_HelpOrder.Show();
            m_pOverlay_Upgrade.Show();
        }
        #endregion

        #endregion

        #region Misc

		/// <summary>
		/// Reads the pool again on each call, so the result can change as buildings are added or
		/// removed.
		/// </summary>
		private bool AreThereMultipleBuildings()
		{
			return (WorldObjectOrganizer.Get.GetWorldObjectsWithID(m_pBuildingObject.BaseSpec.UniqueWorldObjectID).Count > 1);
		}

        private WorldObject GetNextBuilding()
        {
            int iIndex = m_iBuildingIndex + 1;
            List<WorldObject> lst_Building = WorldObjectOrganizer.Get.GetWorldObjectsWithID(m_pBuildingObject.BaseSpec.UniqueWorldObjectID);
            // Wraps around at the end: with three buildings, index 2 steps to 3, which equals the
            // count, so it wraps to 0.
            if (iIndex == lst_Building.Count)
            {
                iIndex = 0;
            }

            return lst_Building[iIndex];
        }

        private WorldObject GetPrevBuilding()
        {
            int iIndex = m_iBuildingIndex - 1;
            List<WorldObject> lst_Building = WorldObjectOrganizer.Get.GetWorldObjectsWithID(m_pBuildingObject.BaseSpec.UniqueWorldObjectID);
            // Wraps around at the start: from index 0 (or -1 when the building was not found) it
            // goes to the last building, count - 1.
            if (iIndex < 0)
            {
                iIndex = lst_Building.Count - 1;
            }

            return lst_Building[iIndex];
        }
        #endregion
    }
}
