/*
 * Declares the contracts and value sets that the rest of the program builds on: interfaces for
 * ads, billing, social login, analytics, notifications and views; the callback delegates those
 * services invoke; and enums for directions, layout, the world grid, traffic, quests and server
 * protocol codes. No type here contains a method body, so each one fixes only the signatures or
 * integer values that implementations and callers must agree on. Several enums pin values
 * explicitly or end in a COUNT, END or LAST member, so their numbers are part of the contract.
 * Where values are not pinned, reordering members renumbers them. The declarations span the game's
 * own namespaces together with server, animation, messaging and text namespaces.
 */
namespace RALREVAN {
    /// <summary>
    /// Implementations supply a 2D point for a float parameter and a separate total length; the
    /// interface sets no range for fRatio, so each implementation decides what it accepts.
    /// </summary>
    public interface Curve {
        UnityEngine.Vector2 GetPosition(float fRatio);
        float GetLength();
    }
    /// <summary>
    /// The implicit values are Up 0, Down 1, Left 2, Right 3, so each opposite pair sits on
    /// adjacent numbers and XOR with 1 flips a direction: Left (2) ^ 1 = 3, which is Right.
    /// </summary>
    public enum Direction_2D_4Way {
        Up,
        Down,
        Left,
        Right
    }
    /// <summary>
    /// The values are North 0, South 1, East 2, West 3. A numeric cast to Direction_2D_4Way
    /// therefore maps North to Up and South to Down, but East to Left and West to Right. XOR with 1
    /// flips direction here as well.
    /// </summary>
    public enum Direction_2D_Compass {
        North,
        South,
        East,
        West
    }
    /// <summary>
    /// Members run clockwise from Up in equal steps, Up 0 through LeftUp 7. Opposite directions
    /// differ by 4, as with Right 2 and Left 6, and adding 1 modulo 8 turns one step clockwise:
    /// LeftUp 7 + 1 wraps to Up 0.
    /// </summary>
    public enum Direction_2D_8Way {
        Up,
        RightUp,
        Right,
        RightDown,
        Down,
        LeftDown,
        Left,
        LeftUp
    }
    /// <summary>
    /// The callback delegate types are nested in AdsManager. The null default for PreloadAd's
    /// callback comes from this declaration only when the call goes through an IAdService
    /// reference; a call through the implementing class uses that class's own default, if it
    /// declares one.
    /// </summary>
    public interface IAdService {
        bool AdIsAvailable { get; }
        void Register();
        void PlayAd(AdsManager.AdComplete callback);
        void PreloadAd(AdsManager.PreloadComplete callback = null);
    }
    /// <summary>
    /// Because this extends IDestroyable, every notification implementation must also provide
    /// Destroy().
    /// </summary>
    public interface IAppNotification : IDestroyable {
        void Create();
        void CreatePushNotification(string strText);
        void CreateLocalNotification(string strContext, int iCategory, string strText, bool bImmediate, int iDelay, int iBadgeValue, bool bPlaysSound, string strSoundFileName);
        void CancelLocalNotification(string strContext);
        void ClearAllPushNotifications();
        void ClearAllLocalNotifications();
        void CancelLocalNotificationsForCategory(int iCategory);
    }
    public interface ICoroutineTrackable {
        System.Collections.IEnumerator TrackCoroutine(System.Collections.IEnumerator coroutine, string strContext = "");
        void StopAllTrackedCoroutines();
        void StopAllTrackedCoroutinesForContext(string strContext);
    }
    public interface IDestroyable {
        void Destroy();
    }
    public interface ILogger {
        void Log(string strText);
    }
    public interface IUpdateable {
        bool Update(float fDeltaTime);
    }
    /// <summary>
    /// The nine anchors are laid out row by row, so value = row * 3 + column, with rows upper,
    /// middle, lower and columns left, center, right. MiddleCenter is 1 * 3 + 1 = 4 and LowerRight
    /// is 2 * 3 + 2 = 8; row = value / 3 and column = value % 3 recover the parts.
    /// </summary>
    public enum PositionAnchor {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }
    /// <summary>
    /// Default is 0 and Blurrable is pinned at 8, so the members after it count on from there:
    /// AboveBlur 9, AlwaysOnTop 10, COUNT 11. COUNT is therefore one past the highest value, not
    /// the number of members. LAST aliases AlwaysOnTop at 10, so ToString on 10 may return either
    /// name.
    /// </summary>
    public enum RenderLayer {
        Default,
        Blurrable = 8,
        AboveBlur,
        AlwaysOnTop,
        COUNT,
        LAST = AlwaysOnTop
    }
    /// <summary>
    /// These are string keys rather than an enum. Because they are const, each value is copied into
    /// every compiled caller at build time, so changing one requires rebuilding every assembly that
    /// reads it.
    /// </summary>
    public static class ResourceType {
        public const string SoftCurrency = "sc";
        public const string MediumCurrency = "mc";
        public const string HardCurrency = "hc";
        public const string UserXP = "xp";
    }
    public enum RestoreCodeMode {
        Full,
        Lean,
        COUNT
    }
    public enum RoundType {
        Floor,
        Ceiling,
        ClosestInteger,
        CloserToZero,
        FartherFromZero
    }
    public enum SessionStartType {
        /// <summary>
        /// NONE is pinned at -1, so the real start types take 0 to 2. A fresh field holds 0 and so
        /// reads as AppStart, not NONE.
        /// </summary>
        NONE = -1,
        AppStart,
        Notification,
        URL
    }
    /// <summary>
    /// With no access modifier inside a namespace, this enum is internal and cannot appear in any
    /// public signature. True is 0, so an uninitialised Trool reads as True; Both is a third state
    /// beside the two boolean ones.
    /// </summary>
    enum Trool {
        True,
        False,
        Both
    }
}
namespace RALREVAN.Analytics {
    public interface IAnalytics {
        void Initialize();
        void LogEvent(string eventName, System.Collections.Generic.Dictionary<string, string> eventData);
        void LogEventWithValueIncrease(string eventName, System.Collections.Generic.Dictionary<string, string> eventData, double valueIncrease);
    }
    /// <summary>
    /// Both delegates repeat the parameter lists of IAnalytics.LogEvent and
    /// LogEventWithValueIncrease, so a method group from any IAnalytics implementation converts
    /// directly to them.
    /// </summary>
    public delegate void del_LogEvent(string eventName, System.Collections.Generic.Dictionary<string, string> eventData);
    public delegate void del_LogEventWithValueIncrease(string eventName, System.Collections.Generic.Dictionary<string, string> eventData, double valueIncrease);
}
namespace RALREVAN.MTX {
    public enum BillingServices {
        StoreKit,
        GooglePlay,
        Hatch
    }
    /// <summary>
    /// Whoever invokes this may pass only the product list, and error then takes its null default.
    /// The initialization, purchase and restore callbacks below follow the same pattern.
    /// </summary>
    public delegate void CatalogRetrievedCallback(System.Collections.Generic.List<MTXProduct> products, string error = null);
    /// <summary>
    /// PurchaseProduct returns nothing and takes no callback, so purchase results arrive through
    /// the PurchaseCompletedCallback handed to Initialize. Initialize must therefore run before any
    /// purchase can report back. Restore and catalog results come through their own callbacks
    /// instead.
    /// </summary>
    public interface IBillingService {
        BillingServices Type { get; }
        void Initialize(PurchaseCompletedCallback purchaseCallback, InitializationCompleteCallback initializationCallback);
        void Uninitialize();
        void FetchCatalog(string[] productIds, CatalogRetrievedCallback callback);
        void PurchaseProduct(MTXProduct product);
        void RestorePurchasedProducts(RestoreCompletedCallback callback);
        void ItemGranted(MTXTransaction transaction);
        void FinalizeTransaction(MTXTransaction transaction);
        void GetAllCurrentTransactions();
        System.Collections.IEnumerator RefreshReceipt();
        string GetReciept();
    }
    public delegate void InitializationCompleteCallback(string error = null);
    public delegate void PurchaseCompletedCallback(MTXTransaction transaction, PurchaseError error = null);
    public enum PurchaseErrorCode {
        BILLING_UNAVAILABLE,
        PURCHASE_FAILED,
        PURCHASE_CANCELLED
    }
    public delegate void RestoreCompletedCallback(System.Collections.Generic.List<MTXTransaction> transactions, string error = null);
}
namespace RALREVAN.Social {
    public delegate void FriendsCallback(SocialServiceFriend[] ary_pFriends, SocialServiceError pError);
    public interface ISocialGamesService : ISocialService {
        void ShowAchievements();
        void UpdateAchievement(string strAchievementId, float fPercent);
    }
    /// <summary>
    /// Login, Logout, BeginInviteToGameProcess, GetProfilePicture and GetAuthData return
    /// IEnumerator. Their results come back through the SocialResult, callback or UserAuthIdData
    /// object passed in, not through the return value. GetFriends returns void and reports only
    /// through FriendsCallback.
    /// </summary>
    public interface ISocialService {
        string UserName { get; }
        string UserId { get; }
        bool LoggedIn { get; }
        SocialServiceType ServiceId { get; }
        void Initialize();
        System.Collections.IEnumerator Login(SocialResult pResult);
        System.Collections.IEnumerator Logout();
        System.Collections.IEnumerator BeginInviteToGameProcess(SocialResult pResult);
        void GetFriends(FriendsCallback callback);
        System.Collections.IEnumerator GetProfilePicture(string strServiceId, ProfileTextureCallback funcTextureCallback);
        System.Collections.IEnumerator GetAuthData(Ralrevan.Gameserver.Worldbuilder.Proto.UserAuthIdData pData);
    }
    public delegate void ProfileTextureCallback(string strServiceId, UnityEngine.Texture2D pTexture, SocialServiceError pError);
    public enum RequestState {
        WaitingOnCallback,
        RequestSuccessful,
        RequestFailed
    }
    public enum SocialRequestFailureCode {
        UserNotLoggedIn,
        SocialServiceError
    }
    /// <summary>
    /// COUNT is 2, the number of service types before it.
    /// </summary>
    public enum SocialServiceType {
        Facebook,
        GooglePlay,
        COUNT
    }
}
namespace RALREVAN.TK2D {
    public interface IView {
        tk2dBaseSprite.Anchor GetAnchor();
        UnityEngine.Vector2 GetSize();
        UnityEngine.GameObject GetRoot();
        UnityEngine.Vector2 GetOffsetForAnchor(tk2dBaseSprite.Anchor eChildAnchorWithinThis);
    }
}
namespace RALREVAN.Util {
    public interface PoolInterface<T> {
        int PoolIndex {
            get;
            set;
        }
    }
    public interface Serializable {
        void SerializeTo(JSON_Base j);
        void DeserializeFrom(JSON_Base j);
    }
}
namespace RALREVAN.WB {
    public enum BubbleType {
        PeriodicResourceCollection,
        BuildingUpgrade,
        ProductionGood,
        InteractiveDecoration,
        SpeechBubble,
        BuildingHelpFlag,
        BuildingHelpReceived_Construction,
        BuildingHelpReceived_Order,
        LandmarkRestorable,
        AchievementCompleted,
        UnreadMessages,
        /// <summary>
        /// COUNT is 11, one past UnreadMessages at 10, so an array sized by COUNT has no slot for
        /// ProductionStructureBusy.
        /// </summary>
        COUNT,
        /// <summary>
        /// Read by BuildingObject.TryCollectBubble; no bubble is made with it yet. It stands past
        /// COUNT and past Game.BubbleType (0xB to 0x11), so no other value moves.
        /// </summary>
        ProductionStructureBusy = 0x100
    }
    public enum BuildingState {
        Constructing,
        WaitingForConstructionCompletion,
        Idle,
        Upgrading,
        Restoring,
        WaitingForRestoreCompletion
    }
    public enum HelpContextID {
        TimedCargoPorts,
        BuildingConstructionAssist,
        BuildingOrder
    }
    public interface IQueueableAction {
        QueueableActionInfo GetQueueableActionInfo();
        bool ShouldRemoveFromQueueImmediatelyUponCompletion();
        string GetSpriteAssetForQueueSlot();
        string GetSpriteID();
        void Start(int iOverflowCompletionTimeOfPreviousAction);
    }
    public interface ISocialHelpSystem {
        bool TryHandleCreatedHelpTask(string strHelpTaskID);
        bool TryHandleCompletedHelpTask(string strHelpTaskID, RALREVAN.ServerCommunication.UserId pHelperID, string strWorldName);
        bool TryHandleCanceledHelpTask(string strHelpTaskID);
    }
    public enum LandSectionStatus {
        Undiscovered,
        Discovered,
        Unlocked
    }
    public enum PersonAIType {
        Flee,
        Grab,
        Idle,
        NPC,
        VacateWorldObject,
        WeightedWander,
        Resident,
        InteractiveDecoration,
        HouseWanderer,
        /// <summary>
        /// COUNT is 9, matching the AI types above, which start at 0 with no gaps.
        /// </summary>
        COUNT
    }
    public enum PersonActionType {
        CrossIntersection,
        Flee,
        Turn,
        Wait,
        WaitToCrossIntersection,
        Walk,
        Walk_CircularCurve,
        Animate,
        /// <summary>
        /// COUNT is 8, matching the eight action types above.
        /// </summary>
        COUNT
    }
    public enum ProductionGoodDifficulty {
        /// <summary>
        /// NONE is -1, so Easy, Medium and Hard take 0, 1 and 2, and COUNT 3 counts just those
        /// three. A fresh field reads as Easy rather than NONE.
        /// </summary>
        NONE = -1,
        Easy,
        Medium,
        Hard,
        COUNT
    }
    public enum QuestObjectiveGoalType {
        Doable,
        Payable,
        Queueable,
        Conditional
    }
    public enum QuestObjectiveRequirementType {
        Required,
        ExtraCredit
    }
    public enum QuestObjectiveVisibilityType {
        Visible,
        Teaser,
        Surprise
    }
    /// <summary>
    /// Hidden is 0, so an unset status reads as Hidden; Finished 7 and Expired 8 are the two
    /// highest values.
    /// </summary>
    public enum QuestStatus {
        Hidden,
        Revealed_NotStarted_Disabled,
        Revealed_NotStarted_Enabled,
        Revealed_Started,
        Revealed_ProgressNoted,
        Revealed_ExtraCreditShown,
        Revealed_ProgressNoted_ExtraCreditShown,
        Finished,
        Expired
    }
    /// <summary>
    /// SE, SW, NW and NE take 0 to 3 in the same order as SidewalkCorners, so those four share
    /// numbers with the corner enum. N, E, S and W follow at 4 to 7.
    /// </summary>
    public enum RoadPedPoint {
        SE,
        SW,
        NW,
        NE,
        N,
        E,
        S,
        W
    }
    public enum RoadSize {
        None,
        Small
    }
    public enum SidewalkCorners {
        SE,
        SW,
        NW,
        NE
    }
    public enum SidewalkCorners_Crossing {
        CE,
        CW,
        CN,
        CS
    }
    /// <summary>
    /// None is -1 and END is 8, one past the eight points. The points come in pairs per side in the
    /// order west, north, east, south, so value / 2 gives the side: EastNorth is 4, and 4 / 2 = 2
    /// is the third side, east.
    /// </summary>
    public enum SmallPointLocation {
        None = -1,
        WestSouth,
        WestNorth,
        NorthWest,
        NorthEast,
        EastNorth,
        EastSouth,
        SouthEast,
        SouthWest,
        END
    }
    public interface SortableObject {
        Vector2i GridLocation { get; }
        int MacroSortingDepth { get; set; }
        Vector2i GetCurrentSize();
    }
    /// <summary>
    /// There is one bit per side, so sides combine with |: North | East = 1 | 2 = 3, and all four
    /// sides give 15. None is 0, the empty set, and HasFlag(None) returns true for any value.
    /// </summary>
    [System.Flags()]
    public enum SpecConnections {
        None,
        North = 1,
        East = 2,
        South = 4,
        West = 8
    }
    public enum TrafficLightState {
        Green,
        Yellow,
        Red,
        COUNT
    }
    public enum TrafficThruDirection {
        NorthSouth,
        EastWest,
        COUNT
    }
    public enum TurnType {
        Left,
        Straight,
        Right,
        U
    }
    /// <summary>
    /// The values are powers of two, so a cell's flags combine by OR, as in Land | ConnectedRoad =
    /// 2 | 8 = 10. The enum has no Flags attribute, so ToString on that combination prints 10
    /// rather than member names.
    /// </summary>
    public enum WorldMapFlag {
        NONE,
        Buildable = 1,
        Land = 2,
        Water = 4,
        ConnectedRoad = 8,
        FlippedStructure = 16,
        ConnectedNotRoad = 32
    }
    /// <summary>
    /// Because this extends IDestroyable, every view also exposes Destroy(). The true default for
    /// bPushGroundLayersToBack applies only to calls made through this interface type.
    /// </summary>
    public interface WorldObjectView : IDestroyable {
        UnityEngine.GameObject GetParentObject();
        void SetMacroSortingDepth(int iMacroSortingDepth, bool bPushGroundLayersToBack = true);
        void Show();
        void Hide();
        void SetViewPositionFromGridLocationAndFlipStatus(Vector2i vGridLocation, bool bFlipped);
        void Notify_Selected();
        void Notify_Deselected();
        void Notify_BeingPlaced(bool bCanPlaceHere);
        void Notify_DoneBeingPlaced();
        void Notify_UniqueWorldObjectBegan();
        void Notify_UniqueObjectHeldOver();
        void Notify_UniqueWorldObjectEnded();
        void Notify_UniqueObjectHeldOver_Finished();
        void Update(float fDeltaTime);
    }
}
namespace Ralrevan.Gameserver.Base.Proto {
    public enum AuthCommands {
        authenticate, reopen, createUser
    }
    public enum BaseCommands {
        getTime, getMessages, sendMessage, deleteMessages, verifyIapReceiptIos, verifyIapReceiptAndroid, broadcastWorld, broadcastStatus
    }
    public enum PushCommand {
        response, closeLoginPreempted
    }
    /// <summary>
    /// success is 0. The negative codes -1 to -6 are general request failures, and the positive
    /// codes 1 to 3 concern authorization and sessions, so a test of code &lt; 0 catches only the
    /// first group.
    /// </summary>
    public enum ResponseCode {
        success = 0, unknownSQLError = -1, missingParameters = -2, invalidParameter = -3, unknownException = -4, unsupportedClientVersion = -5, invalidSignature = -6, invalidAuthorization = 1, loginPreempted = 2, expiredSession = 3
    }
    public enum StatusMessage {
        helpFlagChanged, userEventStateChanged, groupScoreUpdated
    }
    public enum UserAction {
        userActionInvalid = 0, worldMessage = 5, statusMessage = 6
    }
    public enum VerifyIapReceiptResponseCode {
        verificationSucceeded = 0, verificationFailed = 100, verificationIncomplete = 101
    }
    public enum WorldMessage {
        offeringAdded = 0, offeringBought = 1, offeringRemoved = 2, helpTaskCreated = 3, helpTaskCompleted = 4, helpTaskCanceled = 5, messageSent = 6, userEventStarted = 7, userEventEnded = 8, userEventParticipantJoined = 9
    }
}
namespace Ralrevan.Gameserver.Worldbuilder.Proto {
    public enum HelpTaskError {
        helpTaskErrorInvalid = 0, helpTaskCompleted = 100
    }
    public enum JoinUserEventErrorCodes {
        errorCodeInvalid = 0, eventNoLongerExists = 100, eventIsFull = 101, eventHasExpired = 102, noMoreStrangerSlots = 103, userAlreadyInEvent = 104
    }
    /// <summary>
    /// offeringNotFound is the only negative value, at -100; the already-sold and not-sold codes
    /// are 100 and 101.
    /// </summary>
    public enum OfferingError {
        offeringErrorNone = 0, offeringNotFound = -100, offeringAlreadySold = 100, offeringNotSold = 101
    }
    public enum RecoveryCodeError {
        recoveryCodeErrorNone = 0, recoveryCodeNotFound = 100, recoveryCodeExpired = 101
    }
    /// <summary>
    /// Every member has an explicit number, so declaration order does not matter. getSaveGameList
    /// sits after getFavoritesLeaderboard but keeps 83, between getUserEventsForUser 82 and
    /// getFollowers 84. No member has 60, and the values span 50 to 113.
    /// </summary>
    public enum WorldBuilderCommands {
        worldBuilderCommandsInvalid = 0, setGameState = 50, getGameState = 51, setFavorite = 52, getFavorites = 53, queryUser = 54, queryUsers = 55, updateUser = 56, associateUser = 57, migrateToExistingUser = 58, migrateExistingToUser = 59, statusWatchUsers = 61, endStatusWatchUsers = 62, worldWatchUser = 63, endWorldWatchUser = 64, queryUserOfferings = 65, queryRandomAds = 66, queryRandomAdsForItemId = 67, addOffering = 68, buyOffering = 69, cancelOffering = 70, createAdForOffering = 71, collectPurchasedOffering = 72, createHelpTask = 73, cancelHelpTask = 74, completeHelpTask = 75, getHelpTasks = 76, destroyHelpTasks = 77, createUserEvent = 78, joinUserEvent = 79, deleteUserEvent = 80, getUserEventParticipants = 81, getUserEventsForUser = 82, getFollowers = 84, addVisitor = 85, getVisitors = 86, getLocations = 87, exchangeAuthIdsForUserIds = 88, getHelpers = 89, checkIsFavorite = 90, checkIsFollower = 91, getNumFollowers = 92, getNumRecentVisitors = 93, likeUser = 94, getNumLikes = 95, getLikes_NPC = 96, likeNPC = 97, unlikeNPC = 98, checkIsLiked = 99, getCurrentUsersScores = 100, getUserLeaderboard = 101, setUserLeaderboardScore = 102, getFavoritesLeaderboard = 103, getSaveGameList = 83, migrateToSaveGame = 104, updateFriendsLeaderboard = 105, getFriendsLeaderboard = 106, getTownInfo = 107, exchangeRecoveryCode = 108, switchToRecoveredGame = 109, getCurrentUsersGroupScores = 110, getFavoritesGroupScores = 111, updateGroupScore = 112, getGroupScoresForUserIds = 113
    }
}
namespace Spine {
    public enum AttachmentType {
        Region,
        Boundingbox,
        Mesh,
        Linkedmesh,
        Path
    }
    public enum BlendMode {
        normal, additive, multiply, screen
    }
    /// <summary>
    /// This differs from the game's IUpdateable: Update here takes no delta time and returns
    /// nothing.
    /// </summary>
    public interface IUpdatable {
        void Update();
    }
    public enum PositionMode {
        Fixed, Percent
    }
    public enum RotateMode {
        Tangent, Chain, ChainScale
    }
    public enum SpacingMode {
        Length, Fixed, Percent
    }
    public interface TextureLoader {
        void Load(AtlasPage page, string path);
        void Unload(object texture);
    }
    public enum TextureWrap {
        MirroredRepeat, ClampToEdge, Repeat
    }
    public interface Timeline {
        void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha);
    }
}
namespace Spine.Unity {
    public interface IAnimationStateComponent {
        AnimationState AnimationState { get; }
    }
    /// <summary>
    /// All three events share UpdateBonesDelegate, which hands the raising component back to each
    /// handler.
    /// </summary>
    public interface ISkeletonAnimation {
        event UpdateBonesDelegate UpdateLocal;
        event UpdateBonesDelegate UpdateWorld;
        event UpdateBonesDelegate UpdateComplete;
        void LateUpdate();
        Skeleton Skeleton { get; }
    }
    public interface ISkeletonComponent {
        SkeletonDataAsset SkeletonDataAsset { get; }
        Skeleton Skeleton { get; }
    }
    public delegate void UpdateBonesDelegate(ISkeletonAnimation animatedSkeletonComponent);
}
namespace Swrve {
    public interface ISwrvePushNotificationListener {
        void OnNotificationReceived(System.Collections.Generic.Dictionary<string, object> notificationJson);
        void OnOpenedFromPushNotification(System.Collections.Generic.Dictionary<string, object> notificationJson);
    }
}
namespace Swrve.Device {
    public interface ICarrierInfo {
        string GetName();
        string GetIsoCountryCode();
        string GetCarrierCode();
    }
}
namespace Swrve.Helpers {
    public enum WwwDeducedError {
        NoError, NetworkError, ApplicationErrorHeader, ApplicationErrorBody
    }
}
namespace Swrve.IAP {
    public interface IapReceipt {
        string GetBase64EncodedReceipt();
    }
}
namespace Swrve.Input {
    public interface IInputManager {
        bool GetMouseButtonUp(int buttonId);
        bool GetMouseButtonDown(int buttonId);
        UnityEngine.Vector3 GetMousePosition();
    }
}
namespace Swrve.Messaging {
    public interface ISwrveCustomButtonListener {
        void OnAction(string customAction);
    }
    /// <summary>
    /// Unlike the custom-button listener, which returns void, the install listener returns a bool
    /// to whoever raises it.
    /// </summary>
    public interface ISwrveInstallButtonListener {
        bool OnAction(string gameAppStoreUrl);
    }
    public interface ISwrveMessageListener {
        void OnShow(SwrveMessageFormat format);
        void OnShowing(SwrveMessageFormat format);
        void OnDismiss(SwrveMessageFormat format);
    }
    public interface ISwrveTriggeredMessageListener {
        void OnMessageTriggered(SwrveMessage message);
        void DismissCurrentMessage();
    }
    public enum SwrveActionType {
        Install, Dismiss, Custom
    }
    public enum SwrveOrientation {
        Portrait, Landscape, Both
    }
}
namespace Swrve.REST {
    /// <summary>
    /// Both calls return IEnumerator and report through the RESTResponse listener rather than
    /// through a return value. Post also takes the body as raw bytes together with a header
    /// dictionary.
    /// </summary>
    public interface IRESTClient {
        System.Collections.IEnumerator Get(string url, System.Action<RESTResponse> listener);
        System.Collections.IEnumerator Post(string url, byte[] encodedData, System.Collections.Generic.Dictionary<string, string> headers, System.Action<RESTResponse> listener);
    }
}
namespace TMPro {
    public enum CaretPosition {
        None, Left, Right
    }
    public enum Compute_DistanceTransform_EventTypes {
        Processing, Completed
    }
    public interface ITextElement {
        UnityEngine.Material sharedMaterial { get; }
        void Rebuild(UnityEngine.UI.CanvasUpdate update);
        int GetInstanceID();
    }
    public enum MaskingOffsetMode {
        Percentage, Pixel
    }
    public enum MaskingTypes {
        MaskOff, MaskHard, MaskSoft
    }
    /// <summary>
    /// The Serializable attribute lets Unity store the two public font-asset fields when this
    /// struct is a field of a serialized object.
    /// </summary>
    [System.Serializable()]
    public struct TMP_FontWeights {
        public TMP_FontAsset regularTypeface;
        public TMP_FontAsset italicTypeface;
    }
    /// <summary>
    /// This is a value type, so assigning it to a local copies all five fields, and changes to that
    /// local do not reach the original.
    /// </summary>
    public struct TMP_PageInfo {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float ascender;
        public float baseLine;
        public float descender;
    }
    public struct TMP_SpriteInfo {
        public int spriteIndex;
        public int characterIndex;
        public int vertexIndex;
    }
    public enum TMP_TextElementType {
        Character, Sprite
    }
}
