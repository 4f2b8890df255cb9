/*
 * Holds the fixed string labels that analytics code reports. The first group is primary and
 * secondary context labels for purchases, rushes, sales, ads, social actions and first actions.
 * The second group is small value sets for structure types, relationships and social actions. The
 * last and largest group is tutorial step identifiers, grouped by level and by conditional
 * sequence. Every member is a public const string, so the class keeps no state and needs no setup
 * or call order. Contexts are usually declared in Primary/Secondary pairs, and many secondary
 * values carry a literal "<NAME>" or "<VALUE>" token.
 */
using System;

namespace Game
{
    /// <summary>
    /// C# const fields are implicitly static, so these are read as AnalyticsValues.Name and never
    /// through an instance. Their values are copied into the code that uses them when that code
    /// compiles. Changing a value here only reaches code in another assembly once that assembly is
    /// rebuilt, and the old text keeps being sent until then.
    /// </summary>
    public class AnalyticsValues
    {
        #region Events
        #region Page Context
        /// <summary>
        /// These three dice-roll labels send a short PascalCase word with no placeholder. The name
        /// alone says which dice-roll purchase took place, so callers pass them as they are.
        /// </summary>
        public const string MTXProductPurchased_PrimaryContext_DiceRoll_AdditionalChanceScratcher = "AdditionalChanceScratcher";
        public const string MTXProductPurchased_PrimaryContext_DiceRoll_AdditionalChest = "AdditionalChest";
        public const string MTXProductPurchased_PrimaryContext_DiceRoll_RushRoll = "RushRoll";
        /// <summary>
        /// Among the shown values, this is the only one that contains spaces. Any downstream step
        /// that splits, matches or builds keys on whitespace-free tokens has to allow for the
        /// spaced form "Free Parking Car Reward Locked".
        /// </summary>
        public const string MTXProductPurchased_PrimaryContext_FreeParkingCarRewardLocked = "Free Parking Car Reward Locked";

        /// <summary>
        /// The name carries an infix, MissingResources or Purchase, that the value does not.
        /// "PersonPlacement", "SaveYourStreak" and "Party" are the only text sent, so any grouping
        /// by that infix has to come from the name on the calling side.
        /// </summary>
        public const string MTXProductPurchased_SecondaryContext_MissingResources_PersonPlacement = "PersonPlacement";
        public const string MTXProductPurchased_SecondaryContext_Purchase_SaveYourStreak = "SaveYourStreak";
        public const string MTXProductPurchased_SecondaryContext_MissingResources_Party = "Party";

        /// <summary>
        /// The primary and secondary session-start labels have the same text. A report that tells
        /// the two fields apart must do so by which field the value landed in, not by its content.
        /// </summary>
        public const string PrimaryContext_SessionStart = "SessionStarted";
        public const string SecondaryContext_SessionStart = "SessionStarted";

        /// <summary>
        /// The emitted text is "RushedUpgradeTrashTimer", not the wording of the constant name.
        /// Searches of collected data must use the value.
        /// </summary>
        public const string PrimaryContext_RushedBuildingUpgradeTimer = "RushedUpgradeTrashTimer";

        public const string PrimaryContext_PurchasedAd = "PurchasedAd";
        /// <summary>
        /// The literal token "&lt;NAME&gt;" is part of the string. Nothing in this class fills it
        /// in, so any substitution is left to the code that uses the constant. Without that step
        /// the placeholder itself is what gets reported, for example "SaleResource:&lt;NAME&gt;"
        /// rather than a real resource name.
        /// </summary>
        public const string SecondaryContext_PurchasedAd = "SaleResource:<NAME>";

        /// <summary>
        /// No secondary constant is declared alongside this primary label, unlike its neighbours.
        /// Code reporting a rushed construction has to supply its own secondary text or send none.
        /// </summary>
        public const string PrimaryContext_RushedConstruction = "RushedBuilding";
        public const string PrimaryContext_RushedProduction = "RushedProduction";
        /// <summary>
        /// The secondary labels follow a "Prefix:&lt;NAME&gt;" shape. With a resource called Wood,
        /// for example, substituting the token would give "ResourceRushed:Wood". Keeping the
        /// colon-separated prefix lets the rushed item be read back out of the secondary field.
        /// </summary>
        public const string SecondaryContext_RushedProduction = "ResourceRushed:<NAME>";

        public const string PrimaryContext_ExpandQueue = "IncreasedProductionQueue";
        /// <summary>
        /// This secondary label names the building whose queue grew. It has the same text as the
        /// paint-job secondary label, "Building:&lt;NAME&gt;", so the primary label is what
        /// separates the two.
        /// </summary>
        public const string SecondaryContext_ExpandQueue = "Building:<NAME>";

        public const string PrimaryContext_PlacedForSale = "ItemPlacedForSale";
        /// <summary>
        /// "Resource:&lt;NAME&gt;" is the text of five different secondary constants: placed for
        /// sale, storage, expansion, purchased sale and collected sale. A secondary value on its
        /// own cannot show which action produced it; it must be read together with its primary
        /// label.
        /// </summary>
        public const string SecondaryContext_PlacedForSale = "Resource:<NAME>";

        public const string PrimaryContext_PurchasedSlot = "PurchasedSaleSlot";
        /// <summary>
        /// Like the session-start pair, the primary and secondary labels for a purchased sale slot
        /// have identical text and carry no placeholder.
        /// </summary>
        public const string SecondaryContext_PurchasedSlot = "PurchasedSaleSlot";
        
        /// <summary>
        /// This one primary label is shared by four secondary variants and by the PersonPlacement
        /// and Party labels declared earlier. The secondary value is what tells the kind of
        /// missing-resource purchase apart.
        /// </summary>
        public const string PrimaryContext_PurchasedMissingResources = "PurchasedMissingResources";
        public const string SecondaryContext_MissingResources_Clearable = "ClearableTool:<NAME>";
        public const string SecondaryContext_MissingResources_Interactive = "InteractiveResource:<NAME>";
        public const string SecondaryContext_MissingResources_PurchasedOffering = "PurchasedOffering:<NAME>";
        /// <summary>
        /// Unlike the other three variants above it, this secondary label has no "&lt;NAME&gt;"
        /// token. It is sent as the complete string.
        /// </summary>
        public const string SecondaryContext_MissingResources_FilledParcel = "FilledParcelShipment";

        /// <summary>
        /// The storage and expansion purchase pairs both use "Resource:&lt;NAME&gt;" as the
        /// secondary label. Their primary labels are different, and those are what distinguish
        /// them.
        /// </summary>
        public const string PrimaryContext_PurchasedStorageResource = "PurchasedStorageResource";
        public const string SecondaryContext_PurchasedStorageResource = "Resource:<NAME>";

        public const string PrimaryContext_PurchasedExpansionResource = "PurchasedExpansionResource";
        public const string SecondaryContext_PurchasedExpansionResource = "Resource:<NAME>";

        /// <summary>
        /// The extra-roll and extra-scratch pairs each repeat the primary text as the secondary
        /// value, so neither secondary adds information beyond its primary.
        /// </summary>
        public const string PrimaryContext_PurchasedExtraRoll = "PurchasedExtraRoll";
        public const string SecondaryContext_PurchasedExtraRoll = "PurchasedExtraRoll";

        public const string PrimaryContext_PurchasedExtraScratch = "PurchasedExtraScratch";
        public const string SecondaryContext_PurchasedExtraScratch = "PurchasedExtraScratch";

        /// <summary>
        /// The placeholder prefix here is "OrderContext", so a caller substituting a name produces
        /// text such as "OrderContext:" followed by that name.
        /// </summary>
        public const string PrimaryContext_RushedOrder = "RushedOrder";
        public const string SecondaryContext_RushedOrder = "OrderContext:<NAME>";

        /// <summary>
        /// The value says "PurchasedPaintJob" while the name says BuildingArt. Downstream data
        /// carries only the value, so queries must match that text.
        /// </summary>
        public const string PrimaryContext_PurchasedBuildingArt = "PurchasedPaintJob";
        public const string SecondaryContext_PurchasedBuildingArt = "Building:<NAME>";

        /// <summary>
        /// The value is the general "PurchasedObject", while the secondary label narrows it with
        /// the "Card:" prefix. The card detail appears only in the secondary field.
        /// </summary>
        public const string PrimaryContext_PurchasedCard = "PurchasedObject";
        public const string SecondaryContext_PurchasedCard = "Card:<NAME>";

        /// <summary>
        /// The primary label for placing an interactive person is paired with a
        /// "Person:&lt;NAME&gt;" secondary. The first-action placed-person pair further down uses
        /// the same secondary text.
        /// </summary>
        public const string PrimaryContext_PlacedInteractivePerson = "PlacedInteractivePerson";
        public const string SecondaryContext_PlacedInteractivePerson = "Person:<NAME>";

        /// <summary>
        /// Restoring a landmark and clearing a clearable each pair a primary verb with a typed
        /// "&lt;NAME&gt;" secondary: "Landmark:" here and "Clearable:" just below.
        /// </summary>
        public const string PrimaryContext_RestoredLandmark = "RestoredLandmark";
        public const string SecondaryContext_RestoredLandmark = "Landmark:<NAME>";

        public const string PrimaryContext_ClearedClearable = "ClearedClearable";
        public const string SecondaryContext_ClearedClearable = "Clearable:<NAME>";

        /// <summary>
        /// Purchasing and collecting a sale share the "Resource:&lt;NAME&gt;" secondary text, so
        /// the primary label is the only thing that separates a buyer-side event from a
        /// collector-side one.
        /// </summary>
        public const string PrimaryContext_PurchasedSale = "PurchasedSale";
        public const string SecondaryContext_PurchasedSale = "Resource:<NAME>";

        public const string PrimaryContext_CollectedSale = "CollectedSale";
        public const string SecondaryContext_CollectedSale = "Resource:<NAME>";

        public const string PrimaryContext_ExpandedLand = "ExpandedLand";
        /// <summary>
        /// This is the only secondary label that uses a "&lt;VALUE&gt;" token instead of
        /// "&lt;NAME&gt;". Code that substitutes placeholders by searching for "&lt;NAME&gt;" would
        /// leave this one unchanged.
        /// </summary>
        public const string SecondaryContext_ExpandedLand = "ExpansionID:<VALUE>";

        /// <summary>
        /// The emitted primary text is "ViewedAd". Its two secondary values, "Video" and "Banner",
        /// are plain words with no placeholder, and they pick the ad format.
        /// </summary>
        public const string PrimaryContext_AdWatched = "ViewedAd";
        public const string SecondaryContext_AdWatched_Video = "Video";
        public const string SecondaryContext_AdWatched_Banner = "Banner";
        
        /// <summary>
        /// The social-account secondary label uses a "Social:" prefix with the name token.
        /// </summary>
        public const string PrimaryContext_SocialAccountChanged = "SocialAccountChanged";
        public const string SecondaryContext_SocialAccountChanged = "Social:<NAME>";

        /// <summary>
        /// The party-completed and help-completed pairs take "Building:" and "World:" prefixes
        /// respectively. "Building:&lt;NAME&gt;" is also the text used for queue expansion and
        /// paint jobs.
        /// </summary>
        public const string PrimaryContext_SocialPartyCompleted = "SocialPartyCompleted";
        public const string SecondaryContext_SocialPartyCompleted = "Building:<NAME>";

        public const string PrimaryContext_HelpCompleted = "HelpCompleted";
        public const string SecondaryContext_HelpCompleted = "World:<NAME>";

        /// <summary>
        /// The airport-order pair repeats one string in both fields and has no placeholder.
        /// </summary>
        public const string PrimaryContext_AirportOrderCompleted = "AirportOrderCompleted";
        public const string SecondaryContext_AirportOrderCompleted = "AirportOrderCompleted";

        #endregion
        
        #region First Action Stats
        /// <summary>
        /// The first-action labels describe the player's first interaction of some kind. Several
        /// names say Clicked or Click while the values say "Tapped", so the sent text does not
        /// follow the constant names word for word.
        /// </summary>
        public const string PrimaryContext_FirstAction_ClickedObject = "TappedObject";
        public const string SecondaryContext_FirstAction_ClickedObject = "Object:<NAME>";

        public const string PrimaryContext_FirstAction_PlacePerson = "PlacedPerson";
        public const string SecondaryContext_FirstAction_PlacePerson = "Person:<NAME>";

        /// <summary>
        /// The value is the progressive "PlacingObject", whereas the neighbouring labels use past
        /// tense, such as "PlacedPerson" and "PlacedCard". Exact-match queries must use this form.
        /// </summary>
        public const string PrimaryContext_FirstAction_PlaceObject = "PlacingObject";
        public const string SecondaryContext_FirstAction_PlaceObject = "Object:<NAME>";

        public const string PrimaryContext_FirstAction_ClickedPerson = "TappedPerson";
        public const string SecondaryContext_FirstAction_ClickedPerson = "Person:<NAME>";

        public const string PrimaryContext_FirstAction_InteractedObject = "InteractedWithObject";
        public const string SecondaryContext_FirstAction_InteractedObject = "Object:<NAME>";

        /// <summary>
        /// The ship and train labels put "Tapped" first in the value even though the names end in
        /// Click. Their secondaries use "Ship:" and "Train:" prefixes.
        /// </summary>
        public const string PrimaryContext_FirstAction_ShipClick = "TappedShip";
        public const string SecondaryContext_FirstAction_ShipClick = "Ship:<NAME>";

        public const string PrimaryContext_FirstAction_RestoreBuilding = "RestoredBuilding";
        public const string SecondaryContext_FirstAction_RestoreBuilding = "Building:<NAME>";

        public const string PrimaryContext_FirstAction_TrainClick = "TappedTrain";
        public const string SecondaryContext_FirstAction_TrainClick = "Train:<NAME>";

        public const string PrimaryContext_FirstAction_PlaceCard = "PlacedCard";
        public const string SecondaryContext_FirstAction_PlaceCard = "Card:<NAME>";

        /// <summary>
        /// The zone label sends "TappedZone" with a "Zone:&lt;NAME&gt;" secondary, keeping the same
        /// primary verb plus typed secondary layout as the others.
        /// </summary>
        public const string PrimaryContext_FirstAction_ZoneClicker = "TappedZone";
        public const string SecondaryContext_FirstAction_ZoneClicker = "Zone:<NAME>";

        /// <summary>
        /// The CollectedDoober and RolledDice pairs repeat the primary text as the secondary and
        /// carry no placeholder.
        /// </summary>
        public const string PrimaryContext_FirstAction_CollectDoober = "CollectedDoober";
        public const string SecondaryContext_FirstAction_CollectDoober = "CollectedDoober";

        public const string PrimaryContext_FirstAction_ClickedCar = "TappedCar";
        public const string SecondaryContext_FirstAction_ClickedCar = "Car:<NAME>";

        public const string PrimaryContext_FirstAction_DiceRoll = "RolledDice";
        public const string SecondaryContext_FirstAction_DiceRoll = "RolledDice";

        #region First Stats Values

        /// <summary>
        /// These structure-type values match the suffix of each constant name. The spaces that line
        /// up the declarations sit outside the quotes, so they do not change the values.
        /// </summary>
        public const string StructureType_House =                           "House";
        public const string StructureType_Hotel =                           "Hotel";
        public const string StructureType_Utility =                         "Utility";
        public const string StructureType_Production =                      "Production";
        public const string StructureType_InteractiveDecoration =           "InteractiveDecoration";
        public const string StructureType_Decoration =                      "Decoration";
        public const string StructureType_Penny =                           "Penny";
        #endregion //First Stats Values
        #endregion

        #region Social Events

        #region Social Values
        /// <summary>
        /// These four relationship values are plain words with no placeholder, and each value
        /// matches its name suffix.
        /// </summary>
        public const string Relationship_Self =                             "Self";
        public const string Relationship_NPC =                              "NPC";
        public const string Relationship_Friend =                           "Friend";
        public const string Relationship_Stranger =                         "Stranger";
        #endregion //Social Values

        #region Social Actions
        /// <summary>
        /// The first two social actions send their own names. InviteFriends_Social sends
        /// "SocialMenu" instead, so data about friend invites has to be filtered by that text.
        /// </summary>
        public const string SocialAction_LoggedIn =                         "LoggedIn";
        public const string SocialAction_LoggedOut =                        "LoggedOut";
        public const string SocialAction_InviteFriends_Social =             "SocialMenu";
        #endregion //Social Actions
        #endregion // Social Events

        #region Tutorial

        #region Introduction Tilt

        /// <summary>
        /// Each tutorial step value has the form level, a hyphen, a four-digit step and then a
        /// descriptive suffix, and the constant name repeats this with an underscore in place of
        /// the hyphen. For example, TutorialStep_01_0010_IntroMovieStart becomes
        /// "01-0010_IntroMovieStart". Because the step is zero-padded, an ordinal string sort keeps
        /// numeric order within a level: comparing "01-0290_..." with "01-0380_..." first differs
        /// at '2' against '3', so 0290 comes first.
        /// </summary>
        public const string TutorialStep_01_0010_IntroMovieStart = "01-0010_IntroMovieStart";
        public const string TutorialStep_01_0020_IntroMoviePanning = "01-0020_IntroMoviePanning";
        public const string TutorialStep_01_0021_IntroMovieText001 = "01-0021_IntroMovieText001";
        public const string TutorialStep_01_0022_IntroMovieText002 = "01-0022_IntroMovieText002";
        public const string TutorialStep_01_0023_IntroMovieText003 = "01-0023_IntroMovieText003";
        public const string TutorialStep_01_0024_IntroMovieText004 = "01-0024_IntroMovieText004";
        public const string TutorialStep_01_0025_IntroMovieText005 = "01-0025_IntroMovieText005";
        public const string TutorialStep_01_0030_IntroMovieDeskPhoto = "01-0030_IntroMovieDeskPhoto";
        public const string TutorialStep_01_0040_IntroMovieEnd = "01-0040_IntroMovieEnd";
        #endregion
        #region Flying In Overview
        
        /// <summary>
        /// The fly-in tour steps continue the level-01 numbering in tens, from 0050 to 0140, after
        /// the intro movie block that ended at 0040.
        /// </summary>
        public const string TutorialStep_01_0050_FTUEFlyIn = "01-0050_FTUEFlyIn";
        public const string TutorialStep_01_0060_TourStart = "01-0060_TourStart";
        public const string TutorialStep_01_0070_DialogueAuctionHouse = "01-0070_DialogueAuctionHouse";
        public const string TutorialStep_01_0080_DialogueRailroad = "01-0080_DialogueRailroad";
        public const string TutorialStep_01_0090_DialogueMonopolyIsland = "01-0090_DialogueMonopolyIsland";
        public const string TutorialStep_01_0100_DialogueHomes = "01-0100_DialogueHomes";
        public const string TutorialStep_01_0110_DialogueImproving = "01-0110_DialogueImproving";
        public const string TutorialStep_01_0120_DialogueCoin = "01-0120_DialogueCoin";
        /// <summary>
        /// The coin-collection step at 0130 is the only action step in this group that is not a
        /// dialogue or tour start or end.
        /// </summary>
        public const string TutorialStep_01_0130_CollectGoldCoin = "01-0130_CollectGoldCoin";
        public const string TutorialStep_01_0140_TourEnd = "01-0140_TourEnd";
        #endregion
        #region Your first building
        
        public const string TutorialStep_01_0150_FirstHouseStart = "01-0150_FirstHouseStart";
        /// <summary>
        /// The suffix "DismissDialogue" appears under many different step numbers, for example
        /// 01-0160, 01-0220 and 01-0250. Only the level and step prefix make each value unique, so
        /// code that keys on the suffix alone would merge unrelated steps.
        /// </summary>
        public const string TutorialStep_01_0160_DismissDialogue = "01-0160_DismissDialogue";
        public const string TutorialStep_01_0170_OpenVaultFirstHouse = "01-0170_OpenVaultFirstHouse";
        public const string TutorialStep_01_0180_DragFromVaultFirstHouse = "01-0180_DragFromVaultFirstHouse";
        public const string TutorialStep_01_0190_BuyFirstHouse = "01-0190_BuyFirstHouse";
        public const string TutorialStep_01_0200_RushFirstHouse = "01-0200_RushFirstHouse";
        public const string TutorialStep_01_0210_UnwrapFirstHouse = "01-0210_UnwrapFirstHouse";
        public const string TutorialStep_01_0220_DismissDialogue = "01-0220_DismissDialogue";
        public const string TutorialStep_01_0230_FirstHouseComplete = "01-0230_FirstHouseComplete";
        #endregion
        #region First seeds you harvest

        /// <summary>
        /// The harvest-seed group runs from 0240 to 0290, and its animation open and close steps
        /// sit between the dialogue and the harvest action.
        /// </summary>
        public const string TutorialStep_01_0240_HarvestSeedStart = "01-0240_HarvestSeedStart";
        public const string TutorialStep_01_0250_DismissDialogue = "01-0250_DismissDialogue";
        public const string TutorialStep_01_0260_HarvestAnimationOpen = "01-0260_HarvestAnimationOpen";
        public const string TutorialStep_01_0270_HarvestAnimationClose = "01-0270_HarvestAnimationClose";
        public const string TutorialStep_01_0280_HarvestSeeds = "01-0280_HarvestSeeds";
        public const string TutorialStep_01_0290_HarvestSeedEnd = "01-0290_HarvestSeedEnd";
        #endregion
        #region Your first functional building
        
        /// <summary>
        /// Level-01 numbering jumps from 0290 to 0380 here. Step numbers are not contiguous, so
        /// code must not find a following step by adding 10 to the current one.
        /// </summary>
        public const string TutorialStep_01_0380_WaterWorksStart = "01-0380_WaterWorksStart";
        public const string TutorialStep_01_0390_DismissDialogue = "01-0390_DismissDialogue";
        public const string TutorialStep_01_0400_OpenVaultWaterWorks = "01-0400_OpenVaultWaterWorks";
        public const string TutorialStep_01_0410_DragFromVaultWaterWorks = "01-0410_DragFromVaultWaterWorks";
        public const string TutorialStep_01_0420_BuyWaterWorks = "01-0420_BuyWaterWorks";
        public const string TutorialStep_01_0430_DismissDialogue = "01-0430_DismissDialogue";
        public const string TutorialStep_01_0440_RushWaterWorks = "01-0440_RushWaterWorks";
        public const string TutorialStep_01_0450_UnwrapWaterWorks = "01-0450_UnwrapWaterWorks";
        public const string TutorialStep_01_0460_WaterWorksEnd = "01-0460_WaterWorksEnd";
        #endregion
        #region Collecting water
        
        /// <summary>
        /// The three numbered collect steps, 0480 to 0500, each have their own identifier, so each
        /// collection can be reported separately.
        /// </summary>
        public const string TutorialStep_01_0470_CollectWaterStart = "01-0470_CollectWaterStart";
        public const string TutorialStep_01_0480_CollectWater1 = "01-0480_CollectWater1";
        public const string TutorialStep_01_0490_CollectWater2 = "01-0490_CollectWater2";
        public const string TutorialStep_01_0500_CollectWater3 = "01-0500_CollectWater3";
        public const string TutorialStep_01_0510_CollectWaterEnd = "01-0510_CollectWaterEnd";
        #endregion
        #region Watering your fields
        
        /// <summary>
        /// The water-fields group opens and closes a seed animation, then reports a field tap and
        /// three separate watering steps before its dialogue and end.
        /// </summary>
        public const string TutorialStep_01_0520_WaterFieldsStart = "01-0520_WaterFieldsStart";
        public const string TutorialStep_01_0530_DismissDialogue = "01-0530_DismissDialogue";
        public const string TutorialStep_01_0540_OpenSeedAnimation = "01-0540_OpenSeedAnimation";
        public const string TutorialStep_01_0550_CloseSeedAnimation = "01-0550_CloseSeedAnimation";
        public const string TutorialStep_01_0560_TapField = "01-0560_TapField";
        public const string TutorialStep_01_0570_WaterField1 = "01-0570_WaterField1";
        public const string TutorialStep_01_0580_WaterField2 = "01-0580_WaterField2";
        public const string TutorialStep_01_0590_WaterField3 = "01-0590_WaterField3";
        public const string TutorialStep_01_0600_DismissDialogue = "01-0600_DismissDialogue";
        public const string TutorialStep_01_0610_WaterFieldsEnd = "01-0610_WaterFieldsEnd";
        #endregion
        #region Neighbors and orders
        
        /// <summary>
        /// The order steps are named FulfillHouseOrder1 and then FulfillOrder2. The value text
        /// follows each name exactly, so the two suffixes are not parallel.
        /// </summary>
        public const string TutorialStep_01_0620_HouseOrdersStart = "01-0620_HouseOrdersStart";
        public const string TutorialStep_01_0630_DismissDialogue = "01-0630_DismissDialogue";
        public const string TutorialStep_01_0640_OpenFirstHouseMenu1 = "01-0640_OpenFirstHouseMenu1";
        public const string TutorialStep_01_0650_FulfillHouseOrder1 = "01-0650_FulfillHouseOrder1";
        public const string TutorialStep_01_0660_DismissDialogue = "01-0660_DismissDialogue";
        public const string TutorialStep_01_0670_OpenFirstHouseMenu2 = "01-0670_OpenFirstHouseMenu2";
        public const string TutorialStep_01_0680_FulfillOrder2 = "01-0680_FulfillOrder2";
        public const string TutorialStep_01_0690_HouseOrdersEnd = "01-0690_HouseOrdersEnd";
        #endregion

        #region Level 2 - nursery
        
        /// <summary>
        /// Levels use a two-digit zero-padded prefix. "02-0010_..." sorts after every "01-..."
        /// value because the second character '2' is greater than '1'. Each of levels 02 through 07
        /// begins with a LevelUpTo Start and End pair at steps 0010 and 0020.
        /// </summary>
        public const string TutorialStep_02_0010_LevelUpTo2Start = "02-0010_LevelUpTo2Start";
        public const string TutorialStep_02_0020_LevelUpTo2End = "02-0020_LevelUpTo2End";

        public const string TutorialStep_02_0030_BuildNurseryStart = "02-0030_BuildNurseryStart";
        public const string TutorialStep_02_0040_DismissDialogue = "02-0040_DismissDialogue";
        public const string TutorialStep_02_0050_OpenVaultNursery = "02-0050_OpenVaultNursery";
        public const string TutorialStep_02_0060_DragFromVaultNursery = "02-0060_DragFromVaultNursery";
        public const string TutorialStep_02_0070_BuyNursery = "02-0070_BuyNursery";
        public const string TutorialStep_02_0080_BuildNursery = "02-0080_BuildNursery";
        public const string TutorialStep_02_0090_BuildNurseryEnd = "02-0090_BuildNurseryEnd";

        public const string TutorialStep_02_0100_HarvestPlantsStart = "02-0100_HarvestPlantsStart";
        public const string TutorialStep_02_0110_OpenNursery = "02-0110_OpenNursery";
        public const string TutorialStep_02_0120_QueuePlants = "02-0120_QueuePlants";
        public const string TutorialStep_02_0130_RushPlants = "02-0130_RushPlants";
        public const string TutorialStep_02_0140_Harvest1Plants = "02-0140_Harvest1Plants";
        public const string TutorialStep_02_0150_HarvestPlantsEnd = "02-0150_HarvestPlantsEnd";

        public const string TutorialStep_02_0160_HouseOrderPlantStart = "02-0160_HouseOrderPlantStart";
        public const string TutorialStep_02_0170_DismissDialogue = "02-0170_DismissDialogue";
        public const string TutorialStep_02_0180_OpenFirstHouseMenu3 = "02-0180_OpenFirstHouseMenu3";
        public const string TutorialStep_02_0190_FulfillHouseOrder3 = "02-0190_FulfillHouseOrder3";
        public const string TutorialStep_02_0200_HouseOrderPlantEnd = "02-0200_HouseOrderPlantEnd";
        #endregion
        #region Level 3 - electric co & flowers

        /// <summary>
        /// Level 03 follows the same level-up, build, collect and upgrade layout, with steps
        /// numbered from 0010 to 0280.
        /// </summary>
        public const string TutorialStep_03_0010_LevelUpTo3Start = "03-0010_LevelUpTo3Start";
        public const string TutorialStep_03_0020_LevelUpTo3End = "03-0020_LevelUpTo3End";

        public const string TutorialStep_03_0030_ElectricCompanyStart = "03-0030_ElectricCompanyStart";
        public const string TutorialStep_03_0040_DismissDialogue = "03-0040_DismissDialogue";
        public const string TutorialStep_03_0050_OpenVaultElectricCompany = "03-0050_OpenVaultElectricCompany";
        /// <summary>
        /// Step 0055 sits between 0050 and 0060. Using four digits in steps of ten leaves room to
        /// insert steps later without renumbering, and padding keeps "0055" correctly ordered as a
        /// string.
        /// </summary>
        public const string TutorialStep_03_0055_DragFromVaultElectricCompany = "03-0055_DragFromVaultElectricCompany";
        public const string TutorialStep_03_0060_BuyElectricCompany = "03-0060_BuyElectricCompany";
        public const string TutorialStep_03_0070_BuildElectricCompany = "03-0070_BuildElectricCompany";
        public const string TutorialStep_03_0080_ElectricCompanyEnd = "03-0080_ElectricCompanyEnd";

        public const string TutorialStep_03_0090_BuildFlowerFieldStart = "03-0090_BuildFlowerFieldStart";
        public const string TutorialStep_03_0100_DismissDialogue = "03-0100_DismissDialogue";
        /// <summary>
        /// The two flower-field builds repeat the open, drag and build sequence with suffixes 1 and
        /// 2. The drag steps use the inserted numbers 0115 and 0135.
        /// </summary>
        public const string TutorialStep_03_0110_OpenVaultFlowerField1 = "03-0110_OpenVaultFlowerField1";
        public const string TutorialStep_03_0115_DragFromVaultFlowerField1 = "03-0115_DragFromVaultFlowerField1";
        public const string TutorialStep_03_0120_BuildFlowerField1 = "03-0120_BuildFlowerField1";
        public const string TutorialStep_03_0130_OpenVaultFlowerField2 = "03-0130_OpenVaultFlowerField2";
        public const string TutorialStep_03_0135_DragFromVaultFlowerField2 = "03-0135_DragFromVaultFlowerField2";
        public const string TutorialStep_03_0140_BuildFlowerField2 = "03-0140_BuildFlowerField2";
        public const string TutorialStep_03_0150_BuildFlowerFieldEnd = "03-0150_BuildFlowerFieldEnd";

        /// <summary>
        /// The three electricity collections each have their own numbered step, as the water
        /// collections in level 01 do.
        /// </summary>
        public const string TutorialStep_03_0160_CollectElectricityStart = "03-0160_CollectElectricityStart";
        public const string TutorialStep_03_0170_CollectElectricity1 = "03-0170_CollectElectricity1";
        public const string TutorialStep_03_0180_CollectElectricity2 = "03-0180_CollectElectricity2";
        public const string TutorialStep_03_0190_CollectElectricity3 = "03-0190_CollectElectricity3";
        public const string TutorialStep_03_0200_CollectElectricityEnd = "03-0200_CollectElectricityEnd";

        public const string TutorialStep_03_0210_QueueSoilStart = "03-0210_QueueSoilStart";
        public const string TutorialStep_03_0220_Queue1Soil = "03-0220_Queue1Soil";
        public const string TutorialStep_03_0230_QueueSoilEnd = "03-0230_QueueSoilEnd";

        /// <summary>
        /// The depot upgrade ends with a "TapGODepot" step, and the warehouse upgrade in level 05
        /// mirrors it with "TapGOWarehouse".
        /// </summary>
        public const string TutorialStep_03_0240_UpgradeDepotStart = "03-0240_UpgradeDepotStart";
        public const string TutorialStep_03_0250_TapDepot = "03-0250_TapDepot";
        public const string TutorialStep_03_0260_TapUpgradeDepot = "03-0260_TapUpgradeDepot";
        public const string TutorialStep_03_0270_TapGODepot = "03-0270_TapGODepot";
        public const string TutorialStep_03_0280_UpgradeDepotEnd = "03-0280_UpgradeDepotEnd";
        #endregion
        #region Level 4 - naming your town & mailbox

        public const string TutorialStep_04_0010_LevelUpTo4Start = "04-0010_LevelUpTo4Start";
        public const string TutorialStep_04_0020_LevelUpTo4End = "04-0020_LevelUpTo4End";

        public const string TutorialStep_04_0030_NameYourTownStart = "04-0030_NameYourTownStart";
        public const string TutorialStep_04_0040_DismissDialogue = "04-0040_DismissDialogue";
        public const string TutorialStep_04_0050_ConfirmTownName = "04-0050_ConfirmTownName";
        public const string TutorialStep_04_0060_NameYourTownEnd = "04-0060_NameYourTownEnd";

        /// <summary>
        /// The "InvestInMailboxEnd" step is numbered 0160, but the close-message and close-mailbox
        /// steps come after it at 0170 and 0180. A step whose suffix ends in End is therefore not
        /// always the highest number in its group.
        /// </summary>
        public const string TutorialStep_04_0070_InvestInMailboxStart = "04-0070_InvestInMailboxStart";
        public const string TutorialStep_04_0080_DismissDialogue = "04-0080_DismissDialogue";
        /// <summary>
        /// TapMailbox occurs twice in this group, at 0090 and 0140. The step numbers keep the two
        /// values distinct.
        /// </summary>
        public const string TutorialStep_04_0090_TapMailbox = "04-0090_TapMailbox";
        public const string TutorialStep_04_0100_InvestInMailbox = "04-0100_InvestInMailbox";
        public const string TutorialStep_04_0110_RushMailbox = "04-0110_RushMailbox";
        public const string TutorialStep_04_0120_UnwrapMailbox = "04-0120_UnwrapMailbox";
        public const string TutorialStep_04_0130_DismissDialogue = "04-0130_DismissDialogue";
        public const string TutorialStep_04_0140_TapMailbox = "04-0140_TapMailbox";
        public const string TutorialStep_04_0150_TapNewMessage = "04-0150_TapNewMessage";
        public const string TutorialStep_04_0160_InvestInMailboxEnd = "04-0160_InvestInMailboxEnd";
        public const string TutorialStep_04_0170_CloseMessage = "04-0170_CloseMessage";
        public const string TutorialStep_04_0180_CloseMailbox = "04-0180_CloseMailbox";
        #endregion
        #region Level 5 - tree farm & social connect

        /// <summary>
        /// Level 05 holds the longest run of numbered steps, covering tree farm, visits, social
        /// connect, upgrades, the next house, dice roll and core-loop groups from 0010 to 0610.
        /// </summary>
        public const string TutorialStep_05_0010_LevelUpTo5Start = "05-0010_LevelUpTo5Start";
        public const string TutorialStep_05_0020_LevelUpTo5End = "05-0020_LevelUpTo5End";

        public const string TutorialStep_05_0030_BuildTreeFarmStart = "05-0030_BuildTreeFarmStart";
        public const string TutorialStep_05_0040_DismissDialogue = "05-0040_DismissDialogue";
        public const string TutorialStep_05_0050_OpenVaultTreeFarm = "05-0050_OpenVaultTreeFarm";
        public const string TutorialStep_05_0060_DragFromVaultTreeFarm = "05-0060_DragFromVaultTreeFarm";
        public const string TutorialStep_05_0070_BuyTreeFarm = "05-0070_BuyTreeFarm";
        public const string TutorialStep_05_0080_BuildTreeFarmEnd = "05-0080_BuildTreeFarmEnd";
        /// <summary>
        /// The wood-production and intro groups follow on without a blank separator, and their
        /// numbering continues from the build group, 0080 to 0090.
        /// </summary>
        public const string TutorialStep_05_0090_ProduceWoodStart = "05-0090_ProduceWoodStart";
        public const string TutorialStep_05_0100_TapTreeFarm = "05-0100_TapTreeFarm";
        public const string TutorialStep_05_0110_WaterTreeFarm = "05-0110_WaterTreeFarm";
        public const string TutorialStep_05_0120_DismissDialogue = "05-0120_DismissDialogue";
        public const string TutorialStep_05_0130_ProduceWoodEnd = "05-0130_ProduceWoodEnd";
        public const string TutorialStep_05_0140_PollyIntroStart = "05-0140_PollyIntroStart";
        public const string TutorialStep_05_0150_TapPollyInWorld = "05-0150_TapPollyInWorld";
        public const string TutorialStep_05_0160_DismissDialogue = "05-0160_DismissDialogue";
        public const string TutorialStep_05_0170_PollyIntroEnd = "05-0170_PollyIntroEnd";
        public const string TutorialStep_05_0180_VisitPollyStart = "05-0180_VisitPollyStart";
        public const string TutorialStep_05_0190_DismissDialogue = "05-0190_DismissDialogue";
        /// <summary>
        /// "BigArray" is used here as it stands, in the value "05-0200_OpenBigArrayPolly" and again
        /// at 0350.
        /// </summary>
        public const string TutorialStep_05_0200_OpenBigArrayPolly = "05-0200_OpenBigArrayPolly";
        public const string TutorialStep_05_0210_OpenSocialMenuPolly = "05-0210_OpenSocialMenuPolly";
        public const string TutorialStep_05_0220_TapPollySocialMenu = "05-0220_TapPollySocialMenu";
        public const string TutorialStep_05_0230_VisitPollysTownSuccessful = "05-0230_VisitPollysTownSuccessful";
        /// <summary>
        /// Steps 0240 and 0250 are two dismiss-dialogue steps in a row, and each has its own
        /// number.
        /// </summary>
        public const string TutorialStep_05_0240_DismissDialogue = "05-0240_DismissDialogue";
        public const string TutorialStep_05_0250_DismissDialogue = "05-0250_DismissDialogue";
        public const string TutorialStep_05_0260_OpenPollyAuctionHouse = "05-0260_OpenPollyAuctionHouse";
        public const string TutorialStep_05_0270_ClosePollyAuctionHouse = "05-0270_ClosePollyAuctionHouse";
        public const string TutorialStep_05_0280_DismissDialogue = "05-0280_DismissDialogue";
        public const string TutorialStep_05_0290_TapHomeInPollysTown = "05-0290_TapHomeInPollysTown";
        public const string TutorialStep_05_0300_ReturnHomeSuccessful = "05-0300_ReturnHomeSuccessful";
        public const string TutorialStep_05_0310_DismissDialogue = "05-0310_DismissDialogue";
        public const string TutorialStep_05_0320_VisitPollyEnd = "05-0320_VisitPollyEnd";

        /// <summary>
        /// Numbering jumps from 0370 to 0400 between this social-connect group and the warehouse
        /// upgrade group.
        /// </summary>
        public const string TutorialStep_05_0330_FacebookIntroStart = "05-0330_FacebookIntroStart";
        public const string TutorialStep_05_0340_DismissDialogue = "05-0340_DismissDialogue";
        public const string TutorialStep_05_0350_TapBigArrayButton = "05-0350_TapBigArrayButton";
        public const string TutorialStep_05_0360_TapSocialButton = "05-0360_TapSocialButton";
        public const string TutorialStep_05_0370_FacebookIntroEnd = "05-0370_FacebookIntroEnd";

        public const string TutorialStep_05_0400_UpgradeWarehouseStart = "05-0400_UpgradeWarehouseStart";
        public const string TutorialStep_05_0410_TapWarehouse = "05-0410_TapWarehouse";
        public const string TutorialStep_05_0420_TapUpgradeWarehouse = "05-0420_TapUpgradeWarehouse";
        public const string TutorialStep_05_0430_TapGOWarehouse = "05-0430_TapGOWarehouse";
        public const string TutorialStep_05_0440_UpgradeWarehouseEnd = "05-0440_UpgradeWarehouseEnd";

        /// <summary>
        /// Inside the next-house group the steps go from 0490 straight to 0530. The conditional
        /// 99905 sequence later reuses 0480 and 0490 for its own drag and buy steps.
        /// </summary>
        public const string TutorialStep_05_0450_BuildNextHouseStart = "05-0450_BuildNextHouseStart";
        public const string TutorialStep_05_0460_DismissDialogue = "05-0460_DismissDialogue";
        public const string TutorialStep_05_0470_OpenVaultNextHouse = "05-0470_OpenVaultNextHouse";
        public const string TutorialStep_05_0480_DragFromVaultNextHouse = "05-0480_DragFromVaultNextHouse";
        public const string TutorialStep_05_0490_BuyNextHouse = "05-0490_BuyNextHouse";
        public const string TutorialStep_05_0530_DismissDialogue = "05-0530_DismissDialogue";
        public const string TutorialStep_05_0540_BuildNextHouseEnd = "05-0540_BuildNextHouseEnd";

        /// <summary>
        /// The dice-roll group records both the button tap and the touch input as separate steps.
        /// </summary>
        public const string TutorialStep_05_0550_DailyDiceRollStart = "05-0550_DailyDiceRollStart";
        public const string TutorialStep_05_0560_TapDiceRollButton = "05-0560_TapDiceRollButton";
        public const string TutorialStep_05_0570_TouchInputDiceRoll = "05-0570_TouchInputDiceRoll";
        public const string TutorialStep_05_0580_DailyDiceRollEnd = "05-0580_DailyDiceRollEnd";

        public const string TutorialStep_05_0590_CoreLoopTrainingStart = "05-0590_CoreLoopTrainingStart";
        public const string TutorialStep_05_0600_DismissDialogue = "05-0600_DismissDialogue";
        public const string TutorialStep_05_0610_CoreLoopTrainingEnd = "05-0610_CoreLoopTrainingEnd";
        #endregion
        #region Level 6 - Monopoly Island intro

        /// <summary>
        /// Level 06 runs the bank investment group from 0030 to 0090, then jumps to 0110 for the
        /// free-parking-car group.
        /// </summary>
        public const string TutorialStep_06_0010_LevelUpTo6Start = "06-0010_LevelUpTo6Start";
        public const string TutorialStep_06_0020_LevelUpTo6End = "06-0020_LevelUpTo6End";

        public const string TutorialStep_06_0030_InvestInBankStart = "06-0030_InvestInBankStart";
        public const string TutorialStep_06_0040_DismissDialogue = "06-0040_DismissDialogue";
        public const string TutorialStep_06_0050_TapBank = "06-0050_TapBank";
        public const string TutorialStep_06_0060_InvestInBank = "06-0060_InvestInBank";
        public const string TutorialStep_06_0070_UnwrapBank = "06-0070_UnwrapBank";
        public const string TutorialStep_06_0080_DismissDialogue = "06-0080_DismissDialogue";
        public const string TutorialStep_06_0090_InvestInBankEnd = "06-0090_InvestInBankEnd";

        public const string TutorialStep_06_0110_FreeParkingCarStart = "06-0110_FreeParkingCarStart";
        public const string TutorialStep_06_0120_DismissDialogue = "06-0120_DismissDialogue";
        public const string TutorialStep_06_0130_FreeParkingCarEnd = "06-0130_FreeParkingCarEnd";
        #endregion
        #region Level 7 - Auction House

        /// <summary>
        /// Level 07 covers investing in, selling through and leaving the auction house, then a
        /// short newsstand group, with steps numbered from 0010 to 0170.
        /// </summary>
        public const string TutorialStep_07_0010_LevelUpTo7Start = "07-0010_LevelUpTo7Start";
        public const string TutorialStep_07_0020_LevelUpTo7End = "07-0020_LevelUpTo7End";

        public const string TutorialStep_07_0030_AuctionHouseStart = "07-0030_AuctionHouseStart";
        public const string TutorialStep_07_0040_DismissDialogue = "07-0040_DismissDialogue";
        public const string TutorialStep_07_0050_TapAuctionHouse = "07-0050_TapAuctionHouse";
        public const string TutorialStep_07_0060_InvestInAuctionHouse = "07-0060_InvestInAuctionHouse";
        public const string TutorialStep_07_0070_UnwrapAuctionHouse = "07-0070_UnwrapAuctionHouse";
        public const string TutorialStep_07_0080_AuctionHouseEnd = "07-0080_AuctionHouseEnd";

        public const string TutorialStep_07_0090_AuctionHouseSellingStart = "07-0090_AuctionHouseSellingStart";
        public const string TutorialStep_07_0100_DismissDialogue = "07-0100_DismissDialogue";
        public const string TutorialStep_07_0110_OpenAuctionHouse = "07-0110_OpenAuctionHouse";
        public const string TutorialStep_07_0120_TapAuctionHouseSlot = "07-0120_TapAuctionHouseSlot";
        public const string TutorialStep_07_0130_CloseAuctionHouse = "07-0130_CloseAuctionHouse";
        public const string TutorialStep_07_0140_AuctionHouseSellingEnd = "07-0140_AuctionHouseSellingEnd";

        public const string TutorialStep_07_0150_NewsstandIntroStart = "07-0150_NewsstandIntroStart";
        public const string TutorialStep_07_0160_OpenNewsstand = "07-0160_OpenNewsstand";
        public const string TutorialStep_07_0170_NewsstandIntroEnd = "07-0170_NewsstandIntroEnd";
        #endregion
        #region Level 8
        #region Level 8 - Railroad/Interactive Decoration messaging

        /// <summary>
        /// Level 08 declares just one step, a received-message identifier, inside two nested
        /// regions.
        /// </summary>
        public const string TutorialStep_08_0010_ReceiveInteractiveDecorationMessage = "08-0010_ReceiveInteractiveDecorationMessage";
        #endregion
        #endregion
        #region Level 9
        #region Level 9 - Cancel House Order
        

        /// <summary>
        /// The level-09 group starts at step 0020, not 0010, which again shows that the lowest step
        /// in a level is not fixed.
        /// </summary>
        public const string TutorialStep_09_0020_TrashOrderStart = "09-0020_TrashOrderStart";
        public const string TutorialStep_09_0030_DismissDialogue = "09-0030_DismissDialogue";
        public const string TutorialStep_09_0040_OpenHouseOrderMenu = "09-0040_OpenHouseOrderMenu";
        public const string TutorialStep_09_0050_TrashOrderEnd = "09-0050_TrashOrderEnd";
        #endregion
        #endregion
        #region Level 10+ & Random tutorials

        /// <summary>
        /// These values begin with "12" although they sit in the region headed Level 10+. Within
        /// the group, numbering skips from 0060 to 0080.
        /// </summary>
        public const string TutorialStep_12_0010_RequestHouseOrderStart = "12-0010_RequestHouseOrderStart";
        public const string TutorialStep_12_0020_DismissDialogue = "12-0020_DismissDialogue";
        public const string TutorialStep_12_0030_TapHouseOrderStart = "12-0030_TapHouseOrderStart";
        public const string TutorialStep_12_0040_OpenHouseContextMenu = "12-0040_OpenHouseContextMenu";
        public const string TutorialStep_12_0050_OpenGoodContextMenu = "12-0050_OpenGoodContextMenu";
        public const string TutorialStep_12_0060_TapRequestHelp = "12-0060_TapRequestHelp";
        public const string TutorialStep_12_0080_DismissDialogue = "12-0080_DismissDialogue";
        public const string TutorialStep_12_0090_RequestHouseOrderComplete = "12-0090_RequestHouseOrderComplete";
        #endregion
        #region Level 14

        /// <summary>
        /// The level-14 group builds the Penny item through the same open-vault and drag pattern,
        /// here dragging a deed.
        /// </summary>
        public const string TutorialStep_14_0010_BuildPennysParcelsStart = "14-0010_BuildPennysParcelsStart";
        public const string TutorialStep_14_0020_DismissDialogue = "14-0020_DismissDialogue";
        public const string TutorialStep_14_0030_OpenVaultPenny = "14-0030_OpenVaultPenny";
        public const string TutorialStep_14_0040_DragDeedFromVaultPenny = "14-0040_DragDeedFromVaultPenny";
        public const string TutorialStep_14_0050_BuildPennysParcelsEnd = "14-0050_BuildPennysParcelsEnd";
        #endregion
        #region Conditional

        /// <summary>
        /// Conditional sequences use a five-digit prefix starting 999 and add a "COND" marker after
        /// the step. In an ordinal sort, "99901-..." comes after "14-..." because '9' is greater
        /// than '1', so these values group after all numbered levels.
        /// </summary>
        public const string TutorialStep_99901_0010_COND_CollectFirstRentStart = "99901-0010_COND_CollectFirstRentStart";
        public const string TutorialStep_99901_0020_COND_DismissDialogue = "99901-0020_COND_DismissDialogue";
        public const string TutorialStep_99901_0030_COND_CollectFirstRentEnd = "99901-0030_COND_CollectFirstRentEnd";

        /// <summary>
        /// Sequence 99902 holds two separate runs: a queue-slot upgrade from 0040 to 0070 and a
        /// decoration choice from 0210 to 0250.
        /// </summary>
        public const string TutorialStep_99902_0040_COND_QueueSlotUpgradeStart = "99902-0040_COND_QueueSlotUpgradeStart";
        public const string TutorialStep_99902_0050_COND_DismissDialogue = "99902-0050_COND_DismissDialogue";
        public const string TutorialStep_99902_0060_COND_QueueSlotUpgradeEnd = "99902-0060_COND_QueueSlotUpgradeEnd";
        public const string TutorialStep_99902_0070_COND_UnlockFreeQueueSlot = "99902-0070_COND_UnlockFreeQueueSlot";
        public const string TutorialStep_99902_0210_COND_ChooseDecorationStart = "99902-0210_COND_ChooseDecorationStart";
        public const string TutorialStep_99902_0220_COND_DismissDialogue = "99902-0220_COND_DismissDialogue";
        public const string TutorialStep_99902_0230_COND_ChooseDecoration = "99902-0230_COND_ChooseDecoration";
        public const string TutorialStep_99902_0240_COND_DismissDialogue = "99902-0240_COND_DismissDialogue";
        public const string TutorialStep_99902_0250_COND_ChooseDecorationEnd = "99902-0250_COND_ChooseDecorationEnd";

        /// <summary>
        /// Sequence 99904 has no step below 0190. Its congrats-message and keep-leveling steps run
        /// from 0190 to 0220.
        /// </summary>
        public const string TutorialStep_99904_0190_COND_OpenCongratsMessage = "99904-0190_COND_OpenCongratsMessage";
        public const string TutorialStep_99904_0200_COND_ClaimCongratsMessageReward = "99904-0200_COND_ClaimCongratsMessageReward";
        public const string TutorialStep_99904_0210_COND_KeepLevelingStart = "99904-0210_COND_KeepLevelingStart";
        public const string TutorialStep_99904_0220_COND_KeepLevelingEnd = "99904-0220_COND_KeepLevelingEnd";

        /// <summary>
        /// Sequence 99905 opens with a clearable run and then carries steps 0380 to 0530, whose
        /// names cover social-menu, vault, store and house-purchase actions.
        /// </summary>
        public const string TutorialStep_99905_0010_COND_ClearingClearableStart = "99905-0010_COND_ClearingClearableStart";
        public const string TutorialStep_99905_0020_COND_DragToolToClearable = "99905-0020_COND_DragToolToClearable";
        public const string TutorialStep_99905_0030_COND_ClearableNotEnoughResources = "99905-0030_COND_ClearableNotEnoughResources";
        public const string TutorialStep_99905_0040_COND_DismissDialogue = "99905-0040_COND_DismissDialogue";
        public const string TutorialStep_99905_0050_COND_PurchaseFreeClearingTool = "99905-0050_COND_PurchaseFreeClearingTool";
        public const string TutorialStep_99905_0060_COND_DismissDialogue = "99905-0060_COND_DismissDialogue";
        public const string TutorialStep_99905_0070_COND_ClearingClearableEnd = "99905-0070_COND_ClearingClearableEnd";
        public const string TutorialStep_99905_0380_COND_TapConnect = "99905-0380_COND_TapConnect";
        public const string TutorialStep_99905_0390_COND_CloseSocialMenu = "99905-0390_COND_CloseSocialMenu";
        public const string TutorialStep_99905_0475_COND_CloseVaultSecondHouse = "99905-0475_COND_CloseVaultSecondHouse";
        public const string TutorialStep_99905_0480_COND_DragFromVaultNextHouse = "99905-0480_COND_DragFromVaultNextHouse";
        public const string TutorialStep_99905_0490_COND_BuyNextHouse = "99905-0490_COND_BuyNextHouse";
        public const string TutorialStep_99905_0500_COND_OpenNotEnoughResourcesSecondHouse = "99905-0500_COND_OpenNotEnoughResourcesSecondHouse";
        /// <summary>
        /// "BuyNextHouse" appears here at both 0490 and 0501. Only the step number separates them.
        /// </summary>
        public const string TutorialStep_99905_0501_COND_BuyNextHouse = "99905-0501_COND_BuyNextHouse";
        /// <summary>
        /// The six bundle taps use consecutive steps 0503 to 0508, one value for each bundle index
        /// from 1 to 6.
        /// </summary>
        public const string TutorialStep_99905_0502_COND_ShowIAPStore = "99905-0502_COND_ShowIAPStore";
        public const string TutorialStep_99905_0503_COND_TapBundle1 = "99905-0503_COND_TapBundle1";
        public const string TutorialStep_99905_0504_COND_TapBundle2 = "99905-0504_COND_TapBundle2";
        public const string TutorialStep_99905_0505_COND_TapBundle3 = "99905-0505_COND_TapBundle3";
        public const string TutorialStep_99905_0506_COND_TapBundle4 = "99905-0506_COND_TapBundle4";
        public const string TutorialStep_99905_0507_COND_TapBundle5 = "99905-0507_COND_TapBundle5";
        public const string TutorialStep_99905_0508_COND_TapBundle6 = "99905-0508_COND_TapBundle6";
        public const string TutorialStep_99905_0510_COND_CloseNotEnoughResourcesSecondHouse = "99905-0510_COND_CloseNotEnoughResourcesSecondHouse";
        public const string TutorialStep_99905_0511_COND_BuySecondHouse = "99905-0511_COND_BuySecondHouse";
        /// <summary>
        /// Two values share step number 0520, with the suffixes CancelNextHouse and CloseVault. The
        /// full strings still differ, but any key built from the prefix "99905-0520" alone would
        /// merge them.
        /// </summary>
        public const string TutorialStep_99905_0520_COND_CancelNextHouse = "99905-0520_COND_CancelNextHouse";
        public const string TutorialStep_99905_0520_COND_CloseVault = "99905-0520_COND_CloseVault";
        public const string TutorialStep_99905_0530_COND_DismissDialogue = "99905-0530_COND_DismissDialogue";

        /// <summary>
        /// Sequence 99906 reports a notifications prompt at 0100 and then a town-value group from
        /// 0140 to 0160.
        /// </summary>
        public const string TutorialStep_99906_0100_COND_DisplayNotificationsPrompt = "99906-0100_COND_DisplayNotificationsPrompt";
        public const string TutorialStep_99906_0140_COND_TownValueStart = "99906-0140_COND_TownValueStart";
        public const string TutorialStep_99906_0150_COND_DismissDialogue = "99906-0150_COND_DismissDialogue";
        public const string TutorialStep_99906_0160_COND_TownValueEnd = "99906-0160_COND_TownValueEnd";

        /// <summary>
        /// Sequence 99907 has three message and gift steps, from 0180 to 0200.
        /// </summary>
        public const string TutorialStep_99907_0180_COND_OpenPollyMessage = "99907-0180_COND_OpenPollyMessage";
        public const string TutorialStep_99907_0190_COND_ClaimedGift = "99907-0190_COND_ClaimedGift";
        public const string TutorialStep_99907_0200_COND_OpenDiceRollMessage = "99907-0200_COND_OpenDiceRollMessage";

        /// <summary>
        /// The interactive-decoration run in 99908 follows the same open-vault, drag,
        /// not-enough-resources, store, bundle and buy layout as the 99905 house purchase.
        /// </summary>
        public const string TutorialStep_99908_0020_COND_InteractiveDecorationIntroStart = "99908-0020_COND_InteractiveDecorationIntroStart";
        public const string TutorialStep_99908_0030_COND_DismissDialogue = "99908-0030_COND_DismissDialogue";
        public const string TutorialStep_99908_0040_COND_OpenVaultInteractiveDecoration = "99908-0040_COND_OpenVaultInteractiveDecoration";
        public const string TutorialStep_99908_0050_COND_CloseVaultInteractiveDecoration = "99908-0050_COND_CloseVaultInteractiveDecoration";
        public const string TutorialStep_99908_0060_COND_DragDeedFromVaultInteractiveDecoration = "99908-0060_COND_DragDeedFromVaultInteractiveDecoration";
        public const string TutorialStep_99908_0070_COND_OpenNotEnoughResourcesInteractiveDecoration = "99908-0070_COND_OpenNotEnoughResourcesInteractiveDecoration";
        public const string TutorialStep_99908_0080_COND_BuyInteractiveDecoration = "99908-0080_COND_BuyInteractiveDecoration";
        /// <summary>
        /// The bundle taps here use steps 0091 to 0096, while the matching jogger taps below use
        /// 0240 to 0290 in tens. The bundle index appears only in the suffix.
        /// </summary>
        public const string TutorialStep_99908_0090_COND_ShowIAPStore = "99908-0090_COND_ShowIAPStore";
        public const string TutorialStep_99908_0091_COND_TapBundle1 = "99908-0091_COND_TapBundle1";
        public const string TutorialStep_99908_0092_COND_TapBundle2 = "99908-0092_COND_TapBundle2";
        public const string TutorialStep_99908_0093_COND_TapBundle3 = "99908-0093_COND_TapBundle3";
        public const string TutorialStep_99908_0094_COND_TapBundle4 = "99908-0094_COND_TapBundle4";
        public const string TutorialStep_99908_0095_COND_TapBundle5 = "99908-0095_COND_TapBundle5";
        public const string TutorialStep_99908_0096_COND_TapBundle6 = "99908-0096_COND_TapBundle6";
        public const string TutorialStep_99908_0100_COND_CloseNotEnoughResourcesInteractiveDecoration = "99908-0100_COND_CloseNotEnoughResourcesInteractiveDecoration";
        public const string TutorialStep_99908_0110_COND_BuyInteractiveDecoration = "99908-0110_COND_BuyInteractiveDecoration";
        /// <summary>
        /// Step 0120 is used twice, for CancelInteractiveDecoration and CloseVault. The suffix is
        /// what keeps the two values different.
        /// </summary>
        public const string TutorialStep_99908_0120_COND_CancelInteractiveDecoration = "99908-0120_COND_CancelInteractiveDecoration";
        public const string TutorialStep_99908_0120_COND_CloseVault = "99908-0120_COND_CloseVault";
        public const string TutorialStep_99908_0130_COND_DismissDialogue = "99908-0130_COND_DismissDialogue";
        public const string TutorialStep_99908_0140_COND_BuildInteractiveDecorationEnd = "99908-0140_COND_BuildInteractiveDecorationEnd";

        /// <summary>
        /// The jogger run continues sequence 99908 from 0150 to 0340, after the decoration run
        /// ended at 0140.
        /// </summary>
        public const string TutorialStep_99908_0150_COND_ReceiveJoggerMessage = "99908-0150_COND_ReceiveJoggerMessage";
        public const string TutorialStep_99908_0160_COND_JoggerIntroStart = "99908-0160_COND_JoggerIntroStart";
        public const string TutorialStep_99908_0170_COND_DismissDialogue = "99908-0170_COND_DismissDialogue";
        public const string TutorialStep_99908_0180_COND_OpenVaultJogger = "99908-0180_COND_OpenVaultJogger";
        public const string TutorialStep_99908_0190_COND_CloseVaultJogger = "99908-0190_COND_CloseVaultJogger";
        public const string TutorialStep_99908_0200_COND_DragFromVaultJogger = "99908-0200_COND_DragFromVaultJogger";
        public const string TutorialStep_99908_0210_COND_OpenNotEnoughResourcesJogger = "99908-0210_COND_OpenNotEnoughResourcesJogger";
        public const string TutorialStep_99908_0220_COND_BuyJogger = "99908-0220_COND_BuyJogger";
        public const string TutorialStep_99908_0230_COND_ShowIAPStore = "99908-0230_COND_ShowIAPStore";
        public const string TutorialStep_99908_0240_COND_TapBundle1 = "99908-0240_COND_TapBundle1";
        public const string TutorialStep_99908_0250_COND_TapBundle2 = "99908-0250_COND_TapBundle2";
        public const string TutorialStep_99908_0260_COND_TapBundle3 = "99908-0260_COND_TapBundle3";
        public const string TutorialStep_99908_0270_COND_TapBundle4 = "99908-0270_COND_TapBundle4";
        public const string TutorialStep_99908_0280_COND_TapBundle5 = "99908-0280_COND_TapBundle5";
        public const string TutorialStep_99908_0290_COND_TapBundle6 = "99908-0290_COND_TapBundle6";
        public const string TutorialStep_99908_0300_COND_CloseNotEnoughResourcesJogger = "99908-0300_COND_CloseNotEnoughResourcesJogger";
        public const string TutorialStep_99908_0310_COND_BuyJogger = "99908-0310_COND_BuyJogger";
        /// <summary>
        /// Step 0320 is shared in the same way by CancelJogger and CloseVault.
        /// </summary>
        public const string TutorialStep_99908_0320_COND_CancelJogger = "99908-0320_COND_CancelJogger";
        public const string TutorialStep_99908_0320_COND_CloseVault = "99908-0320_COND_CloseVault";
        public const string TutorialStep_99908_0330_COND_DismissDialogue = "99908-0330_COND_DismissDialogue";
        public const string TutorialStep_99908_0340_COND_JoggerIntroEnd = "99908-0340_COND_JoggerIntroEnd";

        /// <summary>
        /// "DisplayRatingsPrompt" is declared under both 99909 and 99911. The two values differ
        /// only in the sequence prefix, so each can be reported on its own.
        /// </summary>
        public const string TutorialStep_99909_0010_COND_DisplayRatingsPrompt = "99909-0010_COND_DisplayRatingsPrompt";
        public const string TutorialStep_99909_0060_COND_TrashOrder = "99909-0060_COND_TrashOrder";
        public const string TutorialStep_99909_0070_COND_CloseHouseOrderMenu = "99909-0070_COND_CloseHouseOrderMenu";

        /// <summary>
        /// Sequence 99910 is a three-step start, dismiss and end group.
        /// </summary>
        public const string TutorialStep_99910_0010_COND_DepotWarehouseUpgradeStart = "99910-0010_COND_DepotWarehouseUpgradeStart";
        public const string TutorialStep_99910_0020_COND_DismissDialogue = "99910-0020_COND_DismissDialogue";
        public const string TutorialStep_99910_0030_COND_DepotWarehouseUpgradeEnd = "99910-0030_COND_DepotWarehouseUpgradeEnd";

        public const string TutorialStep_99911_0010_COND_DisplayRatingsPrompt = "99911-0010_COND_DisplayRatingsPrompt";

        /// <summary>
        /// Sequence 99912 records only a start and an end step.
        /// </summary>
        public const string TutorialStep_99912_0010_COND_UpgradeItemsStart = "99912-0010_COND_UpgradeItemsStart";
        public const string TutorialStep_99912_0020_COND_UpgradeItemsEnd = "99912-0020_COND_UpgradeItemsEnd";

        /// <summary>
        /// Sequence 99913 covers a received message, opening the road-building tools, an animation,
        /// drawing, and then one of AcceptDrawnRoad (0080) or CancelDrawnRoad (0090).
        /// </summary>
        public const string TutorialStep_99913_0010_COND_ReceiveBuildRoadsMessage = "99913-0010_COND_ReceiveBuildRoadsMessage";
        public const string TutorialStep_99913_0020_COND_BuildingRoadsStart = "99913-0020_COND_BuildingRoadsStart";
        public const string TutorialStep_99913_0030_COND_TapMenuArrayButton = "99913-0030_COND_TapMenuArrayButton";
        public const string TutorialStep_99913_0040_COND_TapWorldEditorButton = "99913-0040_COND_TapWorldEditorButton";
        public const string TutorialStep_99913_0050_COND_BuildingRoadsAnimationOpen = "99913-0050_COND_BuildingRoadsAnimationOpen";
        public const string TutorialStep_99913_0060_COND_BuildingRoadsAnimationClose = "99913-0060_COND_BuildingRoadsAnimationClose";
        public const string TutorialStep_99913_0070_COND_TapRoadButton = "99913-0070_COND_TapRoadButton";
        public const string TutorialStep_99913_0080_COND_AcceptDrawnRoad = "99913-0080_COND_AcceptDrawnRoad";
        public const string TutorialStep_99913_0090_COND_CancelDrawnRoad = "99913-0090_COND_CancelDrawnRoad";
        public const string TutorialStep_99913_0100_COND_BuildingRoadsEnd = "99913-0100_COND_BuildingRoadsEnd";

        /// <summary>
        /// Sequence 99914 is the last group. It records opening the Penny item and tapping its try
        /// button, between a start at 0010 and an end at 0040.
        /// </summary>
        public const string TutorialStep_99914_0010_COND_UsingPennysParcelsStart = "99914-0010_COND_UsingPennysParcelsStart";
        public const string TutorialStep_99914_0020_COND_OpenPennysParcels = "99914-0020_COND_OpenPennysParcels";
        public const string TutorialStep_99914_0030_COND_TapButtonToTry = "99914-0030_COND_TapButtonToTry";
        public const string TutorialStep_99914_0040_COND_UsingPennysParcelsEnd = "99914-0040_COND_UsingPennysParcelsEnd";
        #endregion
        #endregion
        #endregion
    }
}
