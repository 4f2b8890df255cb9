/*
 * Shows a row of HUD icons, one for each event type that currently has at least one building
 * registered, and animates icons in and out one change at a time. EnableEvent and DisableEvent
 * keep a set of buildings per event type; the first add or the last removal queues a show or a
 * hide. Update takes one queued change off the queue only when no transition is running, and turns
 * it into a bloop for that icon plus slides for the others, all driven by one shared elapsed
 * timer. Icons whose type was never marked seen pulse in scale, all icons fade according to hide
 * contexts, and a click runs the virtual move-view step and then opens a menu. Initialize must run
 * before Update, and the enabled flag and the seen types round-trip through restore code.
 */
using Google.Protobuf;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.TK2D;

namespace RALREVAN.WB
{
	public class HUDEventManager : GameComponent
	{/*
		CTOR, SINGLETON
	*/		private static HUDEventManager s_instance;
		/// <summary>
		/// Each construction overwrites the shared instance, so Get returns the most recently
		/// constructed manager.
		/// </summary>
		public			HUDEventManager(								) { s_instance = this; }
		static			HUDEventManager(								) {}
		public static		HUDEventManager											Get						{ get { return s_instance; } }
		/// <summary>
		/// Clears the shared instance only while it still points here, so finalizing a replaced
		/// manager leaves the newer one reachable.
		/// </summary>
		~HUDEventManager(																					) { if (ReferenceEquals(s_instance, this)) s_instance = null; }
		public			void													Initialize				(										)
		{
			// Update's pulse and transition steps and the hide-context methods read this config
			// without a null check, so Initialize has to run before them.
			m_jConfig															= JSONData.Get.Tuning_WB.HUDEventIcons;

			// Inverts the mapping used in Update: it finds the sine value in -1..1 that gives a
			// scale of exactly 1.0 within MinScale..MaxScale.
			float																fSineAtNormalScale		= Util.Math.GetInterpolatedValue(-1.0f, 1.0f, m_jConfig.FirstAppearancePulse.MinScale, m_jConfig.FirstAppearancePulse.MaxScale, 1.0f, true);
			// Takes the phase on the falling half of the sine (PI - asin), so a new pulse starts
			// at normal size and then shrinks first. For example, MinScale 0.8 and MaxScale 1.2
			// give fSineAtNormalScale 0 and a start time of Period / 2.
			m_fTimer_FirstAppearancePulse_Default								= (Mathf.PI - Mathf.Asin(fSineAtNormalScale)) * m_jConfig.FirstAppearancePulse.Period / (2.0f * Mathf.PI);
		}
		/// <summary>
		/// pMessage is expected to be a MiscContextData. In Lean mode nothing is written and the
		/// field is left untouched.
		/// </summary>
		public			void													WriteToRestoreCode		(Google.Protobuf.IMessage pMessage, int iMode		)
		{
			if (iMode == (int)RestoreCodeMode.Lean)
				return;

			MiscContextData														pMiscContext			= pMessage as MiscContextData;

			HUDEventManager_WorldBuilderData									pData					= new HUDEventManager_WorldBuilderData();

			// Seen types are stored by their enum names from GetEventTypeString, not as numbers.
			foreach (string strEventType in m_set_strEventTypesSeen)
				pData.EventTypesSeen.Add(strEventType);

			pData.Enabled														= m_bEnabled;

			pMiscContext.HudEventManagerData									= pData.ToByteString();
		}
		public			void													ReadFromRestoreCode		(Google.Protobuf.IMessage pMessage, int iMode		)
		{
			if (iMode == (int)RestoreCodeMode.Lean)
				return;

			MiscContextData														pMiscContext			= pMessage as MiscContextData;

			HUDEventManager_WorldBuilderData									pData					= new HUDEventManager_WorldBuilderData();
			
			// Merges into the current state instead of replacing it: stored names are added to the
			// existing seen set, while Enabled is overwritten.
			pData.MergeFrom(pMiscContext.HudEventManagerData);

			for (int i = 0; i < pData.EventTypesSeen.Count; i++)
				m_set_strEventTypesSeen.Add(pData.EventTypesSeen[i]);

			m_bEnabled															= pData.Enabled;
		}
	/*
		ENABLE/DISABLE
	*/		public			void													EnableEvent				(int iEventType, BuildingObject pBuildingObject		)
		{
			HashSet<BuildingObject>												set_pBuildingObjects;
			// The first building for a type creates the set and queues the icon; later buildings
			// only join the set, and adding the same building twice changes nothing.
			if (!m_dct_iEventType_to_set_pBuildingObjects.TryGetValue(iEventType, out set_pBuildingObjects))
			{
				set_pBuildingObjects											= new HashSet<BuildingObject>();
				m_dct_iEventType_to_set_pBuildingObjects.Add(iEventType, set_pBuildingObjects);

				Queue_ShowIcon(iEventType);
			}

			set_pBuildingObjects.Add(pBuildingObject);
		}
		public			void													DisableEvent			(int iEventType, BuildingObject pBuildingObject		)
		{
			// Unknown types and unregistered buildings are ignored. The empty set is dropped so
			// that a later EnableEvent counts as a first registration again.
			HashSet<BuildingObject>												set_pBuildingObjects	= m_dct_iEventType_to_set_pBuildingObjects.TryGetValueOrReturnDefault(iEventType);

			if (set_pBuildingObjects != null)
			{
				set_pBuildingObjects.Remove(pBuildingObject);

				if (set_pBuildingObjects.Count == 0)
				{
					m_dct_iEventType_to_set_pBuildingObjects.Remove(iEventType);

					Queue_HideIcon(iEventType);
				}
			}
		}
		/// <summary>
		/// Leaves the enabled flag, the hide contexts, the current alpha and the root game object
		/// as they are.
		/// </summary>
		public			void													Shutdown				(												)
		{
			m_dct_iEventType_to_set_pBuildingObjects.Clear();
			m_lst_PendingShowsAndHides.Clear();
			m_lst_pActiveTransitionActions.Clear();

			RALREVANEngine.SafeDestroyAndClear(m_lst_pEventIcons);

			m_set_strEventTypesSeen.Clear();
		}
	/*
		UPDATE
	*/		public	override void													Update					(float fDeltaTime									)
		{
			base.																Update					(fDeltaTime);

			Temp_Debug_Commands();

			// While disabled, registrations still accumulate, but nothing is dequeued, animated or
			// faded.
			if (!m_bEnabled
				)
				return;

			// Assign actions for newly shown/hiden event icons/transitions.
			{
				// Only one queued change starts at a time, and only after every action of the
				// previous change has finished; resetting the shared timer makes all actions of
				// the new change start together. Example: two EnableEvent calls in one frame queue
				// two shows, and the second starts in the Update after the first icon's bloop and
				// slides complete.
				if (m_lst_pActiveTransitionActions.Count == 0)
				{
					m_fElapsedTime_TransitionActions							= 0.0f;

					if (m_lst_PendingShowsAndHides.Count > 0)
					{
						Tuple<int, bool>										kvp						= m_lst_PendingShowsAndHides[0];
						m_lst_PendingShowsAndHides.RemoveAt(0);

						if (kvp.Item2)
							CreateEventIconAndActionsForShow(kvp.Item1);
						else
							CreateActionsForHide(kvp.Item1);
					}
				}
			}

			// Process transitions.
			{
				int																iNumActiveActions		= m_lst_pActiveTransitionActions.Count;

				if (iNumActiveActions > 0
					)
				{
					m_fElapsedTime_TransitionActions							+= fDeltaTime;

					// Walks backward because the process methods remove their own action by index,
					// and removing at i keeps every lower index valid.
					for (int i = iNumActiveActions - 1; i >= 0; i--)
					{
						TransitionAction										pTransitionAction		= m_lst_pActiveTransitionActions[i];
						{
							TransitionAction_BloopIn							pAction_BloopIn			= pTransitionAction as TransitionAction_BloopIn;
							if (pAction_BloopIn != null)
							{
								ProcessAction_BloopIn(i, pAction_BloopIn);

								continue;
							}

							TransitionAction_BloopOut						pAction_BloopOut		= pTransitionAction as TransitionAction_BloopOut;
							if (pAction_BloopOut != null)
							{
								ProcessAction_BloopOut(i, pAction_BloopOut);

								continue;
							}
						}
						{
							TransitionAction_Slide							pAction_Slide			= pTransitionAction as TransitionAction_Slide;
							if (pAction_Slide != null)
							{
								ProcessAction_Slide(i, pAction_Slide);

								continue;
							}
						}
					}
				}
			}

			// Process first appearance pulse.
			{
				// Skips icons with no button yet and icons whose type has a running transition, so
				// the transition keeps control of their scale. Seen types snap to normal size, and
				// the rest pulse.
				m_lst_pEventIcons_Pulsing.Clear();

				foreach (EventIcon pEventIcon in m_lst_pEventIcons)
				{
					if (	pEventIcon.Button != null
						&&	!IsEventIconTransitioning(pEventIcon.EventType)
						)
					{
						if (m_set_strEventTypesSeen.Contains(GetEventTypeString(pEventIcon.EventType)))
						{
							pEventIcon.Button.SetScaleForSize(m_jConfig.Size_Background.V2);
						}
						else
						{
							m_lst_pEventIcons_Pulsing.Add(pEventIcon);
						}
					}
				}

				if (m_lst_pEventIcons_Pulsing.Count > 0)
				{
					m_fTimer_FirstAppearancePulse							+= fDeltaTime;
					// The shared timer wraps by Period, so all pulsing icons stay in phase.
					// Example: Period 1, MinScale 0.8, MaxScale 1.2: a timer of 0.25 gives sine 1
					// and scale 1.2, and 0.75 gives 0.8.
					while (m_fTimer_FirstAppearancePulse >= m_jConfig.FirstAppearancePulse.Period)
						m_fTimer_FirstAppearancePulse						-= m_jConfig.FirstAppearancePulse.Period;

					float													fMaxScale				= Mathf.Sin(m_fTimer_FirstAppearancePulse / m_jConfig.FirstAppearancePulse.Period * 2.0f * Mathf.PI);
					float													fScale					= Util.Math.GetInterpolatedValue(m_jConfig.FirstAppearancePulse.MinScale, m_jConfig.FirstAppearancePulse.MaxScale, -1.0f, 1.0f, fMaxScale, true);

					foreach (EventIcon pEventIcon in m_lst_pEventIcons_Pulsing)
						pEventIcon.Button.SetScaleForSize(fScale * m_jConfig.Size_Background.V2);
				}
				else
				{
					// Resets to the phase where the scale is 1.0, so the next pulse starts at
					// normal size with no jump.
					m_fTimer_FirstAppearancePulse							= m_fTimer_FirstAppearancePulse_Default;
				}
			}

			if (m_jConfig != null)
			{
				// Process transparency from currently active hide contexts.
				{
					// Alpha moves linearly by deltaTime divided by the stored time, toward 0 while
					// any active context hides and toward 1 otherwise. Example: HideTime 0.25 with
					// 0.05 s frames reaches 0 in five frames. Each stored time is cleared once its
					// end value is reached.
					if (ShouldHide())
					{
						if (m_fCurrentAlpha != 0.0f)
						{
							Util.Math.DecrementThisByTo							(ref m_fCurrentAlpha, fDeltaTime / m_fHideTimeToUseFromRecentlyDisabledHideContext.Value, 0.0f);

							if (m_fCurrentAlpha == 0.0f)
								m_fHideTimeToUseFromRecentlyDisabledHideContext	= null;
						}
					}
					else
					{
						if (m_fCurrentAlpha != 1.0f)
						{
							Util.Math.IncrementThisByTo						(ref m_fCurrentAlpha, fDeltaTime / m_fShowTimeToUseFromRecentlyDisabledHideContext.Value, 1.0f);

							if (m_fCurrentAlpha == 1.0f)
								m_fShowTimeToUseFromRecentlyDisabledHideContext	= null;
						}
					}

					// Applies the shared alpha to every icon each frame, including icons that are
					// mid-transition.
					foreach (EventIcon pEventIcon in m_lst_pEventIcons)
					{
						RefreshAlpha(pEventIcon);
					}
				}
			}
		}
	/*
		HIDE CONTEXTS
	*/		public			void													EnableHideContext		(string strHideContext)
		{
			// Only a context that is not already active counts. Among hiding contexts enabled
			// before the fade ends, the shortest HideTime wins (0.5 then 0.2 gives 0.2). Contexts
			// whose ShouldHide is false are tracked but never set a time. The indexer throws for
			// names missing from HideContexts.
			if (m_set_strActiveHideContexts.Add(strHideContext)
				)
			{
				if (m_jConfig.HideContexts[strHideContext].ShouldHide.Bool)
				{
					if (m_fHideTimeToUseFromRecentlyDisabledHideContext != null)
						m_fHideTimeToUseFromRecentlyDisabledHideContext			= Mathf.Min(m_fHideTimeToUseFromRecentlyDisabledHideContext.Value, m_jConfig.HideContexts[strHideContext].HideTime);
					else
						m_fHideTimeToUseFromRecentlyDisabledHideContext			= m_jConfig.HideContexts[strHideContext].HideTime;
				}
			}
		}
		public			void													DisableHideContext		(string strHideContext)
		{
			// Mirrors EnableHideContext, but the longest ShowTime wins (0.3 and 0.6 give 0.6).
			// Alpha rises only once no remaining active context hides.
			if (m_set_strActiveHideContexts.Remove(strHideContext)
				)
			{
				if (m_jConfig.HideContexts[strHideContext].ShouldHide.Bool)
				{
					if (m_fShowTimeToUseFromRecentlyDisabledHideContext != null)
						m_fShowTimeToUseFromRecentlyDisabledHideContext			= Mathf.Max(m_fShowTimeToUseFromRecentlyDisabledHideContext.Value, m_jConfig.HideContexts[strHideContext].ShowTime);
					else
						m_fShowTimeToUseFromRecentlyDisabledHideContext			= m_jConfig.HideContexts[strHideContext].ShowTime;
				}
			}
		}
	/*
		IS SHOWING / SEEN
	*/		public			void													FlagEventTypeAsSeenIfShowing	(int iEventType						)
		{
			// Marks the type seen, which stops its pulse, only while enabled and while the type
			// has buildings; a save is requested only when the name is new to the set.
			if (	m_bEnabled
				&&	m_dct_iEventType_to_set_pBuildingObjects.ContainsKey(iEventType)
				&&	m_set_strEventTypesSeen.Add(GetEventTypeString(iEventType))
				)
			{
				RequestSave();
			}
		}
	/*
		LEVEL REWARDS
	*/		public			void													EnableFeature			()
		{
			// Repeat calls do nothing and request no save.
			if (!m_bEnabled
				)
			{
				m_bEnabled															= true;

				RequestSave();
			}
		}
	/*
		DEBUG
	*/		public			void													DebugToggle				()
		{
			// Creates the root lazily, as ProcessAction_BloopIn does, so the toggle works even
			// before any icon exists.
			m_pGameObject_Root													= m_pGameObject_Root ?? MTLTK2D.Get.CreateEmptyGameObject("Root");
			m_pGameObject_Root.ToggleShow();
		}
	/*
		CLASSES
	*/		public class JSON_Config : Util.JSON_Base
		{
			public JSON_Transitions												Transitions;
			public Dictionary<string, JSON_Assets>								Assets;
			/// <summary>
			/// GetPositionFromIconIndex centres the row on Pos_Center, with Spacing between
			/// neighbouring icons.
			/// </summary>
			public ScreenVector2												Pos_Center;
			public ScreenVector2												Spacing;
			public ScreenVector2												Size_Icon;
			/// <summary>
			/// The size at scale 1.0; bloop, pulse and resting sizes all multiply it.
			/// </summary>
			public ScreenVector2												Size_Background;
			public JSON_FirstAppearancePulse									FirstAppearancePulse;
			public Dictionary<string, JSON_HideContextConfig>					HideContexts;

			public class JSON_Transitions : Util.JSON_Base
			{
				public JSON_Bloop											BloopIn;
				public	JSON_Bloop											BloopOut;
				public JSON_Slide											SlideToRemove;
				public JSON_Slide											SlideToAdd;

				public class JSON_Bloop : Util.JSON_Base
				{
					public float											Delay;
					public float											Duration;
					/// <summary>
					/// When ParabolaX is above zero, the size follows Util.Math.PositionOnParabola
					/// with these values; otherwise the size is linear in progress.
					/// </summary>
					public float											ParabolaX;
					public float											ParabolaY;
				}
				public class JSON_Slide : Util.JSON_Base
				{
					/// <summary>
					/// Delay counts from the start of the shared transition timer; Duration runs
					/// from Delay to completion.
					/// </summary>
					public float											Delay;
					public float											Duration;
					public Util.Math.SinusoidShape							SinusoidShape;
					public float											Exponent;
				}
			}
			public class JSON_Assets : Util.JSON_Base
			{
				public	string												Asset_Icon;
				public	string												Asset_Background;
			}
			public class JSON_FirstAppearancePulse : Util.JSON_Base
			{
				public float												Period;
				public float												MaxScale;
				public float												MinScale;
			}
			public class JSON_HideContextConfig : Util.JSON_Base
			{
				public ScreenBool											ShouldHide;
				public float												ShowTime;
				public float												HideTime;
			}
		}
		/// <summary>
		/// Values double as default icon priorities, and their names key Assets and the seen set.
		/// </summary>
		public enum																EventType
		{
			AchievementUnlocked,
			UnreadMail,
			LandmarkRestorable,

			COUNT,
		}
		public class															TransitionAction
		{
			/// <summary>
			/// Index into m_lst_pEventIcons; during a removal it refers to the list before the
			/// departing icon is taken out.
			/// </summary>
			public		int													IconIndex;
		}
		public class															TransitionAction_Slide : TransitionAction
		{
			/// <summary>
			/// SlideDown true moves the icon by plus half a Spacing, false by minus half. ToAdd
			/// says whether the row grows or shrinks and picks the slide config.
			/// </summary>
			public			bool												SlideDown;
			public			bool												ToAdd;
		}
		public class															TransitionAction_BloopIn : TransitionAction
		{
		}
		public class															TransitionAction_BloopOut : TransitionAction
		{
		}
		public class															EventIcon : IDestroyable
		{
		// Members
			public			int													EventType;
			/// <summary>
			/// The row is sorted by ascending Priority.
			/// </summary>
			public			int													Priority;
			/// <summary>
			/// Null until the bloop-in passes its delay; ButtonInfo holds this icon's current list
			/// index.
			/// </summary>
			public			Button												Button;
			public			tk2dSprite											Decal;
		// Methods
			public			void												Destroy				()
			{
				// The decal is parented to the button's transform and is destroyed first.
				MTLTK2D.SafeDestroy												(ref this.Decal);
				MTLTK2D.SafeDestroy												(ref this.Button);
			}
		}
	/*
		INTERNAL METHODS - EVENT CALLBACKS
	*/
		protected		virtual	int												GetPriorityFromEventType					(int iEventType										)
		{
			// The enum value itself, so by default icons follow enum declaration order.
			return																iEventType;
		}
		private					void											OnDown_EventIcon						(tk2dUIItem pItem									)
		{
			// ButtonInfo stays equal to the list index because inserts and removals renumber the
			// later buttons.
			int																	iIconIndex				= (int)pItem.GetComponent<RALREVAN.TK2D.Button>().ButtonInfo;
			int																	iEventType				= m_lst_pEventIcons[iIconIndex].EventType;

			// Marking happens on press, before the click coroutine starts.
			FlagEventTypeAsSeenIfShowing										(iEventType);
		}
		private					void											OnClick_EventIcon						(tk2dUIItem pItem									)
		{
			// Runs as a coroutine so that moving the view can span frames before the menu opens.
			RALREVANEngine.Get.StartCoroutine(TrackCoroutine(HandleClick_EventIcon((int)pItem.GetComponent<RALREVAN.TK2D.Button>().ButtonInfo), string.Empty));
		}
		private					IEnumerator										HandleClick_EventIcon					(int iIconIndex										)
		{
			int																	iEventType				= m_lst_pEventIcons[iIconIndex].EventType;
			// May be null; the base MoveViewToBuilding ignores it, and the mail and achievement
			// cases do not use it.
			BuildingObject														pBuilding				= GetHighestPriorityBuildingObjectForEventType(iEventType);

			// Waits for the view move to finish before the follow-up action.
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(MoveViewToBuilding(pBuilding, 0.0f), string.Empty));
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(HandleActionAfterMovingViewToBuilding(pBuilding, iEventType), string.Empty));
		}
		protected		virtual	BuildingObject									GetHighestPriorityBuildingObjectForEventType
																												(int iEventType										)
		{
			// Null when the type has no buildings. A single building is returned directly. With
			// several, only LandmarkRestorable chooses: the lowest LevelUnlocked wins and, because
			// of the strict <, the first in set enumeration wins ties. Example: levels 12, 5, 5
			// give whichever level-5 building the set yields first. Other types with several
			// buildings get null.
			HashSet<BuildingObject>												set_pBuildingObjects		= m_dct_iEventType_to_set_pBuildingObjects.TryGetValueOrReturnDefault(iEventType);

			if (set_pBuildingObjects == null)
				return null;

			if (set_pBuildingObjects.Count == 1)
			{
				foreach (BuildingObject pBuildingObject in set_pBuildingObjects)
					return pBuildingObject;
			}
			else
			{
				switch (iEventType)
				{
					case (int)HUDEventManager.EventType.LandmarkRestorable:
					{
						int													iEventPriority			= int.MaxValue;
						BuildingObject										pFoundBuildingObject	= null;

						foreach (BuildingObject pBuildingObject in set_pBuildingObjects)
						{
							LandmarkSpec												pLandmarkSpec			= LandmarkSpecManager.Get.GetLandmarkSpec(pBuildingObject.Spec.LandmarkStructure);

							if (pLandmarkSpec.LevelUnlocked < iEventPriority
								)
							{
								iEventPriority											= pLandmarkSpec.LevelUnlocked;
								pFoundBuildingObject									= pBuildingObject;
							}
						}

						return pFoundBuildingObject;
					}
				}
			}

			return null;
		}
		protected		virtual	string											GetEventTypeString							(int iEventType										)
		{
			// These names key both Assets and the persisted seen set, so renaming an enum member
			// affects both.
			return																((HUDEventManager.EventType)iEventType).ToString();
		}
		protected		virtual	IEnumerator										MoveViewToBuilding							(BuildingObject pBuilding, float fZoomLevel			)
		{
			// Yields immediately, so a click goes straight to the follow-up action.
			yield break;
		}
		protected		virtual	IEnumerator										HandleActionAfterMovingViewToBuilding
																												(BuildingObject pBuilding, int iEventType			)
		{
			// Values that match no case open nothing.
			switch ((EventType)iEventType)
			{
				case (EventType.AchievementUnlocked):
				{
					Menu_Achievements.Get.Create();
					break;
				}
				case (EventType.UnreadMail):
				{
					Menu_Inbox.Get.Create();
					break;
				}
				case (EventType.LandmarkRestorable):
				{
					Menu_FeatureTease.Get.CreateUnlockable(pBuilding);
					break;
				}
			}

			yield break;
		}
	/*
		INTERNAL METHODS - EVENT ICONS
	*/		private					JSON_Config.JSON_Assets							GetAssetConfig						(int iEventType												)
		{
			// The indexer throws when Assets has no entry for the type's name.
			return																m_jConfig.Assets[GetEventTypeString(iEventType)];
		}
		private					void											Queue_ShowIcon							(int iEventType										)
		{
			// A waiting entry for the same type, such as a pending hide, is cancelled instead of
			// queuing a show, so the two undo each other without animating; the newest such entry
			// is removed.
			int																	iNumPendingShowsAndHides			= m_lst_PendingShowsAndHides.Count;
			for (int i = iNumPendingShowsAndHides - 1; i >= 0; i--)
			{
				if (m_lst_PendingShowsAndHides[i].Item1 == iEventType)
				{
					m_lst_PendingShowsAndHides.RemoveAt(i);
					return;
				}
			}

			m_lst_PendingShowsAndHides.Add(new Tuple<int, bool>(iEventType, true));
		}
		private					void											Queue_HideIcon							(int iEventType										)
		{
			// Disabling a type whose show is still waiting removes that show, so its icon is never
			// created.
			int																	iNumPendingShowsAndHides			= m_lst_PendingShowsAndHides.Count;
			for (int i = iNumPendingShowsAndHides - 1; i >= 0; i--)
			{
				if (m_lst_PendingShowsAndHides[i].Item1 == iEventType)
				{
					m_lst_PendingShowsAndHides.RemoveAt(i);
					return;
				}
			}

			m_lst_PendingShowsAndHides.Add(new Tuple<int, bool>(iEventType, false));
		}
		private					void											CreateEventIconAndActionsForShow		(int iEventType										)
		{
			// Inserts after the last icon whose priority is less than or equal to the new one.
			// Example: priorities [0, 2] and new 1 leave the loop at 0, so insertion is at 1,
			// giving [0, 1, 2]; an empty list gives 0.
			int																	iEventPriority						= GetPriorityFromEventType(iEventType);
			int																	iInsertionIndex						= -1;
			int																	iNumEventIcons						= m_lst_pEventIcons.Count;
			for (int i = 0; i < iNumEventIcons; i++)
			{
				if (iEventPriority >= m_lst_pEventIcons[i].Priority)
					iInsertionIndex													= i;
				else
					break;
			}
			iInsertionIndex														+= 1;

			EventIcon															pEventIcon							= new EventIcon();
			pEventIcon.EventType												= iEventType;
			pEventIcon.Priority													= iEventPriority;

			m_lst_pEventIcons.Insert(iInsertionIndex, pEventIcon);

			// Earlier changes finished their bloop-ins before this one was dequeued, so each later
			// icon already has a button to renumber; the new icon gets its index when its button
			// is created.
			for (int i = iInsertionIndex + 1; i < m_lst_pEventIcons.Count; i++)
				m_lst_pEventIcons[i].Button.ButtonInfo								= i;

			{
				// Icons before the new one shift by minus half a Spacing and those after by plus
				// half, keeping the row centred. Example: icons at -0.5 and +0.5 with the new one
				// at index 1 end at -1, 0 and +1.
				TransitionAction_BloopIn										pAction					= new TransitionAction_BloopIn();
				pAction.IconIndex													= iInsertionIndex;

				m_lst_pActiveTransitionActions.Add(pAction);
			}

			for (int i = 0; i < iInsertionIndex; i++)
			{
				TransitionAction_Slide											pAction					= new TransitionAction_Slide();
				pAction.IconIndex													= i;
				pAction.SlideDown													= false;
				pAction.ToAdd														= true;

				m_lst_pActiveTransitionActions.Add(pAction);
			}

			// iNumEventIcons + 1 is the count after the insert.
			for (int i = iInsertionIndex + 1; i < (iNumEventIcons + 1); i++)
			{
				TransitionAction_Slide											pAction					= new TransitionAction_Slide();
				pAction.IconIndex													= i;
				pAction.SlideDown													= true;
				pAction.ToAdd														= true;

				m_lst_pActiveTransitionActions.Add(pAction);
			}
		}
		private					void											CreateActionsForHide					(int iEventType										)
		{
			// The loop stops at the first icon whose priority is not less than the event's, and
			// the +1 below makes that the target index; with the default mapping this is the icon
			// of iEventType.
			int																	iEventPriority						= GetPriorityFromEventType(iEventType);
			int																	iEventIconIndex						= -1;
			int																	iNumEventIcons						= m_lst_pEventIcons.Count;

			for (int i = 0; i < iNumEventIcons; i++)
			{
				if (iEventPriority > m_lst_pEventIcons[i].Priority)
					iEventIconIndex													= i;
				else
					break;
			}

			{
				// The departing icon stays in the list while its bloop-out and the slides run, so
				// the indices set here stay valid.
				TransitionAction_BloopOut										pAction					= new TransitionAction_BloopOut();
				pAction.IconIndex													= iEventIconIndex + 1;

				m_lst_pActiveTransitionActions.Add(pAction);
			}

			// Example: icons at -1, 0 and +1 Spacing; removing index 1 moves the others to -0.5
			// and +0.5.
			for (int i = iEventIconIndex + 2; i < iNumEventIcons; i++)
			{
				TransitionAction_Slide											pAction					= new TransitionAction_Slide();
				pAction.IconIndex													= i;
				pAction.SlideDown													= false;
				pAction.ToAdd														= false;

				m_lst_pActiveTransitionActions.Add(pAction);
			}

			for (int i = 0; i <= iEventIconIndex; i++)
			{
				TransitionAction_Slide											pAction					= new TransitionAction_Slide();
				pAction.IconIndex													= i;
				pAction.SlideDown													= true;
				pAction.ToAdd														= false;

				m_lst_pActiveTransitionActions.Add(pAction);
			}
		}
	/*
		INTERNAL METHODS - EVENT ICONS - TRANSITIONS
	*/		private					void											ProcessAction_BloopIn					(int iActionIndex, TransitionAction_BloopIn pAction_BloopIn	)
		{
			// Nothing happens until the shared timer passes Delay, and the button is created on
			// the first frame after that.
			if (m_fElapsedTime_TransitionActions > m_jConfig.Transitions.BloopIn.Delay
				)
			{
				EventIcon														pEventIcon				= m_lst_pEventIcons[pAction_BloopIn.IconIndex];

				if (pEventIcon.Button == null
					)
				{
					JSON_Config.JSON_Assets										jAssetConfig			= GetAssetConfig(pEventIcon.EventType);

					m_pGameObject_Root												= m_pGameObject_Root ?? MTLTK2D.Get.CreateEmptyGameObject("Root");
					pEventIcon.Button												= TK2DFactory.Get.CreateButton(null, jAssetConfig.Asset_Background, jAssetConfig.Asset_Background, null, null, SpriteDepths.Get.HUD_EventIcons, OnDown_EventIcon, null, null, null, OnClick_EventIcon, m_pGameObject_Root.transform);
					{
						// Placed directly at its final slot for the new count, so only its
						// neighbours slide.
						pEventIcon.Button.SetPositionXY(GetPositionFromIconIndex(pAction_BloopIn.IconIndex, m_lst_pEventIcons.Count));
						pEventIcon.Button.ButtonInfo								= pAction_BloopIn.IconIndex;
						pEventIcon.Button.SetScaleForSize							(m_jConfig.Size_Background.V2);
						pEventIcon.Decal											= TK2DFactory.Get.CreateSprite(null, jAssetConfig.Asset_Icon, -0.5f, pEventIcon.Button.transform);
						pEventIcon.Button.RegisterAnimation							("Default", pEventIcon.Decal.transform, false);

						// Matches the new button to the current fade alpha and collider state.
						this.RefreshAlpha											(pEventIcon);
					}
				}

				// Example: Delay 0.1, Duration 0.4, elapsed 0.3 gives 0.5. At 1 the action is
				// removed, which also releases the icon to the pulse step.
				float															fScale					= Mathf.Clamp01((m_fElapsedTime_TransitionActions - m_jConfig.Transitions.BloopIn.Delay) / m_jConfig.Transitions.BloopIn.Duration);
				float															fSize					= m_jConfig.Transitions.BloopIn.ParabolaX > 0.0f ? Util.Math.PositionOnParabola(fScale, m_jConfig.Transitions.BloopIn.ParabolaX, m_jConfig.Transitions.BloopIn.ParabolaY) : fScale;
				pEventIcon.Button.SetScaleForSize									(fSize * m_jConfig.Size_Background.V2);

				if (fScale == 1.0f)
					m_lst_pActiveTransitionActions.RemoveAt(iActionIndex);
			}
		}
		private					Vector2											GetPositionFromIconIndex				(int iIconIndex, int iNumIcons							)
		{
			// Offsets run from -(n-1)/2 to +(n-1)/2 Spacings; three icons sit at -1, 0 and +1.
			return																m_jConfig.Pos_Center.V2 + (m_jConfig.Spacing.V2 * (-0.5f * (iNumIcons - 1) + iIconIndex));
		}
		private					void											ProcessAction_BloopOut					(int iActionIndex, TransitionAction_BloopOut pAction_BloopOut	)
		{
			if (m_fElapsedTime_TransitionActions > m_jConfig.Transitions.BloopOut.Delay
				)
			{
				EventIcon														pEventIcon				= m_lst_pEventIcons[pAction_BloopOut.IconIndex];

				float															fScale					= Mathf.Clamp01((m_fElapsedTime_TransitionActions - m_jConfig.Transitions.BloopOut.Delay) / m_jConfig.Transitions.BloopOut.Duration);
				// Uses 1 - progress, so it reaches zero size at full progress.
				float															fSize					= m_jConfig.Transitions.BloopOut.ParabolaX > 0.0f ? Util.Math.PositionOnParabola(1.0f - fScale, m_jConfig.Transitions.BloopOut.ParabolaX, m_jConfig.Transitions.BloopOut.ParabolaY) : (1.0f - fScale);
				pEventIcon.Button.SetScaleForSize									(fSize * m_jConfig.Size_Background.V2);

				// Removal waits until this is the last action, so slides that still index into
				// m_lst_pEventIcons are not shifted.
				if (		fScale == 1.0f
						&&	m_lst_pActiveTransitionActions.Count == 1
					)
				{
					MTLTK2D.SafeDestroy												(ref m_lst_pEventIcons[pAction_BloopOut.IconIndex].Button);
					// Later buttons are renumbered so that ButtonInfo again matches the list
					// index.
					m_lst_pEventIcons.RemoveAt										(pAction_BloopOut.IconIndex);

					for (int j = pAction_BloopOut.IconIndex; j < m_lst_pEventIcons.Count; j++)
					{
						m_lst_pEventIcons[j].Button.ButtonInfo							= j;
					}

					m_lst_pActiveTransitionActions.RemoveAt							(iActionIndex);
				}

			}
		}
		private					void											ProcessAction_Slide							(int iActionIndex, TransitionAction_Slide pAction_Slide						)
		{
			// Icons after an inserted icon came from IconIndex - 1, and icons after a removed icon
			// go to IconIndex - 1; all others keep their index and move only because the count
			// changes.
			int																	iSrcPosIconIndex, iDstPosIconIndex;

			if (pAction_Slide.SlideDown)
			{
				if (pAction_Slide.ToAdd)
				{
					iSrcPosIconIndex												= pAction_Slide.IconIndex - 1;
					iDstPosIconIndex												= pAction_Slide.IconIndex;
				}
				else
				{
					iSrcPosIconIndex												= pAction_Slide.IconIndex;
					iDstPosIconIndex												= pAction_Slide.IconIndex;
				}
			}
			else
			{
				if (pAction_Slide.ToAdd)
				{
					iSrcPosIconIndex												= pAction_Slide.IconIndex;
					iDstPosIconIndex												= pAction_Slide.IconIndex;
				}
				else
				{
					iSrcPosIconIndex												= pAction_Slide.IconIndex;
					iDstPosIconIndex												= pAction_Slide.IconIndex - 1;
				}
			}

			int																	iSrcNumIcons;
			int																	iDstNumIcons;
			JSON_Config.JSON_Transitions.JSON_Slide								jSlideConfig;

			// When adding, the new icon is already listed, so the old layout had Count - 1 icons;
			// when removing, the departing icon is still listed, so the new layout has Count - 1.
			if (pAction_Slide.ToAdd)
			{
				jSlideConfig													= m_jConfig.Transitions.SlideToAdd;
				iSrcNumIcons													= m_lst_pEventIcons.Count - 1;
				iDstNumIcons													= m_lst_pEventIcons.Count;
			}
			else
			{
				jSlideConfig													= m_jConfig.Transitions.SlideToRemove;
				iSrcNumIcons													= m_lst_pEventIcons.Count;
				iDstNumIcons													= m_lst_pEventIcons.Count - 1;
			}

			if (m_fElapsedTime_TransitionActions > jSlideConfig.Delay
				)
			{
				EventIcon														pEventIcon				= m_lst_pEventIcons[pAction_Slide.IconIndex];
				
				float															fLinearPosition			= Mathf.Clamp01((m_fElapsedTime_TransitionActions - jSlideConfig.Delay) / jSlideConfig.Duration);
				// Linear progress is shaped by MapToSinusoid before interpolating between the two
				// slot positions.
				float															fPosition				= Util.Math.MapToSinusoid(fLinearPosition, jSlideConfig.Exponent, jSlideConfig.SinusoidShape);
				pEventIcon.Button.SetPositionXY										(Util.Math.GetInterpolatedVectorPosition(GetPositionFromIconIndex(iSrcPosIconIndex, iSrcNumIcons), GetPositionFromIconIndex(iDstPosIconIndex, iDstNumIcons), fPosition));

				if (fLinearPosition == 1.0f)
					m_lst_pActiveTransitionActions.RemoveAt(iActionIndex);
			}
		}
		private					bool											IsEventIconTransitioning					(int iEventType										)
		{
			// True while any running action targets an icon of this type.
			foreach (TransitionAction pTransitionAction in m_lst_pActiveTransitionActions)
			{
				if (m_lst_pEventIcons[pTransitionAction.IconIndex].EventType == iEventType)
					return true;
			}

			return false;
		}
	/*
		HIDING
	*/		private					void											RefreshAlpha										(HUDEventManager.EventIcon													pEventIcon			)
		{
			// The decal is created together with the button. The collider is enabled only at full
			// opacity, so fading or hidden icons can't be tapped.
			if (pEventIcon.Button != null
				)
			{
				pEventIcon.Button.SetAlpha										(m_fCurrentAlpha);
				pEventIcon.Decal.SetAlpha											(m_fCurrentAlpha);
				pEventIcon.Button.SetColliderEnable								(m_fCurrentAlpha == 1.0f);
			}
		}
		private					bool											ShouldHide											()
		{
			// Active contexts configured with ShouldHide false have no effect.
			foreach (string str in m_set_strActiveHideContexts)
			{
				if (m_jConfig.HideContexts[str].ShouldHide.Bool)
					return true;
			}

			return false;
		}
	/*
		SAVING
	*/		private					void											RequestSave											(													)
		{
			// Called when the seen set or the enabled flag changes.
			GameSaver.Get.RequestSave													(SaveGameContexts_WB.Get.Misc);
		}
	/*
		INTERNAL DEBUG METHODS
	*/		private					void											Temp_Debug_Commands									()
		{
		}
	/*
		MEMBERS
	*/
						bool														m_bEnabled																= false;
						/// <summary>
						/// Set by Initialize.
						/// </summary>
						JSON_Config													m_jConfig																= null;
						/// <summary>
						/// Event types, by enum name, whose icons no longer pulse.
						/// </summary>
						HashSet<string>												m_set_strEventTypesSeen													= new HashSet<string>();
						/// <summary>
						/// A key exists only while its set is non-empty; that is what decides
						/// whether a type's icon should be in the row.
						/// </summary>
						Dictionary<int, HashSet<BuildingObject>>					m_dct_iEventType_to_set_pBuildingObjects								= new Dictionary<int, HashSet<BuildingObject>>();
						List<Tuple<int, bool>>										m_lst_PendingShowsAndHides												= new List<Tuple<int, bool>>(); // Item1 - Event type, Item2 - Is to show
						/// <summary>
						/// Actions of the change now animating; the next queued change starts only
						/// once this is empty.
						/// </summary>
						List<TransitionAction>										m_lst_pActiveTransitionActions											= new List<TransitionAction>();
						/// <summary>
						/// Icons in row order, sorted by Priority, with each button's ButtonInfo
						/// equal to its index here.
						/// </summary>
						List<EventIcon>												m_lst_pEventIcons														= new List<EventIcon>();
						/// <summary>
						/// Scratch list rebuilt every Update.
						/// </summary>
						List<EventIcon>												m_lst_pEventIcons_Pulsing												= new List<EventIcon>();
						/// <summary>
						/// Time since the current change started; shared by the Delay and Duration
						/// of all its actions.
						/// </summary>
						float														m_fElapsedTime_TransitionActions										= 0.0f;
						float														m_fTimer_FirstAppearancePulse											= 0.0f;
						/// <summary>
						/// Phase at which the pulse scale equals 1.0.
						/// </summary>
						float														m_fTimer_FirstAppearancePulse_Default									= 0.0f;
						/// <summary>
						/// Lazily created parent of all icon buttons.
						/// </summary>
						UnityEngine.GameObject										m_pGameObject_Root																		= null;
						HashSet<string>												m_set_strActiveHideContexts												= new HashSet<string>();
						/// <summary>
						/// Shared fade level in 0..1.
						/// </summary>
						float														m_fCurrentAlpha																			= 1.0f;
						/// <summary>
						/// Null until a hiding context is disabled; cleared again once alpha
						/// reaches 1.
						/// </summary>
						float?														m_fShowTimeToUseFromRecentlyDisabledHideContext											= null;
						float?														m_fHideTimeToUseFromRecentlyDisabledHideContext											= null;
	}
}
