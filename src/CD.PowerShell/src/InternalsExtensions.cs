/*
 * Shared helpers that build exceptions for unsupported host members and bad enum values, and map
 * the PowerShell progress record type onto this library's own ProgressRecordType.
 */
using Eldatix.CD.PowerShell.Resources;
using System;
using System.Management.Automation;

namespace Eldatix.CD.PowerShell
{
    internal static class InternalsExtensions
    {
        /// <summary>
        /// Throws a NotImplementedException built from the NotImplemented resource string, filled
        /// with the name of obj's base type and the member text. For a PowerShellHost instance the
        /// base type name is PSHost.
        /// </summary>
        public static Exception CreateNotImplementedException<T>(this T obj, string member)
            where T : class
        {
            string typeName = obj.GetType().BaseType.Name;
            throw new NotImplementedException(string.Format(Strings.NotImplemented, typeName, member));
        }

        /// <summary>
        /// Only Processing and Completed are mapped; any other value raises
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal static ProgressRecordType ToProgressRecordType(this System.Management.Automation.ProgressRecordType recordType)
        {
            switch (recordType)
            {
                case System.Management.Automation.ProgressRecordType.Processing:
                    return ProgressRecordType.Processing;
                case System.Management.Automation.ProgressRecordType.Completed:
                    return ProgressRecordType.Completed;
                default:
                    throw CreateInvalidEnumValueException("recordType", recordType);
            }
        }

        /// <summary>
        /// Builds the exception without throwing it, carrying the parameter name and the offending
        /// value.
        /// </summary>
        internal static ArgumentOutOfRangeException CreateInvalidEnumValueException<T>(string paramName, T value)
            => new ArgumentOutOfRangeException(paramName, value, $"Unexpected enum value - {nameof(T)}.{value}.");
    }
}
