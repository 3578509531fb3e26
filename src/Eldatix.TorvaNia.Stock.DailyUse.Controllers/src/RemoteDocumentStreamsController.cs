/*
 * Keeps the injected remote document stream service and builds the stock administration
 * health-check address from the configured administration base URI.
 */
using System.Net.Http;
using System.Web.Http;
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class RemoteDocumentStreamsController : ApiController
    {
        private readonly IRemoteDocumentStreamService _remoteDocStreamService;
        /// <summary>
        /// Being static readonly, the address is computed once, when the class is first
        /// initialized, so later changes to the configured base URI aren't picked up.
        /// </summary>
        private static readonly string StockAdministrationHealthCheckUri = ConnectivitySettings.Instance.AdministrationBaseUri + "/StockAdministration/StockAdministrationHealth/Check";

        public RemoteDocumentStreamsController(IRemoteDocumentStreamService documentStreamService)
        {
            _remoteDocStreamService = documentStreamService;
        }

    }
}
