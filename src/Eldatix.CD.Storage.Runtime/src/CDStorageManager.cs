/*
 * Resolves named storage accounts from the "storage" section of the current module context and
 * builds a backend-specific account object on request. The constructor copies the configured
 * accounts once into an immutable ordinal map. Later changes to the configuration dictionary are
 * therefore not seen. HasAccount and GetAccount only read that copy.
 */
namespace Eldatix.CD.Storage.Runtime
{
    #region Using Directives

    using Eldatix.CD.Module.Context;
    using System;
    using System.Collections.Immutable;
    using System.ComponentModel;
    using System.Net.Http;

    #endregion
    #region CDStorageManager

    public sealed class CDStorageManager : ICDStorageManager
    {
        #region Constructors

        public CDStorageManager()
        {
            // A null result is treated as having no accounts configured.
            var configuration = CDModuleContext.Current.GetSection<CDStorageConfiguration>("storage");

            if (configuration == null)
            {
                _accounts = ImmutableDictionary<String, CDStorageAccountInfo>.Empty;
            }
            else
            {
                // The ordinal comparer is passed again because ToImmutableDictionary otherwise
                // uses the default comparer.
                _accounts = configuration.Accounts.ToImmutableDictionary(a => a.Key, a => a.Value, StringComparer.Ordinal);
            }
        }

        #endregion
        #region Methods

        public Boolean HasAccount(String name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            return _accounts.ContainsKey(name);
        }

        /// <summary>
        /// Each call constructs a new account object from the stored settings, and an unknown name
        /// throws instead of returning null.
        /// </summary>
        public ICDStorageAccount GetAccount(String name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (!_accounts.TryGetValue(name, out var info))
            {
                throw CDStorageExceptions.AccountNotFound(name);
            }

            return CreateStorageAccount(info);
        }

        #endregion
        #region Utilities

        private static ICDStorageAccount CreateStorageAccount(CDStorageAccountInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            // For example, an entry whose type is 1 produces a file-system account built from its
            // connection string.
            switch (info.Type)
            {
                case CDStorageAccountType.Azure:
                    return new CDStorageAccountAzure(info.ConnectionString);

                case CDStorageAccountType.FileSystem:
                    return new CDStorageAccountFileSystem(info.ConnectionString);

                case CDStorageAccountType.Http:
                    // The cast selects the constructor overload that takes a message handler and
                    // passes none.
                    return new CDStorageAccountHttp(info.ConnectionString, (HttpMessageHandler) null);

                default:
                    // Reached for numeric values outside the enum, such as 5 read from JSON.
                    throw new InvalidEnumArgumentException(nameof(info), (Int32) info.Type, typeof(CDStorageAccountType));
            }
        }

        #endregion

        /// <summary>
        /// Holds the same settings objects as the configuration; the keys are copied into a new
        /// map, but the objects themselves are not cloned.
        /// </summary>
        private readonly ImmutableDictionary<String, CDStorageAccountInfo> _accounts;
    }

    #endregion
}
