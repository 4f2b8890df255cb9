/*
 * Drives a keyframed 2D animation described by a JSON_Config of named elements, each with an
 * optional asset track and optional position, dimensions, scale and colour tracks. Update advances
 * a shared elapsed time, fires asset keys that fall inside the new time window to create, re-skin
 * or remove an element's live object, then samples each property track at the current time and
 * pushes the result into that object. Live objects are held in ElementInfo wrappers keyed by
 * element name, added either by asset keys or by AssignObject. IsFinished compares the elapsed
 * time against the last key of each track.
 */
using RALREVAN.Util;
using SimpleJSON;
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Math = RALREVAN.Util.Math;

namespace RALREVAN.TK2D
{
	//*************************************************************
	//	Key Frame Animations the -TK2D version...
	//*************************************************************
	public class KeyFramedAnimation : IDestroyable
	{
		private JSON_Config		m_jConfig;
		private GameObject		m_pGameObject_Parent;
		/// <summary>
		/// Starts at 0 and only moves through Update or SetElapsedTime; every track key time is
		/// compared against it.
		/// </summary>
		private float			m_fElapsedTime;
		/// <summary>
		/// Holds only the elements that currently have a live object; property tracks of an element
		/// missing from this map are neither applied nor counted by IsFinished.
		/// </summary>
		private Dictionary<string, ElementInfo>		m_dct_strElementID_to_pElementInfo = new Dictionary<string, ElementInfo>();

		/// <summary>
		/// Stepped holds a key's value until the next key; Bezier reshapes the segment's progress
		/// with four control values before blending.
		/// </summary>
		public enum CurveType { Linear, Stepped, Bezier }
		public enum ElementType { Sprite, SlicedSprite, Text, Transform }

		//*************************************************************
		//	Constructor/Destructor
		//*************************************************************
		public KeyFramedAnimation( string strKey, GameObject pGameObject_Parent ) : this(
			JSONData.Get.KeyFramedAnimations_TK2D.KeyFramedAnimations[strKey],
			pGameObject_Parent
		) {}
		/// <summary>
		/// Nothing is created here; element objects appear on the first Update whose window covers
		/// their asset keys.
		/// </summary>
		public KeyFramedAnimation( JSON_Config jConfig, GameObject pGameObject_Parent )
		{
			m_jConfig = jConfig;
			m_pGameObject_Parent = pGameObject_Parent;
		}

		public void Destroy()
		{
			RALREVANEngine.SafeDestroyAndClear( m_dct_strElementID_to_pElementInfo );
		}

		//*************************************************************
		//	Updating/Rendering
		//*************************************************************
		public bool IsFinished()
		{
			// Any track whose last key lies beyond the elapsed time keeps the animation running; a
			// track with keys at 0.5 and 2.0 reports unfinished until the elapsed time reaches
			// 2.0.
			foreach( var pElement in m_jConfig.Elements )
			{
				if( pElement.Value.Asset != null )
				{
					if( pElement.Value.Asset.Keys != null )
					{
						if( m_fElapsedTime < pElement.Value.Asset.Keys[pElement.Value.Asset.Keys.Length-1].Time ) {
							return false;
						}
					}
				}


				// Property tracks count only for elements that have a live object, matching what
				// Update applies.
				ElementInfo pInfo = m_dct_strElementID_to_pElementInfo.TryGetValueOrReturnDefault( pElement.Key );
				if( pInfo != null )
				{
					int nPositionCount = pElement.Value.Position == null ? 0 : pElement.Value.Position.Keys.Length;
					if( nPositionCount > 0 )
					{
						if( m_fElapsedTime < pElement.Value.Position.Keys[nPositionCount-1].Time ) {
							return false;
						}
					}

					int nDimensionsCount = pElement.Value.Dimensions == null ? 0 : pElement.Value.Dimensions.Keys.Length;
					if( nDimensionsCount > 0 )
					{
						if( m_fElapsedTime < pElement.Value.Dimensions.Keys[nDimensionsCount-1].Time ) {
							return false;
						}
					}

					int nScaleCount = pElement.Value.Scale == null ? 0 : pElement.Value.Scale.Keys.Length;
					if( nScaleCount > 0 )
					{
						if( m_fElapsedTime < pElement.Value.Scale.Keys[nScaleCount-1].Time ) {
							return false;
						}
					}

					int nColorCount = pElement.Value.Color == null ? 0 : pElement.Value.Color.Keys.Length;
					if( nColorCount > 0 )
					{
						if( m_fElapsedTime < pElement.Value.Color.Keys[nColorCount-1].Time ) {
							return false;
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Both passes walk every element per call; the asset pass runs first so an object created
		/// this frame is positioned and coloured in the same call.
		/// </summary>
		public void Update( float fDeltaTime )
		{
			// The window (fStartTime, m_fElapsedTime] decides which asset keys fire, so each key
			// fires once as time passes it.
			float fStartTime = m_fElapsedTime;
			m_fElapsedTime += fDeltaTime;

			foreach( var pElement in m_jConfig.Elements )
			{
				ElementInfo pInfo = m_dct_strElementID_to_pElementInfo.TryGetValueOrReturnDefault( pElement.Key );

				if( pElement.Value.Asset != null )
				{
					ElementType eType = pElement.Value.Asset.Type;

					foreach( var jAssetKeyConfig in pElement.Value.Asset.Keys )
					{
						// Keys are assumed sorted by time, so the first key beyond the window ends
						// the scan.
						if( jAssetKeyConfig.Time > m_fElapsedTime ) {
							break;
						}
						// The second clause lets a key at time 0 fire on the first call, which the
						// strict comparison alone would miss; e.g. with a step of 0.016 the window
						// is (0, 0.016], and the 0 key fires only while the start is exactly 0.
						if( jAssetKeyConfig.Time > fStartTime || ( jAssetKeyConfig.Time == 0.0f && fStartTime == 0.0f ) )
						{
							// A null AssetID removes the element; clearing pInfo also skips the
							// property pass for it this frame.
							if( jAssetKeyConfig.AssetID == null )
							{
								if( pInfo != null )
								{
									pInfo.Destroy();
									pInfo = null;

									m_dct_strElementID_to_pElementInfo.Remove( pElement.Key );
								}
							}
							else
							{
								if( eType == ElementType.Sprite )
								{
								}
								else if( eType == ElementType.SlicedSprite )
								{
									JSON_AssetIDConfig_SlicedSprite pSlicedSpriteAsset = pElement.Value.Asset.IDs[jAssetKeyConfig.AssetID] as JSON_AssetIDConfig_SlicedSprite;

									tk2dSlicedSprite pSprite;
									// An existing object is re-skinned in place rather than
									// rebuilt, so it must be a tk2dSlicedSprite when the element
									// uses a SlicedSprite track.
									if( pInfo != null )
									{
										pSprite = pInfo.Object as tk2dSlicedSprite;
										pSprite.SafeSetSprite( pSlicedSpriteAsset.Asset );
										pSprite.SetBorders( pSlicedSpriteAsset.Borders.ToBorders() );
										pSprite.anchor = pSlicedSpriteAsset.Anchor;
									}
									else
									{
										// The new sprite is passed the parent's transform, and the
										// wrapper is marked as owning it so Destroy removes it.
										pSprite = TK2DFactory.Get.CreateSlicedSprite( null, pSlicedSpriteAsset.Asset, pSlicedSpriteAsset.Borders, 0.0f, m_pGameObject_Parent.transform );
										pSprite.anchor = pSlicedSpriteAsset.Anchor;

										pInfo = new ElementInfo();
										pInfo.Type = ElementType.SlicedSprite;
										pInfo.Object = pSprite;
										pInfo.DestroyObjectOnDestroy = true;
										m_dct_strElementID_to_pElementInfo[pElement.Key] = pInfo;
									}
								}
								else if( eType == ElementType.Text )
								{
								}
							}
						}
					}
				}

				// Each track picks the segment where key[i].Time <= elapsed < key[i+1].Time; past
				// the last key it holds the last value, and before the first key nothing is set.
				if( pInfo != null )
				{
					int nPositionCount = pElement.Value.Position == null ? 0 : pElement.Value.Position.Keys.Length;
					for( int i=0; i<nPositionCount; ++i )
					{
						JSON_ScreenVector2KeyConfig jConfig = pElement.Value.Position.Keys[i];
						if( m_fElapsedTime >= jConfig.Time )
						{
							// The last key has no successor, so its value is held for all later
							// times.
							if( i == nPositionCount - 1 ) {
								pInfo.SetPositionXY( jConfig.GetCurrentVector() );
							}
							else
							{
								JSON_ScreenVector2KeyConfig jConfigNext = pElement.Value.Position.Keys[i+1];
								if( m_fElapsedTime >= jConfigNext.Time ) {
									// Elapsed time is beyond this segment, so the next key is
									// tried instead.
									continue;
								}
								Vector2 vPos1 = jConfig.GetCurrentVector();
								if( jConfig.CurveType == CurveType.Stepped ) {
									pInfo.SetPositionXY( vPos1 );
								}
								else
								{
									Vector2 vPos2 = jConfigNext.GetCurrentVector();
									// Progress within the segment: keys at 1.0 and 3.0 with
									// elapsed 1.5 give (1.5-1.0)/(3.0-1.0) = 0.25.
									float fTime = ( m_fElapsedTime - jConfig.Time ) / ( jConfigNext.Time - jConfig.Time );
									if( jConfig.CurveType == CurveType.Linear ) {
										pInfo.SetPositionXY( Math.GetInterpolatedVectorPosition( vPos1, vPos2, fTime, true ) );
									}
									else {
										// The curve belongs to the earlier key of the segment, so
										// jConfig's control points shape the move towards
										// jConfigNext.
										pInfo.SetPositionXY( GetPositionOnBezierCurve( vPos1, vPos2, jConfig.CurveControlPoints, fTime ) );
									}
								}
							}

							// Once a segment has set the value no later key is examined.
							break;
						}
					}

					// Same segment search as position; the value only reaches sliced sprites,
					// since other element types ignore SetDimensions.
					int nDimensionsCount = pElement.Value.Dimensions == null ? 0 : pElement.Value.Dimensions.Keys.Length;
					for( int i=0; i<nDimensionsCount; ++i )
					{
						JSON_ScreenVector2KeyConfig jConfig = pElement.Value.Dimensions.Keys[i];
						if( m_fElapsedTime >= jConfig.Time )
						{
							if( i == nDimensionsCount - 1 ) {
								pInfo.SetDimensions( jConfig.GetCurrentVector() );
							}
							else
							{
								JSON_ScreenVector2KeyConfig jConfigNext = pElement.Value.Dimensions.Keys[i+1];
								if( m_fElapsedTime >= jConfigNext.Time ) {
									continue;
								}
								Vector2 vDimensions1 = jConfig.GetCurrentVector();
								if( jConfig.CurveType == CurveType.Stepped ) {
									pInfo.SetDimensions( vDimensions1 );
								}
								else
								{
									Vector2 vDimensions2 = jConfigNext.GetCurrentVector();
									float fTime = ( m_fElapsedTime - jConfig.Time ) / ( jConfigNext.Time - jConfig.Time );
									if( jConfig.CurveType == CurveType.Linear ) {
										pInfo.SetDimensions( Math.GetInterpolatedVectorPosition( vDimensions1, vDimensions2, fTime, true ) );
									}
									else {
										pInfo.SetDimensions( GetPositionOnBezierCurve( vDimensions1, vDimensions2, jConfig.CurveControlPoints, fTime ) );
									}
								}
							}

							break;
						}
					}

					int nScaleCount = pElement.Value.Scale == null ? 0 : pElement.Value.Scale.Keys.Length;
					for( int i=0; i<nScaleCount; ++i )
					{
						JSON_ScreenVector2KeyConfig jConfig = pElement.Value.Scale.Keys[i];
						if( m_fElapsedTime >= jConfig.Time )
						{
							if( i == nScaleCount - 1 ) {
								pInfo.SetScaleXY( jConfig.GetCurrentVector() );
							}
							else
							{
								JSON_ScreenVector2KeyConfig jConfigNext = pElement.Value.Scale.Keys[i+1];
								if( m_fElapsedTime >= jConfigNext.Time ) {
									continue;
								}
								Vector2 vScale1 = jConfig.GetCurrentVector();
								if( jConfig.CurveType == CurveType.Stepped ) {
									pInfo.SetScaleXY( vScale1 );
								}
								else
								{
									Vector2 vScale2 = jConfigNext.GetCurrentVector();
									float fTime = ( m_fElapsedTime - jConfig.Time ) / ( jConfigNext.Time - jConfig.Time );
									if( jConfig.CurveType == CurveType.Linear ) {
										pInfo.SetScaleXY( Math.GetInterpolatedVectorPosition( vScale1, vScale2, fTime, true ) );
									}
									else {
										pInfo.SetScaleXY( GetPositionOnBezierCurve( vScale1, vScale2, jConfig.CurveControlPoints, fTime ) );
									}
								}
							}

							break;
						}
					}

					// Colour follows the same segment search but blends with Color.Lerp, which
					// clamps the factor to 0..1.
					int nColorCount = pElement.Value.Color == null ? 0 : pElement.Value.Color.Keys.Length;
					for( int i=0; i<nColorCount; ++i )
					{
						JSON_IntArrayKeyConfig jConfig = pElement.Value.Color.Keys[i];
						if( m_fElapsedTime >= jConfig.Time )
						{
							if( i == nColorCount - 1 ) {
								pInfo.SetColor( jConfig.GetCurrentColor() );
							}
							else
							{
								JSON_IntArrayKeyConfig jConfigNext = pElement.Value.Color.Keys[i+1];
								if( m_fElapsedTime >= jConfigNext.Time ) {
									continue;
								}
								Color color1 = jConfig.GetCurrentColor();
								if( jConfig.CurveType == CurveType.Stepped ) {
									pInfo.SetColor( color1 );
								}
								else
								{
									Color color2 = jConfigNext.GetCurrentColor();
									float fTime = ( m_fElapsedTime - jConfig.Time ) / ( jConfigNext.Time - jConfig.Time );
									if( jConfig.CurveType == CurveType.Linear ) {
										pInfo.SetColor( Color.Lerp( color1, color2, fTime ) );
									}
									else {
										pInfo.SetColor( GetPositionOnBezierCurve( color1, color2, jConfig.CurveControlPoints, fTime ) );
									}
								}
							}

							break;
						}
					}
				}
			}
		}

		//*************************************************************
		//	Helper Methods
		//*************************************************************
		public void AssignObject( string strKey, ElementType eType, object pObject, bool bDestroyObjectOnDestroy )
		{
			// Lets a caller hand in an existing object so the property tracks can drive it; the
			// flag decides whether Destroy also destroys that object.
			ElementInfo pInfo = new ElementInfo();
			pInfo.Type = eType;
			pInfo.Object = pObject;
			pInfo.DestroyObjectOnDestroy = bDestroyObjectOnDestroy;
			// Dictionary.Add throws on a key that is already present, including one already
			// created by an asset key.
			m_dct_strElementID_to_pElementInfo.Add( strKey, pInfo );
		}

		public float GetElapsedTime()
		{
			return m_fElapsedTime;
		}
		/// <summary>
		/// Moves the clock without firing asset keys; the next Update fires only keys after this
		/// time, so keys skipped by a jump forward never fire.
		/// </summary>
		public void SetElapsedTime( float fElapsedTime )
		{
			m_fElapsedTime = fElapsedTime;
		}

		//*************************************************************
		//	Helper Methods
		//*************************************************************
		private Vector2 GetPositionOnBezierCurve( Vector2 vPos1, Vector2 vPos2, float[] ary_fControlPoints, float fTime )
		{
			// P = 3(1-t)^2tP1 + 3(1-t)t^2P2 + t^3P3
			//
			float t2 = fTime * fTime;
			float t3 = t2 * fTime;

			float fOneMinusTime = ( 1.0f - fTime );
			float fOneMinusTime2 = fOneMinusTime * fOneMinusTime;

			// The implicit start point is (0,0) and the t3 term is the end point (1,1), so the
			// curve runs from no progress to full progress; with both control y values at 1 and t
			// = 0.5 the y is 0.375 + 0.375 + 0.125 = 0.875.
			Vector2 vEval = ( ( 3.0f * fOneMinusTime2 * fTime ) * new Vector2( ary_fControlPoints[0], ary_fControlPoints[1] ) ) +
							( ( 3.0f * fOneMinusTime * t2 ) * new Vector2( ary_fControlPoints[2], ary_fControlPoints[3] ) ) +
							  new Vector2( t3, t3 );

			// Only the y component is used, as the blend factor between the two values; the x
			// component is not read.
			return Math.GetInterpolatedVectorPosition( vPos1, vPos2, vEval.y, false );
		}

		/// <summary>
		/// Same curve as the vector overload, applied to colours.
		/// </summary>
		private Color GetPositionOnBezierCurve( Color vPos1, Color vPos2, float[] ary_fControlPoints, float fTime )
		{
			// P = 3(1-t)^2tP1 + 3(1-t)t^2P2 + t^3P3
			//
			float t2 = fTime * fTime;
			float t3 = t2 * fTime;

			float fOneMinusTime = ( 1.0f - fTime );
			float fOneMinusTime2 = fOneMinusTime * fOneMinusTime;

			Vector2 vEval = ( ( 3.0f * fOneMinusTime2 * fTime ) * new Vector2( ary_fControlPoints[0], ary_fControlPoints[1] ) ) +
							( ( 3.0f * fOneMinusTime * t2 ) * new Vector2( ary_fControlPoints[2], ary_fControlPoints[3] ) ) +
							  new Vector2( t3, t3 );

			// Color.Lerp clamps the factor, so control values that push y outside 0..1 cannot
			// overshoot the end colours.
			return Color.Lerp( vPos1, vPos2, vEval.y );
		}

		//*************************************************************
		//	Nested Data Classes
		//*************************************************************
		private class ElementInfo : IDestroyable
		{
			/// <summary>
			/// Type decides which cast each setter uses, so Object must be of the type that Type
			/// names.
			/// </summary>
			public ElementType		Type;
			public object			Object;
			public bool				DestroyObjectOnDestroy;

			/// <summary>
			/// An object that was not marked as owned is left alive; in every case the reference is
			/// dropped.
			/// </summary>
			public void Destroy()
			{
				if( DestroyObjectOnDestroy )
				{
					switch( Type )
					{
						case KeyFramedAnimation.ElementType.Sprite:
						{
							tk2dSprite pSprite = Object as tk2dSprite;
							MTLTK2D.SafeDestroy( ref pSprite );
						}
						break;
						case KeyFramedAnimation.ElementType.SlicedSprite:
						{
							tk2dSlicedSprite pSlicedSprite = Object as tk2dSlicedSprite;
							MTLTK2D.SafeDestroy( ref pSlicedSprite );
						}
						break;
						case KeyFramedAnimation.ElementType.Text:
						{
							RALREVANText pText = Object as RALREVANText;
							RALREVANEngine.SafeDestroy( ref pText );
						}
						break;
						case KeyFramedAnimation.ElementType.Transform:
						{
							// A Transform element is removed by destroying its whole GameObject.
							GameObject pGameObject = ( Object as Transform ).gameObject;
							MTLTK2D.SafeDestroy( ref pGameObject );
						}
						break;
					}
				}

				Object = null;
			}


			public void SetPositionXY( Vector2 vPos )
			{
				switch( Type )
				{
					case KeyFramedAnimation.ElementType.Sprite:
					{
						tk2dSprite pSprite = Object as tk2dSprite;
						pSprite.SetPositionXY( vPos );
					}
					break;
					case KeyFramedAnimation.ElementType.SlicedSprite:
					{
						tk2dSlicedSprite pSlicedSprite = Object as tk2dSlicedSprite;
						pSlicedSprite.SetPositionXY( vPos );
					}
					break;
					case KeyFramedAnimation.ElementType.Text:
					{
						RALREVANText pText = Object as RALREVANText;
						pText.SetPositionXY( vPos );
					}
					break;
					case KeyFramedAnimation.ElementType.Transform:
					{
						Transform pTransform = Object as Transform;
						pTransform.SetPositionXY( vPos );
					}
					break;
				}
			}


			/// <summary>
			/// Only sliced sprites have dimensions; other types ignore the call.
			/// </summary>
			public void SetDimensions( Vector2 vDimensions )
			{
				switch( Type )
				{
					case KeyFramedAnimation.ElementType.SlicedSprite:
					{
						tk2dSlicedSprite pSlicedSprite = Object as tk2dSlicedSprite;
						pSlicedSprite.SetDimensions( vDimensions );
					}
					break;
				}
			}


			public void SetScaleXY( Vector2 vScale )
			{
				switch( Type )
				{
					case KeyFramedAnimation.ElementType.Sprite:
					{
						tk2dSprite pSprite = Object as tk2dSprite;
						pSprite.SetScaleXY( vScale );
					}
					break;
					case KeyFramedAnimation.ElementType.SlicedSprite:
					{
						tk2dSlicedSprite pSlicedSprite = Object as tk2dSlicedSprite;
						pSlicedSprite.SetScaleXY( vScale );
					}
					break;
					case KeyFramedAnimation.ElementType.Text:
					{
						RALREVANText pText = Object as RALREVANText;
						pText.SetScaleXY( vScale );
					}
					break;
					case KeyFramedAnimation.ElementType.Transform:
					{
						Transform pTransform = Object as Transform;
						pTransform.SetScaleXY( vScale );
					}
					break;
				}
			}


			public void SetColor( Color color )
			{
				switch( Type )
				{
					case KeyFramedAnimation.ElementType.Sprite:
					{
						tk2dSprite pSprite = Object as tk2dSprite;
						pSprite.SetColor( color );
					}
					break;
					case KeyFramedAnimation.ElementType.SlicedSprite:
					{
						tk2dSlicedSprite pSlicedSprite = Object as tk2dSlicedSprite;
						pSlicedSprite.SetColor( color );
					}
					break;
					case KeyFramedAnimation.ElementType.Text:
					{
						RALREVANText pText = Object as RALREVANText;
						pText.SetColor( color );
					}
					break;
					// Transforms carry no colour, so colour keys have no effect on them.
					case KeyFramedAnimation.ElementType.Transform:
					{
					}
					break;
				}
			}
		}

		//*************************************************************
		//	JSON_Config classes
		//*************************************************************
		public abstract class JSON_AssetIDConfig : JSON_BaseSimple
		{
		}
		public class JSON_AssetIDConfig_Sprite : JSON_AssetIDConfig
		{
			public string Asset;

			public override void Deserialize( JSONNode pNode )
			{
				Asset = pNode.GetString( "Asset" );
			}
		}
		public class JSON_AssetIDConfig_SlicedSprite : JSON_AssetIDConfig
		{
			/// <summary>
			/// Used by Update to set the sprite and by the factory when creating it, together with
			/// the nine-grid borders and the anchor.
			/// </summary>
			public string Asset;
			public ScreenNineGridBorders Borders;
			public tk2dBaseSprite.Anchor Anchor;

			public override void Deserialize( JSONNode pNode )
			{
				Asset = pNode.GetString( "Asset" );
				Borders = pNode.GetObject<ScreenNineGridBorders>( "Borders" );
				Anchor = pNode.GetEnum<tk2dBaseSprite.Anchor>( "Anchor" );
			}
		}
		public class JSON_AssetIDConfig_Text : JSON_AssetIDConfig
		{
			public RALREVANText.JSON_TextConfig TextConfig;

			public override void Deserialize( JSONNode pNode )
			{
				TextConfig = pNode.GetObject<RALREVANText.JSON_TextConfig>( "TextConfig" );
			}
		}

		/// <summary>
		/// One entry of an asset track: at Time the element switches to the asset named by AssetID.
		/// </summary>
		public class JSON_AssetKeyConfig : JSON_BaseSimple
		{
			public float Time;
			/// <summary>
			/// Null when the key gives no asset name; Update then removes the element.
			/// </summary>
			public string AssetID;

			public override void Deserialize( JSONNode pNode )
			{
				Time = pNode.GetFloat( "Time" );
				AssetID = pNode.GetString( "AssetID" );
			}
		}
		public class JSON_AssetConfig : JSON_BaseSimple
		{
			public ElementType Type;
			public Dictionary<string, JSON_AssetIDConfig> IDs;
			public JSON_AssetKeyConfig[] Keys;

			public override void Deserialize( JSONNode pNode )
			{
				Type = pNode.GetEnum<ElementType>( "Type" );

				// Each entry of "IDs" maps a name that asset keys refer to onto that asset's
				// settings.
				JSONClass pIDs = pNode["IDs"].AsObject;
				int nIDCount = pIDs.Count;
				IDs = new Dictionary<string, JSON_AssetIDConfig>( nIDCount );
				foreach( var jIDPair in pIDs )
				{
					JSON_AssetIDConfig jAssetID = null;
					// The concrete subclass is chosen from Type so Update can cast an entry back
					// to the matching config.
					if( Type == ElementType.Sprite ) {
						jAssetID = new JSON_AssetIDConfig_Sprite();
					}
					else if( Type == ElementType.SlicedSprite ) {
						jAssetID = new JSON_AssetIDConfig_SlicedSprite();
					}
					else if( Type == ElementType.Text ) {
						jAssetID = new JSON_AssetIDConfig_Text();
					}
					jAssetID.DisableBasePostReadOrganize();
					jAssetID.Deserialize( jIDPair.Value );

					IDs.Add( jIDPair.Key, jAssetID );
				}

				// Update expects these keys in ascending time order.
				Keys = pNode.GetObjectArray<JSON_AssetKeyConfig>( "Keys" );
			}
		}

		/// <summary>
		/// One key of a property track: a time, the curve used towards the next key, and the value
		/// held at this key.
		/// </summary>
		public class JSON_KeyConfig<T> : JSON_BaseSimple
		{
			public float Time;
			public CurveType CurveType;
			public float[] CurveControlPoints;

			/// <summary>
			/// Value1 and Value2 are resolved from their names by CacheValues; Param is the blend
			/// factor between them, so a key may sit partway between two named values.
			/// </summary>
			protected T Value1;
			protected T Value2;
			string ValueKey1;
			string ValueKey2;
			protected float Param;

			public override void Deserialize( JSONNode pNode )
			{
				Time = pNode.GetFloat( "Time" );

				// "Value" is either an array of two names and a factor, or a single name, which is
				// used for both ends with factor 0.
				JSONArray jValue = pNode.GetArray( "Value" );
				if( jValue != null )
				{
					ValueKey1 = (string) jValue[0];
					ValueKey2 = (string) jValue[1];
					Param = jValue[2].AsFloat;
				}
				else
				{
					ValueKey1 = pNode.GetString( "Value" );
					ValueKey2 = ValueKey1;
					Param = 0.0f;
				}


				// With no "Curve" the segment is linear; a name other than Linear or Stepped is
				// read as an array of four control values.
				JSONNode pCurveNode = pNode["Curve"];
				if( pCurveNode != null )
				{
					string strCurveName = pCurveNode;
					if( strCurveName == "Linear" ) {
						CurveType = CurveType.Linear;
					}
					else if( strCurveName == "Stepped" ) {
						CurveType = CurveType.Stepped;
					}
					else {
						jValue = pCurveNode.AsArray;
						CurveControlPoints = new float[4];
						for( int i=0; i<4; ++i ) {
							CurveControlPoints[i] = jValue[i].AsFloat;
						}
						CurveType = CurveType.Bezier;
					}
				}
				else {
					CurveType = CurveType.Linear;
				}
			}

			/// <summary>
			/// Must run after Deserialize has read the names; a name not found in IDs leaves its
			/// value unset.
			/// </summary>
			public void CacheValues( Dictionary<string,T> IDs )
			{
				int nValuesFound = 0;
				foreach( var pID in IDs )
				{
					if( pID.Key == ValueKey1 ) {
						++nValuesFound;
						Value1 = pID.Value;
					}
					// When both names match the same entry, the count still reaches 2 and the scan
					// stops at that entry.
					if( pID.Key == ValueKey2 ) {
						++nValuesFound;
						Value2 = pID.Value;
					}

					if( nValuesFound == 2 ) {
						break;
					}
				}
			}
		}

		#region JSON_Vector2Config
		public class JSON_ScreenVector2KeyConfig : JSON_KeyConfig<ScreenVector2>
		{
			/// <summary>
			/// The key's value is its two named vectors blended at Param.
			/// </summary>
			public Vector2 GetCurrentVector()
			{
				return Math.GetInterpolatedVectorPosition( Value1.V2, Value2.V2, Param, true );
			}
		}

		public class JSON_Vector2Config : JSON_BaseSimple
		{
			public Dictionary<string, ScreenVector2> IDs;
			public JSON_ScreenVector2KeyConfig[] Keys;

			/// <summary>
			/// IDs are read before the keys so every key can resolve its value names straight away.
			/// </summary>
			public override void Deserialize( JSONNode pNode )
			{
				IDs = pNode.GetStringToObjectDictionary<ScreenVector2>( "IDs" );
				Keys = pNode.GetObjectArray<JSON_ScreenVector2KeyConfig>( "Keys" );

				foreach( var pKey in Keys ) {
					pKey.CacheValues( IDs );
				}
			}
		}
		#endregion

		#region JSON_ColorConfig
		public class JSON_IntArrayKeyConfig : JSON_KeyConfig<int[]>
		{
			/// <summary>
			/// The key's colour is the blend of its two named integer arrays at Param, clamped by
			/// Color.Lerp.
			/// </summary>
			public Color GetCurrentColor()
			{
				return Color.Lerp( Value1.ToColor(), Value2.ToColor(), Param );
			}
		}
		public class JSON_ColorConfig : JSON_BaseSimple
		{
			public Dictionary<string, int[]> IDs;
			public JSON_IntArrayKeyConfig[] Keys;

			public override void Deserialize( JSONNode pNode )
			{
				IDs = pNode.GetStringToIntArrayDictionary( "IDs" );
				Keys = pNode.GetObjectArray<JSON_IntArrayKeyConfig>( "Keys" );

				foreach( var pKey in Keys ) {
					pKey.CacheValues( IDs );
				}
			}
		}
		#endregion

		public class JSON_Config : JSON_BaseSimple
		{
			public Dictionary<string, JSON_ElementConfig> Elements;

			public override void Deserialize( JSONNode pNode )
			{
				// Element names here are the keys shared with the live-object map and with
				// AssignObject.
				Elements = pNode.GetStringToObjectDictionary<JSON_ElementConfig>( "Elements" );
			}

			public class JSON_ElementConfig : JSON_BaseSimple
			{
				public JSON_AssetConfig Asset;
				public JSON_Vector2Config Position;
				public JSON_Vector2Config Dimensions;
				public JSON_Vector2Config Scale;
				public JSON_ColorConfig Color;

				/// <summary>
				/// Every track is optional and null when absent; Update and IsFinished skip null
				/// tracks.
				/// </summary>
				public override void Deserialize( JSONNode pNode )
				{
					Asset = pNode.GetObject_Optional<JSON_AssetConfig>( "Asset", null );
					Position = pNode.GetObject_Optional<JSON_Vector2Config>( "Position", null );
					Dimensions = pNode.GetObject_Optional<JSON_Vector2Config>( "Dimensions", null );
					Scale = pNode.GetObject_Optional<JSON_Vector2Config>( "Scale", null );
					Color = pNode.GetObject_Optional<JSON_ColorConfig>( "Color", null );
				}
			}
		}
	}
}
