namespace Eldatix.TorvaNia.Application.Workflows
{
    using System;
    using System.Diagnostics.Tracing;
    using System.Text.RegularExpressions;
    using Domain.Services.EventSource;
    using Eldatix.TorvaNia.Security;
    using Eldatix.TorvaNia.Tasks.Contracts;

    /// <summary>
    /// Event Tracing for Windows (ETW) is the mechanism that allows efficient logging in application.
    /// It is possible to log information, errors, debug messages etc. For the production system only infromational events and errors
    /// should be generated. Infromational events should be logged as verbose.
    /// For optimal performance concatenation of strings should be avoided and everything shold be provided as parameters.
    /// Method signatures below with EventAttribute play double role. They are used also as public events!
    /// The code below uses System.Diagnostics.Tracing, which is cross platform compliant and mostly compatible with 
    /// former Microsoft.Diagnostics.Tracing.EventSource (TorvaNia.Infrastructure.Logging).
    /// </summary>
    public class WorkflowsEventSource : EventSource, IFailureEventSource
    {
        /// <summary>
        /// Hidding default constructor so outside of this class it cannot be used. Instance is registered to list of listeners.
        /// </summary>
        private WorkflowsEventSource()
            : base("TorvaNia-Application-Workflows")
        {
            // The constructor is private and only reached through the Lazy below, so registration
            // with the storage listener happens once per AppDomain. The name passed to the base
            // constructor is also what EventSource derives the provider GUID from. Renaming it
            // changes the identity that trace sessions and listeners subscribe to.
            global::TorvaNia.Infrastructure.Logging.StorageEventListener.LogListener.RegisterEvents(this);
        }

        /// <summary>
        /// Instance of the EventSource in thread safe lazily instantiated form.
        /// </summary>
        private static readonly Lazy<WorkflowsEventSource> Instance = new Lazy<WorkflowsEventSource>(() => new WorkflowsEventSource(), true);

        /// <summary>
        /// Gets the Instance of the event source.
        /// </summary>
        public static WorkflowsEventSource Log
        {
            // The first read of Log constructs the source and registers it. With isThreadSafe
            // true, the Lazy uses ExecutionAndPublication: concurrent first callers wait for one
            // construction and share the instance. If the constructor throws, the exception is
            // cached and rethrown on every later read of Log.
            get { return Instance.Value; }
        }

        /// <summary>
        /// Disposal.
        /// </summary>
        /// <param name="disposing">Indication of disposing.</param>
        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Concurrency conflict if resolved successfuly (with a retry in domain code) is written here. Normally it is not visible, but statistic can be collected.
        /// </summary>
        /// <param name="message">Message to log.</param>
        [Event(32001, Message = "{0}", Level = EventLevel.Warning)]
        public void ConcurrencyConflict(string message)
        {
            // The id passed to WriteEvent must equal the id in the Event attribute. EventSource
            // builds its metadata from the attribute and listeners decode the payload by the id
            // they receive, so a mismatch pairs this data with another event's definition. Warning
            // level, so sessions filtered at Informational still record it.
            this.WriteEvent(32001, message);
        }

        /// <summary>
        /// Basic log of administration background exeuction.
        /// </summary>
        [Event(20002, Message = "Administration background data module starting", Level = EventLevel.Informational)]
        public void AdministrationBackgroundModuleStarting()
        {
            this.WriteEvent(20002);
        }

        /// <summary>
        /// Basic log of administration background exeuction.
        /// </summary>
        [Event(20003, Message = "Administration background data module started", Level = EventLevel.Informational)]
        public void AdministrationBackgroundModuleStarted()
        {
            this.WriteEvent(20003);
        }

        /// <summary>
        /// Basic log of daily use background exeuction.
        /// </summary>
        [Event(20004, Message = "DailyUse background data module starting", Level = EventLevel.Informational)]
        public void DailyUseBackgroundModuleStarting()
        {
            this.WriteEvent(20004);
        }

        /// <summary>
        /// Basic log of daily use background execution.
        /// </summary>
        [Event(20005, Message = "DailyUse background data module started", Level = EventLevel.Informational)]
        public void DailyUseBackgroundModuleStarted()
        {
            this.WriteEvent(20005);
        }

        /// <summary>
        /// A desing or other failure was discoevred. This should be investigated immediatelly and corrected.
        /// </summary>
        /// <param name="message">Failure message.</param>
        [Event(1, Message = "{0}", Level = EventLevel.Error)]
        public void Failure(string message)
        {
            // Error level, so the event reaches sessions filtered at any level down to Error. The
            // message is written verbatim through the "{0}" template.
            this.WriteEvent(1, message);
        }

        /// <summary>
        /// Task has been started with parameter. Used for debuging.
        /// </summary>
        /// <param name="taskName">Name of the task.</param>
        /// <param name="parameter">Parameter of the task.</param>
        /// <param name="customerId">Customer identification.</param>
        [Event(2, Message = "Task '{2}:{0}' started with parameter '{1}'.", Level = EventLevel.Verbose)]
        public void TaskStarted(string taskName, string parameter, int customerId)
        {
            // The masking call is an argument expression, so it runs on every call before
            // WriteEvent checks whether any session is enabled. The regex cost is paid even when
            // this Verbose event is filtered out. Only the masked string reaches listeners. The
            // message prints customerId first, as 'customerId:taskName', through placeholder {2}.
            this.WriteEvent(2, taskName, this.RemoveSecretStringFromParameter(taskName, parameter), customerId);
        }

        /// <summary>
        /// Task has been finished _with_ result.
        /// </summary>
        /// <param name="taskName">Name of the task.</param>
        /// <param name="result">Parameter of the task.</param>
        /// <param name="customerId">Customer identification.</param>
        /// <param name="waitTime">Time in a queue before entering execution.</param>
        /// <param name="executeTime">Time taken for task execution.</param>
        [Event(3, Message = "Task '{2}:{0}' finished with result '{1}' in [{4}] with [{3}] waiting in the queue.", Level = EventLevel.Informational)]
        public void TaskFinished(string taskName, string result, int customerId, string waitTime, string executeTime)
        {
            // Five mixed int and string values fall through to the params object[] overload.
            // Placeholder {2} is customerId, so the task prints as customerId:taskName, like the
            // other task events.
            this.WriteEvent(3, taskName, result, customerId, waitTime, executeTime);
        }

        /// <summary>
        /// Task has been finished _without_ result.
        /// </summary>
        /// <param name="taskName">Name of the task.</param>
        /// <param name="customerId">Customer identification.</param>
        /// <param name="waitTime">Time in a queue before entering execution.</param>
        /// <param name="executeTime">Time taken for task execution.</param>
        [Event(4, Message = "Task '{1}:{0}' finished in [{3}] with [{2}] wating in queue.", Level = EventLevel.Informational)]
        public void TaskFinishedWithoutResult(string taskName, int customerId, string waitTime, string executeTime)
        {
            // {1}:{0} puts customerId before taskName, matching event 3. executeTime is
            // placeholder {3} and waitTime is {2}, the reverse of the parameter order.
            this.WriteEvent(4, taskName, customerId, waitTime, executeTime);
        }

        /// <summary>
        /// Task has been started without parameter. Used for debuging.
        /// </summary>
        /// <param name="taskName">Name of the task.</param>
        /// <param name="customerId">Customer identification.</param>
        [Event(5, Message = "Task '{1}:{0}' started without parameter.", Level = EventLevel.Verbose)]
        public void TaskStartedWithoutParameter(string taskName, int customerId)
        {
            // Uses the same customerId:taskName form as events 2 to 4, so started and finished
            // records of one task share that text.
            this.WriteEvent(5, taskName, customerId);
        }

        /// <summary>
        /// We were unable to find product associated with the given code.
        /// </summary>
        /// <param name="orderCodeOrMaterialId">Code of the order or material id that we tried to fetch.</param>
        /// <param name="externalSystem">External system from where we wanted to fetch it.</param>
        [Event(8, Message = "Product {0} was not found in the {1}.", Level = EventLevel.Warning)]
        public void ProductNotFoundInExternalSystem(string orderCodeOrMaterialId, string externalSystem)
        {
            this.WriteEvent(8, orderCodeOrMaterialId, externalSystem);
        }

        /// <summary>
        /// The update item url is not specified by the manufacturer
        /// </summary>
        /// <param name="manufacturer">Manufacturer name.</param>
        [Event(9, Message = "Item update url is not specified for {0}.", Level = EventLevel.Warning)]
        public void ItemUpdateUrlIsNotSpecifiedForManufacturer(string manufacturer)
        {
            this.WriteEvent(9, manufacturer);
        }

        /// <summary>
        /// The stocks that were soft-deleted cannot be hard-deleted for now because they are central for some non-deleted satellite stocks.
        /// </summary>
        /// <param name="stockId">
        /// A comma-separated string representing the ids of stocks that were soft-deleted but are central
        /// for some non-deleted satellite stocks.
        /// </param>
        [Event(10, Message = "The following Stocks that were soft-deleted cannot be hard-deleted because they are central for some non-deleted satellite stocks: {0}.", Level = EventLevel.Error)]
        public void StocksCannotBeDeletedDueToInconsistency(string stockId)
        {
            // The stock ids arrive as one preformatted string. EventSource payloads accept
            // primitive types and strings, not collections of ids.
            this.WriteEvent(10, stockId);
        }

        /// <summary>
        /// The cost allocation units that were soft-deleted cannot be hard-deleted for now because they are parents to some non-deleted cost allocation units.
        /// </summary>
        /// <param name="commaSeparatedStringListingConflictingCostAllocationUnits">
        /// A comma-separated string listing the ids of cost allocation units that were soft-deleted but are
        /// parents to some non-deleted cost allocation units.
        /// </param>
        [Event(11, Message = "The following CostAllocationUnits that were soft-deleted cannot be hard-deleted due to being parents to some non-deleted CostAllocationUnits: {0}.", Level = EventLevel.Error)]
        public void CostAllocationUnitsCannotBeDeletedDueToInconsistency(string commaSeparatedStringListingConflictingCostAllocationUnits)
        {
            // Same single-string convention as event 10. Splitting or joining ids is the caller's
            // job before this call.
            this.WriteEvent(11, commaSeparatedStringListingConflictingCostAllocationUnits);
        }

        /// <summary>
        /// Warn about the soft-deleted items that cannot be hard deleted because they are alternatives to undeleted items.
        /// </summary>
        /// <param name="commaSeparatedStringListingConflictingItems">
        /// A comma-separated string listing the ids of items that were soft-deleted but are alternative items
        /// to some undeleted items.
        /// </param>
        [Event(12, Message = "The following Items that were soft-deleted cannot be hard-deleted due to being AlternativeItems for some non-deleted Items: {0}.", Level = EventLevel.Error)]
        public void ItemsCannotBeDeletedDueToInconsistency(string commaSeparatedStringListingConflictingItems)
        {
            // Error level like events 10 and 11, so these consistency reports are kept in
            // production sessions.
            this.WriteEvent(12, commaSeparatedStringListingConflictingItems);
        }

        /// <summary>
        /// Error while deleting records from the table (i.e. tab-ORGS.). Exception stack trace is not saved, because attempting to call ToString() on exception details
        /// causes an exception in itself in some cases (at least, this is what happens in our code base with certain exceptions).
        /// </summary>
        /// <param name="entityName">The name of the corresponding entity.</param>
        /// <param name="exceptionType">The type of the exception.</param>
        /// <param name="exceptionMessage">The message of the exception.</param>
        [Event(13, Message = "Error while deleting records from table/entity {0} during maintenance. Exception type: {1}. Exception message: {2}.", Level = EventLevel.Error)]
        public void HardDeletingError(string entityName, string exceptionType, string exceptionMessage)
        {
            // Only the exception type name and message are passed as strings, never the exception
            // object or its ToString, in line with the summary above.
            this.WriteEvent(13, entityName, exceptionType, exceptionMessage);
        }

        /// <summary>
        /// Task worker started and ready to work.
        /// </summary>
        /// <param name="taskWorker">Name of the task worker.</param>
        /// <param name="intervalInSeconds">Task worker interval.</param>
        [Event(14, Message = "Task worker for '{0}' started and working every {1} seconds.", Level = EventLevel.Verbose)]
        public void TaskWorkerReady(string taskWorker, int intervalInSeconds)
        {
            // The interval is an int in seconds and the message appends "seconds". A value in
            // milliseconds would print with the wrong unit.
            this.WriteEvent(14, taskWorker, intervalInSeconds);
        }

        /// <summary>
        /// Task schedulet started and ready to work.
        /// </summary>
        /// <param name="schedulerWorker">Name of the task scheduler.</param>
        /// <param name="intervalInSeconds">Task scheduler interval.</param>
        [Event(15, Message = "Task scheduler for '{0}' started and scheduling tasks every {1} seconds.", Level = EventLevel.Verbose)]
        public void TaskSchedulerReady(string schedulerWorker, int intervalInSeconds)
        {
            // Verbose, like event 14, so scheduler start-up is recorded only when a session
            // enables Verbose.
            this.WriteEvent(15, schedulerWorker, intervalInSeconds);
        }

        /// <summary>
        /// Event noth updated because of exception.
        /// </summary>
        /// <param name="event">Name of the event.</param>
        /// <param name="exception">Exception.</param>
        [Event(16, Message = "Event {0} cannot be updated because of exception {1}.")]
        public void EventCannotBeUpdateBecauseOfException(string @event, string exception)
        {
            // This attribute sets no Level, so the EventAttribute default LogAlways applies. The
            // event passes every level filter, including sessions limited to Informational or
            // Warning. The same holds for events 17, 18 and 97.
            this.WriteEvent(16, @event, exception);
        }

        /// <summary>
        /// Reporting entity nto updated because of exception.
        /// </summary>
        /// <param name="entity">Name of the entity.</param>
        /// <param name="exception">Exception.</param>
        [Event(17, Message = "Reporting entity {0} cannot be updated because of exception {1}.")]
        public void ReportingEntityCannotBeUpdateBecauseOfException(string entity, string exception)
        {
            this.WriteEvent(17, entity, exception);
        }

        /// <summary>
        /// Scheduling of the task is disabled because of current installation type.
        /// </summary>
        /// <param name="taskName">Task name.</param>
        [Event(18, Message = "Scheduling of the task {0} is disabled because of current installation type.")]
        public void TaskNotScheduledBecauseItIsDisabledForCurrentInstallationType(string taskName)
        {
            this.WriteEvent(18, taskName);
        }

        /// <summary>
        /// One time task worker exucuted.
        /// </summary>
        /// <param name="tasks">Executed command - optional, can be null.</param>
        /// <param name="ensuredTasks">Ensured tasks - optional, can be null.</param>
        [Event(19, Message = "One time task worker for '{0}' started and ensured tasks '{1}'.", Level = EventLevel.Verbose)]
        public void OneTimeTaskWorkerExecuted(string tasks, string ensuredTasks)
        {
            // Two strings use the typed (int, string, string) overload, which writes a null string
            // as an empty one. The documented null values therefore appear as '' in the message.
            this.WriteEvent(19, tasks, ensuredTasks);
        }

        /// <summary>
        /// Execution of the report failed because of exception.
        /// </summary>
        /// <param name="report">Report.</param>
        /// <param name="exception">Exception.</param>
        [Event(20, Message = "Report {0} execution failed because of exception: {1}.", Level = EventLevel.Warning)]
        public void ReportExecutionFailed(string report, string exception)
        {
            this.WriteEvent(20, report, exception);
        }

        /// <summary>
        /// Execution of the ERP reports failed because of exception.
        /// </summary>
        /// <param name="customerId">Customer in which execution failed.</param>
        /// <param name="report">Report.</param>
        /// <param name="exception">Exception.</param>
        [Event(21, Message = "{0}: ERP report execution failed while {1} because of exception: {2}.", Level = EventLevel.Warning)]
        public void ExecuteERPReportsFailed(int customerId, string report, string exception)
        {
            // customerId is {0}, and the report argument fills "{1}", which the message reads as
            // what was being done ("while {1}").
            this.WriteEvent(21, customerId, report, exception);
        }

        /// <summary>
        /// For serialized items auto-scrap does not support standart UI delete operation and because of that a generated pick does not exists.
        /// </summary>
        /// <param name="instance">Serialized instance without pick.</param>
        [Event(22, Message = "Unable to find pick for autoscrapped serialized item instance {0}.", Level = EventLevel.Warning)]
        public void UnableToFindPickForAutoscrappedSerializedItemInstance(string instance)
        {
            this.WriteEvent(22, instance);
        }

        /// <summary>
        /// Interval job failed to find vendor for consignment invoice item.
        /// </summary>
        /// <param name="vendorId">Id of the vendor.</param>
        [Event(23, Message = "Unable to find vendor (id={0}) for creation of consignment invoices.", Level = EventLevel.Warning)]
        public void UnableToFindVendorForConsignmentInvoices(string vendorId)
        {
            this.WriteEvent(23, vendorId);
        }

        /// <summary>
        /// Interval job (consignment invoices) was not able to find internal vendor item.
        /// </summary>
        /// <param name="vendorId">Id of the vendor.</param>
        /// <param name="stockId">Id of the stock.</param>
        /// <param name="from">Start of the period.</param>
        /// <param name="to">End of the period.</param>
        [Event(24, Message = "Consignment invoice for vendor (id={0}), stock (id={1}) and period ({2} - {3}) already exists.", Level = EventLevel.Warning)]
        public void ConsignmentInvoicesForVendorExists(string vendorId, string stockId, string from, string to)
        {
            this.WriteEvent(24, vendorId, stockId, from, to);
        }

        /// <summary>
        /// Consignment invoice for given vendor is not allowed.
        /// </summary>
        /// <param name="vendorId">Id of the vendor.</param>
        [Event(25, Message = "Consignment invoices are not allowed (vendor {0}).", Level = EventLevel.Warning)]
        public void ConsignmentInvoicesAreNotAllowed(string vendorId)
        {
            this.WriteEvent(25, vendorId);
        }

        /// <summary>
        /// Execution of the sceduled scrip in purchase order manager.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="scriptName">Script name.</param>
        /// <param name="action">Action.</param>
        [Event(26, Message = "Purchase order script {0}/{1}: {2}", Level = EventLevel.Verbose)]
        public void ExecutePurchaseOrderScriptStatus(int customerId, string scriptName, string action)
        {
            // Verbose, and the action text is printed after the customer/script prefix as given.
            this.WriteEvent(26, customerId, scriptName, action);
        }

        /// <summary>
        /// Task scheduler started scheduling for cnustomer.
        /// </summary>
        /// <param name="name">Name of the worker.</param>
        /// <param name="customer">Name of the customer.</param>
        [Event(27, Message = "Task scheduler worker ({0}) started scheduling for customer {1}.", Level = EventLevel.Verbose)]
        public void TaskSchedulerWorkerStartedSchedulingForCustomer(string name, string customer)
        {
            this.WriteEvent(27, name, customer);
        }

        /// <summary>
        /// Task scheduler finished scheduling for cnustomer.
        /// </summary>
        /// <param name="name">Name of the worker.</param>
        /// <param name="customer">Name of the customer.s</param>
        /// <param name="time">How much time it took.</param>
        [Event(28, Message = "Task scheduler worker ({0}) finished scheduling for customer {1} in {2}.", Level = EventLevel.Informational)]
        public void TaskSchedulerWorkerFinishedSchedulingForCustomer(string name, string customer, string time)
        {
            // The time argument is preformatted text, so its format depends on the caller.
            this.WriteEvent(28, name, customer, time);
        }

        /// <summary>
        /// Task scheduler started scheduling for cnustomers.
        /// </summary>
        /// <param name="name">Name of the worker.</param>
        /// <param name="customers">Name of the customers.</param>
        [Event(29, Message = "Task scheduler worker ({0}) started scheduling for customers {1}.", Level = EventLevel.Verbose)]
        public void TaskSchedulerWorkerStartedSchedulingForCustomers(string name, string customers)
        {
            this.WriteEvent(29, name, customers);
        }

        /// <summary>
        /// Task scheduler finished scheduling for cnustomers.
        /// </summary>
        /// <param name="name">Name of the worker.</param>
        /// <param name="customers">Name of the customers.</param>
        /// <param name="time">How much time it took.</param>
        [Event(30, Message = "Task scheduler worker ({0}) finished scheduling for customers {1} in {2}.", Level = EventLevel.Informational)]
        public void TaskSchedulerWorkerFinishedSchedulingForCustomers(string name, string customers, string time)
        {
            this.WriteEvent(30, name, customers, time);
        }

        /// <summary>
        /// Global task scheduler started scheduling (not for specific customers).
        /// </summary>
        /// <param name="name">Name of the worker.</param>
        [Event(31, Message = "Global task scheduler worker ({0}) started scheduling.", Level = EventLevel.Verbose)]
        public void GlobalTaskSchedulerWorkerStartedScheduling(string name)
        {
            this.WriteEvent(31, name);
        }

        /// <summary>
        /// Global task scheduler finished scheduling (not for specific customers).
        /// </summary>
        /// <param name="name">Name of the worker.</param>
        /// <param name="time">Time it took to schedule.</param>
        [Event(32, Message = "Global task scheduler worker ({0}) finished scheduling in {1}.", Level = EventLevel.Informational)]
        public void GlobalTaskSchedulerWorkerFinishedScheduling(string name, string time)
        {
            this.WriteEvent(32, name, time);
        }

        /// <summary>
        /// Task scheduler started scheduling for some specific customers.
        /// </summary>
        /// <param name="customers">Name of the customers.</param>
        [Event(33, Message = "One task scheduler worker started scheduling for customers ({0}).", Level = EventLevel.Verbose)]
        public void OneTimeSchedulerWorkerStarted(string customers)
        {
            this.WriteEvent(33, customers);
        }

        /// <summary>
        /// Task worker finished scheduling for some specific customers.
        /// </summary>
        /// <param name="customers">Name of the customers.</param>
        /// <param name="time">It time it took.</param>
        [Event(34, Message = "One task scheduler worker finished scheduling for customers ({0}) in {1}.", Level = EventLevel.Verbose)]
        public void OneTimeSchedulerWorkerFinished(string customers, string time)
        {
            this.WriteEvent(34, customers, time);
        }

        /// <summary>
        /// Manufacturer does not exist and cannot be created.
        /// </summary>
        /// <param name="manufacturer">Name of the manufacturer.</param>
        [Event(35, Message = "Manufacturer '{0}' does not exist and cannot be created.", Level = EventLevel.Warning)]
        public void CannotFindOrCreateManufacturer(string manufacturer)
        {
            this.WriteEvent(35, manufacturer);
        }

        /// <summary>
        /// Name for the reference item cannot be found in the stock module.
        /// </summary>
        /// <param name="orderItem">Reference for the order item (probably order code).</param>
        [Event(36, Message = "The name for order item {0} cannot be found in stock module.", Level = EventLevel.Informational)]
        public void CannotFindNameForOrderItem(string orderItem)
        {
            this.WriteEvent(36, orderItem);
        }

        /// <summary>
        /// Task entry cache has not schedule for given entry because it is scheduled earlier and with less than minimal age.
        /// </summary>
        /// <param name="customerId">Customer.</param>
        /// <param name="name">Name of the task.</param>
        /// <param name="parameter">Parameter of the task.</param>
        /// <param name="scheduleTime">Scheduled time for the earlier task.</param>
        /// <param name="minimalAge">Minimal age.</param>
        [Event(37, Message = "Task '{1}' with parameter '{2}' was not scheduled for customer '{0}'. Scheduled: {3}, minimal age: {4}.", Level = EventLevel.Verbose)]
        public void TaskEntryCacheNotScheduledBecauseScheduledEarlier(int customerId, string name, string parameter, string scheduleTime, string minimalAge)
        {
            // The message order differs from the parameter order: {1} is the task name, {2} the
            // parameter and {0} the customer. The payload itself follows the declared order.
            this.WriteEvent(37, customerId, name, parameter, scheduleTime, minimalAge);
        }

        /// <summary>
        /// Received acknowledgment of the order does not contain id in correct format.
        /// </summary>
        /// <param name="id">ID as returned by the API.</param>
        [Event(38, Message = "Received acknowledgment of the order does not contain id ('{0}') in correct format.", Level = EventLevel.Warning)]
        public void ReceivedAcknowledgmentDoesNotContainCorrectId(string id)
        {
            this.WriteEvent(38, id);
        }

        /// <summary>
        /// Materialization of item device level failed.
        /// </summary>
        /// <param name="itemDeviceLevel">Item device level id.</param>
        /// <param name="exception">Exception text.</param>
        [Event(39, Message = "Materialization of item device level {0} failed with exception: {1}.", Level = EventLevel.Warning)]
        public void ItemDeviceLevelMaterializationFailed(string itemDeviceLevel, string exception)
        {
            this.WriteEvent(39, itemDeviceLevel, exception);
        }

        /// <summary>
        /// Analytics data are not collected for on-premise customer.
        /// </summary>
        [Event(40, Message = "Collection of the analytics data is not done for on premise customers.", Level = EventLevel.Informational)]
        public void CollectionOfAnalyticsDataNotForOnPremiseCustomers()
        {
            this.WriteEvent(40);
        }

        /// <summary>
        /// Analytics data are not collected when it is not enabled in settings.
        /// </summary>
        [Event(41, Message = "Collection of the analytics data is not enabled in the settings.", Level = EventLevel.Informational)]
        public void CollectionOfAnalyticsDataNotEnabledInTheSettings()
        {
            this.WriteEvent(41);
        }

        /// <summary>
        /// Analytics data are collected and completed for customer.
        /// </summary>
        /// <param name="customerId">Customer id for which analytics has been collected.</param>
        /// <param name="time">Elapsed time.</param>
        [Event(42, Message = "Collection of analytics data for customer '{0}' completed in '{1}'.", Level = EventLevel.Verbose)]
        public void CollectionOfAnalyticsDataCompletedForCustomer(int customerId, string time)
        {
            this.WriteEvent(42, customerId, time);
        }

        /// <summary>
        /// Analytics data are collected but error happened while writing data.
        /// </summary>
        /// <param name="customerId">Customer id for which analytics has been collected.</param>
        /// <param name="exception">Problem that happened.</param>
        [Event(43, Message = "Collection of analytics data for customer '{0}' failed with: {1}", Level = EventLevel.Error)]
        public void CollectionOfAnalyticsDataFailedForCustomer(int customerId, string exception)
        {
            this.WriteEvent(43, customerId, exception);
        }

        /// <summary>
        /// Transaction analytics record for ID already exists, processing skipped.
        /// </summary>
        /// <param name="customerId">Customer identification.</param>
        /// <param name="id">Duplicate analytics record ID.</param>
        [Event(44, Message = "Transaction analytics record of id '{1}' already exists for customer '{0}'.", Level = EventLevel.Warning)]
        public void TransactionAnalyticsRecordAlreadyExists(int customerId, string id)
        {
            this.WriteEvent(44, customerId, id);
        }

        /// <summary>
        /// Item status analytics record for ID already exists, processing skipped.
        /// </summary>
        /// <param name="customerId">Customer identification.</param>
        /// <param name="id">Duplicate analytics record ID.</param>
        [Event(45, Message = "Item status analytics record of id '{1}' already exists for customer '{0}'.", Level = EventLevel.Warning)]
        public void ItemStatusAnalyticsRecordAlreadyExists(int customerId, string id)
        {
            this.WriteEvent(45, customerId, id);
        }

        /// <summary>
        /// Log of the warning.
        /// </summary>
        /// <param name="warning">Warning text.</param>
        [Event(46, Message = "{0}", Level = EventLevel.Warning)]
        public void LogWarning(string warning)
        {
            // Written verbatim at Warning level through "{0}". This is the generic counterpart to
            // LogInfo, event 139.
            this.WriteEvent(46, warning);
        }

        /// <summary>
        /// Item below critical level quantity (the item as critical quantity reached) was detected.
        /// </summary>
        [Event(47, Message = "{0}: Item '{1}' detected as below critical level quantity.", Level = EventLevel.Verbose)]
        public void ItemBelowCriticalQuantityDetected(int customerId, string itemId)
        {
            // The Verbose "detected" event pairs with the Informational "already reported" event
            // 48, so at Informational level only repeats are visible.
            this.WriteEvent(47, customerId, itemId);
        }

        /// <summary>
        /// Item below critical level quantity was found but it was already reported (earlier).
        /// </summary>
        [Event(48, Message = "{0}: Item '{1}' below critical level quantity was already reported ({2}).", Level = EventLevel.Informational)]
        public void ItemBelowCriticalLevelAlreadyReported(int customerId, string itemId, string dateTime)
        {
            this.WriteEvent(48, customerId, itemId, dateTime);
        }

        /// <summary>
        /// Item with loan time exceeded was detected.
        /// </summary>
        [Event(49, Message = "{0}: Item '{1}' detected with loan time exceeded.", Level = EventLevel.Verbose)]
        public void ItemLoanTimeExceededDetected(int customerId, string itemId)
        {
            this.WriteEvent(49, customerId, itemId);
        }

        /// <summary>
        /// Item with loan time exceeded was found but it was already reported (earlier).
        /// </summary>
        [Event(50, Message = "{0}: Item '{1}' with loan time exceeded but was already reported ({2}).", Level = EventLevel.Verbose)]
        public void ItemLoanTimeExceededAlreadyReported(int customerId, string itemId, string dateTime)
        {
            // Unlike its critical-level counterpart, event 48, this one is Verbose, so repeats are
            // hidden at Informational.
            this.WriteEvent(50, customerId, itemId, dateTime);
        }

        /// <summary>
        /// Processing of the critical level notification failed.
        /// </summary>
        [Event(51, Message = "{0}: Item critical level '{1}' notification failed ({2}).", Level = EventLevel.Warning)]
        public void ProcessingOfTheCriticalLevelNotificationFailed(int customerId, string criticalLevelId, string exception)
        {
            this.WriteEvent(51, customerId, criticalLevelId, exception);
        }

        /// <summary>
        /// Processing of the loan time exceeded notification failed.
        /// </summary>
        [Event(52, Message = "{0}: Item loan time exceeded '{1}/{2}' notification failed ({3}).", Level = EventLevel.Warning)]
        public void ProcessingOfTheLoanTimeExceededNotificationFailed(int customerId, string itemId, string serialNumber, string exception)
        {
            // Four values, int first, go through the object[] overload. The item and serial number
            // print as '{1}/{2}'.
            this.WriteEvent(52, customerId, itemId, serialNumber, exception);
        }

        /// <summary>
        /// Report with the given name already exists.
        /// </summary>
        [Event(53, Message = "{0}: Report with name '{1}' already exists.", Level = EventLevel.Informational)]
        public void ReportAlreadyExists(string taskName, string reportName)
        {
            this.WriteEvent(53, taskName, reportName);
        }

        /// <summary>
        /// Analytics data for customers are collected but error happened while writing data.
        /// </summary>
        /// <param name="exception">Problem that happened.</param>
        [Event(54, Message = "Collection of customers analytics data failed with: {0}", Level = EventLevel.Error)]
        public void CollectionOfAnalyticsCustomersDataFailed(string exception)
        {
            this.WriteEvent(54, exception);
        }

        /// <summary>
        /// Analytics data are collected and completed for all customers.
        /// </summary>
        /// <param name="time">Elapsed time.</param>
        [Event(55, Message = "Collection of customers analytics data completed in '{0}'", Level = EventLevel.Informational)]
        public void CollectionOfAnalyticsCustomersDataCompleted(string time)
        {
            this.WriteEvent(55, time);
        }

        /// <summary>
        /// Web request ended with a non-critical failure.
        /// </summary>
        /// <param name="customerId">Customer id in which event happened.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="address">Address or route to the web request.</param>
        /// <param name="message">Failure message.</param>
        [Event(56, Message = "{0}/{1}: Web request '{2}' non-critical: {3}", Level = EventLevel.Verbose)]
        public void WebRequestFailure(int customerId, string userName, string address, string message)
        {
            // customerId and userName form the "{0}/{1}" prefix. Verbose, so these non-critical
            // failures are recorded only when Verbose is enabled.
            this.WriteEvent(56, customerId, userName, address, message);
        }

        /// <summary>
        /// Storing of calculated matching matching items failed.
        /// </summary>
        /// <param name="itemId">Id of the item.</param>
        /// <param name="exception">Exception.</param>
        [Event(57, Message = "Storing of calculated matching items for item: '{0}' failed: {1}", Level = EventLevel.Warning)]
        public void StoringOfMatchingItemsFailed(string itemId, string exception)
        {
            this.WriteEvent(57, itemId, exception);
        }

        /// <summary>
        /// Vendor does not exist and cannot be created.
        /// </summary>
        /// <param name="vendor">Name of the vendor.</param>
        [Event(58, Message = "Vendor '{0}' does not exist and cannot be created.", Level = EventLevel.Warning)]
        public void CannotFindOrCreateVendor(string vendor)
        {
            this.WriteEvent(58, vendor);
        }

        /// <summary>
        /// Was not able to find catalog metadata vendor for Tools United component.
        /// </summary>
        /// <param name="componentId">Component id for external system Tools United.</param>
        /// <param name="exception">Exception.</param>
        [Event(59, Message = "Obtaining the vendor for Tools United component '{0}' failed with exception: {1}", Level = EventLevel.Warning)]
        public void UnableToFindToolsUnitedVendorForComponent(string componentId, string exception)
        {
            this.WriteEvent(59, componentId, exception);
        }

        /// <summary>
        /// Item does not have manufacturer specied in the global line.
        /// </summary>
        /// <param name="item">Item number.</param>
        [Event(60, Message = "Item '{0}' does not have a manufacturer in the Global Line.", Level = EventLevel.Informational)]
        public void ItemDoesNotHaveManufacturerInGlobalLine(string item)
        {
            this.WriteEvent(60, item);
        }

        /// <summary>
        /// Changes analytics record for ID already exists, processing skipped.
        /// </summary>
        /// <param name="customerId">Customer identification.</param>
        /// <param name="id">Duplicate analytics record ID.</param>
        [Event(61, Message = "Changes analytics record of id '{1}' already exists for customer '{0}'.", Level = EventLevel.Warning)]
        public void ChangesAnalyticsRecordAlreadyExists(int customerId, string id)
        {
            this.WriteEvent(61, customerId, id);
        }

        /// <summary>
        /// Additional task worker was added because of too many tasks in the queue.
        /// </summary>
        /// <param name="taskWorker">Name of the task worker.</param>
        /// <param name="count">Number of active workers of this type.</param>
        /// <param name="totalCount">Total number of active workers.</param>
        /// <param name="lowPriorityCustomers">List of customers that have switched to low priority queue.</param>
        [Event(62, Message = "Additional task worker for '{0}' added (currently '{1}' of type and '{2}' of all types) with low priority to customers {3}.", Level = EventLevel.Informational)]
        public void AdditionalTaskWorkerAdded(string taskWorker, int count, int totalCount, string lowPriorityCustomers)
        {
            // count is workers of this type and totalCount is workers of all types, both ints. The
            // customer list arrives as one preformatted string.
            this.WriteEvent(62, taskWorker, count, totalCount, lowPriorityCustomers);
        }

        /// <summary>
        /// Additional task worker was stopped because there are too little tasks in the queue.
        /// </summary>
        /// <param name="taskWorker">Name of the task worker.</param>
        /// <param name="count">Number of active workers of this type.</param>
        /// <param name="totalCount">Total number of active workers.</param>
        [Event(63, Message = "Additional task worker for '{0}' stopped (remains '{1}' of type and '{2}' of all types).", Level = EventLevel.Informational)]
        public void AdditionalTaskWorkerStopped(string taskWorker, int count, int totalCount)
        {
            // Same count meanings as event 62, taken after the worker has stopped.
            this.WriteEvent(63, taskWorker, count, totalCount);
        }

        /// <summary>
        /// Too many tasks in the queue for the task worker.
        /// </summary>
        /// <param name="taskWorker">Name of the task worker.</param>
        [Event(64, Message = "Too many tasks queued, adding additional worker for '{0}'", Level = EventLevel.Verbose)]
        public void TooManyTasksInQueueAddingAdditionalWorker(string taskWorker)
        {
            this.WriteEvent(64, taskWorker);
        }

        /// <summary>
        /// Task worker has been working for longer than specified limit.
        /// </summary>
        /// <param name="taskWorker">Name of the task worker.</param>
        [Event(65, Message = "Too long to process tasks, adding additional worker for '{0}'", Level = EventLevel.Verbose)]
        public void ProcessingOfTasksTakingTooLongAddingAdditionalWorker(string taskWorker)
        {
            this.WriteEvent(65, taskWorker);
        }

        /// <summary>
        /// Maximum number of additional workers for given type has been reached.
        /// </summary>
        /// <param name="taskWorker">Name of the task worker.</param>
        [Event(66, Message = "Maximum number of workers for '{0}' reached, cannot add new one.", Level = EventLevel.Verbose)]
        public void MaximumNumberOfWorkersReachedCannotAddNewOne(string taskWorker)
        {
            this.WriteEvent(66, taskWorker);
        }

        /// <summary>
        /// Optimistic concurrency update resolved.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="entity">Entity name.</param>
        /// <param name="delayInMs">Delay in milliseconds.</param>
        [Event(67, Message = "{0}:Entity '{1}' cannot be updated in the database, resolving concurrency by forcing update after {2}ms.", Level = EventLevel.Warning)]
        public void OptimisticConcurrencyResolvedByUpdate(int customerId, string entity, int delayInMs)
        {
            // The delay is in milliseconds and the message appends "ms". Passing seconds would
            // print a value a thousand times too small.
            this.WriteEvent(67, customerId, entity, delayInMs);
        }

        /// <summary>
        /// Optimistic concurrency save by detaching resolved.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="entity">Entity name.</param>
        /// <param name="delayInMs">Delay in milliseconds.</param>
        [Event(68, Message = "{0}:Entity '{1}' cannot be added to database, resolving concurrency by detaching and update after {2}ms.", Level = EventLevel.Warning)]
        public void OptimisticConcurrencyResolvedByDetaching(int customerId, string entity, int delayInMs)
        {
            // Same millisecond unit as event 67. The message says "added" instead of "updated" to
            // tell the two strategies apart.
            this.WriteEvent(68, customerId, entity, delayInMs);
        }

        /// <summary>
        /// Stock history cannot be computed for serialized instance.
        /// </summary>
        /// <param name="customerId">Customr id.</param>
        /// <param name="serializedInstance">Id of the instance.</param>
        /// <param name="locationId">Location in which instance cannot be compute.</param>
        [Event(69, Message = "{0}:Cannot process serialized instance {1} in stock history calculation (excpected location id={2} is not available anymore).", Level = EventLevel.Warning)]
        public void CannotProcessStockHistorySerializedInstance(int customerId, string serializedInstance, string locationId)
        {
            this.WriteEvent(69, customerId, serializedInstance, locationId);
        }

        /// <summary>
        /// Stock history cannot be computed for serialized instance in the express location.
        /// </summary>
        /// <param name="customerId">Customr id.</param>
        /// <param name="serializedInstance">Id of the instance.</param>
        /// <param name="locationName">Location in which instance cannot be allocated.</param>
        [Event(70, Message = "{0}:Cannot process serialized instance {1} in stock history calculation (excpected location = {2} is without assignment).", Level = EventLevel.Warning)]
        public void SerializedInstanceExpectedOnLocationWithoutAssignment(int customerId, string serializedInstance, string locationName)
        {
            this.WriteEvent(70, customerId, serializedInstance, locationName);
        }

        /// <summary>
        /// Task cleaning is finished.
        /// </summary>
        /// <param name="tasks">Deleted tasks representation.</param>
        /// <param name="time">Time it took.</param>
        [Event(71, Message = "Task cleaning is finished - {0} in {1}.", Level = EventLevel.Verbose)]
        public void TaskCleanerFinished(string tasks, string time)
        {
            this.WriteEvent(71, tasks, time);
        }

        /// <summary>
        /// Task reset is finished.
        /// </summary>
        /// <param name="tasks">Resetted tasks representation.</param>
        /// <param name="time">Time it took.</param>
        [Event(72, Message = "Task reset is finished - {0} in {1}.", Level = EventLevel.Verbose)]
        public void TaskResetFinished(string tasks, string time)
        {
            this.WriteEvent(72, tasks, time);
        }

        /// <summary>
        /// Non-customer request has been started, ussualy it is start or cancel of the task scheduler.
        /// </summary>
        /// <param name="taskName">Name of the task.</param>
        /// <param name="parameter">Parameter of the task.</param>
        [Event(73, Message = "Non-customer request '{0}' started with parameter {1}", Level = EventLevel.Informational)]
        public void NonCustomerRequestStarted(string taskName, string parameter)
        {
            this.WriteEvent(73, taskName, parameter);
        }

        /// <summary>
        /// Document cannot be uploaded, concurrency is resolved by retrying.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="entity">Entity name.</param>
        /// <param name="delayInMs">Delay in milliseconds.</param>
        [Event(74, Message = "{0}:Document '{1}' cannot be uploaded, resolving concurrency by retrying after {2}ms.", Level = EventLevel.Warning)]
        public void FileConcurrencyResolvedByRetrying(int customerId, string entity, int delayInMs)
        {
            // Same millisecond unit as events 67 and 68. The entity argument is printed as the
            // document name.
            this.WriteEvent(74, customerId, entity, delayInMs);
        }

        /// <summary>
        /// Log about conversion demo customer. Not a failure.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="stage">Message to log.</param>
        [Event(75, Message = "{0}: Demo customer conversion flow - {1}.", Level = EventLevel.Informational)]
        public void DemoConversionFlow(int customerId, string stage)
        {
            this.WriteEvent(75, customerId, stage);
        }

        /// <summary>
        /// Some changes to the entity has been stored after forcing update to overwrite conflicting changes.
        /// </summary>
        /// <param name="customerId">Customer identification.</param>
        /// <param name="context">Context (i.e. ItemsAccessRightsCalculationTask).</param>
        /// <param name="count">Number of conflicts resolved.</param>
        [Event(76, Message = "{0}:ACL recalculation stored changes to the '{1}' resolving '{2}' concurrency issues by forcing update.", Level = EventLevel.Warning)]
        public void ACLRecalculationResolvedConcurrencyIssuesByForcingUpdate(int customerId, string context, int count)
        {
            // count is the number of conflicts resolved and prints inside quotes as '{2}'.
            this.WriteEvent(76, customerId, context, count);
        }

        /// <summary>
        /// Some changes to the entity has been stored by detaching instances to resolve conflicting changes.
        /// </summary>
        /// <param name="customerId">Customer identification.</param>
        /// <param name="context">Context (i.e. ItemsAccessRightsCalculationTask).</param>
        /// <param name="count">Number of conflicts resolved.</param>
        [Event(77, Message = "{0}:ACL recalculation stored changes to the '{1}' resolving '{2}' concurrency issues by detaching.", Level = EventLevel.Warning)]
        public void ACLRecalculationResolvedConcurrencyIssuesByDetaching(int customerId, string context, int count)
        {
            this.WriteEvent(77, customerId, context, count);
        }

        /// <summary>
        /// Task scheduler ignored scheduling for customer because it is in transitions state.
        /// </summary>
        /// <param name="name">Name of the worker.</param>
        /// <param name="customer">Name of the customer.s</param>
        [Event(78, Message = "Task scheduler worker ({0}) ignored scheduling for customer {1} because it is in transitions state.", Level = EventLevel.Warning)]
        public void TaskSchedulerWorkerIgnoredSchedulingForCustomer(string name, string customer)
        {
            this.WriteEvent(78, name, customer);
        }

        /// <summary>
        /// No item is set with the critical level notification.
        /// </summary>
        /// <param name="customerId">Customer identification.</param>
        [Event(79, Message = "{0}: No item has item notification for critical quantity set, skipping processing.", Level = EventLevel.Informational)]
        public void NoItemSetWithCriticalLevelNotificationSkipping(int customerId)
        {
            this.WriteEvent(79, customerId);
        }

        /// <summary>
        /// No item is set with the loan time exceeded notification.
        /// </summary>
        /// <param name="customerId">Customer identification.</param>
        [Event(80, Message = "{0}: No item has item notification for loan time exceeded set, skipping processing.", Level = EventLevel.Informational)]
        public void NoItemSetWithLoanTimeExceededlNotificationSkipping(int customerId)
        {
            this.WriteEvent(80, customerId);
        }

        /// <summary>
        /// Reporting script scheduled for execution
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="reportId">Report Id.</param>
        /// <param name="schedule">Schedule.</param>
        /// <param name="scheduledTime">Next scheduled time.</param>
        /// <param name="scheduledTimeUtc">Next scheduled time in UTC.</param>
        /// <param name="lastRun">Date and time of previous scheduled run.</param>
        /// <param name="timeZone">Time zone.</param>
        /// <param name="daylightAdjust">Daylight saving adjustment.</param>
        [Event(81, Message = "{0}: Report Id='{1}' scheduled for execution. [Schedule=({2}), NextScheduledTime='{3}', NextScheduledTimeAdjUtc='{4}', LastRunUtc='{5}', TimeZone='{6}', DaylightAdjust='{7}']", Level = EventLevel.Verbose)]
        public void ReportScheduledForExecution(int customerId, string reportId, string schedule, string scheduledTime, string scheduledTimeUtc, string lastRun, string timeZone, bool daylightAdjust)
        {
            // Eight payload values exceed every typed WriteEvent overload, so this call goes
            // through the params object[] overload. Each call allocates an array and boxes
            // customerId and daylightAdjust. The order must stay as declared, because placeholders
            // {0} to {7} map to parameters by position.
            this.WriteEvent(81, customerId, reportId, schedule, scheduledTime, scheduledTimeUtc, lastRun, timeZone, daylightAdjust);
        }

        /// <summary>
        /// Scheduled reporting script generated
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="reportId">Report Id.</param>
        /// <param name="format">Format.</param>
        /// <param name="length">Document length.</param>
        [Event(82, Message = "{0}: Report Id='{1}' generated. [Format='{2}', DocumentLength='{3}']", Level = EventLevel.Verbose)]
        public void ScheduledReportGenerated(int customerId, string reportId, string format, string length)
        {
            this.WriteEvent(82, customerId, reportId, format, length);
        }

        /// <summary>
        /// Scheduled reporting script lastRun property updated to current time
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="reportId">Report Id.</param>
        /// <param name="lastRun">Date and time of actully scheduled run.</param>
        [Event(83, Message = "{0}: Report Id='{1}' LastRun property value updated to new value: '{2}'.", Level = EventLevel.Verbose)]
        public void ScheduledReportLastRunUpdated(int customerId, string reportId, string lastRun)
        {
            this.WriteEvent(83, customerId, reportId, lastRun);
        }

        /// <summary>
        /// Order scheduling script scheduled for execution
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="reportId">Report Id.</param>
        /// <param name="schedule">Schedule.</param>
        /// <param name="scheduledTime">Next scheduled time.</param>
        /// <param name="scheduledTimeUtc">Next scheduled time in UTC.</param>
        /// <param name="lastRun">Date and time of previous scheduled run.</param>
        /// <param name="timeZone">Time zone.</param>
        /// <param name="daylightAdjust">Daylight saving adjustment.</param>
        [Event(84, Message = "{0}: Script Id='{1}' scheduled for execution. [Schedule=({2}), NextScheduledTime='{3}', NextScheduledTimeAdjUtc='{4}', LastRunUtc='{5}', TimeZone='{6}', DaylightAdjust='{7}']", Level = EventLevel.Verbose)]
        public void ScriptScheduledForExecution(int customerId, string reportId, string schedule, string scheduledTime, string scheduledTimeUtc, string lastRun, string timeZone, bool daylightAdjust)
        {
            // Same payload layout and object[] path as event 81. Here reportId carries the value
            // the message prints as "Script Id".
            this.WriteEvent(84, customerId, reportId, schedule, scheduledTime, scheduledTimeUtc, lastRun, timeZone, daylightAdjust);
        }

        /// <summary>
        /// Interval order scheduling script scheduled for execution (no difference between runs)
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="reportId">Report Id.</param>
        /// <param name="schedule">Schedule.</param>
        /// <param name="lastRun">Date and time of previous scheduled run.</param>
        [Event(85, Message = "{0}: Interval run type script Id='{1}' scheduled for execution. [Schedule=({2}), LastRun='{3}']", Level = EventLevel.Verbose)]
        public void IntervalScriptScheduledForExecution(int customerId, string reportId, string schedule, string lastRun)
        {
            this.WriteEvent(85, customerId, reportId, schedule, lastRun);
        }

        /// <summary>
        /// Scheduled order scheduling script executed
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="reportId">Report Id.</param>
        /// <param name="transferLists">Transfer lists.</param>
        /// <param name="purchaseOrders">Purchase orders.</param>
        /// <param name="taskId">Task id.</param>
        [Event(86, Message = "{0}: Task '{4}': Order script Id='{1}' executed. [transferLists='{2}', purchaseOrders='{3}']", Level = EventLevel.Verbose)]
        public void ScheduledOrderScriptExecuted(int customerId, string reportId, string transferLists, string purchaseOrders, string taskId)
        {
            // taskId is the last parameter but appears first in the text through placeholder {4}.
            this.WriteEvent(86, customerId, reportId, transferLists, purchaseOrders, taskId);
        }

        /// <summary>
        /// Scheduled order scheduling script lastRun property updated to current time
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="reportId">Report Id.</param>
        /// <param name="lastRun">Date and time of actully scheduled run.</param>
        [Event(87, Message = "{0}: Order script Id='{1}' LastRun property value updated to new value: '{2}'.", Level = EventLevel.Verbose)]
        public void ScheduledOrderScriptLastRunUpdated(int customerId, string reportId, string lastRun)
        {
            this.WriteEvent(87, customerId, reportId, lastRun);
        }

        /// <summary>
        /// Scheduled service order scheduling script executed
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="reportId">Report Id.</param>
        /// <param name="ordersCount">Orders count.</param>
        /// <param name="taskId">Task id.</param>
        [Event(88, Message = "{0}: Task '{3}': Service Order script Id='{1}' executed. [ordersCount='{2}']", Level = EventLevel.Verbose)]
        public void ScheduledServiceOrderScriptExecuted(int customerId, string reportId, int ordersCount, string taskId)
        {
            // ordersCount is an int, and taskId is printed first through {3}.
            this.WriteEvent(88, customerId, reportId, ordersCount, taskId);
        }

        /// <summary>
        /// Schedulded service order scheduling script lastRun property updated to current time
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="reportId">Report Id.</param>
        /// <param name="lastRun">Date and time of actully scheduled run.</param>
        [Event(89, Message = "{0}: Service Order script Id='{1}' LastRun property value updated to new value: '{2}'.", Level = EventLevel.Verbose)]
        public void ScheduledServiceOrderScriptLastRunUpdated(int customerId, string reportId, string lastRun)
        {
            this.WriteEvent(89, customerId, reportId, lastRun);
        }

        /// <summary>
        /// Wating times out when waiting for active purchase order to be sent.
        /// </summary>
        /// <param name="orderId">Order id.</param>
        [Event(90, Message = "Timeout when waiting for active purchase order '{0}' is sent.", Level = EventLevel.Warning)]
        public void WaitForOrderSentTimeout(string orderId)
        {
            this.WriteEvent(90, orderId);
        }

        /// <summary>
        /// Scheduled script skipped because is not in valid time interval.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="scriptId">Script Id.</param>
        /// <param name="startDate">Script start date.</param>
        /// <param name="endDate">Script end date.</param>
        /// <param name="timeZone">Time zone.</param>
        /// <param name="daylightAdjust">DST adjurts.</param>
        [Event(91, Message = "{0}: Scheduled script Id='{1}' skipped. [StartDate='{2}', EndDate='{3}', TimeZone='{4}', DaylightAdjust='{5}']", Level = EventLevel.Verbose)]
        public void ScheduledScriptSkipped(int customerId, string scriptId, string startDate, string endDate, string timeZone, bool daylightAdjust)
        {
            // Six values, including a bool, use the object[] overload, which boxes customerId and
            // daylightAdjust.
            this.WriteEvent(91, customerId, scriptId, startDate, endDate, timeZone, daylightAdjust);
        }

        /// <summary>
        /// Task has been postponed for execution in the future because there is same task currently running.
        /// </summary>
        /// <param name="customerId">Customer id in the context of which the even happened.</param>
        /// <param name="taskName">Task name.</param>
        /// <param name="parameter">Task parameter.</param>
        /// <param name="time">Date and time for when task was postponed to.</param>
        [Event(92, Message = "Task '{0}:{1}' with parameter '{2}' postponed execution to '{3}' because there is same task currently running.", Level = EventLevel.Informational)]
        public void TaskPostponed(int customerId, string taskName, string parameter, string time)
        {
            // The TaskEntry overload above fills time with culture-dependent text. Direct callers
            // pass whatever string they format.
            this.WriteEvent(92, customerId, taskName, parameter, time);
        }

        /// <summary>
        /// Task has been postponed for execution in the future because there is same task currently running.
        /// </summary>
        /// <param name="taskEntry">Whole task entry.</param>
        /// <param name="scheduledTime">Date and time for when task was postponed to.</param>
        [System.Diagnostics.Tracing.NonEvent]
        public void TaskPostponed(TaskEntry taskEntry, DateTimeOffset scheduledTime)
        {
            // DateTimeOffset.ToString() follows the current thread culture, so the same instant
            // can print differently between machines and the text does not sort.
            // DateTimeOffsetToString is the invariant form. Reading the TaskEntry members throws
            // NullReferenceException for a null entry.
            this.TaskPostponed(taskEntry.CustomerId, taskEntry.Name, taskEntry.Parameter, scheduledTime.ToString());
        }

        /// <summary>
        /// Since last recalculation there is no change in customers catalog and recalculation can be skipped.
        /// </summary>
        /// <param name="lastRecalculation">Last recalculation.</param>
        [Event(93, Message = "Since last recalculation of the matching itmes ({0}) there is no new / updated item in the catalog. Recalculation is not needed.", Level = EventLevel.Informational)]
        public void MatchingItemsRecalculationNotNeeded(string lastRecalculation)
        {
            this.WriteEvent(93, lastRecalculation);
        }

        /// <summary>
        /// Loading of reported itmes has failed.
        /// </summary>
        /// <param name="customerId">Id of the customer in which context the event happened.</param>
        /// <param name="exception">Description of the problem.</param>
        [Event(94, Message = "{0}: Loading of reported items has failed with error: {1}.", Level = EventLevel.Warning)]
        public void LoadingOfReportedItemsFailed(int customerId, string exception)
        {
            this.WriteEvent(94, customerId, exception);
        }

        /// <summary>
        /// Invalid parameter when items are added to transfer list.
        /// </summary>
        /// <param name="customerId">Customer id in the context of which the even happened.</param>
        /// <param name="taskParameter">Task parameter that cannot be converted.</param>
        [Event(95, Message = "{0}: Invalid parameter in transfer list items added task: '{1}'.", Level = EventLevel.Error)]
        public void InvalidParameterWhenAddItemsToTransferList(int customerId, string taskParameter)
        {
            this.WriteEvent(95, customerId, taskParameter);
        }

        /// <summary>
        /// Transfer list with the given id cannot be found.
        /// </summary>
        /// <param name="customerId">Customer id in the context of which the even happened.</param>
        /// <param name="transferListId">Transfer list that cannot be found.</param>
        [Event(96, Message = "{0}: Transfer list with ID '{1}' does not exist.", Level = EventLevel.Error)]
        public void CannotFindTransferListWithId(int customerId, string transferListId)
        {
            this.WriteEvent(96, customerId, transferListId);
        }

        /// <summary>
        /// Matching items calculate part of the calculation is done.
        /// </summary>
        /// <param name="part">Part of the calculation.</param>
        /// <param name="elapsed">Elapsed time (with ms).</param>
        [Event(97, Message = "Matching items part '{0}' completed in '{1}'.")]
        public void MatchingItemsPartCompletedIn(string part, string elapsed)
        {
            this.WriteEvent(97, part, elapsed);
        }

        /// <summary>
        /// Report scheduler id cannot be found.
        /// </summary>
        /// <param name="customerId">Customer id in the context of which the even happened.</param>
        /// <param name="id">Id of the scheduler.</param>
        [Event(98, Message = "{0}: Report scheduler id '{1}' cannot be found.", Level = EventLevel.Warning)]
        public void ReportSchedulerCannotBeFound(int customerId, string id)
        {
            this.WriteEvent(98, customerId, id);
        }

        /// <summary>
        /// Exporting to excel failed with exception.
        /// </summary>
        /// <param name="customerId">Customer id in the context of which the even happened.</param>
        /// <param name="exception">Exception.</param>
        [Event(99, Message = "{0}: Excel export failed with exception: {1}.", Level = EventLevel.Warning)]
        public void ExcelExportFailed(int customerId, string exception)
        {
            this.WriteEvent(99, customerId, exception);
        }

        /// <summary>
        /// Import from excel failed with exception.
        /// </summary>
        /// <param name="customerId">Customer id in the context of which the even happened.</param>
        /// <param name="exception">Exception.</param>
        [Event(100, Message = "{0}: Excel import failed with exception: {1}.", Level = EventLevel.Warning)]
        public void ExcelImportFailed(int customerId, string exception)
        {
            this.WriteEvent(100, customerId, exception);
        }

        /// <summary>
        /// Cron task scheduler started scheduling.
        /// </summary>
        /// <param name="intervalInSeconds">Task worker interval.</param>
        [Event(101, Message = "Cron task scheduler started and scheduling tasks every {0} seconds.", Level = EventLevel.Verbose)]
        public void CronTaskSchedulerReady(int intervalInSeconds)
        {
            // A single int uses the typed (int, int) overload without boxing. The unit is seconds.
            this.WriteEvent(101, intervalInSeconds);
        }

        /// <summary>
        /// Cron task scheduler finished scheduling cnustomer.
        /// </summary>
        /// <param name="name">Name of the worker.</param>
        /// <param name="customer">Name of the customer.s</param>
        /// <param name="time">Time taken.</param>
        [Event(102, Message = "Cron task scheduler worker ({0}) finished scheduling for customer {1} in {2}.", Level = EventLevel.Informational)]
        public void CronTaskSchedulerWorkerFinishedSchedulingForCustomer(string name, string customer, string time)
        {
            this.WriteEvent(102, name, customer, time);
        }

        /// <summary>
        /// Scheduled script executed after migration.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="reports">Rescheduled scripts.</param>
        [Event(103, Message = "{0}:Rescheduled scripts: '{1}'", Level = EventLevel.Informational)]
        public void ScriptsRescheduled(int customerId, string reports)
        {
            // Calls WriteEvent on the same instance; omitting "this" changes nothing.
            WriteEvent(103, customerId, reports);
        }

        /// <summary>
        /// There was nothing to reschedule after migration.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        [Event(104, Message = "{0}:Nothing rescheduled - no active scripts found.", Level = EventLevel.Informational)]
        public void NoActiveScriptFound(int customerId)
        {
            WriteEvent(104, customerId);
        }

        /// <summary>
        /// Standard cost recalculation was rescheduled after migration.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        [Event(105, Message = "{0}:Standard cost recalculation rescheduled.", Level = EventLevel.Informational)]
        public void StandardCostRecalculationRescheduled(int customerId)
        {
            WriteEvent(105, customerId);
        }

        /// <summary>
        /// Task processing postponed.
        /// </summary>
        /// <param name="name">Tasks.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="customerId">Target customer id.</param>
        [Event(106, Message = "Processing of the tasks '{0}' with parameter '{1}' postponed because target customer id = {2} does not exist yet.", Level = EventLevel.Warning)]
        public void TaskProcessingPosponed(string name, string parameter, int customerId)
        {
            // Unlike most events, customerId comes last and is printed through {2}.
            this.WriteEvent(106, name, parameter, customerId);
        }

        /// <summary>
        /// Scheduler is not scheduling tasks for customer because customer is not active.
        /// </summary>
        /// <param name="name">Name of the worker.</param>
        /// <param name="customerId">Id of the customer for which scheduling is skipped.</param>
        /// <param name="elapsed">How much time can be saved.</param>
        [Event(107, Message = "Cron task scheduler worker ({0}) skipped scheduling for customer '{1}' because customer is not active (in {2}).", Level = EventLevel.Informational)]
        public void CronTaskSchedulerSkippedSchedulingForNonActiveCustomer(string name, int customerId, string elapsed)
        {
            // The customer id is an int in the middle position, printed through {1}. elapsed is
            // preformatted text.
            this.WriteEvent(107, name, customerId, elapsed);
        }

        /// <summary>
        /// Sending ERP to FTP skipped because server cannot be reached and do not send even to queue.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="ftp">FTP</param>
        [Event(108, Message = "{0}:Sending ERP to ftp '{1}' skipped because server cannot be reached.", Level = EventLevel.Warning)]
        public void ERPSendingSkippedFtpCannotBeReached(int customerId, string ftp)
        {
            this.WriteEvent(108, customerId, ftp);
        }

        /// <summary>
        /// Updating order after send.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="order">Order.</param>
        /// <param name="waitTime">Wait time.</param>
        [Event(109, Message = "{0}:Updating order '{1}' after send to B2B failed, retrying in {2}ms", Level = EventLevel.Warning)]
        public void UpdatingOrderAfterSendToB2BFailed(int customerId, string order, int waitTime)
        {
            // waitTime is in milliseconds, as the "ms" suffix in the message shows.
            this.WriteEvent(109, customerId, order, waitTime);
        }

        /// <summary>
        /// Report cannot be sent because report server cannot be reached.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="ftp">FTP.</param>
        /// <param name="reason">Reason.</param>
        [Event(110, Message = "{0}:Sending report to ftp '{1}' skipped because server cannot be reached (reason: {2}).", Level = EventLevel.Warning)]
        public void ReportSendingSkippedFtpCannotBeReached(int customerId, string ftp, string reason)
        {
            this.WriteEvent(110, customerId, ftp, reason);
        }

        /// <summary>
        /// Analytics record cannot be stored for cusomter because of inconsistencies in da.
        /// </summary>
        /// <param name="type">Type.</param>
        /// <param name="customerId">Customer id.</param>
        /// <param name="id">Id.</param>
        /// <param name="exception">Exception.</param>
        [Event(111, Message = "{1}/{0} analytics record of id '{2}' cannot be written for customer '{1}' because of '{3}'.", Level = EventLevel.Warning)]
        public void AnalyticsRecordCannotBeStored(string type, int customerId, string id, string exception)
        {
            // Placeholders {1}/{0} print customerId before type, and customerId appears a second
            // time through {1} later in the text.
            this.WriteEvent(111, type, customerId, id, exception);
        }

        /// <summary>
        /// Collection of analytics data failed for a part.
        /// </summary>
        /// <param name="customerId">Customer id for which analytics has been collected.</param>
        /// <param name="part">Part of the analytics.</param>
        /// <param name="exception">Problem that happened.</param>
        [Event(112, Message = "{0}:Collection of analytics data part '{1}' for customer '{0}' failed with: {2}", Level = EventLevel.Error)]
        public void CollectionOfAnalyticsDataPartFailedForCustomer(int customerId, string part, string exception)
        {
            // Placeholder {0} is used twice, so the customer id appears both as the prefix and
            // inside the sentence.
            this.WriteEvent(112, customerId, part, exception);
        }

        /// <summary>
        /// Waiting for device sync completion.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="deviceId">Id of the device.</param>
        [Event(113, Message = "{0}:Waiting for device '{1}' sync completion (DeviceForceDeleteTask).", Level = EventLevel.Informational)]
        public void WaitingForDeviceSyncCompletion(int customerId, string deviceId)
        {
            this.WriteEvent(113, customerId, deviceId);
        }

        /// <summary>
        /// Timeout when checking device device sync state in DeviceForceDeleteTask.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="deviceId">Id of the device.</param>
        [Event(114, Message = "{0}:Timeout when checking sync state for device '{1}' (DeviceForceDeleteTask).", Level = EventLevel.Informational)]
        public void TimeoutWaitingForDeviceSyncCompletion(int customerId, string deviceId)
        {
            this.WriteEvent(114, customerId, deviceId);
        }

        /// <summary>
        /// Some analytics record cannot be stored for cusomter because of inconsistencies in da.
        /// </summary>
        /// <param name="type">Type.</param>
        /// <param name="customerId">Customer id.</param>
        /// <param name="id">Id.</param>
        /// <param name="exception">Exception.</param>
        [Event(115, Message = "{1}/{0} some analytics record of id '{2}' cannot be written for customer '{1}' because of '{3}'.", Level = EventLevel.Warning)]
        public void SomeAnalyticsRecordCannotBeStored(string type, int customerId, string id, string exception)
        {
            // Same placeholder layout as event 111, with customerId printed twice.
            this.WriteEvent(115, type, customerId, id, exception);
        }

        /// <summary>
        /// Task execution failed.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="name">Task name.</param>
        /// <param name="taskId">Task id.</param>
        /// <param name="parameterId">Parameter id.</param>
        /// <param name="error">Error.</param>
        [Event(116, Message = "Task '{0}:{1}' with error, result ID = '{2}', parameter = '{3}': {4}", Level = EventLevel.Warning)]
        public void ErrorInERPTask(int customerId, string name, string taskId, string parameterId, string error)
        {
            // The text labelled "result ID" is the taskId argument, and "parameter" is
            // parameterId. The Warning level keeps it visible in production sessions.
            this.WriteEvent(116, customerId, name, taskId, parameterId, error);
        }

        /// <summary>
        /// Assembly item reference cannot be created.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="assembly">Id of the assembly.</param>
        /// <param name="assemblyItem">Id of the assembly item.</param>
        [Event(117, Message = "{0}:Assembly item relation cannot be created for assembly '{1}': assembly item '{2}' is assembly.", Level = EventLevel.Warning)]
        public void CannotCreateAssemblyItemRelation(int customerId, string assembly, string assemblyItem)
        {
            this.WriteEvent(117, customerId, assembly, assemblyItem);
        }

        /// <summary>
        /// Background task queue health check.
        /// </summary>
        /// <param name="threshold">Current queue limit.</param>
        /// <param name="queued">Number of tasks in the queue.</param>
        [Event(118, Message = "Background task queue health check (threshold = {0}). Number of tasks in the queue: {1}.", Level = EventLevel.Informational)]
        public void BackgroundTaskQueueHealthCheck(int threshold, int queued)
        {
            // Both values are ints and use the typed (int, int, int) overload. Informational, so
            // every health check is recorded in production.
            this.WriteEvent(118, threshold, queued);
        }

        /// <summary>
        /// Background task execution health check.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="tasks">Task formatted to readable representation.</param>
        [Event(119, Message = "Background task execution health check (customer = {0}). Tasks: {1}.", Level = EventLevel.Informational)]
        public void BackgroundTaskExecutionHealthCheck(int customerId, string tasks)
        {
            this.WriteEvent(119, customerId, tasks);
        }

        /// <summary>
        /// Cleaning of the empty cells from the template failed.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="templateId">Template id.</param>
        /// <param name="error">Error.</param>
        [Event(120, Message = "{0}: Cleaning of the empty cells from the template '{1}' failed. Fallbacking to original template. Error: {2}", Level = EventLevel.Warning)]
        public void CleaningOfTheEmptyCellsFromTemplateFailed(int customerId, string templateId, string error)
        {
            this.WriteEvent(120, customerId, templateId, error);
        }

        /// <summary>
        /// Scheduled script cannot be found.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="scriptId">Id of the script.</param>
        [Event(121, Message = "{0}: Scheduled script with ID '{1}' does not exist.", Level = EventLevel.Warning)]
        public void CannotFindScriptWithId(int customerId, string scriptId)
        {
            this.WriteEvent(121, customerId, scriptId);
        }

        /// <summary>
        /// Script summary file cannot be saved.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="scriptId">Id of the script.</param>
        /// <param name="file">File.</param>
        /// <param name="exception">Exception.</param>
        [Event(122, Message = "{0}: Saving of scheduled script '{1}' summary file '{2}' failed with error: {3}", Level = EventLevel.Warning)]
        public void SavingOfScriptSummaryFailed(int customerId, string scriptId, string file, string exception)
        {
            this.WriteEvent(122, customerId, scriptId, file, exception);
        }

        /// <summary>
        /// Device undelete summary file cannot be saved.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="deviceId">Device id.</param>
        /// <param name="file">File.</param>
        /// <param name="exception">Exception.</param>
        [Event(123, Message = "{0}: Saving of device {1} undelete summary file '{2}' failed with error: {3}", Level = EventLevel.Warning)]
        public void SavingOfDeviceUndeleteSummaryFailed(int customerId, string deviceId, string file, string exception)
        {
            this.WriteEvent(123, customerId, deviceId, file, exception);
        }

        /// <summary>
        /// Undelete of entity failed.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="entityType">Entity type.</param>
        /// <param name="entityId">Entity Id.</param>
        /// <param name="deviceId">Device id.</param>
        /// <param name="error">Error.</param>
        [Event(124, Message = "{0}: Undelete of {1}:{2} for device {3} failed with error: {4}", Level = EventLevel.Warning)]
        public void ErrorUndeletingEntity(int customerId, string entityType, string entityId, string deviceId, string error)
        {
            this.WriteEvent(124, customerId, entityType, entityId, deviceId, error);
        }

        /// <summary>
        /// Undelete task cannot be performed.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="deviceId">Device id.</param>
        /// <param name="error">Error.</param>
        [Event(125, Message = "{0}: Device {1} undelete task failed with error: {2}", Level = EventLevel.Warning)]
        public void ErrorInDeviceUndeleteTask(int customerId, string deviceId, string error)
        {
            this.WriteEvent(125, customerId, deviceId, error);
        }

        /// <summary>
        /// Delete customer flow log.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="stage">Message to log.</param>
        [Event(126, Message = "{0}: Delete customer flow - {1}.", Level = EventLevel.Informational)]
        public void DeleteCustomerFlow(int customerId, string stage)
        {
            this.WriteEvent(126, customerId, stage);
        }

        /// <summary>
        /// Load notify synchronization state failed.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="exception">Exception.</param>
        [Event(127, Message = "{0}: Loading of notify synchronization state failed: {1}.", Level = EventLevel.Warning)]
        public void LoadingOfNotifySynchronizationStateFailed(int customerId, string exception)
        {
            this.WriteEvent(127, customerId, exception);
        }

        /// <summary>
        /// Device cannot be found to notify.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="deviceId">Device id</param>
        [Event(128, Message = "{0}: Synchronization changes cannot be notified to device '{1}' because device cannot be found.", Level = EventLevel.Warning)]
        public void UnableToNotifySynchronizationChangesToDevice(int customerId, string deviceId)
        {
            this.WriteEvent(128, customerId, deviceId);
        }

        /// <summary>
        /// Processing synchronization changes failed with exception.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="exception">Exception.</param>
        [Event(129, Message = "{0}: Processing synchronization changes failed with exception: {1}", Level = EventLevel.Warning)]
        public void ProcessingSynchronizationChangesFailed(int customerId, string exception)
        {
            this.WriteEvent(129, customerId, exception);
        }

        /// <summary>
        /// Sending notify synchronization changes notification failed.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="deviceId">Device id to which notification was sent.</param>
        /// <param name="exception">Exception.</param>
        [Event(131, Message = "{0}: Sending notify synchronization changes notification to device ('{1}') failed with exception: {2}", Level = EventLevel.Warning)]
        public void SendingNotifySynchronizationChangesNotificationFailed(int customerId, string deviceId, string exception)
        {
            // Id 131 is declared before 130. Ids need not follow declaration order, but they must
            // be unique within this source. Once published, an id must stay with its event,
            // because consumers filter and decode by id.
            this.WriteEvent(131, customerId, deviceId, exception);
        }

        /// <summary>
        /// Sending notification is skipped because no device has dynamic synchronization set.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        [Event(130, Message = "{0}: Skipping synchronization changes, no device has 'Dynamic' synchronization set.", Level = EventLevel.Verbose)]
        public void SkippingSynchronizationChangesNotificationNoDeviceConfigured(int customerId)
        {
            // Verbose, so this skip is recorded only when a session enables Verbose. The single
            // int payload has no string that could be null.
            this.WriteEvent(130, customerId);
        }

        /// <summary>
        /// Task worker started and ready to work with options.
        /// </summary>
        /// <param name="taskWorker">Name of the task worker.</param>
        /// <param name="intervalInSeconds">Task worker interval.</param>
        /// <param name="options">Json with task worker options.</param>
        [Event(132, Message = "Task worker for '{0}' started and working every {1} seconds with options '{2}'.", Level = EventLevel.Verbose)]
        public void TaskWorkerReadyWithOptions(string taskWorker, int intervalInSeconds, string options)
        {
            this.WriteEvent(132, taskWorker, intervalInSeconds, options);
        }

        /// <summary>
        /// Task progress health check.
        /// </summary>
        /// <param name="threshold">Progress limit.</param>
        /// <param name="limit">Limit in seconds.</param>
        /// <param name="inProgress">Number of tasks in progress.</param>
        [Event(133, Message = "Background task progress health check (threshold = {0}, limit {1}s). Number of tasks in progress: {2}.", Level = EventLevel.Informational)]
        public void BackgroundTaskProgressHealthCheck(int threshold, int limit, int inProgress)
        {
            // Three ints use the typed overload. limit is in seconds, as the "s" suffix in the
            // message shows.
            this.WriteEvent(133, threshold, limit, inProgress);
        }

        /// <summary>
        /// Task scheduler cleaning is finished.
        /// </summary>
        /// <param name="tasksNo">Deleted tasks number.</param>
        /// <param name="time">Time it took.</param>
        [Event(134, Message = "Task scheduler cleaning is finished - number of tasks {0} in {1}.", Level = EventLevel.Verbose)]
        public void TaskSchedulerCleanerFinished(int tasksNo, string time)
        {
            this.WriteEvent(134, tasksNo, time);
        }

        /// <summary>
        /// Background task schedules health check.
        /// </summary>
        /// <param name="threshold">Schedules limit.</param>
        /// <param name="schedules">Number of schedules.</param>
        [Event(135, Message = "Background task schedules health check (threshold = '{0}'). Schedules: {1}.", Level = EventLevel.Informational)]
        public void BackgroundTaskSchedulesHealthCheck(string threshold, string schedules)
        {
            // Both values are strings, so threshold prints as text in quotes rather than as a
            // number.
            WriteEvent(135, threshold, schedules);
        }

        /// <summary>
        /// Updating customer TopDesk properties to keep track of the created incident.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="topDeskNumber">TopDesk incident number.</param>
        [Event(136, Message = "{0}: TopDesk customer is updated (TopDesk incident number '{1}').", Level = EventLevel.Informational)]
        public void TopDeskCustomerUpdated(int customerId, string topDeskNumber)
        {
            this.WriteEvent(136, customerId, topDeskNumber);
        }

        /// <summary>
        /// Collection of the deployment logs.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="topDeskNumber">TopDesk incident number.</param>
        /// <param name="elapsed">Elapsed task execution time.</param>
        [Event(137, Message = "{0}: Application logs downloaded for TopDesk incident number '{1}' (elapsed in {2}).", Level = EventLevel.Informational)]
        public void ApplicationLogsDownloaded(int customerId, string topDeskNumber, string elapsed)
        {
            this.WriteEvent(137, customerId, topDeskNumber, elapsed);
        }

        /// <summary>
        /// TopDesk incident was updated.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="topDeskNumber">TopDesk incident number.</param>
        [Event(138, Message = "{0}: TopDesk incident number '{1}' was updated.", Level = EventLevel.Informational)]
        public void TopDeskIncidentUpdated(int customerId, string topDeskNumber)
        {
            this.WriteEvent(138, customerId, topDeskNumber);
        }

        /// <summary>
        /// Log about acution.
        /// </summary>
        /// <param name="message">Message to log.</param>
        [Event(139, Message = "{0}", Level = EventLevel.Informational)]
        public void LogInfo(string message)
        {
            // Written verbatim through "{0}". Callers format the full text, which goes against the
            // parameter-only guidance in the class summary.
            this.WriteEvent(139, message);
        }

        /// <summary>
        /// Log about non-registered manufacturer to catalog metadata value.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="settingName">Name of the key in the vendor ("Element For Vendor"), i.e. VendorColumnName (the vendor column name in the external item).</param>
        /// <param name="customField">Name of the custom field.</param>
        /// <param name="itemName">Name of the item.</param>
        [Event(140, Message = "{0}: Catalog metadata value for '{1}' is not found for mandatory custom field '{2}' (item '{3}').", Level = EventLevel.Warning)]
        public void CatalogMetadataValueNotFoundForMandadoryCustomField(int customerId, string settingName, string customField, string itemName)
        {
            this.WriteEvent(140, customerId, settingName, customField, itemName);
        }

        /// <summary>
        /// Log about underlaying microservices failure. It is shown in the production for evaluation, but not sent to TopDesk.
        /// </summary>
        /// <param name="customerId">Customer identification.</param>
        /// <param name="userName">User nanme.</param>
        /// <param name="address">Web request address.</param>
        /// <param name="exception">Exception.</param>
        [System.Diagnostics.Tracing.NonEvent]
        public void WebRequestFailure(int customerId, string userName, string address, Exception exception)
        {
            // A null exception gives a null message instead of throwing. Only Message is kept; the
            // stack trace, type and inner exceptions are not written.
            var message = exception != null ? exception.Message : null;
            // Delegates to event 56, which is Verbose. These failures are therefore recorded only
            // by sessions that enable the Verbose level.
            this.WebRequestFailure(customerId, userName, address, message);
        }

        /// <summary>
        /// Task has not been scheduled in a cache because it was scheduled recently.
        /// </summary>
        /// <param name="taskEntry">Whole task entry.</param>
        /// <param name="ensureTime">Almost current time.</param>
        /// <param name="minimalAge">Minimal age.</param>
        [System.Diagnostics.Tracing.NonEvent]
        public void TaskEntryCacheNotScheduledBecauseScheduledEarlier(TaskEntry taskEntry, DateTimeOffset ensureTime, TimeSpan minimalAge)
        {
            this.TaskEntryCacheNotScheduledBecauseScheduledEarlier(
                taskEntry.CustomerId,
                taskEntry.Name,
                taskEntry.Parameter,
                ensureTime.ToString(),
                minimalAge.ToString());
        }

        /// <summary>
        /// A desing or other failure was discoevred. This should be investigated immediatelly and corrected.
        /// </summary>
        /// <param name="exception">Failure exception.</param>
        [System.Diagnostics.Tracing.NonEvent]
        public void Failure(Exception exception)
        {
            // The boolean result of TryGetCustomerId is discarded, so the failure is still written
            // when no customer id can be read from the principal. The prefix then shows the out
            // value as the helper left it.
            System.Threading.Thread.CurrentPrincipal.TryGetCustomerId(out var customerId);
            // Customer and user come from the principal of the thread that calls Failure, so the
            // same call on a different thread can log a different prefix.
            var user = System.Threading.Thread.CurrentPrincipal.GetUserName();
            // Formatting the exception calls its ToString, so the single string of event 1 holds
            // the type, message, stack trace and inner exceptions. A null exception formats as an
            // empty string after the colon. Example: customer 12, user "admin" and an
            // InvalidOperationException give "12/admin:System.InvalidOperationException: ..."
            // followed by the stack trace. If the exception's own ToString throws, that exception
            // leaves this method and nothing is logged.
            var failure = string.Format("{0}/{1}:{2}", customerId, user, exception);
            // Routes through the Failure(string) event, so both overloads share id 1, the Error
            // level and the "{0}" message.
            this.Failure(failure);
        }

        /// <summary>
        /// Task has been started. Used for debuging.
        /// </summary>
        /// <param name="task">Task entry.</param>
        [System.Diagnostics.Tracing.NonEvent]
        public void TaskStarted(TaskEntry task)
        {
            // Null and empty parameters both go to event 5. As a result, event 2 and its masking
            // only ever receive a non-empty parameter from this overload. A null task throws
            // NullReferenceException on this line.
            if (string.IsNullOrEmpty(task.Parameter))
            {
                // Event 5 has no parameter slot, so nothing here needs masking.
                this.TaskStartedWithoutParameter(task.Name, task.CustomerId);
            }
            else
            {
                // Goes through the event method rather than WriteEvent directly, so the secret
                // masking in that method applies.
                this.TaskStarted(task.Name, task.Parameter, task.CustomerId);
            }
        }

        /// <summary>
        /// Task has been finished with result (if any).
        /// </summary>
        /// <param name="task">Task entry.</param>
        /// <param name="result">Result of the task.</param>
        [System.Diagnostics.Tracing.NonEvent]
        public void TaskFinished(TaskEntry task, string result)
        {
            // A null or empty result selects event 4. The result text is written unmasked in the
            // other branch.
            if (string.IsNullOrEmpty(result))
            {
                // Wait time is time spent queued, Started minus Created. The ?. yields null when
                // that difference has no value. TimeSpan.ToString uses the constant format
                // [-][d.]hh:mm:ss[.fffffff]. Example: Created 10:00:00, Started 10:00:03 and
                // Completed 10:00:04.5 give waitTime "00:00:03" and executeTime
                // "00:00:01.5000000".
                this.TaskFinishedWithoutResult(
                    task.Name,
                    task.CustomerId,
                    (task.Started - task.Created)?.ToString(),
                    (task.Completed - task.Started).ToString());
            }
            else
            {
                // Same durations as the branch above. The message prints executeTime in the first
                // brackets and waitTime in the second, because placeholders {4} and {3} are
                // swapped relative to the parameter order.
                this.TaskFinished(
                    task.Name,
                    result,
                    task.CustomerId,
                    (task.Started - task.Created)?.ToString(),
                    (task.Completed - task.Started).ToString());
            }
        }

        /// <summary>
        /// Remove secret value from parameter value as it should not be logged for some tasks
        /// </summary>
        /// <param name="name">Task name</param>
        /// <param name="parameter">Task parameter</param>
        /// <returns>Task parameter without secret</returns>
        private string RemoveSecretStringFromParameter(string name, string parameter)
        {
            // A null or empty task name skips masking entirely, and the parameter is returned
            // exactly as passed in.
            if (!string.IsNullOrEmpty(name))
            {
                // Only these three task names are masked. The comparison is ordinal and
                // case-sensitive, while the regex below ignores case. Any other task name, or a
                // different spelling of these, is written to event 2 with its parameter as
                // received.
                if (name == "UpdateCustomer" || name == "AddCustomer" || name == "DisableCustomer")
                {
                    // The pattern finds a "Secret" key in any letter case. It allows one optional
                    // character, such as a space, between the colon and the opening quote. It then
                    // captures greedily up to the last double quote on the same line, because `.`
                    // does not match a newline. Example: {"Id":7,"Secret":"abc"} captures abc.
                    // Regex.Match throws ArgumentNullException for a null input, so for these
                    // three task names the parameter must not be null. TaskStarted(TaskEntry) only
                    // reaches this point with a non-empty parameter.
                    var secretMatch = Regex.Match(parameter, "\"Secret\":.?\"(.*)\"", RegexOptions.IgnoreCase);
                    if (!secretMatch.Success)
                    {
                        // When no Secret key is present, the original string is returned untouched
                        // and no copy is made.
                        return parameter;
                    }

                    var secret = secretMatch.Groups[1].Value;
                    // string.Replace swaps every occurrence of the captured text anywhere in the
                    // parameter, not only inside the Secret field. Text elsewhere in the payload
                    // that equals the secret is replaced as well. With {"Id":7,"Secret":"abc"} the
                    // logged text becomes {"Id":7,"Secret":"<<Secret hashed>>"}. The marker is
                    // fixed text, and no hash is computed here.
                    if (secret.Length > 0)
                    {
                        parameter = parameter.Replace(secret, "<<Secret hashed>>");
                    }
                }
            }

            // Reached for non-matching names and after a successful replacement, so the result is
            // either the input itself or the masked copy.
            return parameter;
        }

        /// <summary>
        /// Convert to comparable and loggable string.
        /// </summary>
        /// <param name="dateTimeOffset">DateTimeOffset parameter.</param>
        /// <returns>String representation.</returns>
        public static string DateTimeOffsetToString(DateTimeOffset? dateTimeOffset)
        {
            // Format "s" is the culture-invariant sortable pattern yyyy-MM-ddTHH:mm:ss. Fractions
            // of a second and the offset are dropped, so two strings sort and compare correctly
            // only when both values share the same offset. A null input gives "N/A" instead of
            // throwing.
            return dateTimeOffset?.ToString("s") ?? "N/A";
        }
    }
}
