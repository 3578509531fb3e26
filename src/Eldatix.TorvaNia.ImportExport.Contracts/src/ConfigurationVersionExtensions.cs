using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Services.Contracts;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    /// <summary>
    /// Provides set of helpers to work with configuration ImportExport attenuated and VersioningAttibutes
    /// </summary>
    public static class ConfigurationVersionExtensions
    {
        /// <summary>
        /// Returns <c>true</c> if the configuration is supplied in the version
        /// </summary>
        /// 
        /// <param name="configuration">An entity configuration</param>
        /// <param name="version">A version</param>
        /// 
        /// <returns>
        /// <c>true</c> if the configuration is supplied in the version, otherwise <c>false</c>
        /// </returns>
        public static bool IsSuppliedInVersion(this EntityConfigurationBase configuration, Version version)
        {
            // A null on either side compares as equal, so it counts as supplied. For example,
            // version 2.0 against SupplyFromVersion 2.1 gives -1, which is not supplied.
            return CompareVersions(version, configuration.SupplyFromVersion) >= 0;
        }

        /// <summary>
        /// Returns <c>true</c> if the configuration is supplied in the version
        /// </summary>
        /// 
        /// <param name="configuration">An entity configuration</param>
        /// <param name="version">A version</param>
        /// 
        /// <returns>
        /// <c>true</c> if the configuration is supplied in the version, otherwise <c>false</c>
        /// </returns>
        public static bool IsSuppliedInVersion(this IEntityConfiguration configuration, Version version)
        {
            return CompareVersions(version, configuration.SupplyFromVersion) >= 0;
        }

        /// <summary>
        /// Returns <c>true</c> if the configuration is supplied in the version
        /// </summary>
        /// 
        /// <param name="configuration">A property configuration</param>
        /// <param name="version">A version</param>
        /// 
        /// <returns>
        /// <c>true</c> if the configuration is supplied in the version, otherwise <c>false</c>
        /// </returns>
        public static bool IsSuppliedInVersion(this IPropertyConfiguration configuration, Version version)
        {
            return CompareVersions(version, configuration.SupplyFromVersion) >= 0;
        }

        /// <summary>
        /// Returns <c>true</c> if the value of the whole property configuration is supplied in the version
        /// </summary>
        /// 
        /// <param name="configuration">A property configuration</param>
        /// <param name="value">A value of the property</param>
        /// <param name="version">A version</param>
        /// 
        /// <returns>
        /// <c>true</c> if the configuration is supplied in the version, otherwise <c>false</c>
        /// </returns>
        public static bool IsValueSuppliedInVersion(this IPropertyConfiguration configuration, object value, Version version)
        {
            // The property itself must be supplied before its value is checked.
            if (IsSuppliedInVersion(configuration, version))
            {
                IDictionary<object, Version> valueMap = configuration.ValuesSuppliedFromVersion;

                // A null version or a missing value map accepts every value. With a map, a value
                // that is not listed is never supplied. For example, with map {X: 3.0}, X is
                // rejected at version 2.5 and accepted at 3.0.
                return version == null || valueMap == null || (value != null && valueMap.ContainsKey(value) && version >= valueMap[value]);
            }

            return false;
        }

        /// <summary>
        /// Returns 0 when either side is null, so version-less callers and version-less
        /// configurations match everything.
        /// </summary>
        private static int CompareVersions(Version version1, Version version2)
        {
            if (version1 == null || version2 == null)
            {
                return 0;
            }
            
            return version1.CompareTo(version2);
        }
    }
}
