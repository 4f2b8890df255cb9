/*
 * Animates FloatingText objects owned by FloatingTextManager over time, keying both the text and
 * its PresentationConfig by the same string ID. A PresentText overload creates the text through
 * FloatingTextManager and stores a config, either built from the JSON floating-text context or
 * supplied by the caller. Presenting an ID that already exists reuses the text and restarts its
 * timer. Update advances every config by unscaled frame time, and UpdateConfig derives alpha,
 * scale and position from the elapsed Timer. It stops the presentation once Duration passes or the
 * text is gone. FloatingTextManager.Get, and JSONData.Get for the JSON overloads, must be set
 * before use.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using RALREVAN.Util;

namespace RALREVAN.TK2D
{
	public class FloatingTextPresentationManager : GameComponent
	{
		#region CONSTRUCTORS
		public FloatingTextPresentationManager() : base() { s_instance = this; }
		static FloatingTextPresentationManager() { }
		~FloatingTextPresentationManager() { if( s_instance == this ) s_instance = null; }
		#endregion

		#region STATIC
		static FloatingTextPresentationManager s_instance;
		public static FloatingTextPresentationManager Get { get { return s_instance; } }
		#endregion



		#region NESTED CLASSES
		/// <summary>
		/// Per-presentation timing in seconds of unscaled time: Timer counts up from 0, and every
		/// delay, time and Duration is measured against it. Being a class, the stored instance is
		/// shared with whoever supplied it, so resetting Timer affects every holder.
		/// </summary>
		public class PresentationConfig
		{
			public float Timer;

			public float Duration;
			
			public float FadeOutTime;
			public float FadeOutDelay;
			public float FadeInTime;

			public float ScaleTime;
			public float ScaleDelay;
			public float StartScale;
			public float EndScale;

			public float TranslateDelay;
			public float TranslateTime;
			public ScreenVector2 StartPos;
			public ScreenVector2 FinalPos;

			public PresentationConfig( JSON_AssetMap_TK2D.JSON_FloatingTextConfig jsonConfig )
			{
				Timer = 0;

				Duration = jsonConfig.Duration;

				FadeOutTime = jsonConfig.FadeOutTime;
				FadeOutDelay = jsonConfig.FadeOutDelay;
				FadeInTime = jsonConfig.FadeInTime;

				ScaleTime = jsonConfig.ScaleTime;
				ScaleDelay = jsonConfig.ScaleDelay;
				StartScale = jsonConfig.StartScale;
				EndScale = jsonConfig.EndScale;

				TranslateDelay = jsonConfig.TranslateDelay;
				TranslateTime = jsonConfig.TranslateTime;
				StartPos = jsonConfig.StartPos;
				FinalPos = jsonConfig.FinalPos;
			}

			/// <summary>
			/// This constructor leaves the translate fields at their defaults, so TranslateTime is
			/// 0 and no movement happens; with the default Duration of 0, UpdateConfig does no
			/// animation at all.
			/// </summary>
			public PresentationConfig( float fDuration = 0,
										   float fFadeOutTime = 0,
										   float fFadeOutDelay = 0,
										   float fFadeInTime = 0,
										   float fScaleTime = 0,
										   float fScaleDelay = 0,
										   float fStartScale = 0,
										   float fEndScale = 0 )
			{
				Timer = 0;
				Duration = fDuration;
				FadeOutTime = fFadeOutTime;
				FadeOutDelay = fFadeOutDelay;
				FadeInTime = fFadeInTime;
				ScaleTime = fScaleTime;
				ScaleDelay = fScaleDelay;
				StartScale = fStartScale;
				EndScale = fEndScale;
			}
		}
		#endregion



		// Fields
		Dictionary< string, PresentationConfig > m_dct_strID_to_pConfig = new Dictionary< string, PresentationConfig >();

		#region MANIPULATORS
		public FloatingText PresentText( string strID, // ID for FloatingText and presentation, must be unique
										 string strText, // Text to show
										 string strTextContext, // TK2D contexts
										 GameObject pParentObject = null, // Optional parent object when using world space
										 int iMin_Depth = 0, 
										 string strResourceCode = null,
										 Action< tk2dUIItem > func_OnDown = null,
										 Action< tk2dUIItem > func_OnMove = null,
										 Action< tk2dUIItem > func_OnOver = null,
										 Action< tk2dUIItem > func_OnUp = null,
										 Action< tk2dUIItem > func_OnClick = null )
		{
			// Existence is judged by FloatingTextManager, not by this class's dictionary, so the
			// reuse branch requires that a config was stored for the ID; otherwise the dictionary
			// lookup throws KeyNotFoundException.
			if( !FloatingTextManager.Get.DoesTextExist( strID ) )
			{
				PresentationConfig pNewConfig = new PresentationConfig( JSONData.Get.AssetMap_TK2D.Contexts_FloatingText[ strTextContext ] );
				// Dictionary.Add throws ArgumentException if a config is still stored for an ID
				// whose text no longer exists in FloatingTextManager.
				m_dct_strID_to_pConfig.Add( strID, pNewConfig );
				FloatingText pNewText = FloatingTextManager.Get.GetText( strID, strTextContext, pParentObject, iMin_Depth, strResourceCode );
				pNewText.SetText( strText, func_OnDown, func_OnMove, func_OnOver, func_OnUp, func_OnClick );

				// With a fade-in, the text starts invisible and UpdateConfig raises alpha from 0.
				if( m_dct_strID_to_pConfig[ strID ].FadeInTime > 0 )
				{
					pNewText.SetAlpha( 0 );
				}
				pNewText.SetInitialPosition( Vector2.zero );

				// When Duration is positive, this runs the timer-zero step immediately, so fades,
				// scale and position take their starting values before the first frame.
				UpdateConfig( 0, strID, pNewConfig );

				return pNewText;
			}
			else
			{
				FloatingText pText = FloatingTextManager.Get.GetText( strID );
				PresentationConfig pConfig = m_dct_strID_to_pConfig[ strID ];
				// Restarting from 0 replays the whole presentation; the input callbacks are not
				// passed again, only the text changes.
				pConfig.Timer = 0;

				pText.SetInitialPosition( Vector2.zero );
				pText.SetParent( pParentObject );
				pText.SetText( strText );
				// Without a fade-in, alpha is reset to 1 because an earlier run may have faded the
				// text out; with one, the zero-time UpdateConfig below sets it when Duration is
				// positive.
				if( m_dct_strID_to_pConfig[ strID ].FadeInTime == 0 )
				{
					pText.SetAlpha( 1 );
				}

				UpdateConfig( 0, strID, pConfig );

				return pText;
			}
		}
		/// <summary>
		/// Stores the caller's config object itself, including whatever Timer it holds. Unlike the
		/// first overload, it neither sets an initial position nor runs UpdateConfig on creation,
		/// so the first animation step comes from the next Update.
		/// </summary>
		public FloatingText PresentText( string strID, // ID for FloatingText and presentation, must be unique
										 string strText, // Text to show
										 string strTextContext, // TK2D contexts
										 PresentationConfig pPresentationConfig,
										 GameObject pParentObject = null, // Optional parent object when using world space
										 int iMin_Depth = 0, 
										 string strResourceCode = null,
										 Action< tk2dUIItem > func_OnDown = null,
										 Action< tk2dUIItem > func_OnMove = null,
										 Action< tk2dUIItem > func_OnOver = null,
										 Action< tk2dUIItem > func_OnUp = null,
										 Action< tk2dUIItem > func_OnClick = null )
		{
			if( !FloatingTextManager.Get.DoesTextExist( strID ) )
			{
				m_dct_strID_to_pConfig.Add( strID, pPresentationConfig );
				FloatingText pNewText = FloatingTextManager.Get.GetText( strID, strTextContext, pParentObject, iMin_Depth, strResourceCode );
				pNewText.SetText( strText, func_OnDown, func_OnMove, func_OnOver, func_OnUp, func_OnClick );

				if( m_dct_strID_to_pConfig[ strID ].FadeInTime > 0 )
				{
					pNewText.SetAlpha( 0 );
				}

				return pNewText;
			}
			else
			{
				FloatingText pText = FloatingTextManager.Get.GetText( strID );
				PresentationConfig pConfig = m_dct_strID_to_pConfig[ strID ];
				pConfig.Timer = 0;

				pText.SetInitialPosition( Vector2.zero );
				pText.SetParent( pParentObject );
				pText.SetText( strText );
				if( m_dct_strID_to_pConfig[ strID ].FadeInTime == 0 )
				{
					pText.SetAlpha( 1 );
				}

				UpdateConfig( 0, strID, pConfig );

				return pText;
			}
		}

		/// <summary>
		/// vInitialPos becomes the text's InitialPosition, which UpdateConfig uses as the base for
		/// translation, both on creation and on reuse.
		/// </summary>
		public FloatingText PresentText( string strID, // ID for FloatingText and presentation, must be unique
										 string strText, // Text to show
										 string strTextContext, // JSON file names of context data
										 GameObject pParentObject,
										 Vector2 vInitialPos,
										 int iMin_Depth = 0, 
										 string strResourceCode = null,
										 Action< tk2dUIItem > func_OnDown = null,
										 Action< tk2dUIItem > func_OnMove = null,
										 Action< tk2dUIItem > func_OnOver = null,
										 Action< tk2dUIItem > func_OnUp = null,
										 Action< tk2dUIItem > func_OnClick = null )
		{
			if( !FloatingTextManager.Get.DoesTextExist( strID ) )
			{
				m_dct_strID_to_pConfig.Add( strID, new PresentationConfig( JSONData.Get.AssetMap_TK2D.Contexts_FloatingText[ strTextContext ] ) );
				FloatingText pNewText = FloatingTextManager.Get.GetText( strID, strTextContext, pParentObject, iMin_Depth, strResourceCode );
				pNewText.SetText( strText, func_OnDown, func_OnMove, func_OnOver, func_OnUp, func_OnClick );

				if( m_dct_strID_to_pConfig[ strID ].FadeInTime > 0 )
				{
					pNewText.SetAlpha( 0 );
				}
				pNewText.SetInitialPosition( vInitialPos );

				return pNewText;
			}
			else
			{
				FloatingText pText = FloatingTextManager.Get.GetText( strID );
				PresentationConfig pConfig = m_dct_strID_to_pConfig[ strID ];
				pConfig.Timer = 0;

				pText.SetInitialPosition( vInitialPos );
				pText.SetParent( pParentObject );
				pText.SetText( strText );
				if( m_dct_strID_to_pConfig[ strID ].FadeInTime == 0 )
				{
					pText.SetAlpha( 1 );
				}

				UpdateConfig( 0, strID, pConfig );

				return pText;
			}
		}
		public void StopPresentation( string strID )
		{
			// Replacing the field with a copy before removing lets Update's foreach keep
			// enumerating the old dictionary when StopPresentation is reached through
			// UpdateConfig. DestroyText and DestroyAllText edit in place, so they must not be
			// called during Update.
			m_dct_strID_to_pConfig = new Dictionary< string, PresentationConfig >( m_dct_strID_to_pConfig );
			m_dct_strID_to_pConfig.Remove( strID );

			FloatingTextManager.Get.DestroyText( strID );
		}
		public override void Update( float fDeltaTime )
		{
			foreach( var kvPair in m_dct_strID_to_pConfig )
			{
				// Ignores fDeltaTime and uses Time.unscaledDeltaTime, so presentations keep
				// running when Time.timeScale is 0.
				UpdateConfig( Time.unscaledDeltaTime, kvPair.Key, kvPair.Value );
			}
		}

		/// <summary>
		/// Drops every config and destroys its FloatingText in FloatingTextManager.
		/// </summary>
		public void DestroyAllText()
		{
			foreach( string strID in m_dct_strID_to_pConfig.Keys )
			{
				FloatingTextManager.Get.DestroyText( strID );
			}
			m_dct_strID_to_pConfig.Clear();
		}

		public void DestroyText( string strID )
		{
			FloatingTextManager.Get.DestroyText( strID );

			m_dct_strID_to_pConfig.Remove( strID );
		}

		public PresentationConfig GetTextPresentationConfig( string strID )
		{
			PresentationConfig pConfig;
			if( !m_dct_strID_to_pConfig.TryGetValue( strID, out pConfig ) )
			{
				pConfig = null;
			}
			return pConfig;
		}

		/// <summary>
		/// Jumping Timer to FadeOutDelay starts the fade-out on the next step: with FadeOutDelay 1
		/// and fFadeOutTime 0.5, alpha goes from 1 at timer 1 to 0 at 1.5. Scale and translation
		/// also jump to their state at that timer. Nothing happens if Duration is not positive, and
		/// the text is stopped if Duration ends first.
		/// </summary>
		public void StartFadeOutNowOnText( string strID, float fFadeOutTime )
		{
			if( FloatingTextManager.Get.DoesTextExist( strID ) )
			{
				PresentationConfig pConfig = GetTextPresentationConfig( strID );

				if( pConfig != null )
				{
					pConfig.Timer = pConfig.FadeOutDelay;
					pConfig.FadeOutTime = fFadeOutTime;
				}
			}
		}

		// Private methods
		void UpdateConfig( float fDeltaTime, string strID, PresentationConfig pConfig )
		{
			// With no positive Duration the timer never runs and nothing animates; such a
			// presentation ends only when its text has been removed from FloatingTextManager.
			if( pConfig.Duration <= 0 && !FloatingTextManager.Get.DoesTextExist( strID ) )
			{
				StopPresentation( strID );
			}
			else if( pConfig.Duration > 0 )
			{
				pConfig.Timer += fDeltaTime;

				if( pConfig.Timer >= pConfig.Duration || !FloatingTextManager.Get.DoesTextExist( strID ) )
				{
					StopPresentation( strID );
				}
				else
				{
					FloatingText pText = FloatingTextManager.Get.GetText( strID );

					// Fade in
					if( pConfig.FadeInTime > 0 )
					{
						if( pConfig.Timer < pConfig.FadeInTime )
						{
							// Alpha is interpolated from 0 at timer 0 to 1 at FadeInTime.
							float fFade = RALREVAN.Util.Math.GetInterpolatedValue( 0.0f, 1.0f, 0.0f, pConfig.FadeInTime, pConfig.Timer );
							pText.SetAlpha( fFade );
						}
					}

					// Fade out
					if( pConfig.FadeOutTime > 0 )
					{
						// Applied after the fade-in, so where the two windows overlap, the
						// fade-out alpha wins.
						if( pConfig.Timer >= pConfig.FadeOutDelay )
						{
							float fFade = RALREVAN.Util.Math.GetInterpolatedValue( 1.0f, 0.0f, pConfig.FadeOutDelay, pConfig.FadeOutDelay + pConfig.FadeOutTime, pConfig.Timer );
							pText.SetAlpha( fFade );
						}
					}

					// Scale
					if( pConfig.ScaleTime > 0 )
					{
						if( pConfig.Timer >= pConfig.ScaleDelay )
						{
							float fScale = RALREVAN.Util.Math.GetInterpolatedValue( pConfig.StartScale, pConfig.EndScale, pConfig.ScaleDelay, pConfig.ScaleDelay + pConfig.ScaleTime, pConfig.Timer );
							pText.SetScale( fScale );
						}
					}

					// Translate
					if( pConfig.TranslateTime > 0 )
					{
						if( pConfig.Timer >= pConfig.TranslateDelay )
						{
							// The fraction divides the whole Timer by delay plus time and is
							// clamped to 0 through 1; with no delay and a TranslateTime of 2,
							// timer 1 gives 0.5, halfway from StartPos to FinalPos.
							float fTransT = Mathf.Clamp01( pConfig.Timer / ( pConfig.TranslateDelay + pConfig.TranslateTime ) );
							// StartPos and FinalPos are offsets from this base: the text's
							// InitialPosition plus the position configured for its text context.
							Vector2 vInitialPos = pText.InitialPosition + pText.FloatingTextConfig.TextConfig.Pos.V2;
							Vector2 vPos = RALREVAN.Util.Math.GetInterpolatedVectorPosition( vInitialPos + pConfig.StartPos.V2,
																			   vInitialPos + pConfig.FinalPos.V2,
																			   fTransT );
							pText.SetPositionXY( vPos );
						}
					}
				}
			}
		}
		#endregion
	}
}
