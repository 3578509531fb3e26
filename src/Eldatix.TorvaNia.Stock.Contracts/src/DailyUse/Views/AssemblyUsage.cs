/*
 * Data shapes for assemblies and stock adjustments in daily use: a model of an assembly item with
 * its serial numbers, an item's device and location assignments, one adjustment line, and the
 * request and quantity shapes for picking assembly parts. AssemblyPickView wraps a single quantity
 * line under a transaction and pick list, whereas AssemblyPickItemsView carries several Pick
 * entities plus an untyped data context.
 */
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class AssemblyModelView
    {
        public string Id { get; set; }
        public string ItemId { get; set; }
        public string ExternalId { get; set; }
        public string Name { get; set; }
        public Lookups.ItemType ItemType { get; set; }
        public string Description { get; set; }
        public bool IsSerialized { get; set; }
        public bool HasLotNumbersTracking { get; set; }
        public int? PackageQuantity { get; set; }

        public string OwnCategroy { get; set; }
        public string CustomField1 { get; set; }
        public string CustomField2 { get; set; }
        public string CustomField3 { get; set; }
        public string Vendor { get; set; }
        public string Manufacturer { get; set; }

        /// <summary>
        /// Serial numbers of the assembly item; may be empty for items that are not serialized.
        /// </summary>
        public ICollection<string> SerialNumbers { get; set; }
    }

    public class AssignmentsListView
    {
        public ItemDeviceAssignmentView DeviceAssignment { get; set; }

        public IEnumerable<ItemLocationAssignmentView> LocationAssignments { get; set; }
    }

    public class AdjustItem
    {
        public string Id { get; set; }

        public int Quantity { get; set; }

        public string ItemId { get; set; }

        public string LocationId { get; set; }

        /// <summary>
        /// Nullable, so an adjustment can carry no location rule at all.
        /// </summary>
        public LocationAssignmentRule? LocationRule { get; set; }

        public int Version { get; set; }

        public ICollection<string> SerialNumbers { get; set; }

        public string LotNumber { get; set; }

        /// <summary>
        /// Renders id, serial numbers joined by commas and quantity; a null SerialNumbers list
        /// prints as empty, e.g. serials A and B with quantity 2 give SerialNumbers=A,B,
        /// Quantity=2.
        /// </summary>
        public override string ToString()
        {
            return $"AdjustItem(Id={Id}, SerialNumbers={string.Join(",", SerialNumbers ?? new string[0])}, Quantity={Quantity})";
        }
    }

    public class AssemblyPickView
    {
        public string TransactionId { get; set; }
        public string PickListId { get; set; }
        public AssemblyQuantityModelView Entity { get; set; }
    }

    public class AssemblyPickItemsView
    {
        public IEnumerable<Pick> Entities { get; set; }
        public string TransactionId { get; set; }
        /// <summary>
        /// Typed as object, so any caller-defined context can travel with the picks.
        /// </summary>
        public object DataContext { get; set; }
    }

    public class AssemblyQuantityModelView
    {
        public string Id { get; set; }
        public string ItemId { get; set; }
        public string ItemName { get; set; }
        public int Quantity { get; set; }
        public string SerialNumber { get; set; }
        public string LotNumber { get; set; }
        /// <summary>
        /// Cost allocations chosen for this one quantity line.
        /// </summary>
        public ICollection<SelectedCostAllocation> SelectedCostAllocations { get; set; }
    }

}
