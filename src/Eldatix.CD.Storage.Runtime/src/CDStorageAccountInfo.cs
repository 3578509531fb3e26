/*
 * Holds one storage account's settings as read from JSON: which backend kind to use and the string
 * passed to that backend's constructor.
 */
namespace Eldatix.CD.Storage.Runtime
{
    #region Using Directives

    using Newtonsoft.Json;
    using System;

    #endregion
    #region CDStorageAccountInfo

    public sealed class CDStorageAccountInfo
    {
        #region Properties

        [JsonProperty("type")]
        public CDStorageAccountType Type { get; set; }

        [JsonProperty("connectionString")]
        public String ConnectionString { get; set; }

        #endregion
    }

    #endregion
    #region CDStorageAccountType

    public enum CDStorageAccountType
    {
        /// <summary>
        /// The manager builds a different account class for each of these three values and throws
        /// for any other number.
        /// </summary>
        Azure = 0,
        FileSystem = 1,
        Http = 2,
    }

    #endregion
}
