/*
 * Maps between objects of type T and DynamicTableEntity by reflection over T's public instance
 * properties, matched by name. Writing skips the four system names, so keys come only from the
 * arguments. Reading includes those names and fills them from the entity's key, timestamp and ETag
 * fields. Every other property maps to a column of the same name.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using Microsoft.WindowsAzure.Storage.Table;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Table
{
    internal static class TableStorageEntityAdapter
    {
        private static readonly BindingFlags BindingFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.SetProperty;

        /// <summary>
        /// Properties with these names are not written as columns; on read they are filled from the
        /// entity's own fields instead.
        /// </summary>
        private static readonly HashSet<string> ExcludedProperties = new HashSet<string>
        {
            nameof(DynamicTableEntity.PartitionKey),
            nameof(DynamicTableEntity.RowKey),
            nameof(DynamicTableEntity.Timestamp),
            nameof(DynamicTableEntity.ETag)
        };

        public static DynamicTableEntity GetDynamicTableEntity<T>(string partitionKey, string rowKey, T entity)
        {
            var de = new DynamicTableEntity(partitionKey, rowKey)
            {
                Timestamp = DateTimeOffset.UtcNow
            };

            foreach (var propertyInfo in GetProperties<T>())
            {
                // Every remaining public property, including get-only ones, is written under its
                // own name.
                de[propertyInfo.Name] = EntityProperty.CreateEntityPropertyFromObject(propertyInfo.GetValue(entity));
            }

            return de;
        }

        public static T GetTableStorageEntity<T>(DynamicTableEntity tableEntity)
            where T : new ()
        {
            var result = new T();

            // Excluded names are included here, so a T with an ETag property receives the row's
            // tag, which can then be passed to ReplaceAsync. Each public instance property gets a
            // value, so each one needs a setter.
            foreach (var propertyInfo in GetProperties<T>(false))
            {
                switch (propertyInfo.Name)
                {
                    case nameof(DynamicTableEntity.PartitionKey):
                        propertyInfo.SetValue(result, tableEntity.PartitionKey);
                        break;
                    case nameof(DynamicTableEntity.RowKey):
                        propertyInfo.SetValue(result, tableEntity.RowKey);
                        break;
                    case nameof(DynamicTableEntity.Timestamp):
                        propertyInfo.SetValue(result, tableEntity.Timestamp);
                        break;
                    case nameof(DynamicTableEntity.ETag):
                        propertyInfo.SetValue(result, tableEntity.ETag);
                        break;
                    default:
                        EntityProperty column;
                        // A column absent from the row sets the property to null.
                        propertyInfo.SetValue(result, tableEntity.Properties.TryGetValue(propertyInfo.Name, out column) ? column?.PropertyAsObject : null);
                        break;
                }
            }
            return result;
        }

        public static List<string> GetEntityTableStoragePropertiesNames<T>()
        {
            // Serves as the column projection for queries; leaving out the system names keeps the
            // select list to T's own columns.
            return GetProperties<T>().Select(x => x.Name).ToList();
        }

        private static IEnumerable<PropertyInfo> GetProperties<T>(bool excludeProperties = true)
        {
            var properties = typeof(T).GetProperties(BindingFlags);
            if (excludeProperties)
            {
                return properties.Where(x => !ExcludedProperties.Contains(x.Name));
            }
            return properties;
        }
    }
}
