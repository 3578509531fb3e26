/*
 * Assigns group numbers to ItemLocationView values fed one at a time in order, so the instance
 * keeps state between calls and serves a single ordered pass. The first call returns 1, and later
 * calls either keep the current number or move to the next one.
 */
using System;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers
{
    internal class ItemGroupCalculator
    {
        private Int32 _currentId;
        private ItemLocationView _latestLocation;

        public Int32? GetNext(ItemLocationView location)
        {
            if (_latestLocation == null)
            {
                _latestLocation = location;

                return ++_currentId;
            }

            // Example: the previous location is item A in open storage and the next is item B not
            // in open storage, so the result is current+1. The same item, or B also in open
            // storage, keeps the current number.
            if (_latestLocation.ItemId != location.ItemId &&
               _latestLocation.IsOpenStorageDevice && !location.IsOpenStorageDevice)
            {
                _latestLocation = location;

                return ++_currentId;
            }
            
            _latestLocation = location;

            return _currentId;
        }
    }
}
