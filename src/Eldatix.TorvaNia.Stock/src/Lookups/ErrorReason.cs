namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Why a daily-use operation was refused; validation results carry the member name as their
    /// message key.
    /// </summary>
    public enum ErrorReason
    {
        InvalidTypeOfReturn,
        AllReturnsMustBeAssociatedWithPicks,
        NonExistentItemInOperationAssignation,
        ReturnWithItemInStateOtherThanReleaseOrOutgoingIsDisallowed,
        NonExistentLocationInOperationAssignation,
        CannotReturnToDisabledLocation,
        CannotReturnToNotWeightedLocation,
        ReturnToServiceLocationIsDisabledByCurrentInstallationType,
        OnlyReturnAsNotUsedIsSupportedByCurrentInstallationType,
        OperationWithSerializedItemRequiresSerialNumber,
        SerialNumberIsNotValidForTheItem,
        SerialNumberIsAlreadyAssignedToTheLocation,
        CannotOperateWithScrappedSerializedItemInstance,
        CannotChangeToolLifeFeatureDisabled,
        ToolLifeConsumedCannotBeUpdatedDueToInstanceStatus,
        ReturnQuantityLessOrEqualToZero,
        CannotReturnMoreItemsToLocationThanPicked,
    }
}
