/*
 * Builds a world-view popup that either teases a locked feature with its xp value or offers to
 * restore a landmark building for a resource cost. Both create paths first clear earlier content
 * with Destroy, push render layer 9, build the shared frame, close button and optional feature
 * background through CreateDefaultMenuDisplays, then add their own pieces and pop the layer. The
 * feature background loads asynchronously: its handle is kept in m_lAssetHandle, and a tracked
 * coroutine creates the sprite once loading ends, if the menu is still showing. The invest button
 * runs a tracked coroutine that pays the restore cost, then starts the restore and closes. Destroy
 * stops tracked coroutines, removes floating texts, frees the created displays and unloads the
 * background asset.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.TK2D;
using UnityEngine;
using DooberTransaction = RALREVAN.TK2D.DooberTransaction;
using Menu_ScriptedPresentation = RALREVAN.TK2D.Menu_ScriptedPresentation;

#endregion

namespace RALREVAN.WB
{
	/// <summary>
	/// Subclasses adjust behaviour through the virtual hooks ShouldPulseInvestButton,
	/// GetPulseInvestButtonConfig, ShouldShowScriptedPresentation and LogEvent_RestoredLandmark,
	/// which here default to off, null or empty.
	/// </summary>
	public class Menu_FeatureTease : Menu_ScriptedPresentation
	{
		/// <summary>
		/// Values after ButtonDecal count up by one: Button 19, Text 20, Text_Outline 21,
		/// UnlockBackground 22, Rectangle_Front 23, Rectangle_Mid 24, Rectangle_Back 25, Background
		/// 26, Backplate 27.
		/// </summary>
		public enum LocalSpriteDepth
		{
			UNSPECIFIED = -1,
			//
			Scroller_Min = 0,
			Scroller_Max = 12,
			//
			ResourceGrid_Min = 13,
			ResourceGrid_Max = 16,
			//
			Icon = 17,
			ButtonDecal = 18,
			Button,
			Text,
			Text_Outline,
			UnlockBackground,
			Rectangle_Front,
			Rectangle_Mid,
			Rectangle_Back,
			Background,
			Backplate,

			/// <summary>
			/// COUNT is 28, one past Backplate, while LAST names Backplate itself.
			/// </summary>
			COUNT,
			LAST = Backplate
		};

		// Singleton
		static Menu_FeatureTease s_instance;

		/// <summary>
		/// Created late by Handle_ShowFeatureBackground, so it can still be null when Destroy runs.
		/// </summary>
		private tk2dSpriteFromTexture m_pSprite_FeatureBackground;
		private tk2dSlicedSprite m_pSprite_DescriptionBackground;
		/// <summary>
		/// Only created when the level manager asks for the full experience display.
		/// </summary>
		private UIResourceCostList m_pResourceGrid_Value;
		//
		private tk2dSprite m_pSprite_UnlockBackground;
		private Button m_pButton_Invest;
		private UIResourceCostList m_pResourceGrid_UnlockCost;
		private tk2dSprite m_pSprite_UnlockTitleIcon;
		//
		private BuildingObject m_pBuildingObject;
		/// <summary>
		/// A value of -1 means no background asset is held; Destroy unloads only when this differs
		/// from -1.
		/// </summary>
		private long m_lAssetHandle = -1;

		public Menu_FeatureTease()
		{
			// Each construction overwrites the static, so Get returns the most recently
			// constructed instance.
			s_instance = this;
		}

		/// <summary>
		/// Maps base depth names onto this menu's numbering; depths such as Icon, UnlockBackground
		/// and Backplate are passed straight as ints at creation instead.
		/// </summary>
		public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
		{
			switch(eLocalSpriteDepth)
			{
				default:
				// Any base value without its own case falls through default to Scroller_Min, 0.
				case Menu_Base.LocalSpriteDepth.Scroller_Min: return (int)LocalSpriteDepth.Scroller_Min;
				case Menu_Base.LocalSpriteDepth.Scroller_Max: return (int)LocalSpriteDepth.Scroller_Max;
				//
				case Menu_Base.LocalSpriteDepth.ButtonDecal: return (int)LocalSpriteDepth.ButtonDecal;
				case Menu_Base.LocalSpriteDepth.Button: return (int)LocalSpriteDepth.Button;
				case Menu_Base.LocalSpriteDepth.Text: return (int)LocalSpriteDepth.Text;
				case Menu_Base.LocalSpriteDepth.Text_Outline: return (int)LocalSpriteDepth.Text_Outline;
				//
				case Menu_Base.LocalSpriteDepth.Rectangle_Front: return (int)LocalSpriteDepth.Rectangle_Front;
				case Menu_Base.LocalSpriteDepth.Rectangle_Mid: return (int)LocalSpriteDepth.Rectangle_Mid;
				case Menu_Base.LocalSpriteDepth.Rectangle_Back: return (int)LocalSpriteDepth.Rectangle_Back;
				case Menu_Base.LocalSpriteDepth.Background: return (int)LocalSpriteDepth.Background;
			}
		}

		// Singleton
		public static Menu_FeatureTease Get { get { return s_instance; } }

		~Menu_FeatureTease()
		{
			// Clears the static only when it still points here, so finalizing an older instance
			// leaves a newer one registered.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		//=============================================================================
		// Methods - Public
		//=============================================================================
		// create methods
		//=============================================================================
		public virtual void CreateLocked(string strTitleText, string strTextConfigContext, string strFeatureName, long iValue, string strFeatureTextKey, string strFeatureBackgroundContext)
		{
			// Tearing down first lets CreateLocked be called repeatedly without leaking sprites,
			// coroutines or the asset handle.
			Destroy();
			// Every display created before the matching pop is created on layer 9.
			MTLTK2D.Get.PushRenderLayer(9);
			JSON_Menus_WB.JSON_FeatureTease jsonData = JSONData.Get.Menus_WB.FeatureTease;

			// Create the displays....
			CreateDefaultMenuDisplays(strFeatureBackgroundContext);

			if(!string.IsNullOrEmpty(strTitleText))
			{
				SetText("Text_Title", jsonData.TextConfig_TitleLocked, strTitleText);
			}

			if(!string.IsNullOrEmpty(strFeatureTextKey))
			{
				// The text field is named from the context, so context "Level" yields
				// "Text_Level"; its localized string gets <VALUE> replaced by iValue.
				SetText("Text_" + strTextConfigContext, jsonData.TextConfigs[strTextConfigContext], Extensions_String.LocalizeKey(strFeatureTextKey).Replace("<VALUE>", iValue.ToString()));

				RALREVANText pTextField = GetText("Text_" + strTextConfigContext);

				//add xp display
				if(LevelManager.Get.ShouldDisplayFullExperience())
				{
					// The grid shows a single xp entry of amount iValue.
					m_pResourceGrid_Value = new UIResourceCostList(new ResourceCollection("xp", iValue), jsonData.ResourceGridConfig_Value, (int)LocalSpriteDepth.ResourceGrid_Min, "Feature Tease Unlock Icon", PositionParent.transform);

					// Shifts the text left by half the grid width plus half the gap so text and
					// grid sit centred together; a grid 2 wide with gap 0.4 gives -1.2.
					float fOffsetX = -m_pResourceGrid_Value.GetWholeAreaSize().x * 0.5f - 0.5f * jsonData.Offset_ResourceGridFromRestOfDescription.Float;
					pTextField.TranslateX(fOffsetX);

					//Place the grid to the right of the txt element
					Vector2 v2TextSize = pTextField.GetSize();
					// Runs after the shift, so positions below follow the moved text; treating the
					// text position as its centre, (0,0) with size (4,1) gives bottom-left
					// (-2,-0.5).
					Vector2 v2TextBottomLeft = pTextField.GetPositionXY() - v2TextSize * 0.5f;
					Vector2 v2GridPos = v2TextBottomLeft;
					// Raising by half the height and moving right by the width gives the middle of
					// the text's right edge, (2,0) in that example.
					v2GridPos.y += v2TextSize.y * 0.5f;
					v2GridPos.x += v2TextSize.x;
					v2GridPos -= jsonData.ResourceGridConfig_Value.Offset_ResourceIcon.V2;
					// Index 0 is the single xp entry; adding half the icon width puts the icon's
					// left edge, not its centre, at the text edge before the gap is added.
					v2GridPos.x += m_pResourceGrid_Value.ResourceCostList[0].Sprite_Icon.GetWidth() * 0.5f;
					v2GridPos.x += jsonData.Offset_ResourceGridFromRestOfDescription.Float;
					
					m_pResourceGrid_Value.ParentObject.transform.SetPositionXY(v2GridPos);
				}
				//---
				if(!string.IsNullOrEmpty(jsonData.Asset_DescriptionBackground))
				{
					// Built after the text shift, so it frames the moved text, padded by the
					// configured extra size.
					m_pSprite_DescriptionBackground = TK2DFactory.Get.CreateSlicedSprite(null, jsonData.Asset_DescriptionBackground, jsonData.Borders_DescriptionBackground, (int)LocalSpriteDepth.Rectangle_Mid, PositionParent.transform);
					m_pSprite_DescriptionBackground.SetColor(jsonData.Color_DescriptionBackground.ToColor());

					m_pSprite_DescriptionBackground.anchor = jsonData.Anchor_DescriptionBackground;
					m_pSprite_DescriptionBackground.SetDimensions(pTextField.GetSize() + jsonData.ExtraSize_DescriptionBackground.V2);

					m_pSprite_DescriptionBackground.SetPositionXY(pTextField.GetPositionXY());
				}
			}

			MTLTK2D.Get.PopRenderLayer();
		}

		public void CreateUnlockable(BuildingObject pObject)
		{
			// Marks the landmark-restorable HUD event as seen if it is currently showing.
			HUDEventManager.Get.FlagEventTypeAsSeenIfShowing((int)HUDEventManager.EventType.LandmarkRestorable);

			Destroy();
			// Set before CreateScriptedPresentation runs so the presentation uses the same layer
			// as the rest of the menu.
			m_iScriptedPresentationRenderLayer = 9;
			MTLTK2D.Get.PushRenderLayer(9);
			m_pBuildingObject = pObject;

			JSON_Menus_WB.JSON_FeatureTease jsonData = JSONData.Get.Menus_WB.FeatureTease;

			// Create the displays....
			CreateDefaultMenuDisplays(pObject.Spec.UniqueWorldObjectID);
			// The building's unique world object id doubles as the background key in
			// CreateDefaultMenuDisplays.
			SetText("Text_Title", jsonData.TextConfig_TitleUnlocked, pObject.Spec.GetDisplayName());

			// Unlock(invest) button
			// background
			m_pSprite_UnlockBackground = TK2DFactory.Get.CreateSprite(null, jsonData.Asset_UnlockBackground, (int)LocalSpriteDepth.UnlockBackground, PositionParent.transform);
			m_pSprite_UnlockBackground.SetPositionXY(jsonData.Pos_UnlockBackground.V2);

			// contents
			m_pButton_Invest = TK2DFactory.Get.CreateButton(null, jsonData.Asset_ButtonUnlock, jsonData.Asset_ButtonUnlock, null, null, (int)LocalSpriteDepth.Button, null, null, null, null, OnClick_Unlock, PositionParent.transform);
			// Size comes from scaling the button to the configured size rather than from the
			// asset's own dimensions.
			m_pButton_Invest.SetPositionXY(jsonData.Pos_ButtonUnlock.V2);
			m_pButton_Invest.SetScaleForSize(jsonData.Size_ButtonUnlock.V2);

			//Unlock text
			SetText("Invest", jsonData.TextConfig_Invest, jsonData.TextKey_Invest.LocalizeKey());
			RALREVANText pInvestText = GetText("Invest");
			// Parenting the label to the button makes it follow the button's position and any
			// pulse animation.
			pInvestText.transform.SetParent(m_pButton_Invest.transform);
			pInvestText.transform.SetPositionXY(jsonData.TextConfig_Invest.Pos.V2);
			pInvestText.transform.SetScaleXY(1.0f, 1.0f);
			pInvestText.transform.SetLocalDepth(-1.0f);

			// Pulses only when a subclass opts in; the base returns false and a null config.
			if(ShouldPulseInvestButton())
			{
				StartAnimateView(m_pButton_Invest.transform, GetPulseInvestButtonConfig());
			}

			// Adds the label to the button's Default animation so it animates along with the
			// button press.
			m_pButton_Invest.RegisterAnimation("Default", pInvestText.transform, false, false);

			//Resource Costs
			m_pResourceGrid_UnlockCost = new UIResourceCostList(LandmarkSpecManager.Get.GetLandmarkSpec(pObject.Spec.LandmarkStructure).RestoreCost,
			                                                    jsonData.ResourceGridConfig_UnlockCost,
			                                                    (int)LocalSpriteDepth.ResourceGrid_Min,
			                                                    "Landmark Restore Cost Icon",
			                                                    PositionParent.transform,
			                                                    false, false, null, null, null, null, null, true);

			//Add title key
			RALREVANText pTitleText = GetText("Text_Title");
			// Half the title width reaches its left edge from its centre; a title 6 wide puts the
			// icon 3 left of the title position before the configured offset.
			var v2TitleIconOffset = new Vector2(pTitleText.GetSize().x * 0.5f, 0.0f);
			m_pSprite_UnlockTitleIcon = TK2DFactory.Get.CreateSprite(null, jsonData.Asset_TitleKeyIcon, (int)LocalSpriteDepth.Icon, PositionParent.transform);
			m_pSprite_UnlockTitleIcon.SetPositionXY(pTitleText.GetPositionXY() - v2TitleIconOffset + jsonData.Offset_TitleKeyIcon.V2);

			//Create scripted presentation
			//Intentionally reusing the shared menu config rather than an editor-specific one, as the main scripted presentation menu is the same size.
			if(ShouldShowScriptedPresentation() && jsonData.ScriptedPresentationConfig != null)
			{
				// Shown only when a subclass returns true and the config supplies a presentation.
				CreateScriptedPresentation(jsonData.ScriptedPresentationConfig);
			}

			MTLTK2D.Get.PopRenderLayer();
		}

		protected virtual void LogEvent_RestoredLandmark(LandmarkSpec pSpec)
		{
		}

		//=============================================================================
		// destroy methods
		//=============================================================================
		public override void Destroy()
		{
			// Stopping coroutines first keeps the background loader and restore flow from acting
			// on displays freed below.
			StopAllTrackedCoroutines();
			var jsonData = RALREVAN.JSONData.Get.IAP_Base;
			// Removes the IAP-disabled messages that HandleResotre_Impl may have shown.
			RALREVAN.TK2D.FloatingTextManager.Get.DestroyText(jsonData.IAPDisabled_FloatTextKey);
			RALREVAN.TK2D.FloatingTextManager.Get.DestroyText(jsonData.IAPDisabled_ResourceDetail_FloatTextKey);
			RALREVANEngine.SafeDestroy<RALREVAN.TK2D.UIResourceCostList> (ref m_pResourceGrid_UnlockCost); 
			RALREVANEngine.SafeDestroy<RALREVAN.TK2D.UIResourceCostList> (ref m_pResourceGrid_Value); 
			MTLTK2D.SafeDestroy<tk2dSlicedSprite> (ref m_pSprite_DescriptionBackground);
			MTLTK2D.SafeDestroy<tk2dSpriteFromTexture> (ref m_pSprite_FeatureBackground);
			MTLTK2D.SafeDestroy<tk2dSprite>(ref m_pSprite_UnlockBackground);
			MTLTK2D.SafeDestroy(ref m_pButton_Invest);
			MTLTK2D.SafeDestroy<tk2dSprite>(ref m_pSprite_UnlockTitleIcon);

			// Resetting to -1 after unloading keeps a second Destroy from unloading the same
			// handle again.
			if(m_lAssetHandle != -1)
			{
				RALREVAN.TK2D.ResourceLoadingManager.Get.UnloadAsset(m_lAssetHandle);
				m_lAssetHandle = -1;
			}
			base.Destroy();
		}

		//=============================================================================
		//  close methods
		//=============================================================================
		/** @brief Close the Feature Tease window. */
		public override void Close()
		{             
			ToolManager.Get.DeactivateActiveTools(); //It didn't feel right to have main tool-bar pop at end.  Mimics original behaviour.
			base.Close();
		}

		//overrode Menu_Base function.  if true, clicking the world will close this window
		public override bool ShouldCloseWhenWorldClicked()
		{
			return true;              
		}

		//=============================================================================
		// Event handlers
		//=============================================================================
		public override void OnClick_Close(tk2dUIItem pItem)
		{
			Close();
		}

		//=============================================================================
		// Methods - Protected
		//=============================================================================
		protected BuildingObject BuildingObject
		{
			// Set only by CreateUnlockable.
			get { return m_pBuildingObject; }
		}

		protected virtual bool ShouldPulseInvestButton() { return false;}
		protected virtual JSON_AssetMap_TK2D.JSON_ViewAnimationConfig GetPulseInvestButtonConfig()
		{
			return null;
		}

		protected virtual bool ShouldShowScriptedPresentation() { return false;}

		//=============================================================================
		// Methods - Private
		//=============================================================================

		/** @brief Create all variables common to tease and unlocking windows. */
		private void CreateDefaultMenuDisplays(string strFeatureBackgroundContext)
		{
			JSON_Menus_WB.JSON_FeatureTease jsonData = JSONData.Get.Menus_WB.FeatureTease;

			Create("Menu Feature Tease", SpriteDepths.Get.Menu_FeatureTease_MinDepth, SpriteDepths.Get.Menu_FeatureTease_TouchInterceptor, jsonData.MenuConfig);

			CreateButton("Button_Close", jsonData.ButtonConfig_Close, OnClick_Close);

			if(!string.IsNullOrEmpty(strFeatureBackgroundContext))
			{
				// Looks the context up in FeatureBackgrounds and stores the load handle in
				// m_lAssetHandle for the coroutine and Destroy.
				ResourceLoadingManager.Get.BeginLoadingTextureFromRuntimeBundle(jsonData.FeatureBackgrounds[strFeatureBackgroundContext], out m_lAssetHandle);
				// Tracking lets Destroy's StopAllTrackedCoroutines cancel a pending load display.
				RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_ShowFeatureBackground()));
			}
		}

		private IEnumerator Handle_ShowFeatureBackground()
		{
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RALREVAN.TK2D.ResourceLoadingManager.Get.WaitForAssetToLoad(m_lAssetHandle)));

			// If the menu closed during loading no sprite is made; the handle stays held until
			// Destroy unloads it.
			if(Showing)
			{
				MTLTK2D.Get.PushRenderLayer(9);
				Texture2D pTexture = RALREVAN.TK2D.ResourceLoadingManager.Get.GetAssetIfLoaded(m_lAssetHandle) as Texture2D;

				// Backplate, 27, is the highest local depth value in this menu.
				m_pSprite_FeatureBackground = TK2DFactory.Get.CreateSpriteFromTexture(pTexture, (int)LocalSpriteDepth.Backplate, PositionParent.transform);
				m_pSprite_FeatureBackground.SetPositionXY(JSONData.Get.Menus_WB.FeatureTease.Pos_FeatureBackground.V2);
				MTLTK2D.Get.PopRenderLayer();
			}
		}

		private void OnClick_Unlock(tk2dUIItem pItem)
		{
			// Tracked, so Destroy stops a restore still in progress.
			RALREVANEngine.Get.StartCoroutine(TrackCoroutine(HandleResotre_Impl()));
		}

		private IEnumerator HandleResotre_Impl()
		{
			// Relies on m_pBuildingObject having been set by CreateUnlockable.
			LandmarkSpec pSpec = LandmarkSpecManager.Get.GetLandmarkSpec(m_pBuildingObject.Spec.LandmarkStructure);
			ResourceTransactionManager.ResourceTransactionResult pResult = new ResourceTransactionManager.ResourceTransactionResult();

			// The transaction coroutine fills pResult, and may offer an alternate way to pay in
			// place of the plain transaction.
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ResourceTransactionManager.Get.AttemptResourceTransactionOrOfferAlternateTransaction(pSpec.RestoreCost, "Default", pResult, "RestoreLandmark")));
			
			if(pResult.State == ResourceTransactionManager.TransactionResults.Success)
			{
				// The spend animation from the building's grid location plays only when the cost
				// was paid directly.
				if(!pResult.UsedAlternateTransaction)
				{
					DooberTransactionManager.DooberTransactionCreationSpec pDooberCreationSpec = new DooberTransactionManager.DooberTransactionCreationSpec
					(
						pSpec.RestoreCost,
						m_pBuildingObject.GridLocation.ToV2(),
						0.3f,
						"Upgrade Doober End", //sprite hook
						"Upgrade Doober Shadow",
						"SpentSC_Grid",
						DooberTransaction.DooberPositionType.Grid
					);
					DooberTransactionManager.Get.CreateDooberTransaction(pDooberCreationSpec);
				}

				// Restore starts before the log hook and the close, all only on success.
				m_pBuildingObject.StartRestore();
				LogEvent_RestoredLandmark(pSpec);
				Close();
			}
			else if(FeaturesManager.Get.IsFeatureEnabled("IAP") == false && pResult.State == ResourceTransactionManager.TransactionResults.Failed)
			{		
				// Reached only when IAP is disabled and the transaction failed; other non-success
				// outcomes leave the menu open with no message.
				var jsonData = RALREVAN.JSONData.Get.IAP_Base;
				
				// Both messages anchor to the invest button and use the keys that Destroy removes.
				RALREVAN.TK2D.FloatingTextPresentationManager.Get.PresentText(jsonData.IAPDisabled_FloatTextKey,
					jsonData.IAPDisabled_NoResourceMessage.LocalizeKey(),
					jsonData.IAPDisabled_FloatTextKey,
					m_pButton_Invest.transform.gameObject, 10);	


				RALREVAN.TK2D.FloatingTextPresentationManager.Get.PresentText(jsonData.IAPDisabled_ResourceDetail_FloatTextKey,
					jsonData.IAPDisabled_ResourceDetailMessage.LocalizeKey(),
					jsonData.IAPDisabled_ResourceDetail_FloatTextKey,
					m_pButton_Invest.transform.gameObject,0,"hc");	


			}
		}
	}
}
