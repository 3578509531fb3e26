/*
 * Defines the operation codes adapters receive, the reason strings for vending operations and the
 * reasons for initialization. Many OperationType names are aliases that share one value. A switch
 * can therefore use only one of those names as a case label, and Enum.ToString on a shared value
 * may return any of its names.
 */
namespace Eldatix.TorvaNia.VendingMachines
{
    /// <summary>
    /// Vending machine action status
    /// </summary>
    public enum OperationType
    {
        Unlock = 0,
        Lock = 1,
        Initialize = 2,
        RescanConfiguration = 3,
        UpdateConfiguration = 4,
        LocationLightOn = 5,
        PositionLightOn = 6,
        OpenDoors = 7,
        RetrieveDoorStatus = 8,
        OpenRolo = 9,
        PickMany = 10,
        CancelPickMany = 11,
        CancelOpenDoors = 12,
        CancelOpenRolo = 13,
        CancelShowColumn = 14,
        ShowModule = 15,
        TrackDoorStatus = 16,
        CancelTrackDoorStatus = 17,
        LockMachine = 18,

        /// <summary>
        /// Operation requires a user action
        /// </summary>
        ActionRequired = 19,

        /// <summary>
        /// Operation is completed
        /// </summary>
        ActionDone = 20,
        
        /// <summary>
        /// Operation finishes all the necessary steps
        /// </summary>
        Finish = 21,

        // Names used by the service and the adapters. Appended so that the values above stay
        // unchanged; a name for an operation listed above takes that member's value.
        LockCompartment = Lock,
        LockLocation = Lock,
        LOCK = Lock,
        LockSinglePickLocation = Lock,
        SHOWLOCATION = LocationLightOn,
        ShowLocation = LocationLightOn,
        Show = LocationLightOn,
        Light = LocationLightOn,
        PositionLightsOn = PositionLightOn,
        IlluminatePosition = PositionLightOn,
        OpenDoor = OpenDoors,
        CancelOpenDoor = CancelOpenDoors,
        RetrieveDoorsStatus = RetrieveDoorStatus,
        Pick = PickMany,
        CANCELPICK = CancelPickMany,
        CancelPick = CancelPickMany,
        SHOWMODULE = ShowModule,
        ShowColumn = ShowModule,
        FetchModuleMachine = ShowModule,
        StartTrackDoorStatus = TrackDoorStatus,
        TrackDoor = TrackDoorStatus,
        StopTrackDoorStatus = CancelTrackDoorStatus,
        CancelTrackDoor = CancelTrackDoorStatus,
        CancelDoorStatusTracking = CancelTrackDoorStatus,
        Rescan = RescanConfiguration,
        FINISH = Finish,
        /// <summary>
        /// An explicit value after Finish = 21. Members without an initializer count up from the
        /// member before them, so Close = 23 is followed by Mixed = 24.
        /// </summary>
        Open = 22,
        OPEN = Open,
        UnlockCompartment = Open,
        UnlockLocation = Open,
        OpenLocation = Open,
        OpenSinglePickLocation = Open,
        SingleLocationPick = Open,
        Close = 23,
        /// <summary>
        /// Counts up from Close: Mixed is 24, and each following name adds one, up to
        /// PickPlaceClose = 34.
        /// </summary>
        Mixed,
        ExternalError,
        Reset,
        Nop,
        AdjustInventory,
        CloseRolo,
        ClearAllDoorContent,
        FireQueuedEvent,
        RetrieveCurrentLocation,
        WakeUpPickLocation,
        PickPlaceClose,
        /// <summary>
        /// Aliases of CancelPickMany (11). The explicit CancelProcess = 37 below restarts counting,
        /// so CheckMany is 38 and PickOperation is 47.
        /// </summary>
        Cancel = CancelPickMany,
        CancelPicking = CancelPickMany,
        CancelProcess = 37,
        CheckMany,
        CheckSingle,
        ExecuteSecondaryOperation,
        PickOne,
        OpenAll,
        OpenMultiple,
        OpenSingle,
        TestAlivness,
        HealthCheck,
        PickOperation
    }

    /// <summary>
    /// Each constant holds its own name; for example, Pick is "Pick". The one exception is Dispose,
    /// which holds lowercase "dispose", so a case-sensitive comparison with "Dispose" does not
    /// match.
    /// </summary>
    public static class VendingOperationReason
    {
        public const string Inventory = nameof(Inventory);
        public const string Pick = nameof(Pick);
        public const string Return = nameof(Return);
        public const string Restock = nameof(Restock);
        public const string Withdraw = nameof(Withdraw);
        public const string Assign = nameof(Assign);
        public const string Recycle = nameof(Recycle);
        public const string Show = nameof(Show);
        public const string Dispose = "dispose";
        public const string Adjustment = nameof(Adjustment);
    }

    /// <summary>
    /// Defines the reason for initialize request
    /// </summary>
    public enum InitializeReason
    {
        /// <summary>
        /// Refresh inventories
        /// </summary>
        Synchronization,
        /// <summary>
        /// Service start
        /// </summary>
        Startup,
        /// <summary>
        /// User login
        /// </summary>
        UserLogin,
        /// <summary>
        /// Members without an initializer start at 0, so Synchronization is 0 and Unspecified is 3.
        /// A default, unassigned InitializeReason therefore reads as Synchronization, not
        /// Unspecified.
        /// </summary>
        Unspecified,
        VendingMachineSelection,
        InitializeData,
        SynchronizationWithPosStatusCheck
    }
}
