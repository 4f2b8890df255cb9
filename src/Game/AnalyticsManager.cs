/*
 * Turns game events into named analytics calls. Each LogEvent_ method takes one of the nested data
 * types and copies its fields into a new string-to-string dictionary under fixed uppercase keys.
 * It then passes the event name and that dictionary to the inherited LogEvent, except IAP_SUCCESS,
 * which goes to LogEventWithValueIncrease. RegisterDelegates walks the inherited list of analytics
 * back ends, initializes each one, and subscribes only LocalyticsManager and KochavaManager
 * instances to the inherited log delegates. A static field holds the most recently constructed
 * instance for access through Get.
 */
using RALREVAN.WB;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.Analytics;

namespace Game
{
    /// <summary>
    /// This class has the same simple name as its base, so inside namespace Game the bare name
    /// AnalyticsManager means this class. The base therefore has to be written fully qualified,
    /// here and anywhere else in this namespace that needs it.
    /// </summary>
    public class AnalyticsManager : RALREVAN.WB.AnalyticsManager
    {
        /// <summary>
        /// Being a const, this value is copied into any assembly that uses it at compile time, so a
        /// change only reaches those callers once they are recompiled.
        /// </summary>
        public const float PLAYERMARKET_MAXPRICERATIO_RESOLUTION = 0.05f;
        
        /// <summary>
        /// This holds whichever instance was constructed last. Get returns null until an instance
        /// exists, and again once the finalizer of that same instance has run.
        /// </summary>
        private static AnalyticsManager s_instance = null;
        /// <summary>
        /// The property only reads the field; nothing here creates an instance on demand, and only
        /// the constructor and the finalizer write it.
        /// </summary>
        public static AnalyticsManager Get { get { return s_instance; } }

        #region Struct Analytic Definitions

        /// <summary>
        /// Every type in this region except AgeGatePassed is a struct. Passing one copies its
        /// fields, so changing the caller's copy after a LogEvent_ call does not affect what that
        /// call built. Fields left at their defaults are sent as zero, False or null.
        /// </summary>
        public struct AdSeen
        {
            public string Ad_Type;
            public int Total_Viewed;
        }
        
        /// <summary>
        /// Unlike its neighbours this is a class. A null argument to LogEvent_AgeGatePassed
        /// therefore throws NullReferenceException at its first field read, and a caller's later
        /// changes to the object are visible to anyone still holding it.
        /// </summary>
        public class AgeGatePassed
        {
            public string Birthday;
            public bool Minor;
        }

        /// <summary>
        /// Every field here is converted with ToString by LogEvent_AirportFullCargoCompleted, so
        /// none of them can be null.
        /// </summary>
        public struct Airport_FullCargo_Completed
        {
            public int Time_Remaining;
            public int Total_Number_Orders;
            public long Num_Lifetime_Shipments;
            public int NumHelped;
            public long Spent_To_Complete;
        }

        public struct Airport_OrderCompleted
        {
            public int TimeRemaining;
            public string ItemID;
            public long Count;
            public string Relationship;
            public long Spent_To_Complete;
        }
        
        public struct Land_Expansion_Purchased
        {
            public int Expansion_ID;
            public long Num_Lifetime_Expansions;
            public long Spent_To_Complete;
        }
        
        public struct Clearable_Cleared
        {
            public string ClearableID;
            public long Num_LifetimeClearables;
            public long Spent_To_Complete;
        }

        public struct HardCurrencySpend
        {
            public string PrimaryContext;
            public string SecondaryContext;
            public long Currency_Amount;
            public string Currency_Name;
            public long Amount_Left;
        }

        /// <summary>
        /// This has the same fields as IAP_Success and is sent under the same keys, but
        /// LogEvent_IAPCheat routes it through plain LogEvent with no value increase.
        /// </summary>
        public struct IAP_Cheat
        {
            public string IAP_ID;
            public long Value;
            public string ItemType;
            public string ItemName;
            public long Item_Amount;
            public long Item_Previous_Amount;
            public int PlayerLevel;
            public string AB_Test;
            public string Primary_Context;
            public string Secondary_Context;
        }

        public struct IAP_Success
        {
            public string IAP_ID;
            public long Value;
            public string ItemType;
            public string ItemName;
            public long Item_Amount;
            public long Item_Previous_Amount;
            public int PlayerLevel;
            public string AB_Test;
            public string Primary_Context;
            public string Secondary_Context;
        }

        public struct LevelUp
        {
            public int Level;
            public int PreciseTimeToLevel;
            public int RealTimeToLevel;
            public int TimeToLevel_Rounded;
            public int ScreenTimeToLevel;
            /// <summary>
            /// This nested struct is copied along with LevelUp, but its dictionary fields are
            /// references, so every copy shares the same dictionaries.
            /// </summary>
            public LevelMetricsAnalyticInfo LevelMetricsInfo;

            public struct LevelMetricsAnalyticInfo
            {
                /// <summary>
                /// LogEvent_LevelUp turns each entry of these long-valued dictionaries into a
                /// separate parameter whose value is produced with ToString. Each dictionary must
                /// be non-null when that method runs, and a default-constructed struct leaves them
                /// null.
                /// </summary>
                public Dictionary<string, long> ProductionGoodHarvestAmounts;
                public Dictionary<string, long> ProductionGoodHouseOrderAmounts;
                public Dictionary<string, long> ProductionGoodHouseOrderAppearances;
                public Dictionary<string, long> ProductionGoodRailroadOrderAmounts;
                public Dictionary<string, long> ProductionGoodRailroadOrderAppearances;
                /// <summary>
                /// These counts and totals are already strings, and LogEvent_LevelUp copies them
                /// unchanged, so any number formatting is left to whoever fills this struct.
                /// </summary>
                public string NumHouseOrdersFulfilled;
                public string NumRailroadOrderFulfilled;
                public string HousesPlaced;
                public string HousesAvailableForPurchase;
                public string HotelsPlaced;
                public string HotelsAvailableForPurchase;
                public string ProductionStructuresPlaced;
                public string ProductionStructuresAvailableForPurchase;
                public string LandmarksRestoring;
                public string LandmarksAvailableForRestoration;
                public string NumClearablesRemoved;
                public string NumExpansionZonesUnlocked;

                public string SCAtLevelStart;
                public string SCMin;
                public string SCAverage;
                public string SCMax;
                public string SCAtLevelEnd;

                public string HCAtLevelStart;
                public string HCMin;
                public string HCAverage;
                public string HCMax;
                public string HCAtLevelEnd;

                /// <summary>
                /// The values in these string dictionaries are forwarded as they are, each under a
                /// key built from a fixed prefix plus the entry's own key.
                /// </summary>
                public Dictionary<string, string> DepotCapacityPrevalence;
                public Dictionary<string, string> DepotCapacityStorageMin;
                public Dictionary<string, string> DepotCapacityStorageAverage;
                public Dictionary<string, string> DepotCapacityStorageMax;

                public Dictionary<string, string> WarehouseCapacityPrevalence;
                public Dictionary<string, string> WarehouseCapacityStorageMin;
                public Dictionary<string, string> WarehouseCapacityStorageAverage;
                public Dictionary<string, string> WarehouseCapacityStorageMax;

                public Dictionary<string, string> RareDropItems;

                public string AverageHouseOrderSC;
                public string AverageHouseOrderXP;
                public string AverageRailroadOrderSC;
                public string AverageRailroadOrderXP;

                public string SCEarnedFromHouseOrders;
                public string SCEarnedFromRailroadOrders;
                public string SCEarnedFromRentCollection;
                public string XPEarnedFromHouseOrders;
                public string XPEarnedFromRailroadOrders;
                public string XPEarnedFromProductionGoodHarvesting;
                public string XPEarnedFromConstruction;
                public string XPEarnedFromRestoration;
                public string XPEarnedFromClearClearable;
                public string XPEarnedFromMapExpansion;
            }
        }

        public struct Rating_Prompt
        {
            public string Response;
        }

        public struct SessionEnd
        {
            public int Session_Length;
            public string LastAction_PrimaryContext;
            public string LastAction_SecondaryContext;
        }

        public struct Session_FirstAction
        {
            public string PrimaryContext;
            public string SecondaryContext;
        }

        public struct Session_Start
        {
            public int Player_Level;
            public int CurrentArea_Level;
            public long HardCurrency_Amount;
            public long SoftCurrency_Amount;
            public long Voucher1_Amount;
            public long Voucher2_Amount;
            public long Voucher3_Amount;
            public long Voucher4_Amount;
            public int FileSync_Version;
            public long IAP_Amount;
            public long IAP_Count;
            public DeviceInfoAnalytic DeviceInfo;
            /// <summary>
            /// LogEvent_SessionStart sends this with ToString, which gives the enum member's name,
            /// or its number if the value matches no defined member.
            /// </summary>
            public RALREVAN.SessionStartType SessionStartType;
            public string SessionStartContext;
            public string KochavaDeviceID;
            public int TimeSinceLastSession;
            
            /// <summary>
            /// LogEvent_SessionStart copies each of these strings unchanged into its own DEVICE_
            /// parameter.
            /// </summary>
            public struct DeviceInfoAnalytic
            {
                public string DeviceModel;
                public string DeviceType;
                public string OS;
                public string OS_Version;
                public string GraphicsDeviceVersion;
                public string BundleID;
                public string APIHost;
            }
        }
        
        public struct SocialCountryClub_TaskCompleted
        {
            public bool Succeeded;
            public string PrimaryContext;
            public string SecondaryContext;
            public int TotalTasks_Completed;
            public int TotalTasks_Required;
            public int Spent_To_Complete;
        }
        
        public struct SocialHelpAction
        {
            public string PrimaryContext;
            public string SecondaryContext;
            public string Relationship;
        }
        
        public struct SocialInviteSent
        {
            public string ServiceType;
            public int Number_Friends;
            public string Context;
        }

        /// <summary>
        /// LogEvent_SocialItemPurchased converts the uint, float, bool and int fields with ToString
        /// and copies ItemID and Relationship as given.
        /// </summary>
        public struct SocialItemPurchased
        {
            public string ItemID;
            public uint Count_ForSale;
            public uint Price;
            /// <summary>
            /// This float is sent with float.ToString(), which follows the current culture. A ratio
            /// of 0.75 becomes "0.75" under a dot-decimal culture and "0,75" under a comma-decimal
            /// one.
            /// </summary>
            public float MaxPriceRatio;
            public bool Advertised;
            public int Inventory_Remaining;
            public int Inventory_Capacity;
            public string Relationship;
        }
        
        public struct SocialItem_PlacedForSale
        {
            public string ItemID;
            public uint Count_ForSale;
            public long Amount_Remaining;
            public uint Price;
            public float MaxPriceRatio;
            public bool Advertised;
            public bool SpentToAdvertise;
            public int Slots_Filled;
            public int Slots_Total;
            public int Inventory_Remaining;
            public int Inventory_Capacity;
        }
        
        public struct SocialPartyCompleted
        {
            public int Number_Friends;
            public int Number_Strangers;
            public int Number_TotalPeople;
        }
        
        /// <summary>
        /// Count_ForSale is a long here, while the other two market structs use uint. All three are
        /// sent under the same COUNT_FOR_SALE key through ToString.
        /// </summary>
        public struct SocialSaleCollected
        {
            public string ItemID;
            public long Count_ForSale;
            public uint Price;
            public float MaxPriceRatio;
            public bool Advertised;
            public string Relationship;
        }
        
        public struct Social_AccountChange
        {
            public string ServiceType;
            public string ActionPerformed;
        }

        public struct SoftCurrencySpend
        {
            public string PrimaryContext;
            public string SecondaryContext;
            public long Currency_Amount;
            public string Currency_Name;
            public long Amount_Left;
        }
        
        public struct StructureBuilt
        {
            public string StructureType;
            public string StructureID;
            public int Number_Owned;
            public long Spent_To_Complete;
        }
        
        public struct StructureUpgraded
        {
            public string Structure_Type;
            public string Structure_ID;
            public int New_Level;
            public long Spent_To_Complete;
        }
        
        public struct Tutorial_Complete
        {
            public int TimeToComplete;
            public string AB_Test;
        }

        public struct Tutorial_Step
        {
            public string Step_Completed;
            public bool Step_Skipped;
            public int Tutorials_Completed;
            public int Repeat_Count;
            public string AB_Test;
        }
        #endregion

        /// <summary>
        /// base() runs before the assignment, so code in the base constructor cannot reach this
        /// instance through Get. An earlier instance stays alive but stops being reachable through
        /// Get.
        /// </summary>
        public AnalyticsManager()
            : base()
        {
            s_instance = this;
        }
        /// <summary>
        /// The finalizer clears the shared reference if it still points to this instance. This only
        /// happens when the garbage collector finalizes the object, not at any fixed point in the game.
        /// </summary>
        ~AnalyticsManager()
        {
            // Comparing against this keeps a newer instance's reference in place when an older
            // instance that was already replaced gets finalized later.
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
        
        /// <summary>
        /// Every back end in the inherited list gets Initialize called exactly once per call of
        /// this method. Only the two listed types are also subscribed, each to both inherited log
        /// delegates. Calling this method again initializes every back end again and adds the
        /// handlers a second time, because += on a delegate appends.
        /// </summary>
        public override void RegisterDelegates()
        {
            // The flag is reset first and set inside the loop, so it ends false only when the list
            // is empty and true as soon as one entry exists, whatever its type.
            m_delegateRegistered = false;
            foreach (RALREVAN.Analytics.IAnalytics analytic in m_lst_analyticsManagers)
            {
                m_delegateRegistered = true;

                // Bind to the log event delegates
                if (analytic is LocalyticsManager || analytic is KochavaManager)
                {
                    // Initialize runs before the handlers are attached, so a back end is set up
                    // before it is subscribed to either delegate.
                    analytic.Initialize();
                    // The two delegates are combined in matching order, so each subscribed back
                    // end appears once in each of them.
                    m_del_LogEvent += analytic.LogEvent;
                    m_del_LogEventWithValueIncrease += analytic.LogEventWithValueIncrease;
                }
                else
                {
                    // Back ends of any other type are initialized but left off both delegates, so
                    // the delegate handlers subscribed in this method never reach them.
                    analytic.Initialize();
                }
            }
        }

        /// <summary>
        /// Builds twenty-one parameters from the struct and its DeviceInfo. String fields may be
        /// null, since Dictionary allows null values, but every key must stay unique because Add
        /// throws ArgumentException on a repeated key.
        /// </summary>
        public void LogEvent_SessionStart(Session_Start pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("PLAYER_LEVEL", pData.Player_Level.ToString());
            paramsDict.Add("CURRENT_AREA", pData.CurrentArea_Level.ToString());
            paramsDict.Add("HARD_CURRENCY_AMOUNT", pData.HardCurrency_Amount.ToString());
            paramsDict.Add("SOFT_CURRENCY_AMOUNT_1", pData.SoftCurrency_Amount.ToString());
            // The key numbering is shifted against the field names. Soft currency takes suffix _1,
            // and Voucher1 through Voucher4 take suffixes _2 through _5, so a Voucher3_Amount of
            // 40 arrives as SOFT_CURRENCY_AMOUNT_4 = "40".
            paramsDict.Add("SOFT_CURRENCY_AMOUNT_2", pData.Voucher1_Amount.ToString());
            paramsDict.Add("SOFT_CURRENCY_AMOUNT_3", pData.Voucher2_Amount.ToString());
            paramsDict.Add("SOFT_CURRENCY_AMOUNT_4", pData.Voucher3_Amount.ToString());
            paramsDict.Add("SOFT_CURRENCY_AMOUNT_5", pData.Voucher4_Amount.ToString());
            paramsDict.Add("FILESYNC_VER", pData.FileSync_Version.ToString());
            paramsDict.Add("IAP_COUNT", pData.IAP_Count.ToString());
            paramsDict.Add("IAP_AMOUNT", pData.IAP_Amount.ToString());
            paramsDict.Add("DEVICE_MODEL", pData.DeviceInfo.DeviceModel);
            paramsDict.Add("DEVICE_TYPE", pData.DeviceInfo.DeviceType);
            paramsDict.Add("DEVICE_OS", pData.DeviceInfo.OS);
            paramsDict.Add("DEVICE_OS_VERSION", pData.DeviceInfo.OS_Version);
            paramsDict.Add("DEVICE_GRAPHICS_VERSION", pData.DeviceInfo.GraphicsDeviceVersion);
            paramsDict.Add("DEVICE_BUNDLE_ID", pData.DeviceInfo.BundleID);
			paramsDict.Add("DEVICE_API_HOST", pData.DeviceInfo.APIHost);
			// Enum ToString sends the member name rather than its number, so renaming an enum
			// member changes the value that gets reported.
			paramsDict.Add("SESSION_START_TYPE", pData.SessionStartType.ToString());
			paramsDict.Add("SESSION_START_CONTEXT", pData.SessionStartContext);
			paramsDict.Add("KOCHAVA_DEVICE_ID", pData.KochavaDeviceID);
			paramsDict.Add("TIME_SINCE_LAST_SESSION", pData.TimeSinceLastSession.ToString());

			LogEvent( "SESSION_START", paramsDict );
        }
        
        /// <summary>
        /// This is the only method here that uses LogEventWithValueIncrease. The same Value goes
        /// both into the VALUE parameter as text and into the call as a long.
        /// </summary>
        public void LogEvent_IAPSuccess(IAP_Success pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("IAP_ID", pData.IAP_ID);
            paramsDict.Add("VALUE", pData.Value.ToString());
            paramsDict.Add("ITEM_TYPE", pData.ItemType);
            paramsDict.Add("ITEM_NAME", pData.ItemName);
            paramsDict.Add("ITEM_AMOUNT", pData.Item_Amount.ToString());
            paramsDict.Add("ITEM_AMOUNT_PREV", pData.Item_Previous_Amount.ToString());
            paramsDict.Add("PLAYER_LEVEL", pData.PlayerLevel.ToString());
            paramsDict.Add("AB_TEST", pData.AB_Test);
            paramsDict.Add("PRIMARY_CONTEXT", pData.Primary_Context);
            paramsDict.Add("SECONDARY_CONTEXT", pData.Secondary_Context);

            // A Value of 499 is sent both as the VALUE entry "499" and as the numeric argument
            // 499.
            LogEventWithValueIncrease("IAP_SUCCESS", paramsDict, pData.Value);
        }

        /// <summary>
        /// The parameters match LogEvent_IAPSuccess key for key. Only the event name and the use of
        /// plain LogEvent differ, so no value increase is reported for this event.
        /// </summary>
        public void LogEvent_IAPCheat(IAP_Cheat pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("IAP_ID", pData.IAP_ID);
            paramsDict.Add("VALUE", pData.Value.ToString());
            paramsDict.Add("ITEM_TYPE", pData.ItemType);
            paramsDict.Add("ITEM_NAME", pData.ItemName);
            paramsDict.Add("ITEM_AMOUNT", pData.Item_Amount.ToString());
            paramsDict.Add("ITEM_AMOUNT_PREV", pData.Item_Previous_Amount.ToString());
            paramsDict.Add("PLAYER_LEVEL", pData.PlayerLevel.ToString());
            paramsDict.Add("AB_TEST", pData.AB_Test);
            paramsDict.Add("PRIMARY_CONTEXT", pData.Primary_Context);
            paramsDict.Add("SECONDARY_CONTEXT", pData.Secondary_Context);

            LogEvent("IAP_CHEAT", paramsDict);
        }

        /// <summary>
        /// pData is a class instance here, so it must not be null. Birthday is copied as given,
        /// with no parsing or formatting.
        /// </summary>
        public void LogEvent_AgeGatePassed( AgeGatePassed pData )
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("BIRTHDAY", pData.Birthday );
            // The bool becomes "True" or "False" through ToString, under the UNDER_13 key.
            paramsDict.Add("UNDER_13", pData.Minor.ToString() );

            LogEvent( "AGE_GATE_PASSED", paramsDict );
        }
        
        /// <summary>
        /// This sends a single parameter, and a null Response is passed through as a null value.
        /// </summary>
        public void LogEvent_RatingPrompt(Rating_Prompt pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("RESPONSE", pData.Response);

            LogEvent("RATING_PROMPT", paramsDict);
        }
        
        /// <summary>
        /// STEP_SKIPPED carries bool.ToString(), "True" or "False", while the counts are ints
        /// converted to decimal text.
        /// </summary>
        public void LogEvent_TutorialStep( Tutorial_Step pData )
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

			paramsDict.Add( "STEP_COMPLETED", pData.Step_Completed );
			paramsDict.Add( "STEP_SKIPPED", pData.Step_Skipped.ToString() );
            paramsDict.Add("TUTORIALS_COMPLETED", pData.Tutorials_Completed.ToString() );
			paramsDict.Add( "REPEAT_COUNT", pData.Repeat_Count.ToString() );
			paramsDict.Add( "AB_TEST", pData.AB_Test );
            
            LogEvent("TUTORIAL_STEP", paramsDict);
        }
        
        /// <summary>
        /// TimeToComplete is sent as whole-number text, and AB_Test is copied unchanged.
        /// </summary>
        public void LogEvent_TutorialComplete(Tutorial_Complete pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("TIME_TO_COMPLETE", pData.TimeToComplete.ToString());
            paramsDict.Add("AB_TEST", pData.AB_Test);

            LogEvent("TUTORIAL_COMPLETE", paramsDict);
        }
        
        /// <summary>
        /// Sends the fixed level and timing keys, then one entry per element of each metrics
        /// dictionary, then the fixed metric strings. The parameter count therefore grows with the
        /// size of those dictionaries. Any null dictionary in LevelMetricsInfo makes its foreach
        /// throw NullReferenceException before LogEvent is reached.
        /// </summary>
        public void LogEvent_LevelUp(LevelUp pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("LEVEL", pData.Level.ToString());
            // TIME_TO_LEVEL takes RealTimeToLevel, while the rounded and screen-time values have
            // their own keys.
            paramsDict.Add("TIME_TO_LEVEL", pData.RealTimeToLevel.ToString());
            paramsDict.Add("TIME_TO_LEVEL_ROUNDED", pData.TimeToLevel_Rounded.ToString());
            paramsDict.Add("SCREEN_TIME_TO_LEVEL", pData.ScreenTimeToLevel.ToString());

            // Each entry becomes a key made of the prefix plus the entry's key, keeping its case.
            // For example {"Wheat": 12} adds PRODUCTION_GOOD_HARVEST_AMOUNTS_Wheat = "12". A null
            // dictionary key only adds the bare prefix.
            foreach (KeyValuePair<string, long> item in pData.LevelMetricsInfo.ProductionGoodHarvestAmounts)
            {
                paramsDict.Add("PRODUCTION_GOOD_HARVEST_AMOUNTS_" + item.Key, item.Value.ToString());
            }

            foreach (KeyValuePair<string, long> item in pData.LevelMetricsInfo.ProductionGoodHouseOrderAmounts)
            {
                paramsDict.Add("PRODUCTION_GOOD_HOUSE_ORDER_AMOUNTS_" + item.Key, item.Value.ToString());
            }

            foreach (KeyValuePair<string, long> item in pData.LevelMetricsInfo.ProductionGoodHouseOrderAppearances)
            {
                paramsDict.Add("PRODUCTION_GOOD_HOUSE_ORDER_APPEARANCES_" + item.Key, item.Value.ToString());
            }

            foreach (KeyValuePair<string, long> item in pData.LevelMetricsInfo.ProductionGoodRailroadOrderAmounts)
            {
                paramsDict.Add("PRODUCTION_GOOD_RAILROAD_ORDER_AMOUNTS_" + item.Key, item.Value.ToString());
            }

            foreach (KeyValuePair<string, long> item in pData.LevelMetricsInfo.ProductionGoodRailroadOrderAppearances)
            {
                paramsDict.Add("PRODUCTION_GOOD_RAILROAD_ORDER_APPEARANCES_" + item.Key, item.Value.ToString());
            }

            // From here on, the string fields of LevelMetricsInfo are added as they are, so a null
            // field becomes a null parameter value rather than an error.
            paramsDict.Add("NUM_HOUSE_ORDERS_FULFILLED", pData.LevelMetricsInfo.NumHouseOrdersFulfilled);
            paramsDict.Add("NUM_RAILROAD_ORDERS_FULFILLED", pData.LevelMetricsInfo.NumRailroadOrderFulfilled);

            paramsDict.Add("HOUSES_PLACED", pData.LevelMetricsInfo.HousesPlaced);
            paramsDict.Add("HOUSES_AVAILABLE_FOR_PURCHASE", pData.LevelMetricsInfo.HousesAvailableForPurchase);

            paramsDict.Add("HOTELS_PLACED", pData.LevelMetricsInfo.HotelsPlaced);
            paramsDict.Add("HOTELS_AVAILABLE_FOR_PURCHASE", pData.LevelMetricsInfo.HotelsAvailableForPurchase);

            paramsDict.Add("PRODUCTION_STRUCTURES_PLACED", pData.LevelMetricsInfo.ProductionStructuresPlaced);
            paramsDict.Add("PRODUCTION_STRUCTURES_AVAILABLE_FOR_PURCHASE", pData.LevelMetricsInfo.ProductionStructuresAvailableForPurchase);

            paramsDict.Add("LANDMARKS_RESTORING", pData.LevelMetricsInfo.LandmarksRestoring);
            paramsDict.Add("LANDMARKS_AVAILABLE_FOR_RESTORATION", pData.LevelMetricsInfo.LandmarksAvailableForRestoration);

            paramsDict.Add("NUM_CLEARABLES_REMOVED", pData.LevelMetricsInfo.NumClearablesRemoved);

            paramsDict.Add("NUM_EXPANSION_ZONES_UNLOCKED", pData.LevelMetricsInfo.NumExpansionZonesUnlocked);

            paramsDict.Add("SC_AT_LEVEL_START", pData.LevelMetricsInfo.SCAtLevelStart);
            paramsDict.Add("SC_MIN", pData.LevelMetricsInfo.SCMin);
            paramsDict.Add("SC_AVERAGE", pData.LevelMetricsInfo.SCAverage);
            paramsDict.Add("SC_MAX", pData.LevelMetricsInfo.SCMax);
            paramsDict.Add("SC_AT_LEVEL_END", pData.LevelMetricsInfo.SCAtLevelEnd);

            paramsDict.Add("HC_AT_LEVEL_START", pData.LevelMetricsInfo.HCAtLevelStart);
            paramsDict.Add("HC_MIN", pData.LevelMetricsInfo.HCMin);
            paramsDict.Add("HC_AVERAGE", pData.LevelMetricsInfo.HCAverage);
            paramsDict.Add("HC_MAX", pData.LevelMetricsInfo.HCMax);
            paramsDict.Add("HC_AT_LEVEL_END", pData.LevelMetricsInfo.HCAtLevelEnd);

            // These dictionaries already hold strings, so entries are added without conversion.
            // With {"2": "5"}, the result is DEPOT_CAPACITY_PREVALENCE_2 = "5".
            foreach (KeyValuePair<string, string> item in pData.LevelMetricsInfo.DepotCapacityPrevalence)
            {
                paramsDict.Add("DEPOT_CAPACITY_PREVALENCE_" + item.Key, item.Value);
            }

            foreach (KeyValuePair<string, string> item in pData.LevelMetricsInfo.DepotCapacityStorageMin)
            {
                paramsDict.Add("DEPOT_CAPACITY_STORAGE_MIN_" + item.Key, item.Value);
            }

            foreach (KeyValuePair<string, string> item in pData.LevelMetricsInfo.DepotCapacityStorageAverage)
            {
                paramsDict.Add("DEPOT_CAPACITY_STORAGE_AVERAGE_" + item.Key, item.Value);
            }

            foreach (KeyValuePair<string, string> item in pData.LevelMetricsInfo.DepotCapacityStorageMax)
            {
                paramsDict.Add("DEPOT_CAPACITY_STORAGE_MAX_" + item.Key, item.Value);
            }

            foreach (KeyValuePair<string, string> item in pData.LevelMetricsInfo.WarehouseCapacityPrevalence)
            {
                paramsDict.Add("WAREHOUSE_CAPACITY_PREVALENCE_" + item.Key, item.Value);
            }

            foreach (KeyValuePair<string, string> item in pData.LevelMetricsInfo.WarehouseCapacityStorageMin)
            {
                paramsDict.Add("WAREHOUSE_CAPACITY_STORAGE_MIN_" + item.Key, item.Value);
            }

            foreach (KeyValuePair<string, string> item in pData.LevelMetricsInfo.WarehouseCapacityStorageAverage)
            {
                paramsDict.Add("WAREHOUSE_CAPACITY_STORAGE_AVERAGE_" + item.Key, item.Value);
            }

            foreach (KeyValuePair<string, string> item in pData.LevelMetricsInfo.WarehouseCapacityStorageMax)
            {
                paramsDict.Add("WAREHOUSE_CAPACITY_STORAGE_MAX_" + item.Key, item.Value);
            }

            // As with the other dictionaries, rare drops add one RARE_DROP_ITEMS_ key per entry,
            // and an empty dictionary adds nothing.
            foreach (KeyValuePair<string, string> item in pData.LevelMetricsInfo.RareDropItems)
            {
                paramsDict.Add("RARE_DROP_ITEMS_" + item.Key, item.Value);
            }

            // The averages and earned totals below are the remaining fixed keys. Each one appears
            // once no matter how many dictionary entries came before.
            paramsDict.Add("AVERAGE_HOUSE_ORDER_SC", pData.LevelMetricsInfo.AverageHouseOrderSC);
            paramsDict.Add("AVERAGE_HOUSE_ORDER_XP", pData.LevelMetricsInfo.AverageHouseOrderXP);
            paramsDict.Add("AVERAGE_RAILROAD_ORDER_SC", pData.LevelMetricsInfo.AverageRailroadOrderSC);
            paramsDict.Add("AVERAGE_RAILROAD_ORDER_XP", pData.LevelMetricsInfo.AverageRailroadOrderXP);

            paramsDict.Add("SC_EARNED_FROM_HOUSE_ORDERS", pData.LevelMetricsInfo.SCEarnedFromHouseOrders);
            paramsDict.Add("SC_EARNED_FROM_RAILROAD_ORDERS", pData.LevelMetricsInfo.SCEarnedFromRailroadOrders);
            paramsDict.Add("SC_EARNED_FROM_RENT_COLLECTION", pData.LevelMetricsInfo.SCEarnedFromRentCollection);

            paramsDict.Add("XP_EARNED_FROM_HOUSE_ORDERS", pData.LevelMetricsInfo.XPEarnedFromHouseOrders);
            paramsDict.Add("XP_EARNED_FROM_RAILROAD_ORDERS", pData.LevelMetricsInfo.XPEarnedFromRailroadOrders);
            paramsDict.Add("XP_EARNED_FROM_HARVESTING", pData.LevelMetricsInfo.XPEarnedFromProductionGoodHarvesting);
            paramsDict.Add("XP_EARNED_FROM_CONSTRUCTION", pData.LevelMetricsInfo.XPEarnedFromConstruction);
            paramsDict.Add("XP_EARNED_FROM_RESTORATION", pData.LevelMetricsInfo.XPEarnedFromRestoration);
            paramsDict.Add("XP_EARNED_FROM_CLEARABLE", pData.LevelMetricsInfo.XPEarnedFromClearClearable);
            paramsDict.Add("XP_EARNED_FROM_EXPANSION", pData.LevelMetricsInfo.XPEarnedFromMapExpansion);

            // All of this goes out as one LEVEL_UP event carrying the whole assembled dictionary.
            LogEvent("LEVEL_UP", paramsDict);
        }

        /// <summary>
        /// This builds the same five keys as LogEvent_SoftCurrencySpend, and the two differ only in
        /// the event name passed to LogEvent.
        /// </summary>
        public void LogEvent_HardCurrencySpend(HardCurrencySpend pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("PRIMARY_CONTEXT", pData.PrimaryContext);
            paramsDict.Add("SECONDARY_CONTEXT", pData.SecondaryContext);
            paramsDict.Add("CURRENCY_AMOUNT", pData.Currency_Amount.ToString());
            paramsDict.Add("CURRENCY_NAME", pData.Currency_Name);
            paramsDict.Add("AMOUNT_LEFT", pData.Amount_Left.ToString());

            LogEvent("HARD_CURRENCY_SPEND", paramsDict);
        }
        
        /// <summary>
        /// Currency_Amount and Amount_Left are longs sent as decimal text, and the name and context
        /// strings are copied unchanged.
        /// </summary>
        public void LogEvent_SoftCurrencySpend(SoftCurrencySpend pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("PRIMARY_CONTEXT", pData.PrimaryContext);
            paramsDict.Add("SECONDARY_CONTEXT", pData.SecondaryContext);
            paramsDict.Add("CURRENCY_AMOUNT", pData.Currency_Amount.ToString());
            paramsDict.Add("CURRENCY_NAME", pData.Currency_Name);
            paramsDict.Add("AMOUNT_LEFT", pData.Amount_Left.ToString());

            LogEvent("SOFT_CURRENCY_SPEND", paramsDict);
        }
        
        public void LogEvent_AdSeen(AdSeen pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            // Ad_Type is already a string, but calling ToString on it throws
            // NullReferenceException when it is null, so a value must be set.
            paramsDict.Add("AD_TYPE", pData.Ad_Type.ToString());
            paramsDict.Add("TOTAL_VIEWED", pData.Total_Viewed.ToString());

            LogEvent("AD_SEEN", paramsDict);
        }
        
        /// <summary>
        /// This sends only the two context strings, which may be null.
        /// </summary>
        public void LogEvent_SessionFirstAction(Session_FirstAction pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("PRIMARY_CONTEXT", pData.PrimaryContext);
            paramsDict.Add("SECONDARY_CONTEXT", pData.SecondaryContext);

            LogEvent("SESSION_FIRST_ACTION", paramsDict);
        }

        /// <summary>
        /// Session_Length is an int sent as decimal text, next to the two last-action context
        /// strings.
        /// </summary>
        public void LogEvent_SessionEnd(SessionEnd pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("SESSION_LENGTH", pData.Session_Length.ToString());
            paramsDict.Add("LAST_ACTION_PRIMARY_CONTEXT", pData.LastAction_PrimaryContext);
            paramsDict.Add("LAST_ACTION_SECONDARY_CONTEXT", pData.LastAction_SecondaryContext);

            LogEvent("SESSION_END", paramsDict);
        }
        
        /// <summary>
        /// The service goes under the key SERVICE here, while LogEvent_SocialAccountChange uses
        /// SOCIAL_SERVICE for the same kind of field.
        /// </summary>
        public void LogEvent_SocialInviteSent(SocialInviteSent pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("SERVICE", pData.ServiceType);
            paramsDict.Add("NUMBER_FRIENDS", pData.Number_Friends.ToString());
            paramsDict.Add("CONTEXT", pData.Context);
            
            LogEvent("SOCIAL_INVITE_SENT", paramsDict);
        }
        
        public void LogEvent_SocialAccountChange(Social_AccountChange pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            // Calling ToString on the string ServiceType throws NullReferenceException when it is
            // null. ActionPerformed, by contrast, is added directly and may be null.
            paramsDict.Add("SOCIAL_SERVICE", pData.ServiceType.ToString());
            paramsDict.Add("ACTION", pData.ActionPerformed);

            LogEvent("SOCIAL_ACCOUNT_CHANGE", paramsDict);
        }
        
        public void LogEvent_SocialPartyCompleted(SocialPartyCompleted pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("NUMBER_FRIENDS", pData.Number_Friends.ToString());
            paramsDict.Add("NUMBER_STRANGERS", pData.Number_Strangers.ToString());
            // The total is taken from Number_TotalPeople as given and is not computed from friends
            // plus strangers here.
            paramsDict.Add("NUMBER_TOTAL_ATTENDEES", pData.Number_TotalPeople.ToString());

            LogEvent("SOCIAL_PARTY_COMPLETED", paramsDict);
        }
        
        /// <summary>
        /// This sends eleven parameters. COUNT_REMAINING comes from Amount_Remaining, a long, while
        /// COUNT_FOR_SALE and PRICE come from uint fields.
        /// </summary>
        public void LogEvent_SocialItemPlacedForSale(SocialItem_PlacedForSale pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("ITEM", pData.ItemID);
            paramsDict.Add("COUNT_FOR_SALE", pData.Count_ForSale.ToString());
            paramsDict.Add("COUNT_REMAINING", pData.Amount_Remaining.ToString());
            paramsDict.Add("PRICE", pData.Price.ToString());
            // The ratio follows the current culture's decimal separator, just like the other
            // RATIO_MAX_PRICE entries.
            paramsDict.Add("RATIO_MAX_PRICE", pData.MaxPriceRatio.ToString());
            paramsDict.Add("ADVERTISED", pData.Advertised.ToString());
            paramsDict.Add("SPENT_TO_ADVERTISE", pData.SpentToAdvertise.ToString());
            paramsDict.Add("SLOTS_FILLED", pData.Slots_Filled.ToString());
            paramsDict.Add("SLOTS_TOTAL", pData.Slots_Total.ToString());
            paramsDict.Add("INVENTORY_REMAINING", pData.Inventory_Remaining.ToString());
            paramsDict.Add("INVENTORY_CAPACITY", pData.Inventory_Capacity.ToString());

            LogEvent("SOCIAL_ITEM_PLACED_FOR_SALE", paramsDict);
        }
        
        /// <summary>
        /// This uses the same ITEM, COUNT_FOR_SALE, PRICE, RATIO_MAX_PRICE and ADVERTISED keys as
        /// the sale listing, plus inventory fields and the Relationship string.
        /// </summary>
        public void LogEvent_SocialItemPurchased(SocialItemPurchased pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("ITEM", pData.ItemID);
            paramsDict.Add("COUNT_FOR_SALE", pData.Count_ForSale.ToString());
            paramsDict.Add("PRICE", pData.Price.ToString());
            paramsDict.Add("RATIO_MAX_PRICE", pData.MaxPriceRatio.ToString());
            paramsDict.Add("ADVERTISED", pData.Advertised.ToString());
            paramsDict.Add("INVENTORY_REMAINING", pData.Inventory_Remaining.ToString());
            paramsDict.Add("INVENTORY_CAPACITY", pData.Inventory_Capacity.ToString());
            paramsDict.Add("RELATIONSHIP", pData.Relationship);

            LogEvent("SOCIAL_ITEM_PURCHASED", paramsDict);
        }
        
        /// <summary>
        /// Count_ForSale is a long in this struct, but it is still sent under COUNT_FOR_SALE, so a
        /// count of 3 reads as "3" either way.
        /// </summary>
        public void LogEvent_SocialSaleCollected(SocialSaleCollected pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("ITEM", pData.ItemID);
            paramsDict.Add("COUNT_FOR_SALE", pData.Count_ForSale.ToString());
            paramsDict.Add("PRICE", pData.Price.ToString());
            paramsDict.Add("RATIO_MAX_PRICE", pData.MaxPriceRatio.ToString());
            paramsDict.Add("ADVERTISED", pData.Advertised.ToString());
            paramsDict.Add("RELATIONSHIP", pData.Relationship);
            
            LogEvent("SOCIAL_SALE_COLLECTED", paramsDict);
        }
        
        /// <summary>
        /// This sends three strings unchanged, with no conversion, so null values are allowed.
        /// </summary>
        public void LogEvent_SocialHelpAction(SocialHelpAction pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("PRIMARY_CONTEXT", pData.PrimaryContext);
            paramsDict.Add("SECONDARY_CONTEXT", pData.SecondaryContext);
            paramsDict.Add("RELATIONSHIP", pData.Relationship);

            LogEvent("SOCIAL_HELP_ACTION", paramsDict);
        }
        
        /// <summary>
        /// SUCCEEDED becomes "True" or "False", and the three int counts are sent as decimal text.
        /// </summary>
        public void LogEvent_SocialCountryClubTaskCompleted(SocialCountryClub_TaskCompleted pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("SUCCEEDED", pData.Succeeded.ToString());
            paramsDict.Add("PRIMARY_CONTEXT", pData.PrimaryContext);
            paramsDict.Add("SECONDARY_CONTEXT", pData.SecondaryContext);
            paramsDict.Add("TOTAL_TASKS_COMPLETED", pData.TotalTasks_Completed.ToString());
            paramsDict.Add("TOTAL_TASKS_REQUIRED", pData.TotalTasks_Required.ToString());
            paramsDict.Add("SPENT_TO_COMPLETE", pData.Spent_To_Complete.ToString());

            LogEvent("SOCIAL_COUNTRYCLUB_TASK_COMPLETED", paramsDict);
        }

        /// <summary>
        /// TimeRemaining is an int and Count a long, and both are sent as decimal text next to the
        /// item and relationship strings.
        /// </summary>
        public void LogEvent_AirportOrderCompleted(Airport_OrderCompleted pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("TIME_REMAINING", pData.TimeRemaining.ToString());
            paramsDict.Add("ITEM", pData.ItemID);
            paramsDict.Add("COUNT", pData.Count.ToString());
            paramsDict.Add("RELATIONSHIP", pData.Relationship);
            paramsDict.Add("SPENT_TO_COMPLETE", pData.Spent_To_Complete.ToString());

            LogEvent("AIRPORT_ORDER_COMPLETED", paramsDict);
        }
        
        /// <summary>
        /// All five fields are numbers converted with ToString, so this method has no null-value
        /// case.
        /// </summary>
        public void LogEvent_AirportFullCargoCompleted(Airport_FullCargo_Completed pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("TIME_REMAINING", pData.Time_Remaining.ToString());
            paramsDict.Add("TOTAL_NUMBER_ORDERS", pData.Total_Number_Orders.ToString());
            paramsDict.Add("NUM_LIFETIME_SHIPMENTS", pData.Num_Lifetime_Shipments.ToString());
            paramsDict.Add("NUM_HELPED", pData.NumHelped.ToString());
            paramsDict.Add("SPENT_TO_COMPLETE", pData.Spent_To_Complete.ToString());

            LogEvent("AIRPORT_FULLCARGO_COMPLETED", paramsDict);
        }
        
        /// <summary>
        /// STRUCTURE_TYPE and STRUCTURE_ID are copied as given, while the owned count and spend
        /// become text.
        /// </summary>
        public void LogEvent_StructureBuilt(StructureBuilt pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("STRUCTURE_TYPE", pData.StructureType);
            paramsDict.Add("STRUCTURE_ID", pData.StructureID);
            paramsDict.Add("NUMBER_OWNED", pData.Number_Owned.ToString());
            paramsDict.Add("SPENT_TO_COMPLETE", pData.Spent_To_Complete.ToString());

            LogEvent("STRUCTURE_BUILT", paramsDict);
        }
        
        /// <summary>
        /// The keys match LogEvent_StructureBuilt apart from NEW_LEVEL, and the string fields come
        /// from Structure_Type and Structure_ID.
        /// </summary>
        public void LogEvent_StructureUpgraded(StructureUpgraded pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("STRUCTURE_TYPE", pData.Structure_Type);
            paramsDict.Add("STRUCTURE_ID", pData.Structure_ID);
            paramsDict.Add("NEW_LEVEL", pData.New_Level.ToString());
            paramsDict.Add("SPENT_TO_COMPLETE", pData.Spent_To_Complete.ToString());

            LogEvent("STRUCTURE_UPGRADED", paramsDict);
        }
        
        /// <summary>
        /// The lifetime count and spend are longs sent as decimal text.
        /// </summary>
        public void LogEvent_ClearableCleared(Clearable_Cleared pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("CLEARABLE_ID", pData.ClearableID);
            paramsDict.Add("NUM_LIFETIME_CLEARABLES", pData.Num_LifetimeClearables.ToString());
            paramsDict.Add("SPENT_TO_COMPLETE", pData.Spent_To_Complete.ToString());

            LogEvent("CLEARABLE_CLEARED", paramsDict);
        }
        
        /// <summary>
        /// Expansion_ID is an int, so it is converted with ToString here, unlike the string IDs in
        /// the other methods.
        /// </summary>
        public void LogEvent_LandExpansionPurchased(Land_Expansion_Purchased pData)
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            paramsDict.Add("EXPANSION_ID", pData.Expansion_ID.ToString());
            paramsDict.Add("NUM_LIFETIME_EXPANSIONS", pData.Num_Lifetime_Expansions.ToString());
            paramsDict.Add("SPENT_TO_COMPLETE", pData.Spent_To_Complete.ToString());

            LogEvent("LAND_EXPANSION_PURCHASED", paramsDict);
        }
        
        /// <summary>
        /// This takes no input and sends PLAYER_ENGAGED with an empty, non-null dictionary rather
        /// than null.
        /// </summary>
        public void LogEvent_PlayerEngaged()
        {
            Dictionary<string, string> paramsDict = new Dictionary<string, string>();

            LogEvent("PLAYER_ENGAGED", paramsDict);
        }
    }
}
