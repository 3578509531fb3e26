using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Infrastructure.Data
{
    /// <summary>
    /// Copies properties by name between objects of possibly different types, merging into nested
    /// objects up to MaximalRecursionDepth levels.
    /// </summary>
    public class ObjectCopier
    {
        /// <summary>
        /// Per-type caches shared by all instances. A concurrent race only recomputes the same
        /// arrays.
        /// </summary>
        private static readonly IDictionary<Type, PropertyInfo[]> ReadableProperties =
            new ConcurrentDictionary<Type, PropertyInfo[]>();

        private static readonly IDictionary<Type, PropertyInfo[]> WritableProperties =
            new ConcurrentDictionary<Type, PropertyInfo[]>();

        public bool CopyNullValues { get; } = false;

        /// <summary>
        /// 0 means nested objects are assigned by reference and never merged.
        /// </summary>
        public int MaximalRecursionDepth { get; } = 0;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ObjectCopier"/> class.
        /// </summary>
        public ObjectCopier()
            : this(false) {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ObjectCopier"/> class.
        /// </summary>
        /// <param name="copyNullValues">Whether to copy null values. If false (default), null source properties are ignored.</param>
        public ObjectCopier(bool copyNullValues)
            : this(copyNullValues, 0) {
           CopyNullValues = copyNullValues;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ObjectCopier"/> class.
        /// </summary>
        /// <param name="copyNullValues">Whether to copy null values. If false (default), null source properties are ignored.</param>
        /// <param name="maximalRecursionDepth">Maximal recursion depth to copy compound types (which includes types in inheritance hierarchy)</param>
        public ObjectCopier(bool copyNullValues, int maximalRecursionDepth) {
            CopyNullValues = copyNullValues;
            MaximalRecursionDepth = maximalRecursionDepth;
        }

        /// <summary>
        /// properties is a whitelist of dotted paths such as "Data.Id". A null whitelist copies
        /// everything.
        /// </summary>
        public void CopyProperties<T, TU>(T source, TU dest, string[] properties = null, string[] ignoredProperties = null)
        {
            CopyProperties(source, dest, 0, properties, ignoredProperties);
        }

        private void CopyProperties<T, TU>(T source, TU dest, int depth, string[] properties, string[] ignoredProperties = null)
        {
            // Runtime types of both objects are used, not T and TU. A null source or dest throws.
            var sourceProperties = GetReadableProperties(source.GetType());
            var destProperties = GetWritableProperties(dest.GetType());

            // An ignored path such as "Data.Id" skips the whole Data property. Ignored paths apply
            // only at this level, because nested calls receive none.
            foreach (var sourceProp in sourceProperties)
                // skip properties that don't exist in destination
                if (destProperties.All(x => x.Name != sourceProp.Name))
                    continue;

                // skip ignored properties which starts with the sourceProp.Name or sourceProp.Name + "."
                // for example 'Data' will ignore 'Data' and 'Data.Id'
                else if (ignoredProperties != null
                    && ignoredProperties.Any(x => x == sourceProp.Name || x.StartsWith(sourceProp.Name + ".")))
                    continue;

                // skip properties that don't match 'properties' filter, which starts with the sourceProp.Name or it starts with the sourceProp.Name + "." or sourceProp.Name + "["
                // for example 'Data' will ignore 'Data' and 'Data.Id' or 'Data[]'
                else if (properties != null
                    && !properties.Any(x => x == sourceProp.Name || x.StartsWith(sourceProp.Name + ".") || x.StartsWith(sourceProp.Name + "[")))
                    continue;
                else
                {
                    var destProp = destProperties.First(x => x.Name == sourceProp.Name);
                    var sourceValue = sourceProp.GetValue(source, null);

                    // Null overwrites only when CopyNullValues is set and the destination is a
                    // string or a Nullable<> not named Version. Other properties keep their value.
                    if (sourceValue != null ||
                        CopyNullValues && (
                        destProp.PropertyType.IsGenericType && destProp.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>) && destProp.Name != "Version"
                        || destProp.PropertyType == typeof(string)))
                    {
                        // Direct assignment at the depth limit, for value types, strings and
                        // collections. Collections end up shared with the source.
                        if (depth >= MaximalRecursionDepth || destProp.PropertyType.IsValueType || destProp.PropertyType.IsEnum || destProp.PropertyType == typeof(string) || destProp.PropertyType.GetInterface("IEnumerable") != null)
                            destProp.SetValue(dest, sourceValue, null);
                        else
                        {
                            // Narrows the whitelist for the nested call: "Data.Id" becomes "Id".
                            // Null stays null, meaning copy everything.
                            var nestedProperties = properties == null || properties.Contains(sourceProp.Name) ? null : properties.Where(x => x.StartsWith(sourceProp.Name + ".")).Select(x => x.Substring((sourceProp.Name + ".").Length)).ToArray();
                            var destValue = destProp.GetValue(dest, null);
                            // When the destination has no nested object yet, the source's instance
                            // is assigned by reference rather than copied.
                            if (destValue == null)
                                destProp.SetValue(dest, sourceValue, null);
                            else
                                CopyProperties(sourceValue, destValue, depth + 1, nestedProperties);
                        }
                    }
                }
        }
        /// <summary>
        /// Readable properties exclude copy-preventing attributes. Writable properties are not
        /// filtered, so an attribute on the destination alone does not stop a copy.
        /// </summary>
        private static IEnumerable<PropertyInfo> GetReadableProperties(Type type)
        {
            if (!ReadableProperties.TryGetValue(type, out var properties))
            {
                properties = type.GetProperties()
                    .Where(x => x.CanRead && !x.HasCopyPreventingAttribute())
                    .ToArray();

                ReadableProperties[type] = properties;
            }
            return properties;
        }

        private static PropertyInfo[] GetWritableProperties(Type type)
        {
            if (!WritableProperties.TryGetValue(type, out var properties))
            {
                properties = type.GetProperties()
                    .Where(x => x.CanWrite)
                    .ToArray();

                WritableProperties[type] = properties;
            }

            return properties;
        }
    }
}
