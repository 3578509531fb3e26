namespace Eldatix.TorvaNia.VendingMachines
{
    /// <summary>
    /// Vending machine action type.
    /// Has direct ralation with target hardware.
    /// </summary>
    public enum EventType
    {
        TakePressed = 0,
        ReturnPressed = 1,
        RescanConfigurationFinished = 2,
        ASK200LayoutReady = 3,
        BoardDiscoveringFinished = 4,
        LocationSelect = 5,
        ModuleSelect = 6,
        ScannedTextData = 7,
        LocationUnlocked = 8,
        LocationClosed = 9,
        LocationLocked = 10,
        LocationOpened = 11,
        VendingMachineActionCanceled = 12,
        DispenseStarted = 13,
        ItemDispenseInProgress = 14,
        ItemDispenseCompleted = 15,
        ItemDispenseFailed = 16,
        ItemDispenseFailedMissingPosition = 17,
        ItemDispenseCancelled = 18,
        DispensingAreaOpened = 19,
        DispenseFinished = 20,
        FinishStarted = 21,
        FinishCompleted = 22,
        FetchInProgress = 23,
        LocationOpeningCode = 24,
        ActionFailed = 25,
        DoorOpened = 26,
        DoorClosed = 27,
        RoloOpened = 28,
        RoloClosed = 29,
        /// <summary>
        /// Unnumbered members continue the sequence: ModuleShown = 30, OperationCanceled = 31,
        /// CustomVendingMessage = 32. Inserting a member above them shifts these values.
        /// </summary>
        ModuleShown,
        OperationCanceled,
        CustomVendingMessage,
    }
}
