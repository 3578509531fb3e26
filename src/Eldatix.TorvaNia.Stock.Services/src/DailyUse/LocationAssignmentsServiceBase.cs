/*
 * Shared base for services that clear stock locations on a device. RemoveStockLocationAssignments
 * reads the device's daily-use assignment views. For each assignment at one of the given
 * locations, it records withdrawals for what the assignment holds through the withdraw service and
 * then deletes the assignment.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    using System.Linq;
    using System.Threading;
    using System.Collections.Generic;
    using Eldatix.TorvaNia.Stock.DailyUse;
    using Eldatix.TorvaNia.Security;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;

    public abstract class LocationAssignmentsServiceBase
    {
        private readonly IDailyUseItemLocationAssignmentService _itemLocationAssignmentService;
        private readonly IWithdrawService _withdrawService;

        public LocationAssignmentsServiceBase(IDailyUseItemLocationAssignmentService itemLocationAssignmentService, IWithdrawService withdrawService)
        {
            this._itemLocationAssignmentService = itemLocationAssignmentService;
            this._withdrawService = withdrawService;
        }

        /// <summary>
        /// Locations with no matching assignment produce no withdraw or delete calls.
        /// </summary>
        protected void RemoveStockLocationAssignments(IEnumerable<StockLocationView> locations, string deviceId)
        {
            var itemLocationAssignments = this._itemLocationAssignmentService.GetEntitiesViews(deviceId);

            Withdraw withdraw = null;

            foreach (var location in locations)
            {
                // ToArray fixes the matching assignments for this location before any Delete runs
                // inside the loop.
                foreach (var locAssignment in itemLocationAssignments.Where(x => x.LocationId == location.Id).ToArray())
                {
                    // Serialized assignments produce one withdrawal of quantity 1 per serial
                    // number, e.g. three serials give three withdrawals; others give a single
                    // withdrawal of the assignment's whole Quantity. Each withdrawal is attributed
                    // to the user of the current thread principal.
                    if (locAssignment.SerialNumbers != null && locAssignment.SerialNumbers.Count() > 0)
                    {
                        foreach (var serialNumber in locAssignment.SerialNumbers)
                        {
                            withdraw = new Withdraw
                            {
                                ItemId = locAssignment.ItemId,
                                Quantity = 1,
                                StockLocationId = location.Id,
                                LocationRule = locAssignment.Rule,
                                UserName = Thread.CurrentPrincipal.GetUserName(),
                                DeviceId = deviceId,
                                SerialNumber = serialNumber
                            };
                            this._withdrawService.AddWithdraw(withdraw, null);
                        }
                    }
                    else
                    {
                        withdraw = new Withdraw
                        {
                            ItemId = locAssignment.ItemId,
                            Quantity = locAssignment.Quantity,
                            StockLocationId = location.Id,
                            LocationRule = locAssignment.Rule,
                            UserName = Thread.CurrentPrincipal.GetUserName(),
                            DeviceId = deviceId,
                        };
                        this._withdrawService.AddWithdraw(withdraw, null);
                    }

                    // Deletion follows the withdrawals, so an exception from AddWithdraw leaves
                    // the assignment in place.
                    this._itemLocationAssignmentService.Delete(locAssignment.Id);
                }
            }
        }
    }
}
