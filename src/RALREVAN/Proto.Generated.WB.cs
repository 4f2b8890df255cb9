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
        /// COUNT is 11, the number of bubble types before it. It stays correct only while new types
        /// are added above it.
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
        /// COUNT is 9 and must stay last to remain the number of AI types.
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
        /// COUNT is 8 and must stay last to remain the number of action types.
        /// </summary>
        COUNT
    }
    public enum ProductionGoodDifficulty {
        /// <summary>
        /// NONE is -1 so Easy..Hard stay 0..2. COUNT (3) is the number of real difficulties and can
        /// size an array indexed by difficulty.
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
    /// The first four members use the same names and values (0 to 3) as SidewalkCorners. The four
    /// edge points follow at 4 to 7.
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
    public enum SmallPointLocation {
        /// <summary>
        /// None is -1 so the eight positions run 0..7.
        /// </summary>
        None = -1,
        WestSouth,
        WestNorth,
        NorthWest,
        NorthEast,
        EastNorth,
        EastSouth,
        SouthEast,
        SouthWest,
        /// <summary>
        /// END is 8, one past the last position. It can bound loops and arrays but is not itself a
        /// position.
        /// </summary>
        END
    }
    public interface SortableObject {
        Vector2i GridLocation { get; }
        int MacroSortingDepth { get; set; }
        Vector2i GetCurrentSize();
    }
    /// <summary>
    /// Powers of two, so directions combine bitwise. For example, North | East is 3 and North |
    /// South | East | West is 15. None (0) means no connection, and HasFlag(None) is true for any
    /// value.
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
        /// <summary>
        /// COUNT is 3, so code that cycles through states can wrap with modulo COUNT.
        /// </summary>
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
    /// Also powers of two, so these values can be OR-ed. For example, Buildable | Land is 3.
    /// Without [Flags], ToString on such a combination prints the number rather than the names.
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
