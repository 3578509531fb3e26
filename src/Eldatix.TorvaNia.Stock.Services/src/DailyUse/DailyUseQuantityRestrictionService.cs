/*
 * Works out, for each requested item, how many pieces a user may still take right now by combining
 * four limits: a fixed per-pick cap, a cap per recurring daily shift window, a cap per rolling
 * time period, and a block on job-costed items. GetItemsQuantityLimit gathers one dictionary from
 * each private helper and keeps the smallest value per item, with int.MaxValue meaning no limit.
 * In every rule, a restriction aimed at the user by name overrides restrictions aimed at the
 * user's role. The shift and period helpers subtract the quantities of this user's earlier picks
 * that fall inside each restriction's window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class DailyUseQuantityRestrictionService : IDailyUseQuantityRestrictionService
    {
        private readonly IPickQuantityRestrictionRepository _pickQuantityRepository;
        private readonly IShiftQuantityRestrictionRepository _shiftQuantityRepository;
        private readonly ITimePeriodQuantityRestrictionRepository _timePeriodQuantityRepository;
        private readonly global::Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse.IPickRepository _pickRepository;
        private readonly IItemRepository _itemRepository;
        private readonly IReadOnlySettingsService _settingsService;
        private readonly IDeviceViewService _deviceView;

        public DailyUseQuantityRestrictionService(IPickQuantityRestrictionRepository pickQuantityRepository, IShiftQuantityRestrictionRepository shiftQuantityRepository, ITimePeriodQuantityRestrictionRepository timePeriodQuantityRepository, global::Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse.IPickRepository pickRepository, IItemRepository itemRepository, IReadOnlySettingsService settingsService, IDeviceViewService deviceView)
        {
            _pickQuantityRepository = pickQuantityRepository;
            _shiftQuantityRepository = shiftQuantityRepository;
            _timePeriodQuantityRepository = timePeriodQuantityRepository;
            _pickRepository = pickRepository;
            _itemRepository = itemRepository;
            _settingsService = settingsService;
            _deviceView = deviceView;
        }

        /// <summary>
        /// The result has exactly one key per entry of itemIds. ToDictionary throws on duplicate
        /// ids, and keys that a helper returns for items not asked about are ignored. For example,
        /// a pick cap of 5, a shift remainder of 2 and no other rules give 2.
        /// </summary>
        public IDictionary<string, int> GetItemsQuantityLimit(string[] itemIds, string name, string role, string deviceId)
        {
            //utcNow used as base for all calculations since shift restriction depends on current timezone
            var utcNow = DateTimeOffset.UtcNow;
            // Only the time of day of this converted value is used, to place the shift windows.
            // All pick timestamps are compared against utcNow-based instants.
            var now = _settingsService.GetCurrentDateTime(utcNow);
            var pickQuantityLimits = GetItemsPickQuantityLimit(itemIds, name, role);
            var shiftQuantityLimits = GetItemsShiftQuantityLimit(itemIds, name, role, utcNow, now);
            var timePeriodQuantityLimits = GetItemsTimePeriodQuantityLimit(itemIds, name, role, utcNow);
            var usageCostItemRestrictions = GetItemsUsageCostTypeQuantityLimit(itemIds, deviceId);
            return itemIds.ToDictionary(itemId => itemId,
                itemId =>
                    new[]
                    {
                        pickQuantityLimits.ContainsKey(itemId) ? pickQuantityLimits[itemId] : int.MaxValue,
                        shiftQuantityLimits.ContainsKey(itemId) ? shiftQuantityLimits[itemId] : int.MaxValue,
                        timePeriodQuantityLimits.ContainsKey(itemId) ? timePeriodQuantityLimits[itemId] : int.MaxValue,
                        usageCostItemRestrictions.ContainsKey(itemId) ? usageCostItemRestrictions[itemId] : int.MaxValue
                    }.Min());
        }

        private IDictionary<string, int> GetItemsShiftQuantityLimit(string[] itemIds, string name, string role,
            DateTimeOffset utcNow, DateTimeOffset now)
        {
            var restrictions = _shiftQuantityRepository.Get()
                .Where(r => ((r.Type == AclType.User) && (r.Name == name))
                            || ((r.Type == AclType.Role) && (r.Name == role)));
            // When itemIds is null, the lifted comparison is false, so no item filter is applied.
            // From 1000 ids upward, every restriction for the user or role is loaded instead.
            if (itemIds?.Length < 1000)
            {
                restrictions = restrictions.Where(r => itemIds.Contains(r.ItemId));
            }
            // The breakpoint is the UTC instant at which the currently running shift began: utcNow
            // minus the time elapsed since the shift's start. Restrictions whose window does not
            // contain the current time get null and are dropped. This step runs in memory after
            // AsEnumerable.
            var restrictionsWithBreakPoints =
                restrictions.AsEnumerable().Select(r => new { Restriction = r, Breakpoint = GetHistoryBreakpoint(r, now) == null ? (DateTimeOffset?)null : utcNow - GetHistoryBreakpoint(r, now) }).Where(pair => pair.Breakpoint.HasValue).ToArray();
            if (!restrictionsWithBreakPoints.Any())
                return new Dictionary<string, int>();
            // The earliest shift start bounds a single pick query that covers every restriction.
            // Each restriction then narrows it again in memory.
            var minimalBreakPoint = restrictionsWithBreakPoints.Min(x => x.Breakpoint.Value);
            // Only picks made by this user name are counted, also when the limit comes from a role
            // restriction.
            var picks = _pickRepository.Get().Where(p => p.UserName == name && itemIds.Contains(p.ItemId) && p.CreatedOn > minimalBreakPoint).Select(x => new { x.CreatedOn, x.Quantity, x.ItemId }).ToArray();
            return restrictionsWithBreakPoints.GroupBy(r => r.Restriction.ItemId).ToArray().ToDictionary(group => group.Key,
                group =>
                {
                    var restrictionsByAclType = group.ToLookup(x => x.Restriction.Type);
                    // Remaining amount equals NumberOfPieces minus the quantity picked since that
                    // shift began, and the lowest value wins. It can be negative when more was
                    // picked than allowed.
                    if (restrictionsByAclType.Contains(AclType.User))
                        return restrictionsByAclType[AclType.User].Select(pair => pair.Restriction.NumberOfPieces - picks.Where(p => p.ItemId == group.Key && p.CreatedOn > pair.Breakpoint).Select(p => p.Quantity).DefaultIfEmpty(0).Sum()).DefaultIfEmpty(int.MaxValue).Min();
                    if (restrictionsByAclType.Contains(AclType.Role))
                        return restrictionsByAclType[AclType.Role].Select(pair => pair.Restriction.NumberOfPieces - picks.Where(p => p.ItemId == group.Key && p.CreatedOn > pair.Breakpoint).Select(p => p.Quantity).DefaultIfEmpty(0).Sum()).DefaultIfEmpty(int.MaxValue).Min();
                    return int.MaxValue;
                });
        }

        /// <summary>
        /// Same flow as the shift limits, but each window is a rolling span ending now. Example: a
        /// limit of 10 per 8 hours, with picks of 3 and 4 in the last 8 hours, leaves 3.
        /// </summary>
        private IDictionary<string, int> GetItemsTimePeriodQuantityLimit(string[] itemIds, string name, string role,
            DateTimeOffset utcNow)
        {
            var restrictions = _timePeriodQuantityRepository.Get()
                .Where(r => ((r.Type == AclType.User) && (r.Name == name))
                            || ((r.Type == AclType.Role) && (r.Name == role)));
            if (itemIds?.Length < 1000)
            {
                restrictions = restrictions.Where(r => itemIds.Contains(r.ItemId));
            }
            // The columns are projected in the query and copied into TimePeriodQuantityRestriction
            // objects in memory. TimePeriod is then read from those objects.
            var loadedRestrictions = restrictions
                .Select(r => new { ItemId = r.ItemId, Type = r.Type, NumberOfPieces = r.NumberOfPieces, TimePeriodInTicks = r.TimePeriodInTicks }).AsEnumerable().Select(x => new TimePeriodQuantityRestriction { ItemId = x.ItemId, Type = x.Type, NumberOfPieces = x.NumberOfPieces, TimePeriodInTicks = x.TimePeriodInTicks }).ToArray();
            if (!loadedRestrictions.Any())
                return new Dictionary<string, int>();
            // The smallest start, meaning the longest period, bounds the single pick query shared
            // by all restrictions.
            var minimalBreakPoint = loadedRestrictions.Min(x => utcNow - x.TimePeriod);
            var picks = _pickRepository.Get().Where(p => p.UserName == name && itemIds.Contains(p.ItemId) && p.CreatedOn > minimalBreakPoint).Select(x => new { x.CreatedOn, x.ItemId, x.Quantity }).ToArray();
            return loadedRestrictions.GroupBy(r => r.ItemId).ToArray()
                .ToDictionary(group => group.Key, group =>
                {
                    var restrictionsByAclType = group.ToLookup(x => x.Type);
                    if (restrictionsByAclType.Contains(AclType.User))
                        return restrictionsByAclType[AclType.User].Select(r => r.NumberOfPieces - picks.Where(p => (p.CreatedOn > utcNow - r.TimePeriod) && (p.ItemId == group.Key)).Select(p => p.Quantity).DefaultIfEmpty(0).Sum()).DefaultIfEmpty(int.MaxValue).Min();
                    if (restrictionsByAclType.Contains(AclType.Role))
                        return restrictionsByAclType[AclType.Role].Select(r => r.NumberOfPieces - picks.Where(p => (p.CreatedOn > utcNow - r.TimePeriod) && (p.ItemId == group.Key)).Select(p => p.Quantity).DefaultIfEmpty(0).Sum()).DefaultIfEmpty(int.MaxValue).Min();
                    return int.MaxValue;
                });
        }

        /// <summary>
        /// Static per-pick caps with no pick history. A user cap replaces any role cap, and among
        /// several caps of the same kind the smallest applies.
        /// </summary>
        private IDictionary<string, int> GetItemsPickQuantityLimit(string[] itemIds, string name, string role)
        {
            var query = _pickQuantityRepository.Get()
                .Where(r => ((r.Type == AclType.User) && (r.Name == name))
                            || ((r.Type == AclType.Role) && (r.Name == role)));
            if (itemIds?.Length < 1000)
            {
                query = query.Where(r => itemIds.Contains(r.ItemId));
            }
            var restrictions = query;

            return restrictions.Select(r => new { ItemId = r.ItemId, Type = r.Type, NumberOfPieces = r.NumberOfPieces }).GroupBy(r => r.ItemId).ToDictionary(g => g.Key, g =>
            {
                var restrictionsByAclType = g.ToLookup(x => x.Type);
                if (restrictionsByAclType.Contains(AclType.User))
                    return restrictionsByAclType[AclType.User].Min(r => r.NumberOfPieces);
                if (restrictionsByAclType.Contains(AclType.Role))
                    return restrictionsByAclType[AclType.Role].Min(r => r.NumberOfPieces);
                return int.MaxValue;
            });
        }

        /// <summary>
        /// Single-item form of the per-pick cap. It looks up user restrictions first and role
        /// restrictions only when no user restriction exists. With neither, it returns
        /// int.MaxValue.
        /// </summary>
        public int GetItemPickQuantityLimit(string itemId, string name, string role)
        {
            var restrictions = _pickQuantityRepository.Get()
                .Where(r => ((r.Name == name) && (r.Type == AclType.User) && (r.ItemId == itemId)));
            if (restrictions.Any())
            {
                return restrictions.Min(r => r.NumberOfPieces);
            }
            restrictions = _pickQuantityRepository.Get()
                .Where(r => ((r.Name == role) && (r.Type == AclType.Role) && (r.ItemId == itemId)));
            return restrictions.Any() ? restrictions.Min(r => r.NumberOfPieces) : int.MaxValue;
        }


        /// <summary>
        /// Returns 0 for job-costed items, which forces the combined limit to 0. It returns an
        /// empty dictionary when the rule is switched off for the device.
        /// </summary>
        private IDictionary<string, int> GetItemsUsageCostTypeQuantityLimit(string[] itemIds, string deviceId)
        {
            var usageCostAllocationSettings = _deviceView.GetActiveCASet(deviceId);
            // Single() expects the settings source to hold exactly one row and throws otherwise.
            var isUsageCostAllocationSettingEnabled = _settingsService.Get().Select(x=> new{x.UseCostAllocation}).Single().UseCostAllocation;

            // With cost allocation enabled and an active set name for the device, job-costed items
            // are not blocked.
            if(isUsageCostAllocationSettingEnabled && !String.IsNullOrEmpty(usageCostAllocationSettings)){
                return new Dictionary<string, int>();
            }

            var items = _itemRepository.Get()
                .Where(item => item.UsageCost.Structure == UsageCostStructure.Job);
            
            // As in the other helpers, ids are filtered only below 1000 and non-null. Otherwise
            // every job-costed item receives a key.
            if (itemIds?.Length < 1000)
            {
                items = items.Where(item => itemIds.Contains(item.Id));
            }
            
            return items.Select(x=> x.Id).ToDictionary(x => x, item => 0);
        }


        /// <summary>
        /// Returns how long ago the current shift window began, using only the time-of-day parts of
        /// From, To and now. It returns null when either bound is missing or now lies outside the
        /// window.
        /// </summary>
        private TimeSpan? GetHistoryBreakpoint(ShiftQuantityRestriction restriction, DateTimeOffset now)
        {
            if (!restriction.From.HasValue || !restriction.To.HasValue)
                return null;
            var from = restriction.From.Value;
            var to = restriction.To.Value;
            // Times are turned into milliseconds since midnight. For example, 22:00 becomes
            // 79,200,000.
            var fromOffset = from.Hour * 60 * 60 * 1000 + from.Minute * 60 * 1000 + from.Second * 1000 +
                           from.Millisecond;
            var toOffset = to.Hour * 60 * 60 * 1000 + to.Minute * 60 * 1000 + to.Second * 1000 +
                           to.Millisecond;
            var nowOffset = now.Hour * 60 * 60 * 1000 + now.Minute * 60 * 1000 + now.Second * 1000 +
                          now.Millisecond;
            // A window that ends before midnight includes its start and excludes its end. Equal
            // From and To can never match.
            if (fromOffset <= toOffset)
            {
                if (fromOffset <= nowOffset && nowOffset < toOffset)
                {
                    return TimeSpan.FromMilliseconds(nowOffset - fromOffset);
                }
            }
            else if (fromOffset > toOffset)
            {
                // A window that wraps past midnight, such as 22:00 to 06:00, matches either from
                // its start until midnight or, on the following day, up to its end.
                if (fromOffset <= nowOffset)
                {
                    return TimeSpan.FromMilliseconds(nowOffset - fromOffset);
                }
                // Early-morning part of a wrapped shift. At 02:00 in a 22:00 to 06:00 shift, the
                // elapsed time is 7,200,000 ms for midnight to 02:00 plus 7,200,000 ms for 22:00
                // to midnight, which gives 4 hours.
                if (nowOffset < toOffset && nowOffset < fromOffset)
                {
                    const int oneDay = 24 * 60 * 60 * 1000;
                    var prevDayOffset = oneDay - fromOffset;
                    return TimeSpan.FromMilliseconds(nowOffset + prevDayOffset);
                }
            }
            // Times between To and From of a wrapped window also end up here.
            return null;
        }
    }
}
