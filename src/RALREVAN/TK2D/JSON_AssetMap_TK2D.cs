/*
 * Holds the data classes that describe TK2D user-interface assets, layouts and animations as read
 * from JSON. The outer class gathers the top-level sections: debug text, named sprite or animation
 * lists, the console window, floating-text contexts and shared assets. Nested classes that derive
 * from JSON_BaseSimple read their own keys in a Deserialize override, usually guarding optional
 * keys and building ScreenVector2, ScreenFloat and border objects. Framed animations take two
 * steps: PostReadOrganize fixes their timing and queues them in a static list, and a later
 * CreateAllClips call turns the whole queue into tk2d clips.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using System;
using RALREVAN.Util;

namespace RALREVAN.TK2D
{
	public class JSON_AssetMap_TK2D : JSON_Base
	{
		/// <summary>
		/// Text settings for debug output, kept apart from the per-context floating-text settings
		/// below.
		/// </summary>
		public RALREVANText.JSON_TextConfig TextConfig_DebugText = null;
		/// <summary>
		/// Maps a list name to an array of entries, where each entry can hold a framed animation, a
		/// sprite name or a Spine animation.
		/// </summary>
		public Dictionary<string, JSON_AnimationOrSprite[]> SpriteAssetLists = null;
		public JSON_ConsoleWindow ConsoleWindow = null;
		/// <summary>
		/// Floating-text configurations looked up by context name.
		/// </summary>
		public Dictionary<string, JSON_FloatingTextConfig> Contexts_FloatingText = null;
		/// <summary>
		/// Colors, nine-grid borders and square sprite names used by many widgets.
		/// </summary>
		public AssetMap_Shared Shared = null;
		
		/// <summary>
		/// A flip-book animation built from sprite frame names. It is usable only after
		/// PostReadOrganize has run for it and CreateAllClips has run after that; until then
		/// GetClip returns null.
		/// </summary>
		public class JSON_FramedAnimation : JSON_Base
		{
			/// <summary>
			/// Sprite names, one per frame, in play order. When FramesAsPattern is set, these
			/// entries are expanded in place before use. They are set to null once the clip is
			/// built.
			/// </summary>
			public string[] Frames = null;
			public bool FramesAsPattern = false;
			/// <summary>
			/// Duration and FPS are tied through the frame count. Set only one of them in the data
			/// and PostReadOrganize derives the other.
			/// </summary>
			public float Duration = 0f;
			public float FPS = 0f;
			/// <summary>
			/// Name of a tk2dSpriteAnimationClip.WrapMode member, parsed with Enum.Parse in
			/// CreateAllClips. The parse is case-sensitive and throws on an unknown name. Defaults
			/// to Loop.
			/// </summary>
			public string WrapMode = "Loop";
			/// <summary>
			/// Set by CreateAllClips. Null before that.
			/// </summary>
			tk2dSpriteAnimationClip m_pClip = null;
			
			// Others
			public bool AllowRandomAngularOffset = false;
			public string ScaleCurveX = null;
			public string ScaleCurveY = null;
			public string AlphaCurve = null;
			
			/// <summary>
			/// Animations waiting for CreateAllClips. The list is shared across all instances and
			/// holds a reference to each one until it is cleared.
			/// </summary>
			static private List<JSON_FramedAnimation> s_lst_AllAnims = new List<JSON_FramedAnimation>();
			
			/// <summary>
			/// Expands the frame pattern, derives the missing timing value, and queues this
			/// animation for clip creation. Frames must be non-null by the time the length is read.
			/// </summary>
			public override void PostReadOrganize()
			{
				base.PostReadOrganize();
				if (this.FramesAsPattern)
					RALREVAN.Util.Text.PopulateStringArrayFromPattern(ref this.Frames);
				
				// A Duration of 0 means FPS was given. For example, 12 frames at FPS 24 give
				// Duration 0.5, and 10 frames with Duration 2 give FPS 5. If both Duration and FPS
				// are 0, Duration becomes a float division by zero: infinity, or NaN when there
				// are also no frames.
				if (this.Duration == 0f)
					this.Duration = this.Frames.Length / this.FPS;
				else
					this.FPS = (float)this.Frames.Length / this.Duration;
				
				// Queueing here lets every animation be turned into a clip in one pass once the
				// factory can build clips.
				s_lst_AllAnims.Add(this);
			}
			
			/// <summary>
			/// Builds a tk2d clip for each queued animation, then empties the queue. Animations
			/// queued after this call wait for the next call.
			/// </summary>
			public static void CreateAllClips()
			{
				foreach (JSON_FramedAnimation pAnim in s_lst_AllAnims)
				{
					// The clip takes its frames and its parsed wrap mode from the data. If the
					// parse throws, the loop stops and the queue is not cleared.
					pAnim.m_pClip = TK2DFactory.Get.CreateAnimationClip(null, pAnim.Frames, (tk2dSpriteAnimationClip.WrapMode)System.Enum.Parse(typeof(tk2dSpriteAnimationClip.WrapMode), pAnim.WrapMode));
					// Uses the FPS that PostReadOrganize stored or derived.
					pAnim.m_pClip.fps = pAnim.FPS;
					// The frame names and wrap-mode string are dropped once the clip owns the
					// data, so GetClip is the only way to reach the animation afterwards.
					pAnim.Frames = null;
					pAnim.WrapMode = null;
				}
				// Clearing the queue releases the references, so a second call does not rebuild
				// the same clips.
				s_lst_AllAnims.Clear();
			}
			
			public tk2dSpriteAnimationClip GetClip() { return this.m_pClip; }
		}
		
		
		/////////////////////////////////////////////////////
		
		
		public class JSON_SpineAnimation : JSON_Base
		{
			public ScreenString Asset;
			public string Animation;
			public bool Loop;
			public string ScaleContext;
		}
		
		/// <summary>
		/// Layout for a button that shows a cost. It has normal and pressed button sprites, an
		/// optional overlay, a sliced background and an optional resource-cost grid.
		/// </summary>
		public class JSON_ButtonWithCostConfig : JSON_BaseSimple
		{
			public string Asset_Button_Normal;
			public string Asset_Button_Pressed;
			
			public string Asset_Overlay;
			public string Asset_Background;
			public ScreenNineGridBorders Borders_Background;
			
			
			public ScreenVector2 Pos_Root;
			public ScreenVector2 Pos_Background;
			public ScreenVector2 Size_Background;
			public tk2dBaseSprite.Anchor Anchor_Background;
			public ScreenVector2 Pos_Button;
			public ScreenVector2 Pos_ButtonOverlay;
			public ScreenVector2 Size_ButtonOverlay;
			
			public JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid_Cost;
			public bool CreateBackgroundButton;
			
			public JSON_ButtonWithCostConfig() : base() {}
			public JSON_ButtonWithCostConfig( bool callBasePost ) : base( callBasePost ) {}
			
			/// <summary>
			/// Reads the button layout. Pos_Root, Pos_Background, Size_Background and Pos_Button
			/// are always built from their keys. The anchor, overlay position, cost grid and
			/// background-button flag are read only when their node passes the checks against null
			/// and "null"; otherwise they keep their current values.
			/// </summary>
			public override void Deserialize (JSONNode pNode)
			{
				this.Asset_Button_Normal = (string)pNode["Asset_Button_Normal"];
				this.Asset_Button_Pressed = (string)pNode["Asset_Button_Pressed"];
				
				this.Asset_Overlay = (string)pNode["Asset_Overlay"];
				this.Asset_Background = (string)pNode["Asset_Background"];
				this.Borders_Background = pNode.GetObject_Optional<ScreenNineGridBorders>( "Borders_Background" );
				
				this.Pos_Root = new ScreenVector2(false); this.Pos_Root.Deserialize(pNode["Pos_Root"]);
				this.Pos_Background = new ScreenVector2(false); this.Pos_Background.Deserialize(pNode["Pos_Background"]);
				this.Size_Background = new ScreenVector2(false); this.Size_Background.Deserialize(pNode["Size_Background"]);
				JSONNode pAnchor_Background = pNode["Anchor_Background"];
				// When the key is skipped, Anchor_Background keeps the enum's default value. When
				// the key is present, an unknown anchor name makes Enum.Parse throw.
				if (pAnchor_Background != null && pAnchor_Background != "null")
					this.Anchor_Background = (tk2dBaseSprite.Anchor)System.Enum.Parse(typeof(tk2dBaseSprite.Anchor),pAnchor_Background.Value);

				this.Pos_Button = new ScreenVector2(false); this.Pos_Button.Deserialize(pNode["Pos_Button"]);
				JSONNode pPos_ButtonAsset = pNode["Pos_ButtonOverlay"];
				// When the key is skipped, Pos_ButtonOverlay is left null, so code using it must
				// check for null.
				if (pPos_ButtonAsset != null && pPos_ButtonAsset != "null")
				{
					this.Pos_ButtonOverlay = new ScreenVector2(false);
					this.Pos_ButtonOverlay.Deserialize(pPos_ButtonAsset);
				}
				
				JSONNode pNode_Grid = pNode["ResourceGrid_Cost"];
				// When the key is skipped, ResourceGrid_Cost is left null, which means there is no
				// cost grid.
				if (pNode_Grid != null && pNode_Grid != "null")
				{
					this.ResourceGrid_Cost = new JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid(false);
					this.ResourceGrid_Cost.Deserialize(pNode_Grid);
				}
				
				JSONNode pNode_BB = pNode["CreateBackgroundButton"];
				if (pNode_BB != null && pNode_BB != "null")
					this.CreateBackgroundButton = pNode_BB.AsBool;
			}
		}
		
		/// <summary>
		/// Text anchoring plus integer lists for the text and outline colors.
		/// </summary>
		public class JSON_OutlinedText : JSON_Base
		{
			public TextAnchor Anchor;
			public List<int> Color_Text = null;
			public List<int> Color_Outline = null;
		}
		
		/// <summary>
		/// Layout for a menu: a background that can be sliced and tinted, a touch-interceptor area,
		/// a close button, a grid of buttons, and optional timing for opening and closing.
		/// </summary>
		public class JSON_MenuConfig : JSON_BaseSimple
		{
			/// <summary>
			/// Timing and fade or scale ranges for a menu opening and closing, plus input and blur
			/// flags.
			/// </summary>
			public class JSON_PresentationConfig : JSON_BaseSimple
			{
				public bool DisallowTouchesIntoViewsBehindMenu;
				public bool CloseOnTouchInterceptorClick;
				public float PresentationTime_Open;
				public float PresentationTime_Close;
				
				public float MenuFade_Start;
				public float MenuFade_End;
				
				public float MenuScale_Start;
				public float MenuScale_End;
				
				public float BackgroundFade_Start;
				public float BackgroundFade_End;
				
				public bool AutoOpen;
				public bool AutoClose;
				
				public bool DoBlur;
				
				public JSON_PresentationConfig() : base() {}
				public JSON_PresentationConfig( bool callBasePost ) : base( callBasePost ) {}
				
				/// <summary>
				/// Every field is a bool or float, so this field-by-field copy fully separates the
				/// clone from the original.
				/// </summary>
				public JSON_PresentationConfig Clone()
				{
					JSON_PresentationConfig retval = new JSON_PresentationConfig();
					retval.DisallowTouchesIntoViewsBehindMenu = this.DisallowTouchesIntoViewsBehindMenu;
					retval.CloseOnTouchInterceptorClick = this.CloseOnTouchInterceptorClick;
					retval.PresentationTime_Open = this.PresentationTime_Open;
					retval.PresentationTime_Close = this.PresentationTime_Close;
					
					retval.MenuFade_Start = this.MenuFade_Start;
					retval.MenuFade_End = this.MenuFade_End;
					
					retval.MenuScale_Start = this.MenuScale_Start;
					retval.MenuScale_End = this.MenuScale_End;
					
					retval.BackgroundFade_Start = this.BackgroundFade_Start;
					retval.BackgroundFade_End = this.BackgroundFade_End;
					retval.AutoOpen = this.AutoOpen;
					retval.AutoClose = this.AutoClose;
					retval.DoBlur = this.DoBlur;
					return retval;
				}

				/// <summary>
				/// Reads every key with no presence check, so an absent key gets whatever AsBool or
				/// AsFloat return for it. Unlike the other Deserialize overrides in this class, it
				/// calls PostReadOrganize itself at the end.
				/// </summary>
				public override void Deserialize (JSONNode pNode)
				{
					this.DisallowTouchesIntoViewsBehindMenu = pNode["DisallowTouchesIntoViewsBehindMenu"].AsBool;
					this.CloseOnTouchInterceptorClick = pNode["CloseOnTouchInterceptorClick"].AsBool;
					this.PresentationTime_Open = pNode["PresentationTime_Open"].AsFloat;
					this.PresentationTime_Close = pNode["PresentationTime_Close"].AsFloat;
					
					this.MenuFade_Start = pNode["MenuFade_Start"].AsFloat;
					this.MenuFade_End = pNode["MenuFade_End"].AsFloat;
					
					this.MenuScale_Start = pNode["MenuScale_Start"].AsFloat;
					this.MenuScale_End = pNode["MenuScale_End"].AsFloat;
					
					this.BackgroundFade_Start = pNode["BackgroundFade_Start"].AsFloat;
					this.BackgroundFade_End = pNode["BackgroundFade_End"].AsFloat;
					this.AutoOpen = pNode["AutoOpen"].AsBool;
					this.AutoClose = pNode["AutoClose"].AsBool;
					this.DoBlur = pNode["DoBlur"].AsBool;
					
					this.PostReadOrganize();
				}
			}
			
			public string Asset_Background = null;
			public ScreenNineGridBorders Borders_Background = null;
			
			public bool IsSliced = false;
			/// <summary>
			/// Used only when IsSliced is set. Deserialize falls back to this same UpperLeft value,
			/// so a new object and one read with the key absent agree.
			/// </summary>
			public tk2dBaseSprite.Anchor Anchor_SlicedBackground = tk2dBaseSprite.Anchor.UpperLeft;

			public List<int> Color_Background = null;
			/// <summary>
			/// A named color key that can be given alongside, or instead of, the literal
			/// Color_Background list.
			/// </summary>
			public string ColorKey_Background = null;
			
			public ScreenVector2 Pos_TouchInterceptor = null;
			public ScreenVector2 Size_TouchInterceptor = null;
			
			public ScreenVector2 Pos_Background = null;
			public ScreenVector2 Size_Background = null;
			public ScreenVector2 Pos_ScaleOrigin = null;
			
			public ScreenVector2 Pos_GridButton_First = null;
			public ScreenVector2 Size_GridButtons = null;

			public ScreenVector2 Spacing_GridButtons = null;

			public ScreenVector2 Pos_Button_Close = null;
			public ScreenVector2 Size_Button_Close = null;

			public JSON_PresentationConfig PresentationConfig = null;
			
			
			public JSON_MenuConfig() : base() {}
			public JSON_MenuConfig( bool callBasePost ) : base( callBasePost ) {}
			
			/// <summary>
			/// Deep copy. Each ScreenVector2, the border object and the presentation config are
			/// cloned, and the color list is copied into a new list. Strings and enum values are
			/// shared. Null members stay null, so a clone can be changed without affecting the
			/// source config.
			/// </summary>
			public JSON_MenuConfig Clone()
			{
				JSON_MenuConfig retval = new JSON_MenuConfig();
				retval.Asset_Background = this.Asset_Background;
				retval.Borders_Background = this.Borders_Background == null ? null : this.Borders_Background.Clone();
				retval.IsSliced = this.IsSliced;
				retval.Anchor_SlicedBackground = this.Anchor_SlicedBackground;
				retval.Color_Background = this.Color_Background == null ? null : new List<int>(this.Color_Background);
				retval.ColorKey_Background = this.ColorKey_Background;
				retval.Pos_TouchInterceptor = this.Pos_TouchInterceptor == null ? null : this.Pos_TouchInterceptor.Clone();
				retval.Size_TouchInterceptor = this.Size_TouchInterceptor == null ? null : this.Size_TouchInterceptor.Clone();
				retval.Pos_Background = this.Pos_Background == null ? null : this.Pos_Background.Clone();
				retval.Size_Background = this.Size_Background == null ? null : this.Size_Background.Clone();
				retval.Pos_ScaleOrigin = this.Pos_ScaleOrigin == null ? null : this.Pos_ScaleOrigin.Clone();
				retval.Pos_GridButton_First = this.Pos_GridButton_First == null ? null : this.Pos_GridButton_First.Clone();
				retval.Size_GridButtons = this.Size_GridButtons == null ? null : this.Size_GridButtons.Clone();
				retval.Spacing_GridButtons = this.Spacing_GridButtons == null ? null : this.Spacing_GridButtons.Clone();
				retval.Pos_Button_Close = this.Pos_Button_Close == null ? null : this.Pos_Button_Close.Clone();
				retval.Size_Button_Close = this.Size_Button_Close == null ? null : this.Size_Button_Close.Clone();
				retval.PresentationConfig = this.PresentationConfig == null ? null : this.PresentationConfig.Clone();
				return retval;
			}

			/// <summary>
			/// The touch-interceptor and background position and size are read with GetObject.
			/// Every other object is read with GetObject_Optional, and the background's anchor
			/// falls back to UpperLeft.
			/// </summary>
			public override void Deserialize (JSONNode pNode)
			{
				this.Asset_Background = (string)pNode["Asset_Background"];
				this.Borders_Background = pNode.GetObject_Optional<ScreenNineGridBorders>( "Borders_Background" );
				this.IsSliced = pNode.GetBool_Optional( "IsSliced" );
				this.Anchor_SlicedBackground = pNode.GetEnum_Optional<tk2dBaseSprite.Anchor>( "Anchor_SlicedBackground", tk2dBaseSprite.Anchor.UpperLeft );
				this.Color_Background = pNode.GetColor_Optional( "Color_Background" );
				this.ColorKey_Background = pNode.GetString_Optional( "ColorKey_Background" );
				this.Pos_TouchInterceptor = pNode.GetObject<ScreenVector2>( "Pos_TouchInterceptor" );
				this.Size_TouchInterceptor = pNode.GetObject<ScreenVector2>( "Size_TouchInterceptor" );
				this.Pos_Background = pNode.GetObject<ScreenVector2>( "Pos_Background" );
				this.Size_Background = pNode.GetObject<ScreenVector2>( "Size_Background" );
				this.Pos_ScaleOrigin = pNode.GetObject_Optional<ScreenVector2>( "Pos_ScaleOrigin" );
				this.Pos_GridButton_First = pNode.GetObject_Optional<ScreenVector2>( "Pos_GridButton_First" );
				this.Size_GridButtons = pNode.GetObject_Optional<ScreenVector2>( "Size_GridButtons" );
				this.Spacing_GridButtons = pNode.GetObject_Optional<ScreenVector2>( "Spacing_GridButtons" );
				this.Pos_Button_Close = pNode.GetObject_Optional<ScreenVector2>( "Pos_Button_Close" );
				this.Size_Button_Close = pNode.GetObject_Optional<ScreenVector2>( "Size_Button_Close" );
				this.PresentationConfig = pNode.GetObject_Optional<JSON_PresentationConfig>( "PresentationConfig" );
			}
			
			/// <summary>
			/// Position of a grid button, found as the first button's position plus the spacing
			/// times the column and row. For example, a first button at (100,50) with spacing
			/// (30,-20) gives column 2, row 1 at (160,30). Columns and rows are floats, so
			/// fractional cells work too. Pos_GridButton_First and Spacing_GridButtons must be set,
			/// even though they are read as optional.
			/// </summary>
			public Vector2 GetGridButtonPosition( float fColumn, float fRow )
			{
				return this.Pos_GridButton_First.V2 + new Vector2( this.Spacing_GridButtons.V2.x * fColumn, this.Spacing_GridButtons.V2.y * fRow );
			}
			
		}
		
		/// <summary>
		/// Settings for a menu shown through a director script. Each dictionary maps a name to a
		/// screen-scaled asset, position, time, scale, speed or size, or to an animation name.
		/// </summary>
		public class JSON_Menu_ScriptedPresentationConfig : JSON_BaseSimple
		{
			public string HandleID;
			public string DirectorScript;
			public Dictionary<string,ScreenString> AssetIDs;
			public Dictionary<string,ScreenVector2> PositionIDs;
			public Dictionary<string,ScreenFloat> TimeIDs;
			public Dictionary<string,string> AnimationIDs;
			public Dictionary<string,ScreenFloat> AssetScaleIDs;
			public Dictionary<string,ScreenFloat> SpeedIDs;
			public Dictionary<string,ScreenVector2> AssetSizeIDs;
			
			public JSON_Menu_ScriptedPresentationConfig() : base() {}
			public JSON_Menu_ScriptedPresentationConfig( bool callBasePost ) : base( callBasePost ) {}
			
			/// <summary>
			/// HandleID and DirectorScript are read through Value without a presence check. Each
			/// dictionary is created only when its key is present, so an absent section leaves that
			/// field null rather than empty. A section that is present must be a JSON object,
			/// because of the JSONClass cast.
			/// </summary>
			public override void Deserialize (JSONNode pNode)
			{
				this.HandleID = pNode["HandleID"].Value;
				this.DirectorScript = pNode["DirectorScript"].Value;
				
				JSONNode pChild = pNode["AssetIDs"];
				if (pChild != null && pChild != "null")
				{
					this.AssetIDs = new Dictionary<string, ScreenString>();
					JSONClass pClass = ( JSONClass ) pChild;
					foreach ( KeyValuePair<string, JSONNode> pKV in pClass )
					{
						// The entry is added before it is filled, and Deserialize runs on the
						// instance stored in the dictionary.
						this.AssetIDs.Add( pKV.Key, new ScreenString(false) );
						this.AssetIDs[ pKV.Key ].Deserialize( pKV.Value );
					}
				}
				
				pChild = pNode["PositionIDs"];
				if (pChild != null && pChild != "null")
				{
					this.PositionIDs = new Dictionary<string, ScreenVector2>();
					JSONClass pClass = ( JSONClass ) pChild;
					foreach ( KeyValuePair<string, JSONNode> pKV in pClass )
					{
						this.PositionIDs.Add( pKV.Key, new ScreenVector2(false) );
						this.PositionIDs[ pKV.Key ].Deserialize( pKV.Value );
					}
				}
				
				pChild = pNode["TimeIDs"];
				if (pChild != null && pChild != "null")
				{
					this.TimeIDs = new Dictionary<string, ScreenFloat>();
					JSONClass pClass = ( JSONClass ) pChild;
					foreach ( KeyValuePair<string, JSONNode> pKV in pClass )
					{
						this.TimeIDs.Add( pKV.Key, new ScreenFloat(false) );
						this.TimeIDs[ pKV.Key ].Deserialize( pKV.Value );
					}
				}
				
				pChild = pNode["AnimationIDs"];
				if (pChild != null && pChild != "null")
				{
					this.AnimationIDs = new Dictionary<string, string>();
					JSONClass pClass = ( JSONClass ) pChild;
					foreach ( KeyValuePair<string, JSONNode> pKV in pClass )
					{
						// Animation names are kept as raw strings, with no screen scaling.
						this.AnimationIDs.Add( pKV.Key, pKV.Value.Value );
					}
				}

				pChild = pNode["AssetScaleIDs"];
				if (pChild != null && pChild != "null")
				{
					this.AssetScaleIDs = new Dictionary<string, ScreenFloat>();
					JSONClass pClass = ( JSONClass ) pChild;
					foreach ( KeyValuePair<string, JSONNode> pKV in pClass )
					{
						this.AssetScaleIDs.Add( pKV.Key, new ScreenFloat(false) );
						this.AssetScaleIDs[ pKV.Key ].Deserialize( pKV.Value );
					}
				}
				
				pChild = pNode["SpeedIDs"];
				if (pChild != null && pChild != "null")
				{
					this.SpeedIDs = new Dictionary<string, ScreenFloat>();
					JSONClass pClass = ( JSONClass ) pChild;
					foreach ( KeyValuePair<string, JSONNode> pKV in pClass )
					{
						this.SpeedIDs.Add( pKV.Key, new ScreenFloat(false) );
						this.SpeedIDs[ pKV.Key ].Deserialize( pKV.Value );
					}
				}
				
				// AssetSizeIDs is filled from the JSON key "SizeIDs", not from a key matching the
				// field name.
				pChild = pNode["SizeIDs"];
				if (pChild != null && pChild != "null")
				{
					this.AssetSizeIDs = new Dictionary<string, ScreenVector2>();
					JSONClass pClass = ( JSONClass ) pChild;
					foreach ( KeyValuePair<string, JSONNode> pKV in pClass )
					{
						this.AssetSizeIDs.Add( pKV.Key, new ScreenVector2(false) );
						this.AssetSizeIDs[ pKV.Key ].Deserialize( pKV.Value );
					}
				}
			}
		}
		
		/// <summary>
		/// Look and motion of a floating text: text settings, fixed or extra size, fade, scale and
		/// move timings from StartPos to FinalPos, an optional sliced background, a context label,
		/// and more sliced backgrounds.
		/// </summary>
		public class JSON_FloatingTextConfig : JSON_Base
		{
			public RALREVANText.JSON_TextConfig TextConfig = null;
			public ScreenVector2 FixedSize = null;
			public ScreenVector2 ExtraSize = null;
			public string RenderLayer;
			
			/// <summary>
			/// Fields given an initializer of 0 here start at 0, the same as the ones without one.
			/// </summary>
			public float Duration = 0f;
			public float FadeOutDelay;
			public float FadeOutTime;
			public float FadeInTime;
			public float ScaleTime = 0f;
			public float ScaleDelay = 0f;
			public float StartScale;
			public float EndScale;
			public float TranslateDelay;
			public float TranslateTime = 0f;
			public ScreenVector2 StartPos;
			public ScreenVector2 FinalPos;
			
			// Background
			public string Background = null;
			public ScreenNineGridBorders Borders_Background = null;
			public List<int> Color_Background = null;
			public ScreenVector2 Offset_Background = null;
			
			// Context text
			public string Context = null;
			public ScreenVector2 Pos_Context = null;
			public ScreenFloat Scale_Context = null;
			
			public List<JSON_SlicedSpriteConfig> AdditionalBackgrounds = null;
		}
		
		/// <summary>
		/// A rectangle with a border color and a fill color, placed by position, size and anchor.
		/// </summary>
		public class JSON_RectangleConfig : JSON_BaseSimple
		{
			public ScreenVector2 Pos;
			public tk2dBaseSprite.Anchor Anchor = tk2dBaseSprite.Anchor.UpperLeft;
			public ScreenVector2 Size;
			public List<int> Color_Border = null;
			public List<int> Color_Fill = null;
			
			public JSON_RectangleConfig() : base() {}
			public JSON_RectangleConfig( bool callBasePost ) : base( callBasePost ) {}

			/// <summary>
			/// Pos and Size are always built. Each color is copied element by element into a list
			/// sized to the array, and it stays null when its key is skipped. The Anchor stays
			/// UpperLeft unless a name is given, and an unknown name makes Enum.Parse throw.
			/// </summary>
			public override void Deserialize (JSONNode pNode)
			{
				this.Pos = new ScreenVector2(false); this.Pos.Deserialize(pNode["Pos"]);
				this.Size = new ScreenVector2(false); this.Size.Deserialize( pNode["Size"]);
				
				JSONNode pChild = pNode["Color_Border"];
				if (pChild != null && pChild != "null")
				{
					JSONArray pArray = pChild.AsArray;
					this.Color_Border = new List<int>(pArray.Count);
					foreach (JSONNode pElement in pArray)
						this.Color_Border.Add(pElement.AsInt);
				}
				
				pChild = pNode["Color_Fill"];
				if (pChild != null && pChild != "null")
				{
					JSONArray pArray = pChild.AsArray;
					this.Color_Fill = new List<int>(pArray.Count);
					foreach (JSONNode pElement in pArray)
						this.Color_Fill.Add(pElement.AsInt);
				}
				
				pChild = pNode["Anchor"];
				if (pChild != null && pChild != "null")
					this.Anchor = (tk2dBaseSprite.Anchor)System.Enum.Parse(typeof(tk2dBaseSprite.Anchor),pChild.Value);
			}
		}
		
		/// <summary>
		/// Layout for a button: a sprite for each state, optional nine-grid borders, an optional
		/// decal with its own offset, size, scale, rotation and color key, per-state tints, and
		/// animation options.
		/// </summary>
		public class JSON_ButtonConfig : JSON_BaseSimple
		{
			public ScreenVector2 Pos;
			
			public tk2dBaseSprite.Anchor AnchorInBackground;

			public string Asset_Normal;
			public string Asset_Pressed;
			public string Asset_Disabled;
			
			public ScreenNineGridBorders Borders;
			public ScreenVector2 Size;
			
			public string Asset_Decal = null;
			
			/// <summary>
			/// Defaults to 1 and 0 rotation. Deserialize replaces these only when a decal asset is
			/// given.
			/// </summary>
			public float Asset_Decal_Scale = 1.0f;
			public float Asset_Decal_Rotation = 0.0f;
			public ScreenVector2 Offset_Decal;
			public ScreenVector2 Size_Decal;
			/// <summary>
			/// Per-state tints are int arrays here, while the other configs in this class store
			/// colors as List&lt;int&gt;.
			/// </summary>
			public int[] Color_Normal = null;
			public int[] Color_Pressed = null;
			public string ColorKey_Normal = null;
			public string ColorKey_Pressed = null;
			
			public string AnimationContext = null;
			
			public bool InjectCenteredTransformForDecalAnimation;

			public bool UseUnscaledDeltaTimeForButtonAnimation;
			
			public bool IsSliced = false;
			
			
			public string ColorKey_Decal = null;
			public bool ScaleDecalIndependently = false;
			
			public JSON_ButtonConfig() : base() {}
			public JSON_ButtonConfig( bool callBasePost ) : base( callBasePost ) {}
				
			/// <summary>
			/// Almost every key is read through an _Optional helper. The anchor is parsed only when
			/// present, and otherwise keeps the enum's default value.
			/// </summary>
			public override void Deserialize (JSONNode pNode)
			{
				this.Pos = pNode.GetObject_Optional<ScreenVector2>( "Pos" );
				JSONNode pNodeAnchorInBackground = pNode["AnchorInBackground"];
				if (pNodeAnchorInBackground != null && pNodeAnchorInBackground != "null")
					this.AnchorInBackground = (tk2dBaseSprite.Anchor) System.Enum.Parse(typeof(tk2dBaseSprite.Anchor), pNodeAnchorInBackground.Value);
				this.Asset_Normal = pNode.GetString_Optional( "Asset_Normal" );
				this.Asset_Pressed = pNode.GetString_Optional( "Asset_Pressed" );
				this.Asset_Disabled = pNode.GetString_Optional( "Asset_Disabled" );
				
				this.Borders = pNode.GetObject_Optional<ScreenNineGridBorders>( "Borders" );
				this.Size = pNode.GetObject_Optional<ScreenVector2>( "Size" );
				
				this.Asset_Decal = pNode.GetString_Optional( "Asset_Decal" );
				// Decal scale and rotation are read only when a decal asset is named. Without a
				// decal, these keys are ignored and the initial values remain.
				if (this.Asset_Decal != null)
				{
					this.Asset_Decal_Scale = pNode.GetFloat_Optional( "Asset_Decal_Scale", 1.0f );
					this.Asset_Decal_Rotation = pNode.GetFloat_Optional( "Asset_Decal_Rotation", 0.0f );
				}
					
				this.Offset_Decal = pNode.GetObject_Optional<ScreenVector2>( "Offset_Decal" );
				this.Size_Decal = pNode.GetObject_Optional<ScreenVector2>( "Size_Decal" );
				
				this.Color_Normal = pNode.GetIntArray_Optional( "Color_Normal" );
				this.Color_Pressed = pNode.GetIntArray_Optional( "Color_Pressed" );
				this.ColorKey_Normal = pNode.GetString_Optional( "ColorKey_Normal" );
				this.ColorKey_Pressed = pNode.GetString_Optional( "ColorKey_Pressed" );
				
				this.AnimationContext = pNode.GetString_Optional( "AnimationContext" );
				
				this.InjectCenteredTransformForDecalAnimation = pNode.GetBool_Optional( "InjectCenteredTransformForDecalAnimation" );
				
				this.UseUnscaledDeltaTimeForButtonAnimation = pNode.GetBool_Optional( "UseUnscaledDeltaTimeForButtonAnimation" );
				
				this.IsSliced = pNode.GetBool_Optional( "IsSliced" );
				
				this.ColorKey_Decal = pNode.GetString_Optional( "ColorKey_Decal" );
				
				this.ScaleDecalIndependently = pNode.GetBool_Optional( "ScaleDecalIndependently" );
			}
		}
		
		
		
		/// <summary>
		/// A nine-sliced sprite with its asset name, borders, anchor, position, size and either a
		/// color list or a color key.
		/// </summary>
		public class JSON_SlicedSpriteConfig : JSON_BaseSimple
		{
			public string Asset;
			public ScreenNineGridBorders Borders;
			public tk2dBaseSprite.Anchor Anchor;
			public ScreenVector2 Pos;
			public ScreenVector2 Size;
			public List<int> Color = null;
			public string ColorKey = null;
			
			public JSON_SlicedSpriteConfig() : base() {}
			public JSON_SlicedSpriteConfig( bool callBasePost ) : base( callBasePost ) {}
			
			public override void Deserialize( JSONNode pNode )
			{
				// Read through Value with no presence check, unlike the optional fields that
				// follow.
				this.Asset = pNode["Asset"].Value;
				this.Borders = pNode.GetObject_Optional<ScreenNineGridBorders>( "Borders" );
				
				JSONNode pChild = pNode["Anchor"];
				// When the key is absent, Anchor keeps the enum's default value, not UpperLeft as
				// in JSON_RectangleConfig.
				if (pChild != null && pChild != "null")
					this.Anchor = (tk2dBaseSprite.Anchor) System.Enum.Parse(typeof(tk2dBaseSprite.Anchor), pChild.Value);
				this.Pos = pNode.GetObject_Optional<ScreenVector2>( "Pos" );
				this.Size = pNode.GetObject_Optional<ScreenVector2>( "Size" );
				// Uses GetIntList_Optional, while JSON_SpriteConfig reads its Color with
				// GetColor_Optional.
				this.Color = pNode.GetIntList_Optional( "Color" );
				this.ColorKey = pNode.GetString_Optional( "ColorKey" );
			}
		}
		
		
		
		
		
		
		/// <summary>
		/// A plain sprite with its asset name, optional position and size, and a color list or
		/// color key.
		/// </summary>
		public class JSON_SpriteConfig : JSON_BaseSimple
		{
			public string Asset;
			public ScreenVector2 Pos;
			public ScreenVector2 Size;
			public List<int> Color = null;
			public string ColorKey = null;
			
			public JSON_SpriteConfig() : base() {}
			public JSON_SpriteConfig( bool callBasePost ) : base( callBasePost ) {}
			
			/// <summary>
			/// Copies the position and size through Clone and the color list into a new list.
			/// Strings are shared. Null members stay null.
			/// </summary>
			public JSON_SpriteConfig Clone()
			{
				JSON_SpriteConfig retval = new JSON_SpriteConfig();
				retval.Asset = this.Asset;
				retval.Pos = this.Pos == null ? null : this.Pos.Clone();
				retval.Size = this.Size == null ? null : this.Size.Clone();
				retval.Color = this.Color == null ? null : new List<int>(this.Color);
				retval.ColorKey = this.ColorKey;
				return retval;
			}

			public override void Deserialize( JSONNode pNode )
			{
				// Asset is read with GetString, while the other fields use _Optional readers.
				this.Asset = pNode.GetString( "Asset" );
				this.Pos = pNode.GetObject_Optional<ScreenVector2>( "Pos" );
				this.Size = pNode.GetObject_Optional<ScreenVector2>( "Size" );
				this.Color = pNode.GetColor_Optional( "Color" );
				this.ColorKey = pNode.GetString_Optional( "ColorKey" );
			}
		}
		
		/// <summary>
		/// Settings for two view effects: a bounce that moves by Offset_Bounce over Time_Bounce,
		/// and a pulse that scales to Scale_Pulse over Time_Pulse.
		/// </summary>
		public class JSON_ViewAnimationConfig : JSON_BaseSimple
		{
			// Bounce up
			public float Time_Bounce;
			public ScreenVector2 Offset_Bounce;
			
			// Pulse
			public float Time_Pulse;
			public float Scale_Pulse;
			
			public JSON_ViewAnimationConfig() : base() {}
			public JSON_ViewAnimationConfig( bool callBasePost ) : base( callBasePost ) {}
			
			/// <summary>
			/// Each key is read only if present. Absent floats stay 0, and an absent Offset_Bounce
			/// stays null.
			/// </summary>
			public override void Deserialize (JSONNode pNode)
			{
				JSONNode pChild = pNode["Offset_Bounce"];
				if (pChild != null && pChild != "null")
				{
					this.Offset_Bounce = new ScreenVector2( false );
					this.Offset_Bounce.Deserialize( pChild );
				}
				
				pChild = pNode["Time_Bounce"];
				if (pChild != null && pChild != "null")
					this.Time_Bounce = pChild.AsFloat;
				
				pChild = pNode["Scale_Pulse"];
				if (pChild != null && pChild != "null")
					this.Scale_Pulse = pChild.AsFloat;
				
				pChild = pNode["Time_Pulse"];
				if (pChild != null && pChild != "null")
					this.Time_Pulse = pChild.AsFloat;
			}
		}
		
		/// <summary>
		/// One entry of a named asset list. It carries fields for a framed animation, a sprite name
		/// and a Spine animation, plus sizing hints.
		/// </summary>
		public class JSON_AnimationOrSprite : JSON_Base
		{
			public JSON_FramedAnimation Animation;
			public string Sprite;
			public JSON_SpineAnimation SpineAnimation;
			public ScreenVector2 SizeForScale;
			public ScreenVector2 Scale;
		}
		
		
		/// <summary>
		/// Layout of the console window in three states: Off, Small and Large. Each state has its
		/// own background position and size, the up and down buttons have on and off positions, and
		/// the number of visible lines differs between Small and Large.
		/// </summary>
		public class JSON_ConsoleWindow : JSON_Base
		{
			public string WhiteSquare_UpperLeft;
			
			public List<int> Color_Background;
			public List<int> Color_Button_Normal;
			public List<int> Color_Button_Pressed;
			public List<int> Color_ButtonText_Normal;
			public List<int> Color_ButtonText_Pressed;
			public List<int> Color_WindowText1;
			public List<int> Color_WindowText2;
			
			public ScreenNineGridBorders Borders_Button;
			
			public RALREVANText.JSON_TextConfig TextConfig_Buttons;
			public RALREVANText.JSON_TextConfig TextConfig_Content;
			
			public int NumLinesShown_Small;
			public int NumLinesShown_Large;
			
			/// <summary>
			/// Time used when moving between the window states.
			/// </summary>
			public float Time_Transition;
			
			public ScreenVector2 Pos_Background_Off;
			public ScreenVector2 Pos_Background_Small;
			public ScreenVector2 Pos_Background_Large;
			
			public ScreenVector2 Size_Background_Off;
			public ScreenVector2 Size_Background_Small;
			public ScreenVector2 Size_Background_Large;
			
			public ScreenVector2 Pos_UpButton_On;
			public ScreenVector2 Pos_UpButton_Off;
			public ScreenVector2 Pos_DownButton_On;
			public ScreenVector2 Pos_DownButton_Off;
			public ScreenVector2 Pos_ToggleButton;
			
			public ScreenVector2 Size_UpButton;
			public ScreenVector2 Size_DownButton;
			public ScreenVector2 Size_ToggleButton;
			
			public ScreenVector2 Pos_FirstEntry;
			/// <summary>
			/// Offset between lines, added after Pos_FirstEntry for each following line.
			/// </summary>
			public ScreenVector2 Spacing_BetweenLines;
		}
		
		/// <summary>
		/// Assets shared across widgets: button and menu-entry colors for each state, sliced button
		/// sprites, nine-grid borders, and white, black or transparent square sprites grouped by
		/// border style and anchor, including thin-border variants.
		/// </summary>
		public class AssetMap_Shared : JSON_Base
		{
			public List<int> Color_Button_Normal = null;
			public List<int> Color_Button_Pressed = null;
			public List<int> Color_Button_Highlighted = null;
			public List<int> Color_Button_Disabled = null;
			
			public List<int> Color_MenuEntry = null;
			public List<int> Color_MenuEntry_Pressed = null;
			public List<int> Color_MenuEntry_Moving = null;
			public List<int> Color_MenuEntry_Disabled = null;
			public List<int> Color_MenuEntry_BorderHighlight = null;
			public string SlicedButton_Normal;
			public string SlicedButton_Pressed;
			public string Background;
			public string Border;
			public ScreenNineGridBorders Borders_Buttons;
			public ScreenNineGridBorders Borders_Buttons_Thin;
			public string WhiteSquare_UpperLeft;
			public string WhiteSquare_UpperCenter;   
			public string WhiteSquare_UpperRight;
			public string WhiteSquare_MiddleLeft;
			public string WhiteSquare_MiddleCenter;
			public string WhiteSquare_MiddleRight;
			public string WhiteSquare_LowerLeft;
			public string WhiteSquare_LowerCenter;
			public string WhiteSquare_LowerRight;
			public string WhiteSquare_BlackBorder_UpperLeft;
			public string WhiteSquare_BlackBorder_MiddleCenter;
			public string WhiteSquare_BlackBorder_LowerCenter;
			public string WhiteSquare_TransparentBorder_UpperLeft;
			public string TransparentSquare_WhiteBorder_UpperLeft;
			public string BlackSquare_WhiteBorder_UpperLeft;
			public string BlackSquare_WhiteBorder_MiddleCenter;
			
			public string WhiteSquare_BlackBorder_UpperLeft_Thin;
			public string WhiteSquare_BlackBorder_MiddleCenter_Thin;
			public string WhiteSquare_BlackBorder_LowerCenter_Thin;
			public string WhiteSquare_TransparentBorder_UpperLeft_Thin;
			public string TransparentSquare_WhiteBorder_UpperLeft_Thin;
			public string BlackSquare_WhiteBorder_UpperLeft_Thin;
			public string BlackSquare_WhiteBorder_MiddleCenter_Thin;
		}
		
		/// <summary>
		/// A rays sprite with position, size, screen-scaled scale, color and rotation in degrees.
		/// </summary>
		public class JSON_ComplexRays : JSON_Base
		{
			public string Asset;
			public ScreenVector2 Pos;
			public ScreenVector2 Size;
			public ScreenFloat Scale;
			public List<int> Color;
			public float Rotation_Degrees;
		}
	}
}
