/*
 * Builds and runs the in-game heads-up display: wallet readouts for the "sc" and "hc" resources,
 * the level bar, the main-menu, vault, roll and special-currency buttons, a tutorial focus circle,
 * and two debug text lines. Create must run first. It builds every widget under PositionParent and
 * seeds the two LaggedDouble counters, which later calls assume exist. Update runs each frame: it
 * polls tutorial, level and feature state to show or hide widgets, and it advances the lagged
 * counters so the shown wallet numbers chase their targets. Fades are coroutines that step a
 * 0-to-1 progress each frame; they disable colliders before a fade out and enable them only after
 * a fade in. The Notify_ methods let other systems push events such as collected doobers or the
 * social menu opening.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;


using UnityEngine;
using Object = UnityEngine.Object;
using ResourceDooberManager = RALREVAN.WB.ResourceDooberManager;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;

namespace Game
{
	/// <summary>
	/// Builds on Menu_ScriptedPresentation, whose PositionParent, Showing, TrackCoroutine,
	/// StartAnimateView and scripted-presentation helpers are used throughout. The latest
	/// constructed instance is exposed through Get.
	/// </summary>
	public class HUD : Menu_ScriptedPresentation
	{

		#region Enums

		/// <summary>
		/// Mode names accepted by Handle_Transition_Backplate. Its string argument is parsed into
		/// this enum, and the mode chooses the backplate's sprite depth and whether the sc display
		/// is raised above it.
		/// </summary>
		public enum BackplateMode
		{
			LevelBar = 0,
			SCWallet,
			HouseHotelProgression,
			DiceRoll
		}

		/// <summary>
		/// Depths local to each currency display's parent object. The parent's SetLocalDepth places
		/// the whole group, and these values order the parts inside it. Icon is 0 and Background is
		/// 5, which is why the sliced backgrounds are created with a literal 5.
		/// </summary>
		public enum ResourceDisplay_LocalSpriteDepth
		{
			Icon = 0,
			Text,			
			TextOutline,
			ButtonDecal,
			Button,
			Background,

			/// <summary>
			/// COUNT is 6, one past the highest depth; LAST is an alias for Background, not a
			/// separate slot.
			/// </summary>
			COUNT,
			LAST = Background
		}

		#endregion

        #region Singleton

        /// <summary>
        /// Written by the constructor, so Get returns whichever HUD was constructed most recently.
        /// </summary>
        private static HUD s_instance = null;
        public static HUD Get { get { return s_instance; } }

        public HUD()
		{
            s_instance = this;
		}

        /// <summary>
        /// The finalizer clears the static only while it still points at this instance, so
        /// collecting an older HUD does not unregister a newer one.
        /// </summary>
        ~HUD()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        #endregion

		//local constants
		const string						c_strIndicatorMessageContext = "HUD_MainMenuIndicator";

		//interface
			//these objects are needed by other classes at different times
		RALREVAN.TK2D.RALREVANText		m_pText_Objects;
		/// <summary>
		/// The debug object-count and game-time texts. Create toggles both once at its end, and the
		/// per-frame writers touch their text only while IsShowing is true.
		/// </summary>
		RALREVAN.TK2D.RALREVANText		m_pText_GameTime;
		public RALREVAN.WB.LevelBar	LevelBar { get { return m_pLevelBar; } }
		RALREVAN.WB.LevelBar			m_pLevelBar;

		/// <summary>
		/// Group parents for the two currency displays. Each group's depth is set on its parent,
		/// and Handle_Transition_Backplate temporarily moves the sc parent to a tutorial depth and
		/// back.
		/// </summary>
		GameObject				m_pParentObject_SCDisplay;
		GameObject				m_pParentObject_HCDisplay;

		tk2dSlicedSprite		m_pBackground_Resources_SoftCurrency;
		tk2dSprite				m_pIcon_SoftCurrency;
		RALREVAN.TK2D.RALREVANText		m_pText_SoftCurrency;
		RALREVAN.TK2D.Button			m_pButton_ResourceStore_SoftCurrency;
		tk2dSprite				m_pOverlay_ResourceStore_SoftCurrency;

		tk2dSlicedSprite		m_pBackground_Resources_HardCurrency;
		tk2dSprite				m_pIcon_HardCurrency;
		RALREVAN.TK2D.RALREVANText		m_pText_HardCurrency;
		RALREVAN.TK2D.Button			m_pButton_ResourceStore_HardCurrency;
		tk2dSprite				m_pOverlay_ResourceStore_HardCurrency;

		RALREVAN.TK2D.Button			m_pButton_DebugMenu;

		// Roll HUD
		RALREVAN.TK2D.Button		m_pButton_Roll;
		/// <summary>
		/// Badge drawn over the roll button. ShowRollHUD and HideRollHUD toggle it, and Update also
		/// toggles it each frame from the dice-roll manager's readiness while that manager allows
		/// the HUD display.
		/// </summary>
		tk2dSprite			m_pSprite_RollAvailable;

		RALREVAN.TK2D.Button			m_pButton_MainMenu;
			//N.B.: Overlays are not to be automatically scaled by transitions
		tk2dSprite				m_pOverlay_MainMenu;

        /// <summary>
        /// Update shows this button only when the "xp" level has reached the unlock level of the
        /// "Airport" landmark spec and the "TravelTickets" feature is enabled.
        /// </summary>
        RALREVAN.TK2D.Button         m_pButton_SpecialCurrency;
        tk2dSprite              m_pSprite_SpecialCurrency;

		public RALREVAN.TK2D.Button	Button_CardInventory { get { return m_pButton_CardInventory; } }
		RALREVAN.TK2D.Button			m_pButton_CardInventory;
			//N.B.: Overlays are not to be automatically scaled by transitions
		tk2dSprite				m_pOverlay_CardInventory;
		/// <summary>
		/// Lives under the vault root object. Update rescales it every frame from two curves to
		/// make it bounce.
		/// </summary>
		tk2dSprite				m_pSprite_NewIcon;
        /// <summary>
        /// Rotated every frame in Update. PresentNewIcon's coroutines show and hide it together
        /// with the new icon.
        /// </summary>
        tk2dSprite              m_pSprite_Rays;
		/// <summary>
		/// Set as soon as PresentNewIcon is called, before the delayed show coroutine has made the
		/// icon visible. Update reads it to decide whether to look for reasons to show the icon or
		/// reasons to hide it.
		/// </summary>
		bool					m_bShowingNewIcon = false;
		/// <summary>
		/// Handle to the running show or hide coroutine, so the next PresentNewIcon call can stop
		/// it first.
		/// </summary>
		IEnumerator				m_pCor_NewIconPresentation = null;

		/// <summary>
		/// A full-screen black button. Handle_Transition_Backplate creates it when fading on and
		/// destroys it after fading off.
		/// </summary>
		public RALREVAN.TK2D.Button	Backplate { get { return m_pBackplate; } }
		RALREVAN.TK2D.Button			m_pBackplate;

		RALREVAN.TK2D.Button			m_pButton_TutorialFocus;
		tk2dSprite				m_pButtonDecal_TutorialFocus;

		public bool				TransitionedOff { get { return m_bTransitionedOff; } }
		/// <summary>
		/// Seconds accumulated by Update while in the home world. Update reduces it modulo the
		/// bounce duration to find the current point on the bounce curves.
		/// </summary>
		public float			NewIconBounceTimer { get { return m_fNewIconBounceTimer; } }
		/// <summary>
		/// A value of -1 freezes the delay timer. Notify_WorldStartupFinished sets it to 0, and
		/// Update then adds each frame's time, so the new-card indicator cannot appear until the
		/// timer reaches NewCardIndicatorDelayAfterWorldStartUp. Destroy puts it back to -1.
		/// </summary>
		float					m_fAllowNewIconDelayTimer = -1f;

		//private properties
		bool					m_bTransitionedOff = false;
		/// <summary>
		/// True while the main button is pulsing and the tutorial arrow sprite exists. It keeps
		/// Update from starting the pulse twice or stopping a pulse that never started.
		/// </summary>
		bool					m_bPulsingMain = false;
		float					m_fNewIconBounceTimer = 0f;

		// Constrain the tutorial focus circle when in the zoomed out view
		bool m_bShowingTutorialFocus = false;
		/// <summary>
		/// True for the whole run of Handle_Transition_TutorialFocus. UpdateTutorialFocus ignores
		/// requests while it is set, so two scale fades never drive the focus button at once.
		/// </summary>
		bool m_bTransitioningTutorialFocus = false;

		/// <summary>
		/// Set by SetResourceDisplayRenderLayer while the HUD is showing. Doober collect effects
		/// are then created on the Menu render layer instead of passing -1.
		/// </summary>
		bool				m_bShowingResourceDisplayWithMenus = false;

        /// <summary>
        /// Starts true to match CreateRollHUD, so the first HideRollHUD call really hides the
        /// freshly built button. The show and hide helpers act only when this flag changes.
        /// </summary>
        bool				m_bShowingRollHUD = true;

		/// <summary>
		/// Hold-to-open timer started by OnDown_Debug and stopped by OnCancel_Debug.
		/// </summary>
		IEnumerator				m_pDebugCoroutine = null;

		/// <summary>
		/// Bounce animators for the level icon and the two currency icons. RunAnimation starts a
		/// bounce, and Update ticks all three only while Showing.
		/// </summary>
		RALREVAN.WB2D.AnimatedViewHelper m_pAnimatedSCBounce;
		RALREVAN.WB2D.AnimatedViewHelper m_pAnimatedHCBounce;
		RALREVAN.WB2D.AnimatedViewHelper m_pAnimatedXPBounce;

		//objects which chase the numbers
		RALREVAN.LaggedDouble m_pSCAmount;
		/// <summary>
		/// TrueValue is the target, set by UpdateWallet_SC and UpdateWallet_HC. LaggedValue moves
		/// toward it when Update calls Update on the counter, and LaggedValue is the number the
		/// wallet text shows.
		/// </summary>
		RALREVAN.LaggedDouble m_pHCAmount;

		//cache the size of the text for a known number of digits
		//	On the first run, this dictionary will be populated
		//	On restarts, this dictionary should already be populated
		static Dictionary<int, int> s_dct_iNumDigitsOrCommas_to_iTextWidth = new Dictionary<int, int>();

		//coroutine handles so we can cancel it
		IEnumerator m_corMainButtonTransition = null;
		/// <summary>
		/// Handles to the social-menu scale and fade coroutines, one per button, so a new
		/// transition can stop the old one.
		/// </summary>
		IEnumerator m_corInventoryButtonTransition = null;

		/// <summary>
		/// Set by Transition_SocialDisplayImpl while it scales a button. Update skips its own show
		/// and hide of the main button, and its new-icon logic, while the matching flag is set.
		/// </summary>
		bool m_bMainButtonModificationInProgress = false;
		bool m_bInventoryButtonModificationInProgress = false;

		//************************************************************
		//	Public functions
		//************************************************************

		public void Create()
		{
			// Base setup runs first; every widget below is parented to PositionParent.
			Create("HUD", (int)SpriteDepth.MIN);

			m_pText_Objects = new RALREVAN.TK2D.RALREVANText
			(
				JSONData.Get.Menus_Game.HUD.TextConfig_Stats,
				(int)SpriteDepth.HUD_Stats,
				PositionParent.transform,
				MTLTK2D.Get.CurrentRenderLayer
			);
			
			// Both debug texts share one text config and depth and differ only in position.
			m_pText_Objects.SetPositionXY( JSONData.Get.Menus_Game.HUD.Pos_Objects.V2 );
			
			m_pText_GameTime = new RALREVAN.TK2D.RALREVANText
			(
				JSONData.Get.Menus_Game.HUD.TextConfig_Stats,
				(int)SpriteDepth.HUD_Stats,
				PositionParent.transform,
				MTLTK2D.Get.CurrentRenderLayer
			);

			m_pText_GameTime.SetPositionXY( JSONData.Get.Menus_Game.HUD.Pos_GameTime.V2 );

			// Must run before the bounce helpers below, which wrap the currency icons this call
			// creates.
			CreateResourceStoreHUD();

			//create the main menu button
			m_pButton_MainMenu = TK2DFactory.Get.CreateButton(
				null, 
				JSONData.Get.Menus_Game.HUD.Asset_Button_MainMenu_Normal,
				JSONData.Get.Menus_Game.HUD.Asset_Button_MainMenu_Pressed,
				null, null,
 				(int)SpriteDepth.HUD_MainButton,
				OnDown_All, 
				null, null, 
				null,
				OnClick_Main,
				PositionParent.transform);

			m_pButton_MainMenu.SetPositionXY( JSONData.Get.Menus_Game.HUD.Pos_Button_MainMenu.V2 );

			// Kept as a separate sprite from the button so transitions can set its alpha on its
			// own.
			m_pOverlay_MainMenu = TK2DFactory.Get.CreateSprite((string)null, JSONData.Get.Menus_Game.HUD.Asset_Overlay_MainMenu, (int)SpriteDepth.HUD_MainButtonOverlay, PositionParent.transform);
			m_pOverlay_MainMenu.SetPositionXY( JSONData.Get.Menus_Game.HUD.Pos_Overlay_MainMenu.V2 );

			// Registering the overlay's transform makes the button's press animation move the
			// overlay along with the button.
			m_pButton_MainMenu.RegisterAnimation("Default", m_pOverlay_MainMenu.transform);

            //create the special currency button
            m_pButton_SpecialCurrency = TK2DFactory.Get.CreateButton(
                null,
                JSONData.Get.Menus_Game.HUD.Asset_Button_SpecialCurrency_Normal,
                JSONData.Get.Menus_Game.HUD.Asset_Button_SpecialCurrency_Pressed,
                null, null,
                (int)SpriteDepth.HUD_Button,
                OnDown_All,
                null, null,
                null,
                OnClick_SpecialCurrency,
                PositionParent.transform);

            m_pButton_SpecialCurrency.SetPositionXY(JSONData.Get.Menus_Game.HUD.Pos_Button_SpecialCurrency.V2);

            m_pButton_SpecialCurrency.RegisterAnimation("Default");

            // A plain sprite placed next to the special-currency button; Update and Transition
            // show, hide and fade it together with the button.
            m_pSprite_SpecialCurrency = TK2DFactory.Get.CreateSprite(
                null,
                JSONData.Get.Menus_Game.HUD.Asset_SpecialCurrency,
                (int)SpriteDepth.HUD_SpecialCurrency,
                PositionParent.transform);

            m_pSprite_SpecialCurrency.SetPositionXY(JSONData.Get.Menus_Game.HUD.Pos_SpecialCurrency.V2);

			//create the rays background
			{
				// Created hidden. It is moved under the vault root below, and PresentNewIcon's
				// coroutines are what make it visible.
				m_pSprite_Rays = TK2DFactory.Get.CreateSprite((string)null, JSONData.Get.Menus_Game.HUD.Asset_Rays_Background, (int)SpriteDepth.Menu_InGame_InventoryRays, PositionParent.transform);
				m_pSprite_Rays.SetPositionXY(JSONData.Get.Menus_Game.HUD.Position_Rays.V2);
				m_pSprite_Rays.SetScaleXY(JSONData.Get.Menus_Game.HUD.Scale_Rays.V2);
				m_pSprite_Rays.Hide();
			}

			//create the vault button
			m_pButton_CardInventory = TK2DFactory.Get.CreateButton(
				null, 
				JSONData.Get.Menus_Game.HUD.Asset_Button_CardInventory_Normal,
				JSONData.Get.Menus_Game.HUD.Asset_Button_CardInventory_Pressed,
				null, null,
 				(int)SpriteDepth.Menu_InGame_InventoryButtons,
				OnDown_All, 
				null, null, 
				null,
				OnClick_CardInventory,
				PositionParent.transform);

			m_pButton_CardInventory.SetPositionXY( JSONData.Get.Menus_Game.HUD.Pos_Button_CardInventory.V2 );

			m_pOverlay_CardInventory = TK2DFactory.Get.CreateSprite((string)null, JSONData.Get.Menus_Game.HUD.Asset_Overlay_CardInventory, (int)SpriteDepth.Menu_InGame_InventoryOverlays, PositionParent.transform);
			// The overlay and the new icon are placed from the button's position before they are
			// moved under the vault root.
			m_pOverlay_CardInventory.SetPositionXY( m_pButton_CardInventory.GetPositionXY() );

			m_pSprite_NewIcon = TK2DFactory.Get.CreateSprite((string)null, JSONData.Get.Menus_Game.HUD.Asset_NewIcon, (int)SpriteDepth.Menu_InGame_InventoryNewIcon, PositionParent.transform);
			m_pSprite_NewIcon.SetPositionXY( m_pButton_CardInventory.GetPositionXY() );
			m_pSprite_NewIcon.TranslateXY( JSONData.Get.Menus_Game.HUD.Offset_NewIcon.V2 );
			m_pSprite_NewIcon.SetScaleXY( JSONData.Get.Menus_Game.HUD.Scale_NewIcon.V2 );
			m_pSprite_NewIcon.Hide();

			// An empty root at zero offset and unit scale under the vault button. The overlay, new
			// icon and rays are moved under it so the press animation registered below drives all
			// three through one transform.
			GameObject pVaultRootObject = new GameObject();
			pVaultRootObject.transform.SetParent(m_pButton_CardInventory.transform);
			pVaultRootObject.transform.SetPositionXY(Vector2.zero);
			pVaultRootObject.transform.SetScaleXY(Vector2.one);

			// SetParent with one argument keeps each child's world position, so the positions set
			// above survive the reparenting.
			m_pOverlay_CardInventory.transform.SetParent(pVaultRootObject.transform);
			m_pSprite_NewIcon.transform.SetParent(pVaultRootObject.transform);

			m_pSprite_Rays.transform.SetParent(pVaultRootObject.transform);

			m_pButton_CardInventory.RegisterAnimation("Default", pVaultRootObject.transform);

			// The roll HUD and level bar must exist before the bounce helpers are built, because
			// one of them wraps m_pLevelBar.UserLevelIcon.
			CreateRollHUD();

			CreateXPDisplay();

			// The base CreateButton may hand back a null decal, so the decal is hidden and
			// animated only when present.
			m_pButton_TutorialFocus = CreateButton
			(
				"Button_TutorialFocus",
				JSONData.Get.Menus_Game.HUD.ButtonConfig_TutorialFocus,
				OnClick_TutorialFocus,
				out m_pButtonDecal_TutorialFocus
			);

			// Starts hidden; Update shows it once the tutorial asks for a focus circle.
			m_pButton_TutorialFocus.Hide();
			if (m_pButtonDecal_TutorialFocus != null)
			{
				m_pButtonDecal_TutorialFocus.Hide();
				
				m_pButton_TutorialFocus.RegisterAnimation("Default", m_pButtonDecal_TutorialFocus.transform);
			}
			else
			{
				m_pButton_TutorialFocus.RegisterAnimation("Default");				
			}

			m_pAnimatedXPBounce = new RALREVAN.WB2D.AnimatedViewHelper(m_pLevelBar.UserLevelIcon.transform);
			m_pAnimatedSCBounce = new RALREVAN.WB2D.AnimatedViewHelper(m_pIcon_SoftCurrency.transform);
			m_pAnimatedHCBounce = new RALREVAN.WB2D.AnimatedViewHelper(m_pIcon_HardCurrency.transform);

			// Counters start at the raw resource counts. UpdateWallet_SC and UpdateWallet_HC then
			// set the targets to count minus pending award-on-spawn doober amounts, and the
			// Display calls draw the text and size the backgrounds.
			m_pSCAmount = new RALREVAN.LaggedDouble(
				ResourceManager.Get.GetResourceCount("sc"), 
				JSONData.Get.Tuning_Game.HUDData.ResourceUpdate_MinRate,
				JSONData.Get.Tuning_Game.HUDData.TotalUpdateTime_SC);
			m_pHCAmount = new RALREVAN.LaggedDouble(
				ResourceManager.Get.GetResourceCount("hc"), 
				JSONData.Get.Tuning_Game.HUDData.ResourceUpdate_MinRate,
				JSONData.Get.Tuning_Game.HUDData.TotalUpdateTime_HC);
			
			UpdateWallet_SC();
			UpdateWallet_HC();
			UpdateWallet_SCDisplay();
			UpdateWallet_HCDisplay();

			// Right after the targets are set this does nothing audible. For example, with count
			// 500 and 20 pending, the target is 480; 480 differs from 500, but 480 plus 20 equals
			// 500, so no update or sound follows.
			UpdateResourceCounts();

			// ToggleShow flips both debug texts together, so they always stay in step with each
			// other.
			ToggleDebugInfo();
		}

		/// <summary>
		/// Flips visibility of the whole HUD through its parent. It does nothing when
		/// PositionParent is null.
		/// </summary>
		public void DebugToggle()
		{
			if (PositionParent != null)
			{
				PositionParent.ToggleShow();
			}
		}

		/// <summary>
		/// Builds the debug-menu button only when build settings enable it. The button is created
		/// on the Debug render layer and parented to the render manager's root rather than the HUD,
		/// so HUD fades and Destroy's base teardown do not move it.
		/// </summary>
		public void CreateDebugMenuButton()
		{
			if (BuildSettings.Get.DebugMenuEnabled)
			{
				RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer((int)RALREVAN.TK2D.MTLTK2D.RenderLayer.Debug);
				Transform pParent = RALREVAN.TK2D.MTLTK2D.Get.ParentObject.transform;

				// Without the dev menu, the button is a drag-and-drop sliced button that opens the
				// debug menu on click and stops the hold timer on cancel. With the dev menu, it is
				// a plain sliced button.
				if (!DebugOptions.Get.UseDevDebugMenu)
				{
					m_pButton_DebugMenu = StandardWidgets.Get.CreateSlicedButtonWithDragAndDrop
					(
						"Debug",
						(int)SpriteDepth.Menu_Debug_MinDepth,
						null,
						null,
						OnCancel_Debug,
						OnClick_Debug,
						pParent,
						tk2dBaseSprite.Anchor.UpperLeft,
						JSONData.Get.Menus_Game.HUD.Pos_Button_DebugMenu.V2,
						JSONData.Get.Menus_Game.HUD.Size_Button_DebugMenu.V2,
						true
					);
				
					// Alpha 0 makes the button invisible; its collider is not disabled here.
					m_pButton_DebugMenu.SetAlphaForButtonAndText(0);
				}
				else
				{
					m_pButton_DebugMenu = StandardWidgets.Get.CreateSlicedButton
					(
						"Debug",
						(int)SpriteDepth.HUD_MainButtonOverlay,

						OnDown_All,
						OnClick_Debug,

						pParent,

						tk2dBaseSprite.Anchor.UpperLeft,
						JSONData.Get.Menus_Game.HUD.Pos_Button_DebugMenu.V2,
						JSONData.Get.Menus_Game.HUD.Size_Button_DebugMenu.V2,

						true
					);
				}
				// Pairs with the push above. Without it, widgets created afterwards would pick up
				// the Debug layer through CurrentRenderLayer.
				RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
			}
		}

		/// <summary>
		/// Stops every coroutine first so none can touch a widget after it is destroyed, then
		/// destroys widgets and resets state, and runs the base Destroy last.
		/// </summary>
		public override void Destroy()
		{
			m_bShowingNewIcon = false;
			m_fAllowNewIconDelayTimer = -1f;
			// Stops coroutines registered through TrackCoroutine; the three stored handles are
			// also stopped through their own refs.
			StopAllTrackedCoroutines();
			RALREVANEngine.Get.SafeStopCoroutine(ref m_pCor_NewIconPresentation);
			RALREVANEngine.Get.SafeStopCoroutine(ref m_corInventoryButtonTransition);
			RALREVANEngine.Get.SafeStopCoroutine(ref m_corMainButtonTransition);

			MTLTK2D.SafeDestroy(ref m_pBackground_Resources_SoftCurrency);
			MTLTK2D.SafeDestroy(ref m_pBackground_Resources_HardCurrency);

			RALREVANEngine.SafeDestroy(ref m_pText_SoftCurrency);
			MTLTK2D.SafeDestroy(ref m_pIcon_SoftCurrency);

			RALREVANEngine.SafeDestroy(ref m_pText_HardCurrency);
			MTLTK2D.SafeDestroy(ref m_pIcon_HardCurrency);

			MTLTK2D.SafeDestroy(ref m_pOverlay_MainMenu);
			MTLTK2D.SafeDestroy(ref m_pOverlay_ResourceStore_SoftCurrency);
			MTLTK2D.SafeDestroy(ref m_pOverlay_ResourceStore_HardCurrency);
			MTLTK2D.SafeDestroy(ref m_pOverlay_CardInventory);
			MTLTK2D.SafeDestroy(ref m_pSprite_SpecialCurrency);
			MTLTK2D.SafeDestroy(ref m_pSprite_NewIcon);
			MTLTK2D.SafeDestroy(ref m_pSprite_Rays);
			MTLTK2D.SafeDestroy(ref m_pSprite_RollAvailable);

			MTLTK2D.SafeDestroy(ref m_pButton_DebugMenu);
			MTLTK2D.SafeDestroy(ref m_pButton_MainMenu);
			MTLTK2D.SafeDestroy(ref m_pButton_Roll);
			MTLTK2D.SafeDestroy(ref m_pButton_ResourceStore_SoftCurrency);
			MTLTK2D.SafeDestroy(ref m_pButton_ResourceStore_HardCurrency);
			MTLTK2D.SafeDestroy(ref m_pButton_CardInventory);
            MTLTK2D.SafeDestroy(ref m_pButton_SpecialCurrency);
			MTLTK2D.SafeDestroy(ref m_pButton_TutorialFocus);
			MTLTK2D.SafeDestroy(ref m_pButtonDecal_TutorialFocus);

			// These flags are normally cleared at the end of their coroutines, which were just
			// stopped, so they must be reset by hand.
			m_bShowingTutorialFocus = false;
			m_bTransitioningTutorialFocus = false;

			RALREVANEngine.SafeDestroy(ref m_pText_Objects);
			RALREVANEngine.SafeDestroy(ref m_pText_GameTime);

			RALREVANEngine.SafeDestroy(ref m_pLevelBar);

			RALREVANEngine.SafeDestroy(ref m_pAnimatedXPBounce);
			RALREVANEngine.SafeDestroy(ref m_pAnimatedSCBounce);
			RALREVANEngine.SafeDestroy(ref m_pAnimatedHCBounce);

			MTLTK2D.SafeDestroy(ref m_pParentObject_SCDisplay);
			MTLTK2D.SafeDestroy(ref m_pParentObject_HCDisplay);
			
			// The social transitions that would clear these flags were stopped above, so they are
			// cleared here.
			m_bMainButtonModificationInProgress = false;
			m_bInventoryButtonModificationInProgress = false;

			//after the subclass deploys, run the base
			base.Destroy();
		}

		/// <summary>
		/// Re-syncs each wallet target with the resource manager. A mismatch fully explained by
		/// pending award-on-spawn doobers is left alone, because those doobers update the wallet
		/// when Notify_*DooberDestroyed runs. Any other mismatch retargets the counter and plays a
		/// spend or earn sound.
		/// </summary>
		public void UpdateResourceCounts()
		{
		    if (PositionParent == null)
		    {
		        return;
		    }

			// The level bar is refreshed even when both wallets already match.
			UpdateXPDisplay();

			// Fetched lazily and shared by both branches, so the doober manager is queried at most
			// once per call.
			ResourceCollection pResourcePendingDoobers = null;

			// Floor of the current target. It is taken before any retargeting, so the sound choice
			// below compares the old target with the new count.
			long currentSC              = (long)Math.Floor(m_pSCAmount.TrueValue);

			if (currentSC != ResourceManager.Get.GetResourceCount("sc"))
			{
	            pResourcePendingDoobers = ResourceDooberManager.Get.GetTotalResourcesOfAllAwardOnSpawnDoobers();

				long lPendingResources	= pResourcePendingDoobers.GetResourceCount("sc");

				if (currentSC + lPendingResources != ResourceManager.Get.GetResourceCount("sc"))
				{
					UpdateWallet_SC();

					// Example: old target 480, 20 pending, count now 450. Since 500 is greater
					// than 450, the target becomes 430 and the spend sound plays. If the count had
					// risen to 600, the earn sound would play instead.
					if (currentSC + lPendingResources > ResourceManager.Get.GetResourceCount("sc"))
					{
						AudioManager.Get.PlayAudio(AudioClipContext.SpendSC);
					}
					else
					{
						AudioManager.Get.PlayAudio(AudioClipContext.EarnSC);
					}
				}
			}

			long currentHC              = (long)Math.Floor(m_pHCAmount.TrueValue);
			
			if (currentHC != ResourceManager.Get.GetResourceCount("hc"))
			{
				if (pResourcePendingDoobers == null)
				{
					pResourcePendingDoobers = ResourceDooberManager.Get.GetTotalResourcesOfAllAwardOnSpawnDoobers();
				}

				long lPendingResources  = pResourcePendingDoobers.GetResourceCount("hc");

				if (currentHC + lPendingResources != ResourceManager.Get.GetResourceCount("hc"))
				{
					UpdateWallet_HC();

					if (currentHC + lPendingResources > ResourceManager.Get.GetResourceCount("hc"))
					{
						AudioManager.Get.PlayAudio(AudioClipContext.SpendHC);
					}
					else
					{
						AudioManager.Get.PlayAudio(AudioClipContext.EarnHC);
					}
				}
			}
		}

		/// <summary>
		/// Runs only in the home world. It always refreshes the level bar and plays the earn sound
		/// there, but skips the effect and the icon bounce while the world editor is showing.
		/// </summary>
		public void Notify_XPDooberDestroyed()
		{
			if (GameLogic.Get.IsInHomeWorld())
			{
				UpdateXPDisplay();

				if (!Menu_WorldEditor.Get.Showing)
				{
					Vector2 vOffsetToDoober = JSONData.Get.Menus_Game.HUD.Offset_VFX_XP.V2;
					// Evaluates to 174 and is passed to CreateVFX together with the offset.
					int iAngleOnCircle = 180 - 6;

					VFXManager.RALREVANParticleSystem pEffectXPDoober = VFXManager.Get.CreateVFX(
						JSONData.Get.Menus_Game.HUD.VFXContextName_Destroy_xp,
						m_pLevelBar.UserLevelIcon.transform,
						vOffsetToDoober,
						iAngleOnCircle);
					
					VFXManager.Get.RegisterVFX(pEffectXPDoober);

					// The XP bounce uses the HUD_AnimatedSC tuning entry.
					m_pAnimatedXPBounce.RunAnimation(JSONData.Get.Tuning_Game.HUDData.HUD_AnimatedSC);
				}

				AudioManager.Get.PlayAudio(AudioClipContext.EarnXP);
			}
		}

		/// <summary>
		/// Acts only for doobers whose behavior awards resources on spawn, which are the amounts
		/// held back from the wallet target. Recomputing the target here lets the counter climb.
		/// EffectLimiter may suppress the particle effect, but the bounce, wallet update and sound
		/// still run.
		/// </summary>
		public void Notify_SCDooberDestroyed(RALREVAN.TK2D.ResourceDoober pDoober)
		{
			if (GameLogic.Get.IsInHomeWorld() && pDoober.Behavior.AwardResourcesOnSpawn)
			{
				if (!EffectLimiter.Get.ShouldLimitCollectSCEffect())
				{
					Vector2 vOffsetToDoober = JSONData.Get.Menus_Game.HUD.Offset_VFX_SC.V2;
					int iAngleOnCircle = 57;

					VFXManager.RALREVANParticleSystem pSCDooberEffect = VFXManager.Get.CreateVFX(
						JSONData.Get.Menus_Game.HUD.VFXContextName_Destroy_sc,
						m_pIcon_SoftCurrency.transform,
						vOffsetToDoober,
						iAngleOnCircle,
						null,
						m_bShowingResourceDisplayWithMenus ? (int)RALREVAN.TK2D.MTLTK2D.RenderLayer.Menu : -1);
					
					VFXManager.Get.RegisterVFX(pSCDooberEffect);
					EffectLimiter.Get.RegisterVFX_CollectSC(pSCDooberEffect);
				}

				m_pAnimatedSCBounce.RunAnimation(JSONData.Get.Tuning_Game.HUDData.HUD_AnimatedSC);

				UpdateWallet_SC();

				AudioManager.Get.PlayAudio(AudioClipContext.EarnSC);
			}
		}

		/// <summary>
		/// Same flow as the sc handler, except that no EffectLimiter check or registration applies
		/// to hc effects.
		/// </summary>
		public void Notify_HCDooberDestroyed(RALREVAN.TK2D.ResourceDoober pDoober)
		{
			if (GameLogic.Get.IsInHomeWorld() && pDoober.Behavior.AwardResourcesOnSpawn)
			{
				Vector2 vOffsetToDoober = JSONData.Get.Menus_Game.HUD.Offset_VFX_HC.V2;
				int iAngleOnCircle = -64;
				
				VFXManager.RALREVANParticleSystem pHCDooberEffect = VFXManager.Get.CreateVFX(
					JSONData.Get.Menus_Game.HUD.VFXContextName_Destroy_hc,
					m_pIcon_HardCurrency.transform,
					vOffsetToDoober,
					iAngleOnCircle,
					null,
					m_bShowingResourceDisplayWithMenus ? (int)RALREVAN.TK2D.MTLTK2D.RenderLayer.Menu : -1);
				
				VFXManager.Get.RegisterVFX(pHCDooberEffect);

				m_pAnimatedHCBounce.RunAnimation(JSONData.Get.Tuning_Game.HUDData.HUD_AnimatedHC);

				UpdateWallet_HC();

				AudioManager.Get.PlayAudio(AudioClipContext.EarnHC);
			}
		}
		
		/// <summary>
		/// Re-checks whether the focus point left the view after the camera moved.
		/// bHandleShowAndHide stays false here, so only the scale and alpha of an already visible
		/// focus button change.
		/// </summary>
		public void Notidy_WorldViewChanged()
		{
			if (TutorialManager.Get.ShouldShowTutorialFocus())
			{
				UpdateTutorialFocus(IsTutorialFocusOffScreen());
			}
		}

		//should be called each frame if the Display is onscreen
		public void UpdateWorldObjectCounts()
		{
			// The object text is read at every call, so this also guards against running before
			// Create or after PositionParent is gone.
			if (PositionParent != null && m_pText_Objects.IsShowing())
			{
				// A shared builder, so the string is copied out with ToString before anything else
				// can reuse it. Each row reads in-view count / total, for example "O: 12 / 340".
				StringBuilder sb = RALREVAN.Util.Text.GetSharedStringBuilder();

				sb.Append("O: ").Append(RALREVAN.WB2D.WorldCuller.Get.NumberOfWorldObjectsInView).Append(" / ").Append(RALREVAN.WB2D.WorldObjectManager.Get.WorldObjectCount).Append("\n");
				sb.Append("P: ").Append(RALREVAN.WB2D.WorldCuller.Get.NumberOfPersonsInView).Append(" / ").Append(PersonManager.Get.PersonCount).Append("\n");
				sb.Append("C: ").Append(RALREVAN.WB2D.WorldCuller.Get.NumberOfCarsInView).Append(" / ").Append(CarManager.Get.CarCount).Append("\n");

				m_pText_Objects.SetText(sb.ToString());
			}
		}
		
		/// <summary>
		/// Forwards directly to the level bar; bCatchUpImmediately is passed through unchanged.
		/// </summary>
		public void UpdateXPDisplay(bool bForceUpdate = false, bool bCatchUpImmediately = false)
		{
			m_pLevelBar.UpdateXPDisplay(bForceUpdate, bCatchUpImmediately);
		}

		public void ToggleDebugInfo()
		{
			m_pText_Objects.ToggleShow();
			m_pText_GameTime.ToggleShow();
		}

		/// <summary>
		/// Returns an unstarted iterator; the caller must run it as a coroutine for anything to
		/// happen.
		/// </summary>
		public IEnumerator TransitionOff(float fInterpolationTime)
		{
			return Transition(false, fInterpolationTime);
		}

		public IEnumerator TransitionOn(float fInterpolationTime)
		{
			return Transition(true, fInterpolationTime);
		}

		public override void Update(float fDeltaTime)
		{
			// Base update runs first so scripted presentations advance before HUD state is
			// evaluated.
			base.Update(fDeltaTime);

			// The game time is truncated to whole seconds and formatted HH_MM_SS.
			if (PositionParent != null)
			{
				if (m_pText_GameTime.IsShowing())
				{
					m_pText_GameTime.SetText(
						RALREVAN.Util.Text.GetTimeText(
							(int)GameTimeManager.Get.GetGameTimeOfDay(), 
							RALREVAN.Util.Text.TimeFormat.HH_MM_SS));
				}
				
				m_pLevelBar.Update(fDeltaTime);
			}

			// This call guards itself, so it sits outside the PositionParent check.
			UpdateWorldObjectCounts();

			// All visibility polling runs only in the home world with a live parent. Elsewhere,
			// widgets keep whatever state they last had.
			if (GameLogic.Get.IsInHomeWorld() && PositionParent != null)
			{
				// Roll features unlock once the "xp" level reaches the tuned minimum; it is read
				// once and reused by the badge and roll HUD checks below.
				bool bDiceRollUnlocked = JSONData.Get.Tuning_Game.DiceRollConstraints.MinimumLevelRequired <= RALREVAN.WB.LevelManager.Get.GetLevel("xp");

				// Update the dice icon visibility if the HUD is supposed to be displayed
				if(Dalvatia.DiceRollManager.Get.ShouldShowHUDDisplay())
				{
					if( Dalvatia.DiceRollManager.Get.IsRollReady() && bDiceRollUnlocked )
						m_pSprite_RollAvailable.Show();
					else
						m_pSprite_RollAvailable.Hide();
				}

				// Show/Hide the travel ticket currency
				if( RALREVAN.WB.LevelManager.Get.GetLevel("xp") >= LandmarkSpecManager.Get.GetLandmarkSpec("Airport").LevelUnlocked && RALREVAN.FeaturesManager.Get.IsFeatureEnabled("TravelTickets") )
                {
                    m_pSprite_SpecialCurrency.Show();
                    m_pButton_SpecialCurrency.Show();
                }
                else
                {
                    m_pSprite_SpecialCurrency.Hide();
                    m_pButton_SpecialCurrency.Hide();
                }

                // While a social transition is scaling the main button, showing or hiding it here
                // would fight that fade, so this step is skipped.
                if (!m_bMainButtonModificationInProgress)
				{
		            //show Array Menu button as needed
		            if (TutorialManager.Get.ShouldDisplayArrayMenu())
		            {
			            //N.B.: Overlays are not scaled by transitions
			            m_pButton_MainMenu.Show();
			            m_pOverlay_MainMenu.Show();
		            }
		            else
		            {
			            //N.B.: Overlays are not scaled by transitions
			            m_pButton_MainMenu.Hide();
			            m_pOverlay_MainMenu.Hide();
		            }
				}

				// The timer advances only after Notify_WorldStartupFinished has set it to 0 or
				// more.
				if (m_fAllowNewIconDelayTimer >= 0f)
				{
					m_fAllowNewIconDelayTimer += fDeltaTime;
				}

				if (!m_bInventoryButtonModificationInProgress)
				{
					if (!m_bShowingNewIcon)
					{
						// The icon can appear only after the startup delay, with the vault button
						// visible, the inventory menu closed and no object-placement tool active.
						if ( m_fAllowNewIconDelayTimer >= JSONData.Get.Menus_Game.HUD.NewCardIndicatorDelayAfterWorldStartUp &&
						     m_pButton_CardInventory.IsShowing() && 
						     !Menu_Inventory.Get.Showing && 
						     !ToolManager.Get.IsToolActive<Tool_PlaceObject>())
				        {
							// && binds tighter than ||. So either new cards exist with neither the
							// tutorial nor the message manager blocking them, or a forced card id
							// is set; one of the two is enough.
							if (CardInventory.Get.AnyNewCards() && !TutorialManager.Get.ShouldSuppressNewCardIndicators() && TutorialMessageManager.Get.ShouldShowNewCardIndicator() ||
								TutorialManager.Get.GetCardSpecIDForForcedNewIndicator() != null)
					        {
								PresentNewIcon(true);
					        }
						}
					}
					else
					{
						// Leaves are immediate when the button is hidden, the inventory is open or
						// placement is active. Otherwise the icon hides once the reasons to show
						// it are gone, but a forced card id keeps it up.
						if (!m_pButton_CardInventory.IsShowing() || 
						    Menu_Inventory.Get.Showing || 
						    ToolManager.Get.IsToolActive<Tool_PlaceObject>())
					    {
							PresentNewIcon(false);
					    }
						else if (!CardInventory.Get.AnyNewCards() || 
						         TutorialManager.Get.ShouldSuppressNewCardIndicators() || 
						         !TutorialMessageManager.Get.ShouldContinueShowingNewCardIndicator())
						{
							if (TutorialManager.Get.GetCardSpecIDForForcedNewIndicator() == null)
							{
								PresentNewIcon(false);
							}
						}
					}
				}
				
	            //show roll hud if the user has progressed past the roll button tutorial
	            if (TutorialManager.Get.ShouldDisplayRollHUD() && bDiceRollUnlocked)
	            {
		            ShowRollHUD();
	            }
	            else
	            {
		            HideRollHUD();
	            }

	            //show vault if the user has progressed past its tutorial
	            if (TutorialManager.Get.ShouldDisplayVaultButton())
	            {
					ShowVaultButton();
	            }
	            else
	            {
					HideVaultButton();
	            }

	            //show both the bottom and top part of the HUD resource stuff
	            if (TutorialManager.Get.ShouldShowResourceDisplay())
	            {
					ShowResourceStoreDisplay();
	            }
	            else
	            {
					HideResourceStoreDisplay();
	            }

	            //show xp bar if the user has progressed past its tutorial
	            if (TutorialManager.Get.ShouldShowLevelBarDisplay())
	            {
					ShowLevelBar();
	            }
	            else
	            {
	                HideLevelBar();
	            }

				//blink main menu as needed
				//N.B.: != Showing doesn't work because it will Show Arrow when we are obscured by IAP Purchase Success,
				//	Social Add Success, etc.

				if ( !m_bPulsingMain && TutorialManager.Get.ShouldPulseArrayAndShowArrow() && !m_bTransitionedOff &&
						!Menu_Main.Get.Showing && !Menu_Social.Get.Showing && TutorialMessageManager.Get.ShouldShowTutorialIndicator(c_strIndicatorMessageContext) )
				{
					StartAnimateView(m_pButton_MainMenu.transform, JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["HUD_Main_Pulse"].AnimationConfig);
					
					JSON_Tuning_Game.Tuning_Tutorial.Tuning_TutorialHelp_SpriteAnimation pSprAnimData = 
						JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["HUD_Array_Arrow"];
					CreateAnimatedSprite(pSprAnimData.SpriteConfig, pSprAnimData.AnimationConfig, (int)SpriteDepth.TutorialArrow);
					
					TutorialMessageManager.Get.AddTutorialIndicator(c_strIndicatorMessageContext);
	                m_bPulsingMain = true;
				}
				else if (m_bPulsingMain && (!TutorialManager.Get.ShouldPulseArrayAndShowArrow() || 
											Menu_Main.Get.Showing || Menu_Social.Get.Showing || 
											!TutorialMessageManager.Get.ShouldContinueShowingTutorialIndicator()))
				{
					StopAnimateView(m_pButton_MainMenu.transform);
					
					JSON_Tuning_Game.Tuning_Tutorial.Tuning_TutorialHelp_SpriteAnimation pSprAnimData = 
						JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["HUD_Array_Arrow"];
					DestroySprite(pSprAnimData.SpriteConfig);
					
					TutorialMessageManager.Get.RemoveTutorialIndicator(c_strIndicatorMessageContext);
	                m_bPulsingMain = false;
					
				}

				// Runs even while the icon is hidden, so the bounce phase keeps advancing.
				// Example: with a 1.5 s duration and the timer at 3.7 s, both curves are evaluated
				// at 0.7 and multiply the base icon scale.
				if (m_pSprite_NewIcon != null)
				{
					m_fNewIconBounceTimer += fDeltaTime;
					float fNewIconBounceTimer_Current = m_fNewIconBounceTimer % JSONData.Get.Tuning_Game.Menus.NewIcon_BounceDuration;
					Vector2 vScale_New = JSONData.Get.Menus_Game.HUD.Scale_NewIcon.V2;
					vScale_New.x *= InspectorTuning.Get.GetCurve(JSONData.Get.Menus_Game.HUD.Curve_ScaleX_NewIcon).Evaluate(fNewIconBounceTimer_Current);
					vScale_New.y *= InspectorTuning.Get.GetCurve(JSONData.Get.Menus_Game.HUD.Curve_ScaleY_NewIcon).Evaluate(fNewIconBounceTimer_Current);
					m_pSprite_NewIcon.SetScaleXY( vScale_New );

					// Rotation per frame is RotationSpeed_InDeg times the frame time, so the spin
					// speed does not depend on frame rate.
					m_pSprite_Rays.Rotate_Degrees(JSONData.Get.Menus_Game.HUD.RotationSpeed_InDeg * fDeltaTime);
				}

				// Tutorial Focus
				if (TutorialManager.Get.ShouldShowTutorialFocus() && !m_pButton_TutorialFocus.IsShowing())
				{
					m_bShowingTutorialFocus = false;
					UpdateTutorialFocus(IsTutorialFocusOffScreen(), true);
				}
				else if (!TutorialManager.Get.ShouldShowTutorialFocus() && m_pButton_TutorialFocus.IsShowing() && m_bShowingTutorialFocus)
				{
					m_bShowingTutorialFocus = false;
					RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_Transition_TutorialFocus(false, true)));
				}

				// Roll button
				if (m_pButton_Roll != null)
				{
					if (TutorialManager.Get.ShouldPulseDiceRollButton())
					{
						// start pulsing
						if (GetAnimationDataForTransform(m_pButton_Roll.transform) == null)
						{
							StartAnimateView(m_pButton_Roll.transform, JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["HUD_DiceRoll_Pulse"].AnimationConfig);
						}
					}
					else
					{
						// stop pulsing
						if (GetAnimationDataForTransform(m_pButton_Roll.transform) != null)
						{
							StopAnimateView(m_pButton_Roll.transform);
						}
					}
				}
			}
			// The bounces and lagged counters advance only while the HUD is showing. Wallet text
			// is rewritten only while a counter is still catching up.
			if (Showing)
			{
				m_pAnimatedSCBounce.Update(fDeltaTime);
				m_pAnimatedHCBounce.Update(fDeltaTime);
				m_pAnimatedXPBounce.Update(fDeltaTime);

				// Animate the currency amounts =======
				if (!m_pSCAmount.IsCaughtUp())
				{
					m_pSCAmount.Update(fDeltaTime);

					UpdateWallet_SCDisplay();
				}

				if (!m_pHCAmount.IsCaughtUp())
				{
					m_pHCAmount.Update(fDeltaTime);

					UpdateWallet_HCDisplay();
				}
			}
		}
		
		//vault button is created in Create Method; this function is for Positining it externally
		public void SetCardInventoryPos(Vector2 vPos)
		{
			m_pButton_CardInventory.SetPositionXY( vPos );
		}
		
		public void ShowVaultButton()
		{
			m_pButton_CardInventory.Show();
			m_pOverlay_CardInventory.Show();
		}

		public void HideVaultButton()
		{
			m_pButton_CardInventory.Hide();
			m_pOverlay_CardInventory.Hide();
		}

		//for pulsing the vault button in a tutorial
		public void PulseVaultButton(RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ViewAnimationConfig pConfig)
		{
			StartAnimateView(m_pButton_CardInventory.transform, pConfig);
			StartAnimateView(m_pOverlay_CardInventory.transform, pConfig);
			StartAnimateView(m_pSprite_NewIcon.transform, pConfig);
		}

		public void StopPulseVaultButton()
		{
			StopAnimateView(m_pButton_CardInventory.transform);
			StopAnimateView(m_pOverlay_CardInventory.transform);
			StopAnimateView(m_pSprite_NewIcon.transform);
		}

		//hook up the xp bar with the tutorial
		public void SetShowDisplayLevel(bool bShowDisplayLevel)
		{
			m_pLevelBar.SetShowDisplayLevel(bShowDisplayLevel);
		}
		
		public void SetShowXPRatio(bool bShowXPRatio)
		{
			m_pLevelBar.SetShowUserXPRatio(bShowXPRatio);
		}
		
		
		public void SetShowRemainingXP(bool bShowRemaining)
		{
			m_pLevelBar.SetShowRemaining(bShowRemaining);
		}


		/// <summary>
		/// Adds the level bar root's local position to the icon's position to get its on-screen
		/// spot.
		/// </summary>
		public Vector2 GetXPIconScreenPosition()
		{
			return m_pLevelBar.RootObject.transform.GetLocalPositionXY() + m_pLevelBar.UserLevelIcon.GetPositionXY();
		}

		public Vector2 GetSCIconScreenPosition()
		{
			return m_pIcon_SoftCurrency.GetPositionXY();
		}

		public Vector2 GetHCIconScreenPosition()
		{
			return m_pIcon_HardCurrency.GetPositionXY();
		}

		/// <summary>
		/// Fading off disables the store colliders before the fade so taps are refused during it;
		/// fading on enables them only after the fade ends. The do-while body runs at least once,
		/// so even a zero time applies one alpha step.
		/// </summary>
		public IEnumerator Handle_Transition_ResourceStoreDisplay(bool bOn, float fTransitionTime)
		{
			if (!bOn)
			{
				Transition_ResourceStoreDisplay_Off();
			}
			
			//do the transition
			Progressor_0to1 pProg = new Progressor_0to1(fTransitionTime);
			do
			{
				pProg.Update( RALREVANEngine.Get.DeltaTime );
				float fRatio = (bOn) ? (pProg.Progress) : (1 - pProg.Progress);
				
				Transition_ResourceStoreDisplay_Alpha(fRatio);

				yield return RALREVAN.CoroutineCaches.NextFrame;
			}
			while (!pProg.Finished);
			
			if (bOn)
			{
				Transition_ResourceStoreDisplay_On();
			}
		}

		/// <summary>
		/// Same off-first, on-last collider order as the store display, applied to the vault
		/// button, overlay, new icon and rays.
		/// </summary>
		public IEnumerator Handle_Transition_VaultDisplay(bool bOn, float fTransitionTime)
		{
			if (!bOn)
			{
				Transition_VaultDisplay_Off();
			}
			
			//do the transition
			Progressor_0to1 pProg = new Progressor_0to1(fTransitionTime);
			do
			{
				pProg.Update( RALREVANEngine.Get.DeltaTime );
				float fRatio = (bOn) ? (pProg.Progress) : (1 - pProg.Progress);
				
				Transition_VaultDisplay_Alpha(fRatio);

				yield return RALREVAN.CoroutineCaches.NextFrame;
			}
			while (!pProg.Finished);
			
			if (bOn)
			{
				Transition_VaultDisplay_On();
			}
		}
		
		/// <summary>
		/// The level bar's experience button is disabled before a fade off and enabled after a fade
		/// on.
		/// </summary>
		public IEnumerator Handle_Transition_LevelBar(bool bOn, float fTransitionTime)
		{
			if (!bOn)
			{
				Transition_LevelBar_Off();
			}
			
			//do the transition
			Progressor_0to1 pProg = new Progressor_0to1(fTransitionTime);
			do
			{
				pProg.Update( RALREVANEngine.Get.DeltaTime );
				float fRatio = (bOn) ? (pProg.Progress) : (1 - pProg.Progress);
				
				Transition_LevelBar_Alpha(fRatio);
				
				yield return RALREVAN.CoroutineCaches.NextFrame;
			}
			while (!pProg.Finished);
			
			if (bOn)
			{
				Transition_LevelBar_On();
			}
		}

		/// <summary>
		/// The main button has no Transition_ helpers, so its collider and the alpha of its button
		/// and overlay are handled inline.
		/// </summary>
		public IEnumerator Handle_Transition_MainButton(bool bOn, float fTransitionTime)
		{
			if (!bOn)
			{
				m_pButton_MainMenu.DisableCollider();
			}
			
			//do the transition
			Progressor_0to1 pProg = new Progressor_0to1(fTransitionTime);
			do
			{
				pProg.Update( RALREVANEngine.Get.DeltaTime );
				float fRatio = (bOn) ? (pProg.Progress) : (1 - pProg.Progress);
				
				m_pOverlay_MainMenu.SetAlpha(fRatio);
				m_pButton_MainMenu.SetAlpha(fRatio);
				
				yield return RALREVAN.CoroutineCaches.NextFrame;
			}
			while (!pProg.Finished);
			
			if (bOn)
			{
				m_pButton_MainMenu.EnableCollider();
			}
		}

		/// <summary>
		/// Fading on creates a new black full-screen backplate at a depth chosen by mode and fades
		/// it from 0 to fEndAlpha. Fading off fades from its current alpha to fEndAlpha, then
		/// destroys it and restores any depth the mode changed. Fading off expects a backplate from
		/// an earlier on call.
		/// </summary>
		public IEnumerator Handle_Transition_Backplate(bool bOn, float fTransitionTime, float fEndAlpha, string strMode)
		{
			float fStartAlpha;
			if (bOn)
			{
				fStartAlpha = 0f;

				// The mode string must parse to a BackplateMode name; the default branch uses
				// depth 0.
				BackplateMode eMode = strMode.ToEnum<BackplateMode>();
				int iDepth;
				switch (eMode)
				{
					case BackplateMode.LevelBar:
						iDepth = (int)SpriteDepth.HUD_Backplate_LevelBar;
						break;
					case BackplateMode.SCWallet:
						iDepth = (int)SpriteDepth.HUD_Backplate_SCWallet;
						//Extra: this mode needs the display to move up above the rest of the HUD
						m_pParentObject_SCDisplay.transform.SetLocalDepth((int)SpriteDepth.HUD_ResourceDisplay_TutorialSC_Min);
						break;
					case BackplateMode.HouseHotelProgression:
						iDepth = (int)SpriteDepth.HUD_Backplate_Cover;
						break;
					case BackplateMode.DiceRoll:
						iDepth = (int)SpriteDepth.HUD_Backplate_DiceRoll;
						break;
					default:
						iDepth = 0;
						break;
				}

				// Anchored upper left at the origin with the shared full-screen landscape size, so
				// it covers the screen behind anything drawn deeper.
				m_pBackplate = StandardWidgets.Get.CreateSlicedButton(
					null,
					iDepth,
					null,
					null,
					PositionParent.transform,
					tk2dBaseSprite.Anchor.UpperLeft,
					Vector2.zero,
					RALREVAN.TK2D.JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen_Landscape.V2);

				m_pBackplate.SetColor(Color.black);
			}
			else
			{
				// Starting from the current alpha lets a fade off pick up from wherever the fade
				// on ended.
				fStartAlpha = m_pBackplate.GetAlpha();
			}
			
			//do the transition
			Progressor_0to1 pProg = new Progressor_0to1(fTransitionTime);
			do
			{
				pProg.Update( RALREVANEngine.Get.DeltaTime );
				
				float fAlpha = RALREVAN.Util.Math.GetInterpolatedValue(fStartAlpha, fEndAlpha, pProg.Progress);
				m_pBackplate.SetAlpha(fAlpha);
				
				yield return RALREVAN.CoroutineCaches.NextFrame;
			}
			while (!pProg.Finished);
			
			// Teardown waits until the fade finishes so the plate does not vanish mid-fade.
			if (!bOn)
			{
				MTLTK2D.SafeDestroy(ref m_pBackplate);

				BackplateMode eMode = strMode.ToEnum<BackplateMode>();
				switch (eMode)
				{
					case BackplateMode.LevelBar:
					case BackplateMode.HouseHotelProgression:
					case BackplateMode.DiceRoll:
						break;
					// Undoes the raised depth set for SCWallet mode; the other modes changed
					// nothing to undo.
					case BackplateMode.SCWallet:
						m_pParentObject_SCDisplay.transform.SetLocalDepth((int)SpriteDepth.HUD_ResourceDisplay_SC_Min);
						break;
				}
			}
		}

		/// <summary>
		/// The roll button's collider is disabled before a fade off and enabled after a fade on;
		/// the badge fades along with it.
		/// </summary>
		public IEnumerator Handle_Transition_RollHUD(bool bOn, float fTransitionTime)
		{
			if (!bOn)
			{
				Transition_RollDisplay_Off();
			}

			// do the transition
			Progressor_0to1 pProg = new Progressor_0to1(fTransitionTime);
			do
			{
				pProg.Update( RALREVANEngine.Get.DeltaTime );
				float fRatio = (bOn) ? (pProg.Progress) : (1 - pProg.Progress);

				Transition_RollDisplay_Alpha(fRatio);

				yield return RALREVAN.CoroutineCaches.NextFrame;
			}
			while (!pProg.Finished);
			
			if (bOn)
			{
				Transition_RollDisplay_On();
			}
		}
		
		/// <summary>
		/// The null check lets this be called before Create or after Destroy.
		/// </summary>
		public void PulseLevelBarDisplay(bool bOn)
		{
			if (m_pLevelBar != null)
			{
				// make the level bar display go invisible/visible
				m_pLevelBar.PulseDisplay(bOn);
			}
		}

		public void StartScriptedPresentation(string strPresentationContext)
		{
			// Looks up the presentation config by context name and hands it to the base class.
			CreateScriptedPresentation(JSONData.Get.Menus_Game.HUD.ScriptedPresentationConfigs[strPresentationContext]);
		}

		public void StopCurrentScriptedPresentation()
		{
			StopScriptedPresentation();
		}

		/// <summary>
		/// Has an effect only while Showing. It moves every currency widget to the given layer,
		/// which defaults to Menu; store buttons and decals exist only with IAP, hence the checks.
		/// </summary>
		public void SetResourceDisplayRenderLayer(int iRenderLayer = (int)RALREVAN.TK2D.MTLTK2D.RenderLayer.Menu)
		{
			if (Showing)
			{
				// Once set, collect effects pick the Menu layer; see the doober handlers.
				m_bShowingResourceDisplayWithMenus = true;

				if (m_pBackground_Resources_SoftCurrency != null)
				{
					m_pBackground_Resources_SoftCurrency.SetLayer(iRenderLayer);
				}
				if (m_pIcon_SoftCurrency != null)
				{
					m_pIcon_SoftCurrency.SetLayer(iRenderLayer);
				}
				if (m_pText_SoftCurrency != null)
				{
					m_pText_SoftCurrency.SetLayer(iRenderLayer);
				}
				if (m_pButton_ResourceStore_SoftCurrency != null)
				{
					m_pButton_ResourceStore_SoftCurrency.SetLayer(iRenderLayer);
				}
				if (m_pOverlay_ResourceStore_SoftCurrency != null)
				{
					m_pOverlay_ResourceStore_SoftCurrency.SetLayer(iRenderLayer);
				}

				if (m_pBackground_Resources_HardCurrency != null)
				{
					m_pBackground_Resources_HardCurrency.SetLayer(iRenderLayer);
				}
				if (m_pIcon_HardCurrency != null)
				{
					m_pIcon_HardCurrency.SetLayer(iRenderLayer);
				}
				if (m_pText_HardCurrency != null)
				{
					m_pText_HardCurrency.SetLayer(iRenderLayer);
				}
				if (m_pButton_ResourceStore_HardCurrency != null)
				{
					m_pButton_ResourceStore_HardCurrency.SetLayer(iRenderLayer);
				}
				if (m_pOverlay_ResourceStore_HardCurrency != null)
				{
					m_pOverlay_ResourceStore_HardCurrency.SetLayer(iRenderLayer);
				}
                if(m_pButton_SpecialCurrency != null )
                {
                    m_pButton_SpecialCurrency.SetLayer(iRenderLayer);
                }
                if(m_pSprite_SpecialCurrency != null )
                {
                    m_pSprite_SpecialCurrency.SetLayer(iRenderLayer);
                }
			}
		}

		/// <summary>
		/// Returns the currency widgets to the Game_HUD layer through the same path, so it also
		/// requires Showing.
		/// </summary>
		public void ResetResourceDisplayRenderLayer()
		{
			SetResourceDisplayRenderLayer((int)RALREVAN.TK2D.MTLTK2D.RenderLayer.Game_HUD);
		}

		//these transition the upper left system: Array Menu, Vault, Roll Button, etc.
		public void Notify_SocialMenuDisplayed()
		{
			float fTransitionTime = JSONData.Get.Menus_Game.HUD.Time_SocialDisplayDisappear;

			if (m_pButton_MainMenu != null)
			{
				RALREVANEngine.Get.SafeStopCoroutine(ref m_corMainButtonTransition);
				// A stopped transition never reaches its own cleanup, so the flag and the collider
				// it disabled are restored here before restarting.
				m_bMainButtonModificationInProgress = false;
				m_pButton_MainMenu.EnableCollider();

				// The assignment inside the call stores the tracked handle so the next
				// notification can stop it.
				RALREVANEngine.Get.StartCoroutine(
						m_corMainButtonTransition = TrackCoroutine(
								Transition_SocialDisplayImpl(m_pButton_MainMenu, m_pOverlay_MainMenu, fTransitionTime, true, true)));
			}

			if (m_pButton_CardInventory != null)
			{
				RALREVANEngine.Get.SafeStopCoroutine(ref m_corInventoryButtonTransition);
				m_bInventoryButtonModificationInProgress = false;
				m_pButton_CardInventory.EnableCollider();
				
				RALREVANEngine.Get.StartCoroutine(
						m_corInventoryButtonTransition = TrackCoroutine(
								Transition_SocialDisplayImpl(m_pButton_CardInventory, m_pOverlay_CardInventory, fTransitionTime, true, false)));
			}
		}
		
		/// <summary>
		/// Mirror of Notify_SocialMenuDisplayed using the appear time and direction.
		/// </summary>
		public void Notify_SocialMenuClosed()
		{
			float fTransitionTime = JSONData.Get.Menus_Game.HUD.Time_SocialDisplayAppear;

			if (m_pButton_MainMenu != null)
			{
				RALREVANEngine.Get.SafeStopCoroutine(ref m_corMainButtonTransition);
				m_bMainButtonModificationInProgress = false;
				m_pButton_MainMenu.EnableCollider();

				RALREVANEngine.Get.StartCoroutine(
						m_corMainButtonTransition = TrackCoroutine(
								Transition_SocialDisplayImpl(m_pButton_MainMenu, m_pOverlay_MainMenu, fTransitionTime, false, true)));
			}
			
			if (m_pButton_CardInventory != null)
			{
				RALREVANEngine.Get.SafeStopCoroutine(ref m_corInventoryButtonTransition);
				m_bInventoryButtonModificationInProgress = false;
				m_pButton_CardInventory.EnableCollider();
				
				RALREVANEngine.Get.StartCoroutine(
						m_corInventoryButtonTransition = TrackCoroutine(
								Transition_SocialDisplayImpl(m_pButton_CardInventory, m_pOverlay_CardInventory, fTransitionTime, false, false)));
			}
		}

		public void Notify_WorldStartupFinished()
		{
			// Starts the delay timer that gates the new-card indicator in Update.
			m_fAllowNewIconDelayTimer = 0f;
		}

		//these are an implementation of a virtual function
		protected override int GetDepth(string strDepth)
		{
			// Parses the depth name into SpriteDepth, so names must match its members.
			return (int)(strDepth.ToEnum<SpriteDepth>());
		}

		//*************************************************
		//  Roll HUD related
		//*************************************************
		void ShowRollHUD()
		{
			if (!m_bShowingRollHUD)
			{
				m_pButton_Roll.Show();
				m_pSprite_RollAvailable.Show();
				m_pButton_Roll.EnableCollider();
				m_bShowingRollHUD = true;
			}
		}

		void HideRollHUD()
		{
			if (m_bShowingRollHUD)
			{
				m_pButton_Roll.Hide();
				m_pSprite_RollAvailable.Hide();
				m_pButton_Roll.DisableCollider();
				m_bShowingRollHUD = false;
			}
		}

		/// <summary>
		/// The badge is placed at the button's position plus a configured offset and registered
		/// with the button's press animation.
		/// </summary>
		void CreateRollHUD()
		{
			m_bShowingRollHUD = true;

			m_pButton_Roll = TK2DFactory.Get.CreateButton(
				null, 
				JSONData.Get.Menus_Game.HUD.Asset_Button_Roll_Normal,
				JSONData.Get.Menus_Game.HUD.Asset_Button_Roll_Pressed,
				null, null,
 				(int)SpriteDepth.HUD_Button_DiceRoll,
				OnDown_All, 
				null, null, 
				null,
				OnClick_Roll,
				PositionParent.transform);

			m_pButton_Roll.SetPositionXY(JSONData.Get.Menus_Game.HUD.Pos_Button_Roll.V2);

			// Create the 'Roll Available' icon
			m_pSprite_RollAvailable = TK2DFactory.Get.CreateSprite((string)null, JSONData.Get.Menus_Game.HUD.Asset_RollAvailableIcon, (int)SpriteDepth.HUD_ButtonOverlay_DiceRoll, PositionParent.transform);
			m_pSprite_RollAvailable.SetPositionXY(JSONData.Get.Menus_Game.HUD.Pos_Button_Roll.V2 + JSONData.Get.Menus_Game.HUD.Offset_RollAvailableIcon.V2);
			m_pSprite_RollAvailable.SetScaleXY(JSONData.Get.Menus_Game.HUD.Scale_RollAvailableIcon.V2);

			m_pButton_Roll.RegisterAnimation("Default", m_pSprite_RollAvailable.transform, true);
		}

		//*************************************************
		//  Create Functuions
		//*************************************************
		void CreateResourceStoreHUD()
		{
			bool isIAPEnabled = FeaturesManager.Get.IsFeatureEnabled("IAP");

			Vector2 vPos_Root_SC = JSONData.Get.Menus_Game.HUD.Pos_SoftCurrencyDisplay.V2;
			Vector2 vPos_Root_HC = JSONData.Get.Menus_Game.HUD.Pos_HardCurrencyDisplay.V2;

			//SOFT CURRENCY STORE DISPLAY
			m_pParentObject_SCDisplay = MTLTK2D.Get.CreateEmptyGameObject("SC Parent", PositionParent);
			m_pParentObject_SCDisplay.transform.SetLocalDepth((int)SpriteDepth.HUD_ResourceDisplay_SC_Min);

			//-------- background --------
			JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig pSliceConfig;
			pSliceConfig = JSONData.Get.Menus_Game.HUD.SpriteConfig_Background_SoftCurrency;
			// The literal 5 equals ResourceDisplay_LocalSpriteDepth.Background.
			m_pBackground_Resources_SoftCurrency = TK2DFactory.Get.CreateSlicedSprite
			(
				null,
				pSliceConfig.Asset,
				pSliceConfig.Borders,
				5,
				m_pParentObject_SCDisplay.transform
			);
			// The anchor is set before the size and position so both are applied relative to it.
			m_pBackground_Resources_SoftCurrency.anchor = pSliceConfig.Anchor;
			m_pBackground_Resources_SoftCurrency.SetDimensions(pSliceConfig.Size.V2);
			m_pBackground_Resources_SoftCurrency.SetPositionXY(vPos_Root_SC + pSliceConfig.Pos.V2);
			//-------- button --------
			JSON_AssetMap_TK2D.JSON_ButtonConfig pButtonConfig;
			// The store buttons and decals exist only with IAP enabled, so other paths null-check
			// them.
			if (isIAPEnabled)
			{
				pButtonConfig = JSONData.Get.Menus_Game.HUD.ButtonConfig_ResourceStore_SoftCurrency;
				m_pButton_ResourceStore_SoftCurrency = TK2DFactory.Get.CreateButton
				(
					null,
					pButtonConfig.Asset_Normal,
					pButtonConfig.Asset_Pressed,
					null, null,
					(int)ResourceDisplay_LocalSpriteDepth.Button,
					OnDown_All, 
					null, null, 
					null,
					OnClick_ResourceStore_Money,
					m_pParentObject_SCDisplay.transform
				);
				m_pButton_ResourceStore_SoftCurrency.SetPositionXY( vPos_Root_SC + pButtonConfig.Pos.V2 );

				//-------- decal --------
				m_pOverlay_ResourceStore_SoftCurrency = TK2DFactory.Get.CreateSprite
				(
					null,
					pButtonConfig.Asset_Decal,
					(int)ResourceDisplay_LocalSpriteDepth.ButtonDecal,
					m_pParentObject_SCDisplay.transform
				);
				m_pOverlay_ResourceStore_SoftCurrency.SetPositionXY( vPos_Root_SC + pButtonConfig.Pos.V2 + pButtonConfig.Offset_Decal.V2);

				m_pButton_ResourceStore_SoftCurrency.RegisterAnimation("Default", m_pOverlay_ResourceStore_SoftCurrency.transform);
			}
			//-------- text --------
			RALREVAN.TK2D.RALREVANText.JSON_TextConfig pTextConfig = JSONData.Get.Menus_Game.HUD.TextConfig_SoftCurrency;
			m_pText_SoftCurrency = new RALREVAN.TK2D.RALREVANText
			(
				pTextConfig,
				(int)ResourceDisplay_LocalSpriteDepth.Text,
				m_pParentObject_SCDisplay.transform,
				MTLTK2D.Get.CurrentRenderLayer
			);
			m_pText_SoftCurrency.SetPositionXY( vPos_Root_SC + pTextConfig.Pos.V2 );

			//-------- icon --------
			m_pIcon_SoftCurrency = TK2DFactory.Get.CreateSprite(
				null,
				ResourceSpecManager.Get.GetAsset("sc", "HUD Icon"),
				0,
				m_pParentObject_SCDisplay.transform
			);


			//HARD CURRENCY STORE DISPLAY
			m_pParentObject_HCDisplay = MTLTK2D.Get.CreateEmptyGameObject("HC Parent", PositionParent);
			m_pParentObject_HCDisplay.transform.SetLocalDepth((int)SpriteDepth.HUD_ResourceDisplay_HC_Min);
			
			//-------- background --------
			pSliceConfig = JSONData.Get.Menus_Game.HUD.SpriteConfig_Background_HardCurrency;
			m_pBackground_Resources_HardCurrency = TK2DFactory.Get.CreateSlicedSprite
			(
				null,
				pSliceConfig.Asset,
				pSliceConfig.Borders,
				5,
				m_pParentObject_HCDisplay.transform
			);
			m_pBackground_Resources_HardCurrency.anchor = pSliceConfig.Anchor;
			m_pBackground_Resources_HardCurrency.SetDimensions(pSliceConfig.Size.V2);
			m_pBackground_Resources_HardCurrency.SetPositionXY(vPos_Root_HC + pSliceConfig.Pos.V2);
			//-------- button --------
			if (isIAPEnabled)
			{
				pButtonConfig = JSONData.Get.Menus_Game.HUD.ButtonConfig_ResourceStore_HardCurrency;
				m_pButton_ResourceStore_HardCurrency = TK2DFactory.Get.CreateButton(null, 
				                                                               pButtonConfig.Asset_Normal,
				                                                               pButtonConfig.Asset_Pressed,
				                                                               null, null,
				                                                               (int)ResourceDisplay_LocalSpriteDepth.Button,
				                                                               OnDown_All, 
				                                                               null, null, 
				                                                               null,
				                                                               OnClick_ResourceStore_Diamonds,
					                                                           m_pParentObject_HCDisplay.transform);
				m_pButton_ResourceStore_HardCurrency.SetPositionXY( vPos_Root_HC + pButtonConfig.Pos.V2 );

				//-------- decal --------
				m_pOverlay_ResourceStore_HardCurrency = TK2DFactory.Get.CreateSprite
				(
					null,
					pButtonConfig.Asset_Decal,
					(int)ResourceDisplay_LocalSpriteDepth.ButtonDecal,
					m_pParentObject_HCDisplay.transform
				);
				m_pOverlay_ResourceStore_HardCurrency.SetPositionXY( vPos_Root_HC + pButtonConfig.Pos.V2 + pButtonConfig.Offset_Decal.V2);

				m_pButton_ResourceStore_HardCurrency.RegisterAnimation("Default", m_pOverlay_ResourceStore_HardCurrency.transform);
			}

			pTextConfig = JSONData.Get.Menus_Game.HUD.TextConfig_HardCurrency;
			m_pText_HardCurrency = new RALREVAN.TK2D.RALREVANText
			(
				pTextConfig,
				(int)ResourceDisplay_LocalSpriteDepth.Text,
				m_pParentObject_HCDisplay.transform,
				MTLTK2D.Get.CurrentRenderLayer
			);
			m_pText_HardCurrency.SetPositionXY( vPos_Root_HC + pTextConfig.Pos.V2 );
			//-------- icon --------
			m_pIcon_HardCurrency = TK2DFactory.Get.CreateSprite(
				null,
				ResourceSpecManager.Get.GetAsset("hc", "HUD Icon"),
				0,
				m_pParentObject_HCDisplay.transform
			);
		}

		/// <summary>
		/// Formats a resource count minus its pending doober amount, clamped at zero; for example,
		/// 1000 with 1200 pending shows "0".
		/// </summary>
		string GetResourceValueToDisplay(string strResourceCode, ResourceCollection pPendingDoobers)
		{
			long lDisplayAmount = ResourceManager.Get.GetResourceCount(strResourceCode);

			long lPending = pPendingDoobers.GetResourceCount(strResourceCode);

			return RALREVAN.Util.Text.ConvertToStringWithDecimalSeparators(Math.Max(0, lDisplayAmount - lPending));
		}

		/// <summary>
		/// The level bar starts with the level number and the on-bar XP text off and the remaining
		/// XP on; the SetShow methods let tutorials change these.
		/// </summary>
		void CreateXPDisplay()
		{
			m_pLevelBar = new RALREVAN.WB.LevelBar();
			m_pLevelBar.Create(
				PositionParent,
				bShowDisplayLevel: false,
				bShowUserXPTextOnBar: false,
                bShowRemaining: true);
		}

		/// <summary>
		/// Fades the whole HUD. Going off, it disables colliders and sets m_bTransitionedOff before
		/// the fade, so Update's pulse check sees it at once. Going on, it enables colliders and
		/// clears the flag only after the fade ends.
		/// </summary>
		IEnumerator Transition(bool bOn, float fInterpolationTime)
		{
			if (!bOn)
			{
				m_pButton_MainMenu.DisableCollider();
				m_pButton_SpecialCurrency.DisableCollider();

				Transition_LevelBar_Off();
				Transition_RollDisplay_Off();
				Transition_VaultDisplay_Off();
				Transition_ResourceStoreDisplay_Off();

				m_bTransitionedOff = true;
			}
			else
			{
				// The main button and its overlay are not in the per-frame fade. They snap to full
				// alpha when fading on begins and to zero when fading off ends.
				m_pOverlay_MainMenu.SetAlpha(1);
				m_pButton_MainMenu.SetAlpha(1);
			}
			
			//do the transition
			Progressor_0to1 pProg = new Progressor_0to1(fInterpolationTime);
			do
			{
				pProg.Update( RALREVANEngine.Get.DeltaTime );
				float fRatio = (bOn) ? (pProg.Progress) : (1 - pProg.Progress);
				
				Transition_LevelBar_Alpha(fRatio);

				m_pSprite_SpecialCurrency.SetAlpha(fRatio);

                m_pButton_SpecialCurrency.SetAlphaForButtonAndText(fRatio);
			    
				Transition_RollDisplay_Alpha(fRatio);

				Transition_VaultDisplay_Alpha(fRatio);

				Transition_ResourceStoreDisplay_Alpha(fRatio);
				
				yield return RALREVAN.CoroutineCaches.NextFrame;
			}
			while (!pProg.Finished);
			
			if (bOn)
			{
				m_pButton_MainMenu.EnableCollider();
				m_pButton_SpecialCurrency.EnableCollider();

				Transition_LevelBar_On();
				Transition_RollDisplay_On();
				Transition_VaultDisplay_On();
				Transition_ResourceStoreDisplay_On();

				m_bTransitionedOff = false;
			}
			else
			{
				m_pButton_MainMenu.SetAlpha(0);
				m_pOverlay_MainMenu.SetAlpha(0);
			}

		}

		/// <summary>
		/// Only the IAP store buttons have colliders here; the other parts just fade.
		/// </summary>
		void Transition_ResourceStoreDisplay_Off()
		{
			if (m_pButton_ResourceStore_SoftCurrency != null)
			{
				m_pButton_ResourceStore_SoftCurrency.DisableCollider();
			}
			
			if (m_pButton_ResourceStore_HardCurrency != null)
			{
				m_pButton_ResourceStore_HardCurrency.DisableCollider();
			}
		}
		
		void Transition_ResourceStoreDisplay_Alpha(float fRatio)
		{
			if (m_pBackground_Resources_SoftCurrency != null)
			{
				m_pBackground_Resources_SoftCurrency.SetAlpha(fRatio);
			}
			
			if (m_pBackground_Resources_HardCurrency != null)
			{
				m_pBackground_Resources_HardCurrency.SetAlpha(fRatio);
			}
			
			if (m_pText_SoftCurrency != null)
			{
				m_pText_SoftCurrency.SetAlpha(fRatio);
			}
			
			if (m_pIcon_SoftCurrency != null)
			{
				m_pIcon_SoftCurrency.SetAlpha(fRatio);
			}
			
			if (m_pText_HardCurrency != null)
			{
				m_pText_HardCurrency.SetAlpha(fRatio);
			}
			
			if (m_pIcon_HardCurrency != null)
			{
				m_pIcon_HardCurrency.SetAlpha(fRatio);
			}
			
			if (m_pOverlay_ResourceStore_SoftCurrency != null)
			{
				m_pOverlay_ResourceStore_SoftCurrency.SetAlpha(fRatio);
			}
			
			if (m_pOverlay_ResourceStore_HardCurrency != null)
			{
				m_pOverlay_ResourceStore_HardCurrency.SetAlpha(fRatio);
			}
			
			if (m_pButton_ResourceStore_SoftCurrency != null)
			{
				m_pButton_ResourceStore_SoftCurrency.SetAlphaForButtonAndText(fRatio);
			}
			
			if (m_pButton_ResourceStore_HardCurrency != null)
			{
				m_pButton_ResourceStore_HardCurrency.SetAlphaForButtonAndText(fRatio);
			}	
		}
		
		void Transition_ResourceStoreDisplay_On()
		{
			if (m_pButton_ResourceStore_SoftCurrency != null)
			{
				m_pButton_ResourceStore_SoftCurrency.EnableCollider();
			}
			
			if (m_pButton_ResourceStore_HardCurrency != null)
			{
				m_pButton_ResourceStore_HardCurrency.EnableCollider();
			}
		}

		/// <summary>
		/// The background, text and icon are created unconditionally, so only the IAP pieces are
		/// null-checked.
		/// </summary>
		void ShowResourceStoreDisplay()
		{
			m_pBackground_Resources_SoftCurrency.Show();
			m_pBackground_Resources_HardCurrency.Show();

			m_pText_SoftCurrency.Show();
			m_pIcon_SoftCurrency.Show();
			
			m_pText_HardCurrency.Show();
			m_pIcon_HardCurrency.Show();

			if (m_pOverlay_ResourceStore_SoftCurrency != null) m_pOverlay_ResourceStore_SoftCurrency.Show();
			if (m_pOverlay_ResourceStore_HardCurrency != null) m_pOverlay_ResourceStore_HardCurrency.Show();
			
			if (m_pButton_ResourceStore_SoftCurrency != null) m_pButton_ResourceStore_SoftCurrency.Show();
			if (m_pButton_ResourceStore_HardCurrency != null) m_pButton_ResourceStore_HardCurrency.Show();

		}

		void HideResourceStoreDisplay()
		{
			m_pBackground_Resources_SoftCurrency.Hide();
			m_pBackground_Resources_HardCurrency.Hide();
			
			m_pText_SoftCurrency.Hide();
			m_pIcon_SoftCurrency.Hide();
			
			m_pText_HardCurrency.Hide();
			m_pIcon_HardCurrency.Hide();
			
			if (m_pOverlay_ResourceStore_SoftCurrency != null) m_pOverlay_ResourceStore_SoftCurrency.Hide();
			if (m_pOverlay_ResourceStore_HardCurrency != null) m_pOverlay_ResourceStore_HardCurrency.Hide();
			
			if (m_pButton_ResourceStore_SoftCurrency != null) m_pButton_ResourceStore_SoftCurrency.Hide();
			if (m_pButton_ResourceStore_HardCurrency != null) m_pButton_ResourceStore_HardCurrency.Hide();
		}

		/// <summary>
		/// Only the vault button's collider is switched; the overlay, new icon and rays only fade.
		/// </summary>
		void Transition_VaultDisplay_Off()
		{
			m_pButton_CardInventory.DisableCollider();
		}
		
		void Transition_VaultDisplay_Alpha(float fRatio)
		{
			m_pButton_CardInventory.SetAlphaForButtonAndText(fRatio);
			m_pOverlay_CardInventory.SetAlpha(fRatio);
			m_pSprite_NewIcon.SetAlpha(fRatio);
            m_pSprite_Rays.SetAlpha(fRatio);
		}
		
		void Transition_VaultDisplay_On()
		{
			m_pButton_CardInventory.EnableCollider();
		}
		
		void Transition_RollDisplay_Off()
		{
			m_pButton_Roll.DisableCollider();
		}

		void Transition_RollDisplay_Alpha(float fRatio)
		{
			m_pButton_Roll.SetAlphaForButtonAndText(fRatio);
			m_pSprite_RollAvailable.SetAlpha(fRatio);
		}

		void Transition_RollDisplay_On()
		{
			m_pButton_Roll.EnableCollider();
		}


		void Transition_LevelBar_Off()
		{
			m_pLevelBar.DisableExperienceButton();
		}
		
		void Transition_LevelBar_Alpha(float fRatio)
		{
			m_pLevelBar.SetAlpha(fRatio);
		}
		
		void Transition_LevelBar_On()
		{
			m_pLevelBar.EnableExperienceButton();
		}

		void ShowLevelBar()
		{
			m_pLevelBar.Show();
		}

		void HideLevelBar()
		{
			m_pLevelBar.Hide();
		}

		/// <summary>
		/// Acts on changes only: off screen while not shown starts a show, and on screen while
		/// shown starts a hide. The flag flips before the coroutine starts, so a second call in the
		/// same frame starts nothing more.
		/// </summary>
		void UpdateTutorialFocus(bool bTutorialFocusIsOffScreen, bool bHandleShowAndHide = false)
		{
			if (m_bTransitioningTutorialFocus)
			{
				return;
			}

			// Constrain the tutorial focus circle when in the zoomed out view
			if (bTutorialFocusIsOffScreen && !m_bShowingTutorialFocus)
			{
				m_bShowingTutorialFocus = true;
				RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_Transition_TutorialFocus(true, bHandleShowAndHide)));
			}
			else if (!bTutorialFocusIsOffScreen && m_bShowingTutorialFocus)
			{
				m_bShowingTutorialFocus = false;
				RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_Transition_TutorialFocus(false, bHandleShowAndHide)));
			}
		}

		/// <summary>
		/// Scale and alpha both follow the ratio, so the circle grows from nothing as it fades in.
		/// With bHandleShowAndHide false, visibility itself is left unchanged.
		/// </summary>
		IEnumerator Handle_Transition_TutorialFocus(bool bOn, bool bHandleShowAndHide = false)
		{
			m_bTransitioningTutorialFocus = true;

			// Make button visible if turning on
			if (!bOn)
			{
				m_pButton_TutorialFocus.DisableCollider();
			}
			else if (bHandleShowAndHide)
			{
				m_pButton_TutorialFocus.Show();
				if (m_pButtonDecal_TutorialFocus != null)
				{
					m_pButtonDecal_TutorialFocus.Show();
				}
			}

			// do the transition
			Progressor_0to1 pProg = new Progressor_0to1(JSONData.Get.Menus_Game.HUD.Time_Transition_TutorialFocus);
			do
			{
				pProg.Update( RALREVANEngine.Get.DeltaTime );
				float fRatio = (bOn) ? (pProg.Progress) : (1 - pProg.Progress);

				m_pButton_TutorialFocus.SetScaleXY(fRatio);
				m_pButton_TutorialFocus.SetAlpha(fRatio);

				if(m_pButtonDecal_TutorialFocus != null)
				{
					m_pButtonDecal_TutorialFocus.SetScaleXY(fRatio);
					m_pButtonDecal_TutorialFocus.SetAlpha(fRatio);
				}

				yield return RALREVAN.CoroutineCaches.NextFrame;
			}
			while (!pProg.Finished);

			if (bOn)
			{
				m_pButton_TutorialFocus.EnableCollider();
			}
			else if (bHandleShowAndHide)
			{
				m_pButton_TutorialFocus.Hide();
				if (m_pButtonDecal_TutorialFocus != null)
				{
					m_pButtonDecal_TutorialFocus.Hide();
				}
			}

			m_bTransitioningTutorialFocus = false;
		}

		#region On____ Handlers
		/// <summary>
		/// Shared press handler for the HUD buttons; it does nothing.
		/// </summary>
		void OnDown_All(tk2dUIItem pItem)
		{
		}

		/// <summary>
		/// Starts the hold timer. OnCancel_Debug stops it, so the debug menu opens only when the
		/// press is held for HoldDuration_DebugMenu.
		/// </summary>
		void OnDown_Debug(tk2dUIItem pItem)
		{
			m_pDebugCoroutine = TrackCoroutine(HandleDebugPress());
			RALREVANEngine.Get.StartCoroutine(m_pDebugCoroutine);
		}

		void OnCancel_Debug(tk2dUIItem pItem)
		{
			RALREVANEngine.Get.SafeStopCoroutine(ref m_pDebugCoroutine);
		}

		IEnumerator HandleDebugPress()
		{
			yield return new WaitForSeconds(JSONData.Get.Menus_Game.HUD.HoldDuration_DebugMenu);

			RALREVANEngine.Get.StartCoroutine(
					TrackCoroutine(MenuClickHandler.Get.Handle_Click_InGame_Debug()));
		}

		void OnClick_Debug(tk2dUIItem pItem)
		{
			RALREVANEngine.Get.StartCoroutine(
					TrackCoroutine(MenuClickHandler.Get.Handle_Click_InGame_Debug()));
		}
		
		/// <summary>
		/// Tells the tutorial which button was pressed, opens the main menu through the click
		/// handler, and lets a waiting director script continue.
		/// </summary>
		void OnClick_Main(tk2dUIItem pItem)
		{
			TutorialManager.Get.Notify_ButtonPressed("Main");
			RALREVANEngine.Get.StartCoroutine(
					TrackCoroutine(MenuClickHandler.Get.Handle_Click_InGame_Main()));

			DirectorScriptRunner.Get.Notify_ManualContinue();
		}

		void OnClick_Roll(tk2dUIItem pItem)
		{
			// Records the action before opening the dice roll.
			RALREVAN.ActionTracker.Get.TrackAction("EnterDiceRoll");
			RALREVANEngine.Get.StartCoroutine(
					TrackCoroutine(MenuClickHandler.Get.Handle_Click_InGame_Roll()));
		}

		void OnClick_ResourceStore_Money(tk2dUIItem pItem)
		{
			RALREVANEngine.Get.StartCoroutine(
					TrackCoroutine(MenuClickHandler.Get.Handle_Click_InGame_ResourceButton_SoftCurrency()));

			DirectorScriptRunner.Get.Notify_ManualContinue();
		}

		void OnClick_ResourceStore_Diamonds(tk2dUIItem pItem)
		{
			RALREVANEngine.Get.StartCoroutine(
					TrackCoroutine(MenuClickHandler.Get.Handle_Click_InGame_ResourceButton_HardCurrency()));

			DirectorScriptRunner.Get.Notify_ManualContinue();
		}

        void OnClick_SpecialCurrency(tk2dUIItem pItem)
        {
            RALREVANEngine.Get.StartCoroutine(
                    TrackCoroutine(MenuClickHandler.Get.Handle_Click_InGame_SpecialCurrency()));
        }

		void OnClick_CardInventory(tk2dUIItem pItem)
		{
			TutorialManager.Get.Notify_ButtonPressed("Vault");

			RALREVANEngine.Get.StartCoroutine(
					TrackCoroutine(MenuClickHandler.Get.Handle_Click_InGame_CardInventory()));

			DirectorScriptRunner.Get.Notify_ManualContinue();
		}

		void OnClick_TutorialFocus(tk2dUIItem pItem)
		{
			TutorialManager.Get.HandleTutorialFocus();
		}
		#endregion

        /// <summary>
        /// Sets the target to the count minus pending award-on-spawn amounts. For example, 500 with
        /// 120 pending targets 380, and the counter climbs as those doobers are collected. The
        /// target can go below zero, but the display clamps at zero.
        /// </summary>
        void UpdateWallet_SC()
		{
			ResourceCollection pResourcesPendingDoobers = ResourceDooberManager.Get.GetTotalResourcesOfAllAwardOnSpawnDoobers();

			long lPendingResources = pResourcesPendingDoobers.GetResourceCount("sc");
			m_pSCAmount.TrueValue = ResourceManager.Get.GetResourceCount("sc") - lPendingResources;
		}

        /// <summary>
        /// Draws the sc counter's lagged value and resizes the background and moves the icon to fit
        /// it.
        /// </summary>
        void UpdateWallet_SCDisplay()
        {
            UpdateWallet(m_pSCAmount, m_pText_SoftCurrency,
                JSONData.Get.Menus_Game.HUD.SpriteConfig_Background_SoftCurrency.Size.V2,
                JSONData.Get.Menus_Game.HUD.ExtraWidth_Background_SoftCurrency.Float,
                JSONData.Get.Menus_Game.HUD.TextConfig_SoftCurrency,
                m_pBackground_Resources_SoftCurrency,
                JSONData.Get.Menus_Game.HUD.Pos_SoftCurrencyDisplay.V2,
                JSONData.Get.Menus_Game.HUD.Offset_Icon_SoftCurrency.V2,
                m_pIcon_SoftCurrency
            );
        }

        void UpdateWallet_HC()
		{
			ResourceCollection pResourcesPendingDoobers = ResourceDooberManager.Get.GetTotalResourcesOfAllAwardOnSpawnDoobers();
			
			long lPendingResources = pResourcesPendingDoobers.GetResourceCount("hc");
			m_pHCAmount.TrueValue = ResourceManager.Get.GetResourceCount("hc") - lPendingResources;
		}

        void UpdateWallet_HCDisplay()
        {
            UpdateWallet(m_pHCAmount, m_pText_HardCurrency,
                JSONData.Get.Menus_Game.HUD.SpriteConfig_Background_HardCurrency.Size.V2,
                JSONData.Get.Menus_Game.HUD.ExtraWidth_Background_HardCurrency.Float,
                JSONData.Get.Menus_Game.HUD.TextConfig_HardCurrency,
                m_pBackground_Resources_HardCurrency,
                JSONData.Get.Menus_Game.HUD.Pos_HardCurrencyDisplay.V2,
                JSONData.Get.Menus_Game.HUD.Offset_Icon_HardCurrency.V2,
                m_pIcon_HardCurrency
            );
        }

        /// <summary>
        /// Rebuilds only when the formatted text changes. Widths are cached by character count,
        /// measured with digits drawn as '8', so the background width depends only on length and
        /// does not jitter as digits change.
        /// </summary>
        static void UpdateWallet(RALREVAN.LaggedDouble lfAmount, RALREVAN.TK2D.RALREVANText pText,
            Vector2 vBackgroundSize, float fBackgroundExtraWidth,
            RALREVAN.TK2D.RALREVANText.JSON_TextConfig jTextConfig, tk2dSlicedSprite pSprite_Background,
            Vector2 vPos_Root,
            Vector2 vOffset_Icon, tk2dSprite pSprite_Icon)
        {
            // The lagged value is floored and clamped at zero before separators are added.
            string strText = RALREVAN.Util.Text.ConvertToStringWithDecimalSeparators(System.Math.Max(0L, (long)System.Math.Floor(lfAmount.LaggedValue)));
            if (pText.GetText() != strText)
            {
                int iNumCharsToDisplay = strText.Length;

                int iTextWidth = s_dct_iNumDigitsOrCommas_to_iTextWidth.TryGetValueOrReturnDefault(iNumCharsToDisplay);
                if (iTextWidth > 0)
                {
                    pText.SetText(strText);
                }
                else
                {
                    //We've never displayed this number of characters before
                    StringBuilder builder = RALREVAN.Util.Text.GetSharedStringBuilder();
                    builder.Append(strText);
                    // Separator commas stay in place so the measured string has the same layout as
                    // the real one.
                    for (int i = 0; i < iNumCharsToDisplay; ++i)
                    {
                        if (builder[i] != ',')
                        {
                            builder[i] = '8';
                        }
                    }
                    pText.SetText(builder.ToString());
                    iTextWidth = Mathf.RoundToInt(pText.GetWidth());
                    s_dct_iNumDigitsOrCommas_to_iTextWidth[iNumCharsToDisplay] = iTextWidth;
                    // The real text is restored in the same call, so the all-'8' string is never
                    // left on screen.
                    pText.SetText(strText);

                }

                Vector2 vSize = vBackgroundSize;
                // Example: text x at -10, width 60 and extra 20 give a background 90 wide.
                vSize.x = Mathf.Abs(jTextConfig.Pos.V2.x) + iTextWidth + fBackgroundExtraWidth;
                pSprite_Background.SetDimensions(vSize);

                Vector2 vIconOffsetFromBackground = vPos_Root + vOffset_Icon;
                // The icon is shifted left by the text's x offset minus its width; with the
                // numbers above it sits 70 to the left of root plus offset, moving further left as
                // the number grows.
                vIconOffsetFromBackground.x += (jTextConfig.Pos.V2.x - iTextWidth);
                pSprite_Icon.SetPositionXY(vIconOffsetFromBackground);
            }
        }

	   /// <summary>
	   /// Takes the current scale and alpha as its start, so a transition that replaces a stopped
	   /// one continues from where that one left off. The matching modification flag is held for
	   /// the duration, and the collider stays off until the end.
	   /// </summary>
	   IEnumerator Transition_SocialDisplayImpl(RALREVAN.TK2D.Button pButton, tk2dSprite pOverlay, float fTransitionTime, bool bDisappear, bool bMainButton)
	   {
		   // Only the x scale is read and then applied to both axes.
		   float fInitialButtonScale = pButton.GetScaleX();
		   float fInitialButtonAlpha = pButton.GetAlpha();

		   float fInitialOverlayScale = pOverlay.GetScaleX();
		   float fInitialOverlayAlpha = pOverlay.GetAlpha();

		   if (bMainButton)
		   {
			   m_bMainButtonModificationInProgress = true;
		   }
		   else
		   {
			   m_bInventoryButtonModificationInProgress = true;
		   }
		   
		   JSON_Menus_Game.JSON_HUD pConfig = JSONData.Get.Menus_Game.HUD;

		   float fFinalButtonScale;
		   float fFinalButtonAlpha;
		   float fFinalOverlayAlpha;
		   float fFinalOverlayScale;

		   if (bDisappear)
		   {
			   fFinalButtonScale = pConfig.FinalScale_Dsiappear;
			   fFinalButtonAlpha = 0.0f;

			   fFinalOverlayAlpha = 0.0f;
			   fFinalOverlayScale = pConfig.FinalScale_Dsiappear;
		   }
		   else
		   {
			   fFinalButtonScale = pConfig.FinalScale_Appear;
			   fFinalButtonAlpha = 1.0f;

			   fFinalOverlayAlpha = 1.0f;
			   fFinalOverlayScale = pConfig.FinalScale_Appear;
		   }

		   pButton.DisableCollider();

		   //do the transition
		   Progressor_0to1 pProgress = new Progressor_0to1(fTransitionTime);
		   do
		   {
			   pProgress.Update( RALREVANEngine.Get.DeltaTime );
			   
               float fCurrentButtonScale = RALREVAN.Util.Math.GetInterpolatedValue(fInitialButtonScale,
			                                              fFinalButtonScale,
			                                              pProgress.Progress);
               float fCurrentButtonAlpha = RALREVAN.Util.Math.GetInterpolatedValue(fInitialButtonAlpha,
			                                              fFinalButtonAlpha,
			                                              pProgress.Progress);

               float fCurrentOverlayScale = RALREVAN.Util.Math.GetInterpolatedValue(fInitialOverlayScale,
			                                               fFinalOverlayScale,
			                                               pProgress.Progress);
               float fCurrentOverlayAlpha = RALREVAN.Util.Math.GetInterpolatedValue(fInitialOverlayAlpha,
			                                               fFinalOverlayAlpha,
			                                               pProgress.Progress);

			   pButton.SetScaleXY(fCurrentButtonScale);
			   pButton.SetAlpha(fCurrentButtonAlpha);
			   
			   pOverlay.SetScaleXY(fCurrentOverlayScale);
			   pOverlay.SetAlpha(fCurrentOverlayAlpha);
			   
			   yield return RALREVAN.CoroutineCaches.NextFrame;
		   }
		   while (!pProgress.Finished);
		   
		   if (bMainButton)
		   {
			   m_bMainButtonModificationInProgress = false;
		   }
		   else
		   {
			   m_bInventoryButtonModificationInProgress = false;
		   }
		   
		   // The collider is re-enabled whichever direction ran, disappearing included.
		   pButton.EnableCollider();
	   }

		/// <summary>
		/// Stops any running show or hide first, so hiding during the show delay keeps the icon
		/// from popping up afterwards. The flag is set immediately, so Update does not retrigger
		/// while the delay runs.
		/// </summary>
		void PresentNewIcon(bool bShow)
		{
			m_bShowingNewIcon = bShow;

			if (m_pCor_NewIconPresentation != null)
			{
				RALREVANEngine.Get.SafeStopCoroutine(ref m_pCor_NewIconPresentation);
				m_pCor_NewIconPresentation = null;
			}

			if (m_bShowingNewIcon)
			{
				RALREVANEngine.Get.StartCoroutine(
						m_pCor_NewIconPresentation = TrackCoroutine(Handle_ShowNewIcon()));
			}
			else
			{
				RALREVANEngine.Get.StartCoroutine(
						m_pCor_NewIconPresentation = TrackCoroutine(Handle_HideNewIcon()));
			}
		}

		IEnumerator Handle_ShowNewIcon()
		{
			// The indicator is registered only after the delay, at the moment the icon and rays
			// become visible.
			yield return new WaitForSeconds(JSONData.Get.Menus_Game.HUD.Time_Delay_NewIcon);
			TutorialMessageManager.Get.AddNewCardIndicator();
			m_pSprite_NewIcon.Show();
            m_pSprite_Rays.Show();
		}

		IEnumerator Handle_HideNewIcon()
		{
			TutorialMessageManager.Get.RemoveNewCardIndicator();
            m_pSprite_NewIcon.Hide();
            m_pSprite_Rays.Hide();
			// yield break makes this an iterator; its body runs on the coroutine's first step.
			yield break;
		}

		/// <summary>
		/// Converts the focus's grid offset from the view centre into pixels and compares it with
		/// the tuned radius divided by world scale. For example, radius 300 at scale 2 gives 150
		/// px, so a 200 px displacement counts as off screen.
		/// </summary>
		bool IsTutorialFocusOffScreen()
		{
			Vector2 vFocusGridLocation;
			TutorialManager.Get.GetTutorialFocusGridLocationAndRadius(out vFocusGridLocation);

			Vector2 vCenter = WorldView.Get.GetPreciseGridLocationAtCenterOfView();
			Vector2 vGridDisplacement = vFocusGridLocation - vCenter;

			Vector2 vDisplacement = WorldView.Get.GetPixelDisplacementFromGridDisplacement( vGridDisplacement );
			float fPixelDistance = vDisplacement.magnitude;
			bool bOffScreen = fPixelDistance > JSONData.Get.Tuning_Game.Tutorial.ScreenRadius_TutorialFocus.Float / WorldView.Get.GetWorldScale();

			return bOffScreen;
		}
	}
}
