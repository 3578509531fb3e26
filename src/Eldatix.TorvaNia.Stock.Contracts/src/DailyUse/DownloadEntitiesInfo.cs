/*
 * Carries a device and whether its structure changed as the result of a recursive workflow step,
 * together with an optional command for the next step.
 */
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse
{
    public class DownloadEntitiesInfo : IRecursiveWorkflowResult<DownloadEntitiesInfo>
    {
        /// <summary>
        /// Chains to the three-argument constructor with null, so NextWorkflow starts unset.
        /// </summary>
        public DownloadEntitiesInfo(Device device, bool deviceStructureChanged) : this(device, deviceStructureChanged, null)
        {
            
        }

        public DownloadEntitiesInfo(Device device, bool deviceStructureChanged, IExecResultCommand<DownloadEntitiesInfo> nextWorkflow)
        {
            Device = device;
            DeviceStructureChanged = deviceStructureChanged;
            NextWorkflow = nextWorkflow;
        }

        public Device Device { get; set; }

        public bool DeviceStructureChanged { get; set; }

        public IExecResultCommand<DownloadEntitiesInfo> NextWorkflow { get; set; }
    }
}
