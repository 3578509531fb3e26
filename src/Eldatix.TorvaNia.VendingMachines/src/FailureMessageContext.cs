using System.Collections.Generic;

namespace Eldatix.TorvaNia.VendingMachines
{
    /// <summary>
    /// Failure message template
    /// </summary>
    public class FailureMessageContext
    {
        /// <summary>
        /// Message token to be resolve, when trown context (event) to hide physical implementation
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// Message description
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Placeholder to be resolved in token or description string
        /// </summary>
        public Dictionary<string, string> Data { get; set; }
    }
}
