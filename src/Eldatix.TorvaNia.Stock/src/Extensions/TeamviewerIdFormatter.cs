/*
 * Inserts spaces into each run of nine digits, so "123456789" becomes "123 456 789"; null or blank
 * input returns null.
 */
using System.Text.RegularExpressions;

namespace Eldatix.TorvaNia.Stock.Extensions
{
    public static class TeamviewerIdFormatter
    {
        public static string GetFormatted(string viewerID)
        {
            if (string.IsNullOrWhiteSpace(viewerID))
            {
                return null;
            }

            return Regex.Replace(viewerID, @"(\d{3})(\d{3})(\d{3})", "$1 $2 $3");
        }
    }
}
