using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorvaNia.VendingMachines.Adapters.SignifiToolbox;
using TorvaNia.VendingMachines.Adapters.SignifiToolbox.Definitions;
using TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports;
using Xunit;

namespace VendingAdapters.Tests
{
    /// <summary>
    /// A Signifi toolbox at the adapter's communication interface: answers each command frame
    /// with the report frames the toolbox sends.
    /// </summary>
    internal sealed class SignifiToolboxSimulator : Communication
    {
        public readonly List<string> Received = new List<string>();
        private bool _open;

        public override bool IsOpen => _open;
        public override void Open() => _open = true;
        public override void Close() => _open = false;

        protected override void Write(string frame)
        {
            Received.Add(frame);
            var command = frame.Trim('%', '\n');
            string reply;
            if (command == "TI")
                reply = "%IRti00001A2B\n";
            else if (command.StartsWith("CO"))
                reply = "%IRcs" + command.Substring(2) + ",O\n";
            else if (command.StartsWith("DO"))
                reply = "%FRdp" + command.Substring(2) + "\n";
            else
                reply = "%ERxx1\n";
            Task.Delay(20).ContinueWith(_ => OnDataReceived(reply));
        }
    }

    public class SignifiTests
    {
        [Fact(Timeout = 15000)]
        public Task Open_CompartmentReportsOpened_AndToolboxIdNamesTheLink() => Task.Run(() =>
        {
            var sim = new SignifiToolboxSimulator();
            var toolbox = new SignifiToolbox();
            toolbox.Open(sim);

            Assert.Equal("0x00001A2B", sim.CustomIdentifier);
            Assert.Equal(CompartmentLatchState.Opened, toolbox.OpenCompartment(1, 2, 'A', 3));
            Assert.Equal("%CO1,2,A3\n", sim.Received.Last());
        });

        [Fact(Timeout = 15000)]
        public Task Open_DrawerNotInstalled_ThrowsTheFailReport() => Task.Run(() =>
        {
            var sim = new SignifiToolboxSimulator();
            var toolbox = new SignifiToolbox();
            toolbox.Open(sim);

            Assert.Throws<AggregateException>(() => toolbox.OpenDrawer(1, 2));
        });

        [Fact]
        public void Report_IsDecodedByIdAndFields()
        {
            var state = Assert.IsType<InfoReportCompartmentLatchState>(Report.Parse("%IRcs1,2,H16,C\n"));
            Assert.Equal((short)1, state.CabinetId);
            Assert.Equal((short)2, state.Address);
            Assert.Equal('H', state.Row);
            Assert.Equal((short)16, state.Column);
            Assert.Equal(CompartmentLatchState.Closed, state.State);

            var drawers = Assert.IsType<InfoReportToolboxCabinetDrawers>(Report.Parse("%IRtg1,0,8,2,3,5\n"));
            Assert.Equal(new short[] { 3, 5 }, drawers.DrawerPositions);

            Assert.ThrowsAny<ArgumentException>(() => Report.Parse("%IRtg1,0,8,3,3,5\n"));
            Assert.ThrowsAny<ArgumentException>(() => Report.Parse("%IRcs1,2,I1,C\n"));
            Assert.ThrowsAny<ArgumentException>(() => Report.Parse("IRcs1,2,A1,C\n"));
            Assert.IsType<ExceptionReport>(Report.Parse("%XXzz1\n"));
        }
    }
}
