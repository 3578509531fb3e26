using System.Collections.Concurrent;

namespace Eldatix.TorvaNia.VendingMachines
{
    /// <summary>
    /// Maps each module to the transaction id that last acquired it.
    /// </summary>
    public class FetchModuleCounter
    {
        private readonly ConcurrentDictionary<string, string> _modules = new ConcurrentDictionary<string, string>();

        /// <summary>Call the function with context of transaction id so module can only be used by one transaction id</summary>
        /// <returns>
        ///   <c>true</c> if transaction id was successfully assigned to module, when transaction id collision - returns <c>false</c>
        /// </returns>
        public bool Acquire(string module, string transactionId)
        {
            var acquired = true;
            // If the key already exists, the caller's id replaces the stored one and false is
            // returned. The update delegate may run more than once, but it only ever sets false.
            _modules.AddOrUpdate(module, transactionId, (key, oldValue) =>
            {
                acquired = false;
                return transactionId;
            });
            return acquired;
        }

        /// <summary>Call the function to release the transaction from module tank</summary>
        /// <returns>Returns the actual transaction id that was assigned to module. When no transaction id assigned to the module - returns the callers transaction id</returns>
        public string Release(string module, string transactionId)
        {
            // Removes the entry. For a module held by "T1", Release(m, "T2") returns "T1".
            return _modules.TryRemove(module, out string result) ? result : transactionId;
        }
    }
}
