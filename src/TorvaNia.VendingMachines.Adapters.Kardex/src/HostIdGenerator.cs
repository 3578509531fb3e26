/*
 * Hands out zero-padded four-digit host ids: Current starts at 0001, and GetNext counts up to 9999
 * and then wraps back to 0001.
 */
namespace TorvaNia.VendingMachines.Adapters.Kardex
{
    internal class HostIdGenerator
    {
        private int _hostId = 1;

        public string Current
        {
            get
            {
                return string.Format("{0}", _hostId).PadLeft(4, '0');
            }
        }

        public string GetNext()
        {
            _hostId = (_hostId + 1) >= 10000 ? 1 : _hostId + 1;
            return Current;
        }
    }
}
