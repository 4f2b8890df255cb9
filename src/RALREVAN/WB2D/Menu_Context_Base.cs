using UnityEngine;

using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;


namespace RALREVAN.WB2D
{
	/// <summary>
	/// This is the base class for all 'World Building' Context Menus, which are tied 
	/// to specific grid squares/objects/work orders
	/// </summary>
	public class Menu_Context_Base : Menu_ScriptedPresentation
	{
		// ------------------------------------------------------------------------------
		// Members
		// ------------------------------------------------------------------------------
		JSON_Menus_WB.JSON_Menu_Context_Config		m_pMenuContextConfig;

		/// <summary>
		/// Zero means bounds checks treat the menu as padding only.
		/// </summary>
		Vector2										m_vVisibleAreaSize;	// Taken from the background's size; when there is no background, it stays zero unless an override rect is given in <FinishCreation()>.
		Vector2										m_vMenuGridPosition;
		Vector2										m_vSeekingPosition;
		float										m_fSeekTimer;
		bool										m_bStartedSeeking;


		// ------------------------------------------------------------------------------
		// Properties
		// ------------------------------------------------------------------------------
		protected JSON_Menus_WB.JSON_Menu_Context_Config MenuContextConfig { get { return m_pMenuContextConfig; } }
		protected Vector2 VisibleAreaSize { get { return m_vVisibleAreaSize; } }


		// ------------------------------------------------------------------------------
		// Methods
		// ------------------------------------------------------------------------------
		public void UpdatePosition()
		{
			// Handle updating our position vars if we were seeking but just stopped
			if (!WorldView.Get.IsSeeking("DisplayContextMenu") && m_bStartedSeeking)
			{
				// The timer keeps counting on the frame seeking ends. The grid anchor is re-read
				// only if the full seek time has passed; otherwise the old anchor is kept.
				m_fSeekTimer += RALREVANEngine.Get.DeltaTime;

				float fSeekTime = JSONData.Get.Tuning_WB.WorldView.SeekContexts["DisplayContextMenu"].SeekTime;
				// Approximately guards against float drift that would keep the timer just short of
				// the seek time.
				if (Mathf.Approximately(fSeekTime, m_fSeekTimer)
					|| m_fSeekTimer > fSeekTime)
				{
					// Grab true grid positions since we have new placements after seeking
					m_vMenuGridPosition = WorldView.Get.GetPreciseGridLocationFromScreenPosition(PositionParent.transform.GetLocalPositionXY() - MenuConfig.Pos_Background.V2);
				}

				// Cleared either way, so the re-read is tried only once per seek.
				m_bStartedSeeking = false;
			}

			// Get new menu position
			Vector2 vMenuPosition = WorldView.Get.GetScreenPositionFromGridLocation(m_vMenuGridPosition);
			// Floored before any offset is applied, so sub-pixel view movement does not make the
			// menu jitter.
			vMenuPosition.x = Mathf.Floor(vMenuPosition.x);
			vMenuPosition.y = Mathf.Floor(vMenuPosition.y);

			if (WorldView.Get.IsSeeking("DisplayContextMenu"))
			{
				// While the camera seeks, the menu is placed relative to the seek target,
				// recentred on the landscape screen middle, so it stays steady as the world
				// slides.
				vMenuPosition -= WorldView.Get.GetScreenPositionFromGridLocation(m_vSeekingPosition);
				vMenuPosition += (RALREVAN.TK2D.JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen_Landscape.V2 * 0.5f);

				// Keep track of our seeking time so that we can update the position once seeking is complete
				m_bStartedSeeking = true;
				m_fSeekTimer += RALREVANEngine.Get.DeltaTime;
			}

			// Push the offset to the scaling origin. This way when we don't scale, we aren't offsetting what the scaling point is.
			SetScaleOrigin(vMenuPosition);

			// Add configured background offset
			vMenuPosition += MenuConfig.Pos_Background.V2;

			// should round so we don't see texture bleeding between the borders
			vMenuPosition = vMenuPosition.GetRoundedVector();

			// Rounded position is applied last. Rounding earlier would let the added offsets
			// reintroduce fractions.
			PositionParent.transform.SetPositionXY(vMenuPosition);
		}
		public virtual void Notify_WorldViewChanged() { }


		virtual protected Color GetProgressBarColor() { return Color.white; }

		// Calls Menu_Base.Create(), which adds standard members based on our config stuff
		// <vGridPosition> is the center of the grid (template bottom-left position, revert to top-right when not fully expanded)
		// <vOffest_MenuGridPosition> is an offset we apply from the <vGridPosition>, that is configurable in the Menus_WB 
		protected void CreateContextMenu(string strName, int iMinDepth, int iDepth_Global_TouchInterceptor, Vector2 vGridPosition, Vector2 vOffset_MenuGridPosition, JSON_Menus_WB.JSON_Menu_Context_Config pMenuContextConfig)
		{
			m_pMenuContextConfig = pMenuContextConfig;

			// This calls Menu_Base.Create(), which in turn adds standard background/exit button objects
			Create(strName, iMinDepth, iDepth_Global_TouchInterceptor, m_pMenuContextConfig.MenuConfig);
			// Grid anchor that every later placement is worked out from.
			m_vMenuGridPosition = vGridPosition + vOffset_MenuGridPosition;

			// Since the background acts as our touch area, we get the visible area size now
			if (Background != null)
			{
				m_vVisibleAreaSize = Background.GetSize();
			}
			else
			{
				m_vVisibleAreaSize = Vector2.zero;
			}
		}

		/// <summary>
		/// When <rVisibleAreaOverride> is set, we provide the rect representing the inner container, as if there was a background/button bounds to it. This is used for information bubbles
		/// </summary>
		/// <param name='rVisibleAreaOverride'>
		/// R visible area override.
		/// </param>
		protected void FinishCreation(Rect? rVisibleAreaOverride = null)
		{
			// Without an override, the background's configured offset stands in for the top-left
			// padding.
			Vector2 vExtraPaddingForContentSize = MenuConfig.Pos_Background.V2;
			if (rVisibleAreaOverride != null)
			{
				m_vVisibleAreaSize = rVisibleAreaOverride.Value.size;
				vExtraPaddingForContentSize = rVisibleAreaOverride.Value.position;
			}

			// Must run after the visible area size is final, because bounds checks use it.
			AdjustViewBasedOnMenuPosition(vExtraPaddingForContentSize, ToolManager.Get.GetTool<Tool_InteractWithObject>().CenterOnObject);

			// Get rid of 2-pixel error on just opened menus caused by base's Notify_PostSeek() implementation
			UpdatePosition();
		}


		protected override bool ShouldPlayOpenAndCloseAudioClip()
		{
			// Don't play the open/close blips since we scroll the world view based on menu's position at creation, which can look strange
			return false;
		}


		/// <summary>
		/// Adjusts the world view, if needed, so that the menu doesn't disappear off the edges of the screen, or centers it on the object when requested
		/// </summary>
		private void AdjustViewBasedOnMenuPosition(Vector2 vTopLeftMenuPosition, bool bCenterOnObject)
		{
			// Compared against the screen bounds and, on a miss, used to scroll the view rather
			// than move the menu.
			Vector2 vMenuTopLeftPixelPos = WorldView.Get.GetScreenPositionFromGridLocation(m_vMenuGridPosition);
			vMenuTopLeftPixelPos += vTopLeftMenuPosition;

			Rect rScreenBounds;
			// The menu's own bounds are used only when both position and size are set; otherwise
			// the HUD bounds apply.
			if (m_pMenuContextConfig.Pos_ScreenBounds != null && m_pMenuContextConfig.Size_ScreenBounds != null)
			{
				rScreenBounds = new Rect(m_pMenuContextConfig.Pos_ScreenBounds.V2.x, m_pMenuContextConfig.Pos_ScreenBounds.V2.y, m_pMenuContextConfig.Size_ScreenBounds.V2.x, m_pMenuContextConfig.Size_ScreenBounds.V2.y);
			}
			else
			{
				rScreenBounds = new Rect(JSONData.Get.Menus_WB.HUD.Pos_Bounds.V2.x, JSONData.Get.Menus_WB.HUD.Pos_Bounds.V2.y, JSONData.Get.Menus_WB.HUD.Size_Bounds.V2.x, JSONData.Get.Menus_WB.HUD.Size_Bounds.V2.y);
			}

			// Add our padding to the bounds
			vMenuTopLeftPixelPos -= m_pMenuContextConfig.Padding_FromBounds.V2;
			// Padding is taken off the position and added twice to the size, so it surrounds the
			// menu on all sides. For example, a 100x50 area with padding 10 becomes 120x70.
			Vector2 vVisibleArea = m_vVisibleAreaSize + m_pMenuContextConfig.Padding_FromBounds.V2 * 2f;

			// Have our menu bounds - let's check if any of it's off-screen!
			Rect rMenuBounds = new Rect(vMenuTopLeftPixelPos.x, vMenuTopLeftPixelPos.y, vVisibleArea.x, vVisibleArea.y);

			// Center the context menu on the object when requested
			if (bCenterOnObject)
			{
				Vector2 vCenterOfVisibleArea = vMenuTopLeftPixelPos + vVisibleArea / 2f;
				m_vSeekingPosition = WorldView.Get.GetPreciseGridLocationFromScreenPosition(vCenterOfVisibleArea);
				WorldView.Get.SeekToGridLocation(m_vSeekingPosition, true, "DisplayContextMenu");
				// Restarts the timing that UpdatePosition uses to detect the end of the seek.
				m_fSeekTimer = 0f;
				return;
			}

			// Check if we are past the bounds, and by how much. If we are in-bounds, just exit the function
			Vector2 vOffsetToBounds;
			if (rMenuBounds.IsWithinBounds(rScreenBounds, out vOffsetToBounds))
			{
				return;
			}

			// We start all the way at full screen size, and then move it over by the amount we pass the boundaries.
			// ...to get a good scrolling position (as opposed to centering the menu on-screen).
			Vector2 vNewCameraLocation = RALREVAN.TK2D.JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen_Landscape.V2 / 2f;
			// Starting from the screen centre and moving by the overshoot scrolls the view only as
			// far as needed to bring the menu on screen, rather than centering it.
			vNewCameraLocation -= vOffsetToBounds;

			WorldInput.Get.SwipeThrowHandler.CancelThrow();		// Cancel swiping so that it doesn't scroll us straight back to our original position before the menu opened up (after it was scrolled to by <SeekToGridLocation()> handler
			m_vSeekingPosition = WorldView.Get.GetPreciseGridLocationFromScreenPosition(vNewCameraLocation);
			WorldView.Get.SeekToGridLocation(m_vSeekingPosition, true, "DisplayContextMenu");
			m_fSeekTimer = 0f;
		}
	}
}
