/*
 * Builds and redraws one slot of the player-market storefront scroll list. It picks one of ten
 * looks from the slot's sale info, the world the player is in, the player's xp level and the
 * market manager's slot-purchase state. The constructor sets up a fixed skeleton: an invisible
 * button, a two-level content hierarchy and the background sprite. SetSaleInfo and Refresh then go
 * through CreateDisplay, which calls one CreateDisplay_* builder; each builder records its
 * DisplayType, calls ClearAll to remove the previous look's parts, sets the background state and
 * adds its own sprites and texts under the content object. The recorded DisplayType later decides
 * whether touches animate the button, and clicking an unlockable slot runs a tracked coroutine
 * that may ask for a second tap, charges the cost and refreshes the storefront.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using RALREVAN.TK2D;
using RALREVAN.Util;

namespace RALREVAN.WB
{
	using SaleConfig = JSON_Menus_WB.JSON_PlayerMarket_Storefront.JSON_EntryConfig;

	/// <summary>
	/// One storefront slot entry. Its skeleton lasts as long as the entry, while the per-look
	/// sprites, buttons and texts held in the fields below are rebuilt on every Refresh.
	/// </summary>
	public class MenuEntry_Storefront_StoreSlot : MenuEntry_Base
	{
		#region Inner Enums

		/// <summary>
		/// The ten looks a slot can take. Only the CreateDisplay_* builders write this value, and
		/// only ShouldAnimateOnTouch reads it.
		/// </summary>
		private enum DisplayType
		{
			Home_Sold,
			Foreign_Sold,
			Foreign_ItemLocked,
			Home_Unsold,
			Foreign_Unsold_SalePending,
			Foreign_Unsold,
			Home_PurchasableSlot,
			Home_FriendSlot,
			Home_Empty,
			Foreign_Empty
		}

		/// <summary>
		/// Depth values this entry uses, cast to float or int, when it creates sprites. Counting
		/// from Decal_FriendLocked = 0 gives Text 1, Text_Outline 2, ButtonWithCost_Min 3,
		/// ButtonWithCost_Max 11, Button 12, Content 13 through Rectangle_Back 17, PriceBackground
		/// 18, Icon 19 and Background 20.
		/// </summary>
		public enum LocalSpriteDepth
		{
			UNSPECIFIED = -1,
			Decal_FriendLocked,

			Text,
			Text_Outline,
			ButtonWithCost_Min,
			/// <summary>
			/// Reserves the nine values 3 to 11 for the layers of a UIButtonWithCost, so Button
			/// follows at 12.
			/// </summary>
			ButtonWithCost_Max = ButtonWithCost_Min + 8,
			Button,

			Content,
			Border_Highlight,
			Rectangle_Front,
			Rectangle_Mid,
			Rectangle_Back,

			PriceBackground,
			Icon,

			Background,

			COUNT,
			LAST = Background,
		}

		/// <summary>
		/// Maps the base class depth names to the same numbers this class's own enum gives them,
		/// for example Text 1, Button 12 and Background 20. Any name not listed resolves to 0,
		/// including the button-with-cost, price and icon depths.
		/// </summary>
		public override int ResolveLocalSpriteDepth( MenuEntry_Base.LocalSpriteDepth eLocalSpriteDepth )
		{
			switch( eLocalSpriteDepth )
			{
				case MenuEntry_Base.LocalSpriteDepth.Text:					return 1;
				case MenuEntry_Base.LocalSpriteDepth.Text_Outline:			return 2;

				case MenuEntry_Base.LocalSpriteDepth.Button:				return 12;

				case MenuEntry_Base.LocalSpriteDepth.Content:				return 13;
				case MenuEntry_Base.LocalSpriteDepth.Border_Highlight:		return 14;
				case MenuEntry_Base.LocalSpriteDepth.Rectangle_Front:		return 15;
				case MenuEntry_Base.LocalSpriteDepth.Rectangle_Mid:		return 16;
				case MenuEntry_Base.LocalSpriteDepth.Rectangle_Back:		return 17;

				case MenuEntry_Base.LocalSpriteDepth.Background:			return 20;
				default:									break;
			}

			return 0;
		}

		#endregion

		/// <summary>
		/// Layout, asset and text-key configuration, read from the loaded JSON menu data when the
		/// entry is created. Every builder takes its positions, scales and keys from here.
		/// </summary>
		private SaleConfig m_pEntryConfig = JSONData.Get.Menus_WB.PlayerMarket_Storefront.EntryConfig;

		/// <summary>
		/// Optional per-look parts. The builders create them and ClearAll destroys them, so any of
		/// these may be unset for the current look.
		/// </summary>
		private tk2dSprite m_pSprite_Background;
		private tk2dSprite m_pSprite_PriceBackground;
		private tk2dSprite m_pSprite_ItemIcon;
		private tk2dSprite m_pSprite_PriceIcon;

		private tk2dSprite m_pSprite_Ad;

		private tk2dSprite m_pSprite_UserBackground;
		private tk2dSprite m_pSprite_UserIcon;

		private tk2dSprite m_pSprite_XPIcon;

		private UIButtonWithCost m_pUIButtonWithCost_SlotPurchase;

		private UIButtonWithCost m_pUIButton_FriendLocked;
		private tk2dSprite m_pButtonDecal_FriendLocked;

		/// <summary>
		/// Position of this entry in the storefront. It is used to query pending actions and the
		/// purchasable slot type, and it is passed back to the storefront menu after a purchase.
		/// </summary>
		private int m_iIndex;
		private PlayerMarketSaleInfo m_pSaleInfo;

		private Button m_pButton;

		/// <summary>
		/// Root is the transform the button animation drives; Content sits inside it and is the
		/// parent of every sprite and text the builders create.
		/// </summary>
		private GameObject m_pContentObject_Root;
		private GameObject m_pContentObject;

		/// <summary>
		/// Look chosen by the last CreateDisplay call. Until a display is built it holds Home_Sold,
		/// the enum's first value.
		/// </summary>
		private DisplayType m_eDisplayType;

		/// <summary>
		/// Builds the fixed parts of the entry inside render layer 9. The Push here must stay
		/// matched by the Pop at the end.
		/// </summary>
		public MenuEntry_Storefront_StoreSlot( ScrollableMenu pScrollableMenu )
		{
			MTLTK2D.Get.PushRenderLayer( 9 );

			// Read before AddEntry, so it is the number of entries already present: the first slot
			// gets 0 and the fourth gets 3.
			m_iIndex = pScrollableMenu.Entries.Count;

			this.Create( pScrollableMenu, pScrollableMenu.ScrollableMenuConfig, pScrollableMenu.ContentObject, m_iIndex, 2 );

			SetBackgroundAsset( null, null, State.ALL );

			pScrollableMenu.AddEntry( this );

			// A 50 by 50 sliced button with alpha 0 serves as the invisible touch target and
			// animation carrier for the whole slot.
			m_pButton = StandardWidgets.Get.CreateSlicedButton( null, 0, null, null, ParentTransform,
																tk2dBaseSprite.Anchor.MiddleCenter, Vector2.zero, new Vector2( 50f, 50f ), false, false );

			m_pButton.SetPositionXY( 0f, 0f );
			m_pButton.SetAlpha( 0f );

			// Root is placed at the background position and Content is shifted back by the same
			// vector. With Pos_Background (40, -10), root sits at (40, -10) and Content at (-40,
			// 10) inside it, so children keep their configured coordinates relative to the button.
			// Any scaling in the Default animation on root pivots about the background's point.
			m_pContentObject_Root = MTLTK2D.Get.CreateEmptyGameObject( "Content Root", m_pButton.gameObject );
			m_pContentObject_Root.transform.SetPositionXY( m_pEntryConfig.Pos_Background.V2 );

			m_pContentObject = MTLTK2D.Get.CreateEmptyGameObject( "Content", m_pContentObject_Root );
			m_pContentObject.transform.SetPositionXY( -m_pEntryConfig.Pos_Background.V2 );

			m_pButton.RegisterAnimation( "Default", m_pContentObject_Root.transform, false, false );

			// The background is the only sprite created here. The SetSlot_* helpers later swap its
			// asset and material instead of recreating it.
			m_pSprite_Background = TK2DFactory.Get.CreateSprite( null, m_pEntryConfig.Asset_Background_Default, (float)LocalSpriteDepth.Background, m_pContentObject.transform );
			m_pSprite_Background.SetPositionXY( m_pEntryConfig.Pos_Background.V2 );

			MTLTK2D.Get.PopRenderLayer();
		}

		public PlayerMarketSaleInfo SaleInfo { get { return m_pSaleInfo; } }

		public GameObject BackgroundObject { get { return m_pSprite_Background.gameObject; } }

		public int Index { get { return m_iIndex; } }

		/// <summary>
		/// A null sale info is accepted; it sends CreateDisplay to the purchasable, friend or empty
		/// slot looks.
		/// </summary>
		public void SetSaleInfo( PlayerMarketSaleInfo pSaleInfo )
		{
			m_pSaleInfo = pSaleInfo;

			Refresh();
		}

		/// <summary>
		/// Plays the press-then-click animation whatever the display type. The storefront menu
		/// tracks this coroutine, not this entry.
		/// </summary>
		public void AnimateForChange()
		{
			RALREVANEngine.Get.StartCoroutine( Menu_PlayerMarket_Storefront.Get.TrackCoroutine( AnimateImpl() ) );
		}

		#region MenuEntry_Base Implementation

		/// <summary>
		/// Runs the base refresh first, then fully rebuilds the current look.
		/// </summary>
		public override void Refresh()
		{
			base.Refresh();

			CreateDisplay();
		}

		/// <summary>
		/// Touch feedback plays only for looks that ShouldAnimateOnTouch accepts. AnimateUp and
		/// AnimateClick use the same gate.
		/// </summary>
		public void AnimateDown()
		{
			if( ShouldAnimateOnTouch() )
			{
				m_pButton.AnimateDown();
			}
		}

		public void AnimateUp()
		{
			if( ShouldAnimateOnTouch() )
			{
				m_pButton.AnimateUp();
			}
		}

		public void AnimateClick()
		{
			if( ShouldAnimateOnTouch() )
			{
				m_pButton.AnimateClick();
			}
		}

		/// <summary>
		/// Stops tracked coroutines first, so a purchase or login coroutine cannot resume against
		/// destroyed objects. It then removes the per-look parts, then the background, then Content
		/// before its parent root, and finally the base entry.
		/// </summary>
		public override void Destroy()
		{
			this.StopAllTrackedCoroutines();

			ClearAll();

			MTLTK2D.SafeDestroy( ref m_pSprite_Background );

			MTLTK2D.SafeDestroy( ref m_pContentObject );
			MTLTK2D.SafeDestroy( ref m_pContentObject_Root );

			base.Destroy();
		}

		/// <summary>
		/// Returns true for Home_Sold, Home_Unsold, Foreign_Unsold and Home_Empty. It returns false
		/// for the other six looks and for any value outside the enum.
		/// </summary>
		protected override bool ShouldAnimateOnTouch()
		{
			switch( m_eDisplayType )
			{
				case DisplayType.Home_Sold:
				case DisplayType.Home_Unsold:
				case DisplayType.Foreign_Unsold:
				case DisplayType.Home_Empty:
					return true;

				case DisplayType.Foreign_Sold:
				case DisplayType.Foreign_ItemLocked:
				case DisplayType.Foreign_Unsold_SalePending:
				case DisplayType.Home_PurchasableSlot:
				case DisplayType.Home_FriendSlot:
				case DisplayType.Foreign_Empty:
					return false;
			}

			return false;
		}

		#endregion

		#region Display Types

		/// <summary>
		/// With sale info, sold slots split by world, and unsold slots in the home world show as
		/// Home_Unsold. Elsewhere it tries the item lock, then a pending PurchaseItem action at
		/// this index, then plain Foreign_Unsold, in that order. Without sale info, the purchasable
		/// slot type is checked before the world, so a purchasable or friend slot takes the place
		/// of an empty look.
		/// </summary>
		private void CreateDisplay()
		{
			MTLTK2D.Get.PushRenderLayer( 9 );

			if( m_pSaleInfo != null )
			{
				// Both levels are read before the sold check, so the market ID must resolve to a
				// resource spec even for sold or home-world slots.
				int iXPLevel = LevelManager.Get.GetLevel( "xp" );
				int iItemXPLevel = ResourceSpecManager.Get.GetResourceSpecFromMarketID( m_pSaleInfo.MarketID ).ItemLevel;

				if( m_pSaleInfo.Sold )
				{
					if( GameLogic.Get.IsInHomeWorld() )
					{
						CreateDisplay_Home_Sold();
					}
					else
					{
						CreateDisplay_Foreign_Sold();
					}
				}
				else if( GameLogic.Get.IsInHomeWorld() )
				{
					CreateDisplay_Home_Unsold( m_pSaleInfo.Advertised );
				}
				else if( ( iXPLevel < iItemXPLevel ) )
				{
					// Reached only when the player's xp level is strictly lower than the item's: a
					// level-11 player gets this look for a level-12 item, but a level-12 player
					// does not.
					CreateDisplay_Foreign_ItemLocked();
				}
				else if( PlayerMarketManager.Get.GetPendingAction( m_iIndex ) == PlayerMarketManager.PlayerMarketAction.PurchaseItem )
				{
					CreateDisplay_Foreign_Unsold_SalePending();
				}
				else
				{
					CreateDisplay_Foreign_Unsold();
				}
			}
			else
			{
				// NONE means no unlockable slot here. HCSlot gets the cost button, and every other
				// non-NONE value is treated as a friend slot.
				PlayerMarketManager.PurchaseSlotType eSlotType = PlayerMarketManager.Get.IsStorefrontSlotPurchasable( this.ViewIndex );

				if( eSlotType != PlayerMarketManager.PurchaseSlotType.NONE )
				{
					if( eSlotType == PlayerMarketManager.PurchaseSlotType.HCSlot )
					{
						CreateDisplay_Home_PurchasableSlot();
					}
					else
					{
						CreateDisplay_Home_FriendSlot();
					}
				}
				else if( GameLogic.Get.IsInHomeWorld() )
				{
					CreateDisplay_Home_Empty();
				}
				else
				{
					CreateDisplay_Foreign_Empty();
				}
			}

			MTLTK2D.Get.PopRenderLayer();
		}

		/// <summary>
		/// The owner's unsold listing shows price and item normally, and adds the ad icon when the
		/// sale is advertised.
		/// </summary>
		private void CreateDisplay_Home_Unsold( bool bAdvertised )
		{
			m_eDisplayType = DisplayType.Home_Unsold;

			ClearAll();

			SetSlot_Default();

			CreatePriceBackground( false );
			CreatePriceDisplay( false );
			CreateResourceDisplay( false );

			if( bAdvertised )
			{
				CreateAdDisplay();
			}
		}

		private void CreateDisplay_Foreign_Unsold()
		{
			m_eDisplayType = DisplayType.Foreign_Unsold;

			ClearAll();

			SetSlot_Default();

			CreatePriceBackground( false );
			CreatePriceDisplay( false );
			CreateResourceDisplay( false );
		}

		/// <summary>
		/// Another player's listing with a purchase already pending at this index. It has the same
		/// parts as Foreign_Unsold, but the background, price backdrop, price icon and item icon
		/// use their alternate material.
		/// </summary>
		private void CreateDisplay_Foreign_Unsold_SalePending()
		{
			m_eDisplayType = DisplayType.Foreign_Unsold_SalePending;

			ClearAll();

			SetSlot_Disabled();

			CreatePriceBackground( true );
			CreatePriceDisplay( true );
			CreateResourceDisplay( true );
		}

		private void CreateDisplay_Home_Sold()
		{
			m_eDisplayType = DisplayType.Home_Sold;

			ClearAll();

			SetSlot_Default();

			CreatePriceBackground( false );
			CreatePriceDisplay( false );
			CreateUserDisplay();
			CreateSoldText_Home();
		}

		/// <summary>
		/// Sold in a foreign world: item, price backdrop and Sold label, with no price text. The
		/// background, item icon and price backdrop use the alternate material.
		/// </summary>
		private void CreateDisplay_Foreign_Sold()
		{
			m_eDisplayType = DisplayType.Foreign_Sold;

			ClearAll();

			SetSlot_Disabled();

			CreateResourceDisplay( true );
			CreatePriceBackground( true );
			CreateSoldText_Foreign();
		}

		private void CreateDisplay_Home_Empty()
		{
			m_eDisplayType = DisplayType.Home_Empty;

			ClearAll();

			SetSlot_Default();

			CreateEmptyText();
		}

		/// <summary>
		/// Another player's empty slot shows the default background and nothing else; the home
		/// version adds the empty text.
		/// </summary>
		private void CreateDisplay_Foreign_Empty()
		{
			m_eDisplayType = DisplayType.Foreign_Empty;

			ClearAll();

			SetSlot_Default();
		}

		/// <summary>
		/// Shows the item and price backdrop, with a level requirement in place of the price.
		/// </summary>
		private void CreateDisplay_Foreign_ItemLocked()
		{
			m_eDisplayType = DisplayType.Foreign_ItemLocked;

			ClearAll();

			SetSlot_Default();

			CreateResourceDisplay( false );
			CreatePriceBackground( false );
			CreateLevelRequirementDisplay();
		}

		/// <summary>
		/// Both unlockable looks use the locked background. The HC slot adds a cost button, and the
		/// friend slot adds a friend-count or login prompt.
		/// </summary>
		private void CreateDisplay_Home_PurchasableSlot()
		{
			m_eDisplayType = DisplayType.Home_PurchasableSlot;

			ClearAll();

			SetSlot_Locked();

			CreatePurchaseCostDisplay();
		}

		private void CreateDisplay_Home_FriendSlot()
		{
			m_eDisplayType = DisplayType.Home_FriendSlot;

			ClearAll();

			SetSlot_Locked();

			CreateFriendSlotDisplay();
		}

		/// <summary>
		/// Default and Disabled share the default asset and differ only in material; Locked swaps
		/// to the locked asset.
		/// </summary>
		private void SetSlot_Default()
		{
			m_pSprite_Background.SafeSetSprite( m_pEntryConfig.Asset_Background_Default );
			m_pSprite_Background.SwitchToBaseMaterial();
		}

		private void SetSlot_Locked()
		{
			m_pSprite_Background.SafeSetSprite( m_pEntryConfig.Asset_Background_Locked );
			m_pSprite_Background.SwitchToBaseMaterial();
		}

		private void SetSlot_Disabled()
		{
			m_pSprite_Background.SafeSetSprite( m_pEntryConfig.Asset_Background_Default );
			m_pSprite_Background.SwitchToAlternateMaterial();
		}

		private void CreateAdDisplay()
		{
			// Placed at Icon - 3, which is 16, the same depth as the user backdrop. The user icon
			// and xp icon use Icon - 4, which is 15.
			m_pSprite_Ad = TK2DFactory.Get.CreateSprite( null, m_pEntryConfig.Asset_AdIcon, (float)LocalSpriteDepth.Icon - 3f, m_pContentObject.transform );
			m_pSprite_Ad.SetPositionXY( m_pEntryConfig.Pos_AdIcon.V2 );
			m_pSprite_Ad.SetScaleXY( Vector2.one );
		}

		/// <summary>
		/// Buyer display for a sold home slot: a backdrop, a default user icon and the buyer's name
		/// from SoldToName.
		/// </summary>
		private void CreateUserDisplay()
		{
			m_pSprite_UserBackground = TK2DFactory.Get.CreateSprite( null, m_pEntryConfig.Asset_UserIconBackground, (float)LocalSpriteDepth.Icon - 3f, m_pContentObject.transform );
			m_pSprite_UserBackground.SetPositionXY( m_pEntryConfig.Pos_UserIconBackground.V2 );
			m_pSprite_UserBackground.SetScaleXY( m_pEntryConfig.Scale_UserIconBackground.Float );

			m_pSprite_UserIcon = TK2DFactory.Get.CreateSprite( null, m_pEntryConfig.Asset_DefaultUserIcon, (float)LocalSpriteDepth.Icon - 4f, m_pContentObject.transform );
			m_pSprite_UserIcon.SetPositionXY( m_pEntryConfig.Pos_UserIcon.V2 );
			m_pSprite_UserIcon.SetScaleXY( m_pEntryConfig.Scale_UserIcon.Float );

			RALREVANText pTextUserName = SetText( "Text_User", m_pEntryConfig.TextConfig_UserName, m_pSaleInfo.SoldToName );
			pTextUserName.transform.SetParent( m_pContentObject.transform );
			pTextUserName.SetPositionXY( m_pEntryConfig.TextConfig_UserName.Pos.V2 );
			pTextUserName.SetScaleXY( Vector2.one );
		}

		/// <summary>
		/// The home-world Sold label is rotated by the configured angle; the foreign version below
		/// is not rotated.
		/// </summary>
		private void CreateSoldText_Home()
		{
			RALREVANText pTextSold = SetText(	"Text_Sold",
											m_pEntryConfig.TextConfig_Sold_HomeWorld,
											m_pEntryConfig.TextKey_Sold.LocalizeKey() );

			pTextSold.transform.SetParent( m_pContentObject.transform );

			pTextSold.SetRotation_Degrees( m_pEntryConfig.Text_Sold_Rotation );

			pTextSold.SetPositionXY( m_pEntryConfig.TextConfig_Sold_HomeWorld.Pos.V2 );
			pTextSold.SetScaleXY( Vector2.one );
		}

		private void CreateSoldText_Foreign()
		{
			RALREVANText pTextSold = SetText(	"Text_Sold",
											m_pEntryConfig.TextConfig_Sold_ForeignWorld,
											m_pEntryConfig.TextKey_Sold.LocalizeKey() );

			pTextSold.transform.SetParent( m_pContentObject.transform );

			pTextSold.SetPositionXY( m_pEntryConfig.TextConfig_Sold_ForeignWorld.Pos.V2 );
			pTextSold.SetScaleXY( Vector2.one );
		}

		/// <summary>
		/// Has two forms. When full experience is displayed, the lock key appears unchanged,
		/// together with the abbreviated xp needed for the item's level and an xp icon. Otherwise
		/// &lt;LEVEL&gt; in the lock key is replaced by the item level, so an item level of 12 puts
		/// 12 in the text.
		/// </summary>
		private void CreateLevelRequirementDisplay()
		{
			ResourceSpec pSpec = ResourceSpecManager.Get.GetResourceSpecFromMarketID( m_pSaleInfo.MarketID );

			if( LevelManager.Get.ShouldDisplayFullExperience() )
			{
				long iExperienceRequired = LevelRequirementsManager.Get.GetExperienceRequiredForLevel( pSpec.ItemLevel, "xp" );

				RALREVANText pNeedMoreText = SetText(	"Text_Level",
													m_pEntryConfig.TextConfig_LevelLocked,
													m_pEntryConfig.TextKey_LevelLock.LocalizeKey() );
				pNeedMoreText.transform.SetParent( m_pContentObject.transform );
				pNeedMoreText.SetPositionXY( m_pEntryConfig.TextConfig_LevelLocked.Pos.V2 );
				pNeedMoreText.SetScaleXY( Vector2.one );

				string sXPText = Text.GetAbbreviatedNumber( iExperienceRequired );
				RALREVANText pExperienceText = SetText(	"Text_FullXP",
													m_pEntryConfig.TextConfig_FullXP,
													sXPText );
				pExperienceText.transform.SetParent( m_pContentObject.transform );
				pExperienceText.SetPositionXY( m_pEntryConfig.TextConfig_FullXP.Pos.V2 );
				pExperienceText.SetScaleXY( Vector2.one );

				m_pSprite_XPIcon = TK2DFactory.Get.CreateSprite( null, ResourceSpecManager.Get.GetAsset( "xp", "Storefront Slot Icon" ), (float)LocalSpriteDepth.Icon - 4f, m_pContentObject.transform );
				m_pSprite_XPIcon.SetPositionXY( m_pEntryConfig.Pos_XPIcon.V2 );
				m_pSprite_XPIcon.SetScaleXY( Vector2.one );
			}
			else
			{
				RALREVANText pText = SetText(	"Text_Level",
				                        	m_pEntryConfig.TextConfig_LevelLocked,
											m_pEntryConfig.TextKey_LevelLock.LocalizeKey().Replace( "<LEVEL>", pSpec.ItemLevel.ToString() ) );

				pText.transform.SetParent( m_pContentObject.transform );
				pText.SetPositionXY( m_pEntryConfig.TextConfig_LevelLocked.Pos.V2 );
				pText.SetScaleXY( Vector2.one );
			}
		}

		/// <summary>
		/// Price backdrop at depth 18; the disabled flag only switches its material.
		/// </summary>
		private void CreatePriceBackground( bool bDisabled )
		{
			m_pSprite_PriceBackground = TK2DFactory.Get.CreateSprite( null, m_pEntryConfig.Asset_PriceBackground, (float)LocalSpriteDepth.PriceBackground, m_pContentObject.transform );
			m_pSprite_PriceBackground.SetPositionXY( m_pEntryConfig.Pos_PriceBackground.V2 );
			m_pSprite_PriceBackground.SetScaleXY( Vector2.one );

			if( bDisabled )
			{
				m_pSprite_PriceBackground.SwitchToAlternateMaterial();
			}
		}

		private void CreatePriceDisplay( bool bDisabled )
		{
			// Currency icon at PriceBackground - 5, which is 13.
			m_pSprite_PriceIcon = TK2DFactory.Get.CreateSprite( null, ResourceSpecManager.Get.GetAsset( "sc", "Storefront Price Icon" ), (float)LocalSpriteDepth.PriceBackground - 5f, m_pContentObject.transform );
			m_pSprite_PriceIcon.SetPositionXY( m_pEntryConfig.Pos_PriceIcon.V2 );
			m_pSprite_PriceIcon.SetScaleXY( Vector2.one );

			// The price is formatted with separators. bDisabled below changes the icon's material
			// only, not the text.
			string sPriceString = Text.ConvertToStringWithDecimalSeparators( m_pSaleInfo.Price );

			RALREVANText pText = SetText(	"Text_Price",
										m_pEntryConfig.TextConfig_Price,
										sPriceString );

			pText.transform.SetParent( m_pContentObject.transform );
			pText.SetPositionXY( m_pEntryConfig.TextConfig_Price.Pos.V2 );
			pText.SetScaleXY( Vector2.one );

			if( bDisabled )
			{
				m_pSprite_PriceIcon.SwitchToAlternateMaterial();
			}
		}

		/// <summary>
		/// The item icon is scaled to the configured size rather than a fixed scale. The quantity
		/// replaces &lt;COUNT&gt; in the quantity key, so a quantity of 5 puts 5 in that place;
		/// bDisabled only changes the icon material.
		/// </summary>
		private void CreateResourceDisplay( bool bDisabled )
		{
			// Resource Icon
			ResourceSpec pResourceSpec = ResourceSpecManager.Get.GetResourceSpecFromMarketID( m_pSaleInfo.MarketID );
			m_pSprite_ItemIcon = TK2DFactory.Get.CreateSprite( null, ResourceSpecManager.Get.GetAsset( pResourceSpec.UniqueResourceCode, "Storefront Item Icon" ), (float)LocalSpriteDepth.Icon, m_pContentObject.transform );
			m_pSprite_ItemIcon.SetPositionXY( m_pEntryConfig.Pos_ResourceIcon.V2 );
			m_pSprite_ItemIcon.SetScaleForSize( m_pEntryConfig.Size_ResourceIcon.V2 );

			// Text Amount
			RALREVANText pText = SetText(	"Text_ResourceAmount",
										m_pEntryConfig.TextConfig_ResourceAmount,
										m_pEntryConfig.TextKey_Quantity.LocalizeKey().Replace( "<COUNT>", m_pSaleInfo.Quantity.ToString() ) );
			pText.transform.SetParent( m_pContentObject.transform );
			pText.SetPositionXY( m_pEntryConfig.TextConfig_ResourceAmount.Pos.V2 );
			pText.SetScaleXY( Vector2.one );

			if( bDisabled )
			{
				m_pSprite_ItemIcon.SwitchToAlternateMaterial();
			}
		}

		private void CreateEmptyText()
		{
			RALREVANText pText = SetText(	"Text_Empty",
										m_pEntryConfig.TextConfig_Empty,
										m_pEntryConfig.TextKey_Empty.LocalizeKey() );

			pText.transform.SetParent( m_pContentObject.transform );
			pText.SetPositionXY( m_pEntryConfig.TextConfig_Empty.Pos.V2 );
			pText.SetScaleXY( Vector2.one );
		}

		/// <summary>
		/// The cost fetched here is only for display; the purchase coroutine fetches it again
		/// before charging. The button starts at depth ButtonWithCost_Min (3), is parented to
		/// ParentObject and calls OnClick_PurchaseSlot.
		/// </summary>
		private void CreatePurchaseCostDisplay()
		{
			ResourceCollection pNextCost = PlayerMarketManager.Get.GetCostToUnlockNextHCSlot();

			m_pUIButtonWithCost_SlotPurchase = new UIButtonWithCost( this.ParentObject, (int)LocalSpriteDepth.ButtonWithCost_Min,
			                                                         m_pEntryConfig.ButtonWithCostConfig_SlotCost, pNextCost, "Storefront Price Icon",
																	 OnClick_PurchaseSlot, this );
		}

		/// <summary>
		/// Creates a button with no cost, icon name or click handler, plus a decal at depth 0. The
		/// text depends on the Facebook login: when logged in, &lt;NUM&gt; is replaced by the
		/// friends needed for the next social slot; otherwise a login prompt is shown.
		/// </summary>
		private void CreateFriendSlotDisplay()
		{
			m_pUIButton_FriendLocked = new UIButtonWithCost( this.ParentObject, (int)LocalSpriteDepth.ButtonWithCost_Min,
			                                                 m_pEntryConfig.ButtonWithCostConfig_FriendLocked, null, null, null, this );

			m_pButtonDecal_FriendLocked = TK2DFactory.Get.CreateSprite( null, m_pEntryConfig.Asset_Decal_FriendLocked, (float)LocalSpriteDepth.Decal_FriendLocked, m_pContentObject.transform );
			m_pButtonDecal_FriendLocked.SetPositionXY( m_pEntryConfig.Pos_Decal_FriendLocked.V2 );

			if( SocialServiceManager.Get.IsServiceLoggedIn( Social.SocialServiceType.Facebook ) )
			{
				int iNumberOfFriendsToUnlockSlot = PlayerMarketManager.Get.GetNumberOfFriendsToUnlockNextSocialSlot();

				SetText(	"Text_FriendLocked",
				            m_pEntryConfig.TextConfig_FriendLock,
							m_pEntryConfig.TextKey_NeedFriends.LocalizeKey().Replace( "<NUM>", iNumberOfFriendsToUnlockSlot.ToString() ) );
				GetText( "Text_FriendLocked" ).transform.SetParent( m_pContentObject.transform );
			}
			else
			{
				SetText(	"Text_FriendLocked",
				            m_pEntryConfig.TextConfig_FriendLock,
							m_pEntryConfig.TextKey_NeedLogin.LocalizeKey() );
				GetText( "Text_FriendLocked" ).transform.SetParent( m_pContentObject.transform );
			}
		}

		/// <summary>
		/// Removes every per-look part any builder can create, plus any tap-again-to-confirm
		/// floating text, so each builder starts from the skeleton alone. Every named text is
		/// cleared whether or not the current look made it.
		/// </summary>
		private void ClearAll()
		{
			FloatingTextPresentationManager.Get.DestroyText( JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext );

			MTLTK2D.SafeDestroy( ref m_pSprite_UserBackground );
			MTLTK2D.SafeDestroy( ref m_pSprite_UserIcon );
			MTLTK2D.SafeDestroy( ref m_pSprite_Ad );

			MTLTK2D.SafeDestroy( ref m_pSprite_ItemIcon );
			MTLTK2D.SafeDestroy( ref m_pSprite_PriceIcon );
			MTLTK2D.SafeDestroy( ref m_pSprite_XPIcon );
			MTLTK2D.SafeDestroy( ref m_pSprite_PriceBackground );

			RALREVANEngine.SafeDestroy( ref m_pUIButtonWithCost_SlotPurchase );

			RALREVANEngine.SafeDestroy( ref m_pUIButton_FriendLocked );
			MTLTK2D.SafeDestroy( ref m_pButtonDecal_FriendLocked );

			ClearText( "Text_FullXP" );
			ClearText( "Text_Level" );
			ClearText( "Text_User" );
			ClearText( "Text_Sold" );
			ClearText( "Text_ResourceAmount" );
			ClearText( "Text_Price" );
			ClearText( "Text_Empty" );
			ClearText( "Text_FriendLocked" );
		}

		#endregion

		/// <summary>
		/// Reads the slot type for this index again at click time and starts the purchase coroutine
		/// only for an HC slot. This entry tracks the coroutine, so Destroy stops it.
		/// </summary>
		private void OnClick_PurchaseSlot( tk2dUIItem pItem )
		{
			PlayerMarketManager.PurchaseSlotType ePurchaseSlotType = PlayerMarketManager.Get.IsStorefrontSlotPurchasable( m_iIndex );

			if( ePurchaseSlotType == PlayerMarketManager.PurchaseSlotType.HCSlot )
			{
				RALREVANEngine.Get.StartCoroutine( TrackCoroutine( Handle_AttemptPurchaseSlot( ePurchaseSlotType ) ) );
			}
		}

		/// <summary>
		/// With hard-currency confirmation on, the first tap only shows a tap-again floating text
		/// and ends; the next tap falls through to the purchase.
		/// </summary>
		private IEnumerator Handle_AttemptPurchaseSlot( PlayerMarketManager.PurchaseSlotType ePurchaseSlotType )
		{
			Button pButton = m_pUIButtonWithCost_SlotPurchase.ButtonObject;

			if( SettingsManager.Get.HardCurrencyConfirmation == true )
			{
				if( pButton.IsFirstClick() )
				{
					RALREVAN.TK2D.FloatingTextPresentationManager.Get.PresentText(	JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext,
					                                                   			JSONData.Get.Tuning_WB.TapAgainToConfirm.TextKey.LocalizeKey(),
																				JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext,
																				pButton.transform.gameObject );
					yield break;
				}
			}

			PlayerMarketManager pPlayerMarketManager = PlayerMarketManager.Get;

			switch( ePurchaseSlotType )
			{
				case PlayerMarketManager.PurchaseSlotType.HCSlot:
				{
					// The cost is read again here rather than reused from the button, and it is
					// charged only if the player can afford it.
					ResourceCollection pCost = PlayerMarketManager.Get.GetCostToUnlockNextHCSlot();

					if( ResourceManager.Get.CanAffordTransaction( pCost ) )
					{
						ResourceManager.Get.ApplyTransaction( pCost );

						// Spend animation starting from the configured screen position; 0.3f and
						// the asset and event names are passed as given.
						DooberTransactionManager.DooberTransactionCreationSpec pCreationSpec = new DooberTransactionManager.DooberTransactionCreationSpec(	pCost,
										JSONData.Get.Menus_WB.PlayerMarket_Storefront.Pos_DooberTransaction.V2,
										0.3f,
										"Upgrade Doober End",
										"Upgrade Doober Shadow",
										"SpentHC_Screen",
										DooberTransaction.DooberPositionType.Screen );

						DooberTransactionManager.Get.CreateDooberTransaction( pCreationSpec );

						// The slot is added after payment and the purchase is logged. The
						// storefront is refreshed at this index and scrolled to the end only if it
						// is still showing.
						pPlayerMarketManager.AddStorefrontSlot( ePurchaseSlotType );

						Menu_PlayerMarket_Storefront.Get.LogEvent_PurchasedSlot( pCost );

						if( Menu_PlayerMarket_Storefront.Get.Showing == true )
						{
							Menu_PlayerMarket_Storefront.Get.HandleSaleUpdate( m_iIndex );
							Menu_PlayerMarket_Storefront.Get.ScrollMenuToEnd();
						}
					}
					else
					{
						// If the player cannot afford it: with the IAP feature on, the
						// hard-currency store opens; otherwise two floating texts appear at the
						// button.
						if( FeaturesManager.Get.IsFeatureEnabled( "IAP" ) == true )
						{
							Menu_ResourceStore.Get.Create( "hc", "MissingResources",
							                              "Storefront Slot" );
						}
						else
						{
							JSON_IAP_Base pJSONData = RALREVAN.JSONData.Get.IAP_Base;

							FloatingTextPresentationManager.Get.PresentText( pJSONData.IAPDisabled_FloatTextKey, pJSONData.IAPDisabled_NoResourceMessage.LocalizeKey(), pJSONData.IAPDisabled_FloatTextKey,
																			pButton.transform.gameObject, 10 );
							FloatingTextPresentationManager.Get.PresentText( pJSONData.IAPDisabled_ResourceDetail_FloatTextKey, pJSONData.IAPDisabled_ResourceDetailMessage.LocalizeKey(), pJSONData.IAPDisabled_ResourceDetail_FloatTextKey,
																			pButton.transform.gameObject, 0, "hc" );
						}
					}

				}	break;

				default:
				{
					SocialServiceManager pSocialServiceManager = SocialServiceManager.Get;

					if( pSocialServiceManager.IsServiceLoggedIn( Social.SocialServiceType.Facebook ) == true )
					{
						Social.SocialResult pResult = new Social.SocialResult();
 						yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( pSocialServiceManager.BeginInviteToGameProcess( Social.SocialServiceType.Facebook, pResult ) ) );

						if( pResult.Succeeded == false )
						{
							Menu_FacebookSignInCancelled.Get.Create();
						}
					}
					else
					{
						Social.SocialResult pResult = new Social.SocialResult();
						yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( IdentityManager.Get.LoginToAuthenticator( Social.SocialServiceType.Facebook, pResult ) ) );

						if( pSocialServiceManager.IsServiceLoggedIn( Social.SocialServiceType.Facebook ) && Menu_PlayerMarket_Storefront.Get.Showing )
						{
							// Login succeeded, need to update social bonus slots
							Debug.Log( "Updating social slots..." );

							pPlayerMarketManager.UpdateSocialSlots();

							Menu_PlayerMarket_Storefront.Get.HandleSaleUpdate( m_iIndex );
							Menu_PlayerMarket_Storefront.Get.ScrollMenuToEnd();
						}
						else
						{
							if( !pResult.Succeeded )
							{
								Menu_FacebookSignInCancelled.Get.Create();
							}
						}
					}

				}	break;
			}
		}

		/// <summary>
		/// Press, wait 0.1 seconds, then click. Unlike AnimateDown and AnimateClick, it ignores
		/// ShouldAnimateOnTouch.
		/// </summary>
		private IEnumerator AnimateImpl()
		{
			m_pButton.AnimateDown();
			yield return new WaitForSeconds( 0.1f );
			m_pButton.AnimateClick();
		}
	}
}
