using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.VendingMachines;
using Xunit;

namespace VendingAdapters.Tests
{
    /// <summary>
    /// The Galrito Compact lift through the vending service, against the in-memory CompactTalk stand-in.
    /// </summary>
    public class GalritoServiceTests
    {
        [Fact(Timeout = 30000)]
        public Task Galrito_Pick_FetchesTray_ActionDoneFinishes_AndConfigurationIsTaken() => Task.Run(async () =>
        {
            // The lift is reached by IP address, and no COM port is used.
            var vending = new ServiceHarness("S-Galrito", "GalritoCompact", ipAddress: "127.0.0.1:5000", serialNumber: "1");

            vending.Service.PickMany(0, new[] { ServiceHarness.Location("Box1", "7") }, (int)AdapterType.GalritoCompactLift, DeviceType.Robot, vending.Device, true, "Pick");
            Assert.True(vending.WaitFor(EventType.MODULE_FETCHED));
            // Processing is reported first, then fetching, before the tray is reported as fetched.
            Assert.Equal(new[] { EventType.ProcessingPickMany, EventType.FETCHING }, vending.Events.Take(2).ToArray());

            vending.Service.ActionDone((int)AdapterType.GalritoCompactLift, vending.Device);
            // The operator's ActionDone ends the pick, and PickManyFinished is reported twice.
            Assert.True(ServiceHarness.WaitUntil(() => vending.Events.Count(x => x == EventType.PickManyFinished) == 2));

            // A configuration update for the lift must be accepted without a failure.
            await vending.Service.UpdateConfigurationAsync(vending.Device, (int)AdapterType.GalritoCompactLift, "1",
                new[] { new StorageModuleInfo { Id = "7", IsControlled = true, LocationsCount = 2 } });
            Assert.DoesNotContain(EventType.Failure, vending.Events);
        });
    }
}
