// Stand-in for ASK_askcontrol.mdb, the layout database of the Lantario ASK control program (not the real database).
namespace Lantario.AskControl
{
    using System.Collections.Generic;
    using System.Linq;
    using TorvaNia.VendingMachines.Adapters.NorteTor;
    using VendingMachines.Simulators;

    /// <summary>
    /// Set as AccessDb.StandIn: the layout of the cabinet the control program serves (its positions,
    /// else those of a new cabinet, as ASK_askcontrol.exe serves). A shelf is the first two digits of a
    /// position.
    /// </summary>
    public sealed class AskControlLayout : IAskLayout
    {
        private readonly IList<string> _positions;

        public AskControlLayout(IList<string> positions = null)
        {
            _positions = positions ?? AskControlSimulator.DefaultPositions;
        }

        public List<Ask200Location> GetLocations(short boxNo) => _positions.Select(x => new Ask200Location { Name = x, PositionCode = "1", AxisX = 12.5, AxisY = 3, PositionWidth = 40, PositionDepth = 60 }).ToList();

        public List<Ask200Shelf> GetShelfList(short boxNo) => _positions.Select(x => x.Substring(0, 2)).Distinct().Select(x => new Ask200Shelf { Name = x }).ToList();
    }
}
