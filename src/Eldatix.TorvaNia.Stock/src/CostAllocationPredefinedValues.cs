/*
 * Gathers fixed text values into one static class so callers compare against shared constants
 * instead of repeating literals.
 */
namespace Eldatix.TorvaNia.Stock
{
    public static class CostAllocationPredefinedValues
    {
        public const string Project = "Project";
        public const string Machine = "Machine";
        public const string Operation = "Operation";
        public const string Component = "Component";
        /// <summary>
        /// The step-type values differ from their names: WorkOrderStepType holds "Work order", with
        /// a space, so comparisons must use the constant.
        /// </summary>
        public const string WorkOrderStepType = "Work order";
        public const string OrderStepType = "Order";
        public const string ProductionCellStepType = "Production cell";
        public const string SiteStepType = "Site";
        public const string DepartmentStepType = "Department";
        public const string OrganizationStepType = "Organization";
    }
}
