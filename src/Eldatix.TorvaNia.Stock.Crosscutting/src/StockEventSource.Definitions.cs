using System;
using System.Diagnostics.Tracing;

namespace Eldatix.TorvaNia.Stock.Crosscutting
{
    public partial class StockEventSource
    {
        /// <summary>
        /// One instance per channel; the Lazy is thread-safe, so each source is built and registered once.
        /// </summary>
        private static readonly Lazy<StockEventSource> AdministrationInstance = new Lazy<StockEventSource>(() => new StockEventSource("Administration"), true);
        private static readonly Lazy<StockEventSource> DailyUseInstance = new Lazy<StockEventSource>(() => new StockEventSource("DailyUse"), true);

        /// <summary>
        /// Tasks of this source's events. Task 1 is ValidationTask and task 3 is written as a number by the synchronization events, so these leave both out.
        /// </summary>
        public static class Tasks
        {
            public const EventTask Stock = (EventTask)2;
            public const EventTask StockOperations = (EventTask)4;
            public const EventTask Logging = (EventTask)5;
            public const EventTask Synchronization = (EventTask)6;
            public const EventTask SynchronizationFromStockToAp = (EventTask)7;
            public const EventTask DomainLogicExceptions = (EventTask)8;
            public const EventTask Application = (EventTask)9;
        }

        /// <summary>
        /// Further tasks of the business rule events.
        /// </summary>
        public static class Task
        {
            public const EventTask Eldatix = (EventTask)10;
            public const EventTask BusinessRuleViolation = (EventTask)11;
            public const EventTask OutOfRange = (EventTask)12;
        }

        /// <summary>
        /// Tags of this source's events, one bit each. Bits 1, 2 and 8 are TagOne, TagTwo and TagEight, so these use the others.
        /// </summary>
        public static class Tags
        {
            public const EventTags StackTrace = (EventTags)0x4;
            public const EventTags Name = (EventTags)0x10;
            public const EventTags Id = (EventTags)0x20;
            public const EventTags SecurityAudit = (EventTags)0x40;
            public const EventTags RequiresUserReport = (EventTags)0x80;
            public const EventTags CustomerId = (EventTags)0x100;
            public const EventTags InvalidArgument = (EventTags)0x200;
            public const EventTags InvalidData = (EventTags)0x400;
            public const EventTags SkipOnSync = (EventTags)0x800;
        }

        /// <summary>
        /// Tags of the validation events, one bit each, apart from those of <see cref="Tags"/>.
        /// </summary>
        public static class Keywords
        {
            public const EventTags ApplicationError = (EventTags)0x1000;
            public const EventTags BusinessLogic = (EventTags)0x2000;
            public const EventTags Common = (EventTags)0x4000;
            public const EventTags InvalidParams = (EventTags)0x8000;
        }

        /// <summary>
        /// Ids of the translation, document and storage device events; they fill the range between events 1203 and 1272.
        /// </summary>
        public static class EventIdentifier
        {
            public const int TranslationForSpecifiedLanguageAlreadyExist = 1204;
            public const int UnsupportedLanguage = 1205;
            public const int CountryCodeDoesNotExist = 1206;
            public const int RequestedQuantityMustBeEqualToOne = 1207;
            public const int PickedQuantityCannotReduced = 1208;
            public const int TransferListItemQuantitesAreInvalid = 1209;
            public const int RestockedQuantityCannotReduced = 1210;
            public const int ReceivedQuantityCannotBeSetForTransferList = 1211;
            public const int BothValueAndUnitMustBeSetForLeadTime = 1212;
            public const int LeadTimeCannotBeNegative = 1213;
            public const int BothValueAndUnitMustBeSetForLoanTime = 1214;
            public const int LoanTimeCannotBeNegative = 1215;
            public const int BothValueAndUnitMustBeSetForScrapPeriod = 1216;
            public const int ScrapPeriodCannotBeNegative = 1217;
            public const int StepTypeCannotBeRemovedWhenAssignedToStep = 1218;
            public const int StepTypeCannotBeRemovedWhenFixed = 1219;
            public const int UnsupportedStorageDeviceTypeAndManufacturerCombination = 1220;
            public const int Ask200MachinesCannotBeConfiguredManually = 1221;
            public const int InvalidFormatOfLantarioConfigurationFileForStorageDevice = 1222;
            public const int StorageDeviceCannotBeInitializedUsingLantarioConfigurationFile = 1223;
            public const int StorageDeviceHasBeenAlreadyInitialized = 1224;
            public const int MissingCapabilityToPerformAction = 1225;
            public const int InvalidDataForAsk200RescanConfiguration = 1226;
            public const int CannotRemoveItemDeviceAssignment = 1227;
            public const int IPAddressIsMissingOnLocationControlledStorageDevice = 1228;
            public const int IPAddressIsInvalidOnLocationControlledStorageDevice = 1229;
            public const int CannotRemoveItemLocationAssignmentWhenInInventory = 1230;
            public const int StorageModuleDoesNotExistForLantarioDataMatrixCodeAssign = 1231;
            public const int LantarioDataMatrixCodeIsInWrongFormat = 1232;
            public const int RequiredNumberOfDaysForItemClassificationIsOutsideOfAllowedRange = 1233;
            public const int MissingItemActionList = 1234;
            public const int InvalidListTypeToPerformScrap = 1235;
            public const int CannotGenerateReportForNonExistentStock = 1236;
            public const int CannotGenerateReportForNonExistentDevice = 1237;
            public const int CannotGenerateReportForNonExistentItem = 1238;
            public const int UnableToChangeCentralStockTypeWhenSatelliteStocksAreConnected = 1239;
            public const int InventoryOnApCannotBePerformedForNonOpenStorageDevice = 1240;
            public const int RealQuantityMustBeEqualToCountOfSerialNumbers = 1241;
            public const int InvalidTypeOfReturn = 1242;
            public const int OperationCannotBeDoneWithScrappedSerializedInstance = 1243;
            public const int StorageModuleWithInvalidDimension = 1244;
            public const int InternalDocumentCannotBeImportedWithoutStream = 1245;
            public const int ExternalDocumentCannotBeImportedWithStream = 1246;
            public const int StorageDeviceMustBeCreatedInNewStatus = 1247;
            public const int ReleasedStorageDeviceStatusCannotBeChanged = 1248;
            public const int CannotPerformChangesOnReleasedStorageDeviceWithinNotLockedDevice = 1249;
            public const int CannotProcessItemWithNonExistentVendor = 1250;
            public const int CannotProcessItemWithNonExistentManufacturer = 1251;
            public const int CannotProcessItemWithNonExistentServiceVendor = 1252;
            public const int ConsignmentInvoicesAreNotAllowed = 1253;
            public const int CannotAddLocationToNonControlledModule = 1254;
            public const int LDCModuleIsNotSupportedForDevice = 1255;
            public const int CloudDevicesSupportOnlyUserNameAndPasswordLoginMethod = 1256;
            public const int CannotGetPickInfoWhenCostAllocationsAreDisabledInSystemSettings = 1257;
            public const int CannotGetPickInfoWhenPickingOptionsAreDisabledInSystemSettings = 1258;
            public const int CannotGetPickInfoForNonExistentItem = 1259;
            public const int CannotGetPickInfoForNonDurableItems = 1260;
            public const int CannotGetPickInfoWhenCostAllocationsAreNotSpecified = 1261;
            public const int CannotScrapItemFromPickingOptionsWithoutReason = 1262;
            public const int CannotScrapItemWhenPickingOptionsAreDisabledInSystemSettings = 1263;
            public const int ScrapReasonMustBeSelectedFromThePredefinedListOfReasons = 1264;
            public const int ScrapFromPickingOptionsCannotBePerformedWithoutPicks = 1265;
            public const int ScrapFromPickingOptionsCannotFindRequiredPicks = 1266;
            public const int ScrapFromPickingOptionsRequiresPicksForDifferentItem = 1267;
            public const int ScrapFromPickingOptionsRequiresPicksForDifferentDevice = 1268;
            public const int DocumentCannotBeSavedAsImageBecauseConversionToImageFailed = 1269;
            public const int DocumentCannotBeUpdatedWhenTheStreamIsNotAvailabe = 1270;
            public const int CannotDisableLocationOnReleasedUnlockedDevice = 1271;
        }

        /// <summary>
        /// Ids of the stock warning events; they fill the range that ends before event 1646.
        /// </summary>
        public enum EventIds
        {
            CannotProcessItemWithEmptyCategoryId = 1583,
            PickQuantityTypeMustBeSpecified,
            ShowPriceAsMustBeSpecified,
            InvalidValueInLista2023Location,
            LDCStorageModuleShouldContainLocation,
            StorageDeviceManufacturerNotAllowed,
            StorageDeviceCannotBeUpdatedDueToDifferentManufacturer,
            InvalidValueInSignifiToolboxStorageModule,
            InvalidValueInSignifiToolboxLocation,
            InvalidValueInSignifiToolboxStorageDevice,
            ItemBarCodeExists,
            ToolLifeValuePositiveNumbersOnly,
            ToolLifeConsumedCannotBeUpdatedDueToInstanceStatus,
            CannotChangeToolLifeFeatureDisabled,
            CannotSetBarCodeTooLong,
            CostAllocationDefinitionValueMissing,
            CostAllocationInstanceIdMissing,
            CostAllocationRelationIdMissing,
            CostAllocationLevelTypeIsFixedChanged,
            IncorrectMachineNumberForStorageDevice,
            IncorrectOpeningAddress,
            ItemSparePartAlreadyExist,
            InvalidDrawerDefinitionInSignifiToolboxConfiguration,
            InvalidNumberOfLocations,
            MaxItemsCountReached,
            MaximumQuantityLimitedToOne,
            CannotDeleteItemAssignedIn,
            InvalidLevelTypeForAllowCustomValue,
            ExistingAllowCustomValueFound,
            CAValueNotSetForDefinition,
            CostAllocationInstanceAlreadyExistsAtThisLevel,
            MultipleStorageDevicesWithSameSerialNumber,
            CannotCreateOrUpdateItemWithStatusOutgoing,
            PickListItemNotFound,
            InvalidValueForStockOptimizationPatch,
            ItemTranslationTooLong,
            CannotChangeItemTranslationItemId,
            CannotOrderAssemblyItemDirectlyToSatellite,
            CannotDisableLocationFromActiveInventory,
            CAHierarchyIsNotCompleted,
            CAHierarchyValueNotFound,
            ScrapCannotBePerformedWithoutPicks,
            InvalidScrappedQuantity,
            GenericDrawerCannotBeCreated,
            GenericDrawerCOMCannotBeChanged,
            CannotUndeleteEntity,
            InvalidTX750ThroughLocations,
            InvalidThroughFlagDeviceCombination,
            ItemMaxQuantityIsDifferentInAssignmentToLocation,
            MultiruleNotAllowedForSerializedItem,
            MultiruleNotAllowedCoilDevices,
            SerialItemRuleIsRestrictedToAny,
            SerialInstanceStatusIsMissing,
            RestockFromServiceValueNotValid,
            StorageDevicePropertyMissing,
            RecycleLocationMissing,
            RecycleNotActivated,
            TrayGridSizeIsMissingOnTrayStorageDevice,
            TrayGridSizeNotAllowed,
            InvalidQuantityValue,
            DefinedItemCannotBeAdjusted,
            IncorrectNumberProperty,
            LotNumberNotAllowedForSerialItems
        }
    }
}
