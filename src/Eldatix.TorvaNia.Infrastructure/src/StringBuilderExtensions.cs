/*
 * Appends a line prefixed with four spaces and the current UTC time to seven fractional-second
 * digits, returning the builder for chaining.
 */
using System;
using System.Text;

namespace Eldatix.TorvaNia.Infrastructure
{
    public static class StringBuilderExtensions
    {
        public static StringBuilder AppendLineWithTime(this StringBuilder stringBuilder, string line)
        {
            stringBuilder.AppendLine(string.Format("    [{0:yyyy-MM-dd HH:mm:ss.fffffff}] {1}", DateTimeOffset.UtcNow, line));
            return stringBuilder;
        }
    }
}
