/*
 * Holds the game's tuning settings as a tree of data classes, with one public field or nested
 * object per setting group, so the rest of the game reads values straight off this object. One
 * nested class, JSON_PossibleReward, reads its own JSON node by hand through SimpleJSON. Two
 * others override PostReadOrganize to build derived values from what was read: JSON_Cycle turns
 * its time strings into cached seconds, and JSON_Cinematic copies each image's scale into the zoom
 * settings of the presentations that use it. Those derived values stay at their defaults until
 * PostReadOrganize has run on filled fields.
 */
using UnityEngine;
using System.Collections.Generic;

using RALREVAN;
using RALREVAN.WB2D;
using RALREVAN.TK2D;
using static RALREVAN.TK2D.RALREVANText;

using RALREVAN.Util;

namespace Game
{
	// *************************************************************************
	public class JSON_Tuning_Game : JSON_Base
	{
		// *******************************
		public class JSON_PossibleReward : JSON_BaseSimple
		{
			/// <summary>
			/// Filled only by Deserialize below, which replaces any earlier list with a new one
			/// built from the node's "PossibleResources" array.
			/// </summary>
			public List<string> PossibleResources = null;
			/// <summary>
			/// MinAmount and MaxAmount are stored as read from the JSON; nothing in this class
			/// orders, clamps or checks them against each other.
			/// </summary>
			public int MinAmount = 0;
			public int MaxAmount = 0;

			/// <summary>
			/// The parameterless constructor does nothing of its own, so the fields keep their
			/// declared defaults until Deserialize runs.
			/// </summary>
			public JSON_PossibleReward()
			{
			}

			/// <summary>
			/// Passes callBasePost to the JSON_BaseSimple constructor unchanged and adds no logic
			/// of its own.
			/// </summary>
			public JSON_PossibleReward( bool callBasePost ) : base( callBasePost )
			{
			}

			/// <summary>
			/// Reads the three keys by hand instead of leaving it to the base class. Example:
			/// {"PossibleResources":["a","b"],"MinAmount":1,"MaxAmount":3} gives PossibleResources
			/// ["a","b"], MinAmount 1 and MaxAmount 3.
			/// </summary>
			public override void Deserialize( SimpleJSON.JSONNode pNode )
			{
				// The cast requires "PossibleResources" to be a SimpleJSON array node.
				SimpleJSON.JSONArray arrJSON_PossibleResources = (SimpleJSON.JSONArray)pNode[ "PossibleResources" ];
				// The list's capacity is set to the array's size, so adding the elements never
				// makes it grow. Each element adds its string Value in array order, and duplicates
				// are kept.
				PossibleResources = new List<string>( arrJSON_PossibleResources.Count );
				for ( int i = 0; i < arrJSON_PossibleResources.Count; ++i )
					PossibleResources.Add( arrJSON_PossibleResources[ i ].Value );

				MinAmount = pNode[ "MinAmount" ].AsInt;
				MaxAmount = pNode[ "MaxAmount" ].AsInt;
			}
		}


		/// <summary>
		/// Groups of tutorial, presentation and spawning settings, each held in its own nested
		/// Tuning_ class declared further down.
		/// </summary>
		public Tuning_SpecialStructureCodes			SpecialStructureCodes;
		public Tuning_CardPackPresentation			CardPackPresentation;
		public Tuning_Tutorial						Tutorial;
		public Tuning_SkipButton					SkipButton;
		public Tuning_HotelProgressionAnimationsLengths	HotelProgressionAnimationsLengths;
		public Tuning_BuildingView					BuildingView;
		/// <summary>
		/// Plain level thresholds and text keys sit directly on the root object rather than in a
		/// nested group.
		/// </summary>
		public int LevelForHouseTierUpgrade;
		public int RequiredLevelForAchievements;
		public string TextKey_Achievements_NotUnlocked_Detail_Normal;
		public string TextKey_Achievements_NotUnlocked_Detail_WithIcon;
		public Tuning_InitialSpawning InitialSpawning;
		// *******************************

		public JSON_BubbleViewBehaviors				BubbleViewBehaviors;
		/// <summary>
		/// One JSON_Utilities entry per string key. Each entry in turn maps keys to emitter lists.
		/// </summary>
		public Dictionary<string, JSON_Utilities>	Utilities;
		public JSON_Gifting							Gifting;
		public JSON_FarmersMarketTruck				FarmersMarketTruck;
		public JSON_DecalSelection					DecalSelection;
		public JSON_FreeParkingCar					FreeParkingCar;
		public JSON_JailbirdJake					JailbirdJake;
		public JSON_RecyclingLotTruck				RecyclingLotTruck;
		public JSON_Menus							Menus;
		public JSON_Clearables						Clearables;
		public JSON_Hotels							Hotels;
		public JSON_Parties							Parties;
		public JSON_NPCWorld						NPCWorld;
		public JSON_Cinematic						Cinematic;
		public JSON_VisitingHUD_Limits				VisitingHUD_Limits;
		public JSON_DooberCreationPriority			DooberCreationPriority;
		public JSON_PlayerMarketData				PlayerMarketData;
		public JSON_HUDData							HUDData;
		public JSON_DiceRollConstraints				DiceRollConstraints;
		public JSON_ShipInteraction					ShipInteraction;
		public JSON_TrainInteraction				TrainInteraction;
		public JSON_InventoryPopupIndicatorData		InventoryPopupIndicatorData;
		public JSON_StorageUpgradeData				StorageUpgradeData;
		public JSON_CustomDooberPresentation_RentCollection CustomDooberPresentation_RentCollection;
		/// <summary>
		/// DelayedNotification, ImmediateNotification and BadgeNotification share one type, so each
		/// reads the same set of optional fields.
		/// </summary>
		public JSON_NotificationTuning				DelayedNotification;
		public JSON_NotificationTuning				ImmediateNotification;
		public JSON_NotificationTuning				BadgeNotification;
		public JSON_AppNotificationData				AppNotificationData;
		public JSON_Audio							Audio;
		public JSON_PerPlayerTuning					PerPlayerTuning;
		public JSON_Monorail						Monorail;
        public int MinLevel_BankBubbleDisplay;
		public JSON_AuctionHouse					AuctionHouse;
		public JSON_BuildingObjectFreeIndicator		BuildingObjectFreeIndicator;
		public JSON_EffectLimiter					EffectLimiter;
		public int LastLevelToNotifyOfCardRemoval;
		public int RequiredLevelToSellBuildings;
        /// <summary>
        /// Kept as raw ints. Nothing in this class converts them into a Unity color.
        /// </summary>
        public int[] CameraBackgroundColorForWater;
        /// <summary>
        /// Starts as null and only changes if something assigns it.
        /// </summary>
        public PennysParcelsManager.JSON_Config PennysParcels = null;
		public JSON_Interactive_Persons Interactive_Persons;
		/// <summary>
		/// Holds one entry per extra level at which the prompt appears. Each entry pairs a level
		/// with an analytic event name.
		/// </summary>
		public JSON_AdditionalPostLevelUpRatingPromptAppearances[] AdditionalPostLevelUpRatingPromptAppearances;
		public Dictionary<string, JSON_TutorialAnalyticEventsForAutomatedMessage> TutorialAnalyticEventsForAutomatedMessages;
		public Dictionary<string, JSON_StartingViewConfig> StartingViewConfigs;
		/// <summary>
		/// Kept as raw text. Unlike the JSON_Cycle times, nothing in this class converts it to
		/// seconds.
		/// </summary>
		public string StartingView_LandmarkFocus_Cooldown;
		// ********** Start
		public class Tuning_SpecialStructureCodes : JSON_Base
		{
			public string ContextMenu_AchievementsButton;
			public Tuning_SpecialStructureCodes_GoodInventory ResourceInventoryStructures;

			public class Tuning_SpecialStructureCodes_GoodInventory : JSON_Base
			{
				/// <summary>
				/// An int array of structure IDs. It keeps the JSON order and any duplicates.
				/// </summary>
				public int[] IDs;
			}
		}

		public class Tuning_CardPackPresentation : JSON_Base
		{
			/// <summary>
			/// Each motion here has a duration and a matching exponent. CardEndScale is the card's
			/// final scale value.
			/// </summary>
			public float CardPackScaleTime;
			public float CardPackScaleExponent;
			public float CardPackTextDelay;
			public float CardMovementTime;
			public float CardMovementExponent;
			public float CardEndScale;
		}
		// ********** End

		// ********** Start
		public class Tuning_Tutorial : JSON_Base
		{
			/// <summary>
			/// A zero default, so with no value given there is no focus delay. StarterPerson,
			/// NPCPerson and CardDrag default to null.
			/// </summary>
			public float				FocusDelay = 0.0f;
			public Tuning_Tutorial_StarterPerson		StarterPerson = null;
			public Tuning_Tutorial_NPCPerson			NPCPerson = null;
			public ScreenVector2		GridOffset_CenterOnBuilding;
			public ScreenVector2		GridOffset_ZoomOnBuilding;
			public float				Time_ZoomOnBuilding;
			public float				Delay_TutorialFinger_PlaceObject;
			public float				Time_TutorialFinger_PlaceObject;
			public Tuning_Tutorial_CardDrag		CardDrag = null;
			public ScreenFloat			ScreenRadius_TutorialFocus;
			
			/// <summary>
			/// Maps a string key to a sprite and an animation config. Both start as null until they
			/// are read.
			/// </summary>
			public Dictionary< string, Tuning_TutorialHelp_SpriteAnimation >		TutorialHelp_SpriteAnimations;
			
			/// <summary>
			/// Starts as null. Each item sets quantity, price, experience and resource ID for a
			/// forced NPC offer.
			/// </summary>
			public List< Tuning_Tutorial_NPCItems >		ForcedNPCItems = null;
		
			public class Tuning_Tutorial_StarterPerson : JSON_Base
			{
				public float				Scale;
			}

			public class Tuning_Tutorial_NPCPerson : JSON_Base
			{
				public float				Scale;
				/// <summary>
				/// Grid positions are plain int arrays. The named node strings are paired with them
				/// for the initial and the dismissed destinations.
				/// </summary>
				public int[]				InitialSpawnGrid;
				public int[]				InitialDestination;
				public string				InitialDestinationNode;
				public string				DestinationAnimation;

				public int[]				DismissedDestination;
				public string				DismissedDestinationNode;
			}
		
			public class Tuning_Tutorial_CardDrag : JSON_Base
			{
				/// <summary>
				/// Hand_MovementTime and Hand_MovementExponent pair up the same way as the
				/// card-pack motion values. GhostCard_Alpha is an alpha for the dragged card's
				/// ghost image.
				/// </summary>
				public float				Hand_MovementTime;
				public float				Hand_MovementExponent;
				public float				GhostCard_Alpha;
			}
			
			public class Tuning_TutorialHelp_SpriteAnimation : JSON_Base
			{
				public JSON_AssetMap_TK2D.JSON_SpriteConfig					SpriteConfig = null;
				public JSON_AssetMap_TK2D.JSON_ViewAnimationConfig				AnimationConfig = null;
			}

			public class Tuning_Tutorial_NPCItems : JSON_Base
			{
				/// <summary>
				/// Quantity and Price are unsigned, so they cannot hold negative values. Experience
				/// is a signed int.
				/// </summary>
				public uint				Quantity;
				public uint				Price;
				public int				Experience;
				public string			ResourceID;
			}
		}

		// ********** End
		// ********** Start
		public class Tuning_SkipButton : JSON_Base
		{
			/// <summary>
			/// Positions are given in pairs, one on screen and one off screen, for each of the two
			/// contexts. The slide durations set how long the button takes to move between them.
			/// </summary>
			public JSON_AssetMap_TK2D.JSON_ButtonConfig		ButtonConfig;
			public ScreenVector2			Pos_Button_Cinematic_OnScreen;
			public ScreenVector2			Pos_Button_Cinematic_OffScreen;
			public ScreenVector2			Pos_Button_TownTour_OnScreen;
			public ScreenVector2			Pos_Button_TownTour_OffScreen;
			public JSON_TextConfig			ButtonTextConfig;
			public JSON_AssetMap_TK2D.JSON_SpriteConfig		SpriteConfig_CloseIcon;
			public float					Button_SlideIn_Duration;
			public float					Button_SlideOut_Duration;
		}
		// ********** End
		// ********** Start
		public class Tuning_HotelProgressionAnimationsLengths
		{
			public float				CheckboxPopIn;
		}
		// ********** End
		// ********** Start
		public class Tuning_BuildingView
		{
			public float				PlacementCancel_MovementTime;
			public float				PlacementCancel_MovementExponent;
			/// <summary>
			/// Defaults to 0 when no value is given.
			/// </summary>
			public float				PlacementCancel_MinScale = 0.0f;
		}
		// ********** End
		// ********** Start
		public class Tuning_InitialSpawning : JSON_Base
		{
			/// <summary>
			/// Roads and buildings share the min/max-per-object shape. Residents add a Delay on top
			/// of it.
			/// </summary>
			public Tuning_InitialSpawning_MinMaxPerObject		PersonsOnRoads;
			public Tuning_InitialSpawning_MinMaxPerObject		PersonsOnBuildings;
			public Tuning_InitialSpawning_Residents				ResidentsInHomes;
			/// <summary>
			/// Maps a string key to an int count.
			/// </summary>
			public Dictionary< string, int >					Vehicles;

			public class Tuning_InitialSpawning_MinMaxPerObject : JSON_Base
			{
				/// <summary>
				/// Both limits default to zero, and nothing here checks that Min is not above Max.
				/// </summary>
				public int MinPerObject = 0;
				public int MaxPerObject = 0;
			}

			public class Tuning_InitialSpawning_Residents : JSON_Base
			{
				public int MinPerObject = 0;
				public int MaxPerObject = 0;
				public float Delay = 0.0f;
			}
		}
		// ********** End


		// ********** Start
		public class JSON_BubbleViewBehaviors : JSON_Base
		{
			/// <summary>
			/// Each entry is a bubble behaviour defined in JSON_Tuning_WB2D, one for each kind of
			/// on-screen marker listed.
			/// </summary>
			public JSON_Tuning_WB2D._BubbleViewBehavior				Ship_HelpFlag;
			public JSON_Tuning_WB2D._BubbleViewBehavior				Building_DownArrow;
			public JSON_Tuning_WB2D._BubbleViewBehavior				Building_SideArrow;
			public JSON_Tuning_WB2D._BubbleViewBehavior				Person_DownArrow;
			public JSON_Tuning_WB2D._BubbleViewBehavior				StarterPerson_Award;
			public JSON_Tuning_WB2D._BubbleViewBehavior				CoinHarvest_CollectionAnimation;
			public JSON_Tuning_WB2D._BubbleViewBehavior				PartyIcon;
			public JSON_Tuning_WB2D._BubbleViewBehavior				PartyFavor;
		}
		// ********** End
		
		// ********** Start
		public class JSON_Utilities : JSON_Base
		{
			/// <summary>
			/// Key is UtilityType to the string value. 
			/// </summary>
			public Dictionary< string, JSON_SimpleEmitterData[] >		EmittersToPlay = null;

			public class JSON_SimpleEmitterData : JSON_Base
			{
				/// <summary>
				/// Delay and TimeToPlay are floats. OffsetFromBuilding is an int list and is not
				/// checked for length here.
				/// </summary>
				public float											Delay;
				public float											TimeToPlay;
				public string											EmitterID;
				public List< int >										OffsetFromBuilding;
				/// <summary>
				/// Nullable, so null stands for "no phase given" and is kept apart from every real
				/// enum value.
				/// </summary>
				public UtilityStructure.CurrentState?					PhaseToEnd;
			}
		}
		// ********** End


		// ********** Start
		public class JSON_Gifting : JSON_Base
		{
			/// <summary>
			/// A single int limit.
			/// </summary>
			public int GiftingLimit;
		}
		// ********** End
		
		// ********** Start
		public class JSON_FarmersMarketTruck : JSON_Base
		{
			/// <summary>
			/// The leaving and returning trips use the same JSON_TruckData shape.
			/// ReturnTimeThreshold is a plain int.
			/// </summary>
			public JSON_TruckData					TruckData_Leaving;
			public JSON_TruckData					TruckData_Returning;
			public int								ReturnTimeThreshold;
			
			public class JSON_TruckData : JSON_Base
			{
				/// <summary>
				/// Grid positions are float arrays. DistanceToCheckForEnd and the two delays are
				/// read as plain floats.
				/// </summary>
				public float[]											GridPositionForClosestStartPoint;
				public float[]											GridPositionForEnd;
				public float											DistanceToCheckForEnd;
				public float											StartDelay;
				public float											EndDelay;
			}
		}
		// ********** End
		
		// ********** Start
		public class JSON_DecalSelection : JSON_Base
		{
			/// <summary>
			/// Three durations for the decal's move, bounce and icon fade.
			/// </summary>
			public float Time_DecalMoveToObject;
			public float Time_DecalInitialBounce;
			public float Time_DecalIconFade;
			
		}
		// ********** End
		
		// ********** Start
		public class JSON_FreeParkingCar : JSON_Base
		{
			public string					CarSpecID;
			/// <summary>
			/// The home and foreign worlds each have their own cycle, so their timings can differ.
			/// </summary>
			public JSON_Cycle				HomeWorldCycle;
			public JSON_Cycle				ForeignWorldCycle;
			
			public class JSON_Cycle : JSON_Base
			{
				/// <summary>
				/// Written as time text and parsed in D_H_M_S format by PostReadOrganize. The
				/// getters below do not return these strings.
				/// </summary>
				public string					Time_UntilCycleRestarts;
				public string					Time_UntilSecondUnlocked;
				public string					Time_UntilNextLocked;
				public string					Time_MinimumBetweenCars;
				
				/// <summary>
				/// Cached seconds for the four strings above. They stay at the int default of 0
				/// until PostReadOrganize runs.
				/// </summary>
				private int						m_iTime_UntilCycleRestart;
				private int						m_iTime_UntilSecondUnlocked;
				private int						m_iTime_UntilNextLocked;
				private int						m_iTime_MinimumBetweenCars;
				
				/// <summary>
				/// These getters only return the cached values. Calling them before
				/// PostReadOrganize gives 0.
				/// </summary>
				public int GetTimeUntilCycleRestarts()
				{
					return m_iTime_UntilCycleRestart;
				}
				public int GetTimeUntilSecondUnlocked()
				{
					return m_iTime_UntilSecondUnlocked;
				}
				public int GetTimeUntilNextLocked()
				{
					return m_iTime_UntilNextLocked;
				}
				public int GetTime_MinimumBetweenCars()
				{
					return m_iTime_MinimumBetweenCars;
				}
				
				/// <summary>
				/// Runs the base class's hook first, then converts each of the four strings to
				/// seconds with the shared D_H_M_S parser. Each result lands in its matching
				/// private field.
				/// </summary>
				public override void PostReadOrganize()
				{
					base.PostReadOrganize();
					m_iTime_UntilCycleRestart = RALREVAN.Util.Text.GetSecondsFromTimeText( Time_UntilCycleRestarts, RALREVAN.Util.Text.TimeFormat.D_H_M_S );
					m_iTime_UntilSecondUnlocked = RALREVAN.Util.Text.GetSecondsFromTimeText( Time_UntilSecondUnlocked, RALREVAN.Util.Text.TimeFormat.D_H_M_S );
					m_iTime_UntilNextLocked = RALREVAN.Util.Text.GetSecondsFromTimeText( Time_UntilNextLocked, RALREVAN.Util.Text.TimeFormat.D_H_M_S );
					m_iTime_MinimumBetweenCars = RALREVAN.Util.Text.GetSecondsFromTimeText( Time_MinimumBetweenCars, RALREVAN.Util.Text.TimeFormat.D_H_M_S );
				}
			}
		}
		// ********** End
		
		// ********** Start
		public class JSON_JailbirdJake : JSON_Base
		{
			/// <summary>
			/// Kept as raw time strings. This class has no PostReadOrganize, so they are not
			/// converted here.
			/// </summary>
			public string				Time_BetweenCollect_Home;
			public string				Time_BetweenCollect_Foreign;
			public string				Time_UntilDisappear;
			public string				Time_BetweenAppearances;
			
		}
		// ********** End
		
		// ********** Start
		public class JSON_RecyclingLotTruck : JSON_Base
		{
			public string					CarSpecID;
			/// <summary>
			/// One delay is time text while the other is already a float, so each needs its own
			/// handling when read.
			/// </summary>
			public string					TimeText_BeforeCompletionToReturn;
			public float					Time_WaitForSpawn;
			
		}
		// ********** End
		
		// ********** Start
		public class JSON_Menus : JSON_Base
		{
			/// <summary>
			/// A single bounce duration for the new-item icon.
			/// </summary>
			public float					NewIcon_BounceDuration;
		}
		// ********** End
		
		// ********** Start
		public class JSON_Clearables : JSON_Base
		{
			/// <summary>
			/// Maps a string key to a float offset.
			/// </summary>
			public Dictionary< string, float >				AnimationOffsets;
		}
		// ********** End
		
		// ********** Start
		public class JSON_Hotels : JSON_Base
		{
			/// <summary>
			/// A single int cap on guests.
			/// </summary>
			public int				MaxGuests;
		}
		// ********** End
		
		// ********** Start
		public class JSON_Parties : JSON_Base
		{
			/// <summary>
			/// Separate caps for joining, hosting and participants, plus the number of slots kept
			/// for friends.
			/// </summary>
			public int				MaxJoinable;
			public int				MaxHostable;
			public int				MaxParticipants;	//Max to join it - not including host
			public int				NumReservedFriendSlots;
			/// <summary>
			/// Duration and DelayBetweenHosting stay as strings, since this class's
			/// PostReadOrganize does not convert them.
			/// </summary>
			public string			Duration;
			public string			DelayBetweenHosting;
			public List< JSON_RewardTier >		RewardTiers;

			/// <summary>
			/// Only calls the base class's hook and adds nothing more.
			/// </summary>
			public override void PostReadOrganize()
			{
				base.PostReadOrganize();
			}

			/// <summary>
			/// Each tier pairs a participant threshold with a number of possible rewards.
			/// </summary>
			public class JSON_RewardTier : JSON_Base
			{
				public int			MinParticipants;
				public int			NumPossibleRewards;
			}
		}
		// ********** End
		
		// ********** Start
		public class JSON_NPCWorld : JSON_Base
		{
			public bool				AllowJailbirdJake;
		}
		// ********** End
		
		// ********** Start

		public class JSON_Cinematic : JSON_Base
		{
			/// <summary>
			/// Holds everything one cinematic needs: atlases to load, image layouts, per-scene
			/// presentation steps and skip-button timing.
			/// </summary>
			public ScreenVector2			Size_TouchInterceptor;
			public JSON_Atlas[]				AtlasesToLoad = null;
			public JSON_Cinematic_SceneImages[] SceneImages;
			public JSON_Cinematic_ScenePresentation[] ScenePresentations = null;
			public JSON_Cinematic_SkipSettings SkipSettings;

			/// <summary>
			/// Fills the scale dictionary on every ZoomConfig by finding, in SceneImages, each
			/// image whose ImageID matches the presentation's ImageID. For example, a presentation
			/// for "A" with a ZoomConfig, plus a blur image "A" with Scale s, ends with
			/// dictionary["A"] = s.
			/// </summary>
			public override void PostReadOrganize()
			{
				base.PostReadOrganize();
				// Scenes, image presentations and image lists that are null are skipped, so
				// leaving out any of these levels is allowed.
				if ( ScenePresentations != null )
				{
					foreach ( JSON_Cinematic_ScenePresentation iterScene in ScenePresentations )
					{
						if ( iterScene.ImagePresentations != null )
						{
							foreach ( JSON_Cinematic_ScenePresentation.JSON_Cinematic_ImagePresentation iterImagePresentation in iterScene.ImagePresentations )
							{
								// Only presentations that have a ZoomConfig need a scale, so the
								// others are not searched for.
								if ( iterImagePresentation.ZoomConfig != null )
								{
									string imageID = iterImagePresentation.ImageID;
									// Every image in every SceneImages entry is checked against
									// each zoomed presentation.
									foreach ( JSON_Cinematic_SceneImages iterSceneImages in SceneImages )
									{
										if ( iterSceneImages.Images_Blur != null )
										{
											foreach ( JSON_Cinematic_SceneImages.JSON_CinematicImages iterImage in iterSceneImages.Images_Blur )
											{
												if ( iterImage.ImageID == imageID )
													iterImagePresentation.ZoomConfig.m_dct_strImageID_to_svScale[ imageID ] = iterImage.Scale;
											}
										}
										if ( iterSceneImages.Images_NeverBlur != null )
										{
											foreach ( JSON_Cinematic_SceneImages.JSON_CinematicImages iterImage in iterSceneImages.Images_NeverBlur )
											{
												if ( iterImage.ImageID == imageID )
													iterImagePresentation.ZoomConfig.m_dct_strImageID_to_svScale[ imageID ] = iterImage.Scale;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			public class JSON_Atlas : JSON_Base
			{
				/// <summary>
				/// Each atlas names its bundle, data file and texture file as ScreenString values.
				/// </summary>
				public ScreenString AssetBundleName;
				public ScreenString DataFilePath;
				public ScreenString TextureFilePath;
			}
			// ******************************************************************
			public class JSON_ImagePresentation_PanConfig : JSON_Base
			{
				/// <summary>
				/// Pan goes from StartingOffset to EndOffset over Duration, starting after Delay.
				/// </summary>
				public float Delay;
				public float Duration;
				public ScreenVector2 StartingOffset;
				public ScreenVector2 EndOffset;
			}
			public class JSON_ImagePresentation_MoveConfig : JSON_Base
			{
				/// <summary>
				/// Translation and rotation each have their own duration and delay.
				/// </summary>
				public ScreenVector3 PositionOffset;
				public ScreenVector3 FinalPositionOffset;//Used for scalar animation. E.g. Hot tubs.
				public ScreenVector3 RotationOffset;
				public float TranslateDuration;
				public float RotationDuration;
				public float TranslateDelay;
				public float RotateDelay;
			}
			public class JSON_ImagePresentation_ZoomConfig : JSON_Base
			{
				public float ZoomOffset;
				/// <summary>
				/// Starts as an empty dictionary and is filled only by
				/// JSON_Cinematic.PostReadOrganize, which uses the presentation's own ImageID as
				/// the key. It stays empty if no image matches.
				/// </summary>
				public Dictionary< string, ScreenVector2 > m_dct_strImageID_to_svScale = new Dictionary<string, ScreenVector2>();
				public float Delay;
				public float Duration;
			}
			public class JSON_ImagePresentation_FadeConfig : JSON_Base
			{
				public float Delay;
				public float Duration;
				/// <summary>
				/// StartAlpha defaults to 1 and EndAlpha to the float default of 0. So a fade that
				/// sets only Delay and Duration goes from fully opaque to fully transparent.
				/// </summary>
				public float StartAlpha = 1.0f;
				public float EndAlpha;
			}
			// ******************************************************************
			public class JSON_Cinematic_ScenePresentationFadeInConfig : JSON_Base
			{
				public float FadeDuration;
				public enum FadeType
				{
					/// <summary>
					/// FadeIn is 0, the enum default, so FadeProperty is FadeIn unless another
					/// value is read.
					/// </summary>
					FadeIn = 0,
					FadeFromBlack,
				};
				public FadeType FadeProperty;
			}
			public class JSON_Cinematic_ScenePresentationFadeOutConfig : JSON_Base
			{
				public float FadeDuration;
				public enum FadeType
				{
					/// <summary>
					/// FadeOut is 0, the enum default, so FadeProperty is FadeOut unless another
					/// value is read.
					/// </summary>
					FadeOut = 0,
					FadeToBlack,
				};
				public FadeType FadeProperty;
			}
			public class JSON_Cinematic_TextPresentation : JSON_Base
			{
				/// <summary>
				/// The timing has four parts: Delay, then FadeInTime, Duration and FadeOutTime.
				/// TextKey and AnalyticEvent are kept as plain strings.
				/// </summary>
				public string TextContext;
				public float Delay;
				public float FadeInTime;
				public float Duration;
				public float FadeOutTime;
				public string TextKey;
				public string AnalyticEvent;
			}
			public class JSON_Cinematic_CameraBlur : JSON_Base
			{
				/// <summary>
				/// The blur moves from StartBlurSize to EndBlurSize over Duration, starting after
				/// Delay.
				/// </summary>
				public float Delay;
				public float Duration;
				public float StartBlurSize;
				public float EndBlurSize;
			}
			// ******************************************************************
			public class JSON_Cinematic_SceneImages : JSON_Base
			{
				/// <summary>
				/// Images are split into the two lists. PostReadOrganize searches both lists for
				/// scales.
				/// </summary>
				public JSON_CinematicImages[] Images_Blur;
				public JSON_CinematicImages[] Images_NeverBlur;
				public class JSON_CinematicImages : JSON_Base
				{
					public string Asset;
					public ScreenVector2 ScreenPosition;
					public ScreenVector3 WorldPosition;
					public ScreenVector3 WorldRotation;
					public ScreenVector2 Scale;
					public ScreenVector2 Size;
					public int[] Color;
					/// <summary>
					/// This ID is the key that PostReadOrganize matches against each presentation's
					/// ImageID.
					/// </summary>
					public string ImageID;
				}
			}
			public class JSON_Cinematic_ScenePresentation : JSON_Base
			{
				/// <summary>
				/// Both delays default to 0 when not given.
				/// </summary>
				public float ImageUpdateDelay = 0.0f;
				public float Duration = 0.0f;
				public JSON_Cinematic_ImagePresentation[] ImagePresentations;
				public JSON_Cinematic_TextPresentation[] TextPresentations;
				public JSON_Cinematic_CameraBlur CameraBlur;
				public JSON_Cinematic_ScenePresentationFadeInConfig FadeInProperty;
				public JSON_Cinematic_ScenePresentationFadeOutConfig FadeOutProperty;
				public string AnalyticEvent;
				public class JSON_Cinematic_ImagePresentation : JSON_Base
				{
					/// <summary>
					/// Each of the four configs can be null. Only a non-null ZoomConfig gets filled
					/// in during PostReadOrganize.
					/// </summary>
					public string ImageID;
					public JSON_ImagePresentation_PanConfig PanConfig;
					public JSON_ImagePresentation_MoveConfig MoveConfig;
					public JSON_ImagePresentation_ZoomConfig ZoomConfig;
					public JSON_ImagePresentation_FadeConfig FadeConfig;
				}
			}
			public class JSON_Cinematic_SkipSettings : JSON_Base
			{
				/// <summary>
				/// Scene indices are ints, with float delays counted from those scenes.
				/// </summary>
				public int Button_FadeIn_SceneIndex;
				public float Button_FadeIn_Delay;
				public int Button_FadeOut_SceneIndex;
				public float Button_FadeOut_Delay;
				public float Presentation_FadeOut_Duration;
			}
		}
		// ********** End
		
		// ********** Start
		public class JSON_VisitingHUD_Limits : JSON_Base
		{
			/// <summary>
			/// Three username length caps, one per size.
			/// </summary>
			public int				MaxUsernameLength_Large;
			public int				MaxUsernameLength_Medium;
			public int				MaxUsernameLength_Small;
		}
		// ********** End
		
		// ********** Start
		public class JSON_DooberCreationPriority : JSON_Base
		{
			/// <summary>
			/// Two int priorities, one for cards and one for collectibles.
			/// </summary>
			public int CardPriority;
			public int CollectiblePriority;
		}
		// ********** End
		
		// ********** Start
		public class JSON_PlayerMarketData : JSON_Base
		{
			public string				MarketID;
			
		}
		// ********** End

		// ********** Start
		public class JSON_HUDData : JSON_Base
		{
			/// <summary>
			/// The XP, SC and HC counters each use an animated view config from JSON_Tuning_WB2D.
			/// ResourceUpdate_MinRate is a float lower limit on the update rate.
			/// </summary>
			public JSON_Tuning_WB2D.JSON_AnimatedViewConfig			HUD_AnimatedXP;
			public JSON_Tuning_WB2D.JSON_AnimatedViewConfig			HUD_AnimatedSC;
			public JSON_Tuning_WB2D.JSON_AnimatedViewConfig			HUD_AnimatedHC;
			public float							TotalUpdateTime_SC;
			public float							TotalUpdateTime_HC;
			public float							ResourceUpdate_MinRate;
		}
		// ********** End
		
		// ********** Start
		public class JSON_DiceRollConstraints : JSON_Base
		{
			/// <summary>
			/// A level gate, with a text key for when the level is not reached.
			/// </summary>
			public int				MinimumLevelRequired;
			public string			TextKey_DiceRollNotMet;
		}
		// ********** End

		// ********** Start
		public class JSON_ShipInteraction : JSON_Base
		{
			/// <summary>
			/// Both values are ScreenVector2. The train uses the same pair.
			/// </summary>
			public ScreenVector2 TouchRadius;
			public ScreenVector2 Size;
		}
		// ********** End

		// ********** Start
		public class JSON_TrainInteraction : JSON_Base
		{
			public ScreenVector2 TouchRadius;
			public ScreenVector2 Size;
		}
		// ********** End

		// ********** Start
		public class JSON_InventoryPopupIndicatorData : JSON_Base
		{
			/// <summary>
			/// Starts as null. It maps a string key to an AudioClipContext.
			/// </summary>
			public Dictionary< string, AudioClipContext >		InventorySFX = null;
			public bool											NewCard_IsPriority;
		}
		// ********** End

		// ********** Start
		public class JSON_StorageUpgradeData : JSON_Base
		{
			/// <summary>
			/// Starts as null, with the same map shape as InventorySFX.
			/// </summary>
			public Dictionary< string, AudioClipContext >		UpgradeSFX = null;
		}
		// ********** End

		// ********** Start
		public class JSON_CustomDooberPresentation_RentCollection : JSON_Base
		{
			//Rent
			public int RentForMinCoins = 0;
			/// <summary>
			/// Three rent/coin pairs plus an exponent, all defaulting to zero when not given.
			/// </summary>
			public int MinCoins = 0;
			public int RentForMidCoins = 0;
			public int MidCoins = 0;
			public int RentForMaxCoins = 0;
			public int MaxCoins = 0;
			public float CoinRampExponent = 0.0f;
		}
		// ********** End
		
		// ********** Start
		public class JSON_NotificationTuning : JSON_Base
		{
			/// <summary>
			/// Optional fields below are nullable. A null value stands for "not given" and is kept
			/// apart from false or 0.
			/// </summary>
			public string				TextKey_AlertText;
			public string				SoundFileName;
			
			public bool?				PlaysSound;
			public int? 				DelayInSeconds;
			public int?					BadgeValue;
		}
		// ********** End
		
		// ********** Start
		public class JSON_AppNotificationData : JSON_Base
		{
			/// <summary>
			/// Each field holds one text key per kind of app notification.
			/// </summary>
			public string				TextKey_ShipReturned;
			public string				TextKey_ShipReady;
			public string				TextKey_SourceGoodReady;
			public string				TextKey_AdIsReady;
			public string				TextKey_PlaneLanding;
			public string				TextKey_PlaneDeparting;
			public string				TextKey_TrainArriving;
			public string				TextKey_PartyEnded;
			public string				TextKey_ThrowingParty;
			public string				TextKey_FavoritedWorld;
			public string				TextKey_ShipRestored;
		}
		// ********** End
		
		// ********** Start
		public class JSON_Audio : JSON_Base
		{
			/// <summary>
			/// Three fade durations as floats.
			/// </summary>
			public float				FadeOutTime_IntroMusic_Startup;
			public float				FadeInTime_WorldMusic_Startup;
			public float				FadeTime_PlayingAd;
		}
		// ********** End
		
		// ********** Start
		public class JSON_PerPlayerTuning : JSON_Base
		{
			/// <summary>
			/// Each array lists weight context names as plain strings.
			/// </summary>
			public string[]				DepotUpgradeItemWeightContexts;
			public string[]				WarehouseUpgradeItemWeightContexts;
			public string[]				LandExpansionItemWeightContexts;
		}
		// ********** End
		
		// ********** Start
		public class JSON_Monorail : JSON_Base
		{
			public string									VisualID;
			/// <summary>
			/// Times and speed default to zero when not given.
			/// </summary>
			public float									MinStoppedTime = 0.0f;
			public float									MinTravelTime = 0.0f;
			public float									TramSpeed = 0.0f;
			/// <summary>
			/// Maps a string key to the animation set for a monorail building. The type name is
			/// spelled as declared.
			/// </summary>
			public Dictionary< string, JSON_MonorailBulding >	MonorailBuildingAnimations;
			public string									StationWorldObjectID;

			public string									StationStartingEntrance;
		
			public class JSON_MonorailBulding : JSON_Base
			{
				/// <summary>
				/// Arrival, departure and travel-through each map a string key to an animation
				/// name.
				/// </summary>
				public Dictionary< string, string > ArrivingAnimationForEntrance;
				public Dictionary< string, string > DepartingAnimationForEntrance;
				public Dictionary< string, string > TravelThroughAnimationForEntrance;
				public string StoppedAnimation;
				public string IdleAnimation;
			}
		}
		// ********** End
		
		// ********** Start
		public class JSON_AuctionHouse : JSON_Base
		{
			/// <summary>
			/// Visual IDs and animation names for the flag and the banner.
			/// </summary>
			public string FlagVisualID;
			public string BannerVisualID;
			public string FlagAnimation_Collectible;
			public string FlagAnimation_Idle;
			public string BannerAnimation_Idle;
		}
		// ********** End

		// ********** Start
		public class JSON_BuildingObjectFreeIndicator : JSON_Base
		{
			/// <summary>
			/// Two float timings for the free indicator.
			/// </summary>
			public float AppearDelay;
			public float DirectionSwitchPeriod;
		}
		// ********** End

		// ********** Start
		public class JSON_EffectLimiter : JSON_Base
		{
			/// <summary>
			/// Maps a string key to an int count limit.
			/// </summary>
			public Dictionary< string, int > CountLimitForEffectTypes;
		}
		// ********** End

		// ********** Start
		public class JSON_Interactive_Persons : JSON_Base
		{
			// ********** Start
			public class JSON_Jogger
			{
				public int TimeToFeed = 0;
				public int MinResumeTime = 0;
				public int MinBirds = 0;
				public int MaxBirds = 0;
				public float Bird_MaxDistanceFromOrigin = 0.0f;
				public float MinSideSpawnOffset = 0.0f;
				public float MaxSideSpawnOffset = 0.0f;
				public float DistanceStartLanding = 0.0f;
				public float DistanceStartFeeding = 0.0f;
				/// <summary>
				/// Two float arrays, one for normal angles and one for flipped angles.
				/// </summary>
				public float[] BirdAnimationAngles;
				public float[] BirdAnimationFlippedAngles;
				public float BirdFlightSpeed = 0.0f;
				public float BirdLandSpeed = 0.0f;
				public float BirdTakeoffSpeed = 0.0f;
			}
			// ********** End
			public JSON_Jogger Jogger;
		}
		// ********** End

		// ********** Start
		public class JSON_AdditionalPostLevelUpRatingPromptAppearances : JSON_Base
		{
			/// <summary>
			/// Level defaults to 0 and TutorialAnalyticEvent to null.
			/// </summary>
			public int Level = 0;
			public string TutorialAnalyticEvent;
		}
		// ********** End

		// ********** Start
		public class JSON_TutorialAnalyticEventsForAutomatedMessage : JSON_Base
		{
			/// <summary>
			/// Two event names, one for opening a message and one for claiming it.
			/// </summary>
			public string EventOnOpen;
			public string EventOnClaim;
		}
		// ********** End

		// ********** Start
		public class JSON_StartingViewConfig : JSON_Base
		{
			/// <summary>
			/// ZoomLevel defaults to 0. GridLocation is a ScreenVector2.
			/// </summary>
			public float ZoomLevel = 0.0f;
			public ScreenVector2 GridLocation;
		}
		// ********** End
	}
}

// *************************************************************************
