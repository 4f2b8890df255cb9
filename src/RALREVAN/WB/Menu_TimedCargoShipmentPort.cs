/*
 * Drives the port menu for a timed cargo shipment: it builds one of two interfaces depending on
 * whether the port's current shipment is available, and swaps between them as time passes. Create
 * binds the menu to a port context, and then Update polls the port's current shipment every frame.
 * It closes the menu when that shipment's ID changes, and builds or tears down the available
 * interface (parcel views, ship button, reward list) or the unavailable interface (arrival timer,
 * hurry button, upcoming resource icons). Which interface is up is tracked only through the
 * presence of the leave-time or arrive-time text. Filling a parcel, asking for help and shipping
 * all run as tracked coroutines that wait on server or menu responses. After each wait they
 * re-check that the shipment is still current and the menu still showing before touching views.
 * Subclasses can change close-on-expiry behaviour, supply a secondary context and receive
 * analytics callbacks.
 */
namespace RALREVAN.WB
{
	using System.Collections;
	using System.Collections.Generic;
	using Google.Protobuf;
	using Ralrevan.Gameserver.Worldbuilder.Proto;
	using static RALREVAN.ServerCommunication;
	using TK2D;
	using UnityEngine;
	using Util;

	public class Menu_TimedCargoShipmentPort : TK2D.Menu_Base
	{
		// Private Static Attributes

		private static Menu_TimedCargoShipmentPort s_instance;

		// Private Attributes

		private string m_strPortContext;
		/// <summary>
		/// Layout key derived from the port context, used to pick the config and to fill the
		/// placeholder in asset names.
		/// </summary>
		private string m_strPortPositioningContext;
		/// <summary>
		/// UniqueID of the shipment this menu was built for; Update closes the menu once the port's
		/// current shipment has a different ID, and RefreshParcel ignores any other ID.
		/// </summary>
		private int m_iShipmentID;
		private JSON_Menus_WB.JSON_TimedCargoShipmentPort.JSON_Config m_pConfig;
		private tk2dSprite m_pSprite_ParcelDetailsBackground;
		private View_TimedCargoParcelDetails m_pParcelDetailsView;
		private Button m_pButton_ShipShipment;
		private UIResourceCostList m_pRewardList;
		private tk2dSprite m_pSprite_Background_UpcomingParcels;
		private Button m_pButton_HurryShipmentAvailability;
		/// <summary>
		/// One view per parcel, in the same order as the shipment's Parcels array, so a parcel
		/// index also indexes this list.
		/// </summary>
		private List<View_TimedCargoParcel> m_lst_pParcelViews = new List<View_TimedCargoParcel>();
		private List<tk2dSprite> m_lst_pSprites_UpcomingResources = new List<tk2dSprite>();

		// Public Methods

		public Menu_TimedCargoShipmentPort()
		{
			s_instance = this;
		}

		/// <summary>
		/// Maps the base class's depth slots to numbers equal to this class's own LocalSpriteDepth
		/// values (Button is 21, Background is 27), keeping both enums in step; any unlisted slot
		/// falls back to 0.
		/// </summary>
		public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
		{
			switch (eLocalSpriteDepth)
			{
				case Menu_Base.LocalSpriteDepth.Scroller_Min:
				{
					return 0;
				}
				case Menu_Base.LocalSpriteDepth.Scroller_Max:
				{
					return 12;
				}
				case Menu_Base.LocalSpriteDepth.ButtonDecal:
				{
					return 20;
				}
				case Menu_Base.LocalSpriteDepth.Button:
				{
					return 21;
				}
				case Menu_Base.LocalSpriteDepth.Text:
				{
					return 22;
				}
				case Menu_Base.LocalSpriteDepth.Text_Outline:
				{
					return 23;
				}
				case Menu_Base.LocalSpriteDepth.Rectangle_Front:
				{
					return 24;
				}
				case Menu_Base.LocalSpriteDepth.Rectangle_Mid:
				{
					return 25;
				}
				case Menu_Base.LocalSpriteDepth.Rectangle_Back:
				{
					return 26;
				}
				case Menu_Base.LocalSpriteDepth.Background:
				{
					return 27;
				}
			}
			return 0;
		}

		// Public Static Properties

		public static Menu_TimedCargoShipmentPort Get
		{
			get { return s_instance; }
		}

		// Private Destructor

		~Menu_TimedCargoShipmentPort()
		{
			// Only clears the static reference if a newer menu has not already replaced it.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		// Public Methods

		public void Create(string strPortContext)
		{
			// Calling Create again for the context already shown does nothing; calling it for
			// another context first destroys the current interface.
			if (m_strPortContext == strPortContext)
			{
				return;
			}
			Destroy();
			// Every sprite-creating step in this class is wrapped in a push of render layer 9 and
			// a matching pop.
			MTLTK2D.Get.PushRenderLayer(9);

			m_strPortContext = strPortContext;
			// Both lookups index dictionaries directly, so a context missing from the JSON data
			// throws here.
			m_strPortPositioningContext = JSONData.Get.Menus_WB.TimedCargoShipmentPort.PortContextToPositioningContext[m_strPortContext];
			m_pConfig = JSONData.Get.Menus_WB.TimedCargoShipmentPort.Contexts[m_strPortPositioningContext];

			Create("Menu Timed Cargo Shipment Port", SpriteDepths.Get.Menu_TimedCargoShipmentPort_MinDepth,
				SpriteDepths.Get.Menu_TimedCargoShipmentPort_TouchInterceptor, m_pConfig.MenuConfig);
			CreateCloseButton();

			SetText("Title", m_pConfig.TextConfig_Title,
				JSONData.Get.Menus_WB.TimedCargoShipmentPort.TextKeysByContext[m_strPortContext].Title.LocalizeKey());

			// Records which shipment is shown; Update closes the menu later if the port moves on
			// to another shipment.
			m_iShipmentID = GetShipment().UniqueID;
			// Runs one Update right away so the available or unavailable interface is chosen and
			// built as part of Create.
			Update(0.0f);

			MTLTK2D.Get.PopRenderLayer();
		}

		public override bool ShouldCloseWhenWorldClicked()
		{
			// The menu stays open on a world click once the shipment has been marked shipped, and
			// while the not-enough-resources popup is showing.
			return !GetShipment().Shipped && !Menu_NotEnoughResources.Get.Showing;
		}

		public override void Update(float fDeltaTime)
		{
			if (Showing)
			{
				TimedCargoShipment pShipment = GetShipment();
				// With no port or no current shipment, nothing is rebuilt and only the base update
				// runs.
				if (pShipment != null)
				{
					if (m_iShipmentID != pShipment.UniqueID)
					{
						Close();
						return;
					}

					// Available shipment: remove the unavailable interface if present, build the
					// available one once, then refresh the countdown text every frame.
					if (pShipment.IsAvailable())
					{
						if (IsShowingUnavailableShipment())
						{
							DestroyInterface_ShipmentUnavailable();
						}
						if (!IsShowingAvailableShipment())
						{
							CreateInterface_ShipmentAvailable(pShipment);
						}
						RefreshLeaveTime(pShipment);
					}
					else
					{
						// A shipment that was available and has now expired closes the menu by
						// default; a subclass returning false instead swaps to the unavailable
						// interface.
						if (IsShowingAvailableShipment())
						{
							if (ShouldCloseWhenShipmentExpires())
							{
								Close();
								return;
							}
							DestroyInterface_ShipmentAvailable();
							CreateInterface_ShipmentUnavailable(pShipment);
						}
						else if (!IsShowingUnavailableShipment())
						{
							CreateInterface_ShipmentUnavailable(pShipment);
						}
						// The arrival countdown is refreshed every frame while the shipment is
						// unavailable.
						RefreshArriveTime(pShipment);
					}
				}
			}

			base.Update(fDeltaTime);
		}

		/// <summary>
		/// Called when a parcel changes outside this menu; updates for another shipment are
		/// ignored.
		/// </summary>
		public void RefreshParcel(int iShipmentID, int iParcelIndex)
		{
			if (m_iShipmentID != iShipmentID)
			{
				return;
			}
			// Stops any fill, help or ship coroutine in progress and closes its popup, so none of
			// them acts on stale parcel state.
			StopAllTrackedCoroutines();
			Menu_NotEnoughResources.Get.Close();

			TimedCargoShipment pShipment = GetShipment();
			m_lst_pParcelViews[iParcelIndex].Refresh();
			// The details view is removed only when it belongs to the parcel that is now filled,
			// since a filled parcel cannot be filled again.
			if (pShipment.Parcels[iParcelIndex].Filled &&
				m_pParcelDetailsView != null && m_pParcelDetailsView.ParcelIndex == iParcelIndex)
			{
				FloatingTextPresentationManager.Get.DestroyText(JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);
				FloatingTextPresentationManager.Get.DestroyText(JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey);
				RALREVANEngine.SafeDestroy(ref m_pParcelDetailsView);
			}
			RefreshShipShipmentButton(pShipment);
		}

		public override void Destroy()
		{
			// Tears down both interfaces whichever one is up, then nulls the contexts so the next
			// Create with any context rebuilds.
			StopAllTrackedCoroutines();
			DestroyInterface_ShipmentAvailable();
			DestroyInterface_ShipmentUnavailable();
			m_strPortContext = null;
			m_strPortPositioningContext = null;
			FloatingTextManager.Get.DestroyText(JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);
			base.Destroy();
		}

		// Protected Methods

		public override void OnClick_Close(tk2dUIItem pItem)
		{
			Close();
		}

		/// <summary>
		/// Subclasses may return false to keep the menu open and show the unavailable interface
		/// when the shipment expires.
		/// </summary>
		protected virtual bool ShouldCloseWhenShipmentExpires()
		{
			return true;
		}

		/// <summary>
		/// Passed to the not-enough-resources menu; null unless a subclass supplies one.
		/// </summary>
		protected virtual string GetSecondaryContext()
		{
			return null;
		}

		/// <summary>
		/// Analytics hook for a filled parcel; it does nothing here and subclasses override it.
		/// </summary>
		protected virtual void LogEvent_TimedCargoShipmentFilled(
			UserShipmentCompletedType eType, long lAlternateCostSpent,
			ResourceCollection pCost, int iTimeRemaining)
		{
		}

		/// <summary>
		/// Analytics hook for a shipped shipment, fed by SetupAndPrepareShipmentLog; it does
		/// nothing here.
		/// </summary>
		protected virtual void LogEvent_TimedCargoShipmentSent(
			long lAlternateCostSpent, int iTotalOrdersCompleted,
			int iNumHelped, int iTimeRemaining)
		{
		}

		// Private Methods

		private TimedCargoShipment GetShipment(string strPortContext = null)
		{
			// Having the option to query any port (or our port by default) makes refactor/reuse far easier!
			if (strPortContext == null)
			{
				// A null argument means this menu's own port; the fill coroutine passes a saved
				// context because Destroy can null the field while it waits.
				strPortContext = m_strPortContext;
			}
			// Returns null when no port exists for the context.
			TimedCargoShipment pShipment = null;
			TimedCargoShipmentPort pPort = TimedCargoShipmentPortManager.Get.GetShipmentPort(strPortContext);
			if (pPort != null)
			{
				pShipment = pPort.CurrentShipment;
			}
			return pShipment;
		}

		// Interfaces

		private void CreateInterface_ShipmentAvailable(TimedCargoShipment pShipment)
		{
			MTLTK2D.Get.PushRenderLayer(9);
			RefreshLeaveTime(pShipment);
			// Each parcel view gets its index so that its click callback reports which parcel was
			// tapped.
			for (int i = 0, l = pShipment.Parcels.Length; i < l; i++)
			{
				View_TimedCargoParcel pParcelView = new View_TimedCargoParcel(
					pShipment.Parcels[i], PositionParent.transform, (int)LocalSpriteDepth.View_Parcel_Min, i,
					m_strPortPositioningContext, OnClick_Parcel);
				m_lst_pParcelViews.Add(pParcelView);
			}

			m_pSprite_ParcelDetailsBackground = TK2DFactory.Get.CreateSprite(null,
				m_pConfig.AvailableShipment.ParcelDetailsView.Asset_Background,
				(float)LocalSpriteDepth.Rectangle_Back,
				PositionParent.transform);
			m_pSprite_ParcelDetailsBackground.SetPositionXY(m_pConfig.AvailableShipment.ParcelDetailsView.Pos_Background.V2);

			// The ship button, shipment label and reward list exist only in the player's home
			// world; when visiting, only parcels and their details are shown.
			if (GameLogic.Get.IsInHomeWorld())
			{
				RefreshShipShipmentButton(pShipment);

				SetText("CompleteShipmentLabel", m_pConfig.AvailableShipment.TextConfig_CompleteShipmentLabel,
					JSONData.Get.Menus_WB.TimedCargoShipmentPort.TextKeysByContext[m_strPortContext].CompleteShipmentLabel.LocalizeKey());

				// The placeholder is replaced with the positioning context, so each port layout
				// uses its own reward icon asset.
				string strRewardIconAssetStringForContext = "Timed Cargo Shipment Shipment Rewards Icon (<PORT_POSITIONING_CONTEXT>)";
				strRewardIconAssetStringForContext = strRewardIconAssetStringForContext.Replace(
					"<PORT_POSITIONING_CONTEXT>", m_strPortPositioningContext);

				m_pRewardList = new UIResourceCostList(pShipment.Reward,
					m_pConfig.AvailableShipment.ResourceGrid_Reward,
					(int)LocalSpriteDepth.Text, strRewardIconAssetStringForContext,
					PositionParent.transform);
			}

			MTLTK2D.Get.PopRenderLayer();
		}

		/// <summary>
		/// Recreates the ship button from scratch on each call; does nothing outside the home
		/// world.
		/// </summary>
		private void RefreshShipShipmentButton(TimedCargoShipment pShipment, bool bForceDisable = false)
		{
			if (!GameLogic.Get.IsInHomeWorld())
			{
				return;
			}
			MTLTK2D.Get.PushRenderLayer(9);
			MTLTK2D.SafeDestroy(ref m_pButton_ShipShipment);
			int iNumParcelsFilled = GetNumParcelsFilled(pShipment);
			int iNumParcelsHelpable = GetNumParcelsHelpable(pShipment);
			m_pButton_ShipShipment = TK2DFactory.Get.CreateButton(null,
				m_pConfig.AvailableShipment.Asset_Button_ShipShipment_Normal,
				m_pConfig.AvailableShipment.Asset_Button_ShipShipment_Pressed, null, null,
				(float)LocalSpriteDepth.Button,
				null, null, null, null, OnClick_ShipShipment, PositionParent.transform);
			// Disabled when forced, or when at least one parcel is filled or has a help task but
			// not all are filled. With 3 parcels and 1 filled it is disabled; with 0 filled and 0
			// helpable it is enabled (send away early); with 3 filled it is enabled (ship).
			if (bForceDisable || ((iNumParcelsFilled != 0 || iNumParcelsHelpable != 0) && iNumParcelsFilled != pShipment.Parcels.Length))
			{
				m_pButton_ShipShipment.DisableCollider();
				m_pButton_ShipShipment.GetNormalSprite().SwitchToAlternateMaterial();
			}
			m_pButton_ShipShipment.SetPositionXY(m_pConfig.AvailableShipment.Pos_Button_ShipShipment.V2);
			MTLTK2D.Get.PopRenderLayer();
		}

		private void CreateInterface_ShipmentUnavailable(TimedCargoShipment pShipment)
		{
			MTLTK2D.Get.PushRenderLayer(9);

			// Sets the arrive-time text first, which is the marker IsShowingUnavailableShipment
			// checks.
			RefreshArriveTime(pShipment);

			SetText("NextOrderLabel", m_pConfig.UnavailableShipment.TextConfig_NextOrderLabel,
				JSONData.Get.Menus_WB.TimedCargoShipmentPort.TextKeysByContext[m_strPortContext].NextOrderLabel.LocalizeKey());

			m_pSprite_Background_UpcomingParcels = TK2DFactory.Get.CreateSprite(null,
				m_pConfig.UnavailableShipment.Asset_UpcomingParcelsBackground,
				(float)LocalSpriteDepth.Rectangle_Back, PositionParent.transform);
			m_pSprite_Background_UpcomingParcels.SetPositionXY(m_pConfig.UnavailableShipment.Pos_UpcomingParcelsBackground.V2);

			m_pButton_HurryShipmentAvailability = TK2DFactory.Get.CreateButton(null,
				m_pConfig.UnavailableShipment.Asset_Button_HurryShipmentAvailability_Normal,
				m_pConfig.UnavailableShipment.Asset_Button_HurryShipmentAvailability_Pressed, null, null,
				(float)LocalSpriteDepth.Button, null, null, null, null,
				OnClick_HurryShipmentAvailability, PositionParent.transform);
			m_pButton_HurryShipmentAvailability.SetPositionXY(m_pConfig.UnavailableShipment.Pos_Button_HurryShipmentAvailability.V2);

			// One icon per distinct parcel resource, laid out in a row from the first position by
			// a fixed step: icon 2 sits at first position plus twice the step.
			for (int i = 0, l = pShipment.UniqueParcelResources.Length; i < l; i++)
			{
				tk2dSprite pSprite = TK2DFactory.Get.CreateSprite(null,
					ResourceSpecManager.Get.GetAsset(pShipment.UniqueParcelResources[i], "Timed Cargo Shipment Upcoming Resource Icon (<PORT_POSITIONING_CONTEXT>)".Replace(
					"<PORT_POSITIONING_CONTEXT>", m_strPortPositioningContext)),
					(float)LocalSpriteDepth.Rectangle_Front,
					PositionParent.transform);
				pSprite.SetPositionXY(m_pConfig.UnavailableShipment.Pos_First_UpcomingParcel.V2 +
					m_pConfig.UnavailableShipment.Step_UpcomingParcels.V2 * i);
				m_lst_pSprites_UpcomingResources.Add(pSprite);
			}

			MTLTK2D.Get.PopRenderLayer();
		}

		/// <summary>
		/// Clearing the leave-time text flips IsShowingAvailableShipment to false.
		/// </summary>
		private void DestroyInterface_ShipmentAvailable()
		{
			FloatingTextPresentationManager.Get.DestroyText(JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);
			FloatingTextPresentationManager.Get.DestroyText(JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey);
			ClearText("ShipmentLeaveTime");
			RALREVANEngine.SafeDestroyAndClear(m_lst_pParcelViews);
			RALREVANEngine.SafeDestroy(ref m_pParcelDetailsView);
			MTLTK2D.SafeDestroy(ref m_pButton_ShipShipment);
			ClearText("CompleteShipmentLabel");
			RALREVANEngine.SafeDestroy(ref m_pRewardList);
		}

		/// <summary>
		/// Clearing the arrive-time text flips IsShowingUnavailableShipment to false.
		/// </summary>
		private void DestroyInterface_ShipmentUnavailable()
		{
			ClearText("ShipmentArriveTimeLabel");
			ClearText("ShipmentArriveTime");
			ClearText("NextOrderLabel");
			MTLTK2D.SafeDestroy(ref m_pSprite_Background_UpcomingParcels);
			MTLTK2D.SafeDestroy(ref m_pButton_HurryShipmentAvailability);
			MTLTK2D.SafeDestroyAndClear(m_lst_pSprites_UpcomingResources);
		}

		// Refreshes/Updates

		private bool IsShowingAvailableShipment()
		{
			// The leave-time text exists only while the available interface is built, so its
			// presence serves as the state flag.
			return GetText("ShipmentLeaveTime") != null;
		}

		private bool IsShowingUnavailableShipment()
		{
			return GetText("ShipmentArriveTime") != null;
		}

		private void RefreshLeaveTime(TimedCargoShipment pShipment)
		{
			MTLTK2D.Get.PushRenderLayer(9);
			SetText("ShipmentLeaveTimeLabel", m_pConfig.AvailableShipment.TextConfig_LeaveTimeLabel,
				JSONData.Get.Menus_WB.TimedCargoShipmentPort.TextKeysByContext[m_strPortContext].LeaveLabel.LocalizeKey());
			// Shows the time until the shipment expires, in the days/hours/minutes/seconds format
			// limited to two fields.
			SetText("ShipmentLeaveTime", m_pConfig.AvailableShipment.TextConfig_LeaveTime,
				Text.GetTimeText(TimeManager.Get.GetTimeUntilMoment(
				pShipment.MomentExpires), Text.TimeFormat.D_H_M_S_Max2Fields));
			MTLTK2D.Get.PopRenderLayer();
		}

		private void RefreshArriveTime(TimedCargoShipment pShipment)
		{
			MTLTK2D.Get.PushRenderLayer(9);
			SetText("ShipmentArriveTimeLabel", m_pConfig.UnavailableShipment.TextConfig_ArriveTimeLabel,
				JSONData.Get.Menus_WB.TimedCargoShipmentPort.TextKeysByContext[m_strPortContext].ArriveLabel.LocalizeKey());
			// Shows the time until the next shipment becomes available, in the same two-field
			// format.
			SetText("ShipmentArriveTime", m_pConfig.UnavailableShipment.TextConfig_ArriveTime,
				Text.GetTimeText(TimeManager.Get.GetTimeUntilMoment(pShipment.MomentAvailable),
				Text.TimeFormat.D_H_M_S_Max2Fields));
			MTLTK2D.Get.PopRenderLayer();
		}

		private int GetNumParcelsFilled(TimedCargoShipment pShipment)
		{
			int iCount = 0;
			foreach (TimedCargoParcel pParcel in pShipment.Parcels)
			{
				if (pParcel.Filled)
				{
					++iCount;
				}
			}
			return iCount;
		}

		/// <summary>
		/// Counts every parcel with a help task, filled or not.
		/// </summary>
		private int GetNumParcelsHelpable(TimedCargoShipment pShipment)
		{
			int iCount = 0;
			foreach (TimedCargoParcel pParcel in pShipment.Parcels)
			{
				if (pParcel.HelpTaskID != null)
				{
					++iCount;
				}
			}
			return iCount;
		}

		// Handle Events

		private void OnClick_HurryShipmentAvailability(tk2dUIItem pItem)
		{
			// Asks the port to bring the next shipment forward; the interface swap happens in a
			// later Update once the shipment reports itself as available.
			TimedCargoShipmentPortManager.Get.GetShipmentPort(m_strPortContext).HurryNextShipment();
		}

		private void OnClick_Parcel(int iParcelIndex)
		{
			TimedCargoShipment pShipment = GetShipment();
			TimedCargoParcel pParcel = pShipment.Parcels[iParcelIndex];
			FloatingTextPresentationManager.Get.DestroyText(JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);
			FloatingTextPresentationManager.Get.DestroyText(JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey);
			// Any open details view is removed first, so at most one exists, and tapping a filled
			// parcel simply closes it.
			RALREVANEngine.SafeDestroy(ref m_pParcelDetailsView);
			// Only explore un-filled parcels because we wouldn't be
			//  eligible to fill them anyways.
			if (!pParcel.Filled)
			{
				// Details open in the home world, or in another world only for parcels whose owner
				// asked for help.
				if (GameLogic.Get.IsInHomeWorld() || pParcel.HelpTaskID != null)
				{
					MTLTK2D.Get.PushRenderLayer(9);
					m_pParcelDetailsView = new View_TimedCargoParcelDetails(
						pParcel, PositionParent.transform, (int)LocalSpriteDepth.View_ParcelDetails_Min,
						iParcelIndex, pShipment.GetNumHelpsRemaining(), JSONData.Get.Tuning_WB.TimedCargoPorts[m_strPortContext].MaxHelpsPerShipment,
						m_strPortContext, m_strPortPositioningContext, (int)ResourceManager.Get.GetResourceCount(
						pParcel.ResourceCode), OnClick_FillParcel, OnClick_AskForHelp);
					MTLTK2D.Get.PopRenderLayer();
				}
			}
		}

		private void OnClick_ShipShipment(tk2dUIItem pItem)
		{
			TimedCargoShipment pShipment = GetShipment();
			int iNumParcelsFilled = GetNumParcelsFilled(pShipment);
			if (iNumParcelsFilled == 0)
			{
				Menu_TimedCargoShipmentPort_SendAwayEarly.Get.Create(m_strPortContext);
				Close();
			}
			else if (iNumParcelsFilled == pShipment.Parcels.Length)
			{
				RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_ShipShipment()));
			}
		}

		/// <summary>
		/// In the home world the owner may fill any parcel; in another player's world only parcels
		/// with a help task; in an NPC world never.
		/// </summary>
		private void OnClick_FillParcel(int iParcelIndex)
		{
			if (GameLogic.Get.IsInHomeWorld())
			{
				RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_FillParcelAttempt(iParcelIndex)));
			}
			else if (!GameLogic.Get.IsInNPCWorld())
			{
				TimedCargoParcel pParcel = GetShipment().Parcels[iParcelIndex];
				if (pParcel.HelpTaskID != null)
				{
					RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_FillParcelAttempt(iParcelIndex)));
				}
			}
		}

		private void OnClick_AskForHelp(int iParcelIndex)
		{
			RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_AskForHelpAttempt(iParcelIndex)));
		}

		/// <summary>
		/// Spends the parcel's cost, falling back to an alternate-cost purchase, then clears the
		/// parcel on the server side and grants its rewards. It checks after each wait that the
		/// shipment and menu still exist.
		/// </summary>
		private IEnumerator Handle_FillParcelAttempt(int iParcelIndex)
		{
			TimedCargoShipment pShipment = GetShipment();
			TimedCargoParcel pParcel = pShipment.Parcels[iParcelIndex];
			// The ship button is forced off while the attempt runs and is restored at the end if
			// the menu and shipment are still current.
			RefreshShipShipmentButton(pShipment, true);

			bool bCanFillParcel = false;
			long lAlternateCostSpent = 0;
			// The cost is built with a negative quantity so that applying it debits the resource.
			ResourceCollection pCost = new ResourceCollection(pParcel.ResourceCode, -pParcel.Quantity);
			ResourceCollection pFinalTransaction = null;
			var pFillButton = m_pParcelDetailsView.FillButton;

			if (ResourceManager.Get.CanAffordTransaction(pCost))
			{
				pFinalTransaction = pCost;
				bCanFillParcel = true;
			}
			else
			{
				var pNeededCost = ResourceManager.Get.GetResourcesNeededToCompleteTransaction(pCost);
				ResourceCollection pAltCost = null;

				{
					pAltCost = GameUtility.GetAlternateCost(pNeededCost);
				}

				Menu_NotEnoughResources.Get.Create("Default", pNeededCost, pAltCost, GetSecondaryContext());

				// Polls each frame until the popup closes or its purchase is tapped; if this menu
				// closes meanwhile, the popup is closed too and the attempt ends.
				while (Menu_NotEnoughResources.Get.Showing && !Menu_NotEnoughResources.Get.WasPurchaseTapped())
				{
					if (!Showing)
					{
						Menu_NotEnoughResources.Get.Close();
						yield break;
					}
					yield return CoroutineCaches.NextFrame;
				}

				if (Menu_NotEnoughResources.Get.WasPurchaseTapped())
				{
					Menu_NotEnoughResources.Get.LogEvent_PurchasedMissingResources();
					Menu_NotEnoughResources.Get.Close();
					if (ResourceManager.Get.CanAffordTransaction(pAltCost))
					{
						// The final transaction combines the alternate cost, the parcel cost and
						// the missing amount in one transaction.
						pFinalTransaction = new ResourceCollection(pAltCost);
						pFinalTransaction.AddResourceCollection(pCost);
						pFinalTransaction.AddResourceCollection(pNeededCost);
						bCanFillParcel = true;
						// Records the absolute amount of the single alternate resource spent; it
						// is stored on the parcel and summed into the shipment log.
						lAlternateCostSpent = System.Math.Abs(pAltCost.GetResourceCountOfOnlyResource());
					}
					else
					{
						// When the alternate cost cannot be afforded either, the resource store
						// opens on the first alternate resource, or with IAP disabled two floating
						// messages appear over the fill button.
						if (FeaturesManager.Get.IsFeatureEnabled("IAP"))
						{
							Menu_ResourceStore.Get.Create(new List<string>(pAltCost.GetResourceCodes())[0], "MissingResources", "TimedCargoPort");
						}
						else
						{
							var pIAPInfo = JSONData.Get.IAP_Base;
							FloatingTextPresentationManager.Get.PresentText(pIAPInfo.IAPDisabled_FloatTextKey, pIAPInfo.IAPDisabled_NoResourceMessage.LocalizeKey(), pIAPInfo.IAPDisabled_FloatTextKey, pFillButton.gameObject, 10);
							FloatingTextPresentationManager.Get.PresentText(pIAPInfo.IAPDisabled_ResourceDetail_FloatTextKey, pIAPInfo.IAPDisabled_ResourceDetailMessage.LocalizeKey(), pIAPInfo.IAPDisabled_ResourceDetail_FloatTextKey, pFillButton.gameObject, 0, "hc");
						}
					}
				}
			}

			bool bClearParcel = false;

			bool bShipmentHasExpired = false;
			bool bParcelIsDestroyed = false;
			// Saved before any wait because Destroy nulls m_strPortContext if the menu closes
			// during the server calls.
			string strShipmentPortContext = m_strPortContext;

			if (bCanFillParcel)
			{
				bool bCanClearParcel = false;
				if (GameLogic.Get.IsInHomeWorld())
				{
					// A parcel the owner had offered for help has its help task cancelled first,
					// and is cleared only if that cancel succeeds.
					if (pParcel.HelpTaskID != null)
					{
						// Cancel help task now as we'll be completing the parcel now!
						var pResponse = new GenericResponse();
						yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(
							SocialHelpManager.Get.CancelHelpTask(pResponse, pParcel.HelpTaskID)));

						if (SocialHelpManager.Get.CheckHelpTaskResponse(pResponse, true))
						{
							bCanClearParcel = true;
						}
					}
					else
					{
						bCanClearParcel = true;
					}
				}
				else
				{
					// A visitor filling someone else's parcel completes the help task on the
					// server; in an NPC world the parcel is never cleared.
					if (!GameLogic.Get.IsInNPCWorld())
					{
						var pResponse = new GenericResponse();
						yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SocialHelpManager.Get.CompleteHelpTask(
							pResponse, pParcel.HelpTaskID, (int)HelpContextID.TimedCargoPorts)));

						if (SocialHelpManager.Get.CheckHelpTaskResponse(pResponse))
						{
							bCanClearParcel = true;
						}
					}
				}

				// Treats the shipment as gone if it has expired or the port's current shipment is
				// no longer this object.
				bShipmentHasExpired = pShipment.HasExpired() || GetShipment(strShipmentPortContext) != pShipment;
				bParcelIsDestroyed = !Showing;

				if (bCanClearParcel && !bShipmentHasExpired)
				{
					ResourceManager.Get.ApplyTransaction(pFinalTransaction);
					// Send off some stats here
					UserShipmentCompletedType eType = UserShipmentCompletedType.Unknown;
					// A visitor's fill counts as Friend when the world's owner is in the friends
					// list, otherwise Stranger; any home-world fill is Self.
					if (pParcel.HelpTaskID != null && !GameLogic.Get.IsInHomeWorld())
					{
						eType = UserShipmentCompletedType.Stranger;
						ByteString strFriendUserID = GameLogic.Get.UserIDOfCurrentWorld.Value._id;
						List<UserInfo> pFriends = UserInfoCache.Get.Friends;
						for (int i = 0; i < pFriends.Count; i++)
						{
							if (pFriends[i].Id == strFriendUserID)
							{
								eType = UserShipmentCompletedType.Friend;
								break;
							}
						}
					}
					else
					{
						eType = UserShipmentCompletedType.Self;
					}
					int iTimeRemaining = TimeManager.Get.GetTimeUntilMoment(pShipment.MomentExpires);

					LogEvent_TimedCargoShipmentFilled(eType, lAlternateCostSpent,
						pCost, iTimeRemaining);

					RALREVANEngine.SafeDestroy(ref m_pParcelDetailsView);

					// Rewards spawn at the parcel's on-screen position, found by adding the parcel
					// offset to the menu background position.
					float flSpawnX = m_pConfig.MenuConfig.Pos_Background.V2.x +
						View_TimedCargoParcel.GetPosition(m_pConfig, iParcelIndex).x;
					float flSpawnY = m_pConfig.MenuConfig.Pos_Background.V2.y +
						View_TimedCargoParcel.GetPosition(m_pConfig, iParcelIndex).y;
					foreach (var resourceCode in pParcel.Reward.GetResourceCodes())
					{
						long lQuantity = pParcel.Reward.GetResourceCount(resourceCode);
						if (lQuantity > 0)
						{
							ResourceDooberManager.Get.CreateResourceDooberAtScreenLocation(
								new Vector2(flSpawnX, flSpawnY), resourceCode,
								lQuantity, "TimedCargoPort_FillParcelReward");
						}
					}

					pParcel.MarkAsFilled(lAlternateCostSpent);

					if (GameLogic.Get.IsInHomeWorld())
					{
						EventHandler.Get.Notify_ActionOccurred("CompleteCargoOrder", 1);
					}
					else if (!GameLogic.Get.IsInNPCWorld())
					{
						EventHandler.Get.Notify_ActionOccurred("CompleteSocialCargoOrder", 1, true);

						RandomResourceSpawnManager.Get.Notify_HelpTaskCompleted(0, new Vector2(flSpawnX, flSpawnY));
					}

					// The parcel view list is only touched while the menu still shows, because
					// Destroy clears it.
					if (!bParcelIsDestroyed)
					{
						m_lst_pParcelViews[iParcelIndex].Refresh();
					}

					int iNumParcelsFilled = GetNumParcelsFilled(pShipment);
					// A different sound plays when this fill completes the last parcel.
					if (iNumParcelsFilled < pShipment.Parcels.Length)
					{
						AudioManager.Get.PlayAudio(AudioClipContexts.Get.TimedCargo_FulfilledOrder);
					}
					else
					{
						AudioManager.Get.PlayAudio(AudioClipContexts.Get.TimedCargo_FulfilledAllOrders);
					}
				}
			}

			// If not destroyed, refresh
			bShipmentHasExpired = pShipment.HasExpired() || GetShipment(strShipmentPortContext) != pShipment;
			// Checked again after the whole attempt, whether or not it filled anything, to decide
			// if the ship button can be restored.
			bParcelIsDestroyed = !Showing;

			if (!bShipmentHasExpired && !bParcelIsDestroyed)
			{
				RefreshShipShipmentButton(pShipment);
			}
		}

		/// <summary>
		/// Creates a help task for one parcel on the server, lasting until the shipment expires,
		/// and marks the parcel helpable on success.
		/// </summary>
		private IEnumerator Handle_AskForHelpAttempt(int iParcelIndex)
		{
			TimedCargoShipment pShipment = GetShipment();
			TimedCargoParcel pParcel = pShipment.Parcels[iParcelIndex];

			int iMaxHelpsPerShipment = JSONData.Get.Tuning_WB.TimedCargoPorts[m_strPortContext].MaxHelpsPerShipment;
			// Both the ship button and the help button are disabled while the request is in
			// flight.
			RefreshShipShipmentButton(pShipment, true);
			m_pParcelDetailsView.DisableHelpButton();
			GenericResponse result = new GenericResponse();
			string strHelpTaskID = TimedCargoShipmentPortManager.Get.CreateNewHelpTaskIDForParcel(m_strPortContext, iParcelIndex);
			int iSecondsRemaining = TimeManager.Get.GetTimeUntilMoment(pShipment.MomentExpires);

			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(
				SocialHelpManager.Get.CreateHelpTask(result, strHelpTaskID, 0, iSecondsRemaining)));

			if (SocialHelpManager.Get.CheckHelpTaskResponse(result))
			{
				// Marking the parcel helpable makes GetNumParcelsHelpable count it.
				pParcel.MarkAsHelpable(strHelpTaskID.ToString());
				pShipment.DecrementHelpsRemaining();
				if (Showing)
				{
					m_lst_pParcelViews[iParcelIndex].Refresh();
					if (m_pParcelDetailsView != null)
					{
						// Update remaining help button text
						m_pParcelDetailsView.RefreshHelpButtonText(
							pShipment.GetNumHelpsRemaining(), iMaxHelpsPerShipment);
					}
				}
				if (Showing)
				{
					RefreshShipShipmentButton(pShipment);
				}
			}
		}

		/// <summary>
		/// Marks the shipment shipped, spawns its rewards from the ship button, waits two seconds,
		/// logs the shipment and then tells the port to ship it.
		/// </summary>
		private IEnumerator Handle_ShipShipment()
		{
			TimedCargoShipment pShipment = GetShipment();
			// Once shipped, ShouldCloseWhenWorldClicked returns false, so a world click cannot
			// close the menu during the delay.
			pShipment.MarkAsShipped();
			RefreshShipShipmentButton(pShipment, true);

			float flSpawnX = m_pConfig.MenuConfig.Pos_Background.V2.x + m_pButton_ShipShipment.GetPositionXY().x;
			float flSpawnY = m_pConfig.MenuConfig.Pos_Background.V2.y + m_pButton_ShipShipment.GetPositionXY().y;
			foreach (var resourceCode in pShipment.Reward.GetResourceCodes())
			{
				long lQuantity = pShipment.Reward.GetResourceCount(resourceCode);
				if (lQuantity > 0)
				{
					ResourceDooberManager.Get.CreateResourceDooberAtScreenLocation(
						new Vector2(flSpawnX, flSpawnY), resourceCode,
						lQuantity, "TimedCargoPort_FillShipmentReward");
					// Reward quantities of the resource coded "sc" are also reported as a sales
					// action.
					if (resourceCode == "sc")
					{
						EventHandler.Get.Notify_ActionOccurred("CargoShipmentSales", lQuantity);
					}
				}
			}
			yield return new WaitForSeconds(2.0f);
			// The log is built from GetShipment before the port's ShipShipment call.
			SetupAndPrepareShipmentLog();
			TimedCargoShipmentPortManager.Get.GetShipmentPort(m_strPortContext).ShipShipment();
			AudioManager.Get.PlayAudio(AudioClipContexts.Get.TimedCargo_Departing);
		}

		private void SetupAndPrepareShipmentLog()
		{
			TimedCargoShipment pShipment = GetShipment();
			long lAlternateCostSpentTotal = 0;
			int iOrdersCompleted = 0;
			int iNumHelped = 0;
			// Only filled parcels count; iNumHelped counts filled parcels that also carry a help
			// task.
			foreach (TimedCargoParcel pParcel in pShipment.Parcels)
			{
				if (pParcel.Filled)
				{
					++iOrdersCompleted;
					if (pParcel.HelpTaskID != null)
					{
						++iNumHelped;
					}
					lAlternateCostSpentTotal += pParcel.AlternateCostSpent;
				}
			}

			LogEvent_TimedCargoShipmentSent(lAlternateCostSpentTotal,
				iOrdersCompleted, iNumHelped, TimeManager.Get.GetTimeUntilMoment(pShipment.MomentExpires));
		}

		// Sub-Classes and Enums

		public enum LocalSpriteDepth
		{
			UNSPECIFIED = -1,

			// Scroller
			Scroller_Min,
			Scroller_Max = 12,

			// Views
			View_Parcel_Min,
			View_Parcel_Max = 15,
			View_ParcelDetails_Min,
			View_ParcelDetails_Max = 19,

			// In Depth Order
			ButtonDecal,
			Button,
			Text,
			Text_Outline,
			Rectangle_Front,
			Rectangle_Mid,
			Rectangle_Back,
			Background,
			COUNT,
			LAST = Background
		};

		/// <summary>
		/// Who filled a parcel, passed to LogEvent_TimedCargoShipmentFilled; Unknown is only the
		/// starting value before Self, Stranger or Friend is chosen.
		/// </summary>
		protected enum UserShipmentCompletedType
		{
			Self,
			Stranger,
			Friend,
			Unknown
		}
	}
}
