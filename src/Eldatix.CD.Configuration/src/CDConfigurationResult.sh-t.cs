/*
 * Load result that also carries the loaded value. Data is kept only on success, and
 * ValidateSuccessful turns a failed result into an exception whose text is the ToString report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Eldatix.CD.Configuration
{
    public sealed class CDConfigurationResult<T> : CDConfigurationResult
    {
        public T Data { get; }

        /// <summary>
        /// Writes a "Success:" line with Data, or each error indented four spaces. Any warnings
        /// then follow after a blank line, indented the same way.
        /// </summary>
        public override string ToString()
        {
            var b = new StringBuilder();
            if (Success)
            {
                b.Append("Success: ");
                b.Append(Data);
                b.AppendLine();
            }
            else
            {
                foreach (var error in Errors)
                {
                    b.Append("    ");
                    b.AppendLine(error);
                }
            }
            if (Warnings.Any())
            {
                b.AppendLine();
                foreach (var warning in Warnings)
                {
                    b.Append("    ");
                    b.AppendLine(warning);
                }
            }
            return b.ToString();
        }

        internal CDConfigurationResult(T data, IEnumerable<string> errors, IEnumerable<string> warnings)
            : base(errors, warnings)
        {
            // On failure the value is discarded and Data stays default(T), for example null for
            // the info classes, even if it was partly filled.
            if (Success)
            {
                Data = data;
            }
        }

        public T ValidateSuccessful()
        {
            if (!Success)
            {
                throw new InvalidOperationException($"Failed to load '{typeof(T)}'.\n{this}");
            }
            return Data;
        }
    }
}
