/*
 * Pairs a culture code with its text. TranslationProxyExtensions matches CultureCode exactly, with
 * "Default" as the fallback code.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class TranslationProxy
    {
        public string CultureCode
        {
            get;
            set;
        }

        public string Translation
        {
            get;
            set;
        }
    }
}
