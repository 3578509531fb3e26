/*
 * Admin portal rights added on top of Privileges, one flag each: inventory from the portal, stock
 * administration, daily use, item overview, ABC classification and stock optimization.
 */
using Eldatix.TorvaNia.Domain.Model.AccessControl;

namespace Eldatix.TorvaNia.Stock.Administration
{
    public class AdminPortalPrivileges : Privileges
    {
        public bool CanPerformInventoryFromAdminPortal { get; set; }

        public bool CanAccessStockAdministration { get; set; }

        public bool CanAccessStockDailyUse { get; set; }

        public bool CanViewItemOverview { get; set; }

        public bool CanAccessAbcClassification { get; set; }

        public bool CanAccessStockOptimization { get; set; }
    }
}
