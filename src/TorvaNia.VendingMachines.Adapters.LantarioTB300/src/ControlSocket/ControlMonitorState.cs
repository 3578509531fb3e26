using System;
using TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.ControlSocket
{
    /// <summary>
    /// The last state message seen (event or poll) and when, plus how many cabinets share the TB
    /// control.
    /// </summary>
    internal class ControlMonitorState
    {
        private TbDataRoot _data;

        public TbDataRoot Data
        {
            get => _data;
            set
            {
                _data = value;
                ObservedOn = DateTimeOffset.Now;
            }
        }

        public DateTimeOffset ObservedOn { get; private set; } = DateTimeOffset.MinValue;

        public int CabinetsCount { get; set; }
    }
}
