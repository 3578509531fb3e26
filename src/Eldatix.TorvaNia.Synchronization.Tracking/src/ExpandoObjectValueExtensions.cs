using System;
using System.Dynamic;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Synchronization.Tracking
{
    internal static class ExpandoObjectValueExtensions
    {
        /// <summary>
        /// The value at the path as T; default when the path is missing. A DateTimeOffset read as
        /// a DateTime gives its UTC time.
        /// </summary>
        public static T GetValueByPathOrDefault<T>(this ExpandoObject expandoObject, string field)
        {
            var value = ExpandoObjectExtensions.GetValueByPathOrDefault(expandoObject, field);
            if (value == null)
            {
                return default(T);
            }

            if (value is T typed)
            {
                return typed;
            }

            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(DateTime) && value is DateTimeOffset dateTimeOffset)
            {
                return (T)(object)dateTimeOffset.UtcDateTime;
            }

            return (T)Convert.ChangeType(value, type);
        }
    }
}
