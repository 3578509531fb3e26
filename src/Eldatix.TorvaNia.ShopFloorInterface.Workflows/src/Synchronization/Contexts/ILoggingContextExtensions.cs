/*
 * Turns synchronization events into fixed log sentences and hands them to an ILoggingContext at
 * verbose, info or warning level. Most messages begin with "{customerId}/{deviceId}: ", which is
 * the prefix StringBuilderLoggingContext strips with its regex. Two messages begin differently and
 * keep their full text there. Each method only formats its text with string.Format and passes it
 * on, so the implementation behind the interface decides where the text goes.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts
{
    internal static class ILoggingContextExtensions
    {
        /// <summary>
        /// Progress is printed as passed, with no bounds check. For example, customer 7, device
        /// "A1", progress 2 and count 5 give "7/A1: Processing synchronization page file 2 of 5."
        /// </summary>
        public static void LogSynchronizationPageProgress(
          this ILoggingContext context,
          int customerId,
          string deviceId,
          int progress,
          int count)
        {
            context.LogVerbose(string.Format(
                "{0}/{1}: Processing synchronization page file {2} of {3}.",
                customerId,
                deviceId,
                progress,
                count));
        }

        /// <summary>
        /// A true flag prints "Initial" and false prints "Full".
        /// </summary>
        public static void LogSynchronizationKind(this ILoggingContext context, int customerId, string deviceId, bool initialSynchronization)
        {
            context.LogVerbose(string.Format(
                "{0}/{1}: Synchronization kind: {2}.",
                customerId,
                deviceId,
                initialSynchronization ? "Initial" : "Full"));
        }

        /// <summary>
        /// This method and the two after it log a request with no time bounds, using the -∞ to ∞
        /// wording. They take no time arguments.
        /// </summary>
        public static void FullSynchronizationRequested(this ILoggingContext context, int customerId, string deviceId)
        {
            context.LogVerbose(string.Format("{0}/{1}: Synchronization requested in time range from -∞ to ∞.", customerId, deviceId));
        }

        public static void FullImagesRequested(this ILoggingContext context, int customerId, string deviceId)
        {
            context.LogVerbose(string.Format("{0}/{1}: Images requested in time range from -∞ to ∞.", customerId, deviceId));
        }

        public static void FullMatchingItemsRequested(this ILoggingContext context, int customerId, string deviceId)
        {
            context.LogVerbose(string.Format("{0}/{1}: Matching items requested in time range from -∞ to ∞.", customerId, deviceId));
        }

        /// <summary>
        /// The three counts are printed as given, and nothing checks that they add up to any total.
        /// </summary>
        public static void LogEntitySynchronizationResult(
            this ILoggingContext context,
            int customerId,
            string deviceId,
            string entity,
            int added,
            int updated,
            int skipped)
        {
            context.LogVerbose(string.Format(
                "{0}/{1}: Synchronization of '{2}' result: added = '{3}', updated = '{4}', skipped = '{5}'",
                customerId,
                deviceId,
                entity,
                added,
                updated,
                skipped));
        }

        /// <summary>
        /// Reports only the entity name, with no counts.
        /// </summary>
        public static void LogEntitySynchronizationSkipped(
            this ILoggingContext context,
            int customerId,
            string deviceId,
            string entity)
        {
            context.LogVerbose(string.Format(
                "{0}/{1}: Synchronization of '{2}' skipped because not entity was provided from Admin Portal.",
                customerId,
                deviceId,
                entity));
        }

        public static void LogAclEntitySynchronizationSkipped(
            this ILoggingContext context,
            int customerId,
            string deviceId,
            string entity)
        {
            context.LogVerbose(string.Format(
                "{0}/{1}: Synchronization of ACL entity '{2}' skipped because no entity was provided from Admin Portal.",
                customerId,
                deviceId,
                entity));
        }

        /// <summary>
        /// Same shape as LogEntitySynchronizationResult, plus a fourth count that is printed as
        /// deleted duplicates.
        /// </summary>
        public static void LogAclEntitySynchronizationResult(
            this ILoggingContext context,
            int customerId,
            string deviceId,
            string entity,
            int added,
            int updated,
            int skipped,
            int deleted)
        {
            context.LogVerbose(string.Format(
                "{0}/{1}: Synchronization of ACL entity '{2}' result: added = '{3}', updated = '{4}', skipped = '{5}', deleted duplicates = '{6}'",
                customerId,
                deviceId,
                entity,
                added,
                updated,
                skipped,
                deleted));
        }

        /// <summary>
        /// For example, removed 3 and type "Devices" read "3 entities were removed because
        /// referenced entities 'Devices' were deleted".
        /// </summary>
        public static void LogAclEntitySynchronizationRemoved(
            this ILoggingContext context,
            int customerId,
            string deviceId,
            string entity,
            int removed,
            string type)
        {
            context.LogVerbose(string.Format(
                "{0}/{1}: Synchronization of ACL entity '{2}': {3} entities were removed because referenced entities '{4}' were deleted on Admin Portal.",
                customerId,
                deviceId,
                entity,
                removed,
                type));
        }

        /// <summary>
        /// skippedIds is inserted verbatim inside parentheses, so the caller must format the id
        /// list itself.
        /// </summary>
        public static void LogEntitySynchronizationSkippedItems(
            this ILoggingContext context,
            int customerId,
            string deviceId,
            string entity,
            string skippedIds)
        {
            context.LogVerbose(string.Format(
                "{0}/{1}: Synchronization of '{2}' skipped following delayed items ({3}).",
                customerId,
                deviceId,
                entity,
                skippedIds));
        }

        /// <summary>
        /// Logs at info level. The message begins with "{customerId}/Entity" and has no device id,
        /// so the prefix regex in StringBuilderLoggingContext never matches it.
        /// </summary>
        public static void LogDailyUseEntityRelinkedToSynchronizedEntity(
            this ILoggingContext context,
            int customerId,
            string dailyUseEntity,
            string oldVersion,
            string newVersion)
        {
            context.LogInfo(string.Format(
               "{0}/Entity '{1}' has been modified during synchronization and has been reconnected to the Admin Portal entity (from version '{2}' to version '{3}').",
               customerId,
               dailyUseEntity,
               oldVersion,
               newVersion));
        }

        /// <summary>
        /// Prints the item and its serial number as "itemId (serialNumber)", followed by the pick
        /// name.
        /// </summary>
        public static void LogScrappedSerializedItemInstanceRemovedFromPick(
            this ILoggingContext context,
            int customerId,
            string deviceId,
            string itemId,
            string serialNumber,
            string pick)
        {
            context.LogVerbose(string.Format(
               "{0}/{1}: Scrapped serialized item {2} ({3}) instance has been removed from pick {4}.",
               customerId,
               deviceId,
               itemId,
               serialNumber,
               pick));
        }

        /// <summary>
        /// Logs at warning level and reports only the entity name, not the underlying failure.
        /// </summary>
        public static void LogStoringSynchronizedEntityFailed(
        this ILoggingContext context,
        int customerId,
        string deviceId,
        string entity)
        {
            context.LogWarning(string.Format(
                "{0}/{1}: Storing synchronized entity {2} to SFI database failed.",
                customerId,
                deviceId,
                entity));
        }

        /// <summary>
        /// Logs at warning level. The device id sits inside the sentence rather than in the prefix,
        /// so StringBuilderLoggingContext keeps the whole text.
        /// </summary>
        public static void LogNoDeviceInformationObtainedFromAp(this ILoggingContext context, int customerId, string deviceId)
        {
            context.LogWarning(string.Format(
                "{0}/Synchronization failed. No information from AP obtained for the device id = {1}.",
                customerId,
                deviceId));
        }

        /// <summary>
        /// Logs at info level. The format places count ({4}) before entity ({2}). For example,
        /// entity "Keys", reasonEntity "Users" and count 3 give "Removed '3' of 'Keys' because
        /// related entity 'Users' is removed".
        /// </summary>
        public static void LogDailyUseEntitiesRemoved(this ILoggingContext context, int customerId, string deviceId, string entity, string reasonEntity, int count)
        {
            context.LogInfo(string.Format(
                "{0}/{1}: Removed '{4}' of '{2}' because related entity '{3}' is removed on AP.",
                customerId,
                deviceId,
                entity,
                reasonEntity,
                count));
        }
    }
}
