/*
 * Builds the stock administration clients, creating a new instance on each call and passing the
 * access token through unchanged.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client
{
    using System;

    public class StockAdministrationClientFactory : IStockAdministrationClientFactory
    {
        /// <summary>
        /// Both arguments are optional, and a null accessToken or null requestTimeout is handed to
        /// StockAdministrationClient as it is.
        /// </summary>
        public IStockAdministrationClient Create(string accessToken = null, TimeSpan? requestTimeout = null)
        {
            return new StockAdministrationClient(accessToken, requestTimeout);
        }

        public IAssignmentsClient CreateAssignmentsClient(string accessToken)
        {
            return new AssignmentsClient(accessToken);
        }

        /// <summary>
        /// Each call returns a fresh StockLocationsClient whose HttpClient is built lazily on its
        /// first request.
        /// </summary>
        public IStockLocationsClient CreateLocationsClient(string accessToken)
        {
            return new StockLocationsClient(accessToken);
        }

        public IPickedItemLocationsClient CreatePickedItemsLocationsClient(string accessToken)
        {
            return new PickedItemLocationsClient(accessToken);
        }

        /// <summary>
        /// Takes no access token, unlike the other methods.
        /// </summary>
        public IOrderingStockClient CreateOrderingClient()
        {
            return new OrderingStockClient();
        }
    }
}
