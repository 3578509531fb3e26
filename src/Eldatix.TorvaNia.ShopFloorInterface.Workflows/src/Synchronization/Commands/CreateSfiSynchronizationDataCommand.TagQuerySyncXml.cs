/*
 * Collects the data that shop-floor devices need and hands it to a synchronization manager, which
 * serializes it for a list of device IDs. ExecuteAsync resolves one query object after another
 * from the Autofac context and awaits each in turn. Most queries are filtered by item tags taken
 * from the assigned-location groups. Each result is mapped into device-side entity types inside
 * the syncData field. The serialization call runs last, so every collection is filled before it
 * reads them.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;

    using Autofac;

    using Domain.Model;
    using Infrastructure.DependencyInjection;
    using ObtainSynchronizationData.Queries;
    using Eldatix.TorvaNia.AccessControl.DailyUse;
    using Eldatix.TorvaNia.Stock.DailyUse;
    using Eldatix.TorvaNia.Synchronization.DailyUse.Data;
    using Eldatix.TorvaNia.Workflows.Commands;
    using Stock.Administration.Contracts.Queries;

    internal partial class CreateSfiSynchronizationDataCommand : RetrySuccessorHandlerCommand
    {
        /// <summary>
        /// Every list starts empty so the later AddRange calls have a target. They are created once
        /// per instance and only appended to, so a second run on the same instance adds to what is
        /// already there. ItemActions is not appended to; it is replaced outright in ExecuteAsync.
        /// </summary>
        private SyncData syncData = new SyncData
                                        {
                                            Bundles = new List<DailyUseBundleEntity>(),
                                            ItemActions = new Dictionary<int, List<ItemActionList>>(),
                                            Codes = new List<DailyUseCodeEntity>(),
                                            SerializedItemInstances = new List<DailyUseSerializedItemInstance>(),
                                            SerializedInstanceComments = new List<DailyUseSerializedItemInstanceComment>(),
                                            StockUsers = new List<DailyUseUserKey>(),
                                        };

        /// <summary>
        /// Each step awaits its query before the next starts, so the queries run one at a time.
        /// Bundles, actions, assignments and comments are limited to tagsList. Codes and users are
        /// fetched whole, and users are then filtered by device.
        /// </summary>
        protected override async Task ExecuteAsync(IComponentContext context)
        {
            var queryAssignedLocationsAndItems = context.Resolve<QueryItemDeviceAssignedLocationsGroupedByItem>();
            var assignedLocationGroups = (await queryAssignedLocationsAndItems.Run()).GroupBy(_ => _.GroupKey).Select(_ => _.FirstOrDefault());
            // Flattened and materialized once so the same tag list can feed four queries. A tag
            // appearing under several locations appears here more than once.
            var tagsList = assignedLocationGroups.SelectMany(_ => _.ItemLocations).Select(_ => _.ItemTag).ToList();

            var queryBundleInfo = context.Resolve<QueryBundleInfo>();
            var bundles = await queryBundleInfo.Run(new QueryBundleInfoRequest { ItemTags = tagsList });

            // One bundle entity per returned bundle, keyed by its item tag.
            this.syncData.Bundles.AddRange(bundles.Select(_ => new DailyUseBundleEntity
                                                                   {
                                                                       ExpireDate = _.ExpiryDate,
                                                                       Quantity = _.Quantity,
                                                                       Tag = _.ItemTag,
                                                                   })); 

            var queryItemActions = context.Resolve<QueryItemActions>();
            var itemActions = await queryItemActions.Run(new QueryItemActionsRequest { ItemTags = tagsList });

            // GroupBy guarantees unique DeviceId keys for ToDictionary. Each row becomes one
            // ItemActionList, and each inner action copies AssignedLocation and StockUser from its
            // parent row.
            this.syncData.ItemActions = itemActions.GroupBy(_ => _.DeviceId)
                .ToDictionary(_ => _.Key, _ => _.Select(s => new ItemActionList
                                                                 {
                                                                     AppUser = s.AppUser,
                                                                     AssignedLocation = s.AssignedLocation,
                                                                     ItemActions =
                                                                         s.Actions.Select(
                                                                             action => new DailyUseItemAction
                                                                                       {
                                                                                           ActionType = action.Action,
                                                                                           LocationName = action.DestinationLocation,
                                                                                           Tag = action.ItemTag,
                                                                                           RegisteredOn = action.RegisteredOn,
                                                                                           AssignedLocation = s.AssignedLocation,
                                                                                           StockUser = s.StockUser,
                                                                                       }).ToList(),
                                                                 }).ToList());

            // Every code is sent, regardless of tags or devices.
            var allCodes = context.Resolve<QueryAllCodes>();
            var codesToSend = await allCodes.Run();

            // For SortingOrder and NumericValue, the first property whose definition is mapped to
            // that name is parsed with int.Parse. Only that first match is parsed. If none exists,
            // FirstOrDefault gives 0, and a non-numeric value throws.
            this.syncData.Codes.AddRange(codesToSend.Select(c => new DailyUseCodeEntity
                                                                     {
                                                                         CodelistValueType = c.Codelist.CodelistValueType,
                                                                         CodelistName = c.Codelist.Name,
                                                                         Description = c.Description,
                                                                         QueryCode = c.CodeId,
                                                                         IsDefault = c.IsDefault,
                                                                         SortingOrder =
                                                                             c.Properties.Where(_ => _.Definition.MappedAs == "SortingOrder").Select(_ => int.Parse(_.Value)).FirstOrDefault(),
                                                                         NumericValue = c.Properties.Where(_ => _.Definition.MappedAs == "NumericValue").Select(_ => int.Parse(_.Value)).FirstOrDefault(),
                                                                     }));

            var itemAssignments = context.Resolve<QueryItemAssignments>();
            var assignments = await itemAssignments.Run(new QueryItemAssignmentsRequest { ItemTags = tagsList });

            // One instance per tag. LocationName comes from the group's first assignment, while
            // actions from all of the tag's assignments are concatenated. For example, two rows
            // for tag 5, at X and then at Y, give one instance at X carrying both rows' actions.
            this.syncData.SerializedItemInstances.AddRange(
                assignments.GroupBy(_ => _.ItemTag)
                    .Select(
                        _ => new DailyUseSerializedItemInstance
                                 {
                                     LocationName = _.First().LocationName,
                                     Tag = _.Key,
                                     Actions = _.SelectMany(a => a.Actions).Select(
                                         _1 => new ItemActionQuantity
                                                   {
                                                       ActionType = _1.ActionType,
                                                       Quantity = _1.Quantity,
                                                       RegisteredOn = _1.RegisteredOn,
                                                       ReferenceIdentifier = _1.ReferenceIdentifier,
                                                   }).ToList(),
                                 }));

            var registerCommentsActions = context.Resolve<QueryRegisterComments>();
            // This request expects nullable integers, so each tag is wrapped in int?.
            var registerComments = await registerCommentsActions.Run(new QueryRegisterCommentsRequest { ItemTags = tagsList.Select(_ => new int?(_)).ToList() });

            this.syncData.SerializedInstanceComments.AddRange(registerComments.Select(
                        _ => new DailyUseSerializedItemInstanceComment
                                 {
                                     Tag = _.ItemTag,
                                     ActionType = _.ActionType,
                                     OwnerId = _.OwnerId,
                                     RegisteredOn = _.RegisteredOn
                                 }));

            var allUsers = context.Resolve<QueryAllUsers>();
            var users = await allUsers.Run();
            // One device ID per kept group. Two groups on the same device contribute that ID
            // twice.
            var devicesList = assignedLocationGroups.Select(_ => _.DeviceId).ToList();

            var queryStockUsers = context.Resolve<QuerySfiStockUsers>();
            var stockUsers = await queryStockUsers.Run(new QuerySfiStockUsersRequest { DeviceIds = devicesList });
            // Distinct keeps each device once, so the Contains check below does not scan repeated
            // IDs.
            var stockUserDeviceIds = stockUsers.Select(_ => _.DeviceId).Distinct().ToList();

            // A user is kept only if it has the device-ID field, the field is non-empty, and its
            // parsed value is among the stock-user devices. The && order checks the key before the
            // indexer reads it, and rules out empty strings before Int32.Parse. A non-empty,
            // non-numeric value still throws. The field is parsed again in the projection.
            this.syncData.StockUsers.AddRange(
                users.Where(_ => _.InformationFields.ContainsKey(Resources.Constants.Users_DeviceId)
                                 && !string.IsNullOrEmpty(_.InformationFields[Resources.Constants.Users_DeviceId])
                                 && stockUserDeviceIds.Contains(Int32.Parse(_.InformationFields[Resources.Constants.Users_DeviceId])))
                    .Select(_ => new DailyUseUserKey
                    {
                        UserName = _.UserName,
                        MobileDeviceId = Int32.Parse(_.InformationFields[Resources.Constants.Users_DeviceId]),
                    }));

            // Must stay the final step, after every query above has filled syncData.
            var syncManager = new DailyUseSynchronizationManager();
            syncManager.SerializeSyncXml(this.syncData, devicesList);
        }
    }
}
