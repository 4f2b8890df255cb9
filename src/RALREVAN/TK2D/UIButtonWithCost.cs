/*
 * Builds a clickable widget from an optional sliced background, an optional resource cost list, a
 * main button and an optional overlay, all under one root object. Each part sits at the caller's
 * minimum sprite depth plus a fixed offset from LocalSpriteDepth, which keeps the stacking order
 * of the parts fixed. The constructor gives one onClick action to the main button and, when the
 * config asks for it, to a transparent background button as well. After that, the public methods
 * pass alpha, visibility, collider and cost changes on to the parts that were created.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using RALREVAN.Util;

namespace RALREVAN.TK2D
{
	#region -------------------------------------------------- UIButtonWithCost --------------------------------------------------

	public class UIButtonWithCost : IDestroyable
	{
		#region ------------------- Constrructor
		/// <summary>
		/// Offsets run one after another: DisplayCrossOut is 0, the cost list gets a block starting
		/// at 1 that is UIResourceCostList.LocalSpriteDepth.COUNT slots long, and the display
		/// depths follow; if that count were 3, ResourceDisplay_Max is 3, DisplayTop 4,
		/// DisplayBackground 7 and COUNT 8.
		/// </summary>
		public enum LocalSpriteDepth
		{
			DisplayCrossOut,
			ResourceDisplay_Min,
			/// <summary>
			/// The minus one makes Max the last slot of the block, not the first slot after it.
			/// </summary>
			ResourceDisplay_Max = ResourceDisplay_Min + (int)UIResourceCostList.LocalSpriteDepth.COUNT - 1,
			DisplayTop,
			DisplayMid,
			DisplayLow,
			DisplayBackground,
			COUNT,
			LAST = DisplayBackground,
		}

		public UIButtonWithCost(	GameObject pGameObject_Parent, int iLocalSpriteDepth_Min, JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig pConfig,
									ResourceCollection pCost, string strResourceCostContext,
									Action<tk2dUIItem> onClick, ICoroutineTrackable pCoroutineTracker)
		{
			m_pRootObject =	MTLTK2D.Get.CreateEmptyGameObject("ButtonWithCost", pGameObject_Parent);
			m_pRootObject.transform.SetPositionXY(pConfig.Pos_Root.V2);

			// Background
			string strAsset_Background = pConfig.Asset_Background;
			// With no asset configured, no background is made and m_pSprite_Background stays null.
			if (!string.IsNullOrEmpty(strAsset_Background))
			{
				m_pSprite_Background = TK2DFactory.Get.CreateSlicedSprite(null, strAsset_Background, pConfig.Borders_Background, iLocalSpriteDepth_Min + (int)LocalSpriteDepth.DisplayBackground, m_pRootObject.transform);
				m_pSprite_Background.anchor = pConfig.Anchor_Background;
				m_pSprite_Background.SetDimensions(pConfig.Size_Background.V2);
				m_pSprite_Background.SetPositionXY(pConfig.Pos_Background.V2);
			}

			// Costs
			if (pCost != null)
			{
				// Made only for a non-null cost; UpdateCost, SetAlpha, Show and Hide handle its
				// absence, while ShowCostList and HideCostList require it.
				m_pCostList = new UIResourceCostList(	pCost, pConfig.ResourceGrid_Cost, iLocalSpriteDepth_Min + (int)LocalSpriteDepth.ResourceDisplay_Min, strResourceCostContext,
														m_pRootObject.transform);
			}

			// Create button to controll all interactions with this widget
			m_pButtonParent =	MTLTK2D.Get.CreateEmptyGameObject("Button_Parent", m_pRootObject);
			// The button gets its own parent at Pos_Button so the overlay can be placed relative
			// to it, and the button itself sits at that parent's origin.
			m_pButtonParent.transform.SetPositionXY(pConfig.Pos_Button.V2);

			// Only the click slot gets a handler; the other event slots are null.
			m_pButton =				TK2DFactory.Get.CreateButton(null, pConfig.Asset_Button_Normal, pConfig.Asset_Button_Pressed, null, null,
																	iLocalSpriteDepth_Min + (int)LocalSpriteDepth.DisplayMid, null, null, null, null, onClick,
																	m_pButtonParent.transform);

			m_pButton.SetPositionXY(new Vector2(0,0));

			// Create the overlay, should one exist
			string strAssets_Overlay = pConfig.Asset_Overlay;
			if (!string.IsNullOrEmpty(strAssets_Overlay))
			{
				m_pGameObject_OverlayParent =	MTLTK2D.Get.CreateEmptyGameObject("HurryOverlay_Parent", m_pButtonParent);
				// The overlay parent is a child of the button parent, so subtracting Pos_Button
				// keeps the overlay at Pos_ButtonOverlay relative to the root; e.g. overlay
				// (10,20) and button (4,5) give a local offset of (6,15).
				m_pGameObject_OverlayParent.transform.SetPositionXY(pConfig.Pos_ButtonOverlay.V2 - pConfig.Pos_Button.V2);

				m_pSprite_ButtonOverlay = TK2DFactory.Get.CreateSprite(null, strAssets_Overlay, iLocalSpriteDepth_Min + (int)LocalSpriteDepth.DisplayTop, 
																		m_pGameObject_OverlayParent.transform);
				m_pSprite_ButtonOverlay.SetPositionXY(new Vector2(0, 0));

				// With no configured size the overlay keeps its default scale.
				if (pConfig.Size_ButtonOverlay != null)
				{
					m_pSprite_ButtonOverlay.SetScaleForSize(pConfig.Size_ButtonOverlay.V2);
				}
			}

			//if we want to create a seperate button for the background.
			if (pConfig.CreateBackgroundButton)
			{
				// Covers the background rectangle with a second button that shares onClick, so a
				// press there runs the same action as the main button.
				m_pButton_Background = StandardWidgets.Get.CreateSlicedButton(null, 
																				iLocalSpriteDepth_Min + (int)LocalSpriteDepth.DisplayLow,
																				null,
																				onClick,
																				m_pRootObject.transform, 
																				pConfig.Anchor_Background, 
																				pConfig.Pos_Background.V2, 
																				pConfig.Size_Background.V2);

				// Alpha 0 means this button adds no visible layer over the background.
				m_pButton_Background.SetAlpha(0f);

				// The transform passed is the main button's parent, not the background button's
				// own.
				m_pButton_Background.RegisterAnimation("Default", m_pButtonParent.transform);
			}

			// Runs after the overlay block, so m_pGameObject_OverlayParent is either set or still
			// null here.
			m_pButton.RegisterAnimation("Default", m_pGameObject_OverlayParent != null ? m_pGameObject_OverlayParent.transform : null);
		}

		#endregion

		#region ------------------- Fields

		GameObject					m_pRootObject;						// GameObject to act as our root into the Unity scene
		tk2dSlicedSprite			m_pSprite_Background;				// Graphic asset with which to surround and/or hold the button and cost, can be null and both slice sides & top if player wishes

		UIResourceCostList			m_pCostList;						// List of all currency costs for this widget, can be null for no cost

		Button						m_pButton;							// This is the TK2D button that implements all behaviours

		GameObject					m_pGameObject_OverlayParent;		// This could be the current "Upgrade" or "Overworked" visuals that norally appear upon this widget
		tk2dSprite					m_pSprite_ButtonOverlay;			// Asset to use as the overlay

		Button						m_pButton_Background;				// The button that covers the entire widget (therefore can be null)
		GameObject					m_pButtonParent;					// Due to the overlay skewing the positon of the button we put the bottom button track/sprite on this object and position it as necesary

		#endregion

		#region ------------------- Public Functions
		public GameObject RootObject { get { return m_pRootObject; } }
		public Button ButtonObject { get { return m_pButton; } }
		public Button BackgroundButtonObject { get { return m_pButton_Background; } }
		public tk2dSprite OverlayObject { get { return m_pSprite_ButtonOverlay; } }

		// Interface IDestoyable Implementation
		public void Destroy()
		{
			// The cost list and the overlay parent go through RALREVANEngine.SafeDestroy, and the
			// TK2D parts through MTLTK2D.SafeDestroy.
			RALREVANEngine.SafeDestroy(ref m_pCostList);
			RALREVANEngine.SafeDestroy(ref m_pGameObject_OverlayParent);
			MTLTK2D.SafeDestroy(ref m_pSprite_Background);
			MTLTK2D.SafeDestroy(ref m_pButton);
			MTLTK2D.SafeDestroy(ref m_pSprite_ButtonOverlay);
			MTLTK2D.SafeDestroy(ref m_pRootObject);
			MTLTK2D.SafeDestroy(ref m_pButton_Background);
		}

		/// <summary>
		/// Has no effect when the widget was built without a cost.
		/// </summary>
		public void UpdateCost(ResourceCollection pCost)
		{
			if (m_pCostList != null)
			{
				m_pCostList.UpdateValues(pCost);
			}
		}

		/// <summary>
		/// The background button is left out here, so it keeps the zero alpha set in the
		/// constructor.
		/// </summary>
		public void SetAlpha(float fAlpha)
		{
			if (m_pSprite_Background != null)
			{
				m_pSprite_Background.SetAlpha(fAlpha);
			}

			if (m_pCostList != null)
			{
				m_pCostList.SetAlpha(fAlpha);
			}

			if (m_pButton != null)
			{
				m_pButton.SetAlpha(fAlpha);
			}

			if (m_pSprite_ButtonOverlay != null)
			{
				m_pSprite_ButtonOverlay.SetAlpha(fAlpha);
			}
		}

		public void SetPositionXY(Vector2 vPos)
		{
			m_pRootObject.transform.SetPositionXY(vPos);
		}

		/// <summary>
		/// Unlike SetAlpha, Show and Hide also cover the background button.
		/// </summary>
		public void Show()
		{
			if (m_pSprite_Background != null)
			{
				m_pSprite_Background.Show();
			}

			if (m_pCostList != null)
			{
				m_pCostList.Show();
			}

			if (m_pButton != null)
			{
				m_pButton.Show();
			}

			if (m_pSprite_ButtonOverlay != null)
			{
				m_pSprite_ButtonOverlay.Show();
			}

			if (m_pButton_Background != null)
			{
				m_pButton_Background.Show();
			}
		}

		/// <summary>
		/// Needs a widget that was built with a non-null cost.
		/// </summary>
		public void ShowCostList()
		{
			m_pCostList.Show();
		}

		public void HideCostList()
		{
			m_pCostList.Hide();
		}

		public void Hide()
		{
			if (m_pSprite_Background != null)
			{
				m_pSprite_Background.Hide();
			}

			if (m_pCostList != null)
			{
				m_pCostList.Hide();
			}

			if (m_pButton != null)
			{
				m_pButton.Hide();
			}

			if (m_pSprite_ButtonOverlay != null)
			{
				m_pSprite_ButtonOverlay.Hide();
			}

			if (m_pButton_Background != null)
			{
				m_pButton_Background.Hide();
			}


		}

		public void SetScaleXY(float fScale)
		{
			m_pRootObject.transform.SetScaleXY(fScale);
		}


		/// <summary>
		/// The constructor always creates m_pButton, so it is used without a check; the background
		/// button exists only when CreateBackgroundButton was set.
		/// </summary>
		public void EnableCollider()
		{
			m_pButton.EnableCollider();
			if (m_pButton_Background != null)
			{
				m_pButton_Background.EnableCollider();
			}
		}

		public void DisableCollider()
		{
			m_pButton.DisableCollider();
			if (m_pButton_Background != null)
			{
				m_pButton_Background.DisableCollider();
			}
		}

		/// <summary>
		/// Always returns 0, whatever the cost list holds.
		/// </summary>
		public int GetCostDepth()
		{
			return 0;
		}

		/// <summary>
		/// Returns false as soon as any resource in the primary collection has a negative count,
		/// e.g. wood -5 gives false while wood 0 gives true; with no cost list it returns true.
		/// </summary>
		public bool IsCostFree()
		{
			if (m_pCostList != null)
			{
				foreach (string activeCode in m_pCostList.PrimaryCollection.GetResourceCodes())
				{
					if (m_pCostList.PrimaryCollection.GetResourceCount(activeCode) < 0)
					{
						return false;
					}
				}
			}

			return true;
		}
		#endregion
	}
	#endregion
}
