using System.Globalization;

namespace Eldatix.TorvaNia.IdentityServer
{
    /// <summary>
    /// Values shared by the three identity server hosts.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// The culture of the pages and texts when the customer's or device's language is unknown.
        /// </summary>
        public static readonly CultureInfo DefaultCultureInfo = CultureInfo.GetCultureInfo("en-US");
    }
}
