/*
 * Routes touch input and world notifications to a set of registered tools. Tools are held in two
 * maps: an active set keyed by type, and a full set ordered by priority. Each touch handler turns
 * the screen point into a grid position and offers the touch to every active tool first, recording
 * whether any handled it. It then offers the touch to inactive tools in ascending priority until
 * one returns true. Once an active tool has handled the touch, an inactive tool is skipped unless
 * it opts in through AllowInactiveFunctionsWithActiveTools. Tools must be added through
 * RegisterTool before GetTool or ActivateTool can find them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB
{
	public class ToolManager : GameComponent
	{
		/// <summary>
		/// Holds the latest constructed manager; the finalizer clears it only while it still points
		/// to that same instance, so a newer manager is not unset.
		/// </summary>
		private static ToolManager							s_instance;

		private bool										m_bFirstAction												= true;
		
		private bool										m_bIteratingActiveTools;
		/// <summary>
		/// Tools that are currently active, keyed by their runtime type. A type can appear at most
		/// once here, because Dictionary.Add throws on a repeated key.
		/// </summary>
		private Dictionary<System.Type, Tool>				m_dct_ToolType_to_pActiveTool												= new Dictionary<System.Type, Tool>();
		/// <summary>
		/// Every registered tool, keyed by its runtime type; GetTool and ActivateTool search this
		/// map.
		/// </summary>
		private Dictionary<System.Type, Tool>				m_dct_ToolType_to_pTool														= new Dictionary<System.Type, Tool>();
		/// <summary>
		/// The same registered tools ordered by ascending priority key. Inactive-tool dispatch,
		/// Update and coroutine stopping all walk it in that order, and no two tools can share a
		/// priority.
		/// </summary>
		private SortedDictionary<int, Tool>					m_dct_iPriority_to_pTool													= new SortedDictionary<int, Tool>();

		public static ToolManager			Get												{ get { return s_instance; } }

		public ToolManager()																							{ s_instance = this; }
		~ToolManager()																									{ if (ReferenceEquals(s_instance, this)) s_instance = null; }

		// Variables - Accessors //
		public bool									FirstAction									{ get { return m_bFirstAction; } set { m_bFirstAction = value; } }

		// Functions - Initialization //
		public virtual void							Initialize()
		{
			if(m_bIteratingActiveTools)		{}
		}
		/// <summary>
		/// Returns the registered tool whose type is T or derives from T, or null when none match.
		/// </summary>
		public T									GetTool<T>() where T : Tool														{ return GetTool_Base<T>() as T; }
		
		// Functions - Interface //
		public virtual void							ActivateTool<T>() where T : Tool
		{
			// Activating a tool that is already active throws from Dictionary.Add, because its
			// type is already a key of the active map; deactivate it first.
			Tool pTool = GetTool_Base<T>();
			
			pTool.Activate();
			m_dct_ToolType_to_pActiveTool.Add(pTool.GetType(), pTool);
		}
		public void									DeactivateActiveTool<T>() where T : Tool										{ DeactivateTool_Base<T>(); }
		/// <summary>
		/// Calls Deactivate on every active tool, then empties the map in one step rather than
		/// removing entries while enumerating them.
		/// </summary>
		public void									DeactivateActiveTools()
		{
			foreach(KeyValuePair<System.Type, Tool> k_v in m_dct_ToolType_to_pActiveTool)			{ k_v.Value.Deactivate(); }
			m_dct_ToolType_to_pActiveTool.Clear();
		}
		public void									DeactivateAllToolsExcept<T>() where T : Tool									{ DeactivateAllToolsExcept_Base<T>(); }
		public bool									IsToolActive<T>() where T : Tool												{ return IsToolActive_Base<T>(); }
		public bool									AnyToolsActive()																{ return m_dct_ToolType_to_pActiveTool.Count != 0; }

		public void									Handle_TouchDownAtGridLocation(Vector2 vTouchLocation)
		{
			Vector2 vGridPosition = WorldView.Get.GetPreciseGridLocationFromScreenPosition(vTouchLocation);

			bool bHandled = false;

			m_bIteratingActiveTools = true;
			foreach(KeyValuePair<System.Type, Tool> k_v in m_dct_ToolType_to_pActiveTool)
			{
				// Every active tool gets the touch even after another active tool handled it;
				// bHandled only records that at least one did.
				if(k_v.Value.Handle_TouchDownAtGridLocation_WhenActive(vTouchLocation, vGridPosition))	{ bHandled = true; }
			}
			m_bIteratingActiveTools = false;

			// Inactive tools are tried from the lowest priority key upward. The first one that
			// returns true ends the dispatch, so later tools never see the touch.
			foreach(KeyValuePair<int, Tool> k_v in m_dct_iPriority_to_pTool)
			{
				if(k_v.Value.Active)																		{ continue; }
				if(bHandled && !k_v.Value.AllowInactiveFunctionsWithActiveTools())							{ continue; }

				if(k_v.Value.Handle_TouchDownAtGridLocation_WhenInactive(vTouchLocation, vGridPosition))			{ return; }
			}
		}
		public void									Handle_TouchMoveAtGridLocation(	Vector2 vTouchLocation,
																					out bool bAllowUserControlledWorldViewMovement,
																					out bool bAllowWorldViewAutoScroll)
		{
			// These are the values returned when nothing changes them, including the early return
			// outside the home world: the player may drag the view, and auto-scroll stays off.
			bAllowUserControlledWorldViewMovement = true;
			bAllowWorldViewAutoScroll = false;
			
			if(!GameLogic.Get.IsInHomeWorld())		{ return;}

			Vector2 vGridPosition = WorldView.Get.GetPreciseGridLocationFromScreenPosition(vTouchLocation);
			bool bHandled = false;
			
			m_bIteratingActiveTools = true;
			foreach(KeyValuePair<System.Type, Tool> k_v in m_dct_ToolType_to_pActiveTool)
			{
				// Each active tool writes both out flags, so when several tools are active, the
				// last one enumerated decides the values.
				if(k_v.Value.Handle_TouchMoveAtGridLocation_WhenActive(vTouchLocation,
																		vGridPosition,
																		out bAllowUserControlledWorldViewMovement,
																		out bAllowWorldViewAutoScroll))				{ bHandled = true; }
			}
			m_bIteratingActiveTools = false;

			foreach(KeyValuePair<int, Tool> k_v in m_dct_iPriority_to_pTool)
			{
				if(k_v.Value.Active)												{ continue; }
				if(bHandled && !k_v.Value.AllowInactiveFunctionsWithActiveTools())	{ continue; }
				
				// Saves the flags before the inactive tool overwrites them through its out
				// parameters.
				bool bTempUserControlledWorldView = bAllowUserControlledWorldViewMovement;
				bool bTempWorldViewAutoScroll = bAllowWorldViewAutoScroll;

				if(k_v.Value.Handle_TouchMoveAtGridLocation_WhenInactive(vTouchLocation, vGridPosition, out bAllowUserControlledWorldViewMovement, out bAllowWorldViewAutoScroll))
				{
					// When an active tool already handled the move, a handling inactive tool
					// cannot change the flags. Example: an active tool sets movement to false,
					// then an opted-in inactive tool returns true with movement true; the saved
					// false is restored and returned.
					if(bHandled)
					{
						bAllowUserControlledWorldViewMovement = bTempUserControlledWorldView;
						bAllowWorldViewAutoScroll = bTempWorldViewAutoScroll;
					}
					return;
				}
				else
				{
					// An inactive tool that declines the move leaves the flags as they were.
					bAllowUserControlledWorldViewMovement = bTempUserControlledWorldView;
					bAllowWorldViewAutoScroll = bTempWorldViewAutoScroll;
				}
			}
		}
		public void									Handle_TouchUpAtGridLocation(Vector2 vTouchLocation)
		{
			Vector2 vGridPosition = WorldView.Get.GetPreciseGridLocationFromScreenPosition(vTouchLocation);
			bool bHandled = false;

			m_bIteratingActiveTools = true;
			foreach(KeyValuePair<System.Type, Tool> k_v in m_dct_ToolType_to_pActiveTool)
			{
				if(k_v.Value.Handle_TouchUpAtGridLocation_WhenActive(vTouchLocation, vGridPosition))		{ bHandled = true; }
			}
			m_bIteratingActiveTools = false;

			foreach(KeyValuePair<int, Tool> k_v in m_dct_iPriority_to_pTool)
			{
				if(k_v.Value.Active)																		{ continue; }
				if(bHandled && !k_v.Value.AllowInactiveFunctionsWithActiveTools())							{ continue; }

				if(k_v.Value.Handle_TouchUpAtGridLocation_WhenInactive(vTouchLocation, vGridPosition))			{ return; }
			}
		}
		public void									Handle_TouchClickAtGridLocation(Vector2 vTouchLocation)
		{
			Vector2 vGridPosition = WorldView.Get.GetPreciseGridLocationFromScreenPosition(vTouchLocation);
			bool bHandled = false;

			m_bIteratingActiveTools = true;
			foreach(KeyValuePair<System.Type, Tool> k_v in m_dct_ToolType_to_pActiveTool)
			{
				// Outside the home world, an active tool takes part only if
				// AllowActiveFunctionsWhenVisiting returns true; inactive tools get the matching
				// check below.
				if(!GameLogic.Get.IsInHomeWorld() && !k_v.Value.AllowActiveFunctionsWhenVisiting())		{ continue; }
				
				if(k_v.Value.Handle_TouchClickAtGridLocation_WhenActive(vTouchLocation, vGridPosition))				{ bHandled = true; }
			}
			m_bIteratingActiveTools = false;

			foreach(KeyValuePair<int, Tool> k_v in m_dct_iPriority_to_pTool)
			{
				if(k_v.Value.Active)																		{ continue; }
				if(bHandled && !k_v.Value.AllowInactiveFunctionsWithActiveTools())							{ continue; }

				if(!GameLogic.Get.IsInHomeWorld() && !k_v.Value.AllowInactiveFunctionsWhenVisiting())		{ continue; }

				if(k_v.Value.Handle_TouchClickAtGridLocation_WhenInactive(vTouchLocation, vGridPosition))			{ return; }
			}
		}
		public void									Handle_TouchPinchAtGridLocation(Vector2 vTouchLocation0, Vector2 vTouchLocation1,
																					out bool bAllowUserControlledWorldViewPinch)
		{
			// Follows the same scheme as the move handler with a single flag. The last value
			// written by an active tool stands, and a handling inactive tool sets the flag only
			// when no active tool handled the pinch.
			bAllowUserControlledWorldViewPinch = true;
			
			Vector2 vGridPosition0 = WorldView.Get.GetPreciseGridLocationFromScreenPosition(vTouchLocation0);
			Vector2 vGridPosition1 = WorldView.Get.GetPreciseGridLocationFromScreenPosition(vTouchLocation1);
			bool bHandled = false;

			m_bIteratingActiveTools = true;
			foreach(KeyValuePair<System.Type, Tool> k_v in m_dct_ToolType_to_pActiveTool)
			{
				if(k_v.Value.Handle_TouchPinchAtGridLocation_WhenActive(vTouchLocation0,
																		vTouchLocation1,
																		vGridPosition0,
																		vGridPosition1,
																		out bAllowUserControlledWorldViewPinch))				{ bHandled = true; }
			}
			m_bIteratingActiveTools = false;

			foreach(KeyValuePair<int, Tool> k_v in m_dct_iPriority_to_pTool)
			{
				if(k_v.Value.Active)																				{ continue; }
				if(bHandled && !k_v.Value.AllowInactiveFunctionsWithActiveTools())									{ continue; }

				bool bTempUserControlledWorldViewPinch = bAllowUserControlledWorldViewPinch;

				if(k_v.Value.Handle_TouchPinchAtGridLocation_WhenInactive(vTouchLocation0,
																			vTouchLocation1,
																			vGridPosition0,
																			vGridPosition1,
																			out bAllowUserControlledWorldViewPinch))
				{
					if(bHandled)
					{
						bAllowUserControlledWorldViewPinch = bTempUserControlledWorldViewPinch;
					}
					
					return;
				}
				else
				{
					bAllowUserControlledWorldViewPinch = bTempUserControlledWorldViewPinch;
				}
			}
		}
		public void									Notify_WorldViewChanged()
		{
			m_bIteratingActiveTools = true;
			foreach(KeyValuePair<System.Type, Tool> k_v in m_dct_ToolType_to_pActiveTool)
			{
				k_v.Value.Notify_WorldViewChanged();
			}
			m_bIteratingActiveTools = false;
		}
		public void									Notify_WorldObjectChangedState(WorldObject pWorldObject)
		{
			m_bIteratingActiveTools = true;
			foreach(KeyValuePair<System.Type, Tool> k_v in m_dct_ToolType_to_pActiveTool)
			{
				k_v.Value.Notify_WorldObjectChangedState(pWorldObject);
			}
			m_bIteratingActiveTools = false;
		}
		
		// Functions - Updating //
		public override void						Update(float fDeltaTime)
		{ 
			foreach(KeyValuePair<int, Tool> k_v in m_dct_iPriority_to_pTool)
			{
				// Tells each registered tool whether its exact runtime type is in the active map,
				// so inactive tools are updated every frame as well.
				k_v.Value.Update(fDeltaTime, m_dct_ToolType_to_pActiveTool.ContainsKey(k_v.Value.GetType()));
			}
		}
		
		// Functions - Coroutine Management //
		public override void						StopAllTrackedCoroutines()
		{ 
			foreach(Tool pTool in m_dct_iPriority_to_pTool.Values)
			{
				pTool.StopAllTrackedCoroutines();
			}
			
			// Each tool's coroutines are stopped before the manager's own tracked coroutines are
			// stopped through the base class.
			base.StopAllTrackedCoroutines();
		}
		
		// Functions - Notifications //
		public bool									AllowResourceDooberCollectionToCancelTools()
		{
			// Starts true, so with no active tools the answer is yes; any single active tool
			// returning false makes the result false.
			bool bResult = true;
			
			m_bIteratingActiveTools = true;
			foreach(KeyValuePair<System.Type, Tool> k_v in m_dct_ToolType_to_pActiveTool)
			{
				if(k_v.Value.AllowResourceDooberCollectionToCancelTool() == false)		{ bResult = false; }
			}
			m_bIteratingActiveTools = false;
			
			return bResult;
		}

		// Functions - INTERNAL //
		protected void								RegisterTool(int iPriority, Tool pTool)
		{
			// Both adds throw on a repeated key, so each tool type and each priority can be
			// registered once. If the priority add throws, the type entry has already been added.
			m_dct_ToolType_to_pTool.Add(pTool.GetType(), pTool);
			m_dct_iPriority_to_pTool.Add(iPriority, pTool);
		}
		private Tool								GetTool_Base<T>() where T : Tool
		{
			foreach(KeyValuePair<System.Type, Tool> k_v in m_dct_ToolType_to_pTool)
			{
				// Matches T itself or any subclass of it. If several registered tools match, the
				// one returned depends on the dictionary's enumeration order.
				if(k_v.Key.IsSubclassOf(typeof(T)) || k_v.Key == typeof(T))		{ return k_v.Value; }
			}
			
			return null;
		}
		private bool								IsToolActive_Base<T>() where T : Tool
		{
			foreach(KeyValuePair<System.Type, Tool> k_v in m_dct_ToolType_to_pActiveTool)
			{
				if(k_v.Key.IsSubclassOf(typeof(T)) || k_v.Key == typeof(T))		{ return true; }
			}

			return false;
		}
		private void								DeactivateTool_Base<T>() where T : Tool
		{
			// Only the first matching active tool is deactivated.
			foreach(KeyValuePair<System.Type, Tool> k_v in m_dct_ToolType_to_pActiveTool)
			{
				if(k_v.Key.IsSubclassOf(typeof(T)) || k_v.Key == typeof(T))
				{
					k_v.Value.Deactivate();
					// Removing inside the foreach works here only because the method returns at
					// once, before the enumerator moves on.
					m_dct_ToolType_to_pActiveTool.Remove(k_v.Key);
					return;
				}
			}
		}
		private void								DeactivateAllToolsExcept_Base<T>() where T : Tool
		{
			// Iterates a copy, so entries can be removed from the live active map inside the loop
			// without breaking the enumeration.
			Dictionary<System.Type, Tool> lst_pActiveServiceTools =  new Dictionary<System.Type, Tool>(m_dct_ToolType_to_pActiveTool);
			
			foreach(KeyValuePair<System.Type, Tool> k_v in lst_pActiveServiceTools)
			{	
				// Tools whose type is T or derives from T stay active.
				if(IsToolOfType<T>(k_v.Key))		{ continue; }
				
				k_v.Value.Deactivate();
				m_dct_ToolType_to_pActiveTool.Remove(k_v.Key);
			}
		}
		private bool								IsToolOfType<T>(System.Type pType) where T : Tool
		{
			if(pType.IsSubclassOf(typeof(T)) || pType == typeof(T))		{ return true; }
			
			return false;
		}
	}
};
