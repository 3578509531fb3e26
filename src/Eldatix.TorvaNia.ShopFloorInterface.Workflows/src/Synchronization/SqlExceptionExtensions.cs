using System;
using System.Data.SqlClient;

namespace Eldatix.TorvaNia.Infrastructure.Application.Extensions
{
    /// <summary>
    /// Recognizes a SQL Server error behind the exceptions Entity Framework wraps it in.
    /// </summary>
    internal static class SqlExceptionExtensions
    {
        /// <summary>
        /// True when the exception or one of its inner exceptions is a SqlException, and, when a
        /// constraint or index name is given, that SqlException's message names it.
        /// </summary>
        public static bool IsSqlException(this Exception exception, string name = null)
        {
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (current is SqlException sqlException)
                {
                    return name == null || sqlException.Message.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0;
                }
            }

            return false;
        }
    }
}
