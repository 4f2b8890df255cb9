/*
 * Builds and runs the heads-up display shown while visiting another town, whether a player's or an
 * NPC's. It has a home button with an overlay, soft and hard currency readouts with optional store
 * buttons, an optional special-currency button, and a town info panel with profile picture, net
 * worth, title, and like and favorite buttons. Create first clears old widgets through Destroy and
 * then builds each group in turn; Destroy stops coroutines and animations before releasing
 * widgets. Social actions run as tracked coroutines that call the server, set GameLogic flags on
 * success and rewrite count labels through keyed SetText calls. Update starts or stops a tutorial
 * pulse on the home button.
 */
using UnityEngine;
using System;
using System.Collections;
using Google.Protobuf;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.Social;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using LevelManager = RALREVAN.WB.LevelManager;
using ResourceDooberManager = RALREVAN.WB.ResourceDooberManager;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;
using Util = RALREVAN.Util;

namespace Game
{
	public class HUD_Visiting : RALREVAN.TK2D.Menu_Base
	{
		/// <summary>
		/// Local draw-order slots, counted up from Text = 13 through Background = 30, so COUNT is
		/// 31. Members are cast to int and passed as sprite depths, and ResolveLocalSpriteDepth
		/// returns these same numbers for the matching base-class slots.
		/// </summary>
		public enum LocalSpriteDepth
		{
			/// <summary>
			/// Marks a depth that has not been chosen; it lies outside the 0..LAST range.
			/// </summary>
			UNSPECIFIED = -1,
			/// <summary>
			/// Scroller_Min..Scroller_Max reserve depths 0 through 12, so Text begins right after
			/// at 13.
			/// </summary>
			Scroller_Min = 0,
			Scroller_Max = 12,
			
			Text = 13,
			Text_Outline,
			HomeOverlay,
			HomeButton,
			TutorialHelpArrow,
			Checkmark,
			ButtonDecal,
			Button,
			
			Rectangle_Front,
			Rectangle_Mid,
			Rectangle_Back,
			
			Icon_NetWorth,
			Background_NetWorth,
			Background_NetWorthBorder,
			Profile,
			ProfileBorder,
			TopBackground,
			
			Background,
			
			COUNT,
			/// <summary>
			/// LAST aliases the highest real slot, so COUNT stays one past it and is not a usable
			/// depth.
			/// </summary>
			LAST = Background,
		}
		
		/// <summary>
		/// Set by the instance constructor and cleared by the finalizer, so the newest instance
		/// wins. The finalizer clears it only while it still refers to that instance.
		/// </summary>
		private static HUD_Visiting					s_instance = null;
		
		private Button								m_pButton_Home;
		private tk2dSprite							m_pSprite_Home_Overlay;
		private GameObject							m_pGameObject_HomeOverlayParent;
		
		// Resource displays.
		private tk2dSlicedSprite					m_pSprite_Background_Resources_SoftCurrency;
		private RALREVANText 							m_pText_SoftCurrency;
		private tk2dSprite							m_pIcon_SoftCurrency;
		private tk2dSprite							m_pSprite_Overlay_ResourceStore_SoftCurrency;
		private Button								m_pButton_ResourceStore_SoftCurrency;
		
		private tk2dSlicedSprite					m_pSprite_Background_Resources_HardCurrency;
		private RALREVANText 							m_pText_HardCurrency;
		private tk2dSprite							m_pIcon_HardCurrency;
		private tk2dSprite							m_pSprite_Overlay_ResourceStore_HardCurrency;
		private Button								m_pButton_ResourceStore_HardCurrency;
		
		// Special currency display.
		private Button								m_pButton_SpecialCurrency;
		private tk2dSprite							m_pSprite_SpecialCurrency;
		
		// For social.
		private IEnumerator							m_corFavoriteUser;
		private IEnumerator							m_corLikeUser;
		private IEnumerator							m_corQueryFavoriteAmount;
		private IEnumerator							m_corQueryLikeAmount;
		
		private IEnumerator							m_corSocialButtonTransition;
		
		// Town info HUD elements.
		private tk2dSlicedSprite					m_pSprite_InfoBackground;
		private tk2dSprite							m_pSprite_InfoTopBackground;
		private GameObject							m_pGameObject_ScaleHelper;
		private tk2dSprite							m_pSprite_Profile;
		private tk2dSpriteFromTexture				m_pSprite_SocialProfile;
		private tk2dSprite							m_pSprite_ProfileBorder;
		private tk2dSprite							m_pSprite_NetWorth;
		private tk2dSprite							m_pSprite_Background_NetWorth;
		private tk2dSprite							m_pSprite_Background_NetWorthBorder;
		private Button								m_pButton_Like;
		private tk2dSprite							m_pSprite_LikeIcon;
		private tk2dSprite							m_pSprite_LikeCheckmark;
		private Button								m_pButton_Favorite;
		private tk2dSprite							m_pSprite_FavoriteIcon;
		private tk2dSprite							m_pSprite_FavoriteCheckmark;
		private Button								m_pButton_TownInfo;	
		private RALREVANText								m_pText_NetWorth;
		
		private Button								m_pButton_Social;
		
		/// <summary>
		/// Edge flag for the tutorial pulse, so Update starts the pulse and arrow only on the
		/// rising edge and tears them down only on the falling edge, rather than every frame.
		/// </summary>
		private bool								m_bPulsingHome = false;
		
		/// <summary>
		/// Visiting-HUD settings cached by Create; the social coroutines read InfoHUD and
		/// Time_Transition_SocialButton from it, so they rely on Create having run first.
		/// </summary>
		private JSON_Menus_Game.JSON_HUD_Visiting	m_pConfig;
		
		
		// Singleton accessor.
		public static HUD_Visiting Get
		{
			get { return s_instance; }
		}
		
		// Constructor.
		public HUD_Visiting() : base() { s_instance = this; }
		/// <summary>
		/// Empty static constructor; s_instance starts as null through its field initializer.
		/// </summary>
		static HUD_Visiting() {}
		~HUD_Visiting() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
		
		
		// Main interfaces.
		public void Create()
		{
			// Clearing first lets Create be called again on a live HUD without leaving the
			// previous widgets or coroutines behind.
			Destroy();
			
			// Create the screen.
			Create("Visiting HUD", 0);
			
			// m_pConfig must be set before CreateTownInfoHUD, which reads m_pConfig.InfoHUD at
			// once.
			m_pConfig = JSONData.Get.Menus_Game.HUD_Visiting;
			
			// Create the home button
			m_pButton_Home = TK2DFactory.Get.CreateButton(
						null, m_pConfig.Asset_Home_Normal, m_pConfig.Asset_Home_Pressed, null, null, (int)LocalSpriteDepth.HomeButton,
						OnDown_Home, null, null, null, OnClick_Home,
						PositionParent.transform, false);
			// Only the home button's position comes from config; the overlay below is placed
			// through its own parent object.
			m_pButton_Home.SetPositionXY(m_pConfig.Pos_Button_Home.V2);
			
			// The overlay hangs under a separate empty parent at Pos_Home_Overlay. The sprite then
			// sits at the parent's origin, and the press animation can act on the parent alone.
			m_pGameObject_HomeOverlayParent = MTLTK2D.Get.CreateEmptyGameObject("HomeOverlayParent", PositionParent);
			m_pGameObject_HomeOverlayParent.transform.SetPositionXY(m_pConfig.Pos_Home_Overlay.V2);
			m_pSprite_Home_Overlay = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Home_Overlay,
						(int)LocalSpriteDepth.HomeOverlay,
						m_pGameObject_HomeOverlayParent.transform);
			// Rotation applies to the overlay sprite only, about the parent's origin, since the
			// sprite is moved to (0, 0) in the next step.
			m_pSprite_Home_Overlay.Rotate_Degrees(180.0f);
			m_pSprite_Home_Overlay.SetPositionXY(new Vector2(0.0f, 0.0f));
			
			// Registering the overlay parent with the button's "Default" animation makes a press
			// animate the overlay together with the button.
			m_pButton_Home.RegisterAnimation("Default", m_pGameObject_HomeOverlayParent.transform);
			
			// Create the info HUD.
			CreateTownInfoHUD();
			
			// Create the resource displays...
			CreateSoftCurrencyDisplay();
			// Hard-currency widgets use depths from 3882 up, the six slots directly after the
			// soft-currency range of 3876 to 3881, so the two groups do not share a depth.
			CreateHardCurrencyDisplay();
			CreateSpecialCurrencyDisplay();
			
			// Update all resource counts.
			UpdateResourceCounts();
			
			
			// The social button comes last, after UpdateResourceCounts; its decal is then bound to
			// the button animation so both scale together on press.
			m_pButton_Social = CreateButton("Button_Social", m_pConfig.ButtonConfig_Social,
						OnClick_Social);
			m_pButton_Social.RegisterAnimation("Default", GetButtonDecal("Button_Social").transform);
		}
		
		public override void Destroy()
		{
			// Stops the scale transition before the widgets it scales are destroyed, so it cannot
			// touch them on a later frame.
			RALREVANEngine.Get.SafeStopCoroutine(ref m_corSocialButtonTransition);
			StopAllAnimatedViews();
			
			// Tracked coroutines include the server calls for likes, favorites and profile
			// pictures; stopping them first keeps their callbacks off destroyed widgets.
			StopAllTrackedCoroutines();
			
			// Each Destroy helper uses SafeDestroy on references, so the call holds when a group
			// was never built, such as store buttons with IAP off or the special display while
			// locked.
			DestroySpecialCurrencyDisplay();
			DestroySoftCurrencyDisplay();
			DestroyHardCurrencyDisplay();
			DestroyTownInfoHUD();
			
			MTLTK2D.SafeDestroy(ref m_pButton_Social);
			MTLTK2D.SafeDestroy(ref m_pButton_Home);
			MTLTK2D.SafeDestroy(ref m_pSprite_Home_Overlay);
			
			// Favorite and like coroutines are stopped by field as well, since LikeNPCImpl is
			// started without TrackCoroutine and StopAllTrackedCoroutines may not reach it.
			RALREVANEngine.Get.SafeStopCoroutine(ref m_corFavoriteUser);
			RALREVANEngine.Get.SafeStopCoroutine(ref m_corLikeUser);
			
			// The overlay parent is released after its overlay sprite; UpdateResourceCounts treats
			// this object as the sign that the HUD exists.
			RALREVANEngine.SafeDestroy(ref m_pGameObject_HomeOverlayParent);
			
			base.Destroy();
		}
		
		// Updates all visible resource displays.
		public void UpdateResourceCounts()
		{
			// Acts only while the HUD is built, since m_pGameObject_HomeOverlayParent is set by
			// Create and cleared by Destroy; before Create or after Destroy the call does nothing.
			if (m_pGameObject_HomeOverlayParent != null)
			{
				// Pending award amounts are fetched and passed along, but
				// GetResourceValueToDisplay subtracts zero, so the labels show the plain resource
				// counts.
				ResourceCollection pPendingAwards = ResourceDooberManager.Get.GetTotalResourcesOfAllAwardOnSpawnDoobers();
				
				// SOFT
				long num_sc = GetResourceValueToDisplay("sc", pPendingAwards);
				if (m_pText_SoftCurrency != null)
					m_pText_SoftCurrency.SetText(Util.Text.ConvertToStringWithDecimalSeparators(num_sc));
				
				// HARD
				long num_hc = GetResourceValueToDisplay("hc", pPendingAwards);
				if (m_pText_HardCurrency != null)
					m_pText_HardCurrency.SetText(Util.Text.ConvertToStringWithDecimalSeparators(num_hc));
				
				
				// Fix the sprite widths.
				Vector2 v2NewDimensions;
				Vector2 v2NewPosition;
				
				if (m_pSprite_Background_Resources_SoftCurrency != null)
				{
					v2NewDimensions = JSONData.Get.Menus_Game.HUD.SpriteConfig_Background_SoftCurrency.Size.V2;
					Vector2 textPos = JSONData.Get.Menus_Game.HUD.TextConfig_SoftCurrency.Pos.V2;
					// Width = |text x offset| + current text width + extra padding. With a text
					// offset of -40, text width 60 and padding 10, the background is 110 wide, so
					// it grows as the number gets longer.
					v2NewDimensions.x = Mathf.Abs(textPos.x) + m_pText_SoftCurrency.GetSize().x + JSONData.Get.Menus_Game.HUD.ExtraWidth_Background_SoftCurrency.Float;
					m_pSprite_Background_Resources_SoftCurrency.SetDimensions(v2NewDimensions);
				}
				
				if (m_pIcon_SoftCurrency != null)
				{
					v2NewPosition = JSONData.Get.Menus_Game.HUD.Pos_SoftCurrencyDisplay.V2 + JSONData.Get.Menus_Game.HUD.Offset_Icon_SoftCurrency.V2;
					// Shifts the icon left by the text width so it stays just past the number.
					// With display x 100, icon offset -5, text x -40 and width 60, the icon lands
					// at 100 - 5 - 100 = -5.
					v2NewPosition.x += (JSONData.Get.Menus_Game.HUD.TextConfig_SoftCurrency.Pos.V2.x - m_pText_SoftCurrency.GetSize().x);
					m_pIcon_SoftCurrency.SetPositionXY(v2NewPosition);
				}
				
				if (m_pSprite_Background_Resources_HardCurrency != null)
				{
					v2NewDimensions = JSONData.Get.Menus_Game.HUD.SpriteConfig_Background_HardCurrency.Size.V2;
					Vector2 textPos = JSONData.Get.Menus_Game.HUD.TextConfig_HardCurrency.Pos.V2;
					v2NewDimensions.x = Mathf.Abs(textPos.x) + m_pText_HardCurrency.GetSize().x + JSONData.Get.Menus_Game.HUD.ExtraWidth_Background_HardCurrency.Float;
					m_pSprite_Background_Resources_HardCurrency.SetDimensions(v2NewDimensions);
				}
				
				// Uses Unity's implicit bool conversion on the sprite, which is false for null and
				// for a destroyed object.
				if (m_pIcon_HardCurrency)
				{
					v2NewPosition = JSONData.Get.Menus_Game.HUD.Pos_HardCurrencyDisplay.V2 + JSONData.Get.Menus_Game.HUD.Offset_Icon_HardCurrency.V2;
					v2NewPosition.x += (JSONData.Get.Menus_Game.HUD.TextConfig_HardCurrency.Pos.V2.x - m_pText_HardCurrency.GetSize().x);
					m_pIcon_HardCurrency.SetPositionXY(v2NewPosition);
				}
			}
		}
		
		// Returns the screen position of the SC icon.
		public Vector2 GetSCIconScreenPosition()
		{
			// Reads the icon directly, so it may be called only while the display exists, between
			// Create and Destroy.
			return m_pIcon_SoftCurrency.GetPositionXY();
		}
		
		// Returns the screen position of the HC icon.
		public Vector2 GetHCIconScreenPosition()
		{
			return m_pIcon_HardCurrency.GetPositionXY();
		}
		
		// Returns a depth for the specified sprite configuration.
		public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
		{
			// Maps the base menu's depth slots to this HUD's numbers. Each value equals the local
			// enum's ordinal, for example Button is 20 and Background is 30. Any slot not listed
			// falls through to 0.
			switch (eLocalSpriteDepth)
			{
				case Menu_Base.LocalSpriteDepth.Scroller_Max: return 12;
				
				case Menu_Base.LocalSpriteDepth.ButtonDecal: return 19;
				case Menu_Base.LocalSpriteDepth.Button: return 20;
				case Menu_Base.LocalSpriteDepth.Text: return 13;
				case Menu_Base.LocalSpriteDepth.Text_Outline: return 14;
				
				case Menu_Base.LocalSpriteDepth.Rectangle_Front: return 21;
				case Menu_Base.LocalSpriteDepth.Rectangle_Mid: return 22;
				case Menu_Base.LocalSpriteDepth.Rectangle_Back: return 23;
				
				case Menu_Base.LocalSpriteDepth.Background: return 30;
			}
			
			return 0;
		}
		
		public override void Update(float fDeltaTime)
		{
			base.Update(fDeltaTime);
			
			// Pulse handling runs only while the HUD is showing. If the tutorial state flips while
			// hidden, the change is picked up on the first frame it shows again.
			if (Showing == true)
			{
				// Pulse the home button if the tutorial says so.
				if (m_bPulsingHome == false && TutorialManager.Get.ShouldPulseHomeAndShowArrow() == true)
				{
					// Start the pulsing.
					// Apply the pulse to the button and the overlay.
					JSON_AssetMap_TK2D.JSON_ViewAnimationConfig pPulseConfig = GetPulseHomeConfig();
					StartAnimateView(m_pButton_Home.transform, pPulseConfig);
					StartAnimateView(m_pSprite_Home_Overlay.transform, pPulseConfig);
					
					// Looks up the arrow by the key "HUD_Array_Arrow"; the same config is passed
					// to DestroySprite on the way out so the same sprite is removed.
					JSON_Tuning_Game.Tuning_Tutorial.Tuning_TutorialHelp_SpriteAnimation pHelpConfig = JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["HUD_Array_Arrow"];
					CreateAnimatedSprite(pHelpConfig.SpriteConfig, pHelpConfig.AnimationConfig, (int)LocalSpriteDepth.TutorialHelpArrow);
					
					m_bPulsingHome = true;
				}
				else if (m_bPulsingHome == true && TutorialManager.Get.ShouldPulseHomeAndShowArrow() == false)
				{
					// End the pulsing.
					StopAnimateView(m_pButton_Home.transform);
					StopAnimateView(m_pSprite_Home_Overlay.transform);
					
					JSON_Tuning_Game.Tuning_Tutorial.Tuning_TutorialHelp_SpriteAnimation pHelpConfig = JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["HUD_Array_Arrow"];
					DestroySprite(pHelpConfig.SpriteConfig);
					
					m_bPulsingHome = false;
				}
			}
		}
		
		public void Notify_SocialMenuClosed()
		{
			if (Showing == true)
			{
				// Any transition still running is stopped first, so a quick close right after open
				// reverses from the current scale with no two coroutines fighting over it.
				RALREVANEngine.Get.SafeStopCoroutine(ref m_corSocialButtonTransition);
				// Passing true runs the open path, which shows the home and social buttons and
				// scales them from 0 to 1.
				m_corSocialButtonTransition = TrackCoroutine(Handle_Transition_SocialButton(true));
				RALREVANEngine.Get.StartCoroutine(m_corSocialButtonTransition);
			}
		}
		
		public void Notify_SocialMenuDisplayed()
		{
			if (Showing == true)
			{
				RALREVANEngine.Get.SafeStopCoroutine(ref m_corSocialButtonTransition);
				// Passing false scales the buttons from 1 down to 0 and then hides them, making
				// room for the social menu.
				m_corSocialButtonTransition = TrackCoroutine(Handle_Transition_SocialButton(false));
				RALREVANEngine.Get.StartCoroutine(m_corSocialButtonTransition);
			}
		}
		
		/// <summary>
		/// Moves all resource widgets together to a render layer, Menu_3 by default. Each is
		/// null-checked because store buttons exist only with IAP on and the special-currency
		/// widgets only once unlocked. Has no effect while the HUD is hidden.
		/// </summary>
		public void SetResourceDisplayRenderLayer(int iRenderLayer = (int)MTLTK2D.RenderLayer.Menu_3)
		{
			if (Showing == true)
			{
				if (m_pSprite_Background_Resources_SoftCurrency != null)
				{
					m_pSprite_Background_Resources_SoftCurrency.SetLayer(iRenderLayer);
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
				if (m_pSprite_Overlay_ResourceStore_SoftCurrency != null)
				{
					m_pSprite_Overlay_ResourceStore_SoftCurrency.SetLayer(iRenderLayer);
				}
				
				if (m_pSprite_Background_Resources_HardCurrency != null)
				{
					m_pSprite_Background_Resources_HardCurrency.SetLayer(iRenderLayer);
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
				if (m_pSprite_Overlay_ResourceStore_HardCurrency != null)
				{
					m_pSprite_Overlay_ResourceStore_HardCurrency.SetLayer(iRenderLayer);
				}
				
				if (m_pButton_SpecialCurrency != null)
				{
					m_pButton_SpecialCurrency.SetLayer(iRenderLayer);
				}
				if (m_pSprite_SpecialCurrency != null)
				{
					m_pSprite_SpecialCurrency.SetLayer(iRenderLayer);
				}
			}
		}
		
		public void ResetResourceDisplayRenderLayer()
		{
			// Restores Menu_2, the layer ReplaceProfilePicture also pushes for the HUD's sprites.
			SetResourceDisplayRenderLayer((int)MTLTK2D.RenderLayer.Menu_2);
		}
		
		
		// Helpers.
		protected JSON_AssetMap_TK2D.JSON_ViewAnimationConfig GetPulseHomeConfig()
		{
			// The pulse reuses the tutorial animation table under the "Default_Pulse" key and
			// takes only its animation part.
			return JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["Default_Pulse"].AnimationConfig;
		}
		
		
		// Home button callbacks.
		private void OnDown_Home(tk2dUIItem pItem)
		{
			
		}
		private void OnClick_Home(tk2dUIItem pItem)
		{
			// Tells the tutorial first, so a "ReturnHome" step can finish before the pulse stops
			// and the menu handler leaves the visit.
			TutorialManager.Get.Notify_ButtonPressed("ReturnHome");
			StopAllAnimatedViews();
			MenuClickHandler.Get.OnClick_Visiting_Home();
		}
		
		
		// Helpers for the resource displays.
		private void CreateSoftCurrencyDisplay()
		{
			// Base depth for this group: the icon sits at base, text at +1, store overlay at +3,
			// store button at +4 and background at +5.
			int iTempDepth = 3876;
			
			Vector2 posBase = JSONData.Get.Menus_Game.HUD.Pos_SoftCurrencyDisplay.V2;
			
			// Background.
			JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig pBackgroundSpriteConfig = JSONData.Get.Menus_Game.HUD.SpriteConfig_Background_SoftCurrency;
			m_pSprite_Background_Resources_SoftCurrency = TK2DFactory.Get.CreateSlicedSprite(
					null,
					pBackgroundSpriteConfig.Asset,
					pBackgroundSpriteConfig.Borders,
					iTempDepth + 5,
					PositionParent.transform);
			// Anchor is set before sizing and placing, so SetDimensions and SetPositionXY work
			// against the configured anchor.
			m_pSprite_Background_Resources_SoftCurrency.anchor = pBackgroundSpriteConfig.Anchor;
			m_pSprite_Background_Resources_SoftCurrency.SetDimensions(pBackgroundSpriteConfig.Size.V2);
			m_pSprite_Background_Resources_SoftCurrency.SetPositionXY(posBase + pBackgroundSpriteConfig.Pos.V2);
			
			// Text.
			m_pText_SoftCurrency = new RALREVANText(JSONData.Get.Menus_Game.HUD.TextConfig_SoftCurrency, iTempDepth + 1, PositionParent.transform, MTLTK2D.Get.CurrentRenderLayer);
			m_pText_SoftCurrency.SetPositionXY(posBase + JSONData.Get.Menus_Game.HUD.TextConfig_SoftCurrency.Pos.V2);
			
			// Icon.
			m_pIcon_SoftCurrency = TK2DFactory.Get.CreateSprite(null,
					ResourceSpecManager.Get.GetAsset("sc", "HUD Icon"),
					iTempDepth, 
					PositionParent.transform);
			
			// Store button and overlay exist only when the "IAP" feature is on; when it is off
			// their fields stay null, and the layer and destroy code allows for that.
			if (FeaturesManager.Get.IsFeatureEnabled("IAP"))
			{
				// Resource store button.
				JSON_AssetMap_TK2D.JSON_ButtonConfig pResourceStoreButtonConfig = JSONData.Get.Menus_Game.HUD.ButtonConfig_ResourceStore_SoftCurrency;
				m_pButton_ResourceStore_SoftCurrency = TK2DFactory.Get.CreateButton(null,
						pResourceStoreButtonConfig.Asset_Normal, pResourceStoreButtonConfig.Asset_Pressed, null, null,
						iTempDepth + 4,
						OnDown_All, null, null, null, OnClick_ResourceStore_SoftCurrency,
						PositionParent.transform);
				m_pButton_ResourceStore_SoftCurrency.SetPositionXY(posBase + pResourceStoreButtonConfig.Pos.V2);
				
				// Resource store overlay.
				m_pSprite_Overlay_ResourceStore_SoftCurrency = TK2DFactory.Get.CreateSprite(null,
						pResourceStoreButtonConfig.Asset_Decal,
						iTempDepth + 3,
						PositionParent.transform);
				// The overlay decal sits at the button position plus Offset_Decal and is bound to
				// the button animation so it follows presses.
				m_pSprite_Overlay_ResourceStore_SoftCurrency.SetPositionXY(posBase + pResourceStoreButtonConfig.Pos.V2 + pResourceStoreButtonConfig.Offset_Decal.V2);
				
				// Button animation.
				m_pButton_ResourceStore_SoftCurrency.RegisterAnimation("Default", m_pSprite_Overlay_ResourceStore_SoftCurrency.transform);
			}
		}
		private void DestroySoftCurrencyDisplay()
		{
			// Releases every soft-currency widget; SafeDestroy takes refs, so the fields end up
			// cleared for the null checks elsewhere.
			MTLTK2D.SafeDestroy(ref m_pSprite_Background_Resources_SoftCurrency);
			
			RALREVANEngine.SafeDestroy(ref m_pText_SoftCurrency);
			
			MTLTK2D.SafeDestroy(ref m_pIcon_SoftCurrency);
			
			MTLTK2D.SafeDestroy(ref m_pButton_ResourceStore_SoftCurrency);
			MTLTK2D.SafeDestroy(ref m_pSprite_Overlay_ResourceStore_SoftCurrency);
		}
		
		private void CreateHardCurrencyDisplay()
		{
			// Same offset layout as the soft-currency group, starting at this base.
			int iTempDepth = 3882;
			
			Vector2 posBase = JSONData.Get.Menus_Game.HUD.Pos_HardCurrencyDisplay.V2;
			
			// Background.
			JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig pBackgroundSpriteConfig = JSONData.Get.Menus_Game.HUD.SpriteConfig_Background_HardCurrency;
			m_pSprite_Background_Resources_HardCurrency = TK2DFactory.Get.CreateSlicedSprite(
					null,
					pBackgroundSpriteConfig.Asset,
					pBackgroundSpriteConfig.Borders,
					iTempDepth + 5,
					PositionParent.transform);
			m_pSprite_Background_Resources_HardCurrency.anchor = pBackgroundSpriteConfig.Anchor;
			m_pSprite_Background_Resources_HardCurrency.SetDimensions(pBackgroundSpriteConfig.Size.V2);
			m_pSprite_Background_Resources_HardCurrency.SetPositionXY(posBase + pBackgroundSpriteConfig.Pos.V2);
			
			// Text.
			RALREVANText.JSON_TextConfig pTextConfig = JSONData.Get.Menus_Game.HUD.TextConfig_HardCurrency;
			m_pText_HardCurrency = new RALREVANText(pTextConfig, iTempDepth + 1, PositionParent.transform, MTLTK2D.Get.CurrentRenderLayer);
			m_pText_HardCurrency.SetPositionXY(posBase + pTextConfig.Pos.V2);
			
			// Icon.
			m_pIcon_HardCurrency = TK2DFactory.Get.CreateSprite(null,
					ResourceSpecManager.Get.GetAsset("hc", "HUD Icon"),
					iTempDepth,
					PositionParent.transform);
			
			// As with soft currency, store widgets exist only when the "IAP" feature is on.
			if (FeaturesManager.Get.IsFeatureEnabled("IAP"))
			{
				// Resource store button.
				JSON_AssetMap_TK2D.JSON_ButtonConfig pResourceStoreButtonConfig = JSONData.Get.Menus_Game.HUD.ButtonConfig_ResourceStore_HardCurrency;
				m_pButton_ResourceStore_HardCurrency = TK2DFactory.Get.CreateButton(null,
						pResourceStoreButtonConfig.Asset_Normal, pResourceStoreButtonConfig.Asset_Pressed, null, null,
						iTempDepth + 4,
						OnDown_All, null, null, null, OnClick_ResourceStore_Diamonds,
						PositionParent.transform);
				m_pButton_ResourceStore_HardCurrency.SetPositionXY(posBase + pResourceStoreButtonConfig.Pos.V2);
				
				// Resource store overlay.
				m_pSprite_Overlay_ResourceStore_HardCurrency = TK2DFactory.Get.CreateSprite(null,
						pResourceStoreButtonConfig.Asset_Decal,
						iTempDepth + 3,
						PositionParent.transform);
				m_pSprite_Overlay_ResourceStore_HardCurrency.SetPositionXY(posBase + pResourceStoreButtonConfig.Pos.V2 + pResourceStoreButtonConfig.Offset_Decal.V2);
				
				// Button animation.
				m_pButton_ResourceStore_HardCurrency.RegisterAnimation("Default", m_pSprite_Overlay_ResourceStore_HardCurrency.transform);
			}
		}
		private void DestroyHardCurrencyDisplay()
		{
			MTLTK2D.SafeDestroy(ref m_pSprite_Background_Resources_HardCurrency);
			
			RALREVANEngine.SafeDestroy(ref m_pText_HardCurrency);
			
			MTLTK2D.SafeDestroy(ref m_pIcon_HardCurrency);
			
			MTLTK2D.SafeDestroy(ref m_pButton_ResourceStore_HardCurrency);
			MTLTK2D.SafeDestroy(ref m_pSprite_Overlay_ResourceStore_HardCurrency);
		}
		
		private void CreateSpecialCurrencyDisplay()
		{
			// Gates the display on the player's own "xp" level, not the visited town's.
			int num_xp = LevelManager.Get.GetLevel("xp");
			
			// Shown only once the player's level reaches the "Airport" landmark unlock level and
			// the "TravelTickets" feature is on; otherwise both fields stay null.
			if (num_xp >= LandmarkSpecManager.Get.GetLandmarkSpec("Airport").LevelUnlocked && FeaturesManager.Get.IsFeatureEnabled("TravelTickets") == true)
			{
				m_pButton_SpecialCurrency = TK2DFactory.Get.CreateButton(null,
						JSONData.Get.Menus_Game.HUD.Asset_Button_SpecialCurrency_Normal, JSONData.Get.Menus_Game.HUD.Asset_Button_SpecialCurrency_Pressed, null, null,
						3892.0f,
						OnDown_All, null, null, null, OnClick_SpecialCurrency,
						PositionParent.transform);
				m_pButton_SpecialCurrency.SetPositionXY(JSONData.Get.Menus_Game.HUD.Pos_Button_SpecialCurrency.V2);
				// Registers the animation with a null target, so the press animation has no extra
				// transform to drive.
				m_pButton_SpecialCurrency.RegisterAnimation("Default", null);
				
				m_pSprite_SpecialCurrency = TK2DFactory.Get.CreateSprite(null,
						JSONData.Get.Menus_Game.HUD.Asset_SpecialCurrency,
						3891.0f, 
						PositionParent.transform);
				m_pSprite_SpecialCurrency.SetPositionXY(JSONData.Get.Menus_Game.HUD.Pos_SpecialCurrency.V2);
			}
		}
		private void DestroySpecialCurrencyDisplay()
		{
			MTLTK2D.SafeDestroy(ref m_pSprite_SpecialCurrency);
			MTLTK2D.SafeDestroy(ref m_pButton_SpecialCurrency);
		}
		
		/// <summary>
		/// Returns the live resource count clamped at zero. With the pending amount fixed at 0L, a
		/// count of 250 shows 250 and a negative count shows 0.
		/// </summary>
		private long GetResourceValueToDisplay(string strResourceCode, ResourceCollection pPendingDoobers)
		{
			long numActualResourceCount = ResourceManager.Get.GetResourceCount(strResourceCode);
			long numPendingDoobers = 0L;
			return Math.Max(0L, numActualResourceCount - numPendingDoobers);
		}
		
		// Button callbacks.
		private void OnDown_All(tk2dUIItem pItem)
		{
		}
		
		private void OnClick_ResourceStore_SoftCurrency(tk2dUIItem pItem)
		{
			// Runs the menu handler's coroutine under TrackCoroutine, so Destroy stops it through
			// StopAllTrackedCoroutines.
			RALREVANEngine.Get.StartCoroutine(TrackCoroutine(MenuClickHandler.Get.Handle_Click_InGame_ResourceButton_SoftCurrency()));
		}
		
		private void OnClick_ResourceStore_Diamonds(tk2dUIItem pItem)
		{
			RALREVANEngine.Get.StartCoroutine(TrackCoroutine(MenuClickHandler.Get.Handle_Click_InGame_ResourceButton_HardCurrency()));
		}
		
		private void OnClick_SpecialCurrency(tk2dUIItem pItem)
		{
			RALREVANEngine.Get.StartCoroutine(TrackCoroutine(MenuClickHandler.Get.Handle_Click_InGame_SpecialCurrency()));
		}
		
		
		// Social implementations.
		private void FavoriteUser(tk2dUIItem pItem)
		{
		}
		
		/// <summary>
		/// Sends the favorite request, sets UserIsFavorite only on response code 0, then refreshes
		/// friends, posts a local notification and reloads the favorite count. The cache refresh,
		/// notification and count query run whether or not the request succeeded.
		/// </summary>
		private IEnumerator FavoriteUserImpl()
		{
			RALREVAN.ServerCommunication.GenericResponse result = new RALREVAN.ServerCommunication.GenericResponse();
			// Num_MaxFavorites is passed with the request, so the favorite limit travels with each
			// call.
			yield return RALREVAN.WB.ServerCommunication.Get.SetFavorite(GameLogic.Get.UserIDOfCurrentWorld.Value, true, JSONData.Get.Tuning_WB.SocialLimits.Num_MaxFavorites, result);
			if (result.responseCode == 0)
			{
				GameLogic.Get.UserIsFavorite = true;
			}
			
			RALREVAN.UserInfoCache.Get.InvalidateFriends();

			PushNotification_FavoritedWorld();

			var pInfoData = m_pConfig.InfoHUD;
			var pNumFavoritesResult = new RALREVAN.ServerCommunication.Response<GetNumFollowersResponseData>();
			// Refetches the count after the change instead of adjusting the shown number locally,
			// so the label matches the server.
			yield return RALREVAN.WB.ServerCommunication.Get.GetNumFollowers(GameLogic.Get.UserIDOfCurrentWorld.Value, pNumFavoritesResult);
			if (pNumFavoritesResult.responseCode == 0)
			{
				SetText(
					"Num_Favorites",
					pInfoData.TextConfig_FavoriteAmount,
					pNumFavoritesResult.data.Num.ToString());
			}
		}
		
		private void UnfavoriteUser(tk2dUIItem pItem)
		{
			RALREVANEngine.Get.SafeStopCoroutine(ref m_corFavoriteUser);
			m_corFavoriteUser = TrackCoroutine(UnfavoriteUserImpl(), "UnfavoriteUser");
			RALREVANEngine.Get.StartCoroutine(m_corFavoriteUser);
		}
		
		/// <summary>
		/// Mirror of FavoriteUserImpl for removal: it clears UserIsFavorite on success and reloads
		/// the favorite count, but posts no notification.
		/// </summary>
		private IEnumerator UnfavoriteUserImpl()
		{
			RALREVAN.ServerCommunication.GenericResponse result = new RALREVAN.ServerCommunication.GenericResponse();
			yield return RALREVAN.WB.ServerCommunication.Get.SetFavorite(GameLogic.Get.UserIDOfCurrentWorld.Value, false, JSONData.Get.Tuning_WB.SocialLimits.Num_MaxFavorites, result);
			if (result.responseCode == 0)
			{
				GameLogic.Get.UserIsFavorite = false;
			}
			
			RALREVAN.UserInfoCache.Get.InvalidateFriends();
			
			// Update the visiting HUD.
			var pInfoData = m_pConfig.InfoHUD;
			var pNumFavoritesResult = new RALREVAN.ServerCommunication.Response<GetNumFollowersResponseData>();
			yield return RALREVAN.WB.ServerCommunication.Get.GetNumFollowers(GameLogic.Get.UserIDOfCurrentWorld.Value, pNumFavoritesResult);
			if (pNumFavoritesResult.responseCode == 0)
			{
				SetText(
					"Num_Favorites",
					pInfoData.TextConfig_FavoriteAmount,
					pNumFavoritesResult.data.Num.ToString());
			}
		}
		
		/// <summary>
		/// Same branching as OnClick_Like: NPC towns run LikeNPCImpl without tracking and player
		/// towns run a tracked LikeUserImpl, after stopping any earlier like coroutine.
		/// </summary>
		private void LikeUser(tk2dUIItem pItem)
		{
			if (GameLogic.Get.IsInNPCWorld())
			{
				// LIKE THE NPC!
				RALREVANEngine.Get.SafeStopCoroutine(ref m_corLikeUser);
				m_corLikeUser = LikeNPCImpl();
				RALREVANEngine.Get.StartCoroutine(m_corLikeUser);
			}
			else
			{
				RALREVANEngine.Get.SafeStopCoroutine(ref m_corLikeUser);
				m_corLikeUser = TrackCoroutine(LikeUserImpl());
				RALREVANEngine.Get.StartCoroutine(m_corLikeUser);
			}
		}
		
		/// <summary>
		/// Likes the visited user and then reads the new total. Either failing response goes to
		/// HandleError and ends the coroutine before any HUD change. The checkmark and UserIsLiked
		/// are set only when the server reports a new like, but the notification and count label
		/// update either way.
		/// </summary>
		private IEnumerator LikeUserImpl()
		{
			var pLikeUserResponse = new RALREVAN.ServerCommunication.Response<LikeUserResponseData>();
			var pGetNumLikesResponse = new RALREVAN.ServerCommunication.Response<GetNumLikesResponseData>();
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RALREVAN.WB.ServerCommunication.Get.LikeUser(pLikeUserResponse, GameLogic.Get.UserIDOfCurrentWorld.Value)));
			if (pLikeUserResponse.responseCode != 0)
			{
				GameLogic.Get.HandleError(pLikeUserResponse.message);
				yield break;
			}

			// The likes query is passed the whole UserIDOfCurrentWorld, while the like call above
			// passes its Value.
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RALREVAN.WB.ServerCommunication.Get.GetNumLikes(pGetNumLikesResponse, GameLogic.Get.UserIDOfCurrentWorld)));
			if (pGetNumLikesResponse.responseCode != 0)
			{
				GameLogic.Get.HandleError(pGetNumLikesResponse.message);
				yield break;
			}

			if (pLikeUserResponse.data.IsNewLike)
			{
				m_pSprite_LikeCheckmark.Show();
				GameLogic.Get.UserIsLiked = true;
			}

			// The notification gets the like's new-ness and the total, so a repeat like can be
			// reported differently from a first one.
			Menu_LikeNotification.Get.Create(
				pLikeUserResponse.data.IsNewLike,
				pGetNumLikesResponse.data.Num);

			var pInfoData = m_pConfig.InfoHUD;
			SetText(
				"Num_Likes",
				pInfoData.TextConfig_LikeAmount,
				pGetNumLikesResponse.data.Num.ToString());
		}
		
		/// <summary>
		/// Likes the NPC town only if NPCWorldManager says it is not liked yet, then always reads
		/// the NPC like total. A failed response goes to HandleError and stops the coroutine at
		/// that point.
		/// </summary>
		private IEnumerator LikeNPCImpl()
		{
			bool bNPCTownLiked = NPCWorldManager.Get.IsTownLiked();
			int iNumLikes = 0;
			
			if (!bNPCTownLiked)
			{
				var pResponse = new RALREVAN.ServerCommunication.GenericResponse();
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RALREVAN.WB.ServerCommunication.Get.LikeNPC(pResponse)));
				if (pResponse.responseCode != 0)
				{
					GameLogic.Get.HandleError(pResponse.message);
					yield break;
				}

				// Local NPC state is marked liked only after the server accepts, which keeps a
				// failed request retryable.
				NPCWorldManager.Get.LikeTown();
				
				m_pSprite_LikeCheckmark.Show();
				GameLogic.Get.UserIsLiked = true;
			}
			
			var pNumLikesResponse = new RALREVAN.ServerCommunication.Response<NumNPCLikes>();
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RALREVAN.WB.ServerCommunication.Get.GetLikes_NPC(pNumLikesResponse)));
			if (pNumLikesResponse.responseCode != 0)
			{
				GameLogic.Get.HandleError(pNumLikesResponse.message);
				yield break;
			}
			iNumLikes = pNumLikesResponse.data.NumLikes;
			
			var pInfoData = m_pConfig.InfoHUD;
			SetText(
				"Num_Likes",
				pInfoData.TextConfig_LikeAmount,
				iNumLikes.ToString());
			

			// The first argument is true only when this run sent the like, so a second tap on a
			// liked town reports it as already liked.
			Menu_LikeNotification.Get.Create(!bNPCTownLiked, (uint)iNumLikes);
		}
		
		private void CreateTownInfoHUD()
		{
			var pInfoData = m_pConfig.InfoHUD;
			// Visited town's XP feeds both the net-worth text and the level color of its
			// background.
			int iCurrentWorldXP = GameLogic.Get.CurrentWorldXP_Visitee;

			// Empty holder at the profile button's position. Profile, border, net-worth icon,
			// backgrounds and text are parented to it, so the button's press animation scales all
			// of them as one.
			m_pGameObject_ScaleHelper = MTLTK2D.Get.CreateEmptyGameObject("Scale_Helper", PositionParent);
			m_pGameObject_ScaleHelper.transform.SetPositionXY(pInfoData.Pos_ProfileButton.V2);

			m_pSprite_InfoBackground = TK2DFactory.Get.CreateSlicedSprite(
				null, pInfoData.Asset_InfoBackground, pInfoData.Borders_InfoBackground,
				(int)LocalSpriteDepth.Background,
				PositionParent.transform);
			m_pSprite_InfoBackground.SetPositionXY(pInfoData.Pos_InfoBackground.V2);
			m_pSprite_InfoBackground.SetDimensions(pInfoData.Size_InfoBackground.V2);
			m_pSprite_InfoBackground.anchor = pInfoData.Anchor_InfoBackground;

			m_pSprite_InfoTopBackground = TK2DFactory.Get.CreateSprite(
				null, pInfoData.Asset_InfoTopBackground,
				(int)LocalSpriteDepth.TopBackground,
				PositionParent.transform);
			m_pSprite_InfoTopBackground.SetPositionXY(pInfoData.Pos_InfoTopBackground.V2);

			// The profile picture for the current user's profile.
			bool bPlayerIsVisitee = !GameLogic.Get.IsInNPCWorld();
			string strAsset_Profile = bPlayerIsVisitee ? pInfoData.Asset_Profile : pInfoData.Asset_NPCProfile;
			m_pSprite_Profile = TK2DFactory.Get.CreateSprite(null, strAsset_Profile,
				(int)LocalSpriteDepth.Profile,
				m_pGameObject_ScaleHelper.transform);
			m_pSprite_Profile.SetPositionXY(pInfoData.Pos_Profile.V2);
			// Scaled to the configured size; ReplaceProfilePicture later reads this sprite's
			// scale, size, position, depth and parent to fit a social picture in its place.
			m_pSprite_Profile.SetScaleForSize(pInfoData.ScaledSize_Profile.V2);
			
			// See if the user has a profile picture on the social platform.
			if (bPlayerIsVisitee)
			{
				// Runs after the placeholder exists, because a cache hit replaces it at once
				// inside this call.
				TryAndLoadSocialProfilePicture();
			}
			
			// The border around the profile picture.
			m_pSprite_ProfileBorder = TK2DFactory.Get.CreateSprite(null, pInfoData.Asset_ProfileBorder, (int)LocalSpriteDepth.ProfileBorder,
				m_pGameObject_ScaleHelper.transform);
			m_pSprite_ProfileBorder.SetPositionXY(pInfoData.Pos_ProfileBorder.V2);
			m_pSprite_ProfileBorder.SetScaleForSize(pInfoData.ScaledSize_ProfileBorder.V2);
			
			// The button around the background of the profile picture.
			m_pButton_TownInfo = StandardWidgets.Get.CreateSlicedButton(string.Empty, (int)LocalSpriteDepth.Button, null, OnClick_ProfilePicture, PositionParent.transform,
				tk2dBaseSprite.Anchor.MiddleCenter,
				pInfoData.Pos_ProfileButton.V2 ,pInfoData.ScaledSize_ProfileBorder.V2);
			
			// Make the button overlay invisible.
			m_pButton_TownInfo.SetAlpha(0.0f);
			m_pButton_TownInfo.RegisterAnimation("Default", m_pGameObject_ScaleHelper.transform);
			
			// The net worth icon.
			m_pSprite_NetWorth = TK2DFactory.Get.CreateSprite(null, 
				pInfoData.Asset_NetWorth, (int)LocalSpriteDepth.Icon_NetWorth,
				m_pGameObject_ScaleHelper.transform);
			m_pSprite_NetWorth.SetPositionXY(pInfoData.Pos_NetWorth.V2);
			
			// The net worth background.
			m_pSprite_Background_NetWorth = TK2DFactory.Get.CreateSprite(null, 
			                                                             pInfoData.Asset_Background_NetWorth, (int)LocalSpriteDepth.Background_NetWorth,
			                                                             m_pGameObject_ScaleHelper.transform);
			m_pSprite_Background_NetWorth.SetPositionXY(pInfoData.Pos_Background_NetWorth.V2);
			// Background tint comes from the level that the visited town's XP reaches, looked up
			// under "Menu_XP_Background".
			m_pSprite_Background_NetWorth.SetColor(GameUtility.GetColorForLevel(
					"Menu_XP_Background",
					LevelRequirementsManager.Get.GetLevelForExperience(iCurrentWorldXP, "xp")));
			
			// The net worth background border.
			m_pSprite_Background_NetWorthBorder = TK2DFactory.Get.CreateSprite(null, 
				pInfoData.Asset_Background_NetWorthBorder, (int)LocalSpriteDepth.Background_NetWorthBorder,
				m_pGameObject_ScaleHelper.transform);
			m_pSprite_Background_NetWorthBorder.SetPositionXY(pInfoData.Pos_Background_NetWorthBorder.V2);
			
			// Net worth.
			RALREVANText.JSON_TextConfig pWorthTextConfig = pInfoData.TextConfig_NetWorth;
			
			// Net worth is the visited town's XP shown in abbreviated form, not a currency total.
			string strNetWorthText = Util.Text.GetAbbreviatedNumber(iCurrentWorldXP);

			m_pText_NetWorth = new RALREVANText(pWorthTextConfig, (int)LocalSpriteDepth.Text, m_pGameObject_ScaleHelper.transform, MTLTK2D.Get.CurrentRenderLayer, strNetWorthText);
			
			// Like button.
			m_pButton_Like = TK2DFactory.Get.CreateButton(null,
				pInfoData.Asset_LikeButtonNormal, pInfoData.Asset_LikeButtonPressed, null, null,
				(int)LocalSpriteDepth.Button,
				null, null, null, null, OnClick_Like,
				PositionParent.transform);
			m_pButton_Like.SetPositionXY(pInfoData.Pos_LikeButton.V2);
			
			m_pSprite_LikeIcon = TK2DFactory.Get.CreateSprite(null,
				pInfoData.Asset_LikeIcon,
			   	 (int)LocalSpriteDepth.ButtonDecal,
				PositionParent.transform);
			m_pSprite_LikeIcon.SetPositionXY(pInfoData.Pos_LikeIcon.V2);
			
			m_pSprite_LikeCheckmark = TK2DFactory.Get.CreateSprite(null,
				pInfoData.Asset_LikeCheckmark,
				(int)LocalSpriteDepth.Checkmark,
				PositionParent.transform);
			m_pSprite_LikeCheckmark.SetPositionXY(pInfoData.Pos_LikeCheckmark.V2);
			m_pSprite_LikeCheckmark.SetScaleXY(pInfoData.Scale_LikeCheckmark);
			
			// New holder under the like button. Icon and checkmark are moved into it and it is
			// bound to the button animation, so both follow presses. The holder gets zero position
			// and unit scale once it is parented.
			GameObject pLikeAnimationHolder = new GameObject();
			pLikeAnimationHolder.transform.SetParent(m_pButton_Like.transform);
			pLikeAnimationHolder.transform.SetPositionXY(Vector2.zero);
			pLikeAnimationHolder.transform.SetScaleXY(Vector2.one);
			
			m_pSprite_LikeIcon.transform.SetParent(pLikeAnimationHolder.transform);
			m_pSprite_LikeCheckmark.transform.SetParent(pLikeAnimationHolder.transform);
			
			m_pButton_Like.RegisterAnimation(
				"Default",
				pLikeAnimationHolder.transform);
			
			if (bPlayerIsVisitee)
			{
				// The favorite button is offered only when the visited user is not found as a
				// social-service friend of this player.
				ByteString localFriendID = GameLogic.Get.UserIDOfCurrentWorld.Value._id;
				SocialServiceFriend pFriend;
				if (!SocialServiceManager.Get.TryToGetFriendForUserId(localFriendID, out pFriend))
				{
					// Favorite button.
					m_pButton_Favorite = TK2DFactory.Get.CreateButton(null,
						pInfoData.Asset_FavoriteButtonNormal, pInfoData.Asset_FavoriteButtonPressed, null, null,
						(int)LocalSpriteDepth.Button,
						null, null, null, null, OnClick_Favorite,
						PositionParent.transform);
					m_pButton_Favorite.SetPositionXY(pInfoData.Pos_FavoriteButton.V2);
					
					m_pSprite_FavoriteIcon = TK2DFactory.Get.CreateSprite(null,
						pInfoData.Asset_FavoriteIcon,
					   	 (int)LocalSpriteDepth.ButtonDecal,
						PositionParent.transform);
					m_pSprite_FavoriteIcon.SetPositionXY(pInfoData.Pos_FavoriteIcon.V2);
					m_pSprite_FavoriteIcon.SetScaleForSize(pInfoData.ScaledSize_FavoriteIcon.V2);
					
					m_pSprite_FavoriteCheckmark = TK2DFactory.Get.CreateSprite(null,
						pInfoData.Asset_FavoriteCheckmark,
						(int)LocalSpriteDepth.Checkmark,
						PositionParent.transform);
					m_pSprite_FavoriteCheckmark.SetPositionXY(pInfoData.Pos_FavoriteCheckmark.V2);
					m_pSprite_FavoriteCheckmark.SetScaleXY(pInfoData.Scale_FavoriteCheckmark);
					
					GameObject pFavoriteAnimationHolder = new GameObject();
					pFavoriteAnimationHolder.transform.SetParent(m_pButton_Favorite.transform);
					pFavoriteAnimationHolder.transform.SetPositionXY(Vector2.zero);
					pFavoriteAnimationHolder.transform.SetScaleXY(Vector2.one);
					
					m_pSprite_FavoriteIcon.transform.SetParent(pFavoriteAnimationHolder.transform);
					m_pSprite_FavoriteCheckmark.transform.SetParent(pFavoriteAnimationHolder.transform);
					
					m_pButton_Favorite.RegisterAnimation(
						"Default",
						pFavoriteAnimationHolder.transform);
					
					// The favorite count is queried only when the favorite button exists, so its
					// label is set only in that case.
					QueryFavoriteAmount();
				}
			}

			// Title up top.
			string worldName = GameLogic.Get.CurrentWorldName;
			RALREVANText.JSON_TextConfig textConfig = null;
			var pLimits = JSONData.Get.Tuning_Game.VisitingHUD_Limits;
			// Picks the title style by name length. If the large limit were 10 and the medium
			// limit 16, a 12-character name would use the medium config and a 20-character name
			// the small one.
			if (worldName.Length < pLimits.MaxUsernameLength_Large)
			{
				textConfig = pInfoData.TextConfig_TitleName_Large;
			}
			else if (worldName.Length < pLimits.MaxUsernameLength_Medium)
			{
				textConfig = pInfoData.TextConfig_TitleName_Medium;
			}
			else
			{
				textConfig = pInfoData.TextConfig_TitleName_Small;
			}

			// Keyed SetText creates or updates the "Title_Name" label, which DestroyTownInfoHUD
			// later clears by the same key.
			SetText(
				"Title_Name",
				textConfig,
				worldName ?? string.Empty);

			// Like count is queried for NPC and player towns alike; QueryLikeAmountImpl picks the
			// server call.
			QueryLikeAmount();
			
			// Checkmark state mirrors the cached GameLogic flags. The favorite checkmark is
			// touched only when it was built, that is for a non-friend visitee.
			if (GameLogic.Get.UserIsFavorite == true && bPlayerIsVisitee != false && m_pSprite_FavoriteCheckmark != null)
			{
				m_pSprite_FavoriteCheckmark.Show();
			}
			else if (bPlayerIsVisitee && m_pSprite_FavoriteCheckmark != null)
			{
				m_pSprite_FavoriteCheckmark.Hide();
			}
			
			if (GameLogic.Get.UserIsLiked == true)
			{
				m_pSprite_LikeCheckmark.Show();
			}
			else
			{
				m_pSprite_LikeCheckmark.Hide();
			}
		}
		
		private void DestroyTownInfoHUD()
		{
			// Stops tracked coroutines here as well, since server replies could otherwise set text
			// or show checkmarks on widgets freed below.
			StopAllTrackedCoroutines();
			RALREVANEngine.Get.SafeStopCoroutine(ref m_corQueryLikeAmount);
			RALREVANEngine.Get.SafeStopCoroutine(ref m_corQueryFavoriteAmount);
			
			RALREVANEngine.SafeDestroy(ref m_pText_NetWorth);
			
			// Text labels created through keyed SetText are removed by the same keys.
			ClearText("Title_Name");
			ClearText("Num_Likes");
			ClearText("Num_Favorites");
			
			MTLTK2D.SafeDestroy(ref m_pSprite_InfoBackground);
			MTLTK2D.SafeDestroy(ref m_pSprite_InfoTopBackground);
			MTLTK2D.SafeDestroy(ref m_pSprite_Profile);
			MTLTK2D.SafeDestroy(ref m_pSprite_SocialProfile);
			MTLTK2D.SafeDestroy(ref m_pSprite_ProfileBorder);
			MTLTK2D.SafeDestroy(ref m_pSprite_NetWorth);
			MTLTK2D.SafeDestroy(ref m_pSprite_Background_NetWorth);
			MTLTK2D.SafeDestroy(ref m_pSprite_Background_NetWorthBorder);
			
			MTLTK2D.SafeDestroy(ref m_pButton_Like);
			MTLTK2D.SafeDestroy(ref m_pSprite_LikeIcon);
			MTLTK2D.SafeDestroy(ref m_pSprite_LikeCheckmark);
			
			MTLTK2D.SafeDestroy(ref m_pButton_Favorite);
			MTLTK2D.SafeDestroy(ref m_pSprite_FavoriteIcon);
			MTLTK2D.SafeDestroy(ref m_pSprite_FavoriteCheckmark);
			
			// The scale helper goes last, after the sprites parented to it have been released.
			RALREVANEngine.SafeDestroy(ref m_pGameObject_ScaleHelper);
		}
		
		private void OnClick_Like(tk2dUIItem pItem)
		{
			if (GameLogic.Get.IsInNPCWorld())
			{
				// Like the NPC.
				RALREVANEngine.Get.SafeStopCoroutine(ref m_corLikeUser);
				// LikeNPCImpl is started directly, not through TrackCoroutine, so only the
				// m_corLikeUser field lets it be stopped.
				m_corLikeUser = LikeNPCImpl();
				RALREVANEngine.Get.StartCoroutine(m_corLikeUser);
			}
			else
			{
				RALREVANEngine.Get.SafeStopCoroutine(ref m_corLikeUser);
				m_corLikeUser = TrackCoroutine(LikeUserImpl());
				RALREVANEngine.Get.StartCoroutine(m_corLikeUser);
			}
		}
		
		private void OnClick_Favorite(tk2dUIItem pItem)
		{
			// Chooses unfavorite or favorite from the cached flag. The checkmark switches at once,
			// before the server answers, while the flag itself changes only on a successful
			// response.
			if (GameLogic.Get.UserIsFavorite == true)
			{
				RALREVANEngine.Get.SafeStopCoroutine(ref m_corFavoriteUser);
				// The name "UnfavoriteUser" is passed to TrackCoroutine; the favorite path passes
				// "FavoriteUser".
				m_corFavoriteUser = TrackCoroutine(UnfavoriteUserImpl(), "UnfavoriteUser");
				RALREVANEngine.Get.StartCoroutine(m_corFavoriteUser);
				
				m_pSprite_FavoriteCheckmark.Hide();
			}
			else
			{
				RALREVANEngine.Get.SafeStopCoroutine(ref m_corFavoriteUser);
				m_corFavoriteUser = TrackCoroutine(FavoriteUserImpl(), "FavoriteUser");
				RALREVANEngine.Get.StartCoroutine(m_corFavoriteUser);
				
				m_pSprite_FavoriteCheckmark.Show();
			}
		}
		
		private void QueryFavoriteAmount()
		{
			// Stops any earlier count query, so only the newest reply writes the label.
			RALREVANEngine.Get.SafeStopCoroutine(ref m_corQueryFavoriteAmount);
			m_corQueryFavoriteAmount = TrackCoroutine(QueryFavoriteAmountImpl());
			RALREVANEngine.Get.StartCoroutine(m_corQueryFavoriteAmount);
		}
		
		/// <summary>
		/// Reads the follower count for the visited user and writes it to the "Num_Favorites"
		/// label; a failed response leaves the label as it was, with no error shown.
		/// </summary>
		private IEnumerator QueryFavoriteAmountImpl()
		{
			var pInfoData = m_pConfig.InfoHUD;
			var pNumFavoritesResult = new RALREVAN.ServerCommunication.Response<GetNumFollowersResponseData>();
			yield return RALREVAN.WB.ServerCommunication.Get.GetNumFollowers(GameLogic.Get.UserIDOfCurrentWorld.Value, pNumFavoritesResult);
			if (pNumFavoritesResult.responseCode == 0)
			{
				SetText(
					"Num_Favorites",
					pInfoData.TextConfig_FavoriteAmount,
					pNumFavoritesResult.data.Num.ToString());
			}
		}

		private void QueryLikeAmount()
		{
			RALREVANEngine.Get.SafeStopCoroutine(ref m_corQueryLikeAmount);
			m_corQueryLikeAmount = TrackCoroutine(QueryLikeAmountImpl());
			RALREVANEngine.Get.StartCoroutine(m_corQueryLikeAmount);
		}
		
		/// <summary>
		/// NPC towns read an int NumLikes; player towns read Num and cast it to int. Either failure
		/// goes to HandleError and the label keeps its old text.
		/// </summary>
		private IEnumerator QueryLikeAmountImpl()
		{
			int iNumLikes = 0;
			if (GameLogic.Get.IsInNPCWorld())
			{
				var pNumLikesResponse = new RALREVAN.ServerCommunication.Response<NumNPCLikes>();
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RALREVAN.WB.ServerCommunication.Get.GetLikes_NPC(pNumLikesResponse)));
				if (pNumLikesResponse.responseCode != 0)
				{
					GameLogic.Get.HandleError(pNumLikesResponse.message);
					yield break;
				}
				iNumLikes = pNumLikesResponse.data.NumLikes;
			}
			else
			{
				var pNumLikesResponse = new RALREVAN.ServerCommunication.Response<GetNumLikesResponseData>();
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RALREVAN.WB.ServerCommunication.Get.GetNumLikes(pNumLikesResponse, GameLogic.Get.UserIDOfCurrentWorld)));
				if (pNumLikesResponse.responseCode != 0)
				{
					GameLogic.Get.HandleError(pNumLikesResponse.message);
					yield break;
				}
				iNumLikes = (int)pNumLikesResponse.data.Num;
			}

			var pInfoData = m_pConfig.InfoHUD;
			SetText(
				"Num_Likes",
				pInfoData.TextConfig_LikeAmount,
				iNumLikes.ToString());
		}
		
		private void OnClick_ProfilePicture(tk2dUIItem pItem)
		{
			// Opens the NPC info menu in NPC worlds, otherwise the visited player's info menu.
			if (GameLogic.Get.IsInNPCWorld())
			{
				Menu_UserInfo_NPC.Get.Create();
			}
			else
			{
				Menu_UserInfo_Visitee.Get.Create();
			}
		}
		
		private void StopAllAnimatedViews()
		{
			// Only the home button is checked; it and the overlay parent are created and destroyed
			// together by Create and Destroy.
			if (m_pButton_Home != null)
			{
				StopAnimateView(m_pButton_Home.transform);
				StopAnimateView(m_pGameObject_HomeOverlayParent.transform);
			}
		}
		
		/// <summary>
		/// Tries Facebook first, then Google Play. A service is used only when the visitee has an
		/// id for it and this player is logged into it. A cached texture is applied at once,
		/// otherwise a tracked coroutine fetches it and calls SwitchToSocialProfile.
		/// </summary>
		private void TryAndLoadSocialProfilePicture()
		{
			SocialServiceManager pSocialService = SocialServiceManager.Get;
			GameLogic pGameLogic = GameLogic.Get;
			string strServiceId;

			if (!string.IsNullOrEmpty(pGameLogic.FacebookId_Visitee) && pSocialService.IsServiceLoggedIn(SocialServiceType.Facebook))
			{
				strServiceId = pGameLogic.FacebookId_Visitee;
				Texture2D pCachedTexture;
				if (RALREVAN.WB.UserInfoCache.Get.TryToGetTextureFromCache(strServiceId, out pCachedTexture))
				{
					ReplaceProfilePicture(pCachedTexture);
				}
				else
				{
					RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pSocialService.GetProfilePicture(SocialServiceType.Facebook, pGameLogic.FacebookId_Visitee, SwitchToSocialProfile)));
				}
			}
			else if (!string.IsNullOrEmpty(pGameLogic.GooglePlayId_Visitee) && pSocialService.IsServiceLoggedIn(SocialServiceType.GooglePlay))
			{
				strServiceId = pGameLogic.GooglePlayId_Visitee;
				Texture2D pCachedTexture;
				if (RALREVAN.WB.UserInfoCache.Get.TryToGetTextureFromCache(strServiceId, out pCachedTexture))
				{
					ReplaceProfilePicture(pCachedTexture);
				}
				else
				{
					RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pSocialService.GetProfilePicture(SocialServiceType.GooglePlay, pGameLogic.GooglePlayId_Visitee, SwitchToSocialProfile)));
				}
			}
		}
		
		/// <summary>
		/// Callback for the picture fetch. Errors leave the generic profile in place. A texture
		/// goes to the cache first and replaces the placeholder only if it still exists, which it
		/// does not once the HUD is destroyed or the picture was already replaced.
		/// </summary>
		private void SwitchToSocialProfile(string strServiceId, Texture2D pTexture, SocialServiceError pError)
		{
			if (pError != null)
			{
				// We don't really care.
			}
			else if (pTexture != null)
			{
				// Register the texture in the UserInfoCache.
				// The UserInfoCache handles the lifespan so we don't have to manage textures.
				RALREVAN.WB.UserInfoCache.Get.RegisterProfileTexture(strServiceId, pTexture);

				// Replace the generic profile with the social profile.
				if (m_pSprite_Profile != null)
				{
					ReplaceProfilePicture(pTexture);
				}
			}
		}

		private void ReplaceProfilePicture(Texture2D pTexture)
		{
			// Pushes Menu_2 so the new sprite is made on the HUD's layer whatever layer is
			// current; the matching Pop at the end must stay paired with it.
			MTLTK2D.Get.PushRenderLayer((int)MTLTK2D.RenderLayer.Menu_2);
			// The new sprite takes the placeholder's depth and parent, so it joins the scale
			// helper and keeps its draw order and press animation.
			m_pSprite_SocialProfile = TK2DFactory.Get.CreateSpriteFromTexture(
					pTexture,
					m_pSprite_Profile.GetLocalDepth(),
					m_pSprite_Profile.transform.parent);
			m_pSprite_SocialProfile.SetPositionXY(m_pSprite_Profile.GetPositionXY());
			
			// Target size is scale x times original size; with scale 0.5 and size (128, 128) the
			// picture is fitted to (64, 64). The placeholder is read before it is destroyed below.
			m_pSprite_SocialProfile.SetScaleForSize(m_pSprite_Profile.GetScaleX()*m_pSprite_Profile.GetSize());
			
			// Binding the sprite to its texture in UserInfoCache lets the cache handle the
			// texture's lifetime, which the HUD leaves alone.
			RALREVAN.WB.UserInfoCache.Get.RegisterTextureSprite(pTexture, m_pSprite_SocialProfile);
			
			// Placeholder is destroyed, so later SwitchToSocialProfile calls see null and do not
			// replace again.
			MTLTK2D.SafeDestroy(ref m_pSprite_Profile);
			MTLTK2D.Get.PopRenderLayer();
		}
		
		
		private void PushNotification_FavoritedWorld()
		{
			//Notify locally.
			RALREVANAppNotificationManager.NotificationData pNData = new RALREVANAppNotificationManager.NotificationData(
				JSONData.Get.Tuning_Game.AppNotificationData.TextKey_FavoritedWorld.LocalizeKey(),
				-1, -1, false, null);
			
			RALREVANAppNotificationManager.Get.PushNotification(pNData);
		}
		
		private IEnumerator Handle_Transition_SocialButton(bool bOpenAnimation)
		{
			// For the open case the buttons are shown before scaling, so the grow from 0 is
			// visible.
			if (bOpenAnimation != false)
			{
				// Show the buttons now so we can do the open animation.
				if (m_pButton_Social != null)
				{
					m_pButton_Social.Show();
				}
				if (m_pButton_Home != null)
				{
					m_pButton_Home.Show();
				}
				if (m_pSprite_Home_Overlay != null)
				{
					m_pSprite_Home_Overlay.Show();
				}
			}
			
			// Animate the buttons.
			var fStartScale = bOpenAnimation ? 0.0f : 1.0f;
			var fEndScale = bOpenAnimation ? 1.0f : 0.0f;
			
			// The progressor runs over Time_Transition_SocialButton. The do-while applies at least
			// one scaled frame, even with a zero duration.
			Progressor_0to1 pProg = new Progressor_0to1(m_pConfig.Time_Transition_SocialButton);
			do
			{
				pProg.Update(RALREVANEngine.Get.DeltaTime);
				
				// Scale follows progress linearly between the ends; halfway through an open the
				// buttons are at 0.5.
				var fScale = Util.Math.GetInterpolatedValue(fStartScale, fEndScale, pProg.Progress);
				
				if (m_pButton_Social != null)
				{
					m_pButton_Social.SetScaleXY(fScale);
				}
				if (m_pButton_Home != null)
				{
					m_pButton_Home.SetScaleXY(fScale);
				}
				if (m_pSprite_Home_Overlay != null)
				{
					m_pSprite_Home_Overlay.SetScaleXY(fScale);
				}

				// Yields one frame per step, so the scale advances by RALREVANEngine's per-frame
				// DeltaTime.
				yield return CoroutineCaches.NextFrame;
			}
			while (!pProg.Finished);
			
			// For the close case the buttons are hidden only after reaching scale 0, so the shrink
			// stays visible.
			if (bOpenAnimation == false)
			{
				if (m_pButton_Social != null)
				{
					m_pButton_Social.Hide();
				}
				if (m_pButton_Home != null)
				{
					m_pButton_Home.Hide();
				}
				if (m_pSprite_Home_Overlay != null)
				{
					m_pSprite_Home_Overlay.Hide();
				}
			}
		}
		
		private void OnClick_Social(tk2dUIItem pItem)
		{
			// Show the social menu.
			Menu_Social.Get.Create(Menu_Social.Context.Visiting);
		}
	}
}
