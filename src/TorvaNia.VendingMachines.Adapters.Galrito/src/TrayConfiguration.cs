/*
 * Caches the boxes on each tray, keyed by elevator name and tray number, as built from storage
 * module stock locations. Load replaces the entries for the given modules, IsEqual checks whether
 * a module list would yield the same cached layout, and Trays lists what is stored for one
 * elevator. Tray numbers come from int.Parse on module ids, so a non-numeric id throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.VendingMachines;
using Galrito.CompactTalk.Framework.Devices;

namespace TorvaNia.VendingMachines.Adapters.Galrito
{
    internal class TrayConfiguration
    {
        private Dictionary<(string, int), Box[]> _trays = new Dictionary<(string, int), Box[]>();

        public void Load(string elevator, StorageModuleInfo[] modules)
        {
            // Removes every given module first, so one that now has no stock locations loses its
            // old boxes. Trays of this elevator that are absent from the list are kept.
            foreach (var m in modules)
                _trays.Remove((elevator, int.Parse(m.Id)));

            foreach (var m in modules.OrderBy(x => x.Id))
            {
                if (m.StockLocations?.Any() != true)
                    continue;

                _trays[(elevator, int.Parse(m.Id))] = GetBoxes(m.StockLocations);
            }
        }

        public bool IsEqual(string elevator, StorageModuleInfo[] modules)
        {
            // A null list is reported as equal to whatever is cached.
            if (modules == null)
                return true;

            // Modules without stock locations are ignored. This count check, together with the
            // per-tray key check below, means every cached tray of the elevator must match a
            // module in the list.
            if (modules.Where(x => x.StockLocations?.Any() == true).Count() != _trays.Where(x => x.Key.Item1 == elevator).Count())
                return false;

            foreach (var m in modules.OrderBy(x => x.Id))
            {
                if (m.StockLocations?.Any() != true)
                    continue;

                if (!_trays.ContainsKey((elevator, int.Parse(m.Id))))
                    return false;

                Box[] boxes1 = GetBoxes(m.StockLocations);
                Box[] boxes2 = _trays[(elevator, int.Parse(m.Id))];

                if (!IsBoxesEqual(boxes1, boxes2))
                    return false;
            }

            return true;
        }

        public IEnumerable<TrayBoxesCollection> Trays(string elevator)
        {
            return _trays
                .Where(x => x.Key.Item1 == elevator)
                .Select(x => new TrayBoxesCollection
                {
                    TrayNo = x.Key.Item2,
                    Boxes = x.Value
                });
        }

        private bool IsBoxesEqual(Box[] boxes1, Box[] boxes2)
        {
            if (boxes1.Length != boxes2.Length)
                return false;

            var comparer = new BoxEqualityComparer();
            // Box order is ignored. Each box in the first array only has to appear somewhere in
            // the second, matched by its full name.
            foreach (var b in boxes1)
                if (!boxes2.Contains(b, comparer))
                    return false;

            return true;
        }

        private Box[] GetBoxes(StockLocationInfo[] locations)
        {
            // YPos is Y minus the height, e.g. Y 100 with SizeY 20 gives YPos 80. A missing
            // coordinate or size makes Value throw.
            return locations.Select(x => new Box
            {
                Name = x.Name,
                XPos = x.X.Value,
                YPos = x.Y.Value - x.SizeY.Value,
                XSize = x.SizeX.Value,
                YSize = x.SizeY.Value
            }).ToArray();
        }

        public class TrayBoxesCollection
        {
            public int TrayNo { get; set; }
            public Box[] Boxes { get; set; }
        }

        private sealed class BoxEqualityComparer : IEqualityComparer<Box>
        {
            public bool Equals(Box x, Box y)
            {
                // Two nulls also count as unequal, because this check runs before the reference
                // check.
                if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null))
                    return false;

                if (object.ReferenceEquals(x, y))
                    return true;

                return Box.MakeFullName(x.Name, x.XPos, x.YPos, x.XSize, x.YSize, x.Para1, x.Para2) == Box.MakeFullName(y.Name, y.XPos, y.YPos, y.XSize, y.YSize, y.Para1, y.Para2);
            }

            public int GetHashCode(Box box)
            {
                return Box.MakeFullName(box.Name, box.XPos, box.YPos, box.XSize, box.YSize, box.Para1, box.Para2).GetHashCode();
            }
        }
    }
}
