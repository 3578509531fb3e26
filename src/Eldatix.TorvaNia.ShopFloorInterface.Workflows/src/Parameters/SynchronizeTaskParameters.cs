/*
 * Holds the inputs of one synchronization task: a device id and two flags.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Parameters
{
    class SynchronizeTaskParameters
    {
        public string DeviceId { get; set; }

        public bool ChangesOnly { get; set; }

        public bool Force { get; set; }
    }
}
