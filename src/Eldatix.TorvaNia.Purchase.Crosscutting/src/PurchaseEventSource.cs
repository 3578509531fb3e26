/*
 * Defines the purchase module's event source, a single shared instance reached through Log, whose
 * methods each write one numbered, levelled event for a startup step, a failure or a purchase rule
 * that an operation broke. Callers mostly use the [NonEvent] overloads, which turn orders, order
 * items, scheduled scripts and Operation values into strings and forward them to the [Event]
 * method of the same name. That method passes its id and arguments to WriteEvent. The first read
 * of Log builds the instance and registers it with the storage event listener, and every later
 * call shares it. Most events are Warnings carrying EventTask.Type, and most of those are tagged
 * InvalidInput.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Threading;

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Purchase.Crosscutting
{
    /// <summary>
    /// Every [Event] method must pass its own attribute id to WriteEvent, with its parameters in
    /// the same order, because they become the event payload. EventSource checks this only when it
    /// builds the manifest or writes the event, so a mismatch compiles without complaint. The
    /// overloads that take domain objects are marked [NonEvent] so they are not treated as events,
    /// which also keeps each event name unique. They reduce the objects to strings and ints before
    /// forwarding.
    /// </summary>
    public partial class PurchaseEventSource : EventSource, IEventSource, IFailureEventSource
    {
        /// <summary>
        /// The Lazy runs in thread-safe mode, so concurrent first reads of Log still construct
        /// exactly one instance and register it with the listener once.
        /// </summary>
        private static readonly Lazy<PurchaseEventSource> Instance = new Lazy<PurchaseEventSource>(() => new PurchaseEventSource(), true);
        /// <summary>
        /// Listeners and trace sessions find this source by this name, and EventSource derives the
        /// provider GUID from it. Renaming it disconnects every consumer that enabled the old name.
        /// </summary>
        private PurchaseEventSource() : base("TorvaNia-Administration-Purchase")
        {
            // This runs inside the private constructor, so it happens once per process, on the
            // first read of Log.
            global::TorvaNia.Infrastructure.Logging.StorageEventListener.LogListener.RegisterEvents(this);
        }

        /// <summary>
        /// The base implementation is not called, so disposing the shared instance does not tear it
        /// down. Later calls through Log keep writing events.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            //nop
        }

        /// <summary>
        /// Log is the only way to reach the instance, because the constructor is private. The first
        /// read runs the constructor and its listener registration. If that construction throws,
        /// the thread-safe Lazy caches the exception, so every later read of Log throws it again
        /// rather than retrying.
        /// </summary>
        public static PurchaseEventSource Log
        {
            get { return Instance.Value; }
        }

        /// <summary>
        /// Id 32001 sits far outside the other ranges. Ids only have to be unique and must stay
        /// stable, because consumers filter on them. They need not be sequential or in file order;
        /// 1053, 1069 and 1080 are also declared away from their numeric neighbours.
        /// </summary>
        [Event(32001, Message = "{0}", Level = EventLevel.Warning)]
        public void ConcurrencyConflict(string message)
        {
            // The template is just {0}, so the caller's text is the whole rendered message. The
            // single-string WriteEvent overload writes a null message as an empty string rather
            // than throwing.
            WriteEvent(32001, message);
        }

        /// <summary>
        /// Marked [NonEvent] because Exception is not a type EventSource can write as a payload,
        /// and because the name is shared with the Failure(string) event.
        /// </summary>
        [NonEvent]
        public void Failure(Exception exception)
        {
            // This reads the principal of the calling thread, so the customer and user logged are
            // whoever that thread runs as. The result of TryGetCustomerId is ignored, so the
            // failure is still written when no customer id can be found.
            int customerId;
            // TryGetCustomerId and GetUserName are extension methods on the principal, so what
            // they return when no user is signed in depends on their own code. Either way the
            // values are formatted into the payload as they come back.
            Thread.CurrentPrincipal.TryGetCustomerId(out customerId);
            string name = Thread.CurrentPrincipal.GetUserName();
            // Exception.ToString includes the type, message, inner exceptions and stack trace. For
            // example, customer 42 and user "admin" give
            // "42/admin:System.InvalidOperationException: ..." as the payload of event 1.
            Failure($"{customerId}/{name}:{exception}");
        }

        /// <summary>
        /// Event 1 is the only Error-level event in this class, so a listener enabled at Error
        /// receives these failures but none of the Warning-level validation events.
        /// Failure(Exception) funnels into this method after prefixing the customer and user.
        /// </summary>
        [Event(1,  Message = "{0}", Level = EventLevel.Error)]
        public void Failure(string message)
        {
            WriteEvent(1, message);
        }

        /// <summary>
        /// No payload is written; the message text is fixed and comes only from the attribute.
        /// </summary>
        [Event(2,
            Message = "TorvaNia purchase module starting", Level = EventLevel.Informational)]
        public void ApplicationModuleStarting()
        {
            WriteEvent(2);
        }

        /// <summary>
        /// Informational like event 2, so a listener enabled only at Warning or above sees neither
        /// start event. Like event 2 it has no payload.
        /// </summary>
        [Event(3, Message = "TorvaNia purchase module started", Level = EventLevel.Informational)]
        public void ApplicationModuleStarted()
        {
            WriteEvent(3);
        }

        /// <summary>
        /// The placeholders follow the parameter order: customer id, user name, request address,
        /// then the failure text. For example, customer 42, user "admin", address "x" and message
        /// "timeout" render "42/admin: Web request 'x' non-critical: timeout".
        /// </summary>
        [Event(4, 
            Message = "{0}/{1}: Web request '{2}' non-critical: {3}", Level = EventLevel.Verbose)]
        public void WebRequestFailure(int customerId, string userName, string address, string message)
        {
            // Verbose level, so it is only written when a listener enables Verbose. There is no
            // typed WriteEvent overload for an int followed by strings, so this event and the
            // other customerId events go through the params object[] overload, which boxes each
            // argument.
            WriteEvent(4, customerId, userName, address, message);
        }

        /// <summary>
        /// Reducing the exception to its Message keeps the payload at the four primitive fields
        /// that event 4 declares. EventSource could not write an Exception argument as a payload.
        /// </summary>
        [NonEvent]
        public void WebRequestFailure(int customerId, string userName, string address, Exception exception)
        {
            // Only the exception message is kept, not its type or stack trace. A null exception
            // passes a null message instead of throwing.
            WebRequestFailure(customerId, userName, address, exception?.Message);
        }

        /// <summary>
        /// Only the operation name is recorded. No entity text or id is carried, so two null-entity
        /// reports under the same operation look the same to a consumer.
        /// </summary>
        [Event(1001, Message = "[{0} Cannot process null entity.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void CannotProcessNullEntity(string operation)
        {
            WriteEvent(1001, operation);
        }

        [NonEvent]
        public void CannotProcessNullEntity(Operation operation)
        {
            // Enum ToString yields the member name, so the bracketed prefix shows text such as
            // "Add" rather than the numeric value.
            CannotProcessNullEntity(operation.ToString());
        }

        /// <summary>
        /// EventSource names the payload fields after these parameters, so renaming operation,
        /// entity or entityId changes the field names that consumers see. For example, Add, "Order
        /// X" and "7" render "[Add] Cannot add Order X with id=7 because entity with same id
        /// already exists."
        /// </summary>
        [Event(1002, Message = "[{0}] Cannot add {1} with id={2} because entity with same id already exists.", Level = EventLevel.Warning,
            Tags = EventTags.GeneralDataInconsistency, Task = EventTask.Type)]
        public void CannotAddEntityWithNonUniqueId(string operation, string entity, string entityId)
        {
            WriteEvent(1002, operation, entity, entityId);
        }

        [NonEvent]
        public void CannotAddEntityWithNonUniqueId(IIdentifyableType entity)
        {
            // The operation is always Add here, whatever the caller was doing. A null entity gives
            // null for both the name and the id.
            CannotAddEntityWithNonUniqueId(Operation.Add.ToString(), entity?.ToString(), entity?.Id);
        }

        /// <summary>
        /// Same three-string layout as 1002: operation, entity text and id. Only the id and the
        /// message differ, so a consumer can parse both events the same way.
        /// </summary>
        [Event(1003, Message = "[{0}] Cannot modify {1} with id={2} because no entity with such id exists in the system.", Level = EventLevel.Warning,
            Tags = EventTags.GeneralDataInconsistency, Task = EventTask.Type)]
        public void CannotModifyNonExistentEntity(string operation, string entity, string entityId)
        {
            WriteEvent(1003, operation, entity, entityId);
        }

        [NonEvent]
        public void CannotModifyNonExistentEntity(IIdentifyableType entity, Operation operation)
        {
            // A null entity gives null for both the name and the id rather than throwing.
            CannotModifyNonExistentEntity(operation.ToString(), entity?.ToString(), entity?.Id);
        }

        /// <summary>
        /// This overload and the one above both forward to event 1003. The event's payload does not
        /// show which of them was called, apart from the entity field being empty here.
        /// </summary>
        [NonEvent]
        public void CannotModifyNonExistentEntity(string entityId, Operation operation)
        {
            // No entity object is available here, so the entity slot in the message is null and
            // only the id identifies the record.
            CannotModifyNonExistentEntity(operation.ToString(), null, entityId);
        }

        /// <summary>
        /// The operation is fixed as Update in the message text rather than passed in, so the
        /// payload holds only the entity description.
        /// </summary>
        [Event(1004, Message = "[Update] The id of the {0} cannot be changed during update.", Level = EventLevel.Warning,
            Tags = EventTags.GeneralDataInconsistency, Task = EventTask.Type)]
        public void CannotModifyEntityIdDuringUpdate(string entity)
        {
            WriteEvent(1004, entity);
        }

        /// <summary>
        /// A null entity gives a null string, which the single-string WriteEvent writes as empty.
        /// The rendered text then reads "The id of the  cannot be changed".
        /// </summary>
        [NonEvent]
        public void CannotModifyEntityIdDuringUpdate(IIdentifyableType entity)
        {
            CannotModifyEntityIdDuringUpdate(entity?.ToString());
        }

        /// <summary>
        /// Nothing here checks the id against the rule stated in the message. The value is written
        /// as given and shown as {0}, so the check happens wherever the caller decided to log.
        /// </summary>
        [Event(1007, Message = "Entity id can contain only numbers and letters (a-z) but is {0}.", Level = EventLevel.Warning,
            Tags = EventTags.GeneralDataInconsistency, Task = EventTask.Type)]
        public void InvalidEntityId(string id)
        {
            WriteEvent(1007, id);
        }

        /// <summary>
        /// Only the Id is forwarded, not the entity's ToString. A null entity gives a null id,
        /// which is written as an empty value.
        /// </summary>
        [NonEvent]
        public void InvalidEntityId(IIdentifyableType entity)
        {
            InvalidEntityId(entity?.Id);
        }

        /// <summary>
        /// The placeholders are out of parameter order: {1} is the order and {2} the purchase
        /// quantity. Quantities arrive as strings, so the caller chooses their format. For example,
        /// operation Update, order PO-1, purchase 5 and 7 for {3} render "[Update]Purchase quantity
        /// 5 for order PO-1 must be greater or equal than cancelled plus received quantity 7."
        /// </summary>
        [Event(1008, Message = @"[{0}]Purchase quantity {2} for order {1} must be greater or equal than cancelled plus received quantity {3}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void PurchaseQuantityMustBeGreaterThanCancelledPlusReceivedQuantity(string operation, string purchaseOrder, string purchaseQuantity, string cancelledQuantity)
        {
            // The typed string overloads of WriteEvent take at most three strings, so this
            // four-string call and every longer one go through a params overload.
            WriteEvent(1008, operation, purchaseOrder, purchaseQuantity, cancelledQuantity);
        }

        /// <summary>
        /// {1} is the order, {2} the sent quantity, {3} the scrapped quantity and {4} the received
        /// quantity. For example, sent 3, scrapped 1 and received 4 render "Sent quantity 3 for
        /// order X must be greater or equal than scrapped 1 plus received 4 quantity."
        /// </summary>
        [Event(1009, Message = @"[{0}]Sent quantity {2} for order {1} must be greater or equal than scrapped {3} plus received {4} quantity.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void SentQuantityMustBeGreaterThanScrappedPlusReceivedQuantity(string operation, string order, string sentQuantity, string scrappedQuantity, string receivedQuantity)
        {
            WriteEvent(1009, operation, order, sentQuantity, scrappedQuantity, receivedQuantity);
        }

        /// <summary>
        /// {1} receives the script's ToString text, not a name field. This is the event reached
        /// when the name itself is missing, so that text is the only thing identifying the script.
        /// </summary>
        [Event(1010, Message = "[{0}] Name of the {1} must be specified.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void ScheduledScriptNameMustBeSpecified(string operation, string scheduledScript)
        {
            WriteEvent(1010, operation, scheduledScript);
        }

        /// <summary>
        /// The Operation comes last in this overload but fills the first field of event 1010.
        /// </summary>
        [NonEvent]
        public void ScheduledScriptNameMustBeSpecified(ScheduledScript script, Operation operation)
        {
            ScheduledScriptNameMustBeSpecified(operation.ToString(), script?.ToString());
        }

        [NonEvent]
        public void ScheduledCustomScriptNameMustBeSpecified(ScheduledCustomScript script, Operation operation)
        {
            // A ScheduledCustomScript is reported under the same event 1010 as a ScheduledScript,
            // so consumers cannot tell the two apart by id.
            ScheduledScriptNameMustBeSpecified(operation.ToString(), script?.ToString());
        }

        /// <summary>
        /// The dates travel as already formatted strings, so their text comes from the ToString of
        /// the caller's values. EventSource applies no date formatting of its own.
        /// </summary>
        [Event(1011, Message = "[{0}] Start date {1} of the {2} must be sooner than end date {3}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void ScheduledScriptStartDateIsLaterThanEndDate(string operation, string scheduledScript,
            string startDate, string endDate)
        {
            WriteEvent(1011, operation, scheduledScript, startDate, endDate);
        }

        [NonEvent]
        public void ScheduledScriptStartDateIsLaterThanEndDate(ScheduledScript script, Operation operation)
        {
            // Either date may be absent. A missing one is passed as null instead of throwing, and
            // the message then shows an empty value.
            ScheduledScriptStartDateIsLaterThanEndDate(operation.ToString(), script?.ToString(), script?.StartDate?.ToString(), script?.EndDate?.ToString());
        }

        /// <summary>
        /// The message has no {1}, so the script text is written to the payload but does not appear
        /// in the rendered message. Consumers that read payload fields still receive it.
        /// </summary>
        [Event(1012, Message = "[{0}] Quantity for service must be specified for service and calibration scheduled script types.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void QuantityForServiceMustBeSpecifiedForServiceAndCalibrationScripts(string operation, string scheduledScript)
        {
            WriteEvent(1012, operation, scheduledScript);
        }

        [NonEvent]
        public void QuantityForServiceMustBeSpecifiedForServiceAndCalibrationScripts(ScheduledScript script, Operation operation)
        {
            QuantityForServiceMustBeSpecifiedForServiceAndCalibrationScripts(operation.ToString(), script?.ToString());
        }

        /// <summary>
        /// Uses the same two-string layout, operation then script, as events 1010, 1012 and 1014
        /// around it. Each has a [NonEvent] wrapper that takes a ScheduledScript.
        /// </summary>
        [Event(1013, Message = "[{0}] At least one rule must be specified for {1} of purchase order type.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void AtLeastOneRuleMustBeSpecifiedForScheduledScriptOfPurchaseOrderType(string operation, string scheduledScript)
        {
            WriteEvent(1013, operation, scheduledScript);
        }

        [NonEvent]
        public void AtLeastOneRuleMustBeSpecifiedForScheduledScriptOfPurchaseOrderType(ScheduledScript script, Operation operation)
        {
            AtLeastOneRuleMustBeSpecifiedForScheduledScriptOfPurchaseOrderType(operation.ToString(), script?.ToString());
        }

        /// <summary>
        /// The hour and minute values are not in the payload. Only the operation and the script
        /// text are written.
        /// </summary>
        [Event(1014, Message = "[{0}] Invalid hour or minute specified for {1}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void InvalidValueForHourOrMinuteForScheduledScript(string operation, string scheduledScript)
        {
            WriteEvent(1014, operation, scheduledScript);
        }

        [NonEvent]
        public void InvalidValueForHourOrMinuteForScheduledScript(ScheduledScript script, Operation operation)
        {
            InvalidValueForHourOrMinuteForScheduledScript(operation.ToString(), script?.ToString());
        }

        /// <summary>
        /// 1015 and 1069 share the two-string layout. The wrappers below differ only in which event
        /// they call, so swapping them would silently change the id that consumers filter on.
        /// </summary>
        [Event(1015, Message = "[{0}] Invalid interval specified for {1}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void InvalidIntervalForScheduledScript(string operation, string scheduledScript)
        {
            WriteEvent(1015, operation, scheduledScript);
        }

        [Event(1069, Message = "[{0}] Interval specified for {1} exceeded minimum schedule time.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void IntervalOutOfRangeForScheduledScript(string operation, string scheduledScript)
        {
            WriteEvent(1069, operation, scheduledScript);
        }

        /// <summary>
        /// This wrapper converts the Operation to its name and the script to its ToString, then
        /// calls event 1015.
        /// </summary>
        [NonEvent]
        public void InvalidIntervalForScheduledScript(ScheduledScript script, Operation operation)
        {
            InvalidIntervalForScheduledScript(operation.ToString(), script?.ToString());
        }

        [NonEvent]
        public void IntervalOutOfRangeForScheduledScript(ScheduledScript script, Operation operation)
        {
            IntervalOutOfRangeForScheduledScript(operation.ToString(), script?.ToString());
        }

        /// <summary>
        /// Events 1016 to 1021 carry no payload. Their whole meaning lies in the id and the fixed
        /// message, so consumers cannot tell which entity triggered them.
        /// </summary>
        [Event(1016, Message = "Own classification values must be specified.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OwnClassificationValuesMustBeSpecified()
        {
            WriteEvent(1016);
        }

        /// <summary>
        /// The 100 is fixed text in the message. No payload is written, so the actual sum that
        /// broke the rule is not recorded.
        /// </summary>
        [Event(1017, Message = "Total sum of own classification values must be always 100.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void TotalSumOfOwnClassificationValuesMustBeAlwaysOneHunderd()
        {
            WriteEvent(1017);
        }

        /// <summary>
        /// A no-argument event whose whole meaning lies in its id and fixed message.
        /// </summary>
        [Event(1018, Message = "Cannot create free text order because it is disallowed by system settings.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void CannotCreateFreeTextOrder()
        {
            WriteEvent(1018);
        }

        /// <summary>
        /// No payload, so the rejected file type is not recorded.
        /// </summary>
        [Event(1019, Message = "Order template must be excel format.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderTemplateMustBeExcel()
        {
            WriteEvent(1019);
        }

        /// <summary>
        /// A no-argument event; only the id and the fixed text tell consumers what happened.
        /// </summary>
        [Event(1020, Message = "Order template stream must be specified.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderTemplateMustHaveStream()
        {
            WriteEvent(1020);
        }

        /// <summary>
        /// A no-argument event, like the other order template checks just above.
        /// </summary>
        [Event(1021, Message = "Order template Name must be specified.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderTemplateNameMustBeSpecified()
        {
            WriteEvent(1021);
        }

        /// <summary>
        /// The template's ToString text fills {0}, as the wrapper below passes it.
        /// </summary>
        [Event(1022, Message = "Order template {0} is being used.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderTemplateIsBeingUsed(string orderTemplate)
        {
            WriteEvent(1022, orderTemplate);
        }

        /// <summary>
        /// A null template gives a null string, written as an empty value.
        /// </summary>
        [NonEvent]
        public void OrderTemplateIsBeingUsed(OrderTemplate template)
        {
            OrderTemplateIsBeingUsed(template?.ToString());
        }

        /// <summary>
        /// The event takes operation, template id, entity, which matches the placeholders. The
        /// wrapper below takes them as id, entity, operation and rearranges them.
        /// </summary>
        [Event(1023, Message = "[{0}] Order template id = {1} in entity {2} does not exist or is of invalid format.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderTemplateDoesNotExist(string operation, string orderTemplateId, string entity)
        {
            WriteEvent(1023, operation, orderTemplateId, entity);
        }

        /// <summary>
        /// The id is passed as given and only the entity is turned into text, so a null id stays
        /// null.
        /// </summary>
        [NonEvent]
        public void OrderTemplateDoesNotExist(string orderTemplateId, IEntity entity, Operation operation)
        {
            OrderTemplateDoesNotExist(operation.ToString(), orderTemplateId, entity?.ToString());
        }

        /// <summary>
        /// {0} is the order's text, quoted in the message. This event has no operation prefix.
        /// </summary>
        [Event(1024, Message = "Empty order '{0}' (without items) cannot be sent.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void CannotSendOrderWithoutOrderItems(string order)
        {
            WriteEvent(1024, order);
        }

        [NonEvent]
        public void CannotSendOrderWithoutOrderItems(Order order)
        {
            // There is no null-conditional here, so order must be non-null; ToString is called on
            // it directly.
            CannotSendOrderWithoutOrderItems(order.ToString());
        }

        /// <summary>
        /// This event has no operation field, unlike most scheduled script events here, so the
        /// payload holds only the script text.
        /// </summary>
        [Event(1025, Message = "At least one item classification must be specified for scheduled script {0}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void AtLeastOneItemClassificationMustBeSpecified(string scheduledScript)
        {
            WriteEvent(1025, scheduledScript);
        }

        /// <summary>
        /// A null script gives a null string, written as an empty value.
        /// </summary>
        [NonEvent]
        public void AtLeastOneItemClassificationMustBeSpecified(ScheduledScript scheduledScript)
        {
            AtLeastOneItemClassificationMustBeSpecified(scheduledScript?.ToString());
        }

        /// <summary>
        /// No Tags are set here, unlike the InvalidInput neighbours, so a consumer filtering on
        /// that tag will miss this event. Its only wrapper always reports Delete.
        /// </summary>
        [Event(1026, Message = "[{0}] Failed because {1} has assigned entites {2}.", Level = EventLevel.Warning,
            Task = EventTask.Type)]
        public void CannotOperateEntityWithAssignedChilden(string operation, string entity, string assignedEntities)
        {
            WriteEvent(1026, operation, entity, assignedEntities);
        }

        [NonEvent]
        public void CannotDeleteEntityWithAssignedChildren(IEntity entity, IReadOnlyCollection<IEntity> children)
        {
            // Children are joined with ", ". For example, two children whose ToString values are
            // "A" and "B" give "A, B". A null collection gives an empty string. The operation is
            // always Delete.
            CannotOperateEntityWithAssignedChilden(Operation.Delete.ToString(), entity?.ToString(), string.Join(", ", children ?? new IEntity[0]));
        }

        /// <summary>
        /// There is no [NonEvent] wrapper, so callers pass the template name as a string.
        /// </summary>
        [Event(1027, Message = "Default order template ({0}) cannot be deleted.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void CannotDeleteDefaultTemplate(string templateName)
        {
            WriteEvent(1027, templateName);
        }

        /// <summary>
        /// {1} comes before {0} in the message. Placeholders index the method parameters by
        /// position, so reordering the parameters would swap the values in the rendered text.
        /// </summary>
        [Event(1028, Message = "Order quantity [{1}] for order {0} must be less or equal than physical quantity on service locations plus quantity of serialized items locked for service.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void TotalQuantityMustBeLessOrEqualThanMaximalIQuantityForService(string order, string totalQuantity)
        {
            WriteEvent(1028, order, totalQuantity);
        }

        /// <summary>
        /// {0} is the order and {1} the item; both come from ToString in the wrapper below.
        /// </summary>
        [Event(1029, Message = "Order {0} consignment flag must match item {1} consignment flag.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderConsignmentFlagMustMatchItemDeviceAssignment(string order, string orderItem)
        {
            WriteEvent(1029, order, orderItem);
        }

        /// <summary>
        /// Both arguments use ?., so either may be null and is then written as an empty value.
        /// </summary>
        [NonEvent]
        public void OrderConsignmentFlagMustMatchItemDeviceAssignment(Order order, OrderItemModelBase orderItem)
        {
            OrderConsignmentFlagMustMatchItemDeviceAssignment(order?.ToString(), orderItem?.ToString());
        }

        /// <summary>
        /// 1030 and 1080 mirror each other for the lower and upper vendor limit and, like 1026,
        /// carry no Tags. The order value and the limit are not in the payload.
        /// </summary>
        [Event(1030, Message = "[{0}] Cannot activate order ({1}) with value lower than vendor minimal value.", Level = EventLevel.Warning,
            Task = EventTask.Type)]
        public void CannotActivateOrderWithValueLowerThanVendorMinimalValue(string operation, string entity)
        {
            WriteEvent(1030, operation, entity);
        }

        /// <summary>
        /// The upper-limit counterpart of 1030, with the same two-string layout.
        /// </summary>
        [Event(1080, Message = "[{0}] Cannot activate order ({1}) with value higher than vendor maximal value.", Level = EventLevel.Warning,
            Task = EventTask.Type)]
        public void CannotActivateOrderWithValueHigherThanVendorMaximalValue(string operation, string entity)
        {
            WriteEvent(1080, operation, entity);
        }

        [NonEvent]
        public void CannotActivateOrderWithValueLowerThanVendorMinimalValue(Order order, Operation operation)
        {
            // order must be non-null; ToString is called on it directly.
            CannotActivateOrderWithValueLowerThanVendorMinimalValue(operation.ToString(), order.ToString());
        }

        [NonEvent]
        public void CannotActivateOrderWithValueHigherThanVendorMaximalValue(Order order, Operation operation)
        {
            // order must be non-null; ToString is called on it directly.
            CannotActivateOrderWithValueHigherThanVendorMaximalValue(operation.ToString(), order.ToString());
        }

        /// <summary>
        /// The entity's text is the only field. There is no operation prefix.
        /// </summary>
        [Event(1031, Message = "Cannot receive goods {0} because it is disabled by current installation level.", Level = EventLevel.Warning,
            Task = EventTask.Type)]
        public void GoodsReceiveIsNotSupportedByCurrentInstallationType(string entity)
        {
            WriteEvent(1031, entity);
        }

        /// <summary>
        /// The order item's ToString supplies {0}, and a null item gives an empty value.
        /// </summary>
        [NonEvent]
        public void GoodsReceiveIsNotSupportedByCurrentInstallationType(OrderItemModelBase entity)
        {
            GoodsReceiveIsNotSupportedByCurrentInstallationType(entity?.ToString());
        }

        /// <summary>
        /// 1032 and 1033 carry only the operation. They state a restriction of the installation
        /// type rather than naming an entity.
        /// </summary>
        [Event(1032, Message = "[{0}] Only purchase order is allowed by current installation type.", Level = EventLevel.Warning,
            Task = EventTask.Type)]
        public void OnlyPurchaseOrderIsAllowedByCurrentInstallationType(string operation)
        {
            WriteEvent(1032, operation);
        }

        /// <summary>
        /// The same one-field layout as 1032, differing only in the rule named in the message.
        /// </summary>
        [Event(1033, Message = "[{0}] Only order point rule is allowed by current installation type.", Level = EventLevel.Warning,
            Task = EventTask.Type)]
        public void OnlyOrderPointRuleIsAllowedByCurrentInstallationType(string operation)
        {
            WriteEvent(1033, operation);
        }

        /// <summary>
        /// No Level is given, unlike the neighbouring events, so this event takes the
        /// EventAttribute default rather than Warning.
        /// </summary>
        [Event(1034, Message = "Setting {0} is disallowed by current installation type.")]
        public void SettingNotAllowedByCurrentInstallationType(string settingName)
        {
            WriteEvent(1034, settingName);
        }

        /// <summary>
        /// Like 1034, this event sets no Level, Tags or Task, so it is not grouped with the other
        /// validation warnings.
        /// </summary>
        [Event(1035, Message = "[{0}] Having value {1} of property {2} for entity {3} is unsupported by current installation type.")]
        public void UnsupportedPropertyValueForCurrentInstallationType(string operation, string value, string property, string entity)
        {
            WriteEvent(1035, operation, value, property, entity);
        }

        /// <summary>
        /// value is an object, so any property value can be reported; its ToString supplies the
        /// text and a null value gives a null string. The property name is passed through as given.
        /// </summary>
        [NonEvent]
        public void UnsupportedPropertyValueForCurrentInstallationType(Operation operation, object value, string property, IEntity entity)
        {
            UnsupportedPropertyValueForCurrentInstallationType(operation.ToString(), value?.ToString(), property, entity?.ToString());
        }

        /// <summary>
        /// The message numbers the item, serial number and order in parameter order, each inside
        /// its own brackets.
        /// </summary>
        [Event(1036, Message = "[{0}] Serialized item instance [itemId=({1}) SerialNumber=({2})] already exist in service order [{3}].", Level = EventLevel.Warning,
            Task = EventTask.Type)]
        public void SerializedItemInstanceAlreadyExistInServiceOrder(string operation, string item, string serialNumber, string order)
        {
            WriteEvent(1036, operation, item, serialNumber, order);
        }

        [NonEvent]
        public void SerializedItemInstanceAlreadyExistInServiceOrder(ServiceItemModelBase item, Operation operation)
        {
            // The item id, serial number and order id are written as separate fields rather than
            // as the item's ToString, so each one can be filtered on its own. A null item gives
            // three nulls.
            SerializedItemInstanceAlreadyExistInServiceOrder(operation.ToString(), item?.ItemId, item?.SerialNumber, item?.OrderId);
        }

        /// <summary>
        /// Only the duplicate name is written; there is no operation field.
        /// </summary>
        [Event(1037, Message = "Order template with same name [{0}] already exist.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderTemplateWithSameNameAlreadyExist(string name)
        {
            WriteEvent(1037, name);
        }

        /// <summary>
        /// The item comes first and the order second, matching {0} and {1}.
        /// </summary>
        [Event(1038, Message = "Order item {0} quantities cannot be changed in the closed or cancelled order {1}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderQuantitesCannotBeChangedInClosedOrCancelledOrders(string item, string order)
        {
            WriteEvent(1038, item, order);
        }

        /// <summary>
        /// Both arguments use ?., so nulls become empty values rather than throwing.
        /// </summary>
        [NonEvent]
        public void OrderQuantitesCannotBeChangedInClosedOrCancelledOrders(OrderItemModelBase item, Order order)
        {
            OrderQuantitesCannotBeChangedInClosedOrCancelledOrders(item?.ToString(), order?.ToString());
        }

        /// <summary>
        /// {1} receives an order id, not an order's ToString. The wrapper below reads OrderId from
        /// the item.
        /// </summary>
        [Event(1039, Message = "[{0}] Order with id ({1}) does not exist.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderDoesNotExist(string operation, string order)
        {
            WriteEvent(1039, operation, order);
        }

        [NonEvent]
        public void OrderDoesNotExist(OrderItemModelBase item, Operation operation)
        {
            // item must be non-null; its OrderId is read directly.
            OrderDoesNotExist(operation.ToString(), item.OrderId);
        }

        /// <summary>
        /// The operation fills {0} and the item's text fills {1}.
        /// </summary>
        [Event(1040, Message = "[{0}] device id must be specified in order item ({1}).", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderItemMissingDeviceId(string operation, string orderItem)
        {
            WriteEvent(1040, operation, orderItem);
        }

        [NonEvent]
        public void OrderItemMissingDeviceId(OrderItemModelBase item, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            // item must be non-null; ToString is called on it directly.
            OrderItemMissingDeviceId(operation.ToString(), item.ToString());
        }

        /// <summary>
        /// {1} and {3} are the two device ids being compared and {2} is the item text. For example,
        /// item device "D1" against order device "D2" renders "device id (D1) in order item (...)
        /// must be the same as device id (D2) in order."
        /// </summary>
        [Event(1041, Message = "[{0}] device id ({1}) in order item ({2}) must be the same as device id ({3}) in order.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void DeviceIdInOrderItemMustBeTheSameAsDeviceIdInOrder(string operation, string deviceIdInOrderItem, string orderItem, string deviceIdInOrder)
        {
            WriteEvent(1041, operation, deviceIdInOrderItem, orderItem, deviceIdInOrder);
        }

        [NonEvent]
        public void DeviceIdInOrderItemMustBeTheSameAsDeviceIdInOrder(OrderItemModelBase item, Order order, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            // Both item and order must be non-null, because the two device ids and the item text
            // are read directly from them.
            DeviceIdInOrderItemMustBeTheSameAsDeviceIdInOrder(operation.ToString(), item.DeviceId, item.ToString(), order.DeviceId);
        }

        /// <summary>
        /// 1042 and 1043 share a layout; one names an order and the other a scheduled script.
        /// </summary>
        [Event(1042, Message = "[{0}] B2B integration is not supported for order {1}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void B2BIntegrationIsNotSupportedForOrder(string operation, string order)
        {
            WriteEvent(1042, operation, order);
        }

        /// <summary>
        /// Unlike most wrappers here, the Operation is the first parameter.
        /// </summary>
        [NonEvent]
        public void B2BIntegrationIsNotSupportedForOrder(Operation operation, Order order)
        {
            B2BIntegrationIsNotSupportedForOrder(operation.ToString(), order?.ToString());
        }

        /// <summary>
        /// The scheduled script counterpart of 1042, written as operation then script text.
        /// </summary>
        [Event(1043, Message = "[{0}] B2B integration is not supported for scheduled script {1}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void B2BIntegrationIsNotSupportedForOrderScript(string operation, string scheduledScript)
        {
            WriteEvent(1043, operation, scheduledScript);
        }

        /// <summary>
        /// A null script gives an empty value in {1}.
        /// </summary>
        [NonEvent]
        public void B2BIntegrationIsNotSupportedForOrderScript(Operation operation, ScheduledScript script)
        {
            B2BIntegrationIsNotSupportedForOrderScript(operation.ToString(), script?.ToString());
        }

        /// <summary>
        /// Both statuses are plain strings in the payload, so consumers read names rather than
        /// numeric enum values.
        /// </summary>
        [Event(1044, Message = "Order status change from '{0}' to '{1}' is not allowed.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderStatusChangeDisallowed(string fromStatus, string toStatus)
        {
            WriteEvent(1044, fromStatus, toStatus);
        }

        /// <summary>
        /// An enum value with no defined name makes ToString return its number, which is then
        /// written as the status text.
        /// </summary>
        [NonEvent]
        public void OrderStatusChangeDisallowed(OrderStatus fromStatus, OrderStatus toStatus)
        {
            // Enum names are written, so a disallowed change from New renders with "New" as the
            // from-status.
            OrderStatusChangeDisallowed(fromStatus.ToString(), toStatus.ToString());
        }

        /// <summary>
        /// The template text is the only field; neither the old type nor the new type is recorded.
        /// </summary>
        [Event(1045, Message = "Changing of the order template ({0}) type is not allowed.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void ChangingOfTheOrderTemplateTypeIsNotAllowed(string orderTemplate)
        {
            WriteEvent(1045, orderTemplate);
        }

        /// <summary>
        /// The parameter is the new template, so the text logged is that of the incoming version.
        /// </summary>
        [NonEvent]
        public void ChangingOfTheOrderTemplateTypeIsNotAllowed(OrderTemplate newTemplate)
        {
            ChangingOfTheOrderTemplateTypeIsNotAllowed(newTemplate?.ToString());
        }

        /// <summary>
        /// channel and type are strings supplied by the caller and passed through unchanged.
        /// </summary>
        [Event(1046, Message = "[{0}] Order template is missing in {1} for {2} of type {3}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderTemplateIsMissing(string operation, string entity, string channel, string type)
        {
            WriteEvent(1046, operation, entity, channel, type);
        }

        /// <summary>
        /// Only the entity is turned into text; channel and type are forwarded as given.
        /// </summary>
        [NonEvent]
        public void OrderTemplateIsMissing(IEntity entity, string channel, string type, Operation operation)
        {
            OrderTemplateIsMissing(operation.ToString(), entity?.ToString(), channel, type);
        }

        /// <summary>
        /// Events 1047, 1048, 1053 and 1049 share one layout: the operation, then the text of the
        /// entity lacking the piece named in the message.
        /// </summary>
        [Event(1047, Message = "[{0}] Vendor is missing for {1}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void VendorIsMissing(string operation, string entity)
        {
            WriteEvent(1047, operation, entity);
        }

        /// <summary>
        /// A null entity gives an empty {1} rather than throwing.
        /// </summary>
        [NonEvent]
        public void VendorIsMissing(IEntity entity, Operation operation)
        {
            VendorIsMissing(operation.ToString(), entity?.ToString());
        }

        /// <summary>
        /// The same layout as 1047, for a missing stock.
        /// </summary>
        [Event(1048, Message = "[{0}] Stock is missing for {1}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void StockIsMissing(string operation, string entity)
        {
            WriteEvent(1048, operation, entity);
        }

        /// <summary>
        /// This wrapper forwards the operation name and the entity's ToString to event 1048.
        /// </summary>
        [NonEvent]
        public void StockIsMissing(IEntity entity, Operation operation)
        {
            StockIsMissing(operation.ToString(), entity?.ToString());
        }

        /// <summary>
        /// The same layout as 1047, for a missing scheduled script.
        /// </summary>
        [Event(1053, Message = "[{0}] Scheduled script is missing for {1}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void ScheduledScriptIsMissing(string operation, string entity)
        {
            WriteEvent(1053, operation, entity);
        }

        [NonEvent]
        public void ScheduledScriptIsMissing(IEntity entity, Operation operation)
        {
            ScheduledScriptIsMissing(operation.ToString(), entity?.ToString());
        }

        /// <summary>
        /// The same layout as 1047, for a missing time range.
        /// </summary>
        [Event(1049, Message = "[{0}] Time range is not specified for {1}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void TimeRangeIsNotSpecified(string operation, string entity)
        {
            WriteEvent(1049, operation, entity);
        }

        /// <summary>
        /// This wrapper forwards the operation name and the entity's ToString to event 1049.
        /// </summary>
        [NonEvent]
        public void TimeRangeIsNotSpecified(IEntity entity, Operation operation)
        {
            TimeRangeIsNotSpecified(operation.ToString(), entity?.ToString());
        }

        /// <summary>
        /// The operation is the only field; there is no [NonEvent] wrapper.
        /// </summary>
        [Event(1050, Message = "[{0}] Consignment invoices are not allowed.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void ConsignmentInvoicesAreNotAllowed(string operation)
        {
            WriteEvent(1050, operation);
        }

        /// <summary>
        /// {1} names the field the caller tried to change, {2} the order and {3} its state, all as
        /// strings.
        /// </summary>
        [Event(1051, Message = "[{0}] Cannot change {1} when order {2} is in state {3}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void CannotChangeOrderInState(string operation, string field, string entity, string entityState)
        {
            WriteEvent(1051, operation, field, entity, entityState);
        }

        /// <summary>
        /// The wrapper takes the entity first but passes the operation first, so the arguments are
        /// rearranged to match the event.
        /// </summary>
        [NonEvent]
        public void CannotChangeOrderInState(IEntity entity, Operation operation, string field, string entityState)
        {
            CannotChangeOrderInState(operation.ToString(), field, entity?.ToString(), entityState);
        }

        /// <summary>
        /// The message uses {1} before {0}, so the existing stock id is the second parameter even
        /// though it appears first in the text.
        /// </summary>
        [Event(1052, Message = "Stock '{1}' is already assigned to the scheduled script '{0}' conflicting with new assignment to stock '{2}'. ", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OnlyOneStockCanBeAssignedToScheduledScript(string scheduledScriptId, string existingStockId, string newStockId)
        {
            // There is no [NonEvent] wrapper; all three ids arrive as strings from the caller.
            WriteEvent(1052, scheduledScriptId, existingStockId, newStockId);
        }

        /// <summary>
        /// The message names the item ({1}) before the order ({0}). Keep the parameter order if the
        /// text is edited.
        /// </summary>
        [Event(1054, Message = "Adding order item {1} to order {0} failed because there is not assignment to device {2} for the item.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderItemMustHaveADeviceAssignmentToSelectedDevice(string order, string orderItem, string deviceId)
        {
            WriteEvent(1054, order, orderItem, deviceId);
        }

        [NonEvent]
        public void OrderItemMustHaveADeviceAssignmentToSelectedDevice(Order order, OrderItemModelBase orderItem)
        {
            // The device id is taken from the order item, not from the order.
            OrderItemMustHaveADeviceAssignmentToSelectedDevice(order?.ToString(), orderItem?.ToString(), orderItem?.DeviceId);
        }

        /// <summary>
        /// {1} is an item id and {2} the order item's text, not the order itself.
        /// </summary>
        [Event(1055, Message = "[{0}] Cannot add assembly '{1}' to order '{2}'.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void CannotAddAssemblyToOrder(string operation, string itemId, string order)
        {
            WriteEvent(1055, operation, itemId, order);
        }

        [NonEvent]
        public void CannotAddAssemblyToOrder(Operation operation, string itemId, PurchaseOrderItem orderItem)
        {
            // orderItem must be non-null; ToString is called on it directly. The ServiceListItem
            // overload below follows the same rule.
            CannotAddAssemblyToOrder(operation.ToString(), itemId, orderItem.ToString());
        }

        /// <summary>
        /// Same as the PurchaseOrderItem overload, but for a service list item.
        /// </summary>
        [NonEvent]
        public void CannotAddAssemblyToOrder(Operation operation, string itemId, ServiceListItem orderItem)
        {
            CannotAddAssemblyToOrder(operation.ToString(), itemId, orderItem.ToString());
        }

        [Event(1056,
            Message = "{0}/[{1}] Transfer demands are available only for purchase order scripts ({2}).", Level = EventLevel.Warning,
            Task = EventTask.Type)]
        public void TransferDemandsAreAvailableOnlyForPurchaseOrderScripts(int customerId, string operation, string scriptName)
        {
            // customerId is supplied by the caller here, unlike Failure(Exception), which reads it
            // from the thread principal.
            WriteEvent(1056, customerId, operation, scriptName);
        }

        /// <summary>
        /// The same layout as 1056: customer id, operation, then script name.
        /// </summary>
        [Event(1057,
            Message = "{0}/[{1}] Transfer demands are available only for advanced installation level ({2}).", Level = EventLevel.Warning,
            Task = EventTask.Type)]
        public void TransferDemandsAreAvailableOnlyForAdvancedInstallationLevel(int customerId, string operation, string scriptName)
        {
            WriteEvent(1057, customerId, operation, scriptName);
        }

        /// <summary>
        /// Both ids are strings passed through unchanged; there is no wrapper.
        /// </summary>
        [Event(1058, Message = "[{0}] item '{1}' is already in the list (order '{2}').", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void ItemAlreadyInTheList(string operation, string itemid, string orderid)
        {
            WriteEvent(1058, operation, itemid, orderid);
        }

        /// <summary>
        /// The weekly days themselves are not in the payload, only the operation and the script
        /// name.
        /// </summary>
        [Event(1059, Message = "[{0}] Weekly repeat interval is not allowed without days ({1}).", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void ReportScheduleRepeatWeeklyWithNoDay(string operation, string scriptName)
        {
            WriteEvent(1059, operation, scriptName);
        }

        /// <summary>
        /// {3} names the kind of entity, so one event covers both orders and scheduled scripts. {2}
        /// is the caller's text naming what the email content needs.
        /// </summary>
        [Event(1060, Message = "[{0}] Send options custom email content for {3} {1} requires {2}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void CustomEmailMessage(string operation, string order, string message, string entityType)
        {
            WriteEvent(1060, operation, order, message, entityType);
        }

        [NonEvent]
        public void CustomEmailMessage(Order entity, string message, Operation operation)
        {
            // The literal fills {3}, which the message places before {1}. For example, operation
            // Add, order "PO-1" and message "subject" render "[Add] Send options custom email
            // content for order PO-1 requires subject."
            CustomEmailMessage(operation.ToString(), entity?.ToString(), message, "order");
        }

        [NonEvent]
        public void CustomEmailMessage(ScheduledScript entity, string message, Operation operation)
        {
            // The same event 1060 as the order overload; only the {3} literal tells the two cases
            // apart.
            CustomEmailMessage(operation.ToString(), entity?.ToString(), message, "scheduled script");
        }

        /// <summary>
        /// The int-string-int call matches a typed WriteEvent overload, so no params array is
        /// built.
        /// </summary>
        [Event(1061, Message = "[{0}] Quantity max value limit {2} is exceeded with value {1}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void QuantityMustBeLessOrEqualToMaxValue(string operation, int quantity, int maxQuantity)
        {
            // The quantities stay ints, so consumers get numeric fields. For example, operation
            // Update, quantity 120 and maximum 100 render "[Update] Quantity max value limit 100
            // is exceeded with value 120."
            WriteEvent(1061, operation, quantity, maxQuantity);
        }

        /// <summary>
        /// A two-string event with no wrapper; the duplicate name fills {1}.
        /// </summary>
        [Event(1062, Message = "[{0}] Scheduled script with same name [{1}] already exist.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void ScheduledScriptWithSameNameAlreadyExist(string operation, string name)
        {
            WriteEvent(1062, operation, name);
        }

        /// <summary>
        /// {2} holds only the order's stock id; the item's own stock id is not written.
        /// </summary>
        [Event(1063, Message = "[{0}] order item ({1}) must have the same stock id ({2}) as the order.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void StockIdInOrderItemMustBeTheSameAsStockIdInOrder(string operation, string orderItem, string stockIdInOrder)
        {
            WriteEvent(1063, operation, orderItem, stockIdInOrder);
        }

        [NonEvent]
        public void StockIdInOrderItemMustBeTheSameAsStockIdInOrder(OrderItemModelBase item, Order order, Operation operation)
        {
            // Both item and order must be non-null; only the order's stock id is logged, not the
            // item's.
            StockIdInOrderItemMustBeTheSameAsStockIdInOrder(operation.ToString(), item.ToString(), order.StockId);
        }

        /// <summary>
        /// This group of events separates customer and operation with ": " rather than "/".
        /// </summary>
        [Event(1064, Message = "{0}: [{1}] No possible to receive and cancel all reamining quantities in the same time for order item '{2}'", Level = EventLevel.Warning,
        Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void UnableToReceiveAndCancelAllRemainingQuantitiesInSameTime(int customerId, string operation, string orderItem)
        {
            WriteEvent(1064, customerId, operation, orderItem);
        }

        /// <summary>
        /// A null order item gives an empty {2}.
        /// </summary>
        [NonEvent]
        public void UnableToReceiveAndCancelAllRemainingQuantitiesInSameTime(int customerId, Operation operation, PurchaseOrderItem orderItem)
        {
            UnableToReceiveAndCancelAllRemainingQuantitiesInSameTime(customerId, operation.ToString(), orderItem?.ToString());
        }

        /// <summary>
        /// The quantity itself is not written; only the item text identifies the line.
        /// </summary>
        [Event(1065, Message = "{0}: [{1}] Purchased quantity must be greater than zero for '{2}'", Level = EventLevel.Warning,
        Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void PurchasedQuantityMustBeGreaterThanZero(int customerId, string operation, string orderItem)
        {
            WriteEvent(1065, customerId, operation, orderItem);
        }

        /// <summary>
        /// Any OrderItemModelBase is accepted here, not just purchase order items.
        /// </summary>
        [NonEvent]
        public void PurchasedQuantityMustBeGreaterThanZero(int customerId, Operation operation, OrderItemModelBase orderItem)
        {
            PurchasedQuantityMustBeGreaterThanZero(customerId, operation.ToString(), orderItem?.ToString());
        }

        /// <summary>
        /// The scrap counterpart of 1064, with the same three fields.
        /// </summary>
        [Event(1066, Message = "{0}: [{1}] No possible to receive and scrap all reamining quantities in the same time for order item '{2}'", Level = EventLevel.Warning,
        Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void UnableToReceiveAndScrapAllRemainingQuantitiesInSameTime(int customerId, string operation, string orderItem)
        {
            WriteEvent(1066, customerId, operation, orderItem);
        }

        /// <summary>
        /// This wrapper takes a ServiceListItem, while 1064 takes a PurchaseOrderItem.
        /// </summary>
        [NonEvent]
        public void UnableToReceiveAndScrapAllRemainingQuantitiesInSameTime(int customerId, Operation operation, ServiceListItem orderItem)
        {
            UnableToReceiveAndScrapAllRemainingQuantitiesInSameTime(customerId, operation.ToString(), orderItem?.ToString());
        }

        /// <summary>
        /// {2} is the prefix and {1} the entity, so the rendered text names the prefix first.
        /// </summary>
        [Event(1067, Message = "[{0}] order ID prefix '{2}' is too long in entity {1}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderIdPrefixTooLong(string operation, string entity, string orderIdPrefix)
        {
            WriteEvent(1067, operation, entity, orderIdPrefix);
        }

        /// <summary>
        /// The same layout as 1067, with {1} described as an order in the message.
        /// </summary>
        [Event(1068, Message = "[{0}] order ID prefix '{2}' contains invalid characters in order {1}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderIdPrefixHasInvalidCharacter(string operation, string order, string orderIdPrefix)
        {
            WriteEvent(1068, operation, order, orderIdPrefix);
        }

        [NonEvent]
        public void OrderIdPrefixTooLong(string orderIdPrefix, string entity, Operation operation)
        {
            // The parameters arrive as (prefix, entity, operation) but the event takes (operation,
            // entity, prefix). All three are strings, so swapping them here would still compile
            // and would put each value in the wrong field of the message.
            OrderIdPrefixTooLong(operation.ToString(), entity, orderIdPrefix);
        }

        /// <summary>
        /// This wrapper reorders the arguments like the one above: the prefix given first fills
        /// {2}.
        /// </summary>
        [NonEvent]
        public void OrderIdPrefixHasInvalidCharacter(string orderIdPrefix, string entity, Operation operation)
        {
            OrderIdPrefixHasInvalidCharacter(operation.ToString(), entity, orderIdPrefix);
        }

        /// <summary>
        /// The pick list counterpart of 1056, with the same three fields.
        /// </summary>
        [Event(1070,
            Message = "{0}/[{1}] PickList demands are available only for purchase order scripts ({2}).", Level = EventLevel.Warning,
            Task = EventTask.Type)]
        public void PickListDemandsAreAvailableOnlyForPurchaseOrderScripts(int customerId, string operation, string scriptName)
        {
            WriteEvent(1070, customerId, operation, scriptName);
        }

        /// <summary>
        /// Tagged GeneralError rather than InvalidInput. "never" is fixed message text; this method
        /// only reports the fallback and changes nothing on the script.
        /// </summary>
        [Event(1071,
            Message = "{0}/Scheduled script '{1}' cannot be migrated to cron expression: '{2}', setting as 'never'.", Level = EventLevel.Warning,
            Tags = EventTags.GeneralError, Task = EventTask.Type)]
        public void ScheduledScriptCannotBeMigratedToCronExpression(int customerId, string scheduledScript, string error)
        {
            WriteEvent(1071, customerId, scheduledScript, error);
        }

        /// <summary>
        /// customerId is an int, so it stays a numeric payload field.
        /// </summary>
        [Event(1072, Message = "{0}: [{1}] Quantity units are missing in order item '{2}'.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void MissingQuantityUnits(int customerId, string operation, string orderItem)
        {
            WriteEvent(1072, customerId, operation, orderItem);
        }

        /// <summary>
        /// A null item gives an empty {2} rather than throwing.
        /// </summary>
        [NonEvent]
        public void MissingQuantityUnits(int customerId, Operation operation, PurchaseOrderItem orderItem)
        {
            MissingQuantityUnits(customerId, operation.ToString(), orderItem?.ToString());
        }

        /// <summary>
        /// Six fields, with the quantity kept as an int. For example, quantity 7 with ratio "5"
        /// renders "... value '7' is not valid for purchase UOM ratio '5' ...".
        /// </summary>
        [Event(1073, Message = @"{0}: [{1}] '{2}' value '{3}' is not valid for purchase UOM ratio '{4}' for order item '{5}'.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void IncorrectQuantityForRatio(int customerId, string operation, string quantityName, int quantity, string ratio, string orderItem)
        {
            WriteEvent(1073, customerId, operation, quantityName, quantity, ratio, orderItem);
        }

        [NonEvent]
        public void IncorrectQuantityForRatio(int customerId, Operation operation, string quantityName, int quantity, PurchaseOrderItem orderItem)
        {
            // Units may be null, which gives a null ratio. orderItem itself must be non-null
            // because ToString is called on it directly.
            IncorrectQuantityForRatio(customerId, operation.ToString(), quantityName, quantity, orderItem.Units?.ToString(), orderItem.ToString());
        }

        /// <summary>
        /// As in 1008, {1} is the order and {2} the received quantity; {3} is the restocked
        /// quantity, all as strings.
        /// </summary>
        [Event(1074, Message = "[{0}]Received quantity {2} for order {1} must be greater or equal than restocked quantity {3}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void ReceivedQuantityMustBeGreaterThanRestockedQuantity(string operation, string purchaseOrder, string receivedQuantity, string restockedQuantity)
        {
            WriteEvent(1074, operation, purchaseOrder, receivedQuantity, restockedQuantity);
        }

        /// <summary>
        /// {2} is the ship-to id and {1} the entity text, passed as a string by the caller.
        /// </summary>
        [Event(1075, Message = "[{0}] Custom Ship to ID '{2}' is too long in entity {1}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderCustomShipToIdTooLong(string operation, string entity, string shipToId)
        {
            WriteEvent(1075, operation, entity, shipToId);
        }

        /// <summary>
        /// Only the operation and entity are written, since there is no id to show.
        /// </summary>
        [Event(1076, Message = "[{0}] Custom Ship to ID has to be defined if hasCustomShipToID is set in entity {1}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderCustomShipToIdMissing(string operation, string entity)
        {
            WriteEvent(1076, operation, entity);
        }

        /// <summary>
        /// The entity is already a string here, so it is passed through without ToString.
        /// </summary>
        [NonEvent]
        public void OrderCustomShipToIdMissing(string entity, Operation operation)
        {
            OrderCustomShipToIdMissing(operation.ToString(), entity);
        }

        [NonEvent]
        public void OrderCustomShipToIdTooLong(string shipToId, string entity, Operation operation)
        {
            // Same reordering as the order ID prefix wrappers: the ship-to id comes first here but
            // fills {2} of event 1075. Being all strings, a swap compiles silently.
            OrderCustomShipToIdTooLong(operation.ToString(), entity, shipToId);
        }

        /// <summary>
        /// The adding counterpart of 1045, with the template text as the only field.
        /// </summary>
        [Event(1077, Message = "Adding of the new order template ({0}) is not allowed.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void AddingOfTheOrderTemplateIsNotAllowed(string orderTemplate)
        {
            WriteEvent(1077, orderTemplate);
        }

        /// <summary>
        /// A null template gives an empty {0}.
        /// </summary>
        [NonEvent]
        public void AddingOfTheOrderTemplateIsNotAllowed(OrderTemplate newTemplate)
        {
            AddingOfTheOrderTemplateIsNotAllowed(newTemplate?.ToString());
        }

        /// <summary>
        /// This event sets no Level, Tags or Task, unlike its neighbours.
        /// </summary>
        [Event(1078, Message = "{0}/Item [{1}] scrapped quantity must be less or equal to quantity picked subtracted by quantity received.")]
        public void ScrappedQuantityHigherThanPickedQuantitySubReceivedQuantity(int customerId, string entity)
        {
            // The int-string call matches a typed WriteEvent overload.
            WriteEvent(1078, customerId, entity);
        }

        /// <summary>
        /// The message names the items {2} before the order id {1}. serialItems is one string, so
        /// any list of serial numbers arrives already joined by the caller.
        /// </summary>
        [Event(1079, Message = "{0}: Status of serialized item instances '{2}' on order id '{1}' cannot be set to {3}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void SerializedInstancesNotUpdated(int customerId, string serviceListId, string serialItems, string status)
        {
            WriteEvent(1079, customerId, serviceListId, serialItems, status);
        }

        /// <summary>
        /// The same layout as 1075, for a custom customer number.
        /// </summary>
        [Event(1081, Message = "[{0}] Custom Customer Number '{2}' is too long in entity {1}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderCustomCustomerNumberTooLong(string operation, string entity, string customerNumber)
        {
            WriteEvent(1081, operation, entity, customerNumber);
        }

        /// <summary>
        /// The counterpart of 1076, for a missing custom customer number.
        /// </summary>
        [Event(1082, Message = "[{0}] Custom Customer Number has to be defined if hasCustomCustomerNumber is set in entity {1}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderCustomCustomerNumberMissing(string operation, string entity)
        {
            WriteEvent(1082, operation, entity);
        }

        /// <summary>
        /// The entity string is passed through as given; only the operation is converted.
        /// </summary>
        [NonEvent]
        public void OrderCustomCustomerNumberMissing(string entity, Operation operation)
        {
            OrderCustomCustomerNumberMissing(operation.ToString(), entity);
        }

        [NonEvent]
        public void OrderCustomCustomerNumberTooLong(string shipToId, string entity, Operation operation)
        {
            // The first parameter carries the customer number value that fills {2} of event 1081.
            // Its position differs from the event's parameter order, as in the ship-to wrappers.
            OrderCustomCustomerNumberTooLong(operation.ToString(), entity, shipToId);
        }

        /// <summary>
        /// {3} receives the status as text, so consumers compare names, not numbers.
        /// </summary>
        [Event(1083, Message = "{0}/[{1}] Order {2} to be created must have New or Suggested status, but status is {3}.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderToBeCreatedMustHaveNewOrSuggestedStatus(int customerId, string operation, string entity, string status)
        {
            WriteEvent(1083, customerId, operation, entity, status);
        }

        /// <summary>
        /// customerId leads the payload, as in all of the int-keyed events that follow.
        /// </summary>
        [Event(1084, Message = "{0}/[{1}] Order {2} type cannot be set to None.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderTypeNoneIsNotAllowed(int customerId, string operation, string entity)
        {
            WriteEvent(1084, customerId, operation, entity);
        }

        [NonEvent]
        public void OrderToBeCreatedMustHaveNewOrSuggestedStatus(int customerId, Order entity, Operation operation)
        {
            // The ?. covers the whole chain, so a null entity gives a null status instead of
            // throwing.
            OrderToBeCreatedMustHaveNewOrSuggestedStatus(customerId, operation.ToString(), entity?.ToString(), entity?.Status.ToString());
        }

        /// <summary>
        /// A null order gives an empty {2}.
        /// </summary>
        [NonEvent]
        public void OrderTypeNoneIsNotAllowed(int customerId, Order entity, Operation operation)
        {
            OrderTypeNoneIsNotAllowed(customerId, operation.ToString(), entity?.ToString());
        }

        /// <summary>
        /// {3} is the name of the dependency whose identification failed, passed through unchanged.
        /// </summary>
        [Event(1085, Message = "{0}/[{1}] {2} {3} identification is invalid.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void InvalidDependencyIdentification(int customerId, string operation, string entity, string dependecyName)
        {
            WriteEvent(1085, customerId, operation, entity, dependecyName);
        }

        /// <summary>
        /// This wrapper accepts any Entity, and its ToString supplies {2}.
        /// </summary>
        [NonEvent]
        public void InvalidDependencyIdentification(int customerId, Entity entity, Operation operation, string dependencyName)
        {
            InvalidDependencyIdentification(customerId, operation.ToString(), entity?.ToString(), dependencyName);
        }

        /// <summary>
        /// {1} is a type name and {2} the entity text, so the message reads type, entity, property.
        /// </summary>
        [Event(1086, Message = "{0}/ {1} {2} {3} cannot be set or changed.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void EntityPropertyCannotBeSetOrChanged(int customerId, string entityType, string entity, string property)
        {
            WriteEvent(1086, customerId, entityType, entity, property);
        }

        [NonEvent]
        public void EntityPropertyCannotBeSetOrChanged(int customerId, Entity entity, string property)
        {
            // This logs the runtime type name, so a subclass reports its own name. "Entity" is
            // used only when entity is null.
            EntityPropertyCannotBeSetOrChanged(customerId, entity?.GetType().Name ?? "Entity", entity?.ToString(), property);
        }

        /// <summary>
        /// The only text field is the item; neither vendor is written.
        /// </summary>
        [Event(1088, Message = "{0}/ Order item {1} item vendor and order vendor does not match.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void ItemVendorAndOrderVendorMustMatch(int customerId, string entity)
        {
            WriteEvent(1088, customerId, entity);
        }

        /// <summary>
        /// The parameter is any Entity, despite the order item message.
        /// </summary>
        [NonEvent]
        public void ItemVendorAndOrderVendorMustMatch(int customerId, Entity orderItem)
        {
            ItemVendorAndOrderVendorMustMatch(customerId, orderItem?.ToString());
        }

        /// <summary>
        /// {2} is the type name and {3} the entity text. The stock and device ids are not in the
        /// payload.
        /// </summary>
        [Event(1089, Message = "{0}/[{1}] {2} {3} has invalid stockId and deviceId combination.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void InvalidOrderStockDeviceCombination(int customerId, string operation, string entityType, string entity)
        {
            WriteEvent(1089, customerId, operation, entityType, entity);
        }

        [NonEvent]
        public void InvalidOrderStockDeviceCombination(int customerId, Entity entity, Operation operation)
        {
            // As in 1086, the runtime type name fills {2}, with "Entity" used only for a null
            // entity.
            InvalidOrderStockDeviceCombination(customerId, operation.ToString(), entity?.GetType().Name ?? "Entity", entity?.ToString());
        }

        /// <summary>
        /// Events 1090 to 1098 share the layout of customer id plus the order item text; only the
        /// message differs.
        /// </summary>
        [Event(1090, Message = "{0}/[Update] Order item {1} orderId property cannot be updated.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderIdCannotBeChanged(int customerId, string entity)
        {
            WriteEvent(1090, customerId, entity);
        }

        /// <summary>
        /// A null entity gives an empty {1}.
        /// </summary>
        [NonEvent]
        public void OrderIdCannotBeChanged(int customerId, Entity entity)
        {
            OrderIdCannotBeChanged(customerId, entity?.ToString());
        }

        /// <summary>
        /// The invalid itemId value is not written, only the item text.
        /// </summary>
        [Event(1091, Message = "{0}/ Order item {1} itemId property value is not valid.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderItemInvalidItemId(int customerId, string entity)
        {
            WriteEvent(1091, customerId, entity);
        }

        /// <summary>
        /// This wrapper turns the entity into text with ?. and forwards it with the customer id.
        /// </summary>
        [NonEvent]
        public void OrderItemInvalidItemId(int customerId, Entity entity)
        {
            OrderItemInvalidItemId(customerId, entity?.ToString());
        }

        /// <summary>
        /// The status value is not written, only the item text.
        /// </summary>
        [Event(1092, Message = "{0}/ Order item {1} item status is not valid.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderItemInvalidItemStatus(int customerId, string entity)
        {
            WriteEvent(1092, customerId, entity);
        }

        [NonEvent]
        public void OrderItemInvalidItemStatus(int customerId, Entity entity)
        {
            OrderItemInvalidItemStatus(customerId, entity?.ToString());
        }

        /// <summary>
        /// The serial number that was rejected is not in the payload.
        /// </summary>
        [Event(1093, Message = "{0}/ Order item {1} serial number cannot be set. Item is not serialized.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderItemSerialNumberForNonSerializedItem(int customerId, string entity)
        {
            WriteEvent(1093, customerId, entity);
        }

        [NonEvent]
        public void OrderItemSerialNumberForNonSerializedItem(int customerId, Entity entity)
        {
            OrderItemSerialNumberForNonSerializedItem(customerId, entity?.ToString());
        }

        /// <summary>
        /// The quantity that was given is not in the payload.
        /// </summary>
        [Event(1094, Message = "{0}/ Order item {1} TotalQuantity must be set to 1 when item is serialized.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderSerializedItemTotalQuantityMustBeOne(int customerId, string entity)
        {
            WriteEvent(1094, customerId, entity);
        }

        [NonEvent]
        public void OrderSerializedItemTotalQuantityMustBeOne(int customerId, Entity entity)
        {
            OrderSerializedItemTotalQuantityMustBeOne(customerId, entity?.ToString());
        }

        /// <summary>
        /// The payload is the same as the other 109x item events: customer id and item text.
        /// </summary>
        [Event(1095, Message = "{0}/ Order item {1} SerialNumber must be set when item is serialized.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderSerializedItemSerialNumberEmpty(int customerId, string entity)
        {
            WriteEvent(1095, customerId, entity);
        }

        [NonEvent]
        public void OrderSerializedItemSerialNumberEmpty(int customerId, Entity entity)
        {
            OrderSerializedItemSerialNumberEmpty(customerId, entity?.ToString());
        }

        /// <summary>
        /// {2} is the serial number, taken from the item in the wrapper below.
        /// </summary>
        [Event(1096, Message = "{0}/ Order item {1} serial number '{2}' not valid for service.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderItemSerialNumberNotValidForService(int customerId, string entity, string serialNumber)
        {
            WriteEvent(1096, customerId, entity, serialNumber);
        }

        /// <summary>
        /// Both fields use ?., so a null item gives two empty values.
        /// </summary>
        [NonEvent]
        public void OrderItemSerialNumberNotValidForService(int customerId, ServiceListItem entity)
        {
            OrderItemSerialNumberNotValidForService(customerId, entity?.ToString(), entity?.SerialNumber);
        }

        /// <summary>
        /// The same layout as 1096, with a different rule in the message.
        /// </summary>
        [Event(1097, Message = "{0}/ Order item {1} SerialNumber '{2}' is not available for service.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void OrderItemSerialNumberNotForService(int customerId, string entity, string serialNumber)
        {
            WriteEvent(1097, customerId, entity, serialNumber);
        }

        [NonEvent]
        public void OrderItemSerialNumberNotForService(int customerId, ServiceListItem entity)
        {
            OrderItemSerialNumberNotForService(customerId, entity?.ToString(), entity?.SerialNumber);
        }

        /// <summary>
        /// The update counterpart to 1090, about the itemId rather than the orderId.
        /// </summary>
        [Event(1098, Message = "{0}/[Update] Order item {1} itemId property cannot be updated.", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void ItemIdCannotBeChanged(int customerId, string entity)
        {
            WriteEvent(1098, customerId, entity);
        }

        [NonEvent]
        public void ItemIdCannotBeChanged(int customerId, Entity entity)
        {
            ItemIdCannotBeChanged(customerId, entity?.ToString());
        }
        /// <summary>
        /// Tagged GeneralError. The exception arrives as a string, so the caller decides how much
        /// of it, such as a stack trace, ends up in the payload.
        /// </summary>
        [Event(1099, Message = "{0}/ {1} patch operation failed: {2}", Level = EventLevel.Warning,
            Tags = EventTags.GeneralError, Task = EventTask.Type)]
        public void PatchFailed(int customerId, string controllerName, string exception)
        {
            WriteEvent(1099, customerId, controllerName, exception);
        }

        /// <summary>
        /// The old and new types are not recorded, only the entity text.
        /// </summary>
        [Event(1100, Message = "{0}/[{1}] cannot change type for existing entity {2}", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void CannotChangeScheduledScriptType(int customerId, string operation, string entity)
        {
            WriteEvent(1100, customerId, operation, entity);
        }

        /// <summary>
        /// A null script gives an empty {2}.
        /// </summary>
        [NonEvent]
        public void CannotChangeScheduledScriptType(int customerId, ScheduledCustomScript entity, Operation operation)
        {
            CannotChangeScheduledScriptType(customerId, operation.ToString(), entity?.ToString());
        }

        /// <summary>
        /// {2} is the unknown label and {3} the entity text.
        /// </summary>
        [Event(1101, Message = "{0}/[{1}] non existing custom field label '{2}' (entity {3})", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void NonExistingCustomField(int customerId, string operation, string label, string entity)
        {
            WriteEvent(1101, customerId, operation, label, entity);
        }

        [NonEvent]
        public void NonExistingCustomField(int customerId, Operation operation, string label, ScheduledCustomScript entity)
        {
            // entity must be non-null; ToString is called on it directly.
            NonExistingCustomField(customerId, operation.ToString(), label, entity.ToString());
        }

        /// <summary>
        /// Only the entity text identifies which script lacks the quantity.
        /// </summary>
        [Event(1102, Message = "{0}/[{1}] minimal quantity is not set for entity {2}", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void InvalidMinimalQuantity(int customerId, string operation, string entity)
        {
            WriteEvent(1102, customerId, operation, entity);
        }

        /// <summary>
        /// Five fields after the customer id: operation, rule name, rule value and entity text.
        /// </summary>
        [Event(1103, Message = "{0}/[{1}] invalid '{2}' rule value '{3}' for entity {4}", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void InvalidScriptRule(int customerId, string operation, string rule, string value, string entity)
        {
            WriteEvent(1103, customerId, operation, rule, value, entity);
        }

        [NonEvent]
        public void InvalidScriptRule(int customerId, Operation operation, string rule, string value, ScheduledCustomScript entity)
        {
            // entity must be non-null; ToString is called on it directly.
            InvalidScriptRule(customerId, operation.ToString(), rule, value, entity.ToString());
        }

        [NonEvent]
        public void InvalidMinimalQuantity(int customerId, Operation operation, ScheduledCustomScript entity)
        {
            // entity must be non-null; ToString is called on it directly.
            InvalidMinimalQuantity(customerId, operation.ToString(), entity.ToString());
        }

        /// <summary>
        /// {2} is the script name and {3} a caller-supplied description of the interval.
        /// </summary>
        [Event(1104, Message = "{0}/[{1}] repeat interval is not valid ({2}: {3}).", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void IncorrectScheduleRepeatType(int customerId, string operation, string scriptName, string description)
        {
            WriteEvent(1104, customerId, operation, scriptName, description);
        }

        /// <summary>
        /// The name itself is in {2}, so a consumer can see how long it was.
        /// </summary>
        [Event(1105, Message = "{0}/[{1}] name is too long ({2}).", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void ScheduledScriptNameTooLong(int customerId, string operation, string script)
        {
            WriteEvent(1105, customerId, operation, script);
        }

        /// <summary>
        /// {2} is the reference value and {3} the entity text.
        /// </summary>
        [Event(1106, Message = "{0}/[{1}] Line reference '{2}' is too long ({3}).", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void LineReferenceTooLong(int customerId, string operation, string reference, string entity)
        {
            WriteEvent(1106, customerId, operation, reference, entity);
        }

        /// <summary>
        /// entity must be non-null, because LineReference is read from it directly before anything
        /// else.
        /// </summary>
        [NonEvent]
        public void LineReferenceTooLong(int customerId, Operation operation, OrderItemModelBase entity)
        {
            LineReferenceTooLong(customerId, operation.ToString(), entity.LineReference, entity?.ToString());
        }

        /// <summary>
        /// {3} is a composed order description, as the wrapper below builds it, not just an id.
        /// </summary>
        [Event(1107, Message = "{0}/[{1}] Line reference cannot be changed ({2}, {3}).", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void LineReferenceCannotBeChanged(int customerId, string operation, string entity, string order)
        {
            WriteEvent(1107, customerId, operation, entity, order);
        }

        [NonEvent]
        public void LineReferenceCannotBeChanged(int customerId, Operation operation, OrderItemModelBase entity, Order order)
        {
            // Builds one string from the order. For example, order id 17 in status New gives
            // "order:17, orderStatus:New". Both entity and order must be non-null.
            LineReferenceCannotBeChanged(customerId, operation.ToString(), entity.ToString(), $"order:{order.OrderId}, orderStatus:{order.Status}");
        }

        /// <summary>
        /// {2} and {3} are the former and new UOM strings; {4} is the order item text.
        /// </summary>
        [Event(1108, Message = "{0}:[{1}] Cannot create new order item with same itemId if purchase UOM is changed (former UOM='{2}', new UOM='{3}') ('{4}').", Level = EventLevel.Warning,
            Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void IncorrectPurchaseUOM(int customerId, string operation, string uomExisting, string uomNew, string orderItem)
        {
            WriteEvent(1108, customerId, operation, uomExisting, uomNew, orderItem);
        }

        [NonEvent]
        public void IncorrectPurchaseUOM(int customerId, Operation operation, string uomExisting, string uomNew, PurchaseOrderItem orderItem)
        {
            // orderItem must be non-null. The UOM strings are passed through unchanged, including
            // null.
            IncorrectPurchaseUOM(customerId, operation.ToString(), uomExisting, uomNew, orderItem.ToString());
        }

        /// <summary>
        /// Five fields after the customer id; the custom field id is the last one.
        /// </summary>
        [Event(1109,
            Message = "{0}/[{1}] custom field type '{2}' for scheduled custom script filter is not allowed (entity {3}, customField id '{4}')",
            Level = EventLevel.Warning, Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void CustomFieldTypeNotAllowed(int customerId, string operation, string typeName, string entity, string customField)
        {
            WriteEvent(1109, customerId, operation, typeName, entity, customField);
        }

        /// <summary>
        /// No customerId field, unlike the events just above. There is no wrapper, so the caller
        /// supplies the operation string.
        /// </summary>
        [Event(1110, Message =
            "[{0}] Cannot delete stock scheduled script assignment for stock '{1}' because of existing device relation (scheduled script {2}).",
            Level = EventLevel.Warning, Tags = EventTags.InvalidInput, Task = EventTask.Type)]
        public void CannotDeleteStockScheduledScriptAssignment(string operation, string stockId, string scheduledScriptId)
        {
            WriteEvent(1110, operation, stockId, scheduledScriptId);
        }
    }
}
