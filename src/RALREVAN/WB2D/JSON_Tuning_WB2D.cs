using UnityEngine;
using System.Collections.Generic;
using RALREVAN.WB;

namespace RALREVAN.WB2D
{
	// --------------------------------------------------------------
	// JSON_Tuning_WB2D
	//
	// --------------------------------------------------------------
	public class JSON_Tuning_WB2D : RALREVAN.Util.JSON_Base
	{
		/// <summary>
		/// Tuning root for the 2D world view. Most fields map one-to-one onto JSON keys of the same
		/// name, so renaming a field changes which key it reads.
		/// </summary>
		public int MaxRecursionLevelForFixingWorldObjectDepth;
		public _Tools					Tools;
		public _BubbleViewBehaviors		BubbleViewBehaviors;
		public	Dictionary<string, JSON_WorldText>	WorldText;
		public	List<JSON_RoadDecal>	RoadDecals_PreRestore;
		public	List<JSON_RoadDecal>	RoadDecals_PostRestore;
		public	JSON_Crosswalks			Crosswalks;
		public	JSON_BuildingAnimationConfig	AnimatedBuilding_Tap;
		public	JSON_UpgradeBubbleAnimationConfig	UpgradeBubble_Animation;
		// BuildingPhaseTransitions[BuildingType][Context][FromPhase] = BuildingTransition
		// This lets you specify the visual sequence every time you transition phases for a given context, such as "FROM: Constructed --> TO: PreProduction" in Progression context
		public	Dictionary< string, Dictionary<string, Dictionary<string, JSON_BuildingTransition> > >	BuildingPhaseTransitions;
		/// <summary>
		/// Keys are product tags and values are context names used as the second key into
		/// BuildingPhaseTransitions, so the two must use the same spelling.
		/// </summary>
		public	Dictionary< string, string >	PhaseTransitionContextForBuildings;	// Which context each product tag uses. "Building_Persistent" (default) or "Progression"
		public	JSON_SpineMagnifications	SpineMagnifications;

		public	Dictionary<string, JSON_SpeechBubbleConfig>	SpeechBubbleConfigs;
		public	JSON_UpgradeBubbleConfig					UpgradeBubbleConfig;
		public	JSON_HelpNeededBubbleConfig					HelpNeededBubbleConfig;
		public	JSON_HelpReceivedBubbleConfig				HelpReceivedBubbleConfig;

		public	JSON_ExpansionLimit						ExpansionConfig;
		public	JSON_Context_Storage					ContextStorage;

		public	JSON_Audio								Audio;

		public	JSON_People								People;


		// --------------------------------------------------------------
		// Sub-classes
		// --------------------------------------------------------------
		public class _BubbleViewBehavior : RALREVAN.Util.JSON_Base
		{
			/// <summary>
			/// Motion settings for one kind of bubble view: scale-in, bob, the bloop arc on
			/// appearance, and the per-slot offset and scale.
			/// </summary>
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ComplexRays[]	Rays;
			public string											ScaleCurve;
			public float											ScaleDuration;
			public float											BouncePeriod;
			public float											BounceAmplitude;
			public float											BounceAngle;
			/// <summary>
			/// Read as a range to pick a starting phase from, so bubbles shown together need not
			/// bob in step.
			/// </summary>
			public float[]											StartingBouncePhaseRange;
			public float											BloopTime;
			public float											BloopParabolaX;
			public float											BloopParabolaY;
			/// <summary>
			/// Measured against BloopTime. A value below BloopTime overlaps the bounce with the
			/// bloop, and a value equal to or above it waits for the bloop to end.
			/// </summary>
			public float											BounceAllowedAfterBloopTime;	// This allows you to start the bounce WHILE the bloop is in action for a unified effect ...or wait until the bloop is completely finished.
			public float											Rotation;
			/// <summary>
			/// Indexed by slot. The getters below fall back to a neutral value for any slot that is
			/// out of range or has no entry.
			/// </summary>
			public _OffsetAndScale[] OffsetsAndScales;

			/// <summary>
			/// Multiplied by the bubble's scale, so a bubble at scale 2 answers touches twice as
			/// far out.
			/// </summary>
			public ScreenVector2									TouchExtents;	// Pixel distance from origin (considers scale as multipier) to make this bubbleView interactable.

			public class _OffsetAndScale : RALREVAN.Util.JSON_Base
			{
				public ScreenVector2	Offset;
				public ScreenFloat		Scale;
			}

			// --------------------------------------------------------------
			// Methods
			// --------------------------------------------------------------
			public Vector2 GetOffset(int iIndex)
			{
				// The Length check guards only the upper end. A negative index is not caught here
				// and would throw on the array access.
				if (OffsetsAndScales != null && OffsetsAndScales.Length > iIndex && OffsetsAndScales[iIndex].Offset != null)
				{
					// A slot with no Offset gives zero, so a partly filled entry still places its
					// bubble at the origin.
					return OffsetsAndScales[iIndex].Offset.V2;
				}

				return Vector2.zero;
			}

			public Vector2 GetScale(int iIndex)
			{
				if (OffsetsAndScales != null && OffsetsAndScales.Length > iIndex && OffsetsAndScales[iIndex].Scale != null)
				{
					// One ScreenFloat drives both axes, so slot scaling is always uniform. A
					// missing Scale gives Vector2.one rather than zero, which keeps the bubble
					// visible.
					return new Vector2(OffsetsAndScales[iIndex].Scale.Float, OffsetsAndScales[iIndex].Scale.Float);
				}
				
				return Vector2.one;
			}

			public int GetNumOffsets()
			{
				if (OffsetsAndScales != null)
				{
					// An empty array returns 0 here, unlike a null array.
					return OffsetsAndScales.Length;
				}

				// With no array configured, one default slot is still reported; the getters give
				// it a zero offset and unit scale.
				return 1;
			}
		}

		public class _Tools : RALREVAN.Util.JSON_Base
		{
			public _ObjectClicker	ObjectClicker;
			public JSON_PickUpTimer	PickUpTimer;
			public JSON_PersonInteraction	PersonInteraction;

            public class _ObjectClicker : RALREVAN.Util.JSON_Base
            {
                public JSON_TouchHold Default;
                public JSON_TouchHold WorldEditor;

                public class JSON_TouchHold : RALREVAN.Util.JSON_Base
                {
                    public float        Delay_BeforeMoveVisual;
                    public float        Duration_MoveVisual;
                    /// <summary>
                    /// Movement is checked per axis against this screen distance.
                    /// </summary>
                    public ScreenVector2    Distance_DragToCancel;  // if you lift-up before this JSON value is exceeded, the TouchHold event will cancel itself.
                }
            }

			public class JSON_PickUpTimer : RALREVAN.Util.JSON_Base
			{
				public string[]		Frames;
				public float		FPS;
				public ScreenVector2 PixelOffset;
			}

			public class JSON_PersonInteraction : RALREVAN.Util.JSON_Base
			{
				public ScreenVector2 PixelOffset;
			}
		}

		public class _BubbleViewBehaviors : RALREVAN.Util.JSON_Base
		{
			public float					Time_DragDelay;
			public _BubbleViewBehavior		ProductionGood;
			public _BubbleViewBehavior		PeriodicResourceCollection;
			public _BubbleViewBehavior		UpgradeReady;
			public _BubbleViewBehavior		InteractiveDecoration;
			public _BubbleViewBehavior		InteractiveDecorationRewardReady;
			public _BubbleViewBehavior		InteractiveDecorationDecal;
			public _BubbleViewBehavior		SpeechBubble;
			public _BubbleViewBehavior		BuildingHelpFlag;
			public _BubbleViewBehavior		GenericBouncing;
		}

		public class JSON_WorldText : RALREVAN.Util.JSON_Base
		{
			public RALREVAN.TK2D.RALREVANText.JSON_TextConfig	TextConfig;
			/// <summary>
			/// Default position only. The context config can update it.
			/// </summary>
			public float[]							WorldPosition;	// The default position for this, which can be updated with the ContextConfig
		}

		public class JSON_RoadDecal : RALREVAN.Util.JSON_Base
		{
			public int[]		RoadTileGridPosition;
			public string		DecalAsset;
			/// <summary>
			/// The _4x suffix marks an offset given at 4x resolution.
			/// </summary>
			public float[]		PixelOffset_4x;
			public bool			Ground;	// Whether this decal sits on the ground, or is "airborne"
			/// <summary>
			/// Read as a list of ints, one channel per element.
			/// </summary>
			public List<int>	Color;
		}

		public class JSON_Crosswalks : RALREVAN.Util.JSON_Base
		{
			public string	AssetPrefix;
			public float[]	NorthPixelOffset_4x;
			public float[]	EastPixelOffset_4x;
			public float[]	SouthPixelOffset_4x;
			public float[]	WestPixelOffset_4x;
			public float[]	CenteredPixelOffset_4x;
		}


		/// <summary>
		/// Unlike the reflection-read JSON_Base types, this one is read by hand in Deserialize
		/// below, so a new field must be added there too or it stays at its default.
		/// </summary>
		public class JSON_AnimatedViewConfig : RALREVAN.Util.JSON_BaseSimple
		{
			// There are a set of params for each axis (X/Y). Providing fields and Key values for both
			public float	Time_Scale_X;
			public float	Time_Scale_Y;
			public float	Time_Translate_X;
			public float	Time_Translate_Y;
			public string	Curve_Scale_X;
			public string	Curve_Scale_Y;
			public string	Curve_Translate_X;
			public string	Curve_Translate_Y;
			/// <summary>
			/// When true, scaling is applied relative to the view's previous scale rather than as
			/// absolute values.
			/// </summary>
			public bool		Relative_Scale;		// Whether we scale based on the previous scale of the View

			// --------------------------------------------------------------
			// Constructors
			// --------------------------------------------------------------
			public JSON_AnimatedViewConfig() : base() { }
			/// <summary>
			/// Forwards callBasePost to the simple base class, which decides whether its post-read
			/// step runs.
			/// </summary>
			public JSON_AnimatedViewConfig(bool callBasePost) : base(callBasePost) { }

			// --------------------------------------------------------------
			// Methods
			// --------------------------------------------------------------
			override public void Deserialize(SimpleJSON.JSONNode pNode)
			{
				// Each key is read by name, so a key missing from the JSON falls back to whatever
				// GetFloat, GetString or GetBool return for an absent key.
				Time_Scale_X		= pNode.GetFloat("Time_Scale_X");
				Time_Scale_Y		= pNode.GetFloat("Time_Scale_Y");
				Time_Translate_X	= pNode.GetFloat("Time_Translate_X");
				Time_Translate_Y	= pNode.GetFloat("Time_Translate_Y");
				Curve_Scale_X		= pNode.GetString("Curve_Scale_X");
				Curve_Scale_Y		= pNode.GetString("Curve_Scale_Y");
				Curve_Translate_X	= pNode.GetString("Curve_Translate_X");
				Curve_Translate_Y	= pNode.GetString("Curve_Translate_Y");

				Relative_Scale		= pNode.GetBool("Relative_Scale");
			}
		}

		public class JSON_BuildingAnimationConfig : RALREVAN.Util.JSON_Base
		{
			public JSON_AnimatedViewConfig	AnimationConfig;
			/// <summary>
			/// False limits the animation to the Spine; true also moves the ground.
			/// </summary>
			public bool						Animate_Ground;		// When false, we are animating the Spine only
		}

		public class JSON_UpgradeBubbleAnimationConfig : RALREVAN.Util.JSON_Base
		{
			public string	Curve_Show;
			public float	Time_Show;
			public string	Curve_Hide;
			public float	Time_Hide;
		}

		public class JSON_VisualToggle : RALREVAN.Util.JSON_Base
		{
			public string[]	VisualIDs;	// We can turn-off/on several visuals with one entry
			public float	Delay;		// Before toggling these visuals
		}

		public class JSON_BuildingTransition : RALREVAN.Util.JSON_Base
		{
			public float							Time_Transition_OldVisuals;
			public float							Delay_NewVisuals;
			public float							Time_Transition_NewVisuals;
			/// <summary>
			/// Counted from the end of the transition, so the ground appears only once the new
			/// visuals have settled.
			/// </summary>
			public float							Delay_ShowGround;	// The delay after the transition is complete before showing the Ground (so that people can visually know when the transition is complete)

			public JSON_BuildingAnimationConfig		Animation_OldVisuals;
			public JSON_BuildingAnimationConfig		Animation_NewVisuals;

			/// <summary>
			/// Visuals listed here are switched off while the old visuals animate, after the
			/// toggle's own Delay.
			/// </summary>
			public JSON_VisualToggle				Toggle_OldVisuals;	// Whether or not to toggle certain visuals "OFF" while animating
		}

		public class JSON_SpineMagnifications : RALREVAN.Util.JSON_Base
		{
			public ScreenVector2		Buildings;
			public ScreenVector2		People;
		}

		public class JSON_SpeechBubbleConfig : RALREVAN.Util.JSON_Base
		{
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig	SpriteConfig_Background;
			public	RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SpriteConfig SpriteConfig_ArrowPoint;
			public	RALREVAN.TK2D.RALREVANText.JSON_TextConfig	TextConfig;
			public	ScreenVector2	ExtraSize_Background;
			public	tk2dBaseSprite.Anchor	Anchor_Background_Flipped;
			public	float[]				GridOffset;
			public	float[]				GridOffset_Flipped;
			public	bool			Flip_ArrowPoint;
		}

		public class JSON_UpgradeBubbleConfig : RALREVAN.Util.JSON_Base
		{
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig	SpriteConfig_Background;

			public	ScreenVector2	TailOffset;
			public	RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SpriteConfig	SpriteConfig_BubbleTail;

			public	RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SpriteConfig	SpriteConfig_Timer;


			/// <summary>
			/// Jagged array; both indices must be in range when read.
			/// </summary>
			public JSON_SlotOffset[][]	ResourceSlotOffsets;

			public class JSON_SlotOffset : RALREVAN.Util.JSON_Base
			{
				public ScreenVector2	ResourceOffset;
				public ScreenVector2	ResourceSize;
				public ScreenVector2	CheckOffset;
			}
		}

		public class JSON_HelpNeededBubbleConfig : RALREVAN.Util.JSON_Base
		{
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig	SpriteConfig_Background;
			public	ScreenVector2	TailOffset;
			public	RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SpriteConfig	SpriteConfig_BubbleTail;

			public	RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SpriteConfig	SpriteConfig_HelpNeeded;		// 'Need Help' background image
		}

		public class JSON_HelpReceivedBubbleConfig : RALREVAN.Util.JSON_Base
		{
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SpriteConfig	SpriteConfig_Background;
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SpriteConfig	SpriteConfig_ProfileBorder;
			/// <summary>
			/// Used only until the friend's own picture replaces it.
			/// </summary>
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SpriteConfig	SpriteConfig_ProfilePic;			// Default profile pic, which is overridden by the friend's
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SpriteConfig	SpriteConfig_ThankYouNote;		// 'Thank you note' background image
		}

		public class JSON_ExpansionLimit : RALREVAN.Util.JSON_Base
		{
			public string	TextKey_LevelNotMetNormal;
			public string	TextKey_LevelNotMetWithIcon;
			public string	TextKey_LandNotConnected;

			/// <summary>
			/// A world level used to size the world the first time the unlock expansion context is
			/// met; the comment notes a 3x3 maximum.
			/// </summary>
			public int		UnlockedExpansion_MinimumLevel;	// How big will the world be when first encountering the unlock expansion context after an expand completes? (Since the MAX will be 3x3).
		}

		public class JSON_Context_Storage : RALREVAN.Util.JSON_Base
		{
			public	string			VFX_UpgradeContext;
			public	ScreenVector2	Offset_VFXUpgrade;
		}

		public class JSON_Audio : RALREVAN.Util.JSON_Base
		{
			public JSON_WorldAudio WorldAudio;

			public class JSON_WorldAudio : RALREVAN.Util.JSON_Base
			{
				public JSON_WorldAudioData DefaultWorldAudioData;
				/// <summary>
				/// Time over which world audio volume is updated.
				/// </summary>
				public float VolumeUpdateTime;
				public Dictionary< string, JSON_WorldAudioContext > WorldAudioContexts;

				public class JSON_WorldAudioData : RALREVAN.Util.JSON_Base
				{
					public float MinVolumeRatioForMinZoom;
					public ScreenFloat	GridRadiusAtMaxZoom;
					public ScreenFloat	GridRadiusAtMinZoom;
				};

				public class JSON_WorldAudioContext : RALREVAN.Util.JSON_Base
				{
					public List<ScreenVector2> StaticGridLocations;
					public JSON_WorldAudioData WorldAudioData;
					/// <summary>
					/// Flag read together with the static grid locations when this context is
					/// checked.
					/// </summary>
					public bool Inclusive;

					private List<Vector2i> lst_vStaticGridLocations;
					public List<Vector2i> GetStaticGridLocations()
					{
						// Null until PostReadOrganize has run.
						return lst_vStaticGridLocations;
					}

					public override void PostReadOrganize()
					{
						// Base post-read runs first so any base organizing is done before the list
						// is converted.
						base.PostReadOrganize();

						// Convert our Vector2 (ScreenPos) JSON values to Vector2i and store them in a new list
						lst_vStaticGridLocations = new List<Vector2i>();
						// StaticGridLocations must be present in the JSON; a null list throws here
						// rather than leaving an empty result.
						for(int i=0;i<StaticGridLocations.Count;i++)
						{
							// Each screen-space vector is converted to an integer grid cell, so
							// for example (3, 4) in screen units becomes cell (3, 4). The list
							// keeps the same order and count as the JSON.
							lst_vStaticGridLocations.Add( StaticGridLocations[i].V2.ToV2I() );
						}
					}
				};
			};
		};

		public class JSON_People : RALREVAN.Util.JSON_Base
		{
			public JSON_PersonScaling PersonScaling;

			public class JSON_PersonScaling : RALREVAN.Util.JSON_Base
			{
				/// <summary>
				/// Person scale for each named context.
				/// </summary>
				public Dictionary<string, ScreenFloat> Contexts;
				public ScreenFloat	Time_TransitionScale;	// Time transition between context scales
				public string		Curve_TransitionScale;	// Curve for transitioning between context scales
			}
		}
	}
}
