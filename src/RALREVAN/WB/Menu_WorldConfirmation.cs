/*
 * Shows a confirmation panel for a world, laid out from the WorldConfirmation JSON config. The
 * panel holds title and detail texts, the last-played date and time, XP, SC and HC amounts with
 * icons, and Confirm and Cancel buttons. Create pushes render layer 9, builds every sprite and
 * text while that layer is current, stores the callback and pops the layer. A child element's
 * depth is the difference between its own LocalSpriteDepth value and its parent's. Confirm runs
 * the stored callback and then destroys the menu, while Cancel only calls Close.
 */
using System;
using System.Text;

using RALREVAN.TK2D;
using RALREVAN.Util;

using UnityEngine;

namespace RALREVAN.WB
{
    public class Menu_WorldConfirmation : Menu_Base
    {
		#region Enums
		/// <summary>
		/// Menu-local draw depths. Scroller_Min to Scroller_Max reserve 0 to 12, COUNT (27) is one
		/// past the largest value, and LAST aliases Background (26).
		/// </summary>
		public enum LocalSpriteDepth
		{
			UNSPECIFIED =-1,
			
			Scroller_Min = 0,
			Scroller_Max = 12,
			
			Text = 13,
			Text_Outline = 14,
			
			ButtonDecal = 15,
			Button = 16,
			
			NetWorth = 17,
			SC = 18,
			HC = 19,
			
			Rectangle_Front = 20,
			Rectangle_Mid = 21,
			Rectangle_Back = 22,
			
			MenuDetail = 23,
			
			Background_WorldDetail = 24,
			Background_Title = 25,
			
			Background = 26,
			
			COUNT = 27,
			LAST = Background,
		}
		#endregion
		
		#region Vars
		/// <summary>
		/// Set by every constructor to the newest menu and cleared by the finalizer only while it
		/// still refers to that object.
		/// </summary>
		private static Menu_WorldConfirmation s_instance;

		private tk2dSlicedSprite m_pSprite_TitleBackground;
		private tk2dSlicedSprite m_pSprite_WorldDetailBackground;
					
		private RALREVANText m_pText_Confirm;
		private RALREVANText m_pText_Cancel;
		
		private RALREVANText m_pText_WorldName;
		private RALREVANText m_pText_Title;
		private RALREVANText m_pText_MenuDetail1;
		private RALREVANText m_pText_MenuDetail2;
		private RALREVANText m_pText_LastPlayed;
		private RALREVANText m_pText_LastPlayedTime;
		private RALREVANText m_pText_NetWorth;
		private RALREVANText m_pText_SC;
		private RALREVANText m_pText_HC;
		
		private Button m_pButton_Confirm;
		private Button m_pButton_Cancel;
		
		private tk2dSprite m_pSprite_Confirm;
		private tk2dSprite m_pSprite_Cancel;
		private tk2dSprite m_pSprite_MenuDetail;
		private tk2dSprite m_pSprite_NetWorth;
		private tk2dSprite m_pSprite_SC;
		private tk2dSprite m_pSprite_HC;
		
		/// <summary>
		/// Action run by OnClick_Confirm; it is stored near the end of Create and may be null.
		/// </summary>
		private Action m_pWorldCallback;
		#endregion
		
        #region Constructors
        public Menu_WorldConfirmation()
            : base()
        {
			s_instance = this;
        }
        #endregion

		#region Static Properties

		/// <summary>
		/// Gets the instance of this <see cref="Menu_WorldConfirmation"/> menu.
		/// </summary>
		/// <value>The instance of this <see cref="Menu_WorldConfirmation"/> menu.</value>
		public static Menu_WorldConfirmation Get
		{
			get { return s_instance; }
		}
		#endregion
		
        #region Destructors
        ~Menu_WorldConfirmation()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion

		#region ResolveLocalSpriteDepth
		/// <summary>
		/// Translates a base-menu depth to this menu's value; for example,
		/// Menu_Base.LocalSpriteDepth.Button gives 16. Any base value without a case, including
		/// Scroller_Min, falls through to Scroller_Min, which is 0.
		/// </summary>
		public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
		{
			switch(eLocalSpriteDepth)
			{
				case Menu_Base.LocalSpriteDepth.Scroller_Max:
					return (int)LocalSpriteDepth.Scroller_Max;
				case Menu_Base.LocalSpriteDepth.ButtonDecal:
					return (int)LocalSpriteDepth.ButtonDecal;
				case Menu_Base.LocalSpriteDepth.Button:
					return (int)LocalSpriteDepth.Button;
				case Menu_Base.LocalSpriteDepth.Text:
					return (int)LocalSpriteDepth.Text;
				case Menu_Base.LocalSpriteDepth.Text_Outline:
					return (int)LocalSpriteDepth.Text_Outline;
				case Menu_Base.LocalSpriteDepth.Rectangle_Front:
					return (int)LocalSpriteDepth.Rectangle_Front;
				case Menu_Base.LocalSpriteDepth.Rectangle_Mid:
					return (int)LocalSpriteDepth.Rectangle_Mid;
				case Menu_Base.LocalSpriteDepth.Rectangle_Back:
					return (int)LocalSpriteDepth.Rectangle_Back;
				case Menu_Base.LocalSpriteDepth.Background:
					return (int)LocalSpriteDepth.Background;
			}
			
			return (int)LocalSpriteDepth.Scroller_Min;
		}
		#endregion
			
		#region Create
		public void Create(string strWorldName, long iXP, long iSC, long iHC, DateTime pDateLastPlayed, Action pWorldCallback)
		{
			// Every text below reads MTLTK2D.Get.CurrentRenderLayer while this layer is pushed;
			// the PopRenderLayer at the end of Create must stay paired with this push.
			MTLTK2D.Get.PushRenderLayer(9);
			
			JSON_Menus_WB.JSON_WorldConfirmation pJSON = JSONData.Get.Menus_WB.WorldConfirmation;
						
			// The menu's depth range starts at the SpriteDepths value
			// Menu_WorldConfirmation_MinDepth, and its touch-interceptor depth comes from the same
			// table.
			Create("Menu_WorldConfirmation", SpriteDepths.Get.Menu_WorldConfirmation_MinDepth, SpriteDepths.Get.Menu_WorldConfirmation_TouchInterceptor, pJSON.MenuConfig);
			
			//Background
			m_pSprite_TitleBackground = TK2DFactory.Get.CreateSlicedSprite(null, pJSON.Background_Title, null,  (int)LocalSpriteDepth.Background_Title, PositionParent.transform);
			// The title background gets no borders and is positioned, sized and anchored from the
			// config; the title, detail and last-played texts are parented to it.
			m_pSprite_TitleBackground.SetPositionXY(pJSON.Pos_BackgroundTitle.V2);
			m_pSprite_TitleBackground.SetDimensions(pJSON.Size_BackgroundTitle.V2);
			m_pSprite_TitleBackground.anchor = pJSON.Anchor_BackgroundTitle;
			
			// Unlike the title background, this sliced sprite gets explicit borders from the
			// config; the XP, SC, HC and world-name elements are parented to it.
			m_pSprite_WorldDetailBackground = TK2DFactory.Get.CreateSlicedSprite(null, pJSON.Background_WorldDetail, pJSON.Borders_BackgroundWorldDetail, (int)LocalSpriteDepth.Background_WorldDetail, PositionParent.transform);
			m_pSprite_WorldDetailBackground.SetPositionXY(pJSON.Pos_BackgroundWorldDetail.V2);
			m_pSprite_WorldDetailBackground.SetDimensions(pJSON.Size_BackgroundWorldDetail.V2);
			m_pSprite_WorldDetailBackground.anchor = pJSON.Anchor_BackgroundWorldDetail;
						
			//Menu Detail of Icon next to title
			m_pSprite_MenuDetail = TK2DFactory.Get.CreateSprite(null, pJSON.Asset_MenuDetail, (int)LocalSpriteDepth.MenuDetail, PositionParent.transform);
			// The menu-detail icon uses depth 23 directly under PositionParent, so its depth is
			// not offset from a parent sprite.
			m_pSprite_MenuDetail.SetPositionXY(pJSON.Pos_MenuDetail.V2);
			
			//Title
			m_pText_Title = new RALREVANText(pJSON.TextConfig_Title, (int)LocalSpriteDepth.Text - (int)LocalSpriteDepth.Background_Title, m_pSprite_TitleBackground.transform, MTLTK2D.Get.CurrentRenderLayer, pJSON.TextKey_Title.LocalizeKey());
			
			//Menu Detail Texts
			m_pText_MenuDetail1 = new RALREVANText(pJSON.TextConfig_MenuDetail1, (int)LocalSpriteDepth.Text - (int)LocalSpriteDepth.Background_Title, m_pSprite_TitleBackground.transform, MTLTK2D.Get.CurrentRenderLayer, pJSON.TextKey_MenuDetail1.LocalizeKey());
			// Texts under the title background get depth Text minus Background_Title, 13 - 25 =
			// -12, which gives their depth relative to that parent sprite.
			m_pText_MenuDetail2 = new RALREVANText(pJSON.TextConfig_MenuDetail2, (int)LocalSpriteDepth.Text - (int)LocalSpriteDepth.Background_Title, m_pSprite_TitleBackground.transform, MTLTK2D.Get.CurrentRenderLayer, pJSON.TextKey_MenuDetail2.LocalizeKey());
			m_pText_LastPlayed = new RALREVANText(pJSON.TextConfig_LastPlayed, (int)LocalSpriteDepth.Text - (int)LocalSpriteDepth.Background_Title, m_pSprite_TitleBackground.transform, MTLTK2D.Get.CurrentRenderLayer, pJSON.TextKey_LastPlayed.LocalizeKey());
			// The localized last-played template carries <DATE> and <TIME> tokens. Each is
			// replaced with pDateLastPlayed formatted by the config's TextFormat_Date or
			// TextFormat_Time, so both parts come from the same DateTime value.
			StringBuilder pString = Text.GetSharedStringBuilder();
			string sDate = pDateLastPlayed.ToString(pJSON.TextFormat_Date);
			string sTime = pDateLastPlayed.ToString(pJSON.TextFormat_Time);
			pString.Append(pJSON.TextKey_LastPlayedDate.LocalizeKey());
			pString.Replace("<DATE>", sDate);
			pString.Replace("<TIME>", sTime);
			// The assembled string is passed as literal display text, not as a key to localize.
			m_pText_LastPlayedTime = new RALREVANText(pJSON.TextConfig_LastPlayedDate, (int)LocalSpriteDepth.Text - (int)LocalSpriteDepth.Background_Title, m_pSprite_TitleBackground.transform, MTLTK2D.Get.CurrentRenderLayer, pString.ToString());
			
			//Buttons
			m_pButton_Confirm = TK2DFactory.Get.CreateButton(    null,
                                                                 pJSON.Asset_ButtonConfirmNormal,
                                                                 pJSON.Asset_ButtonConfirmPressed,
                                                                 null,
                                                                 null,
                                                                 (int)LocalSpriteDepth.Button,
                                                                 null,
                                                                 null,
                                                                 null,
                                                                 null,
                                                                 new Action<tk2dUIItem>(OnClick_Confirm),
                                                                 PositionParent.transform);
			m_pButton_Confirm.SetPositionXY(pJSON.Pos_ButtonConfirm.V2);
			
			// The overlay depth is ButtonDecal minus Button, 15 - 16 = -1, and the label's is 13 -
			// 16 = -3, both relative to the button they are parented to.
			m_pSprite_Confirm = TK2DFactory.Get.CreateSprite(null, pJSON.Asset_ConfirmOverlay, (int)LocalSpriteDepth.ButtonDecal - (int)LocalSpriteDepth.Button, m_pButton_Confirm.transform);
			m_pSprite_Confirm.SetPositionXY(pJSON.Pos_ConfirmOverlay.V2);
			// Plain sprites are sized with SetScaleForSize from the config size; only the sliced
			// backgrounds use SetDimensions.
			m_pSprite_Confirm.SetScaleForSize(pJSON.Size_ConfirmOverlay.V2);
			m_pText_Confirm = new RALREVANText(pJSON.TextConfig_Confirm, (int)LocalSpriteDepth.Text - (int)LocalSpriteDepth.Button, m_pButton_Confirm.transform, MTLTK2D.Get.CurrentRenderLayer, pJSON.TextKey_Confirm.LocalizeKey());
			
			// An empty child at the button's origin groups the overlay and label so that the
			// registered Default animation moves them as one. Transform.SetParent keeps world
			// positions by default, so both stay where they were just placed.
			GameObject pAnimationContainerConfirm = MTLTK2D.Get.CreateEmptyGameObject("Confirm", m_pButton_Confirm.gameObject);
			pAnimationContainerConfirm.transform.SetPositionXY(Vector2.zero);
			
			m_pSprite_Confirm.transform.SetParent(pAnimationContainerConfirm.transform);
			m_pText_Confirm.transform.SetParent(pAnimationContainerConfirm.transform);
			
			m_pButton_Confirm.RegisterAnimation("Default", pAnimationContainerConfirm.transform, false, false);
			
			m_pButton_Cancel = TK2DFactory.Get.CreateButton(    null,
                                                                pJSON.Asset_ButtonCancelNormal,
                                                                pJSON.Asset_ButtonCancelPressed,
                                                                null,
                                                                null,
                                                                (int)LocalSpriteDepth.Button,
                                                                null,
                                                                null,
                                                                null,
                                                                null,
                                                                new Action<tk2dUIItem>(OnClick_Cancel),
                                                                PositionParent.transform);
			m_pButton_Cancel.SetPositionXY(pJSON.Pos_ButtonCancel.V2);
			
			m_pSprite_Cancel = TK2DFactory.Get.CreateSprite(null, pJSON.Asset_CancelOverlay, (int)LocalSpriteDepth.ButtonDecal - (int)LocalSpriteDepth.Button, m_pButton_Cancel.transform);
			m_pSprite_Cancel.SetPositionXY(pJSON.Pos_CancelOverlay.V2);
			m_pSprite_Cancel.SetScaleForSize(pJSON.Size_CancelOverlay.V2);
			m_pText_Cancel = new RALREVANText(pJSON.TextConfig_Cancel, (int)LocalSpriteDepth.Text - (int)LocalSpriteDepth.Button, m_pButton_Cancel.transform, MTLTK2D.Get.CurrentRenderLayer, pJSON.TextKey_Cancel.LocalizeKey());
			
			// Same grouping as for Confirm, under a container named Cancel.
			GameObject pAnimationContainerCancel = MTLTK2D.Get.CreateEmptyGameObject("Cancel", m_pButton_Cancel.gameObject);
			pAnimationContainerCancel.transform.SetPositionXY(Vector2.zero);
			
			m_pSprite_Cancel.transform.SetParent(pAnimationContainerCancel.transform);
			m_pText_Cancel.transform.SetParent(pAnimationContainerCancel.transform);
			
			m_pButton_Cancel.RegisterAnimation("Default", pAnimationContainerCancel.transform, false, false);
			
			//Worth Details
			string pSpriteNetWorth = ResourceSpecManager.Get.GetAsset("xp", "World Confirmation Icon");
			string pSpriteSC = ResourceSpecManager.Get.GetAsset("sc", "World Confirmation Icon");
			string pSpriteHC = ResourceSpecManager.Get.GetAsset("hc", "World Confirmation Icon");
			
			// The NetWorth text shows iXP. Each amount's depth is relative to the world-detail
			// background: NetWorth 17 - 24 = -7, SC -6, HC -5.
			m_pText_NetWorth = new RALREVANText(pJSON.TextConfig_NetWorth, (int)LocalSpriteDepth.NetWorth - (int)LocalSpriteDepth.Background_WorldDetail, m_pSprite_WorldDetailBackground.transform, MTLTK2D.Get.CurrentRenderLayer, iXP.ToString());
			m_pText_SC = new RALREVANText(pJSON.TextConfig_SC, (int)LocalSpriteDepth.SC - (int)LocalSpriteDepth.Background_WorldDetail, m_pSprite_WorldDetailBackground.transform, MTLTK2D.Get.CurrentRenderLayer, iSC.ToString());
			m_pText_HC = new RALREVANText(pJSON.TextConfig_HC, (int)LocalSpriteDepth.HC - (int)LocalSpriteDepth.Background_WorldDetail, m_pSprite_WorldDetailBackground.transform, MTLTK2D.Get.CurrentRenderLayer, iHC.ToString());
			
			m_pSprite_NetWorth = TK2DFactory.Get.CreateSprite(null, pSpriteNetWorth, (int)LocalSpriteDepth.NetWorth - (int)LocalSpriteDepth.Background_WorldDetail, m_pSprite_WorldDetailBackground.transform);
			Vector2 vEditor_NetWorthPos = m_pText_NetWorth.GetPositionXY();
			// The icon's x is the text's x minus half the text's width, y is unchanged, and then
			// the config offset is added. For example, text at (40, 10) with width 30 and offset
			// (-8, 0) puts the icon at (17, 10). The text must exist first so that its width
			// reflects the number string.
			Vector2 vNetWorthPos = new Vector2(vEditor_NetWorthPos.x - m_pText_NetWorth.GetWidth() * 0.5f, m_pText_NetWorth.GetPositionXY().y);
			vNetWorthPos += pJSON.Offset_NetWorth.V2;
			m_pSprite_NetWorth.SetPositionXY(vNetWorthPos);
			m_pSprite_NetWorth.SetScaleForSize(pJSON.Size_NetWorth.V2);
			
			m_pSprite_SC = TK2DFactory.Get.CreateSprite(null, pSpriteSC, (int)LocalSpriteDepth.SC - (int)LocalSpriteDepth.Background_WorldDetail, m_pSprite_WorldDetailBackground.transform);
			Vector2 vEditor_SC_Pos = m_pText_SC.GetPositionXY();
			Vector2 vSCPos = new Vector2(vEditor_SC_Pos.x - m_pText_SC.GetWidth() * 0.5f, m_pText_SC.GetPositionXY().y);
			vSCPos += pJSON.Offset_SC.V2;
			m_pSprite_SC.SetPositionXY(vSCPos);
			m_pSprite_SC.SetScaleForSize(pJSON.Size_SC.V2);
			
			m_pSprite_HC = TK2DFactory.Get.CreateSprite(null, pSpriteHC, (int)LocalSpriteDepth.HC - (int)LocalSpriteDepth.Background_WorldDetail, m_pSprite_WorldDetailBackground.transform);
			Vector2 vEditor_HC_Pos = m_pText_HC.GetPositionXY();
			Vector2 vHCPos = new Vector2(vEditor_HC_Pos.x - m_pText_HC.GetWidth() * 0.5f, m_pText_HC.GetPositionXY().y);
			vHCPos += pJSON.Offset_HC.V2;
			m_pSprite_HC.SetPositionXY(vHCPos);
			m_pSprite_HC.SetScaleForSize(pJSON.Size_HC.V2);
			
			//WorldName
			m_pText_WorldName = new RALREVANText(pJSON.TextConfig_WorldName, (int)LocalSpriteDepth.Text - (int)LocalSpriteDepth.Background_WorldDetail, m_pSprite_WorldDetailBackground.transform, MTLTK2D.Get.CurrentRenderLayer, strWorldName);
			
			//Other
			m_pWorldCallback = pWorldCallback;
			
			// Restores the render layer that was current before Create pushed layer 9.
			MTLTK2D.Get.PopRenderLayer();
		}
		#endregion
		
		#region Destroy
		/// <summary>
		/// Destroy this instance (do not call from outside).
		/// </summary>
		public override void Destroy()
		{
			//Sprites
			MTLTK2D.SafeDestroy(ref m_pSprite_TitleBackground);
			MTLTK2D.SafeDestroy(ref m_pSprite_WorldDetailBackground);
			
			//Texts
			RALREVANEngine.SafeDestroy(ref m_pText_LastPlayed);
			RALREVANEngine.SafeDestroy(ref m_pText_Confirm);
			RALREVANEngine.SafeDestroy(ref m_pText_Cancel);
			
			RALREVANEngine.SafeDestroy(ref m_pText_WorldName);
			RALREVANEngine.SafeDestroy(ref m_pText_Title);
			RALREVANEngine.SafeDestroy(ref m_pText_MenuDetail1);
			RALREVANEngine.SafeDestroy(ref m_pText_MenuDetail2);
			RALREVANEngine.SafeDestroy(ref m_pText_LastPlayed);
			RALREVANEngine.SafeDestroy(ref m_pText_LastPlayedTime);
			RALREVANEngine.SafeDestroy(ref m_pText_NetWorth);
			RALREVANEngine.SafeDestroy(ref m_pText_SC);
			RALREVANEngine.SafeDestroy(ref m_pText_HC);
			
			//Buttons
			MTLTK2D.SafeDestroy(ref m_pButton_Confirm);
			MTLTK2D.SafeDestroy(ref m_pButton_Cancel);
			
			MTLTK2D.SafeDestroy(ref m_pSprite_Confirm);
			MTLTK2D.SafeDestroy(ref m_pSprite_Cancel);
			MTLTK2D.SafeDestroy(ref m_pSprite_MenuDetail);
			MTLTK2D.SafeDestroy(ref m_pSprite_NetWorth);
			MTLTK2D.SafeDestroy(ref m_pSprite_SC);
			MTLTK2D.SafeDestroy(ref m_pSprite_HC);
			
            // The base menu is torn down only after every element this class created has been
            // passed to SafeDestroy.
            base.Destroy();
		}
		#endregion
		
		#region Callbacks
		private void OnClick_Confirm(tk2dUIItem pItem)
		{
			// A null callback is skipped, so Confirm still destroys the menu when no callback was
			// given.
			if(m_pWorldCallback != null)
			{
				m_pWorldCallback();
			}
			
			// Confirm tears the menu down with Destroy directly, whereas Cancel goes through Close
			// and never runs m_pWorldCallback.
			Destroy();
		}
		
		private void OnClick_Cancel(tk2dUIItem pItem)
		{
			Close();
		}
		#endregion
	}
}
