/*
 * Answers a GET for one transaction id by asking eight event services, one per movement type, for
 * their events with that id. Each event becomes a FlowTransaction row, and rows that share type,
 * item, location, location rule and lot are merged. GetDailyUseTransaction runs once per service
 * and fully materializes its rows, so every query has finished before grouping starts.
 * GetItemCustomFieldValues and TextToRule run for each event during that mapping, and a rule text
 * that cannot be parsed throws and ends the whole request. The only state shared between requests
 * is the static custom field regex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Http;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    /// <summary>
    /// Returns every stock movement of one transaction, merged per movement type, item, location,
    /// location rule and lot.
    /// </summary>
    public sealed class FlowTransactionsController : ApiController
    {
        /// <summary>
        /// Matches keys ending in "CustomField" plus digits or "CF" plus digits, with any prefix;
        /// "ItemCustomField12" yields id "12" and "CustomFieldCF4" yields "CF4".
        /// </summary>
        private static Regex _customFieldRegex = new Regex(@"CustomField(?<CFID>\d+|CF\d+)$");

        /// <summary>
        /// Each service supplies the events of one movement type; Get pairs each one with its
        /// FlowTransactionType, and only the inventory service is given its own quantity rule.
        /// </summary>
        private readonly IPickEventService _pickEventService;
        private readonly IReturnEventService _returnEventService;
        private readonly IInventoryEventService _inventoryEventService;
        private readonly IRestockEventService _restockEventService;
        private readonly IWithdrawEventService _withdrawEventService;
        private readonly IRecycleEventService _recycleEventService;
        private readonly IScrapEventService _scrapEventService;
        private readonly IPlacementEventService _placementEventService;

        public FlowTransactionsController(
            IPickEventService pickEventService,
            IReturnEventService returnEventService,
            IInventoryEventService inventoryEventService,
            IRestockEventService restockEventService,
            IWithdrawEventService withdrawEventService,
            IRecycleEventService recycleEventService,
            IScrapEventService scrapEventService,
            IPlacementEventService placementEventService)
        {
            _pickEventService = pickEventService;
            _returnEventService = returnEventService;
            _inventoryEventService = inventoryEventService;
            _restockEventService = restockEventService;
            _withdrawEventService = withdrawEventService;
            _recycleEventService = recycleEventService;
            _scrapEventService = scrapEventService;
            _placementEventService = placementEventService;
        }

        [HttpGet]
        public IHttpActionResult Get([FromUri] string transactionId)
        {
            // An invalid model state returns 400 before any service is queried.
            if (!ModelState.IsValid) return BadRequest(ModelState);

            // The locale picks which item description translation is shown.
            var locale = Thread.CurrentPrincipal.GetLocale();

            // Rows come out in this service order: Pick, Return, Restock, Inventory, Withdraw,
            // Recycle, Scrap, Placement. GroupBy keeps groups in the order their keys are first
            // seen, so the response follows the same order. Inventory rows carry the difference
            // from the expected count, so 7 counted against 10 expected gives -3.
            var transactions = GetDailyUseTransaction(_pickEventService, transactionId, locale, FlowTransactionType.Pick)
                .Concat(GetDailyUseTransaction(_returnEventService, transactionId, locale, FlowTransactionType.Return))
                .Concat(GetDailyUseTransaction(_restockEventService, transactionId, locale, FlowTransactionType.Restock))
                .Concat(GetDailyUseTransaction(_inventoryEventService, transactionId, locale, FlowTransactionType.Inventory, inventoryEvent => inventoryEvent.Quantity - inventoryEvent.ExpectedQuantity))
                .Concat(GetDailyUseTransaction(_withdrawEventService, transactionId, locale, FlowTransactionType.Withdraw))
                .Concat(GetDailyUseTransaction(_recycleEventService, transactionId, locale, FlowTransactionType.Recycle))
                .Concat(GetDailyUseTransaction(_scrapEventService, transactionId, locale, FlowTransactionType.Scrap))
                .Concat(GetDailyUseTransaction(_placementEventService, transactionId, locale, FlowTransactionType.Placement))
                .ToArray();

            // A transaction id with no matching events gives 200 with an empty array, not an
            // error.
            return Ok(GroupTransactions(transactions));
        }

        /// <summary>
        /// Quantities of merged rows are summed, and every other field comes from the group's first
        /// row. For example, two Pick rows for the same item, location, rule and lot with
        /// quantities 2 and 3 become one row with quantity 5 and the first row's Id. For serialized
        /// items the lot is dropped from the key, yet the output still shows the first row's lot.
        /// </summary>
        private FlowTransaction[] GroupTransactions(FlowTransaction[] transactions)
        {
            // Type is part of the key, so events from different services never merge, and First()
            // is always the earliest event that one service returned.
            var flows = transactions
                .GroupBy(x => new { x.Type, x.ItemId, x.LocationId, x.LocationRule, LotNumber = x.IsSerialized ? null : x.LotNumber }) // serialized items always group in one per location
                .Select(x => new FlowTransaction
                {
                    Id = x.First().Id,
                    ItemId = x.Key.ItemId,
                    ItemName = x.First().ItemName,
                    ItemExternalId = x.First().ItemExternalId,
                    ItemType = x.First().ItemType,
                    CustomFieldValues = x.First().CustomFieldValues,
                    OrderCode = x.First().OrderCode,
                    ServiceCode = x.First().ServiceCode,
                    BarCode = x.First().BarCode,
                    Description = x.First().Description,
                    IsAssembly = x.First().IsAssembly,
                    LocationId = x.Key.LocationId,
                    LocationName = x.First().LocationName,
                    LocationRule = x.Key.LocationRule,
                    Manufacturer = x.First().Manufacturer,
                    OwnCategory = x.First().OwnCategory,
                    PackageQuantity = x.First().PackageQuantity,
                    Quantity = x.Sum(i => i.Quantity),
                    Type = x.First().Type,
                    Vendor = x.First().Vendor,
                    LotNumber = x.First().LotNumber
                });
            // ToArray runs the grouping once here, so the response holds a fixed array rather than
            // a deferred query.
            return flows.ToArray();
        }

        /// <summary>
        /// Every T shares the ServiceEvent properties, so one mapping serves all eight services;
        /// quantityProvider, when given, replaces the event's own Quantity. The description uses
        /// the translation whose CultureCode equals the locale exactly, and falls back to
        /// ItemDescription when there are no translations, none match, or the match is null. A
        /// missing PackageQuantity becomes 1, and Type holds the enum name as text, such as "Pick".
        /// </summary>
        private static IEnumerable<FlowTransaction> GetDailyUseTransaction<T>(IEventService<T> service, string transactionId, string locale, FlowTransactionType type, Func<T, int> quantityProvider = null)
            where T : ServiceEvent
        {
            // The filter is applied before AsEnumerable; the translation lookup, custom field
            // parsing and rule parsing after it run in memory.
            var transactions = service.Get()
                .Where(x => x.TransactionId == transactionId)
                .AsEnumerable()
                .Select(x => new FlowTransaction
                {
                    Id = x.Id,
                    ItemId = x.ItemId,
                    ItemName = x.ItemName,
                    ItemExternalId = x.ItemExternalId,
                    Description = x.ItemTranslations?.FirstOrDefault(y => y.CultureCode == locale)?.Translation ?? x.ItemDescription,
                    ItemType = (ItemType)x.ItemType.Value,
                    OwnCategory = x.CategoryName,
                    IsAssembly = x.IsAssembly,
                    IsSerialized = x.IsSerialized,
                    PackageQuantity = x.PackageQuantity ?? 1,
                    Manufacturer = x.ManufacturerName,
                    Vendor = x.VendorName,
                    OrderCode = x.OrderCode,
                    ServiceCode = x.ServiceCode,
                    CustomFieldValues = GetItemCustomFieldValues(x),
                    LocationName = x.StockLocationName,
                    LocationId = x.StockLocationId,
                    Quantity = quantityProvider?.Invoke(x) ?? x.Quantity,
                    Type = type.ToString(),
                    LocationRule = TextToRule(x.StockLocationRule),
                    LotNumber = x.LotNumber
                });
            // Materialized so that a parse failure in TextToRule is thrown here rather than later
            // during grouping.
            return transactions.ToArray();
        }

        /// <summary>
        /// The three fixed fields are skipped when blank, but matching extra fields are kept even
        /// when empty or null.
        /// </summary>
        private static ICollection<CustomFieldValueView> GetItemCustomFieldValues(ServiceEvent @event)
        {
            // Fixed fields are added first, in the order 1, 2, 3, then matching extra fields in
            // ExtraFields order. Ids are not deduplicated, so CustomField1 and an extra key
            // "ItemCustomField1" both produce id "1".
            var valueViews = new List<CustomFieldValueView>();

            // A value of only whitespace, such as "  ", counts as blank and is skipped.
            if (!string.IsNullOrWhiteSpace(@event.CustomField1))
            {
                valueViews.Add(new CustomFieldValueView
                {
                    CustomFieldId = "1",
                    Value = @event.CustomField1
                });
            }
            if (!string.IsNullOrWhiteSpace(@event.CustomField2))
            {
                valueViews.Add(new CustomFieldValueView
                {
                    CustomFieldId = "2",
                    Value = @event.CustomField2
                });
            }
            if (!string.IsNullOrWhiteSpace(@event.CustomField3))
            {
                valueViews.Add(new CustomFieldValueView
                {
                    CustomFieldId = "3",
                    Value = @event.CustomField3
                });
            }

            // Keys that do not match are ignored; a matching value is turned into text with
            // ToString, and a null value stays null.
            foreach (var extraEventField in @event.ExtraFields)
            {
                // The pattern is anchored only at the end, so any prefix is accepted, but a key
                // like "CustomField12x" does not match.
                var regMatch = _customFieldRegex.Match(extraEventField.Key);
                if (regMatch.Success)
                {
                    valueViews.Add(new CustomFieldValueView
                    {
                        CustomFieldId = regMatch.Groups["CFID"].Value,
                        Value = extraEventField.Value?.ToString()
                    });
                }
            }

            return valueViews;
        }

        /// <summary>
        /// "New" is an extra alias for NewLocationCreation; null or empty gives null; any other
        /// text must match an enum member exactly, including case.
        /// </summary>
        private static LocationAssignmentRule? TextToRule(string assignmentRule)
        {
            // Checked before Enum.Parse, because "New" is accepted only through this alias.
            if (assignmentRule == "New") return LocationAssignmentRule.NewLocationCreation;
            try
            {
                // Enum.Parse also accepts numeric text such as "5" and comma-separated names. Text
                // of only whitespace, such as " ", passes IsNullOrEmpty, fails in Enum.Parse and
                // ends up in the catch.
                return !string.IsNullOrEmpty(assignmentRule) ? (LocationAssignmentRule?) Enum.Parse(typeof(LocationAssignmentRule), assignmentRule) : null;
            }
            catch (Exception)
            {
                // Unknown values fail the whole request with a message listing the accepted names.
                var options = "New," + string.Join(",", Enum.GetNames(typeof(LocationAssignmentRule)));
                // The message lists "New" first, then every enum name, joined by commas with no
                // spaces.
                throw new Exception(assignmentRule + " is not a valid value for LocationAssignmentRule. Possible values: " + options);
            }
        }
    }
}
