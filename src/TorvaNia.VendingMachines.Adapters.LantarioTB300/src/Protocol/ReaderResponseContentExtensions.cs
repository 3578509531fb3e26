using Eldatix.TorvaNia.VendingMachines;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
    internal static class ReaderResponseContentExtensions
    {
        /// <summary>
        /// A reader message carries the text an accessory reader (scanner, card reader) read.
        /// </summary>
        public static EventType GetReaderEvent(this ReaderResponseContent content) => EventType.ScannedTextData;
    }
}
