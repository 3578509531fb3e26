/*
 * Maps account names to their settings under the JSON key "accounts", matching names
 * case-sensitively through ordinal comparison.
 */
namespace Eldatix.CD.Storage.Runtime
{
    #region Using Directives

    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    #endregion
    #region CDStorageConfiguration

    public sealed class CDStorageConfiguration
    {
        #region Properties

        /// <summary>
        /// Starts empty, so a section that omits "accounts" leaves an empty map rather than null.
        /// </summary>
        [JsonProperty("accounts")]
        public Dictionary<String, CDStorageAccountInfo> Accounts { get; set; } =
            new Dictionary<String, CDStorageAccountInfo>(StringComparer.Ordinal);

        #endregion
    }

    #endregion
}
