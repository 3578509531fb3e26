/*
 * Sets the current thread's UI and formatting cultures to the current principal's locale, using
 * en-US when GetLocale yields null.
 */
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts;
using System.Globalization;
using System.Threading;
using System.Web;

namespace Eldatix.TorvaNia.Stock.Services.Helpers
{
    class CultureInfoHelper
    {
        public static void SetCultureInfo()
        {
            var locale = Thread.CurrentPrincipal.GetLocale() ?? "en-US";
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(locale);
            Thread.CurrentThread.CurrentCulture = new CultureInfo(locale);
        }
    }
}
