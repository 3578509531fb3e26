/*
 * Defines a flat set of string constants in which each value is normally its own identifier,
 * produced with nameof, so each constant acts as a fixed symbolic key that callers can return or
 * compare and that a lookup table can map to display text. There are no methods and no state:
 * every member is a public const string, so the compiler copies the value into each place that
 * reads it. Two members break the pattern with hand-written literals whose text differs from the
 * member name. Because nameof ties each value to its identifier, renaming a member changes the key
 * that every consumer sees.
 */
namespace Eldatix.TorvaNia.Stock
{
    /// <summary>
    /// Contains symbolic constants of validation messages for locale purposes.
    /// </summary>
    public static class StockValidationMessage
    {
        /// <summary>
        /// Each initializer is nameof applied to the member's own identifier. The compiler turns
        /// this into a constant string equal to the simple name, with no class or namespace prefix:
        /// nameof(NonExistentItemInOperationAssignation) yields
        /// "NonExistentItemInOperationAssignation". The value is fixed at compile time, so it can
        /// appear in switch case labels, attribute arguments and optional-parameter defaults.
        /// </summary>
        public const string NonExistentItemInOperationAssignation = nameof(NonExistentItemInOperationAssignation);
        public const string NonExistentLocationInOperationAssignation = nameof(NonExistentLocationInOperationAssignation);
        /// <summary>
        /// The key is the identifier itself. Renaming this constant with a refactoring tool updates
        /// the C# references to it but also changes its text value. Any text outside C# code that
        /// was written to match the old value, such as a resource entry, then no longer matches.
        /// </summary>
        public const string ReturnQuantityLessOrEqualToZero = nameof(ReturnQuantityLessOrEqualToZero);
        /// <summary>
        /// Const fields are copied into the compiled code of every assembly that reads them. A
        /// changed value here reaches another assembly only after that assembly is rebuilt against
        /// this one; until then it keeps using the old text.
        /// </summary>
        public const string QuantityMustBeEqualToSerialNumbersCount = nameof(QuantityMustBeEqualToSerialNumbersCount);
        public const string InvalidDimensionRange = nameof(InvalidDimensionRange);
        /// <summary>
        /// C# forbids two members with the same name in one class, and each nameof value here
        /// equals its member name. So no two nameof-derived keys in this class can collide. Only
        /// the hand-written literals further down fall outside that guarantee, and they have to be
        /// compared by eye against the rest.
        /// </summary>
        public const string HasNonUniqueId = nameof(HasNonUniqueId);
        public const string HasAssignedEntities = nameof(HasAssignedEntities);
        public const string HasAssignedStockOrDevice = nameof(HasAssignedStockOrDevice);
        /// <summary>
        /// NotFound is a short key, and nameof gives only the simple name. A constant with the same
        /// name in any other class yields the identical text "NotFound", so code that mixes keys
        /// from several classes cannot tell them apart by value alone.
        /// </summary>
        public const string NotFound = nameof(NotFound);
        public const string HasNonUniqueName = nameof(HasNonUniqueName);
        public const string HasNonUniqueAddress = nameof(HasNonUniqueAddress);
        public const string StorageDeviceWithoutParentDeviceAssigned = nameof(StorageDeviceWithoutParentDeviceAssigned);
        public const string EntityWithoutDeviceAssigned = nameof(EntityWithoutDeviceAssigned);
        /// <summary>
        /// nameof(NullEntity) is evaluated by the compiler, not at run time, and yields the
        /// ten-character string "NullEntity". Reading the constant involves no reflection and no
        /// string building.
        /// </summary>
        public const string NullEntity = nameof(NullEntity);
        /// <summary>
        /// This key and the next both mention Central in their names, yet they are separate values.
        /// Nothing in the class links related keys, so returning one where the other is meant
        /// produces different text.
        /// </summary>
        public const string StockOfNonCentralTypeSpecifiedAsCentral = nameof(StockOfNonCentralTypeSpecifiedAsCentral);
        public const string CentralIdSpecifiedForNonSatelliteStock = nameof(CentralIdSpecifiedForNonSatelliteStock);
        /// <summary>
        /// The value keeps the exact casing of the identifier, for example
        /// "IdCannotBeModifiedDuringUpdate" with a lowercase d. An ordinal comparison against the
        /// text "IDCannotBeModifiedDuringUpdate" fails, so anything matching these keys must copy
        /// the casing exactly.
        /// </summary>
        public const string IdCannotBeModifiedDuringUpdate = nameof(IdCannotBeModifiedDuringUpdate);
        public const string CannotDeleteCategoryWithItemsAssigned = nameof(CannotDeleteCategoryWithItemsAssigned);
        public const string MissingName = nameof(MissingName);
        /// <summary>
        /// NonExistentItem is one of several keys whose names mention an item that is absent, among
        /// them NonExistentItemInAssignation, ItemDoesNotExist, ItemNotFound and
        /// ItemForTranslationNotFound. Each has its own distinct text, so they cannot stand in for
        /// one another as lookup keys.
        /// </summary>
        public const string NonExistentItem = nameof(NonExistentItem);
        public const string UnknownAssembly = nameof(UnknownAssembly);
        public const string UnknownAssemblyItem = nameof(UnknownAssemblyItem);
        /// <summary>
        /// The document keys starting here differ in wording from the later
        /// InternalDocumentsMustBeImportedWithStream and
        /// ExternalDocumentCannotBeImportedWithStream. Keys with similar wording are still distinct
        /// values, and a consumer must keep them apart.
        /// </summary>
        public const string OnlyOneDocumentPerTypeAllowed = nameof(OnlyOneDocumentPerTypeAllowed);
        public const string ItemCannotHaveTwoDocumentsSetAsImage = nameof(ItemCannotHaveTwoDocumentsSetAsImage);
        public const string ExternalDocumentsMustBeOfTypeOther = nameof(ExternalDocumentsMustBeOfTypeOther);
        public const string InternalDocumentsMustHaveStreams = nameof(InternalDocumentsMustHaveStreams);
        public const string ExternalDocumentsCannotHaveStreams = nameof(ExternalDocumentsCannotHaveStreams);
        public const string OnlyNameAndSfiFlagCanBeModified = nameof(OnlyNameAndSfiFlagCanBeModified);
        public const string DeviceWithoutParentStockAssigned = nameof(DeviceWithoutParentStockAssigned);
        /// <summary>
        /// Declaration order and the blank lines between groups have no effect on the values. A
        /// const field needs no run-time initialization, so reordering or regrouping members
        /// changes nothing observable, while renaming a member changes its key.
        /// </summary>
        public const string CannotUnlockDeviceWithActiveInventory = nameof(CannotUnlockDeviceWithActiveInventory);
        public const string TooShortDeviceLogoutPeriod = nameof(TooShortDeviceLogoutPeriod);
        public const string TooShortDeviceSynchronizationPeriod = nameof(TooShortDeviceSynchronizationPeriod);
        public const string CannotChangeStepOrderWithDefinedInstances = nameof(CannotChangeStepOrderWithDefinedInstances);
        /// <summary>
        /// Keys about picked, returned and available quantities start here and recur later, for
        /// example PickQuantityMustBeMultipleOfPackageQuantity and
        /// CannotPickMoreThanAvailableOnPickList. This class holds only the text of each key; it
        /// makes none of the comparisons that the names describe.
        /// </summary>
        public const string CannotReturnMoreItemsToLocationThanPicked = nameof(CannotReturnMoreItemsToLocationThanPicked);
        public const string PickQuantityGreaterThanNumberOfAvailableItems = nameof(PickQuantityGreaterThanNumberOfAvailableItems);
        public const string PickQuantityLessOrEqualToZero = nameof(PickQuantityLessOrEqualToZero);
        public const string CannotFindSuitableLocationForMove = nameof(CannotFindSuitableLocationForMove);
        public const string MaximumFileSizeExceeded = nameof(MaximumFileSizeExceeded);
        public const string ItemIsNotAvailableForPick = nameof(ItemIsNotAvailableForPick);
        public const string NonExistentCaInstanceInAssignation = nameof(NonExistentCaInstanceInAssignation);
        public const string MissingUserGroupId = nameof(MissingUserGroupId);
        public const string EntityAlreadyAssignedToTheList = nameof(EntityAlreadyAssignedToTheList);
        public const string NonExistentStorageDevice = nameof(NonExistentStorageDevice);
        /// <summary>
        /// Long identifiers such as this one become equally long key strings. Every character of
        /// the name, including the order of its words, is part of the key, so rewording a name in
        /// any way yields a different value.
        /// </summary>
        public const string ManufacturerIsMissingOnLocationControlledStorageDevice = nameof(ManufacturerIsMissingOnLocationControlledStorageDevice);
        public const string CommunicationPortNumberIsOutOfPermittedRange = nameof(CommunicationPortNumberIsOutOfPermittedRange);
        public const string CommunicationPortIsMissingOnLocationControlledStorageDevice = nameof(CommunicationPortIsMissingOnLocationControlledStorageDevice);
        public const string TrayGridSizeIsMissingOnTrayStorageDevice = nameof(TrayGridSizeIsMissingOnTrayStorageDevice);
        /// <summary>
        /// TrayGridSizeIsMissingOnTrayStorageDevice and TrayGridSizeIsNotAllowed share a prefix but
        /// are unrelated values. Grouping by prefix exists only in the names; the class offers no
        /// structure or lookup by prefix.
        /// </summary>
        public const string TrayGridSizeIsNotAllowed = nameof(TrayGridSizeIsNotAllowed);
        public const string IPAddressIsMissingOnLocationControlledStorageDevice = nameof(IPAddressIsMissingOnLocationControlledStorageDevice);
        public const string CannotCreateLocationControlledStorageDeviceForCloudDevice = nameof(CannotCreateLocationControlledStorageDeviceForCloudDevice);
        public const string DimensionsCannotBeSpecifiedForOtherThanOpenStorageDevices = nameof(DimensionsCannotBeSpecifiedForOtherThanOpenStorageDevices);
        public const string StorageDeviceTypeIsDifferent = nameof(StorageDeviceTypeIsDifferent);
        /// <summary>
        /// The satellite-stock keys here sit apart from StockOfNonCentralTypeSpecifiedAsCentral and
        /// CentralIdSpecifiedForNonSatelliteStock above and from
        /// UnableToChangeCentralStockTypeWhenSatelliteStockIsConnected further down. The compiler
        /// does not care where they are declared, but finding every related key means searching the
        /// whole class.
        /// </summary>
        public const string SatelliteStockWithoutCentralStock = nameof(SatelliteStockWithoutCentralStock);
        public const string SatelliteStockHasCentralAsItself = nameof(SatelliteStockHasCentralAsItself);
        public const string StockLocationWithoutStorageDevice = nameof(StockLocationWithoutStorageDevice);
        public const string StockLocationWithoutStorageDimension = nameof(StockLocationWithoutStorageDimension);
        public const string StockLocationCannotBeThrough = nameof(StockLocationCannotBeThrough);
        /// <summary>
        /// Keys like this one and CalibrationQuantityLessThanScrappedPlusRestockQuantity state a
        /// comparison only in their wording. The strings contain no format placeholders such as
        /// {0}, so string.Format called with one of these values as the format returns the value
        /// unchanged, whatever arguments it is given.
        /// </summary>
        public const string ServiceQuantityLessThanScrappedPlusRestockQuantity = nameof(ServiceQuantityLessThanScrappedPlusRestockQuantity);
        public const string CostsCannotBeNegative = nameof(CostsCannotBeNegative);
        public const string SerialNumberMustBeUnique = nameof(SerialNumberMustBeUnique);
        public const string NonExistentLocationInAssignation = nameof(NonExistentLocationInAssignation);
        /// <summary>
        /// The identifier's spelling is reproduced letter for letter in the key. Changing any
        /// letter of a name here produces a new, different key, and a consumer matching this value
        /// must use the identifier's own letters.
        /// </summary>
        public const string CannotAssignSerialedInstanceToNonSerializedItem = nameof(CannotAssignSerialedInstanceToNonSerializedItem);
        public const string NonExistentItemInAssignation = nameof(NonExistentItemInAssignation);
        public const string CannotUsePricingPerCaWithDisabledCa = nameof(CannotUsePricingPerCaWithDisabledCa);
        public const string OrderCodeMustBeDefined = nameof(OrderCodeMustBeDefined);
        public const string PurchasePackageQuantityMustBeDefined = nameof(PurchasePackageQuantityMustBeDefined);
        public const string ItemsUsedForUpdateCannotDifferBySerialization = nameof(ItemsUsedForUpdateCannotDifferBySerialization);
        public const string ItemsUsedForUpdateCannotBeOfDifferntItemType = nameof(ItemsUsedForUpdateCannotBeOfDifferntItemType);
        public const string VendorIsNotDefinedForItem = nameof(VendorIsNotDefinedForItem);
        /// <summary>
        /// CannotDeleteAssignmentWithNonEmptyLocation and CannotMoveAssignmentWithNonEmptyLocation
        /// differ only in their verb. String comparison treats them as wholly separate keys, so a
        /// switch over these values needs a case label for each.
        /// </summary>
        public const string CannotDeleteAssignmentWithNonEmptyLocation = nameof(CannotDeleteAssignmentWithNonEmptyLocation);
        public const string CannotMoveAssignmentWithNonEmptyLocation = nameof(CannotMoveAssignmentWithNonEmptyLocation);
        public const string NonExistentDeviceInAssignation = nameof(NonExistentDeviceInAssignation);
        public const string NonExistentParentItemCategory = nameof(NonExistentParentItemCategory);
        public const string MissingEntityId = nameof(MissingEntityId);
        public const string MissingContent = nameof(MissingContent);
        public const string MissingEntityType = nameof(MissingEntityType);
        /// <summary>
        /// Keys about unit levels and hierarchy steps begin here. Their names mention order and
        /// parent relations, but the values are plain text with no structure, and nothing in this
        /// class encodes or checks the hierarchy.
        /// </summary>
        public const string ParentUnitLevelMustBeDirectlyBeforeCurrentUnitLevel = nameof(ParentUnitLevelMustBeDirectlyBeforeCurrentUnitLevel);
        public const string NonExistentParentUnit = nameof(NonExistentParentUnit);
        public const string UnitWithoutParentMustBeAssignedToFirstStep = nameof(UnitWithoutParentMustBeAssignedToFirstStep);
        public const string CostAllocationUnitMustBeAssignedToHierarchyStep = nameof(CostAllocationUnitMustBeAssignedToHierarchyStep);
        public const string CostAllocationUnitAlreadyExistsAtThisLevel = nameof(CostAllocationUnitAlreadyExistsAtThisLevel);
        public const string NonExistentDefinition = nameof(NonExistentDefinition);
        public const string CannotRemoveStepWithInstances = nameof(CannotRemoveStepWithInstances);
        public const string CannotRemoveStepWhichIsMarkedAsPhysical = nameof(CannotRemoveStepWhichIsMarkedAsPhysical);
        public const string CannotChangeOrderDuringUpdate = nameof(CannotChangeOrderDuringUpdate);
        public const string OnlyOnePhysicalCostAllocationLevelAllowed = nameof(OnlyOnePhysicalCostAllocationLevelAllowed);
        /// <summary>
        /// The count in MaximumEightLevelsAllowed appears only as a word in the key text. Nothing
        /// in this class holds a level count or checks one.
        /// </summary>
        public const string MaximumEightLevelsAllowed = nameof(MaximumEightLevelsAllowed);
        public const string NonExistentCostAllocationLevel = nameof(NonExistentCostAllocationLevel);
        public const string CalibrationQuantityLessThanScrappedPlusRestockQuantity = nameof(CalibrationQuantityLessThanScrappedPlusRestockQuantity);
        public const string CannotPickNonExistentSerializedItem = nameof(CannotPickNonExistentSerializedItem);
        /// <summary>
        /// DataInconsistency and UnableToDecreaseQuantity are among the most general keys here.
        /// Each value is just its name, so a general key carries no detail beyond its own text; any
        /// context has to travel alongside the key rather than inside it.
        /// </summary>
        public const string DataInconsistency = nameof(DataInconsistency);
        public const string UnableToDecreaseQuantity = nameof(UnableToDecreaseQuantity);
        public const string CannotCreateInventoryForNonExistentAssignment = nameof(CannotCreateInventoryForNonExistentAssignment);
        public const string CannotCreateInventoryForDuplicatedAssignment = nameof(CannotCreateInventoryForDuplicatedAssignment);
        public const string CannotChangeQuantityWithoutReason = nameof(CannotChangeQuantityWithoutReason);
        public const string RealQuantityCannotBeLessThanZero = nameof(RealQuantityCannotBeLessThanZero);
        public const string CannotFindAssociatedInventoryItemAssignment = nameof(CannotFindAssociatedInventoryItemAssignment);
        public const string NonExistentCostAllocationDefinition = nameof(NonExistentCostAllocationDefinition);
        public const string RestockWithoutOrderIsDisallowed = nameof(RestockWithoutOrderIsDisallowed);
        public const string MaxQuantityCannotBeLessOrEqualThanZero = nameof(MaxQuantityCannotBeLessOrEqualThanZero);
        public const string ItemTypeMustBeDefined = nameof(ItemTypeMustBeDefined);
        public const string ItemStatusMustBeDefined = nameof(ItemStatusMustBeDefined);
        /// <summary>
        /// The serial-number keys run from here through
        /// CannotDeleteAssignmentWithSerializedNumbers, and CannotDeleteAssignmentWithSerialNumbers
        /// appears a few members later. Those two names differ only by Serialized versus Serial, so
        /// they are two distinct keys that a consumer must not merge.
        /// </summary>
        public const string OperationWithSerializedItemRequiresSerialNumber = nameof(OperationWithSerializedItemRequiresSerialNumber);
        public const string SerialNumberIsNotValidForTheItem = nameof(SerialNumberIsNotValidForTheItem);
        public const string SerialNumberIsNotAssignedToTheLocation = nameof(SerialNumberIsNotAssignedToTheLocation);
        public const string SerialNumberIsAlreadyAssignedToTheLocation = nameof(SerialNumberIsAlreadyAssignedToTheLocation);
        public const string MissingDeviceId = nameof(MissingDeviceId);
        public const string InvalidItemStatus = nameof(InvalidItemStatus);
        public const string CannotDeleteAssignmentWithSerializedNumbers = nameof(CannotDeleteAssignmentWithSerializedNumbers);
        public const string CannotAssignObsoleteItem = nameof(CannotAssignObsoleteItem);
        /// <summary>
        /// These keys name the permitted item states inside the identifier. The states are wording
        /// only, not data, so no state defined anywhere else changes any of these values.
        /// </summary>
        public const string RestockWitItemInStateOtherThanReleaseIsDisallowed = nameof(RestockWitItemInStateOtherThanReleaseIsDisallowed);
        public const string ReceiveWitItemInStateOtherThanReleaseIsDisallowed = nameof(ReceiveWitItemInStateOtherThanReleaseIsDisallowed);
        public const string PickWitItemInStateOtherThanReleaseOrOutgoingIsDisallowed = nameof(PickWitItemInStateOtherThanReleaseOrOutgoingIsDisallowed);
        public const string ReturnWithItemInStateOtherThanReleaseOrOutgoingIsDisallowed = nameof(ReturnWithItemInStateOtherThanReleaseOrOutgoingIsDisallowed);
        public const string CannotHaveQuantityForSerializedItems = nameof(CannotHaveQuantityForSerializedItems);
        public const string CannotChangePhysicalQuantityForSerializedItems = nameof(CannotChangePhysicalQuantityForSerializedItems);
        public const string CannotHaveSerialNumberForNonSerializedItem = nameof(CannotHaveSerialNumberForNonSerializedItem);
        public const string CannotDeleteAssignmentWithSerialNumbers = nameof(CannotDeleteAssignmentWithSerialNumbers);
        public const string CannotHaveQuantityForDefinedItems = nameof(CannotHaveQuantityForDefinedItems);
        /// <summary>
        /// The value is a hand-written literal rather than nameof, and its text does not equal the
        /// member name. The literal itself is the key: code or resources keyed on the identifier's
        /// text would not match it, and replacing it with nameof would change the value every
        /// consumer receives.
        /// </summary>
        public const string NonExistentAssignmentInTheInventoryItem = "NonExistentAssignemntInTheInventoryItem";
        /// <summary>
        /// After the literal above, the nameof pattern resumes. A new constant keeps the
        /// value-equals-name property only if it applies nameof to its own identifier. nameof of a
        /// different member compiles without complaint and quietly gives the new member another
        /// key's text.
        /// </summary>
        public const string DefinedItemsCannotBeInventarized = nameof(DefinedItemsCannotBeInventarized);
        public const string DefinedItemsCannotBeAdjusted = nameof(DefinedItemsCannotBeAdjusted);
        public const string SerializedItemInstanceReturnedToDifferentCostAllocation = nameof(SerializedItemInstanceReturnedToDifferentCostAllocation);
        public const string ItemsCannotBeReturnedToDifferentCostAllocation = nameof(ItemsCannotBeReturnedToDifferentCostAllocation);
        /// <summary>
        /// MinQuantityCannotBeSetForNotDurableItem and MinQuantityMustBeSetForDurableItem express
        /// opposite conditions with distinct text. The class holds no link between them; each is a
        /// standalone value.
        /// </summary>
        public const string MinQuantityCannotBeSetForNotDurableItem = nameof(MinQuantityCannotBeSetForNotDurableItem);
        public const string MinQuantityMustBeSetForDurableItem = nameof(MinQuantityMustBeSetForDurableItem);
        public const string OnlyOneAssignmentPerItemIsAllowedToSingleLocation = nameof(OnlyOneAssignmentPerItemIsAllowedToSingleLocation);
        public const string AssignmentDoesNotExist = nameof(AssignmentDoesNotExist);
        public const string ItemDeviceAssignmentDoesNotExist = nameof(ItemDeviceAssignmentDoesNotExist);
        public const string NonExistentDevice = nameof(NonExistentDevice);
        public const string PickQuantityCannotBeChanged = nameof(PickQuantityCannotBeChanged);
        /// <summary>
        /// Four keys name multiples of a package quantity, for pick, location, device and location
        /// maximum. Each is an independent value, and because each const string is different, a
        /// switch over them needs one label per key.
        /// </summary>
        public const string PickQuantityMustBeMultipleOfPackageQuantity = nameof(PickQuantityMustBeMultipleOfPackageQuantity);
        public const string LocationQuantityMustBeMultipleOfPackageQuantity = nameof(LocationQuantityMustBeMultipleOfPackageQuantity);
        public const string DeviceQuantityMustBeMultipleOfPackageQuantity = nameof(DeviceQuantityMustBeMultipleOfPackageQuantity);
        public const string LocationMaxQuantityMustBeMultipleOfPackageQuantity = nameof(LocationMaxQuantityMustBeMultipleOfPackageQuantity);
        public const string RequestedQuantityMustBeGreaterThanZero = nameof(RequestedQuantityMustBeGreaterThanZero);
        public const string StorageModuleCannotBeAssignedToOpenStorageDevice = nameof(StorageModuleCannotBeAssignedToOpenStorageDevice);
        public const string UnsuportedStorageDeviceCombination = nameof(UnsuportedStorageDeviceCombination);
        public const string IPAddressIsInvalidOnLocationControlledStorageDevice = nameof(IPAddressIsInvalidOnLocationControlledStorageDevice);
        public const string IPAddressMustBeUnique = nameof(IPAddressMustBeUnique);
        public const string OpeningAddressMustBeUnique = nameof(OpeningAddressMustBeUnique);
        /// <summary>
        /// The coil keys start here and reappear at
        /// PackageQuantityMustBePickedFromCoilStorageDevice and MultiruleNotAllowedForCoilDevices.
        /// The names use both CoilStorageDevice and CoilDevices. Since each value is its name, a
        /// search of key text by substring must try both forms.
        /// </summary>
        public const string CoilStorageDevicesCannotHandleRecycleOrService = nameof(CoilStorageDevicesCannotHandleRecycleOrService);
        public const string ServiceVendorMustBeDefined = nameof(ServiceVendorMustBeDefined);
        public const string ServiceCodeMustBeDefined = nameof(ServiceCodeMustBeDefined);
        public const string ServicePriceMustBeDefined = nameof(ServicePriceMustBeDefined);
        /// <summary>
        /// These deletion keys are followed much later by CannotDeleteStockWithExistingServiceList,
        /// StocksCannotBeDeleted and related members. Each wording is a separate key, so a consumer
        /// that recognizes deletion failures has to list every one of them explicitly.
        /// </summary>
        public const string CannotDeleteStockOrderOpened = nameof(CannotDeleteStockOrderOpened);
        public const string CannotDeleteItemOrderOpened = nameof(CannotDeleteItemOrderOpened);
        public const string CannotDeleteItemAssignedInTransferList = nameof(CannotDeleteItemAssignedInTransferList);
        public const string CannotDeleteItemAssignedInServiceList = nameof(CannotDeleteItemAssignedInServiceList);
        public const string MissingEmail = nameof(MissingEmail);
        public const string InvalidEmailFormat = nameof(InvalidEmailFormat);
        public const string FailedToConnectToAdminPortal = nameof(FailedToConnectToAdminPortal);
        public const string StepTypeHasBeenLinkedToOtherCostAllocationLevel = nameof(StepTypeHasBeenLinkedToOtherCostAllocationLevel);
        public const string TheStepTypeOperationIsMissingPredefineFields = nameof(TheStepTypeOperationIsMissingPredefineFields);
        public const string TheStepTypeComponentIsMissingPredefineFields = nameof(TheStepTypeComponentIsMissingPredefineFields);
        public const string FieldDupplication = nameof(FieldDupplication);
        public const string SerializedItemsMustBeDurable = nameof(SerializedItemsMustBeDurable);
        public const string QuantityMustBeLessOrEqualToMaxQuantity = nameof(QuantityMustBeLessOrEqualToMaxQuantity);
        /// <summary>
        /// The keys from here to CannotChangePackageQuantityWhenItemIsInCoilStorageDevice share the
        /// word PackageQuantity. Keys that differ only in their verb, such as Picked and Restocked,
        /// compare unequal as whole strings even though most of their characters match.
        /// </summary>
        public const string PackageQuantityMustBePickedFromCoilStorageDevice = nameof(PackageQuantityMustBePickedFromCoilStorageDevice);
        public const string PackageQuantityMustBeRestockedToCoilStorageDevice = nameof(PackageQuantityMustBeRestockedToCoilStorageDevice);
        public const string PackageQuantityMustBeSetDuringInventoryForCoilStorageDevice = nameof(PackageQuantityMustBeSetDuringInventoryForCoilStorageDevice);
        public const string QuantityOfAssignemntOnCoilStorageDeviceMustBeSetToPackageQuantity = nameof(QuantityOfAssignemntOnCoilStorageDeviceMustBeSetToPackageQuantity);
        public const string MaxQuantityOfAssignemntOnCoilStorageDeviceMustBeSetToPackageQuantity = nameof(MaxQuantityOfAssignemntOnCoilStorageDeviceMustBeSetToPackageQuantity);
        public const string CannotChangePackageQuantityWhenItemIsInCoilStorageDevice = nameof(CannotChangePackageQuantityWhenItemIsInCoilStorageDevice);
        public const string NonExistentVendor = nameof(NonExistentVendor);
        public const string CannotDeleteStockWithExistingServiceList = nameof(CannotDeleteStockWithExistingServiceList);
        public const string CannotDeleteStockWithExistingTransferList = nameof(CannotDeleteStockWithExistingTransferList);
        public const string CannotDeleteStockWithExistingCalibrationList = nameof(CannotDeleteStockWithExistingCalibrationList);
        public const string CannotUpdateStockWithExistingTransferList = nameof(CannotUpdateStockWithExistingTransferList);
        public const string CannotDeleteDeviceWithExistingServiceList = nameof(CannotDeleteDeviceWithExistingServiceList);
        public const string CannotDeleteDeviceWithExistingTransferList = nameof(CannotDeleteDeviceWithExistingTransferList);
        /// <summary>
        /// These cost keys mention durable items, but a const string holds only text. Whether an
        /// item is durable is never looked at in this class.
        /// </summary>
        public const string UsageCostStructureMustBeDefinedForDurableItem = nameof(UsageCostStructureMustBeDefinedForDurableItem);
        public const string CostMustBeDefinedForDurableItem = nameof(CostMustBeDefinedForDurableItem);
        public const string TimeSpecificationMustBeDefinedForPerInTimCostAllocation = nameof(TimeSpecificationMustBeDefinedForPerInTimCostAllocation);
        public const string TotalQuantityMustBeLessOrEqualThanMaximalIQuantityForService = nameof(TotalQuantityMustBeLessOrEqualThanMaximalIQuantityForService);
        /// <summary>
        /// ItemCanBeAssignedToOneLocationWithSameRuleOnlyOnce and
        /// ItemCanBeAssignedToDeviceOnlyOnce, a few lines below, are distinct keys. Where a key
        /// sits in the file has no bearing on its value.
        /// </summary>
        public const string ItemCanBeAssignedToOneLocationWithSameRuleOnlyOnce = nameof(ItemCanBeAssignedToOneLocationWithSameRuleOnlyOnce);
        public const string MultiruleNotAllowedForSerializedItem = nameof(MultiruleNotAllowedForSerializedItem);
        public const string MultiruleNotAllowedForCoilDevices = nameof(MultiruleNotAllowedForCoilDevices);
        public const string PhysicalMaxQuantityIsDifferent = nameof(PhysicalMaxQuantityIsDifferent);
        public const string ItemCanBeAssignedToDeviceOnlyOnce = nameof(ItemCanBeAssignedToDeviceOnlyOnce);
        public const string CannotPerformChangesWithinNotLockedDevice = nameof(CannotPerformChangesWithinNotLockedDevice);
        public const string CannotPerformChangesWithinNotLockedDeviceOnNonEditableStorageDevice = nameof(CannotPerformChangesWithinNotLockedDeviceOnNonEditableStorageDevice);
        public const string CannotScrapNoDurableItem = nameof(CannotScrapNoDurableItem);

        /// <summary>
        /// Most keys from here to ReturnToServiceLocationIsDisabledByCurrentInstallationType end in
        /// CurrentInstallationType. Some end in CurrentInstallationLevel or
        /// CurrentCustomerSettingsOrInstallationType, and a few have no such ending. A consumer
        /// that recognizes this family by suffix must account for each variant, because the suffix
        /// is the only thing they share.
        /// </summary>
        public const string OnlyNormalStocksAreSupportedByCurrentInstallationType = nameof(OnlyNormalStocksAreSupportedByCurrentInstallationType);
        public const string StockToStockTransfersAreDisabledByCurrentInstallationType = nameof(StockToStockTransfersAreDisabledByCurrentInstallationType);
        public const string MoveItemIsDisabledByCurrentCustomerSettingsOrInstallationType = nameof(MoveItemIsDisabledByCurrentCustomerSettingsOrInstallationType);
        public const string OnlyReturnAsNotUsedIsSupportedByCurrentInstallationType = nameof(OnlyReturnAsNotUsedIsSupportedByCurrentInstallationType);
        public const string ScrapIsNotAllowedByCurrentInstallationType = nameof(ScrapIsNotAllowedByCurrentInstallationType);
        public const string RecycleIsNotAllowedByCurrentInstallationType = nameof(RecycleIsNotAllowedByCurrentInstallationType);
        public const string GoodsReceiveIsNotAllowedByCurrentInstallationType = nameof(GoodsReceiveIsNotAllowedByCurrentInstallationType);
        public const string ItemAssignToCostAllocationIsNotAllowedByCurrentInstallationType = nameof(ItemAssignToCostAllocationIsNotAllowedByCurrentInstallationType);
        public const string SettingMandatoryReasonForScrapIsNotSupportedByCurrentInstallationType = nameof(SettingMandatoryReasonForScrapIsNotSupportedByCurrentInstallationType);
        public const string ActivatingRecycleIsNotSupportedByCurrentInstallationLevel = nameof(ActivatingRecycleIsNotSupportedByCurrentInstallationLevel);
        public const string ActivatingCommentsAfterPickOrReturnIsNotSupportedByCurrentInstallationLevel = nameof(ActivatingCommentsAfterPickOrReturnIsNotSupportedByCurrentInstallationLevel);
        public const string ChangingItemIdentificationIsNotSupportedByCurrentInstallationLevel = nameof(ChangingItemIdentificationIsNotSupportedByCurrentInstallationLevel);
        public const string ChangingOfThePickingFlowIsNotSupportedByCurrentInstallationType = nameof(ChangingOfThePickingFlowIsNotSupportedByCurrentInstallationType);
        public const string SettingItemNotificationsIsNotSupportedByCurrentInstallationType = nameof(SettingItemNotificationsIsNotSupportedByCurrentInstallationType);
        /// <summary>
        /// The value is a hand-written literal, not nameof, so it does not follow the member name:
        /// the key text leaves out the word Is that the identifier contains. The literal is what
        /// consumers receive, and replacing it with nameof would change that key everywhere it is
        /// read.
        /// </summary>
        public const string HandleServiceIsNotAllowedByCurrentInstallationType = "HandleServiceNotAllowedByCurrentInstallationType";
        public const string ConsumableItemsCanBeAssignedOnlyToLocationsWithNotUsedRule = nameof(ConsumableItemsCanBeAssignedOnlyToLocationsWithNotUsedRule);
        public const string ServiceAddonInformationIsNotSupportedByCurrentInstallationType = nameof(ServiceAddonInformationIsNotSupportedByCurrentInstallationType);
        public const string LocationsForRecycleAreDisallowedByCurrentInstallationType = nameof(LocationsForRecycleAreDisallowedByCurrentInstallationType);
        public const string ServiceLocationsAreDisallowedByCurrentInstallationType = nameof(ServiceLocationsAreDisallowedByCurrentInstallationType);
        /// <summary>
        /// These two usage-cost keys differ only in their endings, AlwaysSameAsStandardPrice and
        /// SetToHundredPercentOfStandardPrice. The word Hundred is text only; no percentage is
        /// stored or compared in this class.
        /// </summary>
        public const string UsageCostForConsumableItemsMustBeAlwaysSameAsStandardPrice = nameof(UsageCostForConsumableItemsMustBeAlwaysSameAsStandardPrice);
        public const string UsageCostForConsumableItemsMustBeSetToHundredPercentOfStandardPrice = nameof(UsageCostForConsumableItemsMustBeSetToHundredPercentOfStandardPrice);
        public const string QuotedItemsAreNotSupportedByCurrentInstallationType = nameof(QuotedItemsAreNotSupportedByCurrentInstallationType);
        public const string OnlyConsumableItemsAreSupportedByCurrentInstallationType = nameof(OnlyConsumableItemsAreSupportedByCurrentInstallationType);
        public const string OnlyReleasedItemsAreSupportedByCurrentInstallationType = nameof(OnlyReleasedItemsAreSupportedByCurrentInstallationType);
        public const string ItemCustomFieldsAreNotSupportedByCurrentInstallationType = nameof(ItemCustomFieldsAreNotSupportedByCurrentInstallationType);
        public const string PickForServiceIsDisabledByCurrentInstallationType = nameof(PickForServiceIsDisabledByCurrentInstallationType);
        public const string ReturnToServiceLocationIsDisabledByCurrentInstallationType = nameof(ReturnToServiceLocationIsDisabledByCurrentInstallationType);
        public const string SerializedItemInstanceAlreadyExistInServiceList = nameof(SerializedItemInstanceAlreadyExistInServiceList);
        /// <summary>
        /// MaxQuantityMustBeGreaterThanMinQuantity and MaxQuantityMustBeGreaterThanOrderPoint begin
        /// a set of min, max and order-point keys that continues much further down with the
        /// CannotBeNegativeNumber keys and InvalidOrderPoint. Related keys are spread across the
        /// class, so finding all of them means searching the whole file.
        /// </summary>
        public const string MaxQuantityMustBeGreaterThanMinQuantity = nameof(MaxQuantityMustBeGreaterThanMinQuantity);
        public const string MaxQuantityMustBeGreaterThanOrderPoint = nameof(MaxQuantityMustBeGreaterThanOrderPoint);
        public const string CostAllocationLevelTypeMustBeDefined = nameof(CostAllocationLevelTypeMustBeDefined);
        public const string CostAllocationLevelTypeCannotBeChanged = nameof(CostAllocationLevelTypeCannotBeChanged);
        public const string CostAllocationLevelSetMustBeDefined = nameof(CostAllocationLevelSetMustBeDefined);
        public const string CostAllocationLevelTypeIsAlreadyAssigned = nameof(CostAllocationLevelTypeIsAlreadyAssigned);
        public const string NonExistentCostAllocationStepType = nameof(NonExistentCostAllocationStepType);
        public const string TheStepTypeIsMissingPredefinedMandatoryFields = nameof(TheStepTypeIsMissingPredefinedMandatoryFields);
        public const string FixedCostAllocationLevelTypeCannotBeChanged = nameof(FixedCostAllocationLevelTypeCannotBeChanged);

        /// <summary>
        /// The blank line above only separates groups visually. The members of a block share no
        /// type, enumeration or prefix constant. Code can enumerate them only by reflection over
        /// the field names: Type.GetFields with public and static binding flags returns const
        /// fields, and each one's value is read with GetRawConstantValue.
        /// </summary>
        public const string ItemInSparePartRelationDoesNotExists = nameof(ItemInSparePartRelationDoesNotExists);
        public const string SparePartQuantityLessThanOne = nameof(SparePartQuantityLessThanOne);
        public const string ItemSparePartAlreadyExists = nameof(ItemSparePartAlreadyExists);
        public const string SparePartRelationToSelf = nameof(SparePartRelationToSelf);
        public const string LinkedCostAllocationStepDoesNotExists = nameof(LinkedCostAllocationStepDoesNotExists);

        /// <summary>
        /// Keys ending in IsRequiredFalse, IsValidatedFalse and MinMaxLengthHasValue include a
        /// property-like phrase. That phrase is plain text in the key and refers to no member of
        /// this class.
        /// </summary>
        public const string CostAllocationDefinitionLevelIdCannotBeChanged = nameof(CostAllocationDefinitionLevelIdCannotBeChanged);
        public const string CostAllocationLevelHierarchyIsRequiredFalse = nameof(CostAllocationLevelHierarchyIsRequiredFalse);
        public const string CostAllocationLevelHierarchyListIsValidatedFalse = nameof(CostAllocationLevelHierarchyListIsValidatedFalse);
        public const string CostAllocationLevelHierarchyListMinMaxLengthHasValue = nameof(CostAllocationLevelHierarchyListMinMaxLengthHasValue);
        public const string WhenSpecifiedTheOrderOfTheStepMustBeUnique = nameof(WhenSpecifiedTheOrderOfTheStepMustBeUnique);
        public const string TranslationForSpecifiedLanguageAlreadyExist = nameof(TranslationForSpecifiedLanguageAlreadyExist);
        public const string CannotChangeLanguageDuringTranslationUpdate = nameof(CannotChangeLanguageDuringTranslationUpdate);
        public const string UnsupportedLanguage = nameof(UnsupportedLanguage);

        /// <summary>
        /// CountryCodeDoesNotExist stands next to the item-notification keys without sharing a
        /// prefix with them. Only the identifier text tells each key apart; its position in the
        /// class means nothing to consumers.
        /// </summary>
        public const string CountryCodeDoesNotExist = nameof(CountryCodeDoesNotExist);
        public const string ItemMustBeSpecifiedForItemNotification = nameof(ItemMustBeSpecifiedForItemNotification);
        public const string ItemNotificationForSpecificItemAlreadyExist = nameof(ItemNotificationForSpecificItemAlreadyExist);

        /// <summary>
        /// RequestedQuantityOfSerializedItemMustBeOne contains the word One only as text. Like
        /// every key here, the string has no format placeholders, so it cannot carry a requested or
        /// actual quantity on its own.
        /// </summary>
        public const string RequestedQuantityOfSerializedItemMustBeOne = nameof(RequestedQuantityOfSerializedItemMustBeOne);
        public const string PickedQuantityCannotBeReduced = nameof(PickedQuantityCannotBeReduced);
        public const string TransferListItemQuantitiesError = nameof(TransferListItemQuantitiesError);
        public const string RestockedQuantityCannotBeReduced = nameof(RestockedQuantityCannotBeReduced);
        public const string ReceivedQuantityCannotBeSetForTransferLists = nameof(ReceivedQuantityCannotBeSetForTransferLists);

        /// <summary>
        /// Lead time, loan time and scrap period each get a BothValueAndUnit key and a
        /// CannotBeNegative key, and loan time also has LoanTimeMustBeSpecified. That gives seven
        /// keys for three durations, each with separate text.
        /// </summary>
        public const string BothValueAndUnitOfLeadTimeMustBeSet = nameof(BothValueAndUnitOfLeadTimeMustBeSet);
        public const string LeadTimeCannotBeNegative = nameof(LeadTimeCannotBeNegative);
        public const string BothValueAndUnitOfLoanTimeMustBeSet = nameof(BothValueAndUnitOfLoanTimeMustBeSet);
        public const string LoanTimeMustBeSpecified = nameof(LoanTimeMustBeSpecified);
        public const string LoanTimeCannotBeNegative = nameof(LoanTimeCannotBeNegative);
        public const string BothValueAndUnitOfScrapPeriodMustBeSet = nameof(BothValueAndUnitOfScrapPeriodMustBeSet);
        public const string ScrapPeriodCannotBeNegative = nameof(ScrapPeriodCannotBeNegative);
        public const string StepTypeCannotBeRemovedWhenAssignedToStep = nameof(StepTypeCannotBeRemovedWhenAssignedToStep);
        public const string FixedCostAllocationStepTypeCannotBeRemoved = nameof(FixedCostAllocationStepTypeCannotBeRemoved);

        /// <summary>
        /// The keys in this block start with a name that contains digits. nameof keeps the digits,
        /// so the first value is exactly its own 40-character identifier, digits included.
        /// </summary>
        public const string Ask200MachinesCannotBeConfiguredManually = nameof(Ask200MachinesCannotBeConfiguredManually);
        public const string InvalidFormatOfAsk200ConfigurationFile = nameof(InvalidFormatOfAsk200ConfigurationFile);
        public const string OnlyAsk200CanBeConfiguredUsingConfigurationFile = nameof(OnlyAsk200CanBeConfiguredUsingConfigurationFile);

        /// <summary>
        /// These two configuration-file keys follow the same pattern as two in the block above,
        /// InvalidFormatOf…ConfigurationFile and Only…CanBeConfiguredUsingConfigurationFile, with a
        /// different name in the gap. They are separate keys, so code handling both kinds of file
        /// must recognize both pairs.
        /// </summary>
        public const string InvalidFormatOfLantarioConfigurationFile = nameof(InvalidFormatOfLantarioConfigurationFile);
        public const string OnlyLantarioCanBeConfiguredUsingConfigurationFile = nameof(OnlyLantarioCanBeConfiguredUsingConfigurationFile);

        /// <summary>
        /// This block mixes configuration, capability and location keys, grouped only by blank
        /// lines. ItemLocationAssignmentCannotBeDeletedWhenInventoryIsInProgress here is distinct
        /// from ItemLocationAssignmentCannotBeDeleted declared later, even though one name begins
        /// with the other.
        /// </summary>
        public const string Ask200AlreadyConfigured = nameof(Ask200AlreadyConfigured);
        public const string MissingCapabilityToPerformOperation = nameof(MissingCapabilityToPerformOperation);
        public const string CannotHaveMultipleItemsOnLocation = nameof(CannotHaveMultipleItemsOnLocation);
        public const string CannotAssignSerializedItemOnLocation = nameof(CannotAssignSerializedItemOnLocation);
        public const string CannotDeleteItemDeviceAssignemntWhenItemsAreAssignedToLocations = nameof(CannotDeleteItemDeviceAssignemntWhenItemsAreAssignedToLocations);
        public const string ItemLocationAssignmentCannotBeDeletedWhenInventoryIsInProgress = nameof(ItemLocationAssignmentCannotBeDeletedWhenInventoryIsInProgress);
        public const string CannotDisableLocationWhenInventoryIsInProgress = nameof(CannotDisableLocationWhenInventoryIsInProgress);
        public const string StorageModuleDoesNotExist = nameof(StorageModuleDoesNotExist);
        public const string LantarioDataMatrixCodeIsInvalidForStorageModule = nameof(LantarioDataMatrixCodeIsInvalidForStorageModule);

        /// <summary>
        /// AllowedRangeForItemClassificationExceeded names a range but holds none; no bounds are
        /// stored in this class.
        /// </summary>
        public const string AllowedRangeForItemClassificationExceeded = nameof(AllowedRangeForItemClassificationExceeded);

        /// <summary>
        /// ItemActionListNotFound and the two InvalidListType keys share no prefix with other list
        /// keys such as PickListCannotBeFound; each is a standalone value.
        /// </summary>
        public const string ItemActionListNotFound = nameof(ItemActionListNotFound); 
        public const string InvalidListTypeForScrap = nameof(InvalidListTypeForScrap);
        public const string InvalidListTypeForCancel = nameof(InvalidListTypeForCancel);

        /// <summary>
        /// The deletion keys come in singular and plural pairs, such as StocksCannotBeDeleted
        /// beside StockCannotBeDeleted. Each pair differs by a single s, so the two strings compare
        /// unequal, and one must not be used in place of the other when matching.
        /// </summary>
        public const string StocksCannotBeDeleted = nameof(StocksCannotBeDeleted);
        public const string StockCannotBeDeleted = nameof(StockCannotBeDeleted);
        public const string DevicesCannotBeDeleted = nameof(DevicesCannotBeDeleted);
        public const string DeviceCannotBeDeleted = nameof(DeviceCannotBeDeleted);
        public const string ItemsCannotBeDeleted = nameof(ItemsCannotBeDeleted);
        public const string ItemCannotBeDeleted = nameof(ItemCannotBeDeleted);
        public const string ItemLocationAssignmentCannotBeDeleted = nameof(ItemLocationAssignmentCannotBeDeleted);
        public const string CADefinitionsCannotBeDeleted = nameof(CADefinitionsCannotBeDeleted);
        public const string CADefinitionCannotBeDeleted = nameof(CADefinitionCannotBeDeleted);

        /// <summary>
        /// Each CannotGenerateReportForNonExistent key names one entity kind. Two more with the
        /// same prefix, for custom fields and custom-field list items, appear much later among the
        /// custom-field keys, so a search on that prefix finds seven in all.
        /// </summary>
        public const string CannotGenerateReportForNonExistentStock = nameof(CannotGenerateReportForNonExistentStock);
        public const string CannotGenerateReportForNonExistentDevice = nameof(CannotGenerateReportForNonExistentDevice);
        public const string CannotGenerateReportForNonExistentItem = nameof(CannotGenerateReportForNonExistentItem);
        public const string CannotGenerateReportForNonExistentCADefinition = nameof(CannotGenerateReportForNonExistentCADefinition);
        public const string CannotGenerateReportForNonExistentCASet = nameof(CannotGenerateReportForNonExistentCASet);

        public const string UnableToChangeCentralStockTypeWhenSatelliteStockIsConnected = nameof(UnableToChangeCentralStockTypeWhenSatelliteStockIsConnected);
        public const string InventoryOnAPOnlyForOpenStorage = nameof(InventoryOnAPOnlyForOpenStorage);

        /// <summary>
        /// This block covers returns, serialized instances, documents and storage devices.
        /// NonExistentCategoryId and EmptyCategoryId are distinct keys even though both name the
        /// same field.
        /// </summary>
        public const string InvalidTypeOfReturn = nameof(InvalidTypeOfReturn);
        public const string CannotOperateWithScrappedSerializedItemInstance = nameof(CannotOperateWithScrappedSerializedItemInstance);
        public const string AdminPortalIsNotAvailableToGetItemLocations = nameof(AdminPortalIsNotAvailableToGetItemLocations);
        public const string AdminPortalIsNotAvailableToGetItemOrders = nameof(AdminPortalIsNotAvailableToGetItemOrders);
        /// <summary>
        /// InternalDocumentsMustBeImportedWithStream and ExternalDocumentCannotBeImportedWithStream
        /// parallel InternalDocumentsMustHaveStreams and ExternalDocumentsCannotHaveStreams near
        /// the top of the class. The singular Document in the second name here is part of its key.
        /// </summary>
        public const string InternalDocumentsMustBeImportedWithStream = nameof(InternalDocumentsMustBeImportedWithStream);
        public const string ExternalDocumentCannotBeImportedWithStream = nameof(ExternalDocumentCannotBeImportedWithStream);
        public const string StorageDeviceMustBeCreatedWithStatusNew = nameof(StorageDeviceMustBeCreatedWithStatusNew);
        public const string ReleasedStorageDeviceStatusCannotBeChanged = nameof(ReleasedStorageDeviceStatusCannotBeChanged);
        public const string NonExistentManufacturer = nameof(NonExistentManufacturer);
        public const string NonExistentCategoryId = nameof(NonExistentCategoryId);
        public const string EmptyCategoryId = nameof(EmptyCategoryId);
        public const string NonExistentServiceVendor = nameof(NonExistentServiceVendor);

        public const string ConsignmentInvoicesAreNotAllowed = nameof(ConsignmentInvoicesAreNotAllowed);
        public const string CannotAddLocationToNonControlledModule = nameof(CannotAddLocationToNonControlledModule);

        public const string LDCModuleIsNotSupportedForCurrentDevice = nameof(LDCModuleIsNotSupportedForCurrentDevice);
        public const string LDCStorageModuleShouldContainLocation = nameof(LDCStorageModuleShouldContainLocation);

        public const string CloudDeviceSupportsOnlyUsernameAndPasswordLoginMethod = nameof(CloudDeviceSupportsOnlyUsernameAndPasswordLoginMethod);

        public const string CannotConverterImageTypeDocumentToRealImage = nameof(CannotConverterImageTypeDocumentToRealImage);

        /// <summary>
        /// The pick-info keys are followed by a run of scrap keys. Some PickInfo keys mention
        /// settings and cost allocations, but this class reads no settings, so each key's text
        /// stays the same whatever those settings hold.
        /// </summary>
        public const string ItemDoesNotExist = nameof(ItemDoesNotExist);
        public const string PickInfoCanBeObtainedOnlyForDurableItems = nameof(PickInfoCanBeObtainedOnlyForDurableItems);
        public const string PickInfoCannotBeObtainedWhenCostAllocationsAreDisabled = nameof(PickInfoCannotBeObtainedWhenCostAllocationsAreDisabled);
        public const string PickInfoCannotBeObtainedWhenPickingOptionsAreDisabledInTheSettings = nameof(PickInfoCannotBeObtainedWhenPickingOptionsAreDisabledInTheSettings);
        public const string MissingCostAllocationsInfo = nameof(MissingCostAllocationsInfo);

        public const string CannotScrapWhenPickingOptionsAreDisabledInTheSettings = nameof(CannotScrapWhenPickingOptionsAreDisabledInTheSettings);
        public const string CannotScrapItemWithoutReason = nameof(CannotScrapItemWithoutReason);
        public const string ScrapReasonMustBeSelectedFromPredefinedValues = nameof(ScrapReasonMustBeSelectedFromPredefinedValues);
        public const string MissingPicksToScrap = nameof(MissingPicksToScrap);
        public const string PickToScrapCannotBeFound = nameof(PickToScrapCannotBeFound);
        public const string PickForDifferentItemCannotBeScrapped = nameof(PickForDifferentItemCannotBeScrapped);
        public const string CannotScrapPicksFromDifferentDevice = nameof(CannotScrapPicksFromDifferentDevice);
        public const string DocumentCannotBeUpdatedWhenTheStreamIsNotAvailable = nameof(DocumentCannotBeUpdatedWhenTheStreamIsNotAvailable);
        public const string CannotDisableLocationOnReleasedUnlockedDevice = nameof(CannotDisableLocationOnReleasedUnlockedDevice);
        public const string CannotAddAssignmentOnDisabledLocation = nameof(CannotAddAssignmentOnDisabledLocation);
        public const string CannotDisableOrEnableAlreadyDisabledOrEnabledLocation = nameof(CannotDisableOrEnableAlreadyDisabledOrEnabledLocation);
        
        /// <summary>
        /// The service-list and calibration-list keys come in pairs: vendor-device uniqueness,
        /// items already present, and duplicate instances.
        /// SerializedItemInstanceAlreadyExistInServiceList, the service-list counterpart of the
        /// calibration key below, is declared far above among the installation-type keys.
        /// </summary>
        public const string OnlyOneServiceListPerVendorDeviceCombination = nameof(OnlyOneServiceListPerVendorDeviceCombination);
        public const string OnlyOneCalibrationListPerVendorDeviceCombination = nameof(OnlyOneCalibrationListPerVendorDeviceCombination);
        public const string SelectedItemIsAlreadyPresentInTheServiceList = nameof(SelectedItemIsAlreadyPresentInTheServiceList);
        public const string SelectedItemIsAlreadyPresentInTheCalibrationList = nameof(SelectedItemIsAlreadyPresentInTheCalibrationList);
        public const string SerializedItemInstanceAlreadyExistInCalibrationList = nameof(SerializedItemInstanceAlreadyExistInCalibrationList);
        /// <summary>
        /// These four keys, total against picked, total against received, picked against received
        /// and picked against restocked, describe an ordering of counts only in words. The class
        /// stores none of the counts.
        /// </summary>
        public const string TotalQuantityCannotBeLessThanPickedQuantity = nameof(TotalQuantityCannotBeLessThanPickedQuantity);
        public const string TotalQuantityCannotBeLessThanReceivedQuantity = nameof(TotalQuantityCannotBeLessThanReceivedQuantity);
        public const string PickedQuantityCannotBeLessThanReceivedQuantity = nameof(PickedQuantityCannotBeLessThanReceivedQuantity);
        public const string PickedQuantityCannotBeLessThanRestockedQuantity = nameof(PickedQuantityCannotBeLessThanRestockedQuantity);
        public const string CannotFindSerializedItemInstanceForItem = nameof(CannotFindSerializedItemInstanceForItem);

        /// <summary>
        /// The three AlternativeItem keys, for self reference, not found and empty, are separate
        /// values; a caller picks one by name and the text follows from it.
        /// </summary>
        public const string AlternativeItemSelfReference = nameof(AlternativeItemSelfReference);
        public const string AlternativeItemNotFound = nameof(AlternativeItemNotFound);
        public const string AlternativeItemCannotBeEmpty = nameof(AlternativeItemCannotBeEmpty);

        public const string PricePerPieceMustBeDefined = nameof(PricePerPieceMustBeDefined);
        
        public const string ItemInActivePurchaseOrder = nameof(ItemInActivePurchaseOrder);

        /// <summary>
        /// SerialNoIsMissingOnLocationControlledStorageDevice uses SerialNo where other keys use
        /// SerialNumber. Since the value is the identifier, a search through key text must cover
        /// both forms.
        /// </summary>
        public const string SerialNoIsMissingOnLocationControlledStorageDevice = nameof(SerialNoIsMissingOnLocationControlledStorageDevice);
        public const string CresentDeviceWithSerialNoDoesNotExist = nameof(CresentDeviceWithSerialNoDoesNotExist);
        public const string DeviceMissingInServiceList = nameof(DeviceMissingInServiceList);
        
        /// <summary>
        /// ExternalItemIdMustBeDefined and ExternalIdMustBeDefined differ only by the word Item.
        /// The ExternalPickListId keys below use the same MustBeDefined and MustBeUnique endings.
        /// </summary>
        public const string ExternalItemIdMustBeDefined = nameof(ExternalItemIdMustBeDefined);
        public const string ExternalIdMustBeDefined = nameof(ExternalIdMustBeDefined);
        public const string ExternalItemIdMustBeUnique = nameof(ExternalItemIdMustBeUnique);
        
        public const string NameMustBeDefined = nameof(NameMustBeDefined);
        
        public const string ExternalPickListIdMustBeDefined = nameof(ExternalPickListIdMustBeDefined);
        public const string ExternalPickListIdMustBeUnique = nameof(ExternalPickListIdMustBeUnique);

        public const string ItemForTranslationNotFound = nameof(ItemForTranslationNotFound);
        public const string ItemForNotificationNotFound = nameof(ItemForNotificationNotFound);

        public const string DeviceTypeCannotBeChanged = nameof(DeviceTypeCannotBeChanged);

        /// <summary>
        /// The cabinet keys use both the ExtensionCabinetID and the CabinetExtensionID word orders.
        /// The exact order in each identifier is the key, so a pattern that expects one order
        /// misses the other.
        /// </summary>
        public const string MultipleMasterCabinets = nameof(MultipleMasterCabinets);
        public const string MissingMasterCabinet = nameof(MissingMasterCabinet);
        public const string IncorrectExtensionCabinetIDForMaster = nameof(IncorrectExtensionCabinetIDForMaster);
        public const string IncorrectExtensionCabinetIDForSlave = nameof(IncorrectExtensionCabinetIDForSlave);
        public const string MultipleStorageDevicesWithSameCabinetExtensionID = nameof(MultipleStorageDevicesWithSameCabinetExtensionID);
        public const string MultipleStorageDevicesWithSameSerialNumber = nameof(MultipleStorageDevicesWithSameSerialNumber);
        public const string CannotDeleteMasterWhenSlaveExists = nameof(CannotDeleteMasterWhenSlaveExists);

        public const string PurchasePackageQuantityMustBeGreaterThanZero = nameof(PurchasePackageQuantityMustBeGreaterThanZero);
        public const string ApexDeviceTypeMismatch = nameof(ApexDeviceTypeMismatch);

        /// <summary>
        /// The return and restock keys for disabled and not-weighted locations form a two-by-two
        /// set of four distinct keys. The operation name comes first, so the Return and Restock
        /// keys sort apart alphabetically.
        /// </summary>
        public const string CannotReturnToDisabledLocation = nameof(CannotReturnToDisabledLocation);
        public const string CannotReturnToNotWeightedLocation = nameof(CannotReturnToNotWeightedLocation);
        public const string CannotRestockToDisabledLocation = nameof(CannotRestockToDisabledLocation);
        public const string CannotRestockToNotWeightedLocation = nameof(CannotRestockToNotWeightedLocation);

        public const string PickHasBeenAlreadyRegistered = nameof(PickHasBeenAlreadyRegistered);
        public const string ServiceVendorIsNotInternal = nameof(ServiceVendorIsNotInternal);

        /// <summary>
        /// Seven keys that follow end in NotAllowedForAssembly, one per field. Leadtime in one of
        /// them has a lowercase t, while the lead-time keys above write LeadTime, and each value
        /// keeps whatever casing its identifier has.
        /// </summary>
        public const string CannotHaveConsumableAssemblyItem = nameof(CannotHaveConsumableAssemblyItem);
        public const string VendorIsNotAllowedForAssembly = nameof(VendorIsNotAllowedForAssembly);
        public const string VendorOrderCodeNotAllowedForAssembly = nameof(VendorOrderCodeNotAllowedForAssembly);
        public const string VendorLeadtimeNotAllowedForAssembly = nameof(VendorLeadtimeNotAllowedForAssembly);
        public const string VendorPricePerPieceNotAllowedForAssembly = nameof(VendorPricePerPieceNotAllowedForAssembly);
        public const string VendorGrossPricePerPieceNotAllowedForAssembly = nameof(VendorGrossPricePerPieceNotAllowedForAssembly);
        public const string PurchasePackageQuantityNotAllowedForAssembly = nameof(PurchasePackageQuantityNotAllowedForAssembly);
        public const string ManufacturerNotAllowedForAssembly = nameof(ManufacturerNotAllowedForAssembly);
        public const string CannotUpdateIsAssemblyFlag = nameof(CannotUpdateIsAssemblyFlag);
        public const string CannotCreateAssemblies = nameof(CannotCreateAssemblies);
        public const string HasNonUniqueAssemblyCombination = nameof(HasNonUniqueAssemblyCombination);
        public const string HasNonUniqueAssemblyItemPosition = nameof(HasNonUniqueAssemblyItemPosition);
        public const string ItemIsNotAssembly = nameof(ItemIsNotAssembly);
        public const string InvalidAssemblyItemType = nameof(InvalidAssemblyItemType);
        public const string CannotDeleteIfItemIsAssemblyItem = nameof(CannotDeleteIfItemIsAssemblyItem);
        public const string AssemblyWithoutAssemblyItems = nameof(AssemblyWithoutAssemblyItems);
        /// <summary>
        /// QtyNotAvailable is used as written. Its key is exactly the text QtyNotAvailable, so a
        /// lookup must use that short form and not any other wording.
        /// </summary>
        public const string QtyNotAvailable = nameof(QtyNotAvailable);
        public const string InaccessibleItem = nameof(InaccessibleItem);
        public const string InvalidAssemblyQuantity = nameof(InvalidAssemblyQuantity);

        /// <summary>
        /// The three auto-update keys are separate values. The time their names mention is not held
        /// here.
        /// </summary>
        public const string MissingTimeForAutoUpdate = nameof(MissingTimeForAutoUpdate);
        public const string InvalidValueForTimeForAutoUpdate = nameof(InvalidValueForTimeForAutoUpdate);
        public const string AutoUpdateIsInvalidForCloudDevices = nameof(AutoUpdateIsInvalidForCloudDevices);

        /// <summary>
        /// Most keys from PickListNameIsMandatory to PicksCannotBeUploadedVersionMismatch mention
        /// pick lists by name. Two in the middle concern cost-allocation steps instead, and the
        /// prefix varies between PickList, PickLists and Picks, while ItemNotFoundOnPickList
        /// carries it at the end. So no single prefix selects the whole group.
        /// </summary>
        public const string PickListNameIsMandatory = nameof(PickListNameIsMandatory);
        public const string PickListCACountMismatch = nameof(PickListCACountMismatch);
        public const string PickListInvalidItemQuantity = nameof(PickListInvalidItemQuantity);
        public const string PickListIncorrectCALevel = nameof(PickListIncorrectCALevel);
        public const string PickListsFromAdminPortalCannotBeObtained = nameof(PickListsFromAdminPortalCannotBeObtained);
        public const string PicksCannotBeUploadedToAdminPortal = nameof(PicksCannotBeUploadedToAdminPortal);
        public const string PickListCannotBeFound = nameof(PickListCannotBeFound);
        public const string PickListPickListIdMismatch = nameof(PickListPickListIdMismatch);
        public const string PickListItemIdMismatch = nameof(PickListItemIdMismatch);
        public const string PickListItemRelationsNotSet = nameof(PickListItemRelationsNotSet);
        public const string InvalidCostAllocationStepTypeHierarchyExpected = nameof(InvalidCostAllocationStepTypeHierarchyExpected);
        public const string NonMatchingCostAllocationSteps = nameof(NonMatchingCostAllocationSteps);
        public const string ItemNotFoundOnPickList = nameof(ItemNotFoundOnPickList);
        public const string CannotPickMoreThanAvailableOnPickList = nameof(CannotPickMoreThanAvailableOnPickList);
        public const string PickListsDisableInSettings = nameof(PickListsDisableInSettings);
        public const string PickListNoItemsToPick = nameof(PickListNoItemsToPick);
        public const string PickListsCannotBeDownloadedVersionMismatch = nameof(PickListsCannotBeDownloadedVersionMismatch);
        public const string PickListItemsDuplication = nameof(PickListItemsDuplication);
        public const string PickListUserDuplication = nameof(PickListUserDuplication);
        public const string PickListUserGroupDuplication = nameof(PickListUserGroupDuplication);
        public const string PicksCannotBeUploadedVersionMismatch = nameof(PicksCannotBeUploadedVersionMismatch);

        public const string InvalidTX750Locations = nameof(InvalidTX750Locations);

        /// <summary>
        /// InvalidThroughFlagModuleCombination and InvalidThroughFlagDeviceCombination differ by
        /// one word and are independent keys.
        /// </summary>
        public const string InvalidThroughFlagModuleCombination = nameof(InvalidThroughFlagModuleCombination);
        public const string InvalidThroughFlagDeviceCombination = nameof(InvalidThroughFlagDeviceCombination);

        /// <summary>
        /// Eleven keys in this block carry the SupportEmail wording: nine start with it, and the
        /// two UnableToCollect keys end with ForSupportEmail. ItemAlreadyInTheList at the end of
        /// the block is unrelated to them by name, and SupportEmailIsInvalid is declared further
        /// down.
        /// </summary>
        public const string SupportEmailMissingMandatoryInformation = nameof(SupportEmailMissingMandatoryInformation);
        public const string SupportEmailMissingCustomerInformation = nameof(SupportEmailMissingCustomerInformation);
        public const string SupportEmailMissingDeviceIdForOnPremise = nameof(SupportEmailMissingDeviceIdForOnPremise);
        public const string SupportEmailUnableToAttachLogsInCloud = nameof(SupportEmailUnableToAttachLogsInCloud);
        public const string SupportEmailMissingImage = nameof(SupportEmailMissingImage);
        public const string SupportEmailProvidedDeviceDoesNotExist = nameof(SupportEmailProvidedDeviceDoesNotExist);
        public const string SupportEmailNotConfiguredForCurrentBrand = nameof(SupportEmailNotConfiguredForCurrentBrand);
        public const string SupportEmailMissingSmtpServerAddress = nameof(SupportEmailMissingSmtpServerAddress);
        public const string SupportEmailSmtpException = nameof(SupportEmailSmtpException);
        public const string UnableToCollectLogsForSupportEmail = nameof(UnableToCollectLogsForSupportEmail);
        public const string UnableToCollectScreenshotForSupportEmail = nameof(UnableToCollectScreenshotForSupportEmail);
        public const string ItemAlreadyInTheList = nameof(ItemAlreadyInTheList);

        /// <summary>
        /// The MaxCountOf keys for devices, cloud devices and all devices are three separate
        /// values; no count limit is stored in this class.
        /// </summary>
        public const string MaxCountOfDevicesLimitReached = nameof(MaxCountOfDevicesLimitReached);
        public const string MaxCountOfCloudDevicesLimitReached = nameof(MaxCountOfCloudDevicesLimitReached);
        public const string MaxCountOfAllDevicesLimitReached = nameof(MaxCountOfAllDevicesLimitReached);

        /// <summary>
        /// Three models each get an address key plus Y, Z and dimension keys, twelve in all, and
        /// two further address keys for other models end the block. The shared model-family word is
        /// capitalized differently in the address keys than in the location and dimension keys, and
        /// ordinal matching treats those as different text.
        /// </summary>
        public const string InvalidAutocribVX500StorageModuleAddress = nameof(InvalidAutocribVX500StorageModuleAddress);
        public const string InvalidAutocribVX1000StorageModuleAddress = nameof(InvalidAutocribVX1000StorageModuleAddress);
        public const string InvalidAutocribLX2000StorageModuleAddress = nameof(InvalidAutocribLX2000StorageModuleAddress);
        public const string InvalidStockLocationYForAutoCribVX500Device = nameof(InvalidStockLocationYForAutoCribVX500Device);
        public const string InvalidStockLocationYForAutoCribVX1000Device = nameof(InvalidStockLocationYForAutoCribVX1000Device);
        public const string InvalidStockLocationYForAutoCribLX2000Device = nameof(InvalidStockLocationYForAutoCribLX2000Device);
        public const string InvalidStockLocationZForAutoCribVX500Device = nameof(InvalidStockLocationZForAutoCribVX500Device);
        public const string InvalidStockLocationZForAutoCribVX1000Device = nameof(InvalidStockLocationZForAutoCribVX1000Device);
        public const string InvalidStockLocationZForAutoCribLX2000Device = nameof(InvalidStockLocationZForAutoCribLX2000Device);
        public const string InvalidDimensionForAutoCribVX500Value = nameof(InvalidDimensionForAutoCribVX500Value);
        public const string InvalidDimensionForAutoCribVX1000Value = nameof(InvalidDimensionForAutoCribVX1000Value);
        public const string InvalidDimensionForAutoCribLX2000Value = nameof(InvalidDimensionForAutoCribLX2000Value);
        public const string InvalidAutocribTX750StorageModuleAddress = nameof(InvalidAutocribTX750StorageModuleAddress);
        public const string InvalidAutocribLockerFXStorageModuleAddress = nameof(InvalidAutocribLockerFXStorageModuleAddress);

        /// <summary>
        /// The two-member blocks here follow one pattern, InvalidStorageModuleAddressFor…Device and
        /// InvalidLocationSettingsIn…Device, with a different model name in each; every one is its
        /// own key.
        /// </summary>
        public const string InvalidStorageModuleAddressForAsk200Device = nameof(InvalidStorageModuleAddressForAsk200Device);
        public const string InvalidLocationSettingsInAsk200Device = nameof(InvalidLocationSettingsInAsk200Device);

        public const string InvalidStorageModuleAddressForLantarioDevice = nameof(InvalidStorageModuleAddressForLantarioDevice);
        public const string InvalidLocationSettingsInLantarioDevice = nameof(InvalidLocationSettingsInLantarioDevice);

        /// <summary>
        /// SupportEmailIsInvalid belongs by name with the support-email keys above but is declared
        /// here beside ContactEmailIsInvalid. Its position changes nothing, though a prefix search
        /// has to cover the whole file to find it.
        /// </summary>
        public const string SupportEmailIsInvalid = nameof(SupportEmailIsInvalid);
        public const string ContactEmailIsInvalid = nameof(ContactEmailIsInvalid);

        public const string CannotHaveNonControlledModule = nameof(CannotHaveNonControlledModule);

        public const string SpecifiedCustomFieldDoesNotExist = nameof(SpecifiedCustomFieldDoesNotExist);
        public const string PickListUserCannotBeFound = nameof(PickListUserCannotBeFound);
        public const string PickListUserGroupCannotBeFound = nameof(PickListUserGroupCannotBeFound);

        /// <summary>
        /// Eight keys, from CAStepNotExistsWithOrder to CAValueAlreadyDefinedInPickList, start with
        /// CA and are used as written. ItemDescriptionTooLong after them is unrelated by name.
        /// </summary>
        public const string CAStepNotExistsWithOrder = nameof(CAStepNotExistsWithOrder);
        public const string CAValueNotExistsForStep = nameof(CAValueNotExistsForStep);
        public const string CAValueNotSpecified = nameof(CAValueNotSpecified);
        public const string CATextValueNotValid = nameof(CATextValueNotValid);
        public const string CAValueNotAllowedForTextType = nameof(CAValueNotAllowedForTextType);
        public const string CAValueNotBelongToStep = nameof(CAValueNotBelongToStep);
        public const string CAValueNotExists = nameof(CAValueNotExists);
        public const string CAValueAlreadyDefinedInPickList = nameof(CAValueAlreadyDefinedInPickList);
        public const string ItemDescriptionTooLong = nameof(ItemDescriptionTooLong);

        /// <summary>
        /// Eight of these ten keys begin with CASet; CADefinitionValueMissing and
        /// CannotRemoveLastCAStep break that prefix. CASetIDNotUnique writes ID in capitals while
        /// CASetInvalidExternalId writes Id, and each value keeps its own casing.
        /// </summary>
        public const string CASetOneMustExist = nameof(CASetOneMustExist);
        public const string CASetNameNotUnique = nameof(CASetNameNotUnique);
        public const string CASetIDNotUnique = nameof(CASetIDNotUnique);
        public const string CASetInvalidExternalId = nameof(CASetInvalidExternalId);
        public const string CASetNotExist = nameof(CASetNotExist);
        public const string CASetsCannotBeDeleted = nameof(CASetsCannotBeDeleted);
        public const string CASetCannotBeDeleted = nameof(CASetCannotBeDeleted);
        public const string CASetNotUniqueWithinEntity = nameof(CASetNotUniqueWithinEntity);
        public const string CADefinitionValueMissing = nameof(CADefinitionValueMissing);
        public const string CannotRemoveLastCAStep = nameof(CannotRemoveLastCAStep);

        /// <summary>
        /// The thirteen Moving keys here describe moving one entity to a different parent. Their
        /// endings vary between IsDisallowed and IsNotAllowed, and all of that text is kept in the
        /// values exactly.
        /// </summary>
        public const string MovingStorageDeviceToDifferentIsDisallowed = nameof(MovingStorageDeviceToDifferentIsDisallowed);
        public const string MovingStorageModuleToDifferentStorageDeviceIsDisallowed = nameof(MovingStorageModuleToDifferentStorageDeviceIsDisallowed);
        public const string MovingStockLocationToDifferentStorageDeviceIsNotAllowed = nameof(MovingStockLocationToDifferentStorageDeviceIsNotAllowed);
        public const string MovingStockLocationToDifferentStorageModuleIsNotAllowed = nameof(MovingStockLocationToDifferentStorageModuleIsNotAllowed);

        public const string MovingItemLocationAssignmentToDifferentLocationIsNotAllowed = nameof(MovingItemLocationAssignmentToDifferentLocationIsNotAllowed);
        public const string MovingItemLocationAssignmentToDifferentItemIsNotAllowed = nameof(MovingItemLocationAssignmentToDifferentItemIsNotAllowed);
        public const string MovingItemDeviceAssignmentToDifferentDeviceIsNotAllowed = nameof(MovingItemDeviceAssignmentToDifferentDeviceIsNotAllowed);
        public const string MovingItemDeviceAssignmentToDifferentItemIsNotAllowed = nameof(MovingItemDeviceAssignmentToDifferentItemIsNotAllowed);
        public const string MovingCAStepToDifferentSetIsNotAllowed = nameof(MovingCAStepToDifferentSetIsNotAllowed);
        public const string MovingCAValueToDifferentSetIsNotAllowed = nameof(MovingCAValueToDifferentSetIsNotAllowed);
        public const string MovingCAInstanceToDifferentSetIsNotAllowed = nameof(MovingCAInstanceToDifferentSetIsNotAllowed);
        public const string MovingCAValueToDifferentStepIsNotAllowed = nameof(MovingCAValueToDifferentStepIsNotAllowed);
        public const string MovingCAInstanceToDifferentValueIsNotAllowed = nameof(MovingCAInstanceToDifferentValueIsNotAllowed);
        public const string UpdateOfSerializedInstanceIsNotAllowed = nameof(UpdateOfSerializedInstanceIsNotAllowed);
        public const string CannotChangeStepTypeForCALevel = nameof(CannotChangeStepTypeForCALevel);

        /// <summary>
        /// Twelve keys share the StockOptimization prefix, and each is distinct. RunningTaskFound,
        /// TaskFound and TaskNotFound differ by one or two words, so a consumer must compare whole
        /// strings, not prefixes.
        /// </summary>
        public const string StockOptimizationIncorrectTimePeriod = nameof(StockOptimizationIncorrectTimePeriod);
        public const string StockOptimizationIncorrectServiceLevel = nameof(StockOptimizationIncorrectServiceLevel);
        public const string StockOptimizationMissingOrderingDays = nameof(StockOptimizationMissingOrderingDays);
        public const string StockOptimizationRunningTaskFound = nameof(StockOptimizationRunningTaskFound);
        public const string StockOptimizationTaskFound = nameof(StockOptimizationTaskFound);
        public const string StockOptimizationTaskNotFound = nameof(StockOptimizationTaskNotFound);
        public const string StockOptimizationDisabledForCustomer = nameof(StockOptimizationDisabledForCustomer);
        public const string StockOptimizationInvalidUrl = nameof(StockOptimizationInvalidUrl);
        public const string StockOptimizationInvalidSimulationUrl = nameof(StockOptimizationInvalidSimulationUrl);
        public const string StockOptimizationResultNotReady = nameof(StockOptimizationResultNotReady);
        public const string StockOptimizationInvalidSafetyStockValue = nameof(StockOptimizationInvalidSafetyStockValue);
        public const string StockOptimizationNotFound = nameof(StockOptimizationNotFound);

        /// <summary>
        /// NotExistingUser is a prefix of NotExistingUserGroup, so a StartsWith test against the
        /// shorter key also accepts the longer one; only a full equality check tells them apart.
        /// </summary>
        public const string CASetMissingInDefinition = nameof(CASetMissingInDefinition);
        public const string IncompleteCAHierarchyList = nameof(IncompleteCAHierarchyList);
        public const string CAValuesMissing = nameof(CAValuesMissing);
        public const string NotExistingUser = nameof(NotExistingUser);
        public const string NotExistingUserGroup = nameof(NotExistingUserGroup);
        public const string ItemNotFound = nameof(ItemNotFound);
        public const string CategoryNotFound = nameof(CategoryNotFound);

        public const string InvalidConfigFileFormat = nameof(InvalidConfigFileFormat);

        public const string ItemLocationQuantityCannotBeChanged = nameof(ItemLocationQuantityCannotBeChanged);

        /// <summary>
        /// Mandatory field for VAS validation
        /// </summary>
        public const string VASCodeMustBeDefined = nameof(VASCodeMustBeDefined);

        /// <summary>
        /// Mandatory field for VAS validation
        /// </summary>
        public const string VASTypeCodeMustBeDefined = nameof(VASTypeCodeMustBeDefined);

        /// <summary>
        /// VAS maximum length validation message.
        /// </summary>
        public const string VASCodeLengthExceeded = nameof(VASCodeLengthExceeded);

        /// <summary>
        /// VASType maximum length validation message.
        /// </summary>
        public const string VASTypeCodeLengthExceeded = nameof(VASTypeCodeLengthExceeded);

        /// <summary>
        /// VASType content validation message.
        /// </summary>
        public const string VASContentLengthExceeded = nameof(VASContentLengthExceeded);

        /// <summary>
        /// The opening-address and tray keys start here. PortNumberIsMissing differs from
        /// CommunicationPortIsMissingOnLocationControlledStorageDevice near the top of the class,
        /// and both are valid keys.
        /// </summary>
        public const string StorageDeviceOpeningAddressNotSet = nameof(StorageDeviceOpeningAddressNotSet);
        public const string ElevatorIdNotSet = nameof(ElevatorIdNotSet);
        public const string OpeningNumberNotSet = nameof(OpeningNumberNotSet);
        public const string StorageDeviceIncorrectOpeningAddress = nameof(StorageDeviceIncorrectOpeningAddress);
        public const string StorageDeviceInvalidNumberOfTrays = nameof(StorageDeviceInvalidNumberOfTrays);
        public const string StorageDeviceTrayDimensionsNotValid = nameof(StorageDeviceTrayDimensionsNotValid);
        public const string StorageDeviceTrayDimensionsCannotBeChanged = nameof(StorageDeviceTrayDimensionsCannotBeChanged);
        public const string PortNumberIsMissing = nameof(PortNumberIsMissing);

        public const string MaximumNumberOfStockLocationsReached = nameof(MaximumNumberOfStockLocationsReached);

        /// <summary>
        /// Six CannotBeNegativeNumber keys follow, one per numeric field. The sign check their
        /// names describe is not made here, and each field has its own key.
        /// </summary>
        public const string MinQuantityCannotBeNegativeNumber = nameof(MinQuantityCannotBeNegativeNumber);
        public const string MaxQuantityCannotBeNegativeNumber = nameof(MaxQuantityCannotBeNegativeNumber);
        public const string OrderPointCannotBeNegativeNumber = nameof(OrderPointCannotBeNegativeNumber);
        public const string PricePerPieceCannotBeNegativeNumber = nameof(PricePerPieceCannotBeNegativeNumber);
        public const string GrossPricePerPieceCannotBeNegativeNumber = nameof(GrossPricePerPieceCannotBeNegativeNumber);
        public const string CriticalLevelCannotBeNegativeNumber = nameof(CriticalLevelCannotBeNegativeNumber);

        /// <summary>
        /// MissingStockLocationPosition and MissingStockLocationName, declared much later, both
        /// begin with MissingStockLocation, so a StartsWith test on that prefix matches both.
        /// </summary>
        public const string MissingStockLocationPosition = nameof(MissingStockLocationPosition);
        public const string TrayStorageModuleInvalidManufacturer = nameof(TrayStorageModuleInvalidManufacturer);
        public const string MoreTrayStorageModulesFound = nameof(MoreTrayStorageModulesFound);
        public const string CannotHaveSingleLocationInTrayBaseLocation = nameof(CannotHaveSingleLocationInTrayBaseLocation);
        public const string CannotHaveDiffrentTypeInOneModuleLayer = nameof(CannotHaveDiffrentTypeInOneModuleLayer);
        public const string CannotChangeStorageModuleDimension = nameof(CannotChangeStorageModuleDimension);

        public const string MissingCapabilityToUseLocationsWithShelves = nameof(MissingCapabilityToUseLocationsWithShelves);

        /// <summary>
        /// QuantityMustBeLessOrEqualToMaxValue here and QuantityMustBeLessOrEqualToMaxQuantity
        /// declared earlier match up to their last word; they are different keys.
        /// </summary>
        public const string QuantityMustBeLessOrEqualToMaxValue = nameof(QuantityMustBeLessOrEqualToMaxValue);

        /// <summary>
        /// The digits in MaxQuantityMustBeLessOrEqualTo999999 are characters of the identifier and
        /// therefore of the key text. This class holds no numeric constant.
        /// </summary>
        public const string MaxQuantityMustBeLessOrEqualTo999999 = nameof(MaxQuantityMustBeLessOrEqualTo999999);

        /// <summary>
        /// Some MinQuantityForService keys contain Not4; the digit is part of the identifier and so
        /// of the key, and a lookup must use it as written.
        /// </summary>
        public const string MinQuantityForServiceOutOfRange = nameof(MinQuantityForServiceOutOfRange);

        public const string MinQuantityForServiceNot4Consumable = nameof(MinQuantityForServiceNot4Consumable);
        public const string MinQuantityForServiceNot4Assembly = nameof(MinQuantityForServiceNot4Assembly);

        public const string InvalidAssignmentRuleForConsumableItems = nameof(InvalidAssignmentRuleForConsumableItems);

        public const string InvalidQuantityOnItemLocationsForRestock = nameof(InvalidQuantityOnItemLocationsForRestock);
        
        /// <summary>
        /// These three keys compare sums of quantities in their wording. They are plain text with
        /// no placeholders, so the key itself carries none of the quantities involved.
        /// </summary>
        public const string NotReceivedAndReceivedQuantityIsGreaterThanAvailableItems = nameof(NotReceivedAndReceivedQuantityIsGreaterThanAvailableItems);
        public const string AvailableQuantityIsGreaterThanTotalItems = nameof(AvailableQuantityIsGreaterThanTotalItems);
        public const string ScrappedAndReceivedQuantityIsGreaterThanAvailableItems = nameof(ScrappedAndReceivedQuantityIsGreaterThanAvailableItems);

        public const string OverstockingNotAllowedForItemOrVendor = nameof(OverstockingNotAllowedForItemOrVendor);
        public const string InvalidOrderTypeForOverstocking = nameof(InvalidOrderTypeForOverstocking);

        public const string CannotOrderToSatelliteForNonSatelliteDevices = nameof(CannotOrderToSatelliteForNonSatelliteDevices);
        public const string ItemLocationAssignmentDoesNotExist = nameof(ItemLocationAssignmentDoesNotExist);
        public const string ScrapAndMoveOperationsDoNotRequireLocations = nameof(ScrapAndMoveOperationsDoNotRequireLocations);
        public const string AllReturnsMustBeAssociatedWithPicks = nameof(AllReturnsMustBeAssociatedWithPicks);

        public const string MissingLanguageOnPremise = nameof(MissingLanguageOnPremise);

        public const string SpecifiedDeviceDoesNotExist = nameof(SpecifiedDeviceDoesNotExist);

        public const string CannotSendInventorySummary = nameof(CannotSendInventorySummary);
        public const string CannotSendInventoryEmailForItem = nameof(CannotSendInventoryEmailForItem);

        public const string IncorrectUOMRatio = nameof(IncorrectUOMRatio);
        public const string MissingItemUOM = nameof(MissingItemUOM);
        public const string IncorrectPurchaseQuantityForRatio = nameof(IncorrectPurchaseQuantityForRatio);

        public const string CannotDeleteDeviceOrderOpened = nameof(CannotDeleteDeviceOrderOpened);

        public const string RegionCodeTooLong = nameof(RegionCodeTooLong);

        /// <summary>
        /// ImageDocumentForItemAlreadyExists, ImageDocumentForItemDoesNotExist and
        /// ItemImageNotFound are three keys, the last without the ImageDocument prefix.
        /// ItemCannotHaveTwoDocumentsSetAsImage near the top is a fourth image-related key.
        /// </summary>
        public const string ImageDocumentForItemAlreadyExists = nameof(ImageDocumentForItemAlreadyExists);
        public const string ImageDocumentForItemDoesNotExist = nameof(ImageDocumentForItemDoesNotExist);
        public const string ItemImageNotFound = nameof(ItemImageNotFound);

        /// <summary>
        /// ItemStatusMustBeReleasedOrOutgoing says Released, while the earlier state keys such as
        /// PickWitItemInStateOtherThanReleaseOrOutgoingIsDisallowed say Release. Each value is
        /// exactly its own identifier.
        /// </summary>
        public const string ItemStatusMustBeReleasedOrOutgoing = nameof(ItemStatusMustBeReleasedOrOutgoing);
        public const string CannotCreateItemWithOutgoingStatus = nameof(CannotCreateItemWithOutgoingStatus);
        public const string InvalidItemSettingsReasonCodeForScrapValue = nameof(InvalidItemSettingsReasonCodeForScrapValue);
        public const string InvalidDocumentExtension = nameof(InvalidDocumentExtension);
        public const string MissingStockLocationName = nameof(MissingStockLocationName);

        public const string GLAccountLengthExceeded = nameof(GLAccountLengthExceeded);

        /// <summary>
        /// These keys each state one comparison in words. ReceivedQuantityLessThanRestockedQuantity
        /// below and the earlier PickedQuantityCannotBeLessThanRestockedQuantity are separate keys.
        /// </summary>
        public const string QuantityForServiceCannotBeLessOrEqualThanZero = nameof(QuantityForServiceCannotBeLessOrEqualThanZero);
        public const string ScrappedQuantityHigherThanPickedQuantity = nameof(ScrappedQuantityHigherThanPickedQuantity);

        public const string ReceivedQuantityLessThanRestockedQuantity = nameof(ReceivedQuantityLessThanRestockedQuantity);

        public const string SerializedItemDocumentsMustHaveStreams = nameof(SerializedItemDocumentsMustHaveStreams);

        public const string NonExistentSerializedItemInstance = nameof(NonExistentSerializedItemInstance);
        public const string SerializedItemInstanceReferenceCannotBeChanged = nameof(SerializedItemInstanceReferenceCannotBeChanged);

        public const string CannotAddInstanceInServiceState = nameof(CannotAddInstanceInServiceState);

        /// <summary>
        /// Two comment keys surround an instance-id key. The maximum length that
        /// MaximalCommentLengthReached names is not stored here.
        /// </summary>
        public const string MaximalCommentLengthReached = nameof(MaximalCommentLengthReached);
        public const string MissingSerializedItemInstanceId = nameof(MissingSerializedItemInstanceId);
        public const string CommentWithoutText = nameof(CommentWithoutText);

        public const string CannotSetStatusWhenInstanceIsInDevice = nameof(CannotSetStatusWhenInstanceIsInDevice);

        /// <summary>
        /// These length-exceeded keys cover order codes, bar codes, a classification and service
        /// codes, and ServiceCalibrationIdMismatch sits among them with a different ending. The
        /// lengths are not defined in this class, and ItemBarCodeTooLong further down uses TooLong
        /// rather than LengthExceeded.
        /// </summary>
        public const string VendorItemOrderCodeLengthExceeded = nameof(VendorItemOrderCodeLengthExceeded);
        public const string VendorItemBarCodeLengthExceeded = nameof(VendorItemBarCodeLengthExceeded);
        public const string GtcClassificationLengthExceeded = nameof(GtcClassificationLengthExceeded);
        public const string ManufacturerItemOrderCodeLengthExceeded = nameof(ManufacturerItemOrderCodeLengthExceeded);
        public const string ServiceCalibrationIdMismatch = nameof(ServiceCalibrationIdMismatch);
        public const string ServiceCodeLengthExceeded = nameof(ServiceCodeLengthExceeded);

        public const string ShowOnSfiNotForExternalDocuments = nameof(ShowOnSfiNotForExternalDocuments);

        public const string MaximalCAValueLengthReached = nameof(MaximalCAValueLengthReached);

        public const string ShowPriceAsMustBeSpecified = nameof(ShowPriceAsMustBeSpecified);
        public const string PickQuantityTypeMustBeSpecified = nameof(PickQuantityTypeMustBeSpecified);

        public const string StorageDeviceManufacturerNotAllowed = nameof(StorageDeviceManufacturerNotAllowed);

        public const string StorageDeviceManufacturerIsDifferent = nameof(StorageDeviceManufacturerIsDifferent);

        /// <summary>
        /// The six keys in this block and the four in the next follow the same pattern: an invalid
        /// cabinet id, drawer address and location, plus a communication-port and cabinet-id key.
        /// The two groups word that last key differently, so neither can be matched with the
        /// other's text.
        /// </summary>
        public const string InvalidSignifiToolboxDimensions = nameof(InvalidSignifiToolboxDimensions);
        public const string InvalidSignifiToolboxDrawerAddress = nameof(InvalidSignifiToolboxDrawerAddress);
        public const string InvalidSignifiToolboxLocation = nameof(InvalidSignifiToolboxLocation);
        public const string InvalidSignifiToolboxLocationAddress = nameof(InvalidSignifiToolboxLocationAddress);
        public const string InvalidSignifiToolboxCabinetId = nameof(InvalidSignifiToolboxCabinetId);
        public const string SignifiToolboxCommuncationPortCabinetIdTupleExists = nameof(SignifiToolboxCommuncationPortCabinetIdTupleExists);

        public const string InvalidAhnoCabinetId = nameof(InvalidAhnoCabinetId);
        public const string AhnoCommuncationPortAndCabinetIdExists = nameof(AhnoCommuncationPortAndCabinetIdExists);
        public const string InvalidAhnoDrawerAddress = nameof(InvalidAhnoDrawerAddress);
        public const string InvalidAhnoLocation = nameof(InvalidAhnoLocation);

        /// <summary>
        /// ItemBarCodeExists and ItemBarCodeTooLong are the only members that start with
        /// ItemBarCode, so a StartsWith test on that prefix matches exactly these two.
        /// </summary>
        public const string ItemBarCodeExists = nameof(ItemBarCodeExists);
        public const string ItemBarCodeTooLong = nameof(ItemBarCodeTooLong);

        /// <summary>
        /// ToolLifeValuePositiveNumbersOnly and ToolLifeConsumedCannotBeUpdatedDueToInstanceStatus
        /// start with ToolLife, while CannotChangeToolLifeFeatureDisabled carries it in the middle,
        /// so a prefix search misses the third.
        /// </summary>
        public const string ToolLifeValuePositiveNumbersOnly = nameof(ToolLifeValuePositiveNumbersOnly);
        public const string ToolLifeConsumedCannotBeUpdatedDueToInstanceStatus = nameof(ToolLifeConsumedCannotBeUpdatedDueToInstanceStatus);

        public const string CannotChangeToolLifeFeatureDisabled = nameof(CannotChangeToolLifeFeatureDisabled);
        
        public const string IncorrectMachineNumber = nameof(IncorrectMachineNumber);

        /// <summary>
        /// CostAllocationInstanceIdMissing and CostAllocationRelationIdMissing differ by one word.
        /// CostAllocationLevelTypeIsFixedChanged below joins the earlier CostAllocationLevelType
        /// keys by prefix only.
        /// </summary>
        public const string CostAllocationInstanceIdMissing = nameof(CostAllocationInstanceIdMissing);
        public const string CostAllocationRelationIdMissing = nameof(CostAllocationRelationIdMissing);

        public const string CostAllocationLevelTypeIsFixedChanged = nameof(CostAllocationLevelTypeIsFixedChanged);

        public const string DocumentIsNotAvailable = nameof(DocumentIsNotAvailable);

        /// <summary>
        /// Both Maximum and Max appear as name prefixes in this class, and each key keeps whichever
        /// one its identifier uses.
        /// </summary>
        public const string InvalidNumberOfLocations = nameof(InvalidNumberOfLocations);
        public const string MaximumQuantityLimitedToOne = nameof(MaximumQuantityLimitedToOne);
        public const string MaxItemsCountReached = nameof(MaxItemsCountReached);

        public const string InvalidLevelTypeForAllowCustomValue = nameof(InvalidLevelTypeForAllowCustomValue);
        public const string ExistingAllowCustomValueFound = nameof(ExistingAllowCustomValueFound);
        public const string InvalidItemClassificationValue = nameof(InvalidItemClassificationValue);

        /// <summary>
        /// InvalidOrderPoint, InvalidMaxQuantity and InvalidMinQuantity form a third set of
        /// order-point and min/max keys, alongside the MustBeGreaterThan and CannotBeNegativeNumber
        /// sets. No two keys across these sets share a value.
        /// </summary>
        public const string InvalidOrderPoint = nameof(InvalidOrderPoint);
        public const string InvalidMaxQuantity = nameof(InvalidMaxQuantity);
        public const string InvalidMinQuantity = nameof(InvalidMinQuantity);

        /// <summary>
        /// CannotChangeItemTranslationItemId has the ItemTranslation prefix in the middle of its
        /// name. ItemForTranslationNotFound, declared much earlier, is another translation key.
        /// </summary>
        public const string ItemTranslationTooLong = nameof(ItemTranslationTooLong);
        public const string ItemTranslationInvalid = nameof(ItemTranslationInvalid);
        public const string CannotChangeItemTranslationItemId = nameof(CannotChangeItemTranslationItemId);

        public const string CannotOrderAssemblyItemDirectlyToSatellite = nameof(CannotOrderAssemblyItemDirectlyToSatellite);
        public const string ScrapQuantityLessOrEqualToZero = nameof(ScrapQuantityLessOrEqualToZero);

        /// <summary>
        /// COM is uppercase in GenericDrawerCOMCannotBeChanged and stays uppercase in its key.
        /// </summary>
        public const string GenericDrawerCannotBeCreated = nameof(GenericDrawerCannotBeCreated);
        public const string GenericDrawerCOMCannotBeChanged = nameof(GenericDrawerCOMCannotBeChanged);

        /// <summary>
        /// SerialItemRuleIsRestrictedToAny uses SerialItem where most keys say SerializedItem, and
        /// the key keeps that shorter word.
        /// </summary>
        public const string SerialItemRuleIsRestrictedToAny = nameof(SerialItemRuleIsRestrictedToAny);

        public const string MissingSerializedInstanceStatus = nameof(MissingSerializedInstanceStatus);

        /// <summary>
        /// The RestockFromService keys for durables and consumables are two distinct values.
        /// Whether an item is durable is not looked at here.
        /// </summary>
        public const string RestockFromServiceMustBeDefinedForDurables = nameof(RestockFromServiceMustBeDefinedForDurables);
        public const string RestockFromServiceCannotBeSetForConsumables = nameof(RestockFromServiceCannotBeSetForConsumables);

        public const string RecycleLocationMissing = nameof(RecycleLocationMissing);
        public const string RecycleNotActivated = nameof(RecycleNotActivated);

        public const string NotEnoughQuantityForWithdraw = nameof(NotEnoughQuantityForWithdraw);

        /// <summary>
        /// StorageDeviceLiftNumberNotSet and the two StorageDeviceIncorrect keys add to the earlier
        /// StorageDevice opening-address keys. IPAddressLiftNoAccessPointNoMustBeUnique below uses
        /// No where these use Number, and each form is the key text.
        /// </summary>
        public const string StorageDeviceLiftNumberNotSet = nameof(StorageDeviceLiftNumberNotSet);
        public const string StorageDeviceIncorrectAccessPointNumber = nameof(StorageDeviceIncorrectAccessPointNumber);
        public const string StorageDeviceIncorrectLiftNumber = nameof(StorageDeviceIncorrectLiftNumber);

        /// <summary>
        /// Three of these four lot-number keys begin with LotNumber, and
        /// MultipleLotNumbersInLocationAssignment carries it later, so a prefix test on LotNumber
        /// finds three of the four.
        /// </summary>
        public const string LotNumberNotAllowedForLocationAssignmentOfSerialItem = nameof(LotNumberNotAllowedForLocationAssignmentOfSerialItem);
        public const string LotNumberMissing = nameof(LotNumberMissing);
        public const string LotNumberNotValid = nameof(LotNumberNotValid);
        public const string MultipleLotNumbersInLocationAssignment = nameof(MultipleLotNumbersInLocationAssignment);

        public const string IPAddressLiftNoAccessPointNoMustBeUnique = nameof(IPAddressLiftNoAccessPointNoMustBeUnique);

        /// <summary>
        /// NonExistentContactPerson and NonExistentDeviceAdministrator continue the NonExistent
        /// family that runs through the whole class; each is a separate key.
        /// </summary>
        public const string NonExistentContactPerson = nameof(NonExistentContactPerson);
        public const string NonExistentDeviceAdministrator = nameof(NonExistentDeviceAdministrator);

        /// <summary>
        /// The custom-field keys begin here. Most start with CustomField, but others such as
        /// MaxCustomFieldsForEntityExceeded, the CannotRemoveCustomFieldWith keys and
        /// CannotGenerateReportForNonExistentCustomField put the words later, so a prefix search
        /// alone misses them.
        /// </summary>
        public const string CustomFieldNameIsMandatory = nameof(CustomFieldNameIsMandatory);
        public const string CustomFieldNameLengthExceeded = nameof(CustomFieldNameLengthExceeded);
        public const string CustomFieldListItemNameLengthExceeded = nameof(CustomFieldListItemNameLengthExceeded);
        public const string CustomFieldValueLengthExceeded = nameof(CustomFieldValueLengthExceeded);
        public const string CustomFieldValueIsMandatory = nameof(CustomFieldValueIsMandatory);
        public const string CustomFieldListItemNameIsMandatory = nameof(CustomFieldListItemNameIsMandatory);
        public const string CustomFieldTypeCannotBeChanged = nameof(CustomFieldTypeCannotBeChanged);
        public const string CustomFieldBooleanCannotBeMandatory = nameof(CustomFieldBooleanCannotBeMandatory);
        public const string MaxCustomFieldsForEntityExceeded = nameof(MaxCustomFieldsForEntityExceeded);
        public const string CustomFieldIdMissing = nameof(CustomFieldIdMissing);
        public const string CustomFieldNotFound = nameof(CustomFieldNotFound);
        public const string CustomFieldsCannotBeDeleted = nameof(CustomFieldsCannotBeDeleted);
        public const string CustomFieldListValuesCannotBeDeleted = nameof(CustomFieldListValuesCannotBeDeleted);
        public const string CustomFieldCannotBeDeleted = nameof(CustomFieldCannotBeDeleted);
        public const string CustomFieldListValueCannotBeDeleted = nameof(CustomFieldListValueCannotBeDeleted);
        public const string CustomFieldBoolNotAllowedForItemIdentification = nameof(CustomFieldBoolNotAllowedForItemIdentification);
        public const string CannotGenerateReportForNonExistentCustomField = nameof(CannotGenerateReportForNonExistentCustomField);
        public const string CannotGenerateReportForNonExistentCustomFieldListItem = nameof(CannotGenerateReportForNonExistentCustomFieldListItem);
        public const string CustomFieldCannotBeMandatoryBecauseEmptyEntityValues = nameof(CustomFieldCannotBeMandatoryBecauseEmptyEntityValues);
        public const string CannotRemoveCustomFieldWithAssignedScriptFilters = nameof(CannotRemoveCustomFieldWithAssignedScriptFilters);
        public const string CannotRemoveCustomFieldWithAssignedReports = nameof(CannotRemoveCustomFieldWithAssignedReports);
        public const string CannotRemoveCustomFieldWithAssignedItemIdentification = nameof(CannotRemoveCustomFieldWithAssignedItemIdentification);
        public const string CannotRemoveCustomFieldWithAssignedCatalogImportSettings = nameof(CannotRemoveCustomFieldWithAssignedCatalogImportSettings);
        /// <summary>
        /// The three ValueInvalidFor keys name the boolean, list and date types, and these are the
        /// only such keys in the class.
        /// </summary>
        public const string CustomFieldValueInvalidForBooleanType = nameof(CustomFieldValueInvalidForBooleanType);
        public const string CustomFieldValueInvalidForListType = nameof(CustomFieldValueInvalidForListType);
        public const string CustomFieldValueInvalidForDateType = nameof(CustomFieldValueInvalidForDateType);

        /// <summary>
        /// The CannotRemoveCFListItemWith keys write CF where the block above writes CustomField.
        /// CF is kept as written, so searching key text for CustomField does not find these three.
        /// </summary>
        public const string CannotRemoveCFListItemWithAssignedItems = nameof(CannotRemoveCFListItemWithAssignedItems);
        public const string CannotRemoveCFListItemWithAssignedStocks = nameof(CannotRemoveCFListItemWithAssignedStocks);
        public const string CannotRemoveCFListItemWithAssignedInstances = nameof(CannotRemoveCFListItemWithAssignedInstances);

        /// <summary>
        /// InvalidTrayMarginScale names a scale but stores none; the three tray-margin keys are
        /// plain text.
        /// </summary>
        public const string InvalidDeviceTypeForTrayMargins = nameof(InvalidDeviceTypeForTrayMargins);
        public const string InvalidDeviceGridModeForTrayMargins = nameof(InvalidDeviceGridModeForTrayMargins);
        public const string InvalidTrayMarginScale = nameof(InvalidTrayMarginScale);

        /// <summary>
        /// InconsistentOffsetWithinShelf and CannotChangeOffsetOnUnlockedDevice share the word
        /// Offset only in the middle of their names. CreationTypeIsMandatoryForTrayDevices
        /// completes this block.
        /// </summary>
        public const string InconsistentOffsetWithinShelf = nameof(InconsistentOffsetWithinShelf);
        public const string CannotChangeOffsetOnUnlockedDevice = nameof(CannotChangeOffsetOnUnlockedDevice);
        public const string CreationTypeIsMandatoryForTrayDevices = nameof(CreationTypeIsMandatoryForTrayDevices);

        /// <summary>
        /// SeparatedLocationCannotBeEnabled stands alone. Like every nameof key, its value is its
        /// own identifier.
        /// </summary>
        public const string SeparatedLocationCannotBeEnabled = nameof(SeparatedLocationCannotBeEnabled);
        
        /// <summary>
        /// The class ends with two spare-part position keys that belong by name with the spare-part
        /// block further up. A key added after them stays unique and equal to its identifier only
        /// if it applies nameof to its own name.
        /// </summary>
        public const string SparePartPositionsIsMissing = nameof(SparePartPositionsIsMissing);
        public const string SparePartPositionsTooLong = nameof(SparePartPositionsTooLong);

    }
}
