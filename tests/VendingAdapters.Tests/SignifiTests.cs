using System;
using TorvaNia.VendingMachines.Adapters.SignifiToolbox.Definitions;
using TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports;
using Xunit;

namespace VendingAdapters.Tests
{
    public class SignifiTests
    {
        [Fact]
        public void Report_IsDecodedByIdAndFields()
        {
            // The fields are cabinet, address, row letter plus column, and 'C' for Closed.
            var state = Assert.IsType<InfoReportCompartmentLatchState>(Report.Parse("%IRcs1,2,H16,C\n"));
            Assert.Equal((short)1, state.CabinetId);
            Assert.Equal((short)2, state.Address);
            Assert.Equal('H', state.Row);
            Assert.Equal((short)16, state.Column);
            Assert.Equal(CompartmentLatchState.Closed, state.State);

            var drawers = Assert.IsType<InfoReportToolboxCabinetDrawers>(Report.Parse("%IRtg1,0,8,2,3,5\n"));
            // The field before the positions is their count, 2 here, followed by exactly that many
            // positions.
            Assert.Equal(new short[] { 3, 5 }, drawers.DrawerPositions);

            // A count of 3 with only two positions after it is rejected.
            Assert.ThrowsAny<ArgumentException>(() => Report.Parse("%IRtg1,0,8,3,3,5\n"));
            // Row 'I' is rejected, while 'H' above is accepted.
            Assert.ThrowsAny<ArgumentException>(() => Report.Parse("%IRcs1,2,I1,C\n"));
            // Without the leading '%' the text is not a report. An unknown id yields
            // ExceptionReport instead of throwing.
            Assert.ThrowsAny<ArgumentException>(() => Report.Parse("IRcs1,2,A1,C\n"));
            Assert.IsType<ExceptionReport>(Report.Parse("%XXzz1\n"));
        }
    }
}
