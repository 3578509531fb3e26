/*
 * Supplies the administration side with its fixed lookup value sets and their translations. Most
 * lookups are made from enums through the base class's FromEnum. The rest are hand-built lists
 * held in static fields: some list only chosen enum members, others hold plain strings. Get
 * returns every lookup as an in-memory queryable. GetTranslations pairs several of these same ids
 * and values with entries from the lookups resource manager, so the two must stay in step.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Infrastructure
{
    public class StockAdministrationLookupRepository : LookupRepository
    {
        /// <summary>
        /// Manufacturer names are literal strings, not enum names, and are returned in the listed
        /// order under the id "Manufacturer".
        /// </summary>
        private static readonly Lookup Manufacturer = new Lookup
        {
            Id = "Manufacturer",
            Values = new[]
            {
                "Lista",
                "Lista2023",
                "GenericDrawer",
                "Lantario",
                "NorteTor",
                "LantarioTB300",
                "Mph",
                "NORBETRA-L-01",
                "NORBETRA-L-03",
                "NORBETRA-L-05",
                "NORBETRA-L-05-2",
                "Axcess",
                "Edge",
                "MegaStore",
                "Solo",
                "AutoCribTX750",
                "AutoCribVX500",
                "AutoCribVX1000",
                "AutoCribLX2000",
                "AutoCribAutoLockerFX",
                "KardexShuttleXP",
                "KardexMegamatRS",
                "SignifiToolbox",
                "ModulaLift",
                "MphAvc100",
                "GalritoCompact",
                "HanelLift",
                "AhnoSmartLock",
                "AhnoToolAssembly"
            }
        };

        /// <summary>
        /// A lookup with exactly one allowed value.
        /// </summary>
        private static readonly Lookup ManufacturerConfiguration = new Lookup
        {
            Id = "ManufacturerConfiguration",
            Values = new[] { "DSLPC" }
        };

        /// <summary>
        /// Values are taken from Language.SupportedLanguages, and the lookup id is "Language".
        /// </summary>
        private static readonly Lookup LanguageConfiguration = new Lookup
        {
            Id = "Language",
            Values = Language.SupportedLanguages
        };

        /// <summary>
        /// Listed by name with nameof instead of FromEnum, so only these DeviceStatus members
        /// appear, in this order.
        /// </summary>
        private static readonly Lookup DeviceStatusLookup = new Lookup
        {
            Id = "DeviceStatus",
            Values = new[]
            {
                nameof(DeviceStatus.Connected),
                nameof(DeviceStatus.Locked),
                nameof(DeviceStatus.NotSynchronized),
                nameof(DeviceStatus.WaitingForLock),
                nameof(DeviceStatus.WaitingForUnlock),
                nameof(DeviceStatus.DelayedSynchronization),
                nameof(DeviceStatus.Offline)
            }
        };

        /// <summary>
        /// Same pattern as the device status lookup: only the listed ItemsImportResult members are
        /// offered, in this order.
        /// </summary>
        private static readonly Lookup ItemsImportResultLookup = new Lookup
        {
            Id = "ItemsImportResult",
            Values = new[]
            {
                nameof(ItemsImportResult.Ok),
                nameof(ItemsImportResult.NotFound),
                nameof(ItemsImportResult.Error),
                nameof(ItemsImportResult.ServiceUnavailable),
                nameof(ItemsImportResult.UpdateDisallowed),
                nameof(ItemsImportResult.CannotFindOrCreateManufacturer),
                nameof(ItemsImportResult.ItemAlreadyExists),
                nameof(ItemsImportResult.InsufficientCredits),
                nameof(ItemsImportResult.ItemIdNotProvidedByCatalog),
                nameof(ItemsImportResult.NameNotProvidedByCatalog),
                nameof(ItemsImportResult.CustomFieldNotProvidedByCatalog)
            }
        };

        /// <summary>
        /// The id is "ItemStatus". These values, in this order, are also what GetTranslations
        /// translates for item status.
        /// </summary>
        private static readonly Lookup ItemStatusLookup = new Lookup()
        {
            Id = nameof(ItemStatus),
            Values = new[]
            {
                nameof(ItemStatus.Imported),
                ItemStatus.Active.ToString(),
                ItemStatus.EOL.ToString(),
                ItemStatus.Discontinued.ToString(),
                ItemStatus.NotActive.ToString(),
                ItemStatus.Inactive.ToString(),
                ItemStatus.Deleted.ToString()
            }
        };

        /// <summary>
        /// Only Sunday and Monday can be chosen as the first day of the week. The id comes from
        /// nameof of the field itself.
        /// </summary>
        private static readonly Lookup FirstDayOfWeek = new Lookup
        {
            Id = nameof(FirstDayOfWeek),
            Values = new[]
            {
                DayOfWeek.Sunday.ToString(),
                DayOfWeek.Monday.ToString()
            }
        };

        /// <summary>
        /// The id is "LocationAssignmentRule", not the field name. It holds five rules, which the
        /// durable lookup below filters.
        /// </summary>
        private static readonly Lookup ItemLocationAssignmentRuleLookup = new Lookup()
        {
            Id = "LocationAssignmentRule",
            Values = new[]
            {
                LocationAssignmentRule.FirstAvailablePhysicalFit.ToString(),
                LocationAssignmentRule.ReservedLocation.ToString(),
                LocationAssignmentRule.QuantityDrivenLocation.ToString(),
                LocationAssignmentRule.BestPhysicalFit.ToString(),
                LocationAssignmentRule.FirstAvailablePhysicalAndQuantityDrivenLocation.ToString()
            }
        };

        /// <summary>
        /// Static fields are initialized in textual order, so this must stay below
        /// ItemLocationAssignmentRuleLookup. Placed above it, that field would still be null here
        /// and reading Values would throw. Example: the five rules minus
        /// FirstAvailablePhysicalAndQuantityDrivenLocation leave four.
        /// </summary>
        private static readonly Lookup DurableItemLocationAssignmentRuleLookup = new Lookup()
        {
            Id = "DurableLocationAssignmentRule",
            Values = ItemLocationAssignmentRuleLookup.Values.Where(x => x != LocationAssignmentRule.FirstAvailablePhysicalAndQuantityDrivenLocation.ToString()).ToArray()
        };
        /// <summary>
        /// Cost allocation steps are display strings, some containing spaces. GetTranslations uses
        /// these same strings as the values to translate.
        /// </summary>
        private static readonly Lookup CostAllocationStepsLookup = new Lookup()
        {
            Id = "CostAllocationStep",
            Values = new[]
            {
                "Component",
                "Department",
                "Machine",
                "Operation",
                "Order",
                "Organization",
                "Production cell",
                "Project",
                "Site",
                "Work order"
            }
        };

        /// <summary>
        /// Not returned by Get; in this class it is used only to produce translations for the
        /// ItemStockStatus values.
        /// </summary>
        private static readonly Lookup ItemStockStatusLookup = new Lookup()
        {
            Id = nameof(ItemStockStatus),
            Values = new[]
            {
                nameof(ItemStockStatus.Ok),
                nameof(ItemStockStatus.Critical),
                nameof(ItemStockStatus.Alert)
            }
        };

        /// <summary>
        /// Builds a new array on each call. FromEnum lookups are created anew, while the hand-built
        /// ones are the shared static instances. AsQueryable only wraps the in-memory array, so
        /// queries run as LINQ to Objects.
        /// </summary>
        public override IQueryable<Lookup> Get()
        {
            return new[]
            {
                FromEnum<Lookups.ItemIdentification>(),
                FromEnum<Domain.Model.Lookups.ItemClassification>(),
                FromEnum<Lookups.QuantityType>(),
                FromEnum<ReminderType>(),
                FromEnum<CurrencyPosition>(),
                FromEnum<DecimalSeparator>(),
                FromEnum<DigitGroupingSeparator>(),
                FromEnum<CostAllocationValueType>(),
                ItemLocationAssignmentRuleLookup,
                DurableItemLocationAssignmentRuleLookup,
                FromEnum<ServiceType>(),
                FromEnum<TimeUnits>(),
                FromEnum<UsageCostStructure>(),
                FromEnum<GtcClassification>(),
                FromEnum<ItemType>(),
                ItemStatusLookup,
                FromEnum<StockType>(),
                FromEnum<AuthenticationType>(),
                FromEnum<PickingFlow>(),
                FromEnum<DeviceType>(),
                Manufacturer,
                ManufacturerConfiguration,
                LanguageConfiguration,
                FromEnum<DocumentType>(),
                FromEnum<ReferenceType>(),
                DeviceStatusLookup,
                ItemsImportResultLookup,
                FromEnum<Lookups.StorageDeviceStatus>(),
                FromEnum<Lookups.RestockFromService>(),
                FromEnum<Lookups.RemoteControlInformationStatus>(),
                FromEnum<Lookups.AvailabilityState>(),
                FromEnum<Lookups.SerializedInstanceStatus>(),
                FromEnum<CabinetType>(),
                FromEnum<StockLocationStatus>(),
                FromEnum<Lookups.DailyUseItemIdentification>(),
                FromEnum<Lookups.AdministrationItemIdentification>(),
                FromEnum<Domain.Model.Lookups.UnitOfMeasure>(),
                FromEnum<Domain.Model.Lookups.PerUnitOfMeasure>(),
                CostAllocationStepsLookup,
                FirstDayOfWeek,
                FromEnum<ManipulationSortType>(),
                FromEnum<ItemViewType>(),
                FromEnum<PriceType>(),
                FromEnum<TrayGridSize>(),
                FromEnum<ToolLifeUnit>(),
                FromEnum<SynchronizationType>(),
                FromEnum<Domain.Model.Lookups.CustomFieldType>(),
                FromEnum<Domain.Model.Lookups.CustomFieldEntity>(),
                FromEnum<PickListStatus>()
            }.AsQueryable();
        }

        /// <summary>
        /// Translations cover only some lookups. Enums go through EnumTranslations, and string
        /// lists through ValuesTranslations using the same id and values as their lookup. All of
        /// them use the lookups resource manager. The return-type entry uses ids and values from
        /// DailyUse.Lookups.TypeOfReturn, which Get does not return.
        /// </summary>
        public override IEnumerable<LookupTranslations> GetTranslations()
        {
            return new[]
            {
                EnumTranslations<ItemType>(AdminPortal.Resources.Resources.LookupsResource.ResourceManager),
                ValuesTranslations(DailyUse.Lookups.TypeOfReturn.Id, DailyUse.Lookups.TypeOfReturn.All, AdminPortal.Resources.Resources.LookupsResource.ResourceManager),
                EnumTranslations<LocationAssignmentRule>(AdminPortal.Resources.Resources.LookupsResource.ResourceManager, x=>x.GetName()),
                ValuesTranslations(CostAllocationStepsLookup.Id, CostAllocationStepsLookup.Values, AdminPortal.Resources.Resources.LookupsResource.ResourceManager),
                ValuesTranslations(ItemStatusLookup.Id, ItemStatusLookup.Values, AdminPortal.Resources.Resources.LookupsResource.ResourceManager),
                ValuesTranslations(ItemStockStatusLookup.Id, ItemStockStatusLookup.Values, AdminPortal.Resources.Resources.LookupsResource.ResourceManager),
                EnumTranslations<DeviceType>(AdminPortal.Resources.Resources.LookupsResource.ResourceManager)
            };
        }
    }
}
