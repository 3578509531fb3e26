using System;
using Xunit;

namespace AP.Tests
{
    public class SingleInstanceChannelNameTests
    {
        [Fact]
        public void Second_start_of_an_app_with_a_long_name_forwards_its_arguments()
        {
            // As long as the name an app started from a deep folder gets (the folder joins the name)
            SingleInstanceTests.AssertSecondStartForwards("AP.Tests-" + new string('x', 100) + Guid.NewGuid().ToString("N"), "alpha");
        }
    }
}
