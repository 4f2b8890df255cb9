/*
 * Stores one shared look for sliced buttons (two sprite asset names, nine-grid borders, a text
 * config and four tints) and uses it to build and restyle buttons. Initialize must run before any
 * button is created; otherwise the factory receives null assets, null borders and a null text
 * config, and the tints are default colors. The three narrower Create overloads pass null for the
 * callbacks they lack and forward to CreateSlicedButtonWithMoveAndDragAndDrop. That method asks
 * TK2DFactory.Get for the button, then positions, sizes and tints it. The Enable, Disable and
 * Highlight helpers only change tints and the collider, never text colors.
 */
using UnityEngine;
using System;

namespace RALREVAN.TK2D
{
	public sealed class StandardWidgets : GameComponent
	{
		//-----------------------------------
		// StandardWidgets()
		//-----------------------------------
		public StandardWidgets()
		{
			// The last constructed instance becomes the one returned by Get, matching the pattern
			// used by SpriteDepths.
			s_instance = this;
		}

		//-----------------------------------
		// Get
		//-----------------------------------
		static StandardWidgets	s_instance;
		static public StandardWidgets Get
		{
			get{return s_instance;}
		}

		//-----------------------------------
		// ~StandardWidgets()
		//-----------------------------------
		~StandardWidgets()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		//-----------------------------------
		// Initialize()
		//-----------------------------------
		public void Initialize(string strAsset_SlicedButton_Normal, string strAsset_SlicedButton_Pressed, ScreenNineGridBorders slicedButtonBorders,
								RALREVANText.JSON_TextConfig jTextConfig,
								Color color_SlicedButton_Normal, Color color_SlicedButton_Pressed, Color color_SlicedButton_Highlighted, Color color_SlicedButton_Disabled)
		{
			// Values are stored without checks; calling Initialize again affects only buttons
			// created or restyled afterwards, since existing buttons already received copies of
			// the Color values.
			m_strAsset_SlicedButton_Normal = strAsset_SlicedButton_Normal;
			m_strAsset_SlicedButton_Pressed = strAsset_SlicedButton_Pressed;
			m_lst_fSlicedButtonBorders = slicedButtonBorders;

			m_jTextConfig = jTextConfig;

			m_color_SlicedButton_Normal = color_SlicedButton_Normal;
			m_color_SlicedButton_Pressed = color_SlicedButton_Pressed;
			m_color_SlicedButton_Highlighted = color_SlicedButton_Highlighted;
			m_color_SlicedButton_Disabled = color_SlicedButton_Disabled;
		}

		//-----------------------------------
		// CreateSlicedButton()
		//-----------------------------------
		public Button CreateSlicedButton(	string strText,
									int iDepth,
									Action< tk2dUIItem > onDown, Action< tk2dUIItem > onClick,
									Transform parentTransform, tk2dBaseSprite.Anchor eAnchor, Vector2 vPosition, Vector2 vDimensions, bool bEnabled = true, bool bDisableAudioClip_OnClick = false)
		{
			// Drag-over and up callbacks are null, so the button reacts only to down and click.
			return CreateSlicedButtonWithDragAndDrop(strText, iDepth, onDown, null, null, onClick, parentTransform, eAnchor, vPosition, vDimensions, bEnabled, bDisableAudioClip_OnClick);
		}

		//-----------------------------------
		// CreateSlicedButtonWithDragAndDrop()
		//-----------------------------------
		public Button CreateSlicedButtonWithDragAndDrop(	string strText,
									int iDepth,
									Action< tk2dUIItem > onDown, Action< tk2dUIItem > onDragOver, Action< tk2dUIItem > onUp, Action< tk2dUIItem > onClick,
									Transform parentTransform, tk2dBaseSprite.Anchor eAnchor, Vector2 vPosition, Vector2 vDimensions, bool bEnabled = true, bool bDisableAudioClip_OnClick = false)
		{
			// Only the move callback is null here.
			return CreateSlicedButtonWithMoveAndDragAndDrop(strText, iDepth, onDown, null, onDragOver, onUp, onClick, parentTransform, eAnchor, vPosition, vDimensions, bEnabled, bDisableAudioClip_OnClick);
		}

		//-----------------------------------
		// CreateSlicedButtonWithMove()
		//-----------------------------------
		public Button CreateSlicedButtonWithMove(	string strText,
													int iDepth,
													Action< tk2dUIItem > onDown, Action< tk2dUIItem > onMove, Action< tk2dUIItem > onClick,
													Transform parentTransform, tk2dBaseSprite.Anchor eAnchor, Vector2 vPosition, Vector2 vDimensions, bool bEnabled = true, bool bDisableAudioClip_OnClick = false)
		{
			// Drag-over and up callbacks are null; move is kept.
			return CreateSlicedButtonWithMoveAndDragAndDrop(strText, iDepth, onDown, onMove, null, null, onClick, parentTransform, eAnchor, vPosition, vDimensions, bEnabled, bDisableAudioClip_OnClick);
		}

		//-----------------------------------
		// CreateSlicedButtonWithMoveAndDragAndDrop()
		//-----------------------------------
		public Button CreateSlicedButtonWithMoveAndDragAndDrop(	string strText,
													int iDepth,
													Action< tk2dUIItem > onDown, Action< tk2dUIItem > onMove, Action< tk2dUIItem > onDragOver, Action< tk2dUIItem > onUp, Action< tk2dUIItem > onClick,
													Transform parentTransform, tk2dBaseSprite.Anchor eAnchor, Vector2 vPosition, Vector2 vDimensions, bool bEnabled = true, bool bDisableAudioClip_OnClick = false)
		{
			// Text config is passed only when strText is non-null and non-empty, so a button
			// without a label gets no text setup. TK2DFactory.Get must already exist or this call
			// fails.
			Button pButton = TK2DFactory.Get.CreateSlicedButton(	null,
																	m_strAsset_SlicedButton_Normal, m_strAsset_SlicedButton_Pressed,
																	m_lst_fSlicedButtonBorders,
																	eAnchor,
																	!string.IsNullOrEmpty(strText) ? m_jTextConfig : null, strText,
																	iDepth,
																	onDown, onMove, onDragOver, onUp, onClick,
																	parentTransform,
																	bDisableAudioClip_OnClick);
			// Set position and dimensions
			pButton.SetPositionXY(vPosition);
			// Position and size are applied after creation because the factory call takes neither.
			pButton.SetDimensions(vDimensions);

			// Is the button enabled?
			if(bEnabled)
			{
				// Enabled buttons get the normal and pressed tints plus black text at rest and
				// white text while pressed; the highlight tint is not used at creation.
				pButton.SetNormalColor(m_color_SlicedButton_Normal);
				pButton.SetPressedColor(m_color_SlicedButton_Pressed);

				pButton.SetNormalTextColor(Color.black);
				pButton.SetPressedTextColor(Color.white);
			}
			else
			{
				// With the collider off the button receives no touches, so only the resting tint
				// and text color are set.
				pButton.DisableCollider();
				pButton.SetNormalColor(m_color_SlicedButton_Disabled);
				pButton.SetNormalTextColor(Color.black);
			}

			// Return result
			return pButton;
		}

		//-----------------------------------
		// EnableSlicedButton()
		//-----------------------------------
		public void EnableSlicedButton(Button pButton)
		{
			// Text colors are left unchanged, so a button created disabled keeps whatever pressed
			// text color the factory gave it.
			pButton.SetNormalColor(m_color_SlicedButton_Normal);
			pButton.SetPressedColor(m_color_SlicedButton_Pressed);

			// Enable the click system
			pButton.EnableCollider();
		}

		//-----------------------------------
		// DisableSlicedButton()
		//-----------------------------------
		public void DisableSlicedButton(Button pButton)
		{
			// Only the resting tint changes; the pressed tint stays as it was.
			pButton.SetNormalColor(m_color_SlicedButton_Disabled);

			// Disable the click system
			pButton.DisableCollider();
		}

		//-----------------------------------
		// SetSlicedButtonEnable()
		//-----------------------------------
		public void SetSlicedButtonEnable(Button pButton, bool bEnabled)
		{
			// Dispatches to the Enable or Disable helper so callers can drive state from a single
			// bool.
			if(bEnabled)
			{
				EnableSlicedButton(pButton);
			}
			else
			{
				DisableSlicedButton(pButton);
			}
		}

		//-----------------------------------
		// HighlightSlicedButton()
		//-----------------------------------
		public void HighlightSlicedButton(Button pButton)
		{
			// Collider state is untouched, so highlighting a disabled button shows the highlight
			// tint while it stays unclickable.
			pButton.SetNormalColor(m_color_SlicedButton_Highlighted);
		}

		//-----------------------------------
		// UnhighlightSlicedButton()
		//-----------------------------------
		public void UnhighlightSlicedButton(Button pButton)
		{
			// Restores the normal tint even on a disabled button; call DisableSlicedButton
			// afterwards to bring back the disabled tint.
			pButton.SetNormalColor(m_color_SlicedButton_Normal);
		}

		//-----------------------------------
		// SetSlicedButtonHighlight()
		//-----------------------------------
		public void SetSlicedButtonHighlight(Button pButton, bool bHighlighted)
		{
			// Dispatches to the Highlight or Unhighlight helper from a single bool.
			if(bHighlighted)
			{
				HighlightSlicedButton(pButton);
			}
			else
			{
				UnhighlightSlicedButton(pButton);
			}
		}

		// Sliced Button
		private string m_strAsset_SlicedButton_Normal;
		private string m_strAsset_SlicedButton_Pressed;
		/// <summary>
		/// Passed unchanged to the factory for every button this class creates.
		/// </summary>
		private ScreenNineGridBorders m_lst_fSlicedButtonBorders;

		// Text
		private RALREVANText.JSON_TextConfig m_jTextConfig;

		// Colors
		private Color m_color_SlicedButton_Normal;
		private Color m_color_SlicedButton_Pressed;
		/// <summary>
		/// Applied only by HighlightSlicedButton, never during creation.
		/// </summary>
		private Color m_color_SlicedButton_Highlighted;
		/// <summary>
		/// Used at creation when bEnabled is false and by DisableSlicedButton.
		/// </summary>
		private Color m_color_SlicedButton_Disabled;
	}
}
