/*
 * Builds read-only views of item-to-device assignments by merging daily-use assignment records
 * with regular item device assignments. It keeps one current record per assignment Id and enriches
 * it with item data, a localized description and a bar code. Each source is read without change
 * tracking, loaded into memory and combined with LINQ to Objects. The result is then wrapped back
 * as an IQueryable. AddOrUpdate hands the entity to Add, and the single-argument
 * GetEntitiesIncludedViews forwards to an overload that takes query parameters.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.QueryParams;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Item = Eldatix.TorvaNia.Stock.Item;
using ItemDeviceAssignment = Eldatix.TorvaNia.Stock.ItemDeviceAssignment;
using ItemStatus = Eldatix.TorvaNia.Stock.Lookups.ItemStatus;
using ItemTranslation = Eldatix.TorvaNia.Stock.ItemTranslation;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    /// <summary>
    /// Provides logic for working with <see cref="DailyUseItemDeviceAssignment"/>s
    /// </summary>
    public partial class DailyUseItemDeviceAssignmentService : StockEntityService<DailyUseItemDeviceAssignment>,
        IDailyUseItemDeviceAssignmentService
    {
        /// <inheritdoc />
        public DailyUseItemDeviceAssignment AddOrUpdate(DailyUseItemDeviceAssignment entity)
        {
            // Every call goes through Add, whatever the entity's state, and the same instance is
            // handed back to the caller.
            Add(entity);
            return entity;
        }

        /// <inheritdoc />
        public IQueryable<ItemDeviceAssignmentView> GetEntitiesViews(string deviceId)
        {
            // The locale comes from the current thread principal and serves both as a translation
            // filter and as a lookup key further down.
            string locale = Thread.CurrentPrincipal.GetLocale();

            var dailyUseAssignments =
                Repository.Get()
                    .AsNoTracking();

            // A null deviceId leaves this source unfiltered, so views for all devices are
            // returned. The same rule is applied to the regular assignments below.
            if (deviceId != null)
            {
                dailyUseAssignments = dailyUseAssignments.Where(x => x.DeviceId == deviceId);
            }

            var itemDeviceAssignments = _itemDeviceAssignmentRepository.Get().AsNoTracking();

            if (deviceId != null)
            {
                itemDeviceAssignments = itemDeviceAssignments.Where(x => x.DeviceId == deviceId);
            }

            // Both sources are materialized and projected into one anonymous shape so that they
            // can be concatenated and grouped together.
            var concatenatedDailyUseAssignments = (from assignment in dailyUseAssignments.ToArray()
                                                   select new
                                                   {
                                                       // Type 1 marks a daily-use record, and its
                                                       // OrderVersion is the version of the linked entity.
                                                       assignment.Id,
                                                       Version = assignment.Version,
                                                       assignment.ItemId,
                                                       assignment.DeviceId,
                                                       assignment.MaxQuantity,
                                                       assignment.MinQuantity,
                                                       assignment.OrderPoint,
                                                       assignment.IsConsignment,
                                                       assignment.ServiceAddonInformation,
                                                       assignment.IsDeleted,
                                                       assignment.PendingSynchronization,
                                                       OrderVersion = assignment.LinkedEntityVersion,
                                                       Type = 1
                                                   }).ToArray()
                                                   .Concat(
                                                        (from assignment in itemDeviceAssignments.ToArray()
                                                         select new
                                                         {
                                                             // Type 0 marks a regular assignment. It is never
                                                             // pending synchronization, and its OrderVersion is
                                                             // its own Version.
                                                             assignment.Id,
                                                             Version = assignment.Version,
                                                             assignment.ItemId,
                                                             assignment.DeviceId,
                                                             assignment.MaxQuantity,
                                                             assignment.MinQuantity,
                                                             assignment.OrderPoint,
                                                             assignment.IsConsignment,
                                                             assignment.ServiceAddonInformation,
                                                             assignment.IsDeleted,
                                                             PendingSynchronization = false,
                                                             OrderVersion = assignment.Version,
                                                             Type = 0
                                                         }).ToArray()
                                                    );

            // Grouping by Id pairs a daily-use record with the regular assignment that shares its
            // Id.
            var groupedAssignments = concatenatedDailyUseAssignments.GroupBy(item => item.Id).ToArray();

            var itemIds = groupedAssignments.SelectMany(x => x.Select(y => y.ItemId)).Distinct().ToArray();

            var translations = _itemTranslationRepository.Get()
                .AsNoTracking()
                .Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
                .Where(t => t.Item.Status == ItemStatus.ApprovedForUse || t.Item.Status == ItemStatus.ApprovedForReplenishment || t.Item.Status == ItemStatus.TransferredForReplenishment || t.Item.Status == ItemStatus.Discontinued || t.Item.Status == ItemStatus.Archived);

            // Under 1000 item ids, the translation query is narrowed to those ids in the database.
            // At 1000 or more, every translation for items in the listed statuses is loaded
            // instead.
            if (itemIds?.Length < 1000)
            {
                translations = translations.Where(t => itemIds.Contains(t.ItemId));
            }

            // The lookup is keyed by item and culture. A missing key yields an empty sequence, so
            // FirstOrDefault returns null rather than throwing.
            var translationLookup = translations
                .Select(t => new { t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation })
                .ToArray()
                .ToLookup(t => new { t.ItemId, t.CultureCode }, t => t.Translation);

            // Bar codes stored as code entities for items, keyed by item id, are used only when
            // the item's vendor item has no bar code.
            var itemBarCodes = _dailyUseCodeEntityRepository.Get()
                .Where(x => x.CodeType == Lookups.CodeType.BarCode && x.EntityType == "Item")
                .ToLookup(x => x.EntityId, x => x.Code);

            // Single throws unless the settings source holds exactly one row.
            var consignmentsAllowed = _settings.Get().Single().AreConsignmentsAllowed;

            // Current prefers a record pending synchronization, then the highest OrderVersion,
            // then a daily-use record over a regular one. For example, a daily-use record that is
            // not pending with OrderVersion 5 loses to a regular one with Version 7, but wins if
            // it is pending. EditVersion takes the daily-use record's Version when one exists,
            // otherwise the first record's. A group whose current record is deleted is dropped.
            // The inner join also drops assignments whose item is absent. IsConsignment is forced
            // to false when consignments are not allowed, and Description falls back from the
            // locale to "Default".
            var assignments = groupedAssignments.Select(group =>
                    new
                    {
                        Current = group.OrderByDescending(item => item.PendingSynchronization)
                            .ThenByDescending(item => item.OrderVersion)
                            .ThenByDescending(item => item.Type)
                            .FirstOrDefault(),
                        EditVersion = (group.FirstOrDefault(item => item.Type == 1) ?? group.FirstOrDefault()).Version
                    }
                )
                .Where(instance => !instance.Current.IsDeleted)
                .Join(
                    _itemRepository.Get().AsNoTracking().AsEnumerable(),
                    assignment => assignment.Current.ItemId,
                    item => item.Id,
                    (assignment, item) => new
                    {
                        assignment,
                        item,
                    })
                .Select(instance => new ItemDeviceAssignmentView
                {
                    Id = instance.assignment.Current.Id,
                    Version = instance.assignment.EditVersion,
                    MinQuantity = instance.assignment.Current.MinQuantity,
                    MaxQuantity = instance.assignment.Current.MaxQuantity,
                    OrderPoint = instance.assignment.Current.OrderPoint,
                    IsConsignment = consignmentsAllowed ? instance.assignment.Current.IsConsignment : false,
                    ServiceAddonInformation = instance.assignment.Current.ServiceAddonInformation,
                    ItemId = instance.assignment.Current.ItemId,
                    ItemExternalId = instance.item.ExternalId,
                    Description = translationLookup[new { instance.assignment.Current.ItemId, CultureCode = locale }]?.FirstOrDefault() ?? translationLookup[new { instance.assignment.Current.ItemId, CultureCode = "Default" }]?.FirstOrDefault(),
                    OrderCode = instance.item.VendorItem?.OrderCode,
                    BarCode = instance.item.VendorItem?.BarCode ?? itemBarCodes[instance.item.Id].FirstOrDefault(),
                    DeviceId = instance.assignment.Current.DeviceId,
                });

            // The chain from the projection onward is deferred. The item join and the view
            // projection therefore run, and the item repository is enumerated, only when the
            // caller enumerates this queryable, entirely in memory.
            return assignments.AsQueryable();
        }

        /// <summary>
        /// Forwards with translations included and the given device id, which may be null.
        /// </summary>
        public IQueryable<ItemDeviceAssignmentView> GetEntitiesIncludedViews(string deviceId)
        {
            return GetEntitiesIncludedViews(new ItemDeviceAssignmentQueryParams
            {
                DeviceId = deviceId,
                IncludeTranslations = true,
            });
        }
    }
}
