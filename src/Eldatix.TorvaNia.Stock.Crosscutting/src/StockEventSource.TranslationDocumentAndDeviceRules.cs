namespace Eldatix.TorvaNia.Stock.Crosscutting
{
    using System.Diagnostics.Tracing;
    using Eldatix.TorvaNia.Domain.Services.EventSource;
    using EventTags = StockEventSource.Tags;

    /// <summary>
    /// Customization of event source offered by ETW (Event Tracing for Window).
    /// </summary>
    public partial class StockEventSource : EventSource, IEventSource, IFailureEventSource, ISignalrEventSource
    {
        /// <summary>
        /// Logs warning if translation already exists.
        /// </summary>
        /// <param name="existingCultureCode">Existing culture code.</param>
        /// <param name="item">Existing translated item.</param>
        [Event(EventIdentifier.TranslationForSpecifiedLanguageAlreadyExist, Message = "Translation for item {1} for specified language {0} already exist.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void TranslationForSpecifiedLanguageAlreadyExist(string existingCultureCode, string item)
        {
            // The template shows {1} before {0}, yet the arguments follow the parameter order.
            // Placeholders refer to method parameters, so the culture code stays first here.
            // Reordering the parameters would also require renumbering the template.
            this.WriteEvent(EventIdentifier.TranslationForSpecifiedLanguageAlreadyExist, existingCultureCode, item);
        }

        /// <summary>
        /// Logs warning if translation for unsupported language is called.
        /// </summary>
        /// <param name="operation">Name of the operation.</param>
        /// <param name="item">Translated item.</param>
        /// <param name="cultureCode">Culture code of unsupported language.</param>
        [Event(EventIdentifier.UnsupportedLanguage, Message = "[{0}] Translation of item {1} for language {2} are not supported.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void UnsupportedLanguage(string operation, string item, string cultureCode)
        {
            // The identifier passed here must be the one in the Event attribute above. EventSource
            // takes the template, level and payload layout for the event from that number, so a
            // different id would log this payload under another event's definition.
            this.WriteEvent(EventIdentifier.UnsupportedLanguage, operation, item, cultureCode);
        }

        /// <summary>
        /// Logs warning if country code does not exist.
        /// </summary>
        /// <param name="operation">Name of the operation.</param>
        /// <param name="countryCode">Country code.</param>
        [Event(EventIdentifier.CountryCodeDoesNotExist, Message = "[{0}] Country code ({1}) does not exist.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void CountryCodeDoesNotExist(string operation, string countryCode)
        {
            // Two strings map to the typed (int, string, string) overload, so no array is
            // allocated. The operation is {0}, which fills the bracketed prefix that most
            // templates in this class share.
            this.WriteEvent(EventIdentifier.CountryCodeDoesNotExist, operation, countryCode);
        }

        /// <summary>
        /// Logs warning if quantity of transfer list item is not 1.
        /// </summary>
        /// <param name="operation">Name of the operation.</param>
        /// <param name="transferListItem">Transfer list item for which the requested quantity is being set.</param>
        /// <param name="quantity">Quantity value.</param>
        [Event(EventIdentifier.RequestedQuantityMustBeEqualToOne, Message = "[{0}] Requested quantity is {2} but must be 1 for transfer list item {1}.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void RequestedQuantityMustBeEqualToOne(string operation, string transferListItem, int quantity)
        {
            // No typed WriteEvent overload takes two strings and an int, so this call goes through
            // the params object[] overload. That overload allocates an array and boxes the
            // quantity on every write. The argument order must stay operation, item, quantity,
            // because the template prints the quantity as {2}.
            this.WriteEvent(EventIdentifier.RequestedQuantityMustBeEqualToOne, operation, transferListItem, quantity);
        }

        /// <summary>
        /// Logs warning if picked quantity of transfer list item cannot be reduced.
        /// </summary>
        /// <param name="transferListItem">Transfer list item for which the picked quantity is being set.</param>
        /// <param name="quantity">Quantity value.</param>
        [Event(EventIdentifier.PickedQuantityCannotReduced, Message = "Picked quantity of transfer list item {0} cannot be reduced from {1}.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void PickedQuantityCannotReduced(string transferListItem, int quantity)
        {
            // A string followed by an int matches a typed overload. The template presents {1} as
            // the value the quantity cannot be reduced from.
            this.WriteEvent(EventIdentifier.PickedQuantityCannotReduced, transferListItem, quantity);
        }

        /// <summary>
        /// Logs warning if transfer list item quantities are invalid.
        /// </summary>
        /// <param name="operation">Name of the operation.</param>
        /// <param name="transferListItem">Transfer list item for which the quantities are invalid.</param>
        /// <param name="pickedQuantity">Picked quantity</param>
        /// <param name="restockedQuantity">Restocked quantity</param>
        [Event(EventIdentifier.TransferListItemQuantitesAreInvalid, Message = "[{0}] Transfer list item {1} quantities error, picked = {2}, restocked = {3}.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void TransferListItemQuantitesAreInvalid(string operation, string transferListItem, int pickedQuantity, int restockedQuantity)
        {
            // Two strings plus two ints also fall back to the object[] overload. The template
            // prints {2} as picked and {3} as restocked. Both are ints, so swapping them would
            // pass EventSource's type checks and silently swap the two numbers in the log.
            this.WriteEvent(EventIdentifier.TransferListItemQuantitesAreInvalid, operation, transferListItem, pickedQuantity, restockedQuantity);
        }

        /// <summary>
        /// Logs warning if restocked quantity of transfer list item cannot be reduced.
        /// </summary>
        /// <param name="transferListItem">Transfer list item for which the restocked quantity is being set.</param>
        /// <param name="quantity">Quantity value.</param>
        [Event(EventIdentifier.RestockedQuantityCannotReduced, Message = "Restocked quantity of transfer list item {0} cannot be reduced from {1}.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void RestockedQuantityCannotReduced(string transferListItem, int quantity)
        {
            // This event has the same payload layout as the picked quantity warning but its own
            // identifier. Keep the two ids distinct so consumers can tell picked reductions from
            // restocked ones.
            this.WriteEvent(EventIdentifier.RestockedQuantityCannotReduced, transferListItem, quantity);
        }

        /// <summary>
        /// Logs warning if received quantity cannot be set for transfer list.
        /// </summary>
        /// <param name="transferList">Transfer list.</param>
        [Event(EventIdentifier.ReceivedQuantityCannotBeSetForTransferList, Message = "Received quantity cannot be set transfer lists ({0}).", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void ReceivedQuantityCannotBeSetForTransferList(string transferList)
        {
            // Only the transfer list is recorded. The payload carries no quantity, so the log
            // cannot show the value that was refused.
            this.WriteEvent(EventIdentifier.ReceivedQuantityCannotBeSetForTransferList, transferList);
        }

        /// <summary>
        /// Logs warning if both value and unit of the lead time must be set.
        /// </summary>
        /// <param name="operation">Name of the operation.</param>
        /// <param name="item">Name of the item.</param>
        [Event(EventIdentifier.BothValueAndUnitMustBeSetForLeadTime, Message = "[{0}] Both value and unit of the lead time must be set for item {1}.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void BothValueAndUnitMustBeSetForLeadTime(string operation, string item)
        {
            // The lead, loan and scrap "both value and unit" events have the same payload shape.
            // Only their identifiers tell them apart, so listeners must filter by id, not by
            // payload fields.
            this.WriteEvent(EventIdentifier.BothValueAndUnitMustBeSetForLeadTime, operation, item);
        }

        /// <summary>
        /// Logs warning if the lead time is negative.
        /// </summary>
        /// <param name="operation">Name of the operation.</param>
        /// <param name="item">Name of the item.</param>
        [Event(EventIdentifier.LeadTimeCannotBeNegative, Message = "[{0}] Lead time cannot be negative for item {1}.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void LeadTimeCannotBeNegative(string operation, string item)
        {
            // Only the operation and the item are logged. The negative value itself is not part of
            // the payload.
            this.WriteEvent(EventIdentifier.LeadTimeCannotBeNegative, operation, item);
        }

        /// <summary>
        /// Logs warning if both value and unit of the loan time must be set.
        /// </summary>
        /// <param name="operation">Name of the operation.</param>
        /// <param name="item">Name of the item.</param>
        [Event(EventIdentifier.BothValueAndUnitMustBeSetForLoanTime, Message = "[{0}] Both value and unit of the loan time must be set for item {1}.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void BothValueAndUnitMustBeSetForLoanTime(string operation, string item)
        {
            // This has the same layout as the lead time event above. The identifier alone marks it
            // as concerning loan time.
            this.WriteEvent(EventIdentifier.BothValueAndUnitMustBeSetForLoanTime, operation, item);
        }

        /// <summary>
        /// Logs warning if the loan time is negative.
        /// </summary>
        /// <param name="operation">Name of the operation.</param>
        /// <param name="item">Name of the item.</param>
        [Event(EventIdentifier.LoanTimeCannotBeNegative, Message = "[{0}] Loan time cannot be negative for item {1}.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void LoanTimeCannotBeNegative(string operation, string item)
        {
            // As with the negative lead time, the offending value is not written. Only operation
            // and item appear.
            this.WriteEvent(EventIdentifier.LoanTimeCannotBeNegative, operation, item);
        }

        /// <summary>
        /// Logs warning if both value and unit of the schrap period must be set.
        /// </summary>
        /// <param name="operation">Name of the operation.</param>
        /// <param name="item">Name of the item.</param>
        [Event(EventIdentifier.BothValueAndUnitMustBeSetForScrapPeriod, Message = "[{0}] Both value and unit of the scrap period must be set for item {1}.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void BothValueAndUnitMustBeSetForScrapPeriod(string operation, string item)
        {
            // This is the scrap period counterpart of the two "both value and unit" events above.
            // Its payload layout is the same, and only the identifier differs.
            this.WriteEvent(EventIdentifier.BothValueAndUnitMustBeSetForScrapPeriod, operation, item);
        }

        /// <summary>
        /// Logs warning if the scrap period is negative.
        /// </summary>
        /// <param name="operation">Name of the operation.</param>
        /// <param name="item">Name of the item.</param>
        [Event(EventIdentifier.ScrapPeriodCannotBeNegative, Message = "[{0}] Scrap period cannot be negative for item {1}.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void ScrapPeriodCannotBeNegative(string operation, string item)
        {
            // The negative period itself is not logged. Only the operation name and the item
            // appear in the payload.
            this.WriteEvent(EventIdentifier.ScrapPeriodCannotBeNegative, operation, item);
        }

        /// <summary>
        /// Logs warning when step type is assigned to cost allocation steps.
        /// </summary>
        /// <param name="stepType">Step type.</param>
        /// <param name="step">Step names.</param>
        [Event(EventIdentifier.StepTypeCannotBeRemovedWhenAssignedToStep, Message = "Step type {0} cannot be removed when assigned to cost allocation step ({1}).", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void StepTypeCannotBeRemovedWhenAssignedToStep(string stepType, string step)
        {
            // The step parameter is a single string shown inside parentheses. If several step
            // names apply, the caller has to join them before this call.
            this.WriteEvent(EventIdentifier.StepTypeCannotBeRemovedWhenAssignedToStep, stepType, step);
        }

        /// <summary>
        /// Logs warning when step type is fixed for the client.
        /// </summary>
        /// <param name="stepType">Name of the step type.</param>
        [Event(EventIdentifier.StepTypeCannotBeRemovedWhenFixed, Message = "Step type {0} cannot be removed because it is fixed.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void StepTypeCannotBeRemovedWhenFixed(string stepType)
        {
            // Unlike most events here, this one has no operation prefix. Only the step type name
            // is written.
            this.WriteEvent(EventIdentifier.StepTypeCannotBeRemovedWhenFixed, stepType);
        }

        /// <summary>
        /// Logs warning if combination of device type and manufacturer is not allowed.
        /// </summary>
        /// <param name="operation">Name of the operation.</param>
        /// <param name="storageDeviceType">Storage device type.</param>
        /// <param name="manufacturer">Manufacturer of storage device.</param>
        [Event(EventIdentifier.UnsupportedStorageDeviceTypeAndManufacturerCombination, Message = "[{0}] Combination of storage device type ({1}) and manufacturer ({2}) is not allowed.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void UnsupportedStorageDeviceTypeAndManufacturerCombination(string operation, string storageDeviceType, string manufacturer)
        {
            // Three strings fit the typed overload. The device type is {1} and the manufacturer is
            // {2}, matching parameter order.
            this.WriteEvent(EventIdentifier.UnsupportedStorageDeviceTypeAndManufacturerCombination, operation, storageDeviceType, manufacturer);
        }

        /// <summary>
        /// Logs warning when entity which is manually changed is on NorteTor device.
        /// </summary>
        /// <param name="operation">Name of the operation.</param>
        /// <param name="entity">Entity which is being changed.</param>
        [Event(EventIdentifier.Ask200MachinesCannotBeConfiguredManually, Message = "[{0}] NorteTor cannot be configured manually (entity: {1}).", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void Ask200MachinesCannotBeConfiguredManually(string operation, string entity)
        {
            // The entity is the object the caller tried to change. The template places it after
            // "entity:" inside parentheses.
            this.WriteEvent(EventIdentifier.Ask200MachinesCannotBeConfiguredManually, operation, entity);
        }

        /// <summary>
        /// Logs warning when format of configuration file for NorteTor machine is wrong.
        /// </summary>
        /// <param name="storageDevice">Storage device which file is being parsed.</param>
        [Event(EventIdentifier.InvalidFormatOfLantarioConfigurationFileForStorageDevice, Message = "The format of Lantario configuration file for storage device {0} is invalid.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void InvalidFormatOfLantarioConfigurationFileForStorageDevice(string storageDevice)
        {
            // Only the storage device is logged. The payload says nothing about which part of the
            // configuration file was rejected.
            this.WriteEvent(EventIdentifier.InvalidFormatOfLantarioConfigurationFileForStorageDevice, storageDevice);
        }

        /// <summary>
        /// Logs warning when storage device cannot be initialized using Lantario configuration file.
        /// </summary>
        /// <param name="storageDevice">Storage device.</param>
        [Event(EventIdentifier.StorageDeviceCannotBeInitializedUsingLantarioConfigurationFile, Message = "Storage device {0} cannot be initialized using Lantario configuration file.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void StorageDeviceCannotBeInitializedUsingLantarioConfigurationFile(string storageDevice)
        {
            // This event has the same single-string layout as the format warning above. The
            // separate identifier distinguishes a failed initialization from a malformed file.
            this.WriteEvent(EventIdentifier.StorageDeviceCannotBeInitializedUsingLantarioConfigurationFile, storageDevice);
        }

        /// <summary>
        /// Logs warning if storage device has been already initialized.
        /// </summary>
        /// <param name="storageDevice">Storage device.</param>
        [Event(EventIdentifier.StorageDeviceHasBeenAlreadyInitialized, Message = "Storage device {0} has been already initialized.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void StorageDeviceHasBeenAlreadyInitialized(string storageDevice)
        {
            // Only the storage device is written. The payload does not record when or by which
            // operation the device was initialized.
            this.WriteEvent(EventIdentifier.StorageDeviceHasBeenAlreadyInitialized, storageDevice);
        }

        /// <summary>
        /// Logs warning if storage device is missing required capability.
        /// </summary>
        /// <param name="operation">Name of the operation.</param>
        /// <param name="capability">Missing capability on storage device.</param>
        /// <param name="storageDevice">Storage device.</param>
        /// <param name="entity">Entity to perform operation on.</param>
        [Event(EventIdentifier.MissingCapabilityToPerformAction, Message = "[{0}] Missing capability '{1}' on storage device ({2}) to perform action on '{3}'.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void MissingCapabilityToPerformAction(string operation, string capability, string storageDevice, string entity)
        {
            // The typed string overloads stop at three strings, so four strings go through the
            // object[] path. Capability is {1} and storage device is {2}. All four arguments are
            // strings, so a swapped pair would still match the types but mislabel the message.
            this.WriteEvent(EventIdentifier.MissingCapabilityToPerformAction, operation, capability, storageDevice, entity);
        }

        /// <summary>
        /// Logs warning if storage device has invalid data for ASK200 rescan configuration.
        /// </summary>
        /// <param name="storageDeviceId">Storage device.</param>
        [Event(EventIdentifier.InvalidDataForAsk200RescanConfiguration, Message = "Invalid data for Ask200 rescan configuration operation for storage device '{0}'.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void InvalidDataForAsk200RescanConfiguration(string storageDeviceId)
        {
            // The payload field is named after the method parameter. Renaming storageDeviceId
            // changes the field name that listeners and parsers see, even though the logged value
            // stays the same.
            this.WriteEvent(EventIdentifier.InvalidDataForAsk200RescanConfiguration, storageDeviceId);
        }

        /// <summary>
        /// Logs warning when there are still existing item location assigment for deleted item device assignment.
        /// </summary>
        /// <param name="itemDeviceAssignment">Id of item device assignemnt.</param>
        /// <param name="itemLocationAssignment">Id of item location assignment.</param>
        [Event(EventIdentifier.CannotRemoveItemDeviceAssignment, Message = "Item device assignment ({0}) cannot be deleted because there is still item location assignemnt ({1}) on same device.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void CannotRemoveItemDeviceAssignment(string itemDeviceAssignment, string itemLocationAssignment)
        {
            // Both ids are passed as strings in parameter order. The device assignment id is {0}
            // and the location assignment id is {1}.
            this.WriteEvent(EventIdentifier.CannotRemoveItemDeviceAssignment, itemDeviceAssignment, itemLocationAssignment);
        }

        /// <summary>
        /// Logs warning if IP address on location controlled device is missing.
        /// </summary>
        /// <param name="storageDevice">Id of the storage device.</param>
        [Event(EventIdentifier.IPAddressIsMissingOnLocationControlledStorageDevice, Message = "IP address is missing on location controlled storage device ({0})", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void IPAddressIsMissingOnLocationControlledStorageDevice(string storageDevice)
        {
            // Only the device id is logged. A missing address has no value to record.
            this.WriteEvent(EventIdentifier.IPAddressIsMissingOnLocationControlledStorageDevice, storageDevice);
        }

        /// <summary>
        /// Logs warning if IP address on location controlled device is invalid.
        /// </summary>
        /// <param name="ipAddress">Invalid IP address.</param>
        /// <param name="storageDevice">Id of the storage device.</param>
        [Event(EventIdentifier.IPAddressIsInvalidOnLocationControlledStorageDevice, Message = "IP address '{0}' is invalid on location controlled storage device ({1})", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void IPAddressIsInvalidOnLocationControlledStorageDevice(string ipAddress, string storageDevice)
        {
            // The rejected address is logged as the text given, ahead of the device id. The order
            // matches {0} and {1} in the template.
            this.WriteEvent(EventIdentifier.IPAddressIsInvalidOnLocationControlledStorageDevice, ipAddress, storageDevice);
        }

        /// <summary>
        /// Logs warning when trying to delete item location assignment which is locked by the inventory.
        /// </summary>
        /// <param name="itemLocationAssignment">Id of item location assignment.</param>
        [Event(EventIdentifier.CannotRemoveItemLocationAssignmentWhenInInventory, Message = "Item location assignment '{0}' cannot be deleted because it is locked by the inventory.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void CannotRemoveItemLocationAssignmentWhenInInventory(string itemLocationAssignment)
        {
            // A single string overload is used. Only the item location assignment id is recorded,
            // not the inventory that locks it.
            this.WriteEvent(EventIdentifier.CannotRemoveItemLocationAssignmentWhenInInventory, itemLocationAssignment);
        }

        /// <summary>
        /// Logs warning when there isn't storage module with provided id.
        /// </summary>
        /// <param name="storageModuleId">Id of storage module.</param>
        [Event(EventIdentifier.StorageModuleDoesNotExistForLantarioDataMatrixCodeAssign, Message = "Storage module with id {0} does not exist for Lantario data matrix code assignation.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void StorageModuleDoesNotExistForLantarioDataMatrixCodeAssign(string storageModuleId)
        {
            // The module id is logged as a string. The caller converts it before this call.
            this.WriteEvent(EventIdentifier.StorageModuleDoesNotExistForLantarioDataMatrixCodeAssign, storageModuleId);
        }

        /// <summary>
        /// Logs warning when data matrix code is not in required format.
        /// </summary>
        /// <param name="code">Data matrix code.</param>
        /// <param name="storageModule">Id of storage module.</param> 
        [Event(EventIdentifier.LantarioDataMatrixCodeIsInWrongFormat, Message = "Lantario data matrix code {0} is in wrong format for storage module {1}.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void LantarioDataMatrixCodeIsInWrongFormat(string code, string storageModule)
        {
            // The code is {0} and the module is {1}. Both are strings, so their order here must
            // match the parameters.
            this.WriteEvent(EventIdentifier.LantarioDataMatrixCodeIsInWrongFormat, code, storageModule);
        }

        /// <summary>
        /// Logs warning when trying to set required number of days for item classification out of allowed range.
        /// </summary>
        /// <param name="numberOfDays">Required number of days.</param>
        [Event(EventIdentifier.RequiredNumberOfDaysForItemClassificationIsOutsideOfAllowedRange, Message = "Required number of days ({0}) for item classification is outside of the allowed range (1 - 90).", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void RequiredNumberOfDaysForItemClassificationIsOutsideOfAllowedRange(int numberOfDays)
        {
            // The range 1 to 90 is fixed text in the template. Nothing here reads the bounds, so
            // if the allowed range changes, the message must be edited to match.
            this.WriteEvent(EventIdentifier.RequiredNumberOfDaysForItemClassificationIsOutsideOfAllowedRange, numberOfDays);
        }

        /// <summary>
        /// Logs warning when item action list with specified id doesn't exist.
        /// </summary>
        /// <param name="itemActionListId">Id of item aciton list.</param>
        [Event(EventIdentifier.MissingItemActionList, Message = "Missing item action list of id = {0}", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.SecurityAudit)]
        public void MissingItemActionList(string itemActionListId)
        {
            // This event is tagged SecurityAudit instead of StackTrace, like the other events in
            // this class that report ids which were not found.
            this.WriteEvent(EventIdentifier.MissingItemActionList, itemActionListId);
        }

        /// <summary>
        /// Logs warning when scrap stock item action to invalid type of stock item action list.
        /// </summary>
        /// <param name="scrap">Id of scrap.</param>
        /// <param name="itemActionList">Id of item aciton list.</param>
        [Event(EventIdentifier.InvalidListTypeToPerformScrap, Message = "Scrap {0} cannot be performed for list {1} because of wrong type.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void InvalidListTypeToPerformScrap(string scrap, string itemActionList)
        {
            // The scrap id is {0} and the list id is {1}. These follow the parameter order.
            this.WriteEvent(EventIdentifier.InvalidListTypeToPerformScrap, scrap, itemActionList);
        }

        /// <summary>
        /// Logs warning when trying to genereate report for non-existent stock.
        /// </summary>
        [Event(EventIdentifier.CannotGenerateReportForNonExistentStock, Message = "Cannot generate report for non-existent stock.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.SecurityAudit)]
        public void CannotGenerateReportForNonExistentStock()
        {
            // This event has no payload, so the parameterless overload writes only the identifier.
            // The log cannot show which stock was requested.
            this.WriteEvent(EventIdentifier.CannotGenerateReportForNonExistentStock);
        }

        /// <summary>
        /// Logs warning when trying to genereate report for non-existent device.
        /// </summary>
        [Event(EventIdentifier.CannotGenerateReportForNonExistentDevice, Message = "Cannot generate report for non-existent device.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.SecurityAudit)]
        public void CannotGenerateReportForNonExistentDevice()
        {
            // Only the identifier is written. The device that was asked for does not appear in the
            // event.
            this.WriteEvent(EventIdentifier.CannotGenerateReportForNonExistentDevice);
        }

        /// <summary>
        /// Logs warning when trying to genereate report for non-existent item.
        /// </summary>
        [Event(EventIdentifier.CannotGenerateReportForNonExistentItem, Message = "Cannot generate report for non-existent item.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.SecurityAudit)]
        public void CannotGenerateReportForNonExistentItem()
        {
            // No payload is written, so the item that was asked for is not recorded. The event is
            // tagged SecurityAudit like the other not-found reports.
            this.WriteEvent(EventIdentifier.CannotGenerateReportForNonExistentItem);
        }

        /// <summary>
        /// Logs warning when trying to change type of the central stock which has already satellite stocks connected to it.
        /// </summary>
        /// <param name="centralStock">Id of the central stock.</param>
        [Event(EventIdentifier.UnableToChangeCentralStockTypeWhenSatelliteStocksAreConnected, Message = "Unable to change type of the central stock {0} when some satellite stocks are still connected to it.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void UnableToChangeCentralStockTypeWhenSatelliteStocksAreConnected(string centralStock)
        {
            // Only the central stock id is logged. The connected satellite stocks are not listed.
            this.WriteEvent(EventIdentifier.UnableToChangeCentralStockTypeWhenSatelliteStocksAreConnected, centralStock);
        }

        /// <summary>
        /// Logs warning when trying to create inventory on assembly point for non-open storage device.
        /// </summary>
        /// <param name="item">Id of the item.</param>
        /// <param name="storageDevice">Id of the storage device.</param>
        [Event(EventIdentifier.InventoryOnApCannotBePerformedForNonOpenStorageDevice, Message = "Inventory on AP for item '{0}' cannot be performed for non open storage device '{1}'.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void InventoryOnApCannotBePerformedForNonOpenStorageDevice(string item, string storageDevice)
        {
            // The item is {0} and the storage device is {1}. Two strings use the typed overload.
            this.WriteEvent(EventIdentifier.InventoryOnApCannotBePerformedForNonOpenStorageDevice, item, storageDevice);
        }

        /// <summary>
        /// Logs warning when real quantity of serialized inventory is not equal to number of serial numbers.
        /// </summary>
        /// <param name="realQuantity">Real quantity.</param>
        /// <param name="serialNumberCount">Number of serial numbers.</param>
        [Event(EventIdentifier.RealQuantityMustBeEqualToCountOfSerialNumbers, Message = "Inventory real quantity {0} cannot be different from number of serial numbers provided {1}.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void RealQuantityMustBeEqualToCountOfSerialNumbers(int realQuantity, int serialNumberCount)
        {
            // Both values are ints and use the (int, int) overload. A swap would pass validation
            // but reverse the quantity and the serial number count in the message.
            this.WriteEvent(EventIdentifier.RealQuantityMustBeEqualToCountOfSerialNumbers, realQuantity, serialNumberCount);
        }

        /// <summary>
        /// Logs warning when return of stock item cannot be done because of invalid type of return.
        /// </summary>
        /// <param name="return">Id of item return.</param>
        /// <param name="typeOfReturn">Type of return.</param>
        [Event(EventIdentifier.InvalidTypeOfReturn, Message = "Return {0} cannot be performed because invalid type of return {1}.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void InvalidTypeOfReturn(string @return, string typeOfReturn)
        {
            // The verbatim identifier lets the parameter be called return. The payload field takes
            // its name from it, so listeners see a field named return.
            this.WriteEvent(EventIdentifier.InvalidTypeOfReturn, @return, typeOfReturn);
        }

        /// <summary>
        /// Logs warning when operation cannot be done because item instance has been already scrapped.
        /// </summary>
        /// <param name="operation">Name of operation.</param>
        /// <param name="instance">Instance id.</param>
        [Event(EventIdentifier.OperationCannotBeDoneWithScrappedSerializedInstance, Message = "'{0}' operation cannot be done with scrapped serialized item instance '{1}'.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void OperationCannotBeDoneWithScrappedSerializedInstance(string operation, string instance)
        {
            // Here the operation is quoted inside the sentence instead of filling a bracketed
            // prefix. It still occupies {0}.
            this.WriteEvent(EventIdentifier.OperationCannotBeDoneWithScrappedSerializedInstance, operation, instance);
        }

        /// <summary>
        /// Logs warning when storage module has dimension which cannot be assigned to it.
        /// </summary>
        /// <param name="operation">Name of operation.</param>
        /// <param name="storageModule">Name of the storage module.</param>
        /// <param name="dimension">Name of the dimension.</param>
        [Event(EventIdentifier.StorageModuleWithInvalidDimension, Message = "[{0}] Dimension {2} assigned in {1} is invalid.", Level = EventLevel.Warning, Task = Tasks.Logging)]
        public void StorageModuleWithInvalidDimension(string operation, string storageModule, string dimension)
        {
            // The template uses {2} for the dimension before {1} for the storage module. The
            // arguments still follow the parameter list, whatever order the text shows. The
            // attribute sets no Tags, unlike most events in this class.
            this.WriteEvent(EventIdentifier.StorageModuleWithInvalidDimension, operation, storageModule, dimension);
        }

        /// <summary>
        /// Logs warning if internal document is processed without stream.
        /// </summary>
        /// <param name="operation">Name of operation.</param>
        /// <param name="document">Invalid document</param>
        [Event(EventIdentifier.InternalDocumentCannotBeImportedWithoutStream, Message = "[{0}] Internal document {1} cannot be imported without stream.", Level = EventLevel.Warning, Task = Tasks.Logging)]
        public void InternalDocumentCannotBeImportedWithoutStream(string operation, string document)
        {
            // This event is the opposite of the external document warning below. The identifier
            // tells which direction failed. Neither event sets Tags.
            this.WriteEvent(EventIdentifier.InternalDocumentCannotBeImportedWithoutStream, operation, document);
        }

        /// <summary>
        /// Logs warning if external document is processed with stream.
        /// </summary>
        /// <param name="operation">Name of operation.</param>
        /// <param name="document">Invalid document</param>
        [Event(EventIdentifier.ExternalDocumentCannotBeImportedWithStream, Message = "[{0}] External document {1} cannot be imported with stream.", Level = EventLevel.Warning, Task = Tasks.Logging)]
        public void ExternalDocumentCannotBeImportedWithStream(string operation, string document)
        {
            // The payload layout is the same as the internal document event. Only the identifier
            // and the template wording differ.
            this.WriteEvent(EventIdentifier.ExternalDocumentCannotBeImportedWithStream, operation, document);
        }

        /// <summary>
        /// Logs warning if storage device is created in status which is not suppoted.
        /// </summary>
        /// <param name="storageDevice">Storage device</param>
        /// <param name="status">Invalid status</param>
        [Event(EventIdentifier.StorageDeviceMustBeCreatedInNewStatus, Message = "Storage device {0} cannot be created in status {1} (must be new).", Level = EventLevel.Warning, Task = Tasks.Logging)]
        public void StorageDeviceMustBeCreatedInNewStatus(string storageDevice, string status)
        {
            // The rejected status is logged as a string {1} after the storage device. No Tags are
            // set on this event.
            this.WriteEvent(EventIdentifier.StorageDeviceMustBeCreatedInNewStatus, storageDevice, status);
        }

        /// <summary>
        /// Logs warning if released storage device tries to change status.
        /// </summary>
        /// <param name="storageDevice">Released storage device</param>
        [Event(EventIdentifier.ReleasedStorageDeviceStatusCannotBeChanged, Message = "Released storage device {0} status cannot be changed.", Level = EventLevel.Warning, Task = Tasks.Logging)]
        public void ReleasedStorageDeviceStatusCannotBeChanged(string storageDevice)
        {
            // Only the released storage device is written. The status that was requested is not
            // part of the payload.
            this.WriteEvent(EventIdentifier.ReleasedStorageDeviceStatusCannotBeChanged, storageDevice);
        }

        /// <summary>
        /// Logs warning if operation on entity is performed for released storage device.
        /// </summary>
        /// <param name="operation">Name of operation.</param>
        /// <param name="entity">Entity on which operation is being performed.</param>
        /// <param name="device">Device where entity is located</param>
        /// <param name="storageDevice">Released storage device, which prevents unlocking of child device</param>
        [Event(EventIdentifier.CannotPerformChangesOnReleasedStorageDeviceWithinNotLockedDevice, Message = "[{0}] Changes of {1} cannot be performed on released storage device {3} within the not locked device {2}.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void CannotPerformChangesOnReleasedStorageDeviceWithinNotLockedDevice(string operation, string entity, string device, string storageDevice)
        {
            // Four strings again use the object[] overload. The template prints the released
            // storage device {3} before the enclosing device {2}. Placeholders index parameters,
            // not positions in the text, so the arguments must stay in parameter order.
            this.WriteEvent(EventIdentifier.CannotPerformChangesOnReleasedStorageDeviceWithinNotLockedDevice, operation, entity, device, storageDevice);
        }

        /// <summary>
        /// Logs warning if item is processed with non-existent vendor.
        /// </summary>
        /// <param name="operation">Name of operation.</param>
        /// <param name="item">Item being processed</param>
        /// <param name="vendorId">Id of non-existent vendor</param>
        [Event(EventIdentifier.CannotProcessItemWithNonExistentVendor, Message = "[{0}] Cannot process Item {1} with non-existent vendor id = {2}.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void CannotProcessItemWithNonExistentVendor(string operation, string item, string vendorId)
        {
            // The vendor id is logged as a string {2}, after the operation and the item.
            this.WriteEvent(EventIdentifier.CannotProcessItemWithNonExistentVendor, operation, item, vendorId);
        }

        /// <summary>
        /// Logs warning if item is processed with non-existent manufacturer.
        /// </summary>
        /// <param name="operation">Name of operation.</param>
        /// <param name="item">Item being processed</param>
        /// <param name="manufacturerId">Id of non-existent manufacturer</param>
        [Event(EventIdentifier.CannotProcessItemWithNonExistentManufacturer, Message = "[{0}] Cannot process Item {1} with non-existent manufacturer id = {2}.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void CannotProcessItemWithNonExistentManufacturer(string operation, string item, string manufacturerId)
        {
            // The layout is the same as the vendor event, with the manufacturer id in {2}.
            this.WriteEvent(EventIdentifier.CannotProcessItemWithNonExistentManufacturer, operation, item, manufacturerId);
        }

        /// <summary>
        /// Logs warning if item is processed with non-existent service vendor.
        /// </summary>
        /// <param name="operation">Name of operation.</param>
        /// <param name="item">Item being processed</param>
        /// <param name="vendorId">Id of non-existent vendor</param>
        [Event(EventIdentifier.CannotProcessItemWithNonExistentServiceVendor, Message = "[{0}] Cannot process Item {1} with non-existent service vendor id = {2}.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void CannotProcessItemWithNonExistentServiceVendor(string operation, string item, string vendorId)
        {
            // The layout matches the vendor event. A separate identifier marks the id as a service
            // vendor.
            this.WriteEvent(EventIdentifier.CannotProcessItemWithNonExistentServiceVendor, operation, item, vendorId);
        }

        /// <summary>
        /// Logs warning if consignment invoices are not allowed for provided item and device combination.
        /// </summary>
        /// <param name="operation">Name of operation.</param>
        /// <param name="item">Id of item</param>
        /// <param name="device">Id of device</param>
        [Event(EventIdentifier.ConsignmentInvoicesAreNotAllowed, Message = "[{0}] (Item {1}, device {2}) consignment invoices are not allowed.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void ConsignmentInvoicesAreNotAllowed(string operation, string item, string device)
        {
            // The item is {1} and the device is {2}. Three strings fit the typed overload.
            this.WriteEvent(EventIdentifier.ConsignmentInvoicesAreNotAllowed, operation, item, device);
        }

        /// <summary>
        /// Logs warning if trying to add new location to normal storage module during storage device synchornization.
        /// </summary>
        /// <param name="operation">Name of operation.</param>
        /// <param name="stockLocation">Stock location</param>
        /// <param name="storageDeviceId">Id of device</param>
        [Event(EventIdentifier.CannotAddLocationToNonControlledModule, Message = "[{0}] (Cannot add location {1} to non-controlled storage module in device {2}.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void CannotAddLocationToNonControlledModule(string operation, string stockLocation, string storageDeviceId)
        {
            // Three strings use the typed overload. The stock location is {1} and the storage
            // device id is {2}.
            this.WriteEvent(EventIdentifier.CannotAddLocationToNonControlledModule, operation, stockLocation, storageDeviceId);
        }

        /// <summary>
        /// Logs warning if operation is performed on unsupported LDC module.
        /// </summary>
        /// <param name="operation">Name of operation.</param>
        /// <param name="storageDevice">Id of device</param>
        /// <param name="entity">Id of module</param>
        [Event(EventIdentifier.LDCModuleIsNotSupportedForDevice, Message = "[{0}] LDC Module is not supported on storage device ({1}) (module '{2}').", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void LDCModuleIsNotSupportedForDevice(string operation, string storageDevice, string entity)
        {
            // The template prints the storage device {1} before the module {2}, which matches the
            // parameter order storageDevice, entity.
            this.WriteEvent(EventIdentifier.LDCModuleIsNotSupportedForDevice, operation, storageDevice, entity);
        }
        
        /// <summary>
        /// Logs warning if cloud device does not support requested login method.
        /// </summary>
        /// <param name="operation">Name of operation.</param>
        /// <param name="device">Cloud device</param>
        [Event(EventIdentifier.CloudDevicesSupportOnlyUserNameAndPasswordLoginMethod, Message = "[{0}] Cloud devices supports only user name and password login method ({1})", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void CloudDevicesSupportOnlyUserNameAndPasswordLoginMethod(string operation, string device)
        {
            // Only the operation and the device are logged. The login method that was requested is
            // not recorded.
            this.WriteEvent(EventIdentifier.CloudDevicesSupportOnlyUserNameAndPasswordLoginMethod, operation, device);
        }

        /// <summary>
        /// Logs warning when picking operations are performed for an item when cost allocations are disabled in the system settings.
        /// </summary>
        /// <param name="itemId">Id of the item.</param>
        [Event(EventIdentifier.CannotGetPickInfoWhenCostAllocationsAreDisabledInSystemSettings, Message = "Cannot get pick info for item {0} when cost allocations are disabled in the system settings.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void CannotGetPickInfoWhenCostAllocationsAreDisabledInSystemSettings(string itemId)
        {
            // The pick info events each take one item id and differ only in identifier. The
            // identifier carries the reason the request was refused.
            this.WriteEvent(EventIdentifier.CannotGetPickInfoWhenCostAllocationsAreDisabledInSystemSettings, itemId);
        }

        /// <summary>
        /// Logs warning when picking operations are performed for an item when picking options are disabled in the system settings.
        /// </summary>
        /// <param name="itemId">Id of the item.</param>
        [Event(EventIdentifier.CannotGetPickInfoWhenPickingOptionsAreDisabledInSystemSettings, Message = "Cannot get pick info for item {0} when picking options are disabled in the system settings.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void CannotGetPickInfoWhenPickingOptionsAreDisabledInSystemSettings(string itemId)
        {
            // The payload is the same single item id as the cost allocation event above. The
            // identifier marks the picking options setting as the cause.
            this.WriteEvent(EventIdentifier.CannotGetPickInfoWhenPickingOptionsAreDisabledInSystemSettings, itemId);
        }

        /// <summary>
        /// Logs warning when picking operations are performed for a non-existent item.
        /// </summary>
        /// <param name="itemId">Id of the item.</param>
        [Event(EventIdentifier.CannotGetPickInfoForNonExistentItem, Message = "Cannot get pick info for item {0} because item does not exist.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.SecurityAudit)]
        public void CannotGetPickInfoForNonExistentItem(string itemId)
        {
            // This event is tagged SecurityAudit because it reports an id with no matching item.
            // The other pick info events use StackTrace.
            this.WriteEvent(EventIdentifier.CannotGetPickInfoForNonExistentItem, itemId);
        }

        /// <summary>
        /// Logs warning when picking operations are performed for a non-durable item.
        /// </summary>
        /// <param name="itemId">Id of the item.</param>
        [Event(EventIdentifier.CannotGetPickInfoForNonDurableItems, Message = "Cannot get pick info for item {0} because it is not durable.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void CannotGetPickInfoForNonDurableItems(string itemId)
        {
            // Only the item id is logged. The item's type is not part of the payload.
            this.WriteEvent(EventIdentifier.CannotGetPickInfoForNonDurableItems, itemId);
        }

        /// <summary>
        /// Logs warning when picking operations are performed for an item without cost allocations.
        /// </summary>
        /// <param name="itemId">Id of the item.</param>
        [Event(EventIdentifier.CannotGetPickInfoWhenCostAllocationsAreNotSpecified, Message = "Cannot get pick info for item {0} because cost allocations were not specified in the request.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void CannotGetPickInfoWhenCostAllocationsAreNotSpecified(string itemId)
        {
            // The payload is a single item id. Which cost allocations were expected is not
            // recorded.
            this.WriteEvent(EventIdentifier.CannotGetPickInfoWhenCostAllocationsAreNotSpecified, itemId);
        }

        /// <summary>
        /// Logs warning when scrapping of an item from picking options is performed without reason.
        /// </summary>
        /// <param name="itemId">Id of the item.</param>
        [Event(EventIdentifier.CannotScrapItemFromPickingOptionsWithoutReason, Message = "Cannot scrap item {0} from picking options without reason.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void CannotScrapItemFromPickingOptionsWithoutReason(string itemId)
        {
            // Only the item id is written. Since no reason was given, there is nothing else to
            // log.
            this.WriteEvent(EventIdentifier.CannotScrapItemFromPickingOptionsWithoutReason, itemId);
        }

        /// <summary>
        /// Logs warning when scrapping of item is performed when picking options are disabled in the system settings.
        /// </summary>
        /// <param name="itemId">Id of the item.</param>
        [Event(EventIdentifier.CannotScrapItemWhenPickingOptionsAreDisabledInSystemSettings, Message = "Cannot scrap item {0} when picking options are disabled in the system settings.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void CannotScrapItemWhenPickingOptionsAreDisabledInSystemSettings(string itemId)
        {
            // This is the scrap counterpart of the picking options pick info event. It has the
            // same single item id payload.
            this.WriteEvent(EventIdentifier.CannotScrapItemWhenPickingOptionsAreDisabledInSystemSettings, itemId);
        }

        /// <summary>
        /// Logs warning when custom scrap reason is entered instead of standard scrap reason during the Scrap stock transaction.
        /// </summary>
        /// <param name="itemId">Id of the item.</param>
        [Event(EventIdentifier.ScrapReasonMustBeSelectedFromThePredefinedListOfReasons, Message = "Scrap reason for item {0} must be selected from predefined list of reasons.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void ScrapReasonMustBeSelectedFromThePredefinedListOfReasons(string itemId)
        {
            // The custom reason text that was entered is not logged. Only the item id appears.
            this.WriteEvent(EventIdentifier.ScrapReasonMustBeSelectedFromThePredefinedListOfReasons, itemId);
        }

        /// <summary>
        /// Logs warning when scrapping of an item from picking options is performed without picks which should be scrapped.
        /// </summary>
        /// <param name="itemId">Id of the item.</param>
        [Event(EventIdentifier.ScrapFromPickingOptionsCannotBePerformedWithoutPicks, Message = "Scrap of item {0} from picking options cannot be performed without picks to scrap.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void ScrapFromPickingOptionsCannotBePerformedWithoutPicks(string itemId)
        {
            // Only the item id is recorded, because no picks were supplied.
            this.WriteEvent(EventIdentifier.ScrapFromPickingOptionsCannotBePerformedWithoutPicks, itemId);
        }

        /// <summary>
        /// Logs warning when some of the picks to scrap from picking options were not found.
        /// </summary>
        /// <param name="itemId">Id of the item.</param>
        [Event(EventIdentifier.ScrapFromPickingOptionsCannotFindRequiredPicks, Message = "Scrap of item {0} from picking option cannot find some of required picks.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.SecurityAudit)]
        public void ScrapFromPickingOptionsCannotFindRequiredPicks(string itemId)
        {
            // This event is tagged SecurityAudit like the other not-found reports. The missing
            // pick ids are not part of the payload.
            this.WriteEvent(EventIdentifier.ScrapFromPickingOptionsCannotFindRequiredPicks, itemId);
        }

        /// <summary>
        /// Logs warning when scrap is done for different item then the picks to be scrapped contain.
        /// </summary>
        /// <param name="itemId">Id of the item.</param>
        [Event(EventIdentifier.ScrapFromPickingOptionsRequiresPicksForDifferentItem, Message = "Scrap of item {0} from picking option requires picks for different item.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void ScrapFromPickingOptionsRequiresPicksForDifferentItem(string itemId)
        {
            // Only the requested item id is logged. The item found on the picks does not appear.
            this.WriteEvent(EventIdentifier.ScrapFromPickingOptionsRequiresPicksForDifferentItem, itemId);
        }

        /// <summary>
        /// Logs warning when scrap is done for different device then the picks to be scrapped contain.
        /// </summary>
        /// <param name="itemId">Id of the item.</param>
        [Event(EventIdentifier.ScrapFromPickingOptionsRequiresPicksForDifferentDevice, Message = "Scrap of item {0} from picking option requires picks for different device.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void ScrapFromPickingOptionsRequiresPicksForDifferentDevice(string itemId)
        {
            // The payload holds just the item id. Neither the requested device nor the picks'
            // device is recorded.
            this.WriteEvent(EventIdentifier.ScrapFromPickingOptionsRequiresPicksForDifferentDevice, itemId);
        }

        /// <summary>
        /// Logs warning if document cannot be saved as image because of conversion to image failure.
        /// </summary>
        /// <param name="operation">Name of operation.</param>
        /// <param name="document">Document being processed</param>        
        [Event(EventIdentifier.DocumentCannotBeSavedAsImageBecauseConversionToImageFailed, Message = "[{0}] Document {1} cannot be saved as image because conversion to image failed.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void DocumentCannotBeSavedAsImageBecauseConversionToImageFailed(string operation, string document)
        {
            // The operation is {0} and the document is {1}. The conversion error itself is not
            // part of this payload.
            this.WriteEvent(EventIdentifier.DocumentCannotBeSavedAsImageBecauseConversionToImageFailed, operation, document);
        }

        /// <summary>
        /// Logs warning if internal document cannot be updated when there is not stream available to generate preview.
        /// </summary>
        /// <param name="operation">Name of operation.</param>
        /// <param name="document">Document being processed</param>        
        [Event(EventIdentifier.DocumentCannotBeUpdatedWhenTheStreamIsNotAvailabe, Message = "[{0}] Document {1} cannot be set as image when the stream to generate preview is not available.", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void DocumentCannotBeUpdatedWhenTheStreamIsNotAvailabe(string operation, string document)
        {
            // This event has the same two-string layout as the conversion failure above. The
            // identifier tells the missing stream apart from a failed conversion.
            this.WriteEvent(EventIdentifier.DocumentCannotBeUpdatedWhenTheStreamIsNotAvailabe, operation, document);
        }

        /// <summary>
        /// Logs warning when disablement/enablement of location failed because device is released or not locked.
        /// </summary>
        /// <param name="storageDevice">Name of the storage device.</param>
        /// <param name="stockLocation">Name of the stock location.</param>
        [Event(EventIdentifier.CannotDisableLocationOnReleasedUnlockedDevice, Message = "Cannot disable/enable location for released or unlocked device (storage device: '{0}', location: '{1}').", Level = EventLevel.Warning, Task = Tasks.Logging, Tags = EventTags.StackTrace)]
        public void CannotDisableLocationOnReleasedUnlockedDevice(string storageDevice, string stockLocation)
        {
            // One event covers both disabling and enabling. The payload does not record which one
            // was attempted.
            this.WriteEvent(EventIdentifier.CannotDisableLocationOnReleasedUnlockedDevice, storageDevice, stockLocation);
        }
    }
}
