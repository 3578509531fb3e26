using System;
using Eldatix.TorvaNia.Notifications.Client.DailyUse;
using Xunit;
using Xunit.Abstractions;
namespace Synchronization.Tests
{
    public class DebugTests
    {
        private readonly ITestOutputHelper _out;
        public DebugTests(ITestOutputHelper o) { _out = o; }
        [Fact]
        public void Dbg()
        {
            new ListeningServiceTests().Dispose();
            try { DailyUseNotificationClient.Instance.NotifyCardData("x"); } catch (Exception e) { _out.WriteLine(e.ToString()); }
            Assert.True(false);
        }
    }
}
