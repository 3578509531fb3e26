/*
 * Defines one process-wide EventSource named "TorvaNia-AccessControl-Events" that the access
 * control module uses to write structured trace events: module start-up, SignalR activity,
 * customer provisioning and licensing, and validation failures on users, groups, keys and API
 * settings. Callers get the instance from the static Log property, which builds it lazily, and the
 * constructor passes that instance to LogListener before any event is written through it. Each
 * [Event] method passes its id and arguments to WriteEvent. [NonEvent] overloads of the same name
 * first turn domain objects, exceptions and Operation values into strings, then call the matching
 * event method. In each attribute, the event id, the message placeholders and the parameter order
 * must stay in step with the WriteEvent call below it.
 */
using System;
using System.Diagnostics.Tracing;
using System.Security.Principal;
using System.Threading;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using Eldatix.TorvaNia.Security;
using static TorvaNia.Infrastructure.Logging.StorageEventListener;

namespace Eldatix.TorvaNia.AccessControl.Crosscutting
{
    /// <summary>
    /// The class is an EventSource and also implements the three logging interfaces, so code
    /// written against those interfaces writes into the same named source. The constructor is
    /// protected, so instances are built only by the Lazy factory here or by a derived class; other
    /// code gets the shared instance from Log.
    /// </summary>
    public class AccessControlEventSource : EventSource, IEventSource, IFailureEventSource, ISignalrEventSource
    {
        /// <summary>
        /// This is called to initiate access control event source.
        /// </summary>
        protected AccessControlEventSource() : base("TorvaNia-AccessControl-Events")
        {
            // Registration runs inside the constructor, so it happens once for each constructed
            // instance; when Log is the only way in, that is once, on first access, before any
            // event can be written through this instance.
            LogListener.RegisterEvents(this);
        }

        /// <summary>
        /// The true argument makes the Lazy thread-safe: if several threads read Log at the same
        /// time, the factory still runs once and all of them get the same instance, so only one
        /// registration with LogListener takes place.
        /// </summary>
        static readonly Lazy<AccessControlEventSource> Instance = new Lazy<AccessControlEventSource>(() => new AccessControlEventSource(), true);

        public static AccessControlEventSource Log
        {
            // The first read runs the factory and therefore the constructor; later reads return
            // the instance already built.
            get { return Instance.Value; }
        }

        /// <summary>
        /// The override is empty, so none of EventSource's own disposal code runs; a Dispose call
        /// on this class leaves the instance as it was for the callers still using Log.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }


        /// <summary>
        /// Id 32001 is kept apart from the numbered groups below. The attribute id and the first
        /// WriteEvent argument must be the same value, or the event is reported under the wrong
        /// definition.
        /// </summary>
        [Event(32001, Message = "{0}", Level = EventLevel.Warning)]
        public void ConcurrencyConflict(string message)
        {
            // The whole message is the only payload value, and the "{0}" template shows it
            // unchanged.
            WriteEvent(32001, message);
        }

        /// <summary>
        /// Ids 1 and 2 mark the start and the end of module start-up. They carry no payload, so the
        /// fixed Message text is the whole record.
        /// </summary>
        [Event(1, Message = "Access control module starting", Level = EventLevel.Informational)]
        public void AccessControlModuleStarting()
        {
            WriteEvent(1);
        }

        [Event(2, Message = "Access control module started", Level = EventLevel.Informational)]
        public void AccessControlModuleStarted()
        {
            WriteEvent(2);
        }

        /// <summary>
        /// This is the string form of the failure event. The Failure(Exception) overload below
        /// builds its text and then calls this method, so both overloads appear as event 3 at Error
        /// level.
        /// </summary>
        [Event(3, Message = "{0}", Level = EventLevel.Error)]
        public void Failure(string message)
        {
            WriteEvent(3, message);
        }

        /// <summary>
        /// SignalR events 4 to 6 carry no payload; only the event id tells connect, disconnect and
        /// finished synchronization apart.
        /// </summary>
        [Event(4, Message = "SignalR client connected", Level = EventLevel.Informational)]
        public void SignalrClientConnected()
        {
            WriteEvent(4);
        }

        [Event(5, Message = "SignalR client disconnected", Level = EventLevel.Informational)]
        public void SignalrClientDisconnected()
        {
            WriteEvent(5);
        }

        [Event(6, Message = "SignalR synchronization complete message published", Level = EventLevel.Informational)]
        public void SignalrSynchronizationComplete()
        {
            WriteEvent(6);
        }

        /// <summary>
        /// Frontend errors are logged at Error level with Task and Tags values cast from plain
        /// integers. The same Task value 2 is also used by the customer offline, trial expiry and
        /// user key events further down, so a listener that filters by task receives them together.
        /// </summary>
        [Event(7, Message = "Error reported from the frontend: {0}.", Level = EventLevel.Error,
            Task = (EventTask)2, Tags = (EventTags)4)]
        public void FrontEndError(string errorMessage)
        {
            WriteEvent(7, errorMessage);
        }

        /// <summary>
        /// Verbose is the lowest level, so this event reaches only listeners that enabled the
        /// source at Verbose. The four parameters fill placeholders {0} to {3} in the order they
        /// are declared.
        /// </summary>
        [Event(8, Message = "{0}/{1}: Web request '{2}' non-critical: {3}", Level = EventLevel.Verbose)]
        public void WebRequestFailure(int customerId, string userName, string address, string message)
        {
            // EventSource has no dedicated WriteEvent overload for an int followed by three
            // strings, so this call uses the params object[] form, which boxes the customer id.
            WriteEvent(8, customerId, userName, address, message);
        }

        [NonEvent]
        public void WebRequestFailure(int customerId, string userName, string address, Exception exception)
        {
            // If the exception is null, the null-conditional stops before Message is read and the
            // event method gets a null message; nothing is thrown here.
            WebRequestFailure(customerId, userName, address, (exception?.Message));
        }

        /// <summary>
        /// [NonEvent] keeps this overload out of the event manifest, because event payloads must be
        /// primitives or strings. It turns the exception into text and writes it as event 3.
        /// </summary>
        [NonEvent]
        public void Failure(Exception exception)
        {
            // The principal is taken from the current thread, so the customer and user recorded
            // belong to whatever identity is attached to the calling thread when Failure is
            // called.
            IPrincipal principal = Thread.CurrentPrincipal;
            // The bool result is ignored: whatever value the out parameter holds after the call is
            // logged, even when no customer id was found.
            principal.TryGetCustomerId(out int customerId);
            string userName = principal.GetUserName();
            // The text has the form customerId/userName:exception. For customer 42 and user
            // "admin" it reads "42/admin:" followed by Exception.ToString(), which includes the
            // exception type, message and stack trace; a null exception adds empty text.
            Failure($"{customerId}/{userName}:{exception}");
        }

        /// <summary>
        /// Ids 101 to 117 report customer provisioning and licensing outcomes. Each is at
        /// Informational or Warning level and carries at most three values.
        /// </summary>
        [Event(101, Message = "Customer existence check disabled for azure installations.",
            Level = EventLevel.Informational)]
        public void CustomerCheckExistenceNotValidForAzureInstallations()
        {
            WriteEvent(101);
        }

        [Event(102, Message = "Customer already exists in the database, no need to download from Management Portal.",
            Level = EventLevel.Informational)]
        public void CustomerAlreadyExistsInTheDatabase()
        {
            WriteEvent(102);
        }

        /// <summary>
        /// Here the customer id is an int, while events 113 and 114 take it as a string; callers
        /// must pass the type that each event method declares.
        /// </summary>
        [Event(103, Message = "Getting customer of id {0} from the Management Portal failed.",
            Level = EventLevel.Warning)]
        public void GettingCustomerFromManagementPortalFailed(int id)
        {
            WriteEvent(103, id);
        }

        [Event(104,
            Message = "Default debug customer0 is not created for non on-premise debug setups.",
            Level = EventLevel.Informational)]
        public void DefaultCustomerIsNotCreatedInDebugCloudEnvironment()
        {
            WriteEvent(104);
        }

        /// <summary>
        /// The parameter named exception is a string, so callers must turn the exception into text
        /// before the call, because an event payload cannot be an Exception object.
        /// </summary>
        [Event(105, Message = "{0}/User '{1}' cannot be synchronized to Trajectory: {2}", Level = EventLevel.Warning)]
        public void UserCannotBeSynchronizedToTrajectory(int customerId, string userName, string exception)
        {
            WriteEvent(105, customerId, userName, exception);
        }

        [Event(106, Message = "{0}/Notification about invalided user(s) '{1}' failed: {2}", Level = EventLevel.Warning)]
        public void InvalidatedUserNotificationFailed(int customerId, string userName, string exception)
        {
            WriteEvent(106, customerId, userName, exception);
        }

        /// <summary>
        /// Unlike events 105 and 106, this event carries no error text. userNames is a single
        /// string, so the caller must join several user names before the call.
        /// </summary>
        [Event(107, Message = "{0}/Notification about invalidated user(s) '{1}' sent successfully.",
            Level = EventLevel.Informational)]
        public void InvalidatedUserNotified(int customerId, string userNames)
        {
            WriteEvent(107, customerId, userNames);
        }

        [Event(108, Message = "Customer with different secret already exist in the database (shortname = {0}).",
            Level = EventLevel.Warning)]
        public void DifferentCustomerExistInDatabase(string shortname)
        {
            WriteEvent(108, shortname);
        }

        [Event(109, Message = "On-premise customer ({0}) {1} failed.",
            Level = EventLevel.Warning)]
        public void ValidationOfOnPremiseCustomerFails(string shortname, string action)
        {
            WriteEvent(109, shortname, action);
        }

        [Event(110, Message = "{0}/Forcing synchronization of devices for enabled custoemr failed: {1}",
            Level = EventLevel.Warning)]
        public void ForcingSynchronizationFailed(int customerId, string exception)
        {
            WriteEvent(110, customerId, exception);
        }

        [Event(111, Message = "{0}/Customer disabled because license file is not available.",
            Level = EventLevel.Warning)]
        public void CustomerDisabledLicenseNotAvailable(int customerId)
        {
            WriteEvent(111, customerId);
        }

        [Event(112, Message = "{0}/Customer disabled because license file is invalid.",
            Level = EventLevel.Warning)]
        public void CustomerDisabledLicenseInvalid(int customerId)
        {
            WriteEvent(112, customerId);
        }

        /// <summary>
        /// Event 113 takes the customer id as text and prints it in the same {0}/ prefix that the
        /// int-based events use.
        /// </summary>
        [Event(113, Message = "{0}/Customer license validation failed.",
            Level = EventLevel.Warning)]
        public void CustomerLicenseInvalid(string customerId)
        {
            WriteEvent(113, customerId);
        }

        [Event(114, Message = "Licensed customer '{0}' validation failure: {1}.",
            Level = EventLevel.Warning)]
        public void LicenseValidationError(string customerId, string reason)
        {
            WriteEvent(114, customerId, reason);
        }

        [Event(115, Message = "{0}/On-premise customer is updated from valid license.",
            Level = EventLevel.Informational)]
        public void CustomerUpdatedFromLicense(int customerId)
        {
            WriteEvent(115, customerId);
        }

        [Event(116, Message = "Customer existence check skipped in development mode.",
            Level = EventLevel.Informational)]
        public void CustomerCheckExistenceSkippedInDevelopmentMode()
        {
            WriteEvent(116);
        }

        [Event(117,
            Message = "Default debug customer0 is not created when license is used in development mode.",
            Level = EventLevel.Informational)]
        public void DefaultCustomerIsNotCreatedInDebugWithLicense()
        {
            WriteEvent(117);
        }

        /// <summary>
        /// Ids from 1001 on report validation failures on entities. Most of them take the operation
        /// name first, so the message starts with that name in brackets.
        /// </summary>
        [Event(1001, Message = "[{0} Cannot process null entity.", Level = EventLevel.Warning, Task = (EventTask)1,
            Tags = (EventTags)8)]
        public void CannotProcessNullEntity(string operation)
        {
            WriteEvent(1001, operation);
        }

        [NonEvent]
        public void CannotProcessNullEntity(Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            // Enum ToString gives the member name, or the number for an undefined value, and that
            // text becomes the payload.
            CannotProcessNullEntity(operation.ToString());
        }

        [Event(1002, Message = "[{0}] Cannot add {1} with id={2} because entity with same id already exists.",
            Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)2)]
        public void CannotAddEntityWithNonUniqueId(string operation, string entity, string entityId)
        {
            WriteEvent(1002, operation, entity, entityId);
        }

        [NonEvent]
        public void CannotAddEntityWithNonUniqueId(Eldatix.TorvaNia.Domain.Model.IIdentifyableType entity)
        {
            // The Add operation is fixed here, so this overload fits only add paths. A null entity
            // is logged as null text with a null id instead of throwing.
            CannotAddEntityWithNonUniqueId(Eldatix.TorvaNia.Domain.Model.EventSource.Operation.Add.ToString(), entity?.ToString(), entity?.Id);
        }

        [Event(1003, Message = "[{0}] Cannot modify {1} with id={2} because no entity with such id exists in the system.",
            Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)2)]
        public void CannotModifyNonExistentEntity(string operation, string entity, string entityId)
        {
            WriteEvent(1003, operation, entity, entityId);
        }

        [NonEvent]
        public void CannotModifyNonExistentEntity(Eldatix.TorvaNia.Domain.Model.IIdentifyableType entity, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            // Of the two update-style overloads, this one takes both the text and the id from the
            // entity; the next one has only the id and sends null as the entity text.
            CannotModifyNonExistentEntity(operation.ToString(), entity?.ToString(), entity?.Id);
        }

        [NonEvent]
        public void CannotModifyNonExistentEntity(string entityId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            CannotModifyNonExistentEntity(operation.ToString(), null, entityId);
        }

        /// <summary>
        /// The Message hard-codes [Update] and the payload holds only the entity text, so no
        /// operation name is passed.
        /// </summary>
        [Event(1004, Message = "[Update] The id of the {0} cannot be changed during update.",
            Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)2)]
        public void CannotModifyEntityIdDuringUpdate(string entity)
        {
            WriteEvent(1004, entity);
        }

        [NonEvent]
        public void CannotModifyEntityIdDuringUpdate(Eldatix.TorvaNia.Domain.Model.IIdentifyableType entity)
        {
            CannotModifyEntityIdDuringUpdate(entity?.ToString());
        }

        [Event(1007, Message = "Entity id can contain only numbers and letters (a-z) but is {0}.",
            Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)2)]
        public void InvalidEntityId(string id)
        {
            // The id text is logged as received. This class does not check its characters; callers
            // decide that the id is invalid before calling.
            WriteEvent(1007, id);
        }

        [NonEvent]
        public void InvalidEntityId(Eldatix.TorvaNia.Domain.Model.IIdentifyableType entity)
        {
            InvalidEntityId(entity?.Id);
        }

        [Event(1008, Message = "[{0}] New user {1} must have existing user group assigned.",
            Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)1)]
        public void UserMustHaveExistingUserGroupAssigned(string operation, string user)
        {
            WriteEvent(1008, operation, user);
        }

        [NonEvent]
        public void UserMustHaveExistingUserGroupAssigned(User user, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            // The user's ToString text is logged as the user value; a null user gives null text
            // instead of an exception.
            UserMustHaveExistingUserGroupAssigned(operation.ToString(), user?.ToString());
        }

        [Event(1009, Message = "[{0}] Data access group from user {1} assignment must be to existing group, missing group id = {2}.",
            Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)1)]
        public void ApEntityMustHaveAssignmentToExistingDataAccessGroup(string operation, string user, string dataAccessGroupId)
        {
            WriteEvent(1009, operation, user, dataAccessGroupId);
        }

        /// <summary>
        /// Events 1009 to 1011 follow one pattern: the operation name first, then the access
        /// permissions entity's text, then the id of the missing group or privilege.
        /// </summary>
        [NonEvent]
        public void ApEntityMustHaveAssignmentToExistingDataAccessGroup(AccessPermissionsEntity apEntity, string dataAccessGroupId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            ApEntityMustHaveAssignmentToExistingDataAccessGroup(operation.ToString(), apEntity?.ToString(), dataAccessGroupId);
        }

        [Event(1010, Message = "[{0}] Privilege group from user {1} assignment must be to existing group, missing group id = {2}.",
            Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)1)]
        public void ApEntityMustHaveAssignmentToExistingPrivilegeGroup(string operation, string user, string privilegeGroupId)
        {
            WriteEvent(1010, operation, user, privilegeGroupId);
        }

        [NonEvent]
        public void ApEntityMustHaveAssignmentToExistingPrivilegeGroup(AccessPermissionsEntity apEntity, string privilegeGroupId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            ApEntityMustHaveAssignmentToExistingPrivilegeGroup(operation.ToString(), apEntity?.ToString(), privilegeGroupId);
        }

        [Event(1011, Message = "[{0}] Privilege from user {1} assignment must be to existing privilege, missing privilege id = {2}.",
            Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)1)]
        public void ApEntityMustHaveAssignmentToExistingPrivilege(string operation, string user, string privilegeId)
        {
            WriteEvent(1011, operation, user, privilegeId);
        }

        [NonEvent]
        public void ApEntityMustHaveAssignmentToExistingPrivilege(AccessPermissionsEntity apEntity, string privilegeId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            ApEntityMustHaveAssignmentToExistingPrivilege(operation.ToString(), apEntity?.ToString(), privilegeId);
        }

        /// <summary>
        /// Two wrappers feed this event, one for User and one for UserView, so both model types are
        /// logged under id 1012.
        /// </summary>
        [Event(1012, Message = "[{0}] User {1} does not have password defined.",
            Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)8)]
        public void CannotHaveUserWithoutPassword(string operation, string user)
        {
            WriteEvent(1012, operation, user);
        }

        [NonEvent]
        public void CannotHaveUserWithoutPassword(User user, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            CannotHaveUserWithoutPassword(operation.ToString(), user?.ToString());
        }

        [NonEvent]
        public void CannotHaveUserWithoutPassword(UserView user, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            CannotHaveUserWithoutPassword(operation.ToString(), user?.ToString());
        }

        [Event(1013, Message = "[{0}] Cannot delete user group {1} because of assigned users.",
            Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)8)]
        public void CannotDeleteUserGroupWithAssignedUsers(string operation, string userGroup)
        {
            WriteEvent(1013, operation, userGroup);
        }

        /// <summary>
        /// The placeholders are out of order: {3} (conflicting) appears before {2} (existing) in
        /// the text, so the WriteEvent arguments must stay in the order customerId, operation,
        /// existing, conflicting for the message to read correctly.
        /// </summary>
        [Event(1014, Message = "[{0}/{1}] Failed because {3} has conflicting (non-unique) name with {2}.",
            Level = EventLevel.Warning, Task = (EventTask)1)]
        public void NonUniqueNamesAreDisallowed(int customerId, string operation, string existing, string conflicting)
        {
            WriteEvent(1014, customerId, operation, existing, conflicting);
        }

        [NonEvent]
        public void NonUniqueNamesAreDisallowed(int customerId, AccessPermissionsEntity existing, AccessPermissionsEntity conflicting, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            // conflicting is dereferenced without a null check, so it must not be null; a null
            // existing is logged as null text.
            NonUniqueNamesAreDisallowed(customerId, operation.ToString(), existing?.ToString(), conflicting.ToString());
        }

        [NonEvent]
        public void NonUniqueNamesAreDisallowed(int customerId, Eldatix.TorvaNia.Domain.Model.IEntity existing, Eldatix.TorvaNia.Domain.Model.IEntity conflicting, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            NonUniqueNamesAreDisallowed(customerId, operation.ToString(), existing?.ToString(), conflicting.ToString());
        }

        [NonEvent]
        public void NonUniqueNamesAreDisallowed(int customerId, string existing, AccessPermissionsEntity conflicting, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            // This variant is for when the existing name is known only as text. The same null rule
            // applies to conflicting.
            NonUniqueNamesAreDisallowed(customerId, operation.ToString(), existing, conflicting.ToString());
        }

        [Event(1015, Message = "[{0}] The item (id={2}) is already present in the list {1}.",
            Level = EventLevel.Warning, Task = (EventTask)1)]
        public void ItemIsAlreadyAssignedToTheList(string operation, string assignment, string itemId)
        {
            WriteEvent(1015, operation, assignment, itemId);
        }

        /// <summary>
        /// Two wrappers map different assignment types onto event 1015; the second one puts an
        /// entity id into the item id placeholder.
        /// </summary>
        [NonEvent]
        public void ItemIsAlreadyAssignedToTheList(ItemListAssignment assignment, string itemId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            ItemIsAlreadyAssignedToTheList(operation.ToString(), assignment?.ToString(), itemId);
        }

        [NonEvent]
        public void ItemIsAlreadyAssignedToTheList(PermissionDataAccessGroupEntityAssignment assignment, string entityId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            ItemIsAlreadyAssignedToTheList(operation.ToString(), assignment?.ToString(), entityId);
        }

        [Event(1016, Message = "[{0}] Username ({1}) does not conform policy for user names.",
            Level = EventLevel.Warning, Task = (EventTask)1)]
        public void InvalidUsername(string operation, string username)
        {
            WriteEvent(1016, operation, username);
        }

        [NonEvent]
        public void InvalidUsername(User user, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            // Only the user's Name goes into the payload, not the whole object; a null user gives
            // a null name.
            InvalidUsername(operation.ToString(), user?.Name);
        }

        [Event(1017, Message = "[{0}] User key '{1}' already exists for user '{2}'.",
            Level = EventLevel.Warning, Task = (EventTask)1)]
        public void UserKeyDuplicate(string operation, string userKey, string username)
        {
            WriteEvent(1017, operation, userKey, username);
        }

        /// <summary>
        /// The event method is internal, so code outside this assembly reaches event 1018 only
        /// through the public Operation overload below; the same holds for events 1020 and 1024.
        /// </summary>
        [Event(1018, Message = "[{0}] Logged in user cannot be deleted.",
           Level = EventLevel.Warning)]
        internal void CannotDeleteLoggedUser(string operation)
        {
            WriteEvent(1018, operation);
        }

        [NonEvent]
        public void CannotDeleteLoggedUser(Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            CannotDeleteLoggedUser(operation.ToString());
        }

        [Event(1019, Message = "[{0}] User email '{1}' already exists.",
            Level = EventLevel.Warning, Task = (EventTask)1)]
        public void UserEmailDuplicate(string operation, string userEmail)
        {
            WriteEvent(1019, operation, userEmail);
        }

        [Event(1020, Message = "[{0}] User [id={1}] cannot be deleted becouse cannot be deleted asssigned entity.",
           Level = EventLevel.Warning)]
        internal void UserCannotBeDeletedBecouseCannotDeleteAssignedEntity(string operation, string entityId)
        {
            WriteEvent(1020, operation, entityId);
        }

        [NonEvent]
        public void UserCannotBeDeletedBecouseCannotDeleteAssignedEntity(Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, string entityId)
        {
            UserCannotBeDeletedBecouseCannotDeleteAssignedEntity(operation.ToString(), entityId);
        }

        [Event(1021, Message = "[{0}] User name '{1}' already exists.",
            Level = EventLevel.Warning, Task = (EventTask)1)]
        public void UserNameDuplicate(string operation, string userName)
        {
            WriteEvent(1021, operation, userName);
        }

        [Event(1022, Message = "[{0}] User name '{1}' cannot be changed.",
            Level = EventLevel.Warning, Task = (EventTask)1)]
        public void UserNameCannotBeChanged(string operation, string userName)
        {
            WriteEvent(1022, operation, userName);
        }

        [Event(1023, Message = "Restrictions {0} are disabled by current installation level.", Level = EventLevel.Warning)]
        public void RestrictionsAreDisabled(string entity)
        {
            WriteEvent(1023, entity);
        }

        [NonEvent]
        public void RestrictionsAreDisabled(Eldatix.TorvaNia.Domain.Model.IEntity entity)
        {
            RestrictionsAreDisabled(entity.ToString());
        }

        /// <summary>
        /// The placeholders are reversed in the text: the email ({2}) is shown first and the user
        /// name ({1}) in parentheses.
        /// </summary>
        [Event(1024, Message = "[{0}] User email '{2}' is not valid (user {1}).",
           Level = EventLevel.Warning, Task = (EventTask)1)]
        internal void UserEmailIsNotValid(string operation, string userName, string email)
        {
            WriteEvent(1024, operation, userName, email);
        }

        [NonEvent]
        public void UserEmailIsNotValid(User entity, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            UserEmailIsNotValid(operation.ToString(), entity?.Name, entity?.Email);
        }

        [Event(1025, Message = "[{0}] User Surname ({1}) is not valid.",
          Level = EventLevel.Warning, Task = (EventTask)1)]
        public void InvalidUserSurname(string operation, string username)
        {
            WriteEvent(1025, operation, username);
        }

        [NonEvent]
        public void InvalidUserSurname(User user, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            // Like the other User wrappers, this one sends user?.Name as the second payload value.
            InvalidUserSurname(operation.ToString(), user?.Name);
        }

        [Event(1026, Message = "[{0}] User Surname ({1}) is not set.",
          Level = EventLevel.Warning, Task = (EventTask)1)]
        public void UserSurnameNotSet(string operation, string username)
        {
            WriteEvent(1026, operation, username);
        }

        [NonEvent]
        public void UserSurnameNotSet(User user, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            UserSurnameNotSet(operation.ToString(), user?.Name);
        }

        [Event(1027, Message = "Customer '{0}' last MMA connect time is updated.",
          Level = EventLevel.Informational)]
        public void CustomerMMAConnectTimeUpdate(string shortName)
        {
            WriteEvent(1027, shortName);
        }

        /// <summary>
        /// Offline and trial expiry events are logged at Error level under Task value 2, which
        /// groups them with the frontend error and user key events.
        /// </summary>
        [Event(1028, Message = "Customer '{0}' offline time reached.",
          Level = EventLevel.Error, Task = (EventTask) 2)]
        public void CustomerOfflineTimeReached(string shortName)
        {
            WriteEvent(1028, shortName);
        }

        [Event(1029, Message = "Quantity Restriction {0} cannot have negative value.", Level = EventLevel.Error)]
        public void QuantityRestrictionValueIsNegative(string entity)
        {
            WriteEvent(1029, entity);
        }

        [NonEvent]
        public void QuantityRestrictionValueIsNegative(Eldatix.TorvaNia.Domain.Model.IEntity entity)
        {
            // entity.ToString() is called without a null check, so the entity must not be null
            // here; the same holds for the RestrictionsAreDisabled and
            // QuantityRestrictionTimePeriodIncorrectValue wrappers.
            QuantityRestrictionValueIsNegative(entity.ToString());
        }

        [Event(1030, Message = "Customer '{0}' trial period has expired.",
          Level = EventLevel.Error, Task = (EventTask) 2)]
        public void CustomerTrialPeriodExpired(string shortName)
        {
            WriteEvent(1030, shortName);
        }

        [Event(1031, Message = "[{0}] UserKey already exists for type '{1}' (userID '{2}').",
        Level = EventLevel.Error, Task = (EventTask)2)]
        public void UserKeyExistsForUserAndType(string operation, string keyType, string userId)
        {
            WriteEvent(1031, operation, keyType, userId);
        }

        [NonEvent]
        public void UserKeyExistsForUserAndType(Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, Eldatix.TorvaNia.AccessControl.DailyUse.DailyUseUserKey userKey)
        {
            // userKey must not be null, because Type and UserId are read directly; Type is turned
            // into text with ToString.
            UserKeyExistsForUserAndType(operation.ToString(), userKey.Type.ToString(), userKey.UserId);
        }

        [Event(1032, Message = "[{0}] UserKey number '{1}' already exists for type '{2}'.",
        Level = EventLevel.Error, Task = (EventTask)2)]
        public void UserKeyNumberExistsForType(string operation, string number, string keyType)
        {
            WriteEvent(1032, operation, number, keyType);
        }

        [NonEvent]
        public void UserKeyNumberExistsForType(Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, Eldatix.TorvaNia.AccessControl.DailyUse.DailyUseUserKey userKey)
        {
            // This reads Number and Type from the key, so userKey must not be null, as in the
            // overload above.
            UserKeyNumberExistsForType(operation.ToString(), userKey.Number, userKey.Type.ToString());
        }

        [Event(1033, Message = "[{0}] Consignment invoices are not allowed.",
          Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)8)]
        public void ConsignmentInvoicesAreNotAllowed(string operation, string entity)
        {
            WriteEvent(1033, operation, entity);
        }

        [NonEvent]
        public void ConsignmentInvoicesAreNotAllowed(AccessPermissionsEntity apEntity, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            ConsignmentInvoicesAreNotAllowed(operation.ToString(), apEntity?.ToString());
        }

        [Event(1034, Message = "[{0}] Quantity Restriction {1} time period value has to be greated than zero.",
          Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)8)]
        public void QuantityRestrictionTimePeriodIncorrectValue(string operation, string entity)
        {
            WriteEvent(1034, operation, entity);
        }

        [NonEvent]
        public void QuantityRestrictionTimePeriodIncorrectValue(Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, Eldatix.TorvaNia.Domain.Model.IEntity entity)
        {
            QuantityRestrictionTimePeriodIncorrectValue(operation.ToString(), entity.ToString());
        }

        [Event(1035, Message = "[{0}] User '{1}' was not found.",
            Level = EventLevel.Error)]
        public void UserWasNotFound(string operation, string userId)
        {
            WriteEvent(1035, operation, userId);
        }

        /// <summary>
        /// The old and new states arrive as strings, so the logged text is whatever the caller's
        /// conversion produces.
        /// </summary>
        [Event(1036, Message = "Customer {0} state was changed from '{1}' to '{2}'.", Level = EventLevel.Informational)]
        public void CustomerStateChanged(string shortName, string stateOld, string stateNew)
        {
            WriteEvent(1036, shortName, stateOld, stateNew);
        }

        [Event(1037, Message = "{0}: GoLive flow is finished for {1} flow type.",
            Level = EventLevel.Informational)]
        public void GoLiveFinished(int customerId, string flowType)
        {
            WriteEvent(1037, customerId, flowType);
        }

        [Event(1038, Message = "{0}: Cannot process empty parameter '{1}'.",
            Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)8)]
        public void CannotProcessEmptyParameter(int customerId, string name)
        {
            WriteEvent(1038, customerId, name);
        }

        [Event(1039, Message = "{0}: Cannot find user with name '{1}'.",
            Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)8)]
        public void MissingUserWithName(int customerId, string userName)
        {
            WriteEvent(1039, customerId, userName);
        }

        [Event(1040, Message = "{0}: Non existing combination of user '{1}' and email '{2}'.",
            Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)8)]
        public void NonExistingUserEmailCombination(int customerId, string userName, string email)
        {
            WriteEvent(1040, customerId, userName, email);
        }

        /// <summary>
        /// Events 1041 to 1047 put a fixed operation tag such as [Add], [Update] or [GoLive] in the
        /// message instead of taking an operation parameter.
        /// </summary>
        [Event(1041, Message = "[Add] Customer id = {0} must be unique.",
            Level = EventLevel.Warning)]
        public void CustomerIdMustBeUnique(int customerId)
        {
            WriteEvent(1041, customerId);
        }

        [Event(1042, Message = "[Add] Customer short name = {0} must be unique.",
            Level = EventLevel.Warning)]
        public void CustomerShortNameMustBeUnique(string shortName)
        {
            WriteEvent(1042, shortName);
        }

        [Event(1043, Message = "[Add] Customer secret = {0} must be unique.",
            Level = EventLevel.Warning)]
        public void CustomerSecretMustBeUnique(string secret)
        {
            // A non-empty secret is replaced by "***", so the secret value never reaches the event
            // stream through this event; only null or empty secrets are written unchanged. For
            // example, "abc" is logged as "***" while "" stays "".
            WriteEvent(1043, string.IsNullOrEmpty(secret) ? secret : "***");
        }

        [Event(1044, Message = "[Add] Customer secret = {0} is invalid.",
            Level = EventLevel.Warning)]
        public void CustomerSecretInvalid(string secret)
        {
            // The same masking as event 1043: any non-empty secret is written as "***".
            WriteEvent(1044, string.IsNullOrEmpty(secret) ? secret : "***");
        }

        [Event(1045, Message = "[Update] Customer short name = {0} cannot be changed.",
            Level = EventLevel.Warning)]
        public void CustomerShortNameCannotBeChanged(string shortName)
        {
            WriteEvent(1045, shortName);
        }

        [Event(1046, Message = "[GoLive] Customer short name = {0} is not in demo mode.",
            Level = EventLevel.Warning)]
        public void OnlyDemoCustomerCanGoLive(string shortName)
        {
            WriteEvent(1046, shortName);
        }

        /// <summary>
        /// {1} is the user and {0} the customer short name, so the text names the user first even
        /// though shortName is the first parameter.
        /// </summary>
        [Event(1047, Message = "[GoLive] User = {1} is not super user. Customer short name = {0} cannot go live.",
            Level = EventLevel.Warning)]
        public void OnlySuperUserCanGoLive(string shortName, string userName)
        {
            WriteEvent(1047, shortName, userName);
        }

        [Event(1048, Message = "[{0}] Failed because '{1}' is unsupported language.",
           Level = EventLevel.Warning, Task = (EventTask)1)]
        public void UnsupportedLanguage(string operation, string language)
        {
            WriteEvent(1048, operation, language);
        }

        [NonEvent]
        public void UnsupportedLanguage(Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, string language)
        {
            UnsupportedLanguage(operation.ToString(), language);
        }

        [Event(1049, Message = "[{0}/{1}] Expiration date must be in future (api key {2}, date {3}).",
           Level = EventLevel.Warning, Task = (EventTask)1)]
        public void ExpirationDateMustBeInFuture(int customerId, string operation, string entity, string date)
        {
            WriteEvent(1049, customerId, operation, entity, date);
        }

        [NonEvent]
        public void ExpirationDateMustBeInFuture(int customerId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, ApiKey entity, DateTimeOffset date)
        {
            // date.ToString() uses the current culture's format, so the logged date text depends
            // on the thread culture. entity must not be null, because ToString is called on it
            // directly.
            ExpirationDateMustBeInFuture(customerId, operation.ToString(), entity.ToString(), date.ToString());
        }

        [Event(1050, Message = "[{0}/{1}] Api key name is not defined (api key {2}).",
           Level = EventLevel.Warning, Task = (EventTask)1)]
        public void ApiKeyNameIsNotDefined(int customerId, string operation, string entity)
        {
            WriteEvent(1050, customerId, operation, entity);
        }

        [NonEvent]
        public void ApiKeyNameIsNotDefined(int customerId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, ApiKey entity)
        {
            // entity must not be null; its ToString text is the api key shown in the message.
            ApiKeyNameIsNotDefined(customerId, operation.ToString(), entity.ToString());
        }

        [Event(1051, Message = "[{0}/{1}]: Saml login url is not set.",
          Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)8)]
        public void MissingSamlLoginUrl(int customerId, string operation)
        {
            WriteEvent(1051, customerId, operation);
        }

        /// <summary>
        /// urlType fills the word before URL, so one event covers several kinds of URL, each logged
        /// with its value in quotes.
        /// </summary>
        [Event(1052, Message = "[{0}/{1}] {2} URL '{3}' is not valid.",
          Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)8)]
        public void UrlIsNotValid(int customerId, string operation, string urlType, string url)
        {
            WriteEvent(1052, customerId, operation, urlType, url);
        }

        [Event(1053, Message = "[{0}/{1}]: Certificate thumprint is not set.",
          Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)8)]
        public void MissingCertificateThumprint(int customerId, string operation)
        {
            WriteEvent(1053, customerId, operation);
        }

        [Event(1054, Message = "[{0}/{1}]: Non-unique user email addresses found ({2}).",
          Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)8)]
        public void NonUniqueUserEmailAddresses(int customerId, string operation, string addresses)
        {
            // addresses is a single string, so the caller must join a list of duplicate addresses
            // before the call.
            WriteEvent(1054, customerId, operation, addresses);
        }

        [Event(1055, Message = "[{0}/{1}] SSO operation cannot be performed because it's disabled for customer.",
          Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)8)]
        public void SSODisabledForCustomer(int customerId, string operation)
        {
            WriteEvent(1055, customerId, operation);
        }

        [Event(1056, Message = "[{0}] Customer {1} accepted legal documents.",
          Level = EventLevel.Informational)]
        public void CustomerLegalDocumentsAccepted(int customerId, string shortName)
        {
            WriteEvent(1056, customerId, shortName);
        }

        /// <summary>
        /// This event describes a refusal but is logged at Informational level, so listeners that
        /// filter at Warning or above will not see it.
        /// </summary>
        [Event(1057, Message = "[{0}] Customer legal documents cannot be accepted by unknown user '{1}'.",
          Level = EventLevel.Informational)]
        public void CustomerLegalDocumentsUnknownUser(int customerId, string userName)
        {
            WriteEvent(1057, customerId, userName);
        }

        [Event(1058, Message = "[{0}/{1}]: Support email is not available for brand '{2}'.",
          Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)8)]
        public void SupportEmailNotAvailable(int customerId, string operation, string brand)
        {
            WriteEvent(1058, customerId, operation, brand);
        }

        [Event(1059, Message = "[{0}/{1}]: Support user already exists (brand '{2}').",
          Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)8)]
        public void SupportUserAlreadyExists(int customerId, string operation, string brand)
        {
            WriteEvent(1059, customerId, operation, brand);
        }

        [Event(1060, Message = "[{0}/{1}]: Support user does not exist.",
          Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)8)]
        public void SupportUserDoesNotExists(int customerId, string operation)
        {
            WriteEvent(1060, customerId, operation);
        }

        [Event(1061, Message = "[{0}] Email is not defined for entity {1}.",
            Level = EventLevel.Warning, Task = (EventTask)1, Tags = (EventTags)8)]
        public void EmailNotDefinedForEntity(string operation, string entity)
        {
            WriteEvent(1061, operation, entity);
        }

        [NonEvent]
        public void EmailNotDefinedForEntity(Eldatix.TorvaNia.Domain.Model.Entity entity, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            // Takes the concrete Entity type rather than an interface; a null entity gives null
            // text.
            EmailNotDefinedForEntity(operation.ToString(), entity?.ToString());
        }
    }
}
