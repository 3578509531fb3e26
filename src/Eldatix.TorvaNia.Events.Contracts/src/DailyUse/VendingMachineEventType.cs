namespace Eldatix.TorvaNia.Events.Contracts.DailyUse
{
    /// <summary>
    /// What a vending machine reported or was asked to do.
    /// </summary>
    public enum VendingMachineEventType
    {
        Pick,
        Return,
        Restock,
        Recycle,
        Open,
        OpenReopen,
        CloseReopen,
        OpenRolo,
        ActionRequired,
        ActionDone,
        Finish,
        LockAllMachine,
        CancelPickMany,
        CancelWithdrawMany,
        RetrieveDoorStatus,
        TrackDoorStatus,
        LocationLightOn,
        PositionLightOn,
        ShowModule,
        VendingMachineError,
        PositionClosedWithoutOpening,
        PositionMovedWhileDispensingIncorrectAmountOfItems,
        DispenseFailedIncorrectAmountOfItems,
        DispenseFailedMissingPosition,
    }
}
