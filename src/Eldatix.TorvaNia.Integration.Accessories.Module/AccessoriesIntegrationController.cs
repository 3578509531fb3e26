using System.Linq;
using System.Web.Http;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.Integration.Accessories.Contracts;
using Eldatix.TorvaNia.Integration.Accessories.Contracts.Services;

namespace Eldatix.TorvaNia.Integration.Accessories.Module
{
    /// <summary>
    /// What the accessories integration client asks: card data read by a vending machine's reader, handed to
    /// the listening service as a card read by its own readers, and the login methods of the readers it
    /// listens to, as the daily-use key types it sends with a one-time access request.
    /// </summary>
    [RoutePrefix("AccessoriesIntegration")]
    public class AccessoriesIntegrationController : ApiController
    {
        private readonly IListeningService _listeningService;

        public AccessoriesIntegrationController(IListeningService listeningService)
        {
            _listeningService = listeningService;
        }

        [HttpPost]
        [Route("ReceiveCardData")]
        public IHttpActionResult ReceiveCardData([FromBody] string data)
        {
            _listeningService.ReceiveData(data, KeyType.Barcode);
            return Ok();
        }

        [HttpGet]
        [Route("GetLoginMethods")]
        public DailyUseUserKeyType[] GetLoginMethods()
        {
            return _listeningService.LoginMethods.Select(x => (DailyUseUserKeyType)(int)x).ToArray();
        }
    }
}
