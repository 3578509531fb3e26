using System.Collections.Generic;

namespace Eldatix.TorvaNia.Settings.Services.ImportExport
{
    /// <summary>
    /// Lets the batch methods serve single items.
    /// </summary>
    internal static class Methods
    {
        /// <summary>
        /// A collection holding just the given item.
        /// </summary>
        public static IReadOnlyCollection<T> The<T>(T item) => new[] { item };
    }
}
