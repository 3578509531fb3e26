/*
 * Aggregates upload outcomes, one UploadEntityResult per entity kind, plus two optional time
 * fields. Every per-kind result is created along with the object and is get-only, so callers
 * update its counts in place rather than replacing it. ToString flattens everything into one line
 * for logging.
 */
using System;

namespace Eldatix.TorvaNia.Domain.Model.Synchronization
{
    public class UploadEntitiesResult
    {
        /// <summary>
        /// Never null: each property is initialized inline and has no setter, so the reference is
        /// fixed for the object's lifetime while its counts and ids stay mutable.
        /// </summary>
        public UploadEntityResult ItemLocationQuantitiesUploadResult { get; } = new UploadEntityResult();
        public UploadEntityResult ItemDeviceAssignmentUploadResult { get; } = new UploadEntityResult();
        public UploadEntityResult ItemLocationAssignmentUploadResult { get; } = new UploadEntityResult();
        public UploadEntityResult ProcessedQuantitiesUploadResult { get; } = new UploadEntityResult();
        public UploadEntityResult SerializedItemInstanceUploadResult { get; } = new UploadEntityResult();
        public UploadEntityResult SerializedItemInstanceCommentUploadResult { get; } = new UploadEntityResult();
        public UploadEntityResult StockLocationsUploadResult { get; } = new UploadEntityResult();
        public UploadEntityResult StorageModulesUploadResult { get; } = new UploadEntityResult();
        public UploadEntityResult CodeEntitiesUploadResult { get; } = new UploadEntityResult();
        public UploadEntityResult UserKeysUploadResult { get; } = new UploadEntityResult();
        public UploadEntityResult ItemActionListsUploadResult { get; } = new UploadEntityResult();
        public UploadEntityResult ItemActionUploadResult { get; } = new UploadEntityResult();
        public UploadEntityResult UserViewUploadResult { get; } = new UploadEntityResult();

        public DateTimeOffset? AdminPortalNow { get; set; }
        /// <summary>
        /// Set separately from AdminPortalNow; nothing here keeps the two consistent, and ToString
        /// leaves this one out.
        /// </summary>
        public long? AdminPortalNowTicks { get; set; }

        /// <summary>
        /// Each per-kind result prints its three counts through UploadEntityResult.ToString.
        /// AdminPortalNow is formatted to seven fractional digits, and a null value prints as empty
        /// text.
        /// </summary>
        public override string ToString()
        {
            return $"ItemLocationQuantities: {ItemLocationQuantitiesUploadResult}, " +
                   $"ItemDeviceAssignment: {ItemDeviceAssignmentUploadResult}, " +
                   $"ItemLocationAssignment: {ItemLocationAssignmentUploadResult}, " +
                   $"ProcessedQuantities: {ProcessedQuantitiesUploadResult}, " +
                   $"SerializedItemInstance: {SerializedItemInstanceUploadResult}, " +
                   $"SerializedItemInstanceComment: {SerializedItemInstanceCommentUploadResult}, " +
                   $"StockLocations: {StockLocationsUploadResult}, " +
                   $"StorageModules: {StorageModulesUploadResult}, " +
                   $"CodeEntities: {CodeEntitiesUploadResult}, " +
                   $"UserKeys: {UserKeysUploadResult}, " +
                   $"ItemActionLists: {ItemActionListsUploadResult}, " +
                   $"ItemAction: {ItemActionUploadResult}, " +
                   $"UserView: {UserViewUploadResult}, " +
                   $"{nameof(AdminPortalNow)}: {AdminPortalNow:yyyy-MM-dd HH:mm:ss.fffffff}";
        }
    }
}
