namespace TorvaNia.VendingMachines.Adapters.HanelLift
{
    /// <summary>
    /// The range is 000-999, a maximum of 1000 telegrams can be sent. After the last telegram (999), the counter is reset to 000.
    /// Each time the macro is called, a new number can be sent.
    /// </summary>
    internal class RequestIdGenerator
    {
        /// <summary>
        /// Starts at 999 so the first GetNext returns "000".
        /// </summary>
        private int _requestId = 999;

        public string Current => this._requestId.ToString().PadLeft(3, '0');

        public string GetNext()
        {
            // After 999 the counter wraps to 0. Current is zero-padded to three digits, for
            // example "007".
            this._requestId = (++this._requestId > 999) ? 0 : this._requestId;
            return this.Current;
        }
    }
}
