namespace TorvaNia.VendingMachines.Adapters.ModulaLift
{
    /// <summary>
    /// The IdData field is a case sensitive ASCII field, between one and ten
    /// characters long that identifies the message from any and all others in
    /// the exchange (mechanical client application).
    /// </summary>
    /// <remarks>
    /// - The numbers run from 1 to 2000111000 in increments of 1. The
    ///   value 2000111000 wraps around to 1.
    ///
    /// - The server returns the value in IdData with the replyt.
    /// - In a response, the contents of the IdData field matches the contents of
    ///   the IdData field in the corresponding command.
    /// - If a client host application sends two identical commands with
    ///   the same IdData in less than 200 ms</remarks>
    internal class RequestIdGenerator
    {
        private int _requestId = 1;

        public int Current => _requestId;

        /// <summary>
        /// Pre-increments, so the first id handed out is 2. When the increment reaches 2000111000
        /// it resets to 1, so the largest id returned is 2000110999.
        /// </summary>
        public int GetNext()
        {
            _requestId = ++_requestId >= 2000111000 ? 1 : _requestId;
            return Current;
        }
    }
}
