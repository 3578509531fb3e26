/*
 * Flattens an exception chain into one string.
 */
using System;
using System.Text;

namespace Eldatix.TorvaNia.VendingMachines
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// Joins the outer message and each inner message with " # ", giving for example "outer #
        /// inner"; a null exception gives an empty string.
        /// </summary>
        public static string ExeptionToString(Exception ex)
        {
            if (ex == null)
                return string.Empty;
            var sb = new StringBuilder();
            sb.Append(ex.Message);
            for (var e = ex.InnerException; e != null; e = e.InnerException)
                sb.AppendFormat(" # {0}", e.Message);
            return sb.ToString();

        }
    }
}
