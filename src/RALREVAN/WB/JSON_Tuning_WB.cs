/*
 * Holds game tuning loaded from JSON as a tree of section objects, most of them nested classes
 * deriving Util.JSON_Base. After the fields are filled, several PostReadOrganize overrides turn
 * the loaded data into forms the rest of the code queries. They convert time text into seconds,
 * int arrays into colors, and string keys into enum or int keys, and they build inverted or sorted
 * lookup tables. Getters on those sections return the cached results, so they hold meaningful
 * values only after the matching PostReadOrganize has run. Three methods walk ordered thresholds
 * and keep the value of the last tier whose minimum is met: the two building-count bubble limits
 * and the user-level trash time.
 */
namespace RALREVAN.WB
{
    /// <summary>
    /// Root of the tuning tree. Besides holding every section, it builds one enum-keyed table from
    /// UserInfoData and answers two building-count tier queries from BuildingUpgradeBubbleLimit.
    /// </summary>
    public class JSON_Tuning_WB : Util.JSON_Base
    {
        public JSON_Tuning_WB.Tuning_DayNight DayColorCycle;
        public JSON_Tuning_WB.Tuning_ObjectPlacement ObjectPlacement;
        public JSON_Tuning_WB.Tuning_ObjectVisualStateChange ObjectVisualStateChange;
        public JSON_Tuning_WB.Tuning_WorldView WorldView;
        public JSON_Tuning_WB.Tuning_ResourceDoobers ResourceDoobers;
        public JSON_Tuning_WB.Tuning_BuildingHarvestIcons BuildingHarvestIcons;
        public JSON_Tuning_WB.Tuning_Intersections Intersections;
        public JSON_Tuning_WB.Tuning_CollisionDetection CollisionDetection;
        public bool GhostRoadsShowConnectionsToExistingRoads;
        public float DepthSeparationForDebugPedFlow;
        public JSON_Tuning_WB.Tuning_PersonInteraction PersonInteraction;
        public JSON_Tuning_WB.Tuning_AI AI;
        public JSON_Tuning_WB.Tuning_Cars Cars;
        public JSON_Tuning_WB.Tuning_Roads Roads;
        public JSON_Tuning_WB.Tuning_Store Store;
        public JSON_Tuning_WB.Tuning_ProductionPipeline ProductionPipeline;
        public System.Collections.Generic.Dictionary<string, JSON_Tuning_WB.Tuning_Storage> Storage;
        public System.Collections.Generic.Dictionary<string, int> InventoryToWorldObjectID;
        public System.Collections.Generic.Dictionary<string, JSON_Tuning_WB.Tuning_ForcedResourceOrder[]> ForcedResourceOrdersByResourceOrderBoardContext;
        public System.Collections.Generic.Dictionary<string, float[][]> ForcedBuildingOrderSubLevelProgressIncrease;
        public System.Collections.Generic.Dictionary<string, int> NumProductionStructureActionsFreeToHurry;
        public JSON_Tuning_WB.JSON_WorldEditor WorldEditor;
        public System.Collections.Generic.Dictionary<string, JSON_Tuning_WB.JSON_TimedCargoPorts> TimedCargoPorts;
        /// <summary>
        /// Both bubble-limit getters read these tiers in list order and assume MinimumBuildings
        /// rises from one entry to the next. A tier placed out of order ends the walk early and
        /// hides the tiers after it.
        /// </summary>
        public System.Collections.Generic.List<JSON_Tuning_WB.JSON_UpgradeLimit> BuildingUpgradeBubbleLimit;
        public JSON_Tuning_WB.JSON_BuildingUpgradeOrders BuildingUpgradeOrders;
        public JSON_Tuning_WB.JSON_ProductionGoodBubbles ProductionGoodBubbles;
        public JSON_Tuning_WB.JSON_VFXManagerData VFXManager_Data;
        public System.Collections.Generic.Dictionary<string, string[]> LandmarkDependentStructureRestorations;
        public JSON_Tuning_WB.JSON_SocialHelp SocialHelp;
        public JSON_Tuning_WB.JSON_PlayerMarket PlayerMarket;
        public JSON_Tuning_WB.JSON_SocialLimits SocialLimits;
        public JSON_Tuning_WB.JSON_Persons Persons;
        public JSON_Tuning_WB.JSON_LikeMenu_Durations LikeMenu_Durations;
        /// <summary>
        /// PostReadOrganize parses each key here as a UserInfoMenuType name, so every key must
        /// match a member of that enum. Enum.Parse without the ignore-case flag is case-sensitive.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, JSON_Tuning_WB.JSON_Menu_UserInfoData> UserInfoData;
        /// <summary>
        /// A derived table. PostReadOrganize replaces it with a new dictionary built from
        /// UserInfoData, so anything loaded into this field directly is discarded.
        /// </summary>
        public System.Collections.Generic.Dictionary<Menu_UserInfoBase.UserInfoMenuType, JSON_Tuning_WB.JSON_Menu_UserInfoData> Menu_UserInfoData;
        public JSON_Tuning_WB.JSON_BuildingUpgradeTracker BuildingUpgradeTrackerData;
        public JSON_Tuning_WB.JSON_NPCWorld NPCWorld;
        public JSON_Tuning_WB.JSON_Levels Levels;
        public float UserUpdateRequestDelay;
        public JSON_Tuning_WB.JSON_TownInfo TownInfoData;
        public JSON_Tuning_WB.JSON_Achievements AchievementLimits;
        public JSON_Tuning_WB.JSON_DooberCreationPriority DooberCreationPriority;
        public JSON_Tuning_WB.JSON_DirectorScript DirectorScript;
        public JSON_Tuning_WB.JSON_BuildingStorageData BuildingStorageData;
        public JSON_Tuning_WB.JSON_TapAgainToConfirm TapAgainToConfirm;
        public System.Collections.Generic.Dictionary<string, string> InventoryFullMessages;
        public System.Collections.Generic.Dictionary<string, string> InventoryUnavailableMessages;
        public System.Collections.Generic.Dictionary<string, string> InventoryStructureNames;
        public JSON_Tuning_WB.LocalizedText_CustomPlaceholderPhaseDescriptorConfig[] CustomPlaceholderPhaseDescriptors;
        public JSON_Tuning_WB.JSON_WorldRecoveryData WorldRecoveryData;
        public string WorldObjectNameTextKeyPrefix;
        public string PersonNameTextKeyPrefix;
        public string ProductionStructureNameTextKeyPrefix;
        public JSON_Tuning_WB.JSON_UserInfoCache UserInfoCache;
        public JSON_Tuning_WB.JSON_AppNotificationData AppNotificationData;
        public JSON_Tuning_WB.JSON_Clearables Clearables;
        public RALREVAN.TK2D.JSON_Tuning_TK2D.JSON_CustomDooberPresentation_Explode_Float_Seek CustomDooberPresentation_Explode_Float_Seek_Default;
        public JSON_Tuning_WB.JSON_Audio Audio;
        public JSON_Tuning_WB.JSON_ResourceLoading ResourceLoading;
        public JSON_Tuning_WB.JSON_NameChange NameChange;
        public JSON_Tuning_WB.JSON_CustomerService CustomerService;
        public JSON_Tuning_WB.JSON_SocialMessages SocialMessages;
        public HUDEventManager.JSON_Config HUDEventIcons;
        public override void PostReadOrganize()
        {
            // The base step runs first, so the inherited organize work is finished before this
            // type's derived table is built.
            base.PostReadOrganize();
            // A new dictionary is made on each call, so running PostReadOrganize again does not
            // collide with entries from an earlier run.
            this.Menu_UserInfoData = new System.Collections.Generic.Dictionary<Menu_UserInfoBase.UserInfoMenuType,JSON_Tuning_WB.JSON_Menu_UserInfoData>();
            System.Collections.Generic.Dictionary<string,JSON_Tuning_WB.JSON_Menu_UserInfoData>.Enumerator enumerator;
            System.Collections.Generic.KeyValuePair<string,JSON_Tuning_WB.JSON_Menu_UserInfoData> pair;
            // UserInfoData must be non-null, because calling GetEnumerator on a null reference
            // throws NullReferenceException.
            enumerator = this.UserInfoData.GetEnumerator();
            while (enumerator.MoveNext())
            {
                pair = enumerator.Current;
                // Enum.Parse throws ArgumentException for a key that names no member. It also
                // accepts numeric text, so "0" and the name of the member whose value is 0 both
                // parse to that same member.
                Menu_UserInfoBase.UserInfoMenuType menuType = ((Menu_UserInfoBase.UserInfoMenuType) (System.Enum.Parse(typeof(Menu_UserInfoBase.UserInfoMenuType), pair.Key)));
                // Add throws ArgumentException when two keys parse to the same member, for example
                // a member name and its numeric form.
                this.Menu_UserInfoData.Add(menuType, pair.Value);
            }
        }
        /// <summary>
        /// Returns the BuildingUpgradeBubbleLimit of the last tier whose MinimumBuildings is at
        /// most iNumBuildings. Take tiers written as (minimum, limit): (0,1), (5,2), (10,3). With 7
        /// buildings the walk keeps 1, then 2, then stops at the tier needing 10 and returns 2.
        /// With 12 buildings it passes all three tiers and returns 3.
        /// </summary>
        public int GetBuildingUpgradeBubbleLimit( int iNumBuildings)
        {
            // The result stays 0 when the list is empty or when the count is below the first
            // tier's minimum.
            int iReturn = 0;
            System.Collections.Generic.List<JSON_Tuning_WB.JSON_UpgradeLimit>.Enumerator enumerator;
            JSON_Tuning_WB.JSON_UpgradeLimit upgradeLimit;
            enumerator = this.BuildingUpgradeBubbleLimit.GetEnumerator();
            while (enumerator.MoveNext())
            {
                upgradeLimit = enumerator.Current;
                // The first tier whose minimum is above the count ends the walk, so no later tier
                // is examined.
                if (iNumBuildings < upgradeLimit.MinimumBuildings)
                {
                    return iReturn;
                }
                iReturn = upgradeLimit.BuildingUpgradeBubbleLimit;
            }
            return iReturn;
        }
        /// <summary>
        /// Runs the same tier walk over the same list as GetBuildingUpgradeBubbleLimit but keeps
        /// MaxManualUpgradeBubbles. Both limits therefore switch at the same building counts, and
        /// the result is 0 below the first tier.
        /// </summary>
        public int GetManualBuildingUpgradeBubbleLimit( int iNumBuildings)
        {
            int iReturn = 0;
            System.Collections.Generic.List<JSON_Tuning_WB.JSON_UpgradeLimit>.Enumerator enumerator;
            JSON_Tuning_WB.JSON_UpgradeLimit upgradeLimit;
            enumerator = this.BuildingUpgradeBubbleLimit.GetEnumerator();
            while (enumerator.MoveNext())
            {
                upgradeLimit = enumerator.Current;
                if (iNumBuildings < upgradeLimit.MinimumBuildings)
                {
                    return iReturn;
                }
                iReturn = upgradeLimit.MaxManualUpgradeBubbles;
            }
            return iReturn;
        }
        /// <summary>
        /// Day and night tuning. PostReadOrganize turns both time texts into seconds and then
        /// organizes every color profile in every list.
        /// </summary>
        public class Tuning_DayNight : Util.JSON_Base
        {
            /// <summary>
            /// Raw text, parsed with the D_H_M_S format. Read the resulting seconds through
            /// GetFullDayCycleLength.
            /// </summary>
            public string FullDayCycleLength;
            private int m_FullDayCycleLength;
            /// <summary>
            /// Raw text, parsed with the HH_MM_SS format. This is a different layout from
            /// FullDayCycleLength, so each field must be written in its own format.
            /// </summary>
            public string StartingTimeForNewPlayers;
            private int m_StartingTimeForNewPlayers;
            public System.Collections.Generic.Dictionary<string, JSON_Tuning_WB.Tuning_DayNight.Tuning_DayNight_ColorProfile[]> ColorProfiles;
            /// <summary>
            /// Returns the cached seconds, which stay 0 until PostReadOrganize has run.
            /// </summary>
            public int GetFullDayCycleLength()
            {
                return this.m_FullDayCycleLength;
            }
            public int GetStartingTimeForNewPlayers()
            {
                return this.m_StartingTimeForNewPlayers;
            }
            public override void PostReadOrganize()
            {
                base.PostReadOrganize();
                this.m_StartingTimeForNewPlayers = Util.Text.GetSecondsFromTimeText(this.StartingTimeForNewPlayers, Util.Text.TimeFormat.HH_MM_SS);
                this.m_FullDayCycleLength = Util.Text.GetSecondsFromTimeText(this.FullDayCycleLength, Util.Text.TimeFormat.D_H_M_S);
                System.Collections.Generic.Dictionary<string,JSON_Tuning_WB.Tuning_DayNight.Tuning_DayNight_ColorProfile[]>.Enumerator enumerator;
                System.Collections.Generic.KeyValuePair<string,JSON_Tuning_WB.Tuning_DayNight.Tuning_DayNight_ColorProfile[]> pair;
                // ColorProfiles and each array inside it must be non-null, because the loop reads
                // the Length of every array.
                enumerator = this.ColorProfiles.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    pair = enumerator.Current;
                    JSON_Tuning_WB.Tuning_DayNight.Tuning_DayNight_ColorProfile[] colorProfiles = pair.Value;
                    for (int i = 0; i < colorProfiles.Length; i++)
                    {
                        JSON_Tuning_WB.Tuning_DayNight.Tuning_DayNight_ColorProfile colorProfile = colorProfiles[i];
                        // Each profile is organized here, so its GetColor and GetStartTime return
                        // converted values. A profile not reached by this loop keeps a default
                        // Color and a start time of 0.
                        colorProfile.PostReadOrganize();
                    }
                }
            }
            /// <summary>
            /// One color entry tied to a start time. Both are loaded as raw data and converted
            /// once, in PostReadOrganize.
            /// </summary>
            public class Tuning_DayNight_ColorProfile : Util.JSON_Base
            {
                public string StartTime;
                public int[] Color;
                private UnityEngine.Color m_Color;
                private int m_StartTime;
                /// <summary>
                /// Returns default(UnityEngine.Color), with all four channels 0, until
                /// PostReadOrganize has run.
                /// </summary>
                public UnityEngine.Color GetColor()
                {
                    return this.m_Color;
                }
                public int GetStartTime()
                {
                    return this.m_StartTime;
                }
                public override void PostReadOrganize()
                {
                    base.PostReadOrganize();
                    // Extensions_Colors.ToColor does the conversion. The raw Color array is left
                    // as it was loaded.
                    this.m_Color = Extensions_Colors.ToColor(this.Color);
                    // StartTime is parsed with the same HH_MM_SS format as
                    // StartingTimeForNewPlayers, so the two results come from the same parser and
                    // format and can be compared as seconds.
                    this.m_StartTime = Util.Text.GetSecondsFromTimeText(this.StartTime, Util.Text.TimeFormat.HH_MM_SS);
                }
            }
        }
        /// <summary>
        /// Placement colors stay as raw int lists here. Nothing in this class converts them, unlike
        /// the day and night color profiles.
        /// </summary>
        public class Tuning_ObjectPlacement : Util.JSON_Base
        {
            public System.Collections.Generic.List<int> Color_CannotPlace;
            public System.Collections.Generic.List<int> Color_CanPlace;
            public System.Collections.Generic.List<int> Color_UniqueAvailable;
            public System.Collections.Generic.List<int> Color_Selected;
            public System.Collections.Generic.List<int> Color_HeadRoad;
            public float GlowCycleTime;
            public ScreenVector2 Radius_Grabber_AtWorldScaleOf1;
        }
        public class Tuning_ObjectVisualStateChange : Util.JSON_Base
        {
            public float Delay_Scale_NewVisual;
            public float Time_Scale_NewVisual;
        }
        /// <summary>
        /// World view tuning is plain data with no organize step of its own. Its nested elastic,
        /// reset and seek sections likewise only carry values.
        /// </summary>
        public class Tuning_WorldView : Util.JSON_Base
        {
            public ScreenFloat MinWorldScale;
            public ScreenFloat MaxWorldScale;
            public ScreenFloat DefaultWorldScale;
            public string[] WorldScaleAnalyticsKeys;
            public JSON_Tuning_WB.Tuning_WorldView.JSON_WorldView_ElasticScale ElasticScale;
            public JSON_Tuning_WB.Tuning_WorldView.JSON_WorldView_ScaleReset ScaleReset;
            public RALREVAN.TK2D.SwipeThrowHandler.JSON_SwipeThrowHandlerConfig SwipeThrowHandlerConfig;
            public ScreenVector2 PanDistanceToDisableClick;
            public float PanHoldTimeToDisableClick;
            public float MinXViewable_South;
            public float MinXViewable_North;
            public float MaxXViewable_South;
            public float MaxXViewable_North;
            public float MinYViewable_West;
            public float MinYViewable_East;
            public float MaxYViewable_West;
            public float MaxYViewable_East;
            public ScreenVector2 AutoscrollStartBorder;
            public ScreenVector2 AutoscrollBackBorder;
            public ScreenVector2 AutoscrollSpeedMin;
            public ScreenVector2 AutoscrollSpeedMax;
            /// <summary>
            /// Each named entry carries its own exponent, time and sinusoid shape, so seek behavior
            /// can differ by context.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, JSON_Tuning_WB.Tuning_WorldView.Tuning_WorldView_Seeking> SeekContexts;
            public float HardFollowPersonTime;
            public float SoftFollowPersonTime;
            public class JSON_WorldView_ElasticScale : Util.JSON_Base
            {
                public ScreenFloat ElasticMin;
                public ScreenFloat ElasticMax;
                public ScreenFloat ElasticPseudoMin;
                public ScreenFloat ElasticPseudoMax;
                public JSON_Tuning_WB.Tuning_WorldView.JSON_WorldView_ElasticScale.JSON_ElasticScale_Move ElasticMove_Min;
                public JSON_Tuning_WB.Tuning_WorldView.JSON_WorldView_ElasticScale.JSON_ElasticScale_Move ElasticMove_Max;
                public class JSON_ElasticScale_Move : Util.JSON_Base
                {
                    public float Time_ElasticScale;
                    public float Exponent_ElasticScale;
                    public RALREVAN.Util.Math.SinusoidShape SinusoidShape;
                }
            }
            public class JSON_WorldView_ScaleReset : Util.JSON_Base
            {
                public float Time_Move;
                public float Exponent_Move;
                public RALREVAN.Util.Math.SinusoidShape SinusoidShape;
                public float Time_DoubleTap;
            }
            public class Tuning_WorldView_Seeking : Util.JSON_Base
            {
                public float SeekExponent;
                public float SeekTime;
                public RALREVAN.Util.Math.SinusoidShape SinusoidShape;
            }
        }
        /// <summary>
        /// Resource doober tuning. PostReadOrganize inverts the suffix-to-goods lists so that a
        /// suffix can be looked up by production good ID.
        /// </summary>
        public class Tuning_ResourceDoobers : Util.JSON_Base
        {
            public ScreenVector2 BaseCollectionRadius;
            public System.Collections.Generic.Dictionary<string, string[]> ProductionGoodCollection_DooberContextSuffixes;
            /// <summary>
            /// Derived from ProductionGoodCollection_DooberContextSuffixes. It is private and
            /// filled only by PostReadOrganize.
            /// </summary>
            private System.Collections.Generic.Dictionary<string, string> ProductionGoodID_to_Suffix;
            /// <summary>
            /// Looks the ID up in the inverted table through
            /// Extensions_Containers.TryGetValueOrReturnDefault. Until PostReadOrganize has run,
            /// the table passed to that helper is null.
            /// </summary>
            public string GetDooberContextSuffixForProductionGood( string strProductionGoodID)
            {
                return Extensions_Containers.TryGetValueOrReturnDefault<string,string>(this.ProductionGoodID_to_Suffix, strProductionGoodID);
            }
            public override void PostReadOrganize()
            {
                base.PostReadOrganize();
                // A new table is made on each call, so running the organize step again does not
                // collide with entries from an earlier run.
                this.ProductionGoodID_to_Suffix = new System.Collections.Generic.Dictionary<string,string>();
                System.Collections.Generic.Dictionary<string,string[]>.Enumerator enumerator;
                System.Collections.Generic.KeyValuePair<string,string[]> pair;
                // For example, {"A": ["x","y"], "B": ["z"]} becomes x→A, y→A and z→B.
                enumerator = this.ProductionGoodCollection_DooberContextSuffixes.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    pair = enumerator.Current;
                    string[] productionGoodIDs = pair.Value;
                    for (int i = 0; i < productionGoodIDs.Length; i++)
                    {
                        // Add throws ArgumentException if one production good ID appears under two
                        // suffixes. Each ID may therefore be listed only once across all the
                        // arrays.
                        this.ProductionGoodID_to_Suffix.Add(productionGoodIDs[i], pair.Key);
                    }
                }
            }
        }
        public class Tuning_BuildingHarvestIcons : Util.JSON_Base
        {
            public float BouncePeriod;
            public float BounceHeight;
        }
        public class Tuning_Intersections : Util.JSON_Base
        {
            public int CarsBeforePersons;
            public float DistanceFromCrosswalk;
        }
        public class Tuning_CollisionDetection : Util.JSON_Base
        {
            public float PedestrianRadius;
        }
        public class Tuning_PersonInteraction : Util.JSON_Base
        {
            public ScreenVector2 TouchRadius;
        }
        /// <summary>
        /// AI tuning. PostReadOrganize turns the two string-keyed weight maps into arrays indexed
        /// by UniqueWalkableObjectID value.
        /// </summary>
        public class Tuning_AI : Util.JSON_Base
        {
            /// <summary>
            /// Each key must convert to a UniqueWalkableObjectID through Extensions_String.ToEnum
            /// when PostReadOrganize runs.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, int> NodePathWeights;
            public System.Collections.Generic.Dictionary<string, int> ObjectPathWeights;
            public int NumberOfTilesBeforeCarPathIsValid;
            public float TimeDelayTillCarAppears;
            public float TimeDelayTillPersonDisappears;
            public float TimeDelayTillPersonStartsCar;
            public float TimeDelayTillCarMoves;
            public float TimeDelayTillPersonAppears;
            public float TimeDelayTillCarDisappears;
            public float TimeDelayTillPersonMoves;
            public float Time_Scale_PersonBounceIn;
            public float Time_Scale_PersonBounceOut;
            private int[] m_ary_iNodePathWeights;
            private int[] m_ary_iObjectPathWeights;
            /// <summary>
            /// Returns the array itself, not a copy. A caller that writes into it changes the
            /// weights every other caller sees. The result is null before PostReadOrganize has run.
            /// </summary>
            public int[] GetNodePathWeights()
            {
                return this.m_ary_iNodePathWeights;
            }
            /// <summary>
            /// Like GetNodePathWeights, this returns the shared array built from ObjectPathWeights,
            /// which is null before PostReadOrganize.
            /// </summary>
            public int[] GetObjectPathWeights()
            {
                return this.m_ary_iObjectPathWeights;
            }
            public override void PostReadOrganize()
            {
                base.PostReadOrganize();
                // The array length is the number of enum members, not the number of JSON entries.
                // Enum values with no entry keep weight 0. Two keys that
                // convert to the same value overwrite each other.
                this.m_ary_iNodePathWeights = new int[System.Enum.GetValues(typeof(RALREVAN.WB.WorldObject_Walkable.UniqueWalkableObjectID)).Length];
                System.Collections.Generic.Dictionary<string,int>.Enumerator nodeEnumerator;
                System.Collections.Generic.KeyValuePair<string,int> nodePair;
                nodeEnumerator = this.NodePathWeights.GetEnumerator();
                while (nodeEnumerator.MoveNext())
                {
                    nodePair = nodeEnumerator.Current;
                    // The enum value is used directly as the array index. This requires the enum's
                    // values to run from 0 to the member count minus 1; a value at or beyond the
                    // member count would throw IndexOutOfRangeException.
                    this.m_ary_iNodePathWeights[((int) (Extensions_String.ToEnum<RALREVAN.WB.WorldObject_Walkable.UniqueWalkableObjectID>(nodePair.Key)))] = nodePair.Value;
                }
                // Sized and filled the same way as the node weights, but from ObjectPathWeights.
                // The two arrays are independent, and a key missing from one map leaves weight 0
                // only in that array.
                this.m_ary_iObjectPathWeights = new int[System.Enum.GetValues(typeof(RALREVAN.WB.WorldObject_Walkable.UniqueWalkableObjectID)).Length];
                System.Collections.Generic.Dictionary<string,int>.Enumerator objectEnumerator;
                System.Collections.Generic.KeyValuePair<string,int> objectPair;
                objectEnumerator = this.ObjectPathWeights.GetEnumerator();
                while (objectEnumerator.MoveNext())
                {
                    objectPair = objectEnumerator.Current;
                    this.m_ary_iObjectPathWeights[((int) (Extensions_String.ToEnum<RALREVAN.WB.WorldObject_Walkable.UniqueWalkableObjectID>(objectPair.Key)))] = objectPair.Value;
                }
            }
        }
        public class Tuning_Cars : Util.JSON_Base
        {
            public int LookAheadIndexForTurnSignal;
            public float TurnSignalOnPeriod;
            public float TurnSignalOffPeriod;
            public float Time_Scale_PlaceCar;
            public float Time_Scale_PutAwayCar;
            public ScreenVector2 GridTouchRadius;
            public int RequiredRoadsPerCarSpawn;
        }
        public class Tuning_Roads : Util.JSON_Base
        {
            public float DistanceToCheckForCars;
            public float DistanceToSlowForCars;
            public float DistanceToCheckForIntersections;
            public float DistanceToSlowForIntersections;
            public float DistanceToSlowForParking;
            public int MaxDepthForConnectionPoints;
            public float NumCarsPerRoad;
            public JSON_Tuning_WB.Tuning_Roads.Tuning_Roads_Corners Corners;
            public JSON_Tuning_WB.Tuning_Roads.Tuning_Roads_Intersections Intersections;
            public class Tuning_Roads_Corners : Util.JSON_Base
            {
                public bool UseLinearPiecewiseCurve;
                public float GridDistanceFromCornerControlPointToStartOfCurve;
            }
            public class Tuning_Roads_Intersections : Util.JSON_Base
            {
                public float MaxCarLength;
                public float MaxCarStoppedTime;
                public JSON_Tuning_WB.Tuning_Roads.Tuning_Roads_Intersections.Tuning_Roads_Intersections_TrafficLights TrafficLights;
                public class Tuning_Roads_Intersections_TrafficLights : Util.JSON_Base
                {
                    public float[] LightTimes;
                    public float CrossingCountdownTime;
                }
            }
        }
        /// <summary>
        /// Unlike the other sections, this class and its Backplate derive from no base, so they
        /// have no PostReadOrganize step.
        /// </summary>
        public class Tuning_Store
        {
            public JSON_Tuning_WB.Tuning_Store.Tuning_Store_Backplate Backplate;
            public class Tuning_Store_Backplate
            {
                public float Time_Show;
                public float Time_Hide;
                public float Alpha;
            }
        }
        public class Tuning_ProductionPipeline : Util.JSON_Base
        {
            public float EstimatedTotalProductionTimeMultiplier;
            public System.Collections.Generic.Dictionary<string, string> CategoryVFXContexts;
        }
        /// <summary>
        /// One storage profile. The root keeps these in a string-keyed dictionary, and nothing here
        /// derives further values from them.
        /// </summary>
        public class Tuning_Storage : Util.JSON_Base
        {
            public int InitialCapacity;
            public int AmountOfEachResourceNeededForFirstUpgrade;
            public int AmountOfEachResourceNeededForEachAdditionalUpgrade;
            public int CapacityIncreaseWithEachUpgrade;
            public System.Collections.Generic.List<string> ResourceTypesRequiredForUpgrade;
        }
        /// <summary>
        /// Required and Reward stay as raw strings. The root groups arrays of these by resource
        /// order board context.
        /// </summary>
        public class Tuning_ForcedResourceOrder : Util.JSON_Base
        {
            public string Required;
            public string Reward;
        }
        public class JSON_WorldEditor : Util.JSON_Base
        {
            public System.Collections.Generic.List<string> Roads;
            public System.Collections.Generic.List<string> Surfaces;
            public int SurfaceSnapX;
            public int SurfaceSnapY;
            public System.Collections.Generic.List<int> StructureGrabberCategories;
            public JSON_Tuning_WB.JSON_WorldEditor.JSON_Zoom Zoom;
            public class JSON_Zoom : Util.JSON_Base
            {
                public float Time_Move;
                public string AnimationCurve;
            }
        }
        /// <summary>
        /// Both time fields stay as text. Nothing in this class converts them to seconds, unlike
        /// HelpLimit or BuildingUpgradeOrders.
        /// </summary>
        public class JSON_TimedCargoPorts : Util.JSON_Base
        {
            public string TimeShipmentAvailable;
            public string TimeBetweenShipments;
            public int MaxHelpsPerShipment;
        }
        /// <summary>
        /// One tier for the root's bubble-limit walk. MinimumBuildings is the threshold, and the
        /// other two fields are the values kept once that threshold is met.
        /// </summary>
        public class JSON_UpgradeLimit : Util.JSON_Base
        {
            public int MinimumBuildings;
            public int BuildingUpgradeBubbleLimit;
            public int MaxManualUpgradeBubbles;
        }
        public class JSON_BuildingUpgradeOrders : Util.JSON_Base
        {
            public int MaxDifferentItems;
            public int MaxTotalItems;
            /// <summary>
            /// Keys are user levels written as text and values are D_H_M_S time text.
            /// PostReadOrganize parses both into m_dct_iUserLevel_to_iTrashTime.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, string> TrashTimeByUserLevel;
            /// <summary>
            /// A SortedDictionary keeps the levels in ascending order, which the walk in
            /// GetTrashTimeForUserLevel depends on. Dictionary enumeration order is not guaranteed.
            /// </summary>
            private System.Collections.Generic.SortedDictionary<int, int> m_dct_iUserLevel_to_iTrashTime;
            /// <summary>
            /// Returns the seconds stored for the highest level key at or below iUserLevel, or 0
            /// when iUserLevel is below every key. With keys 1 and 10: level 5 gets the value for
            /// 1, level 10 gets the value for 10, and level 0 gets 0. The table must be built by
            /// PostReadOrganize first.
            /// </summary>
            public int GetTrashTimeForUserLevel( int iUserLevel)
            {
                int iReturn = 0;
                System.Collections.Generic.SortedDictionary<int,int>.Enumerator enumerator;
                System.Collections.Generic.KeyValuePair<int,int> pair;
                enumerator = this.m_dct_iUserLevel_to_iTrashTime.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    pair = enumerator.Current;
                    // Keys arrive in ascending order, so the first key above the user level ends
                    // the walk.
                    if (iUserLevel < pair.Key)
                    {
                        return iReturn;
                    }
                    iReturn = pair.Value;
                }
                return iReturn;
            }
            public override void PostReadOrganize()
            {
                base.PostReadOrganize();
                // A new sorted table is made on each call, so rerunning the organize step does not
                // hit duplicate keys.
                this.m_dct_iUserLevel_to_iTrashTime = new System.Collections.Generic.SortedDictionary<int,int>();
                System.Collections.Generic.Dictionary<string,string>.Enumerator enumerator;
                System.Collections.Generic.KeyValuePair<string,string> pair;
                enumerator = this.TrashTimeByUserLevel.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    pair = enumerator.Current;
                    // Int32.Parse throws FormatException for a non-numeric key. Keys such as "5"
                    // and "05" parse to the same level and make Add throw ArgumentException.
                    this.m_dct_iUserLevel_to_iTrashTime.Add(System.Int32.Parse(pair.Key), Util.Text.GetSecondsFromTimeText(pair.Value, Util.Text.TimeFormat.D_H_M_S));
                }
            }
        }
        /// <summary>
        /// Bubble pulse and glow settings, stored as plain data with no organize step.
        /// </summary>
        public class JSON_ProductionGoodBubbles : Util.JSON_Base
        {
            public JSON_Tuning_WB.JSON_ProductionGoodBubbles.JSON_Pulse Pulse;
            public JSON_Tuning_WB.JSON_ProductionGoodBubbles.JSON_Glow Glow;
            public class JSON_Pulse : Util.JSON_Base
            {
                public float Period;
                public float DelayBetweenGoods;
                public float MaxScale;
                public ScreenVector2 Offset_BounceHeight;
                public float Duration;
            }
            public class JSON_Glow : Util.JSON_Base
            {
                public string Asset;
                public float Period;
                public float MaxScale;
            }
        }
        public class JSON_VFXManagerData : Util.JSON_Base
        {
            public float ScaleRespawn_TimeDelay;
        }
        public class JSON_SocialHelp : Util.JSON_Base
        {
            /// <summary>
            /// Keyed by help context name, and each entry carries its own limits and unlock levels.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, JSON_Tuning_WB.JSON_SocialHelp.JSON_SocialHelp_HelpContext> HelpContexts;
            public JSON_Tuning_WB.JSON_SocialHelp.JSON_SocialHelp_BuildingOrder BuildingOrder;
            public string ThankYouNoteContext;
            public int MaxThankYouNoteID;
            public class JSON_SocialHelp_HelpContext : Util.JSON_Base
            {
                public JSON_Tuning_WB.JSON_SocialHelp.JSON_SocialHelp_HelpContext.JSON_SocialHelp_HelpLimit HelpLimit;
                public int LevelUnlocked_ToHelp;
                public int LevelUnlocked_ToBeHelped;
                public float BonusResourceChance;
                /// <summary>
                /// Help limits loaded as time text. PostReadOrganize converts that text into the
                /// two Seconds fields.
                /// </summary>
                public class JSON_SocialHelp_HelpLimit : Util.JSON_Base
                {
                    public string Time_BetweenHelpInWorld;
                    public int Max_HelpCountInTime;
                    public string Time_BetweenHelpRequest;
                    public int Max_HelpRequestCountInTime;
                    /// <summary>
                    /// These fields are public but are overwritten by PostReadOrganize from the
                    /// matching Time_ text, so any value loaded into them directly is replaced.
                    /// </summary>
                    public int Seconds_BetweenHelpInWorld;
                    public int Seconds_BetweenHelpRequest;
                    public override void PostReadOrganize()
                    {
                        base.PostReadOrganize();
                        // Both intervals use the D_H_M_S format, matching the other interval texts
                        // in this file.
                        this.Seconds_BetweenHelpInWorld = Util.Text.GetSecondsFromTimeText(this.Time_BetweenHelpInWorld, Util.Text.TimeFormat.D_H_M_S);
                        this.Seconds_BetweenHelpRequest = Util.Text.GetSecondsFromTimeText(this.Time_BetweenHelpRequest, Util.Text.TimeFormat.D_H_M_S);
                    }
                }
            }
            public class JSON_SocialHelp_BuildingOrder : Util.JSON_Base
            {
                public System.Collections.Generic.Dictionary<string, float> RewardMultipliers;
            }
        }
        /// <summary>
        /// The three Time_ fields stay as text and are not converted here, while
        /// CatalogueRefreshTime_Seconds is loaded directly as seconds.
        /// </summary>
        public class JSON_PlayerMarket : Util.JSON_Base
        {
            public string Time_NextAvailableAd;
            public string Time_AdLength;
            public string Time_TimeNPCBuysItem;
            public int Num_MaxListings;
            public int Num_StartStorefrontSlots;
            public int Num_PurchaseableStorefrontSlots;
            public int[] SocialStorefrontCosts;
            public int CatalogueRefreshTime_Seconds;
        }
        public class JSON_SocialLimits : Util.JSON_Base
        {
            /// <summary>
            /// Declared uint, so a loaded value cannot be negative. The other limits in this class
            /// are signed ints.
            /// </summary>
            public uint Num_MaxFavorites;
            public int MaxUsernameLength_Large;
            public int MaxUsernameLength_Medium;
            public int MaxUsernameLength_Small;
            public int MaxHistoryForWorldsVisited;
        }
        public class JSON_Persons : Util.JSON_Base
        {
            public System.Collections.Generic.Dictionary<string, string> FlippedDirectionSuffixes;
            public ScreenInt OutdoorLimit;
        }
        public class JSON_LikeMenu_Durations : Util.JSON_Base
        {
            public float InitialMoveWithAlpha_Time;
            public float Wait_Time;
            public float FinalMoveWithAlpha_Time;
        }
        /// <summary>
        /// One entry per user info menu. The root stores these first under string keys and then
        /// under UserInfoMenuType keys.
        /// </summary>
        public class JSON_Menu_UserInfoData : Util.JSON_Base
        {
            /// <summary>
            /// Already in seconds and declared ulong, so no time text is parsed for it.
            /// </summary>
            public ulong MinTime_RecentVisitors_Seconds;
        }
        public class JSON_BuildingUpgradeTracker : Util.JSON_Base
        {
            public int TimeResetDelay_InSeconds;
        }
        public class JSON_NPCWorld : Util.JSON_Base
        {
            public bool AllowPlayerMarket;
            public int LevelUnlocked_Storefront;
            public JSON_Tuning_WB.JSON_NPCWorld.JSON_NPCWorld_PlayerMarket NPCWorld_PlayerMarket;
            /// <summary>
            /// Plain values for the market in the NPC world, with no derived data.
            /// </summary>
            public class JSON_NPCWorld_PlayerMarket : Util.JSON_Base
            {
                public int NumItemsForSale;
                public bool RandomizeItemOrder;
                public int DupCheckLimit;
            }
        }
        public class JSON_Levels : Util.JSON_Base
        {
            public bool DisplayFullExperience;
        }
        public class JSON_TownInfo : Util.JSON_Base
        {
            public int NumResourcesPerRow;
        }
        public class JSON_Achievements : Util.JSON_Base
        {
            public int NumEntriesPerFrame;
        }
        public class JSON_DooberCreationPriority : Util.JSON_Base
        {
            public int ProductionPriority;
        }
        public class JSON_DirectorScript : Util.JSON_Base
        {
            /// <summary>
            /// Positions keyed by name, stored as ScreenVector2 values without conversion.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, ScreenVector2> GridPositions;
        }
        public class JSON_BuildingStorageData : Util.JSON_Base
        {
            public int StartingStorageLimit;
            public int MaximumStorageLimit;
        }
        public class JSON_TapAgainToConfirm : Util.JSON_Base
        {
            public string FloatingTextContext;
            public string TextKey;
        }
        /// <summary>
        /// One entry of the root's CustomPlaceholderPhaseDescriptors array. Phases and Buildings
        /// stay as loaded.
        /// </summary>
        public class LocalizedText_CustomPlaceholderPhaseDescriptorConfig : Util.JSON_Base
        {
            public System.Collections.Generic.Dictionary<string, string> Phases;
            public string[] Buildings;
        }
        public class JSON_WorldRecoveryData : Util.JSON_Base
        {
            public int MaximumEntryCreationsPerFrame;
        }
        /// <summary>
        /// Update intervals loaded directly as whole seconds.
        /// </summary>
        public class JSON_UserInfoCache : Util.JSON_Base
        {
            public int SecondsBetweenFollowerUpdates;
            public int SecondsBetweenVisitorUpdates;
            public int SecondsBetweenHelperUpdates;
        }
        /// <summary>
        /// Each field holds a text key rather than display text.
        /// </summary>
        public class JSON_AppNotificationData : Util.JSON_Base
        {
            public string TextKey_HouseComplete;
            public string TextKey_HotelComplete;
            public string TextKey_LandmarkRestored;
            public string TextKey_ProductionStructureComplete;
            public string TextKey_RentReady;
            public string TextKey_ItemsSold;
            public string TextKey_ConstructionHelped;
        }
        /// <summary>
        /// LevelRequired is a plain int. The two detail fields are text keys.
        /// </summary>
        public class JSON_Clearables : Util.JSON_Base
        {
            public int LevelRequired;
            public string TextKey_Clearables_NotUnlocked_Detail_Normal;
            public string TextKey_Clearables_NotUnlocked_Detail_WithIcon;
        }
        /// <summary>
        /// Fade durations loaded as plain floats with no conversion.
        /// </summary>
        public class JSON_Audio : Util.JSON_Base
        {
            public float FadeOutTime_WorldMusic_LevelUp;
            public float FadeInTime_LevelUpMusic;
            public float FadeOutTime_LevelUpMusic;
            public float FadeInTime_WorldMusic_LevelUp;
            public float FadeOutTime_SplashIntroMusic;
            public float FadeOutTime_WorldMusic_Loading;
            public float FadeInTime_LoadingMusic;
            public float FadeOutTime_LoadingMusic;
            public float FadeInTime_WorldMusic_Loading;
        }
        /// <summary>
        /// Resource locations are held as ScreenString values, unchanged after loading.
        /// </summary>
        public class JSON_ResourceLoading : Util.JSON_Base
        {
            public ScreenString ResourceLocation_SelectableDecals;
            public ScreenString ResourceLocation_FeatureTease;
            public ScreenString ResourceLocation_Misc;
        }
        public class JSON_NameChange : Util.JSON_Base
        {
            public string Default;
            public string Default_Social;
        }
        /// <summary>
        /// Support contact settings. Most fields are text keys, and the rest hold raw strings used
        /// as loaded.
        /// </summary>
        public class JSON_CustomerService : Util.JSON_Base
        {
            public string URL_SupportWebsite;
            public string Email_ContactSupport_To;
            public string Email_ContactSupport_Subject_TextKey;
            public string Email_ContactSupport_Body_TextKey;
            public string EmailAndroid_ContactSupport_Body_TextKey;
            public string EmailUnavailable_Alert_Title_TextKey;
            public string EmailUnavailable_Alert_Message_TextKey;
            public string EmailUnavailable_Alert_OKButton_TextKey;
        }
        /// <summary>
        /// FetchLimit is a plain int with no organize step.
        /// </summary>
        public class JSON_SocialMessages : Util.JSON_Base
        {
            public int FetchLimit;
        }
    }
}
