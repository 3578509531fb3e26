/*
 * Carries a stock's id and name.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class StockProxy
    {
        public string Id
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }
    }
}
